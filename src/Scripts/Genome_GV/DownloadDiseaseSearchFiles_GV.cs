/*
 * Copies 7235 disease-gene JSON files bundled as Resources into DiseaseGenesDB_JSON under the
 * persistent data path, then opens the Root_GV scene. Awake checks the InitialDownloadComplete
 * PlayerPrefs flag and loads the scene directly when it reads "True". Start loads every asset into
 * TextAssets and, when the flag is absent, starts a coroutine chain. That chain waits on
 * ProgressBarElement, writes the files a batch per frame with progress updates, and finally sets
 * the flag and loads the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using LitJson;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DownloadDiseaseSearchFiles_GV : MonoBehaviour
{
    public Text Output;
    public ProgressBarElement ProgressBarElement;
    bool DownloadDatabases = false;
    bool Downloaded_GeneSearchDB = false;
    bool Downloaded_DefaultDataSetDB = false;
    public TextAsset DefaultDataSet;

    //Start section =============================
    void Awake()
    {
        CheckInitialDownload();
    }

    void Start()
    {
        LoadDiseaseSearchFiles();

        if (DownloadDatabases)
        {
            ImportDiseaseSearchDatabase();
        }
        else
        {
            SkipDownloader();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    //End section



    //Load section
    void LoadDiseaseSearchFiles()
    {
        string folderPath = "DiseaseGenesDB_JSON";
        string persistantDataPath = Application.persistentDataPath + "/" + "DiseaseGenesDB_JSON/";

        //Load data to memory
        int diseaseCount = 7235;

        // Resources names run from 1 to 7235, and list index i holds asset i+1. The save loop
        // relies on this mapping to name its files.
        for(int i=1; i<=diseaseCount; i++)
        {
            string fileName = i + ".json";
            string targetFullPath = persistantDataPath + fileName;
            TextAsset Database_Asset = Resources.Load(folderPath + "/" + i) as TextAsset;
            TextAssets.Add(Database_Asset);
        }
    }

    //End Start Section =======================================

    //Warm up functions before open the menu
    //======================================================

    //CheckInitialDownload For Disease Search
    void CheckInitialDownload()
    {
        // Any stored value other than "True" counts as not done, so the copy runs again.
        if (PlayerPrefs.HasKey("InitialDownloadComplete") && PlayerPrefs.GetString("InitialDownloadComplete") == "True")
        {
            DownloadDatabases = false;
            LoadMenu();
        }
        else
        {
            DownloadDatabases = true;
        }
    }

    void LoadMenu()
    {
        SceneManager.LoadScene("Root_GV");
    }

    void SkipDownloader()
    {
    }



    //ImportDiseaseSearchDatabase Function ==============================================
    public void ImportDiseaseSearchDatabase()
    {
        StartCoroutine(ImportDiseaseSearchDatabase_Enum());
    }

    public IEnumerator ImportDiseaseSearchDatabase_Enum()
    {
        //wait until no longer isUpdating
        while (this.ProgressBarElement.isUpdating)
        {
            yield return null;
        }

        yield return null;
        this.ProgressBarElement.ResetLoading();

        // The save runs as its own coroutine. This one only waits while isUpdating stays true and
        // then pauses for one second.
        StartCoroutine(SaveDiseaseSearchFiles());

        //wait until no longer isUpdating
        while (this.ProgressBarElement.isUpdating)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// When true, files are written from the preloaded TextAssets list. When false, each asset is
    /// loaded from Resources during the write and a line per file is also appended to Output.
    /// </summary>
    bool BatchProcessMode = true;

    public List<TextAsset> TextAssets = new List<TextAsset>();

    IEnumerator SaveDiseaseSearchFiles()
    {
        yield return null;

        string folderPath = "DiseaseGenesDB_JSON";
        string persistantDataPath = Application.persistentDataPath + "/" + "DiseaseGenesDB_JSON/";

        int diseaseCount = 7235;

        // Does nothing if this folder already exists
        if (!Directory.Exists(persistantDataPath))
        {
            Directory.CreateDirectory(persistantDataPath);
        }

        this.ProgressBarElement.ResetLoading();

        if (BatchProcessMode)
        {
            for(int i=0; i<TextAssets.Count; i++)
            {
                // Index 0 is written as 1.json, which matches the Resources name it was loaded
                // from.
                string fileName = (i+1) + ".json";
                string targetFullPath = persistantDataPath + fileName;

                SaveFile(targetFullPath, TextAssets[i]);
                SetProgressBar(i + 1, TextAssets.Count, targetFullPath);
                // Yielding after every 15th file spreads the writes over about 482 frames for 7235
                // files, so the progress bar can redraw between batches.
                if ((i + 1) % 15 == 0)
                    yield return null;
            }
        }
        else
        {
            for (int i = 1; i <= diseaseCount; i++)
            {
                string fileName = i + ".json";
                string targetFullPath = persistantDataPath + fileName;

                string text = (Resources.Load(folderPath + "/" + i) as TextAsset).text;
                SaveFile(targetFullPath, text);
                Output.text += i + " : " + targetFullPath + "\n";
                SetProgressBar(i, diseaseCount, targetFullPath);

                if (i % 15 == 0)
                {
                    yield return null;
                }
            }
        }


        
        // Clears the busy flag that SetProgressBar raises on every file.
        this.ProgressBarElement.isUpdating = false;

        //Load Menu
        PlayerPrefs.SetString("InitialDownloadComplete", "True");
        // The flag is set first, so the next launch goes straight to Root_GV from Awake.
        SceneManager.LoadScene("Root_GV");
    }

    /// <summary>
    /// Writes one file the same way as the body of the non-batch loop, after waiting one frame.
    /// </summary>
    IEnumerator SaveResourceFile(string sourceFolder, int i, string targetFullPath, int diseaseCount)
    {
        yield return null;

        string text = (Resources.Load(sourceFolder + "/" + i) as TextAsset).text;
        SaveFile(targetFullPath, text);
        Output.text += i + " : " + targetFullPath + "\n";
        SetProgressBar(i, diseaseCount, targetFullPath);
    }

    void SaveFile(string path, string text)
    {
        File.WriteAllText(path, text);
    }

    void SaveFile(string path, TextAsset textasset)
    {
        File.WriteAllText(path, textasset.text);
    }

    void SetProgressBar(int n, int d, string detail)
    {
        ProgressBarElement.SetHeading("Loading Disease Search Files...");
        ProgressBarElement.SetDetail(detail);
        ProgressBarElement.SetPercentage(1f);

        // For n 1500 of d 7235, the fraction reads "[1500 of 7235] 1,500 / 7,235".
        string s1 = "[" + n + " of " + d + "] ";
        string s2 = n.ToString("#,##0") + " / " + d.ToString("#,##0");

        ProgressBarElement.SetFraction(s1 + s2);

        // The float cast avoids integer division, which would give 0 until the last file. For
        // example, 1500/7235 is about 0.207.
        float percent = (float)n / d;
        print(percent);
        ProgressBarElement.SetPercentage(percent);
        ProgressBarElement.SetPercentageGuage(percent);

        // Marks the bar as busy, which holds the wait loops in ImportDiseaseSearchDatabase_Enum.
        ProgressBarElement.isUpdating = true;
    }



    //Experimental!
    void DownloadDatabaseFiles()
    {
        print("DownloadDatabaseFiles");

        string json = DefaultDataSet.text;

        StartCoroutine(DownloadDatabaseFiles_enum(json));
    }

    /// <summary>
    /// Parses DefaultDataSet, then reduces each Database entry's local_path to a bare file name and
    /// loads that TextAsset from the Resources root. For example, a local_path of genes/abc.json
    /// loads "abc".
    /// </summary>
    IEnumerator DownloadDatabaseFiles_enum(string json)
    {
        print("TEST");
        yield return null;

        JsonData dataSet = JsonMapper.ToObject(json);
        string databasePath = dataSet["Info"][0]["database_path"].ToString();

        int databaseCount = dataSet["Database"].Count;
        print("DownloadDatabaseFiles_enum " + databaseCount);

        for (int i = 0; i < dataSet["Database"].Count; i++)
        {
            string id = dataSet["Database"][i]["local_path"].ToString();
            print("local_path : " + id);


            string fullFilePath = "Genome Database Sets/Default" + "/" + id;

            print("fullFilePath : " + fullFilePath);

            fullFilePath = Path.GetFileNameWithoutExtension(fullFilePath);

            string local_path = ((TextAsset)Resources.Load(fullFilePath, typeof(TextAsset))).text;
            print("local_path2 : " + local_path);
        }
    }





}
