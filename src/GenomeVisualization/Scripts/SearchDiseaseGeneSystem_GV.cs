/*
 * Drives the disease-to-gene search panel. On enable, it loads the gene–disease JSON for the
 * current genome into SearchDiseasesDatabase and shows one of several section containers, one at a
 * time. Choosing a disease fills the gene scroller's search field. SelectGenes then highlights up
 * to 15 of that disease's genes in the scene, saves them as a hover checkpoint on the player's
 * interaction manager and closes the search menu. GenomeSettings caches the genome key last
 * loaded, so the file is only reparsed when that key changes.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SearchDiseaseGeneSystem_GV : SerializedMonoBehaviour
{


    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;
    [Header("Search Disease Database")]
    public SearchDiseasesDatabase_GV SearchDiseasesDatabase;
    public RecyclableScrollerDemo_Disease RecyclableScrollerDemo_Disease;
    public RecyclableScrollerDemo_DiseaseGenes RecyclableScrollerDemo_DiseaseGenes;

    /// <summary>
    /// Keys are the section names that EnableSection accepts. Every value must be assigned in the
    /// inspector, because DisableSections calls SetActive on each entry and a null value throws.
    /// </summary>
    [Header("Section - Containers")]
    public Dictionary<string, GameObject> SectionContainers = new Dictionary<string, GameObject>()
    {
        { "DiseaseSearch", null },
        { "DiseaseGenesSet", null },
        { "DiseaseGenesEnabled", null },
        { "DiseaseSearchLanding", null },
        { "DiseaseSearchDataNotExist", null }
    };
    [Header("Selected Disease Set")]
    public Dictionary<string, List<string>> SelectedDiseaseGenesSet = new Dictionary<string, List<string>>();

    [Header("Selected Disease")]
    public string SelectedDisease = "";
    [Header("Genome Settings")]
    public string GenomeSettings = "";

    public Material GeneMaterialHighlighted;
    /// <summary>
    /// Disease names applied through SelectGenes; cleared whenever a different genome is loaded.
    /// </summary>
    public List<string> SelectedDiseases = new List<string>();



    // Singleton
    private static SearchDiseaseGeneSystem_GV instance;

    public bool LocalDiseaseDBMode = true;

    /// <summary>
    /// Adds the name only if it is absent, so the list holds each disease at most once.
    /// </summary>
    public void AddDisease(string disease)
    {
        if(SelectedDiseases.Contains(disease) == false)
        {
            SelectedDiseases.Add(disease);
        }
    }

    public bool IsDiseaseSelected(string disease)
    {
        if(SelectedDiseases.Contains(disease) == true)
        {
            return true;
        }        

        return false;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnEnable()
    {
        Setup();
        RecyclableScrollerDemo_Disease.ResetSearch();
    }

    /// <summary>
    /// On close, every section is hidden and only the landing section stays active, until the next
    /// Setup picks a section.
    /// </summary>
    private void OnDisable()
    {
        DisableSections();
        EnableSection("DiseaseSearchLanding");
    }

    /// <summary>
    /// Lazily finds an instance in the scene and caches it; the setter replaces the cached
    /// reference.
    /// </summary>
    public static SearchDiseaseGeneSystem_GV Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SearchDiseaseGeneSystem_GV)) as SearchDiseaseGeneSystem_GV;
            }
            return SearchDiseaseGeneSystem_GV.instance;
        }
        set
        {
            SearchDiseaseGeneSystem_GV.instance = value;
        }
    }

    void Setup()
    {
        // Load data if directory changes or not loaded
        string _newSetting = GetGenomeSettings();
        // An empty cache forces a load, for example on the first enable or after a missing file
        // cleared the cache.
        if (_newSetting != GenomeSettings || GenomeSettings == "")
        {
            // Reset toggles for selection
            SelectedDiseases.Clear();

            GenomeSettings = _newSetting;           
            string geneDiseaseFile = GetGeneDiseaseFile();
            print("geneDiseaseFile " + geneDiseaseFile);

            if (SearchDiseasesDatabase.FileSystem.CheckFileExists(geneDiseaseFile))
            {
                string _FileContent = SearchDiseasesDatabase.GetFileContent(geneDiseaseFile);
                SearchDiseasesDatabase.Setup(_FileContent);
                EnableSection("DiseaseSearch");
            }
            else
            {
                // Clearing the cache makes the next enable retry the load instead of treating this
                // genome as already loaded.
                GenomeSettings = "";
                EnableSection("DiseaseSearchDataNotExist");
            }
        }
        else
        {
            EnableSection("DiseaseSearch");
        }
    }

    string GetGenomeSettings()
    {
        return GenomeManager.GetGenomeKey();
    }

    public string GetGeneDiseaseFile()
    {
        // Path is the gene folder for the current genome settings plus a fixed file name.
        return GenomeManager.Database.GetGeneFileFolder(GenomeManager.GenomeSettings, true) + "GeneInfo_DiseaseGeneSearch.json";

    }

    /// <summary>
    /// An unknown section name throws KeyNotFoundException at the dictionary lookup.
    /// </summary>
    public void EnableSection(string section)
    {
        // Disable - containers
        DisableSections();

        // Toggle - Containers
        SectionContainers[section].SetActive(true);
    }

    void DisableSections()
    {
        foreach (KeyValuePair<string, GameObject> entry in SectionContainers)
        {
            entry.Value.SetActive(false);
        }
    }

    public void SetDisease(string disease)
    {
        SelectedDisease = disease;
        // Shows the gene-list container on top of whatever is active; it does not call
        // DisableSections.
        SectionContainers["DiseaseGenesSet"].SetActive(true);
        SectionContainers["DiseaseGenesSet"].GetComponent<RecyclableScrollerDemo_DiseaseGenes>().Search_InputField.text = disease;
    }

    public void SelectGenes()
    {
        print("SelectedDisease : " + SelectedDisease);
        // Throws KeyNotFoundException if SelectedDisease is not a key of the loaded database, for
        // example before any disease has been set.
        EnableDiseaseGeneCheckpoint(SearchDiseasesDatabase.DiseasesGenes_Dict[SelectedDisease]);
        EnableSection("DiseaseGenesEnabled");
        // The recorded name is taken from the gene scroller's input field, which SetDisease filled
        // with the disease name.
        AddDisease(RecyclableScrollerDemo_DiseaseGenes.Search_InputField.text);

    }

    public void SetGene(string gene)
    {
        print("GENE " + gene);
    }

    void EnableDiseaseGeneCheckpoint(List<string> diseaseGenesList)
    {
        int numToDisplay = 15;
        // Works on a copy so that trimming does not shrink the list stored in DiseasesGenes_Dict.
        diseaseGenesList = new List<string>(diseaseGenesList);

        if (diseaseGenesList.Count == 0)
        {          
            return;
        }


        // REDUCE NUMBER OF GENES TO 15
        if (numToDisplay > 0)
        {
            // diff is how many genes exceed the limit. With 20 genes, (15 - 20) * -1 = 5 are
            // removed from the end, leaving the first 15. With 15 or fewer, diff <= 0 and the loop
            // is skipped.
            int diff = (numToDisplay - (diseaseGenesList.Count)) * -1;
            for (int i = 0; i < diff; i++)
            {
                diseaseGenesList.RemoveAt(diseaseGenesList.Count - 1);

                if (diseaseGenesList.Count <= numToDisplay)
                {
                    break;
                }
            }
            print("COUNT ::: " + diseaseGenesList.Count);
        }

        // 1. Create Checkpoint
        Dictionary<string, GameObject> checkpoint = new Dictionary<string, GameObject>();

        // CHANGE COLOR TO MATERIAL
        print("EnableDiseaseGeneCheckpoint A : " + diseaseGenesList.Count);
        for (int i = 0; i < (diseaseGenesList.Count); i++)
        {
            // Highlight Genes                
            string _geneName = diseaseGenesList[i];
            // Genes absent from the currently displayed gene objects come back null and are
            // skipped, so the checkpoint can hold fewer than 15 entries.
            GameObject highlightedGenes = GenomeManager.GeneVisuals.GenesCurrentDict.GetValueOrDefault(_geneName);

            if(highlightedGenes != null)
            {
                // A gene name listed twice and found in the scene would make Add throw on the
                // duplicate key.
                checkpoint.Add(diseaseGenesList[i], highlightedGenes);
                highlightedGenes.GetComponent<MeshRenderer>().material = GeneMaterialHighlighted;
            }  
               
        }

        // 2. Remember Checkpoint
        if (checkpoint.Count > 0)
        {
            // Nothing is saved when none of the genes are displayed, but the menu still closes
            // below.
            GenomeManager.Player.InteractionManager.SaveHoverEffectSearch_DiseaseGenes(checkpoint);
        }

        // 3. Go Back - Close Search Panel
        GenomeManager.MenuSystem.CloseSection("Search");
    }

    public void FinishedDiseaseGeneSearch()
    {
        EnableSection("DiseaseSearch");
    }
}
