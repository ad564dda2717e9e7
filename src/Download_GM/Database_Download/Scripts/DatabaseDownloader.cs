/*
 * Drives the database download screen. On Start it fetches a catalogue of database sets and fills
 * the set list with DB_DownloadButton entries; a set can be expanded into its subsets. Clicked
 * entries report back through ResetDownloadButtonsState and SetTargetDownloadButton, which store
 * the selection that the DownloadSelected methods then use. A download fetches a manifest JSON,
 * expands it into relative file paths and starts one coroutine per file; each coroutine saves its
 * file under persistentDataPath and advances the progress bar. The shared countDownloaded counter
 * decides when the finished view appears and when mode turns Completed, which
 * DatabaseDownload_AutoDownload polls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;


public class DatabaseDownloader : MonoBehaviour
{
    /// <summary>
    /// Download state that other components read. Within this class, only the DownloadSelected
    /// methods and DownloadFile_enum write it.
    /// </summary>
    public enum Mode
    {
        Waiting = 0,
        Downloading = 1,
        Completed = 2
    }
    
    [Header("Server URL")]
    public readonly string serverUrl = "https://genome-server.example/";
    public readonly string serverApiUrl = "https://genome-server.example/api/";
    private string UrlDatabasesJson = "https://genome-server.example/api/databases/Databases.json";
    
    [Header("Database Samples")]
    public TextAsset databasePartial_sample;
    public TextAsset database_sample;
    public TextAsset databases_sample;

    [Header("Current Mode")]
    public Mode mode;

    [Header("Root Folder")]
    private string root_folder = "Genome Database";

    [Header("LogSystem")] 
    public LogSystem LogSystem;

    [Header("Main Sections")]
    public GameObject SectionDatabaseSet;
    public GameObject SectionDatabaseSubset;
    public GameObject SectionDownloadProgress;
    
    [Header("*** Main Subsections / Section Database Set")]
    public GameObject DB_DownloadButtons_container;

    [Header("*** Main Subsections / Section Database Subset")]
    public GameObject DB_DownloadSubsetButtons_container;
    
    [Header("*** Main Subsections / Section Download Progress")]
    public ProgressBarElement ProgressBarElement;
    public GameObject DownloadLogView;
    public GameObject MessageRef_downloading;
    public GameObject MessageRef_completed;
    public GameObject Button_AddMore;
    public GameObject DB_CancelBtn_action;

    [Header("Download Database Set - Buttons")]
    public List<GameObject> DB_DownloadButtons;
    public GameObject DB_DownloadButton_prefab;
    public GameObject DB_DownloadBtn_selected;
    public GameObject DB_DownloadBtn_action;
    public GameObject DB_DownloadViewMoreBtn_action;

    [Header("Download Database Subset - Buttons")]
    public List<GameObject> DB_DownloadSubsetButtons;
    public GameObject DB_DownloadPartialButton_prefab;
    public GameObject DB_DownloadDatabaseSubsetBtn_selected;
    public GameObject DB_DownloadSubsetBtn_action;


    int count;
    /// <summary>
    /// Counts the file coroutines that have finished in the current pass. All of them share it, and
    /// it is reset to zero whenever a manifest is expanded.
    /// </summary>
    int countDownloaded;


    

    // Start is called before the first frame update
    void Start()
    {
        GetAvailableDatabaseSets();
    }

    // Update is called once per frame
    void Update()
    {

    }


    //*********************
    //*** SET PHASE
    //*********************
    public void SetPhase(string phase)
    {
        // Unknown phase names fall through to default and change nothing.
        switch (phase) {
            case "Initial": //When downloader is opened
                // Clears the old set buttons first, because CreateDatabaseSetList only appends.
                ClearButtonsList("DatabaseSet");                                      
                GetAvailableDatabaseSets();
                DB_CancelBtn_action.GetComponent<Button>().interactable = false;
                SectionDownloadProgress.SetActive(false);
                SectionDatabaseSet.SetActive(true);
                DB_DownloadBtn_action.SetActive(true);
                DB_DownloadViewMoreBtn_action.SetActive(true);
                DB_DownloadBtn_action.GetComponent<Button>().interactable = true;
                DB_DownloadViewMoreBtn_action.GetComponent<Button>().interactable = true;
                break;

            case "Subset": // when you press 'view details'
                SectionDatabaseSet.SetActive(false);
                SectionDatabaseSubset.SetActive(true);
                break;

            // Hides both list sections and shows the progress view. The Download_DatabaseSubset
            // case below runs the same steps.
            case "Download_DatabaseSet":                 
                SectionDatabaseSet.SetActive(false);
                SectionDatabaseSubset.SetActive(false);
                SectionDownloadProgress.SetActive(true);   
                DB_CancelBtn_action.GetComponent<Button>().interactable = true;
                SectionDownloadProgress.SetActive(true);
                DB_DownloadViewMoreBtn_action.GetComponent<Button>().interactable = false;
                MessageRef_downloading.SetActive(true);
                break;

            case "Download_DatabaseSubset":                 
                SectionDatabaseSet.SetActive(false);
                SectionDatabaseSubset.SetActive(false);
                SectionDownloadProgress.SetActive(true);   
                DB_CancelBtn_action.GetComponent<Button>().interactable = true;
                SectionDownloadProgress.SetActive(true);
                DB_DownloadViewMoreBtn_action.GetComponent<Button>().interactable = false;
                MessageRef_downloading.SetActive(true);
                break;

            default:
                break;
        }

    }

    public void DownloadSelectedDatabase()
    {
        // Set before the request starts. If the manifest request fails, nothing in this class
        // changes it again.
        mode = DatabaseDownloader.Mode.Downloading;

        SetPhase("Download_DatabaseSet");
        // DB_DownloadBtn_selected must already be set by SetTargetDownloadButton. Its local_path
        // holds the manifest URL taken from the catalogue's json field.
        DownloadDatabase(DB_DownloadBtn_selected.GetComponent<DB_DownloadButton>().local_path, "DatabaseSet");
    }

    public void DownloadSelectedDatabaseSet()
    {
        mode = DatabaseDownloader.Mode.Downloading;

        SetPhase("Download_DatabaseSet");
        DownloadDatabase(DB_DownloadBtn_selected.GetComponent<DB_DownloadButton>().local_path, "DatabaseSet");
    }

    public void DownloadSelectedDatabaseSubset()
    {
        mode = DatabaseDownloader.Mode.Downloading;

        SetPhase("Download_DatabaseSubset");
        
        // This is the URL built in CreateDatabaseSubsetsList as database_path plus local_path. The
        // DatabaseSubset type routes the response to DownloadDatabaseSubsetFiles_enum.
        var json = DB_DownloadDatabaseSubsetBtn_selected.GetComponent<DB_DownloadButton>().Json;
        print("URL " + json);
        DownloadDatabase(json, "DatabaseSubset");
    }

    private void GetAvailableDatabaseSets()
    {
        string url = UrlDatabasesJson;
        LogSystem.Log("Getting Available DBs : " + url);
        StartCoroutine(GetAvailableDatabaseSets_enum(url));
    }

    IEnumerator GetAvailableDatabaseSets_enum(string url)
    {
        // Waits one frame before sending the request.
        yield return null;

        using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get(url)) {
            // Request and wait for the desired page.
            string json = "";
            yield return webRequest.SendWebRequest();

            string[] pages = url.Split('/');
            int page = pages.Length - 1;


            // On any failure the set list stays empty, and no retry is made.
            if (webRequest.result != UnityWebRequest.Result.Success) {
                LogSystem.Log("Network Error : " + webRequest.error);
            }
            else {
                LogSystem.Log("Available Databases Loaded");
                json = webRequest.downloadHandler.text;
                CreateDatabaseSetList(json);
            }
        }
    }

    private void CreateDatabaseSetList(string json)
    {
        LogSystem.Log("Generating Databases List");

        // Expects an object with a DatabaseSets array whose entries carry name, version, path and
        // json strings.
        var jsonMap = JsonMapper.ToObject(json);
        
        for (int i = 0; i < jsonMap["DatabaseSets"].Count; i++)  {
            var currentJsonObj = jsonMap["DatabaseSets"][i];
            var name = currentJsonObj["name"].ToString();
            var version = currentJsonObj["version"].ToString();
            var path = currentJsonObj["path"].ToString();
            var databasejson = currentJsonObj["json"].ToString();

            GameObject DB_DownloadButton_go = Instantiate(DB_DownloadButton_prefab, DB_DownloadButtons_container.transform);
            DB_DownloadButtons.Add(DB_DownloadButton_go);
            // The button shows the version. The path goes to full_path and the json URL to
            // local_path, which the download and details steps read.
            DB_DownloadButton_go.GetComponent<DB_DownloadButton>().Setup("DatabaseSet", version, path, databasejson);
        }
    }

    public void LoadSelectedDatabaseDetails()
    {
        // Read before ClearButtonsList destroys the set buttons, because the selected button is
        // one of them.
        var local_path = DB_DownloadBtn_selected.GetComponent<DB_DownloadButton>().local_path;
        SetPhase("Subset");
        ClearButtonsList("DatabaseSet");

        GetAvailableDatabaseSubsets(local_path);
    }

    public void GetAvailableDatabaseSubsets(string url)
    {
        LogSystem.Log("Getting Available DBs Details: " + url);
        StartCoroutine(GetAvailableDatabaseSubsets_enum(url));
    }

    IEnumerator GetAvailableDatabaseSubsets_enum(string url)
    {
        print(url);
        yield return null;

        using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get(url)) {
            print("URL**" + url);
            // Request and wait for the desired page.
            string json = "";
            yield return webRequest.SendWebRequest();

            string[] pages = url.Split('/');
            int page = pages.Length - 1;


            if (webRequest.result != UnityWebRequest.Result.Success) {
                LogSystem.Log("Network Error : " + webRequest.error);
            }
            else {
                LogSystem.Log("Available Databases Loaded");
                json = webRequest.downloadHandler.text;
                CreateDatabaseSubsetsList(json);
            }
        }
    }

    private void CreateDatabaseSubsetsList(string json)
    {
        LogSystem.Log("Generating Databases Subset List");

        var jsonMap = JsonMapper.ToObject(json);
        // Info[0].database_path is the base prefix for every subset's manifest URL.
        var api_path = jsonMap["Info"][0]["database_path"].ToString();
       
        for (int i = 0; i < jsonMap["Databases"].Count; i++)  {
            var currentJsonObj = jsonMap["Databases"][i];
            var localPath = currentJsonObj["local_path"].ToString();
            var url = api_path + localPath;

            GameObject DB_DownloadButton_go = Instantiate(DB_DownloadPartialButton_prefab, DB_DownloadSubsetButtons_container.transform);
            DB_DownloadSubsetButtons.Add(DB_DownloadButton_go);
            
            // Builds the label from the file name. Underscore-separated parts from index 4 on are
            // joined with leading spaces, then cut at the first dot. For
            // "a_b_c_d_Liver_Genes.json", the parts from index 4 are "Liver" and "Genes.json",
            // giving " Liver Genes". A name with four parts or fewer gives an empty label.
            var local_path_split = localPath.Split('_');
            var local_path_split_l = "";
            for (int k = 4; k < local_path_split.Length; k++) {
                local_path_split_l += " " + local_path_split[k];
            }
            local_path_split_l = local_path_split_l.Split('.')[0];

            // The DatabaseSubset action type sends a click through ViewDetails, which stores this
            // entry as the subset selection.
            DB_DownloadButton_go.GetComponent<DB_DownloadButton>().Setup("DatabaseSubset", local_path_split_l, url);

        }
    }

    /// <summary>
    /// Assembles a manifest in the shape DownloadDatabaseFiles_enum reads. Info holds one object
    /// whose database_path is api_path + "databases/" + version + "/", and Database holds one
    /// {local_path} object per list entry. For api_path "P/" and version "V", database_path is
    /// "P/databases/V/". Values are spliced in unescaped, so they must contain no quotes or
    /// backslashes for the JSON to stay valid.
    /// </summary>
    string GenerateJSON(string db_name, Dictionary<string, string> db_info, List<string> DatabaseList) {
        
        string info =   "{\"version\" :  \"" + db_info["version"] + "\"," +
                        "\"server_path\" : \"" + db_info["server_path"] + "\"," +
                        "\"api_path\" : \"" + db_info["api_path"] + "\"," + 
                        "\"database_path\" : \"" + db_info["api_path"] + "databases/" + db_info["version"] + "/\"}";
        
        var all = new List<string>();
        for (int i = 0; i < DatabaseList.Count; i++) {
            string currentItem = "{\"local_path\" : \"" + DatabaseList[i] + "\"}";
            all.Add(currentItem);
        }
        var listdb = string.Join(",", all);
        string fullJson;
        fullJson = "{\"Info\": [";
        fullJson += info;
        fullJson += "], \"Database\": [";
        fullJson += listdb;
        fullJson += "]}";

        print("fullJson" + fullJson);

        return fullJson;
    }

    /// <summary>
    /// Destroys every child of the section's container, not only the listed buttons, then empties
    /// the list. Other section names do nothing.
    /// </summary>
    private void ClearButtonsList(string section = "DatabaseSet")
    {
        if (section == "DatabaseSubset") {
            foreach (Transform child in DB_DownloadSubsetButtons_container.transform) {
                Destroy(child.gameObject);
            }
            DB_DownloadSubsetButtons.Clear();
        }
        else if (section == "DatabaseSet") {
            foreach (Transform child in DB_DownloadButtons_container.transform) {
                Destroy(child.gameObject);
            }
            DB_DownloadButtons.Clear();
        }
        
    }

    /// <summary>
    /// Re-enables every button in one list. The caller then disables the clicked button, which
    /// marks it as the selection.
    /// </summary>
    public void ResetDownloadButtonsState(string type = "DatabaseSet")
    {
        if (type == "DatabaseSubset") {
            for (int i = 0; i < DB_DownloadSubsetButtons.Count; i++) {
                DB_DownloadSubsetButtons[i].GetComponent<Button>().interactable = true;
            }            
        }
        else if (type == "DatabaseSet") {
            for (int i = 0; i < DB_DownloadButtons.Count; i++) {
                DB_DownloadButtons[i].GetComponent<Button>().interactable = true;
            }            
        }
        
    }

    /// <summary>
    /// The target's DB_DownloadButton.ButtonActionType picks the slot. DatabaseSubset fills the
    /// subset selection and enables its action button. DatabaseSet fills the set selection and
    /// enables both download and view-more. Any other type is ignored.
    /// </summary>
    public void SetTargetDownloadButton(GameObject obj)
    {
        if (obj.GetComponent<DB_DownloadButton>().ButtonActionType == "DatabaseSubset") {
            DB_DownloadDatabaseSubsetBtn_selected = obj;
            DB_DownloadSubsetBtn_action.GetComponent<Button>().interactable = true;

        }
        else if (obj.GetComponent<DB_DownloadButton>().ButtonActionType == "DatabaseSet") {
            DB_DownloadBtn_selected = obj;
            DB_DownloadBtn_action.GetComponent<Button>().interactable = true;
            DB_DownloadViewMoreBtn_action.GetComponent<Button>().interactable = true;
        }
        
    }

    
    public void DownloadDatabase(string url, string type = "DatabaseSet")
    {
        print("URL2 *** " + url);
        StartCoroutine(DownloadDatabase_enum(url, type));
    }

    private IEnumerator DownloadDatabase_enum(string url, string type = "DatabaseSet")
    {
        // A brief delay before the manifest request is sent.
        yield return new WaitForSeconds(0.01f);


       
        using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get(url))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            // The last URL segment labels the log lines.
            string[] pages = url.Split('/');
            int page = pages.Length - 1;


            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(pages[page] + ": Error: " + webRequest.error);
            }
            else
            {
                LogSystem.Log("Downloading File : " + url);
                Debug.Log(pages[page] + ":\nReceived: " + webRequest.downloadHandler.text);
                // Any type other than "DatabaseSet" is treated as a subset manifest.
                if (type == "DatabaseSet") {
                    StartCoroutine(DownloadDatabaseFiles_enum(webRequest.downloadHandler.text));
                }
                else {
                    StartCoroutine(DownloadDatabaseSubsetFiles_enum(webRequest.downloadHandler.text));
                }
                
            }
        }
        yield return null;
    }

    


    IEnumerator DownloadDatabaseSubsetFiles_enum(string json)
    {
        yield return new WaitForSeconds(0.01f);

        var jsonMap = JsonMapper.ToObject(json);
        // Every path in Models, Genes and Annotations is appended to this base to form its
        // download URL.
        var database_path = jsonMap["Info"][0]["database_path"].ToString();

        // Create Full List of Local Paths
        var databaseList = new List<string>();

        print("*** MODELS");
        List<string> modelLocalPaths = new List<string>();
        // Each category is an array of arrays of objects with local_path. All three are flattened,
        // in that order, into databaseList.
        for (int i = 0; i < jsonMap["Models"].Count; i++) {
            for (int j = 0; j < jsonMap["Models"][i].Count; j++) {
                var localPath = jsonMap["Models"][i][j]["local_path"].ToString();
                modelLocalPaths.Add(localPath);
                databaseList.Add(localPath);
            }            
        }

        print("*** GENES");
        List<string> geneLocalPaths = new List<string>();
        for (int i = 0; i < jsonMap["Genes"].Count; i++) {
            for (int j = 0; j < jsonMap["Genes"][i].Count; j++) {
                var localPath = jsonMap["Genes"][i][j]["local_path"].ToString();
                geneLocalPaths.Add(localPath);
                databaseList.Add(localPath);
            }            
        }

        print("*** ANNOTATIONS");
        List<string> annotationLocalPaths = new List<string>();
        for (int i = 0; i < jsonMap["Annotations"].Count; i++) {
            for (int j = 0; j < jsonMap["Annotations"][i].Count; j++) {
                var localPath = jsonMap["Annotations"][i][j]["local_path"].ToString();
                annotationLocalPaths.Add(localPath);
                databaseList.Add(localPath);
            }            
        }

        // If the manifest lists no files, no file coroutine starts and mode does not reach
        // Completed.
        int count = databaseList.Count;
        countDownloaded = 0;

        // Iterate through the full database list and download
        for (int i = 0; i < databaseList.Count; i++) {
            // With database_path "D/" and local_path "genes/a.json", the file is fetched from
            // "D/genes/a.json" and saved as "Genome Database/genes/a.json" under
            // persistentDataPath. The leading slash is trimmed only from the saved path.
            string localPath = databaseList[i];
            string fullPath = database_path + databaseList[i];

            if (root_folder != "") {
                localPath = root_folder + "/" + localPath.TrimStart('/');
            }

            LogSystem.Log("Saving File f: " + fullPath);
            LogSystem.Log("Saving File t: " + localPath);

            // All file coroutines start in the same frame, so the requests run concurrently and
            // finish in any order.
            StartCoroutine(DownloadFile_enum(i, count, localPath, fullPath));
        }
    }

    IEnumerator DownloadDatabaseFiles_enum(string json)
    {
        yield return new WaitForSeconds(0.01f);
        



        var jsonMap = JsonMapper.ToObject(json);
        print(json);
        var database_path = jsonMap["Info"][0]["database_path"].ToString();
        // Expects Info[0].database_path and a flat Database array of {local_path} objects, which
        // is the shape GenerateJSON produces.
        int count = jsonMap["Database"].Count;
        countDownloaded = 0;

        
        // Iterate through the database list and download
        for (int i = 0; i < jsonMap["Database"].Count; i++) {
            string localPath = jsonMap["Database"][i]["local_path"].ToString();
            string fullPath = database_path + localPath;

            if (root_folder != "") {
                localPath = root_folder + "/" + localPath.TrimStart('/');
            }

            LogSystem.Log("Saving File f: " + fullPath);
            LogSystem.Log("Saving File t: " + localPath);
            StartCoroutine(DownloadFile_enum(i, count, localPath, fullPath));
        }
       
    }
    

    /// <summary>
    /// Fetches one file, saves it on success, then advances the shared progress. A failed request
    /// is logged but still counts, so the pass ends after count completions whatever their outcome.
    /// Coroutines run one at a time on the main thread, and nothing yields between reading
    /// countDownloaded for the display and incrementing it. So each completion sees a distinct
    /// value: with count 4, the second to finish shows 0.5 and "2 / 4".
    /// </summary>
    private IEnumerator DownloadFile_enum(int i, int count, string local_path, string fullPath)
    {
        yield return null;

        using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get(fullPath)) {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            string[] pages = fullPath.Split('/');
            int page = pages.Length - 1;

            if (webRequest.result != UnityWebRequest.Result.Success) {
                Debug.Log(pages[page] + ": Error: " + webRequest.error);
            }
            else {
                print("URL " + local_path);
                SaveFile(local_path, webRequest.downloadHandler.text);
            }
            // Waits one frame after saving before updating the progress bar.
            yield return null;

            ProgressBarElement.SetHeading("Downloading database ...");
            ProgressBarElement.SetDetail(local_path ?? "");
            ProgressBarElement.SetPercentage((countDownloaded+1) / (float)(count));
            
            ProgressBarElement.SetFraction((countDownloaded + 1).ToString() + " / " + count.ToString());

            // Only the last completion switches the view to the finished state.
            if ((countDownloaded + 1) == count) {
                DB_DownloadBtn_action.SetActive(false);
                DB_DownloadViewMoreBtn_action.SetActive(false);
                DB_CancelBtn_action.GetComponent<Button>().interactable = false;


                MessageRef_downloading.SetActive(false);
                MessageRef_completed.SetActive(true);
                Button_AddMore.SetActive(true);
                LogSystem.Log("Database downloaded");
            }
            
        }
        // Incremented after the using block. Reaching count sets mode to Completed, which
        // DatabaseDownload_AutoDownload watches.
        countDownloaded += 1;
        if (countDownloaded == count) {
            mode = DatabaseDownloader.Mode.Completed;
            
        }

    }

    

    private void SaveFile(string path, string txt)
    {
        // GetFullPath resolves any ".." segments, so the check below sees the real target
        // location.
        string full = Path.GetFullPath(Path.Combine(Application.persistentDataPath + "/" + path));

        // Paths that resolve outside persistentDataPath are logged and skipped instead of written.
        if (!IsInsideFolder(Application.persistentDataPath, full)) {
            LogSystem.Log("Skipping file outside data folder: " + path);
            return;
        }

        string folder = Path.GetDirectoryName(full);

        LogSystem.Log("Saving File p: " + full);

        if (!Directory.Exists(folder)) {
            Directory.CreateDirectory(folder);
        }

        // A new file is written with a trailing line terminator. An existing file is replaced with
        // exactly the given text.
        if (!File.Exists(full)) {
            //create a file if there is no dedicated file
            Debug.Log("Create new file");
            StreamWriter sw = File.CreateText(full);
            sw.WriteLine(txt);
            sw.Close();
            
        }
        else {
            //Get the existing file if there is already a file with the same name
            Debug.Log("Overwrite file");
            File.WriteAllText(full, txt);
        }
    }

    /// <summary>
    /// Appends a separator to the normalized base, so a sibling such as "data2" does not match the
    /// base "data". The comparison is ordinal and case-sensitive. The base itself, without a
    /// trailing separator, does not count as inside.
    /// </summary>
    private static bool IsInsideFolder(string basePath, string fullPath)
    {
        string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(fullPath).StartsWith(root, StringComparison.Ordinal);
    }
    
}
