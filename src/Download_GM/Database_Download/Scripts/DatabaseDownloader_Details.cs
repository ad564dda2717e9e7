/*
 * Expands the selected database set into per-file entries. It fetches the URL held in local_path
 * of the downloader's selected set button and parses a Database array of objects with full_path
 * and local_path. It then adds one DB_DownloadButton per entry to the downloader's set container
 * and button list. It uses the DatabaseDownloader's prefab, container and list rather than keeping
 * its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;

public class DatabaseDownloader_Details : MonoBehaviour
{
    public DatabaseDownloader DatabaseDownloader;
    public LogSystem LogSystem;

    // Start is called before the first frame update
    void Start()
    {
    
    }

    // Update is called once per frame
    void Update()
    {

    }


    public void LoadSelectedDatabaseDetails()
    {
        // DB_DownloadBtn_selected must already be set through SetTargetDownloadButton.
        GetAvailableDatabaseDetails(DatabaseDownloader.DB_DownloadBtn_selected.GetComponent<DB_DownloadButton>().local_path);
    }



    public void GetAvailableDatabaseDetails(string url)
    {
        LogSystem.Log("Getting Available DBs Details: " + url);
        StartCoroutine(GetAvailableDatabaseDetails_enum(url));
    }

    IEnumerator GetAvailableDatabaseDetails_enum(string url)
    {
        print(url);
        yield return null;

        using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get(url)) {
            // Request and wait for the desired page.
            string json = "";
            yield return webRequest.SendWebRequest();

            string[] pages = url.Split('/');
            int page = pages.Length - 1;


            // On failure only a log line is written and no entries are added.
            if (webRequest.result != UnityWebRequest.Result.Success) {
                LogSystem.Log("Network Error : " + webRequest.error);
            }
            else {
                LogSystem.Log("Available Databases Loaded");
                json = webRequest.downloadHandler.text;
                CreateDatabaseDetailsList(json);
            }
        }
    }

    private void CreateDatabaseDetailsList(string json)
    {
        LogSystem.Log("Generating Databases List");
        print(json);

        var jsonMap = JsonMapper.ToObject(json);
        
        for (int i = 0; i < jsonMap["Database"].Count; i++)  {
            var currentJsonObj = jsonMap["Database"][i];
            var full_path = currentJsonObj["full_path"].ToString();
            var local_path = currentJsonObj["local_path"].ToString();

            // New entries are appended next to any buttons already in the set container.
            GameObject DB_DownloadButton_go = Instantiate(DatabaseDownloader.DB_DownloadButton_prefab, DatabaseDownloader.DB_DownloadButtons_container.transform);
            DatabaseDownloader.DB_DownloadButtons.Add(DB_DownloadButton_go);
            // The "ViewDetails" action type matches neither branch of RunButtonAction or
            // SetTargetDownloadButton, so clicking these entries does nothing. local_path serves
            // as both the label and the local path.
            DB_DownloadButton_go.GetComponent<DB_DownloadButton>().Setup("ViewDetails", local_path, full_path, local_path);
        }
    }

   
}
