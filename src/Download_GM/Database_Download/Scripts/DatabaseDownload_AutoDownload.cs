/*
 * Starts a one-time download of the default database set and loads SceneName1 when it ends. The
 * PlayerPrefs key "DownloadDefaultDB" gates both ends. Start fires only when the key is missing or
 * "True". The completion handler flips the key to "False" before loading the scene, so later
 * launches skip the automatic download.
 */
using System;
using System.Linq;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DatabaseDownload_AutoDownload : MonoBehaviour
{
    [Header("DatabaseDownloader (Manager)")]
    public DatabaseDownloader DatabaseDownloader;

    [Header("Auto Download Link")]
    public string DefaultDatabaseURL = "http://genome-viewer.example/api/databases/Default/Database.json";

    public string SceneName1 = "MainMenu"; 

    // Start is called before the first frame update
    void Start()
    {
        // A missing key counts as a first run. Writing "True" first lets the key check inside
        // AutoDownloadStatusInitialize pass.
        if (!PlayerPrefs.HasKey("DownloadDefaultDB") || (PlayerPrefs.GetString("DownloadDefaultDB") == "True")) {
            PlayerPrefs.SetString("DownloadDefaultDB", "True");
            AutoDownloadStatusInitialize();
            DatabaseDownloader.DownloadDatabase(DefaultDatabaseURL, "DatabaseSet");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Polled each frame because the downloader exposes completion only through its mode field.
        // That field is set to Completed once every file coroutine has finished.
        CheckAutoDownloadComplete();
    }

    private void CheckAutoDownloadComplete()
    {
        if (DatabaseDownloader.mode == DatabaseDownloader.Mode.Completed) {
            AutoDownloadStatusComplete();
        }
    }

    private void AutoDownloadStatusInitialize() {

        if (PlayerPrefs.HasKey("DownloadDefaultDB") && (PlayerPrefs.GetString("DownloadDefaultDB") == "True")) {
            
            DatabaseDownloader.SectionDownloadProgress.SetActive(true);
            DatabaseDownloader.DB_DownloadBtn_action.GetComponent<Button>().interactable = false;
            DatabaseDownloader.DB_DownloadViewMoreBtn_action.GetComponent<Button>().interactable = false;
            DatabaseDownloader.MessageRef_downloading.SetActive(true);    
        }
        
    }

    private void AutoDownloadStatusComplete() {
        
        if (PlayerPrefs.HasKey("DownloadDefaultDB") && (PlayerPrefs.GetString("DownloadDefaultDB") == "True")) {
            
            PlayerPrefs.SetString("DownloadDefaultDB", "False");
            SceneManager.LoadScene(SceneName1, LoadSceneMode.Single);
        }
        
    }

    
}
