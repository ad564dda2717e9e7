/*
 * Registers a model file in the genome database. BrowseModel opens the VR file browser on the .csv
 * files under the persistent "Genome Database" folder. Once the browser's result holds the chosen
 * path, AddModel combines that path with the five text fields into a ModelItem and passes it to
 * the model data manager. AddModel then clears the browser result and the stored values, so each
 * model needs its own browse.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GenomeBrowser;

public class GB_BrowseToGenomeDatabase : MonoBehaviour
{
	public GB_ManageModelData data;
	public GB_OpenFileBrowserVR browser;
	Boolean browseModel;

	public InputField speciesText;
	public InputField genomeSetText;
	public InputField cellTypeText;
	public InputField modelSetText;
	public InputField chromosomeText;

	string species;
	string genomeSet;
	string cellType;
	string modelSet;
	string chromosome;


	// Start is called before the first frame update
	void Start(){
		InitializeBrowser();
	}

    void Update(){
	    
    }

    void OnEnable(){
		InitializeBrowser();
    }

	/// <summary>
	/// Start and OnEnable both call this, so the stored values go back to these fixed strings
	/// whenever the component is re-enabled.
	/// </summary>
	void InitializeBrowser(){
		browseModel = false;
		species = "test species";
		genomeSet = "test genomeSet";
		cellType = "test cellType";
		modelSet = "testModelSet";
		chromosome = "testChromosome";
	}

    public void BrowseModel(){
		browseModel = true;
		browser.extensions = new List<string>();
		browser.extensions.Add(".csv");
		browser.directoryToBrowse = Application.persistentDataPath + "/Genome Database"; 
		browser.OpenFileBrowser();
    }

    public void AddModel(){
		species = speciesText.text;
		genomeSet = genomeSetText.text;
		cellType = cellTypeText.text;
		modelSet = modelSetText.text;
		chromosome = chromosomeText.text;

		// The label is the chosen file name without folder or extension, e.g. ".../Genome
		// Database/chr1_model.csv" gives "chr1_model".
		ModelItem model = new ModelItem(Path.GetFileNameWithoutExtension(browser.result), browser.result, species, genomeSet, cellType, modelSet, chromosome);
		data.AddModel(model);
		Debug.Log(browser.result);
		browser.result = null;
		browseModel = false;
		species = null;
		genomeSet = null;
		cellType = null;
		modelSet = null;
		chromosome = null;
    }
     
}
