/*
 * Downloads genome database files from a server into the app's persistent data folder and drives
 * the download screen. On Start it fetches a catalog JSON and creates one DB_DownloadButton entry
 * under the container for each listed database. Picking an entry goes through
 * SetTargetDownloadButton, which enables the Download and Cancel buttons. DownloadSelectedDatabase
 * then fetches that entry's manifest JSON and downloads each listed file in sequence, saving it
 * through SaveFile and moving the progress bar. A "DownloadDefaultDB" PlayerPrefs flag switches to
 * the progress views at the start and returns to the MainMenu scene at the end. GetRequest2 and
 * GetRequest3 form a second, callback-based manifest path with no UI updates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Security.Policy;
using System.IO;
using LitJson;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DatabaseDownloader_GV : MonoBehaviour
{
    /// <summary>
    /// Receives either the response body or the error text from GetRequest2_enum, with nothing
    /// marking which one it is.
    /// </summary>
    public delegate void ServerCallback(string result);

    [Header("Server URL")]
    public readonly string serverUrl = "http://argv.example/";
    public readonly string serverApiUrl = "http://argv.example/api/";
    string url_db = "http://argv.example/api/databases/Databases.json";

    
    [Header("Progress Bar")]
    public ProgressBarElement ProgressBarElement;

    [Header("Local Root Folder")]
    string root_folder = "Genome Database";

    [Header("LogSystem")]
    public LogSystem LogSystem;
    
    public GameObject DB_DownloadButton_prefab;

    public GameObject DB_DownloadButtons_container;

    /// <summary>
    /// Set by SetTargetDownloadButton. DownloadSelectedDatabase reads the manifest location from
    /// this object, so a selection must exist before that call.
    /// </summary>
    public GameObject DB_DownloadBtn_selected;
    [Header("Button References ")]
    public GameObject DB_DownloadBtn_action;
    public GameObject DB_DownloadCompleteBtn_action;
    public GameObject DB_CancelBtn_action;
    
    [Header("Message References")]
    public GameObject MessageRef_downloading;
    public GameObject MessageRef_completed;

    [Header("Container References")]
    public GameObject DownloadListScrollView;
    public GameObject DownloadProgressView;
    public GameObject DownloadLogView;

    /// <summary>
    /// Filled by CreateDatabaseList with one object per catalog item. ResetDownloadButtonsState
    /// walks it to re-enable them all.
    /// </summary>
    public List<GameObject> DB_DownloadButtons;

    public TextAsset database_sample;
    public TextAsset databases_sample;

    // Start is called before the first frame update
    void Start()
    {
        // Fetches the catalog at startup, so the list of entries appears once the request
        // completes.
        GetAvailableDatabases();
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    /*
     * MENU ACTIONS
     * */

     public void DownloadSelectedDatabase()
    {
        // The selected entry's local_path is used as the URL of the manifest JSON.
        string jsonUrl = DB_DownloadBtn_selected.GetComponent<DB_DownloadButton>().local_path;

        // Swaps the list for the progress and log views before the coroutine starts.
        DownloadListScrollView.SetActive(false);
        DownloadProgressView.SetActive(true);
        DownloadLogView.SetActive(true);

        DownloadDatabase(jsonUrl);

        
        // Stops the download from being started again while files are arriving.
        DB_DownloadBtn_action.GetComponent<Button>().interactable = false;
        MessageRef_downloading.SetActive(true);
    }

    public void ResetDownloadButtonsState()
    {
        // Re-enables every catalog entry, so only one entry stays disabled after a click.
        for (int i = 0; i < DB_DownloadButtons.Count; i++)
            DB_DownloadButtons[i].GetComponent<Button>().interactable = true;
    }

    public void SetTargetDownloadButton(GameObject obj)
    {
        DB_DownloadBtn_selected = obj;
        // Download and Cancel become usable only once an entry has been chosen.
        DB_DownloadBtn_action.GetComponent<Button>().interactable = true;
        DB_CancelBtn_action.GetComponent<Button>().interactable = true;
    }

    /*
     * GET AVAILABLE DBS
     * */

    public void GetAvailableDatabases()
    {
        string url_availdbs = "http://argv.example/api/databases/Databases.json";
        LogSystem.Log("Getting Available DBs : " + url_availdbs);
        StartCoroutine(GetAvailableDatabases_enum(url_availdbs));
    }
    IEnumerator GetAvailableDatabases_enum(string uri)
    {
        // Waits one frame before sending the request.
        yield return null;

        string text = "";
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            yield return webRequest.SendWebRequest();

            string[] pages = uri.Split('/');
            int page = pages.Length - 1;

            if (webRequest.result != UnityWebRequest.Result.Success)
            { LogSystem.Log("Network Error : " + webRequest.error); }
            else
            {
                text = webRequest.downloadHandler.text;
                // The list is built only on success. A failed request is logged and the container
                // stays empty.
                CreateDatabaseList(text);
            }
        }
    }


    void CreateDatabaseList(string json)
    {
        // Expects {"Databases":[{"version","path","json"}, ...]}. A missing key or field throws
        // here and stops the list partway.
        JsonData data = JsonMapper.ToObject(json);
        for (int db = 0; db < data["Databases"].Count; db++)
        {
            string DBver = data["Databases"][db]["version"].ToString();
            string DBPath = data["Databases"][db]["path"].ToString();
            string DBJSON = data["Databases"][db]["json"].ToString();
            GameObject btnGO = Instantiate(DB_DownloadButton_prefab, DB_DownloadButtons_container.transform);
            DB_DownloadButtons.Add(btnGO);
            // Each entry receives its version, path and manifest reference from the catalog item.
            btnGO.GetComponent<DB_DownloadButton>().Setup("DownloadAll", DBver, DBPath, DBJSON);
        }
    }


    public void DownloadDatabase(string url)
    {
        StartCoroutine(DownloadDatabase_enum(url));
    }
    IEnumerator DownloadDatabase_enum(string url)
    {
        // With the default-database flag set to "True", this does the same view switch as
        // DownloadSelectedDatabase.
        if (PlayerPrefs.HasKey("DownloadDefaultDB") && PlayerPrefs.GetString("DownloadDefaultDB") == "True")
        {
            DownloadListScrollView.SetActive(false);
            DownloadProgressView.SetActive(true);
            DownloadLogView.SetActive(true);
            DB_DownloadBtn_action.GetComponent<Button>().interactable = false;
            MessageRef_downloading.SetActive(true);
        }
        
        yield return null;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            yield return webRequest.SendWebRequest();

            string[] pages = url.Split('/');
            // The last URL segment labels the printed messages, e.g. "Databases.json" for
            // ".../databases/Databases.json".
            int page = pages.Length - 1;

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                print(pages[page] + ": Error: " + webRequest.error);
            }
            else
            {
                LogSystem.Log("Downloading File : " + url);
                print(pages[page] + ":\nReceived: " + webRequest.downloadHandler.text);
                // The file downloads run in their own coroutine, which is not awaited. This
                // coroutine ends one frame later while the files keep downloading.
                StartCoroutine(DownloadDatabaseFiles_enum(webRequest.downloadHandler.text));
            }
        }
        yield return null;
    }
    IEnumerator DownloadDatabaseFiles_enum(string json)
    {
        // Expects {"Database":[{"full_path","local_path"}, ...]}. Files are fetched one at a time,
        // in list order.
        JsonData data = JsonMapper.ToObject(json);

        for (int i = 0; i < data["Database"].Count; i++)
        {

            string url = data["Database"][i]["full_path"].ToString();
            string local_path = data["Database"][i]["local_path"].ToString();
            if (root_folder != "")
                local_path = root_folder + "/" + local_path.TrimStart('/');

            LogSystem.Log("Saving File f: " + url);
            LogSystem.Log("Saving File t: " + local_path);

            using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
            {
                yield return webRequest.SendWebRequest();

                string[] pages = url.Split('/');
                int page = pages.Length - 1;
                if (webRequest.result != UnityWebRequest.Result.Success)
                {
                    print(pages[page] + ": Error: " + webRequest.error);
                }
                else
                {
                    print(pages[page] + ":\nReceived: " + webRequest.downloadHandler.text);
                    // A file is saved only when its request succeeds. A failure is only printed,
                    // and the progress bar still advances for it.
                    SaveFile(local_path, webRequest.downloadHandler.text);
                }

                ProgressBarElement.SetHeading("Downloading database ...");
                ProgressBarElement.SetDetail(data["Database"][i]["full_path"].ToString()??"");
                // With 3 entries, the first pass sets 1/3 ≈ 0.333 and "1 / 3", and the last pass
                // sets 1.0 and "3 / 3".
                ProgressBarElement.SetPercentage((float)(i+1) / data["Database"].Count);
                ProgressBarElement.SetFraction((i + 1).ToString() + " / " + data["Database"].Count.ToString());

                // The finished state is shown on the last entry even if some downloads failed.
                // With an empty list it is never shown.
                if (i + 1 == data["Database"].Count)
                {
                    DB_DownloadBtn_action.SetActive(false);
                    DB_DownloadCompleteBtn_action.SetActive(true);
                    DB_CancelBtn_action.GetComponent<Button>().interactable = false;
                    MessageRef_downloading.SetActive(false);
                    MessageRef_completed.SetActive(true);
                    LogSystem.Log("Database downloaded");
                }
            }



        }

        if (PlayerPrefs.HasKey("DownloadDefaultDB") && PlayerPrefs.GetString("DownloadDefaultDB") == "True")
        {
            // The flag is reset before loading MainMenu, so the next run doesn't repeat the
            // default download. This also happens when the manifest lists no files.
            PlayerPrefs.SetString("DownloadDefaultDB", "False");
            SceneManager.LoadScene("MainMenu");
        }
    }



    /// <summary>
    /// Fetches a manifest and hands its text to GetRequest3 through the callback.
    /// </summary>
    public void GetRequest2(string url)
    {
        StartCoroutine(GetRequest2_enum(url, (string server_response_str) => {
            GetRequest2_action(server_response_str);
            return;
        }));
    }
    IEnumerator GetRequest2_enum(string uri, ServerCallback cb)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            string[] pages = uri.Split('/');
            int page = pages.Length - 1;

            // Only network errors reach this branch. HTTP error responses take the else branch,
            // and their body is passed on like a normal manifest.
            if (webRequest.isNetworkError)
            {
                print(pages[page] + ": Error: " + webRequest.error);
                cb.Invoke(webRequest.error);
            }
            else
            {
                print(pages[page] + ":\nReceived: " + webRequest.downloadHandler.text);
                cb.Invoke(webRequest.downloadHandler.text);
            }
            
        }
    }
    void GetRequest2_action(string server_response_str)
    {
        print(server_response_str);
        GetRequest3(server_response_str);
    }




    /// <summary>
    /// Downloads every file listed in a manifest JSON string in sequence, with no progress or
    /// button updates.
    /// </summary>
    public void GetRequest3(string json)
    {
        StartCoroutine(GetRequest3_enum(json));
    }
    IEnumerator GetRequest3_enum(string json)
    {
        JsonData data = JsonMapper.ToObject(json);

        for (int i = 0; i < data["Database"].Count; i++)
        {
            
            string url = data["Database"][i]["full_path"].ToString();
            // This path saves to local_path as given, without the root_folder prefix.
            string local_path = data["Database"][i]["local_path"].ToString();

            using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
            {
                // Request and wait for the desired page.
                yield return webRequest.SendWebRequest();

                string[] pages = url.Split('/');
                int page = pages.Length - 1;
                if (webRequest.result != UnityWebRequest.Result.Success)
                {
                    print(pages[page] + ": Error: " + webRequest.error);
                }
                else
                {
                    print(pages[page] + ":\nReceived: " + webRequest.downloadHandler.text);
                    GetRequest3_action(local_path, webRequest.downloadHandler.text);
                }
            }
        }
    }
    void GetRequest3_action(string path, string server_response_str)
    {
        print("SAVE FILE " + path);
        print(server_response_str);
        SaveFile(path, server_response_str);
    }


    /// <summary>
    /// Writes txt to persistentDataPath/path, creating missing directories first.
    /// </summary>
    void SaveFile(string path, string txt)
    {
        string dataPath = Path.Combine(Application.persistentDataPath + '/' + path);
        string directoryPath = Path.Combine(Application.persistentDataPath + '/' + Path.GetDirectoryName(path));
        print("dataPath : " + dataPath);
        // A path that resolves outside the persistent data folder, e.g. one containing "../..", is
        // logged and not written.
        if (!IsInsidePersistentDataPath(dataPath))
        {
            LogSystem.Log("Skipping File p: " + dataPath);
            return;
        }
        LogSystem.Log("Saving File p: " + dataPath);
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
        // A new file gets txt followed by a line break from WriteLine. An existing file is
        // replaced with txt exactly.
        if (!File.Exists(dataPath))
        {
            Debug.Log("Create new file");
            
            StreamWriter writer = File.CreateText(dataPath);
            writer.WriteLine(txt);
            writer.Close();
        }
        else
        {
            Debug.Log("Overwrite file");
            File.WriteAllText(dataPath, txt);
        }
    }

    /// <summary>
    /// Resolves both paths to absolute form and checks whether path lies under the persistent data
    /// folder.
    /// </summary>
    bool IsInsidePersistentDataPath(string path)
    {
        try
        {
            string basePath = Path.GetFullPath(Application.persistentDataPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            // Ordinal comparison is case-sensitive, so a path that differs only in letter case
            // counts as outside.
            return fullPath.StartsWith(basePath, System.StringComparison.Ordinal);
        }
        catch (System.Exception)
        {
            // Any error while resolving the path, such as invalid characters, makes it count as
            // outside.
            return false;
        }
    }
}
