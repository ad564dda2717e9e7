/*
 * Parses a JSON object whose DiseaseGenes member maps each disease name to an array of gene names.
 * It fills Diseases with the names and DiseasesGenes_Dict with name-to-genes lists. Callers read
 * the file with GetFileContent and pass the resulting text to Setup; an empty string makes
 * LoadFile fall back to the GeneDiseseDB_Json TextAsset.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;
public class SearchDiseasesDatabase_GV : SerializedMonoBehaviour {

    // Disease Lists
    [Header("Diseases")]
    public List<string> Diseases = new List<string>();
    public Dictionary<string, List<string>> DiseasesGenes_Dict = new Dictionary<string, List<string>>();
    
    // Json Reference
    [Header("Text File")]
    public TextAsset GeneDiseseDB_Json;
    public FileSystem_GV FileSystem;

    public void Start() {

    }

    void Update () {
	
	}

    void OnEnable()
    {
    }

    // Load DB using custom file path
    public void Setup(string file = "")
    {
        LoadFile(file);
        // The argument is JSON content rather than a path, so the whole text is written to the
        // log.
        LogSystem.Instance.Log("FILE2 " + file);
    }

    public string GetFileContent(string file)
    {
        string _FileContent = "";

        // Load from file
        if (FileSystem.CheckFileExists(file) == true)
        {
            _FileContent = FileSystem.GetFileText(file);
        }
        // Default
        else
        {
            // Returning an empty string means a later Setup call parses the embedded TextAsset
            // instead.
            _FileContent = "";
        }

        return _FileContent;
    }

    void LoadFile(string file = "")
    {
        // Reset Dict
        DiseasesGenes_Dict.Clear();
        
        // Load Text from File Or TextAsset
        LogSystem.Instance.Log("json_txt " + file);
        string jsonData = "";
        // Empty input selects the embedded asset; any other string is parsed directly as JSON.
        if (file == "")
        {
            jsonData = GeneDiseseDB_Json.text;
        }
        else
        {
            jsonData = file;
        }
        
        // Json to Dictionary        
        var JSONResults = LitJson.JsonMapper.ToObject(jsonData);

        // Nested Json
        foreach (string diseaseName in JSONResults["DiseaseGenes"].Keys)
        {
            Diseases.Add(diseaseName);

            List<string> diseaseGenes = new List<string>();
            // Each value must be a JSON array. Its elements are turned into strings with ToString.
            for (int geneIndex=0; geneIndex< JSONResults["DiseaseGenes"][diseaseName].Count; geneIndex++)
            {
                string geneName = JSONResults["DiseaseGenes"][diseaseName][geneIndex].ToString();
                diseaseGenes.Add(geneName);
            }

            DiseasesGenes_Dict.Add(diseaseName, diseaseGenes);
        }
    }
}
