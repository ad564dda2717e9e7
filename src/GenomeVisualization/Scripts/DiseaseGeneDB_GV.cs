/*
 * Supplies the JSON text for numbered entries stored as TextAssets under the Resources folder
 * DiseaseGenesDB_JSON. GetSet reads from a list that Setup fills at Start when LoadSetup is true;
 * when LoadSetup is false, it loads the single asset for the requested id on each call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DiseaseGeneDB_GV : MonoBehaviour
{
    public List<TextAsset> TextAssets = new List<TextAsset>();

    private bool LoadSetup = false;

    // Start is called before the first frame update
    void Start()
    {
        if(LoadSetup == true)
        {
            Setup();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void Setup()
    {
        string _subfolder = "DiseaseGenesDB_JSON";

        // From Local Drive
        string filePath = Application.persistentDataPath + "/DiseaseGenesDB_JSON/";
        // Resource names run from 1 to 7235, so asset i lands at list position i - 1. A name with
        // no TextAsset behind it adds null to the list, because the as cast yields null.
        for (int i = 1; i <= 7235; i++)
        {
            // Setup
            string _fileName = i + ".json";
            string _filePath = filePath + _fileName;




            // Text
            TextAsset _Json_txt = Resources.Load(_subfolder + "/" + i) as TextAsset;


            // Save
            TextAssets.Add(_Json_txt);
        }
    }

    private string GetSet_Single(int id)
    {
        // If no TextAsset exists at that path, the cast gives null and reading text throws.
        return (Resources.Load("DiseaseGenesDB_JSON" + "/" + id) as TextAsset).text;
    }

    public string GetSet(int index)
    {
        if (LoadSetup == true)
        {
            // The literal string "null" is what the caller gets when the index check below fails.
            string result = "null";

            if (index + 1 <= TextAssets.Count)
            {
                // Ids are 1-based here, matching the resource names loaded by Setup.
                result = TextAssets[index - 1].text;
            }
            return result;
        }

        else
        {
            return GetSet_Single(index);
        }
    }
}
