/*
 * Holds one download entry. When clicked, it re-enables the downloader's set buttons, hands its
 * btn object to the downloader as the target and disables its own Button. Unlike
 * DB_DownloadButton, it has no View/Download children, and it runs the same action whatever
 * ButtonActionType holds.
 */
using System.Collections.Generic;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;

public class DB_DownloadPartial_Button : MonoBehaviour
{
    

    [Header("Server URL")] 
    public GameObject btn;

    [Header("Label")]
    public Text label;

    [Header("Server URL")]
    public string ButtonActionType = "DownloadPartial";

    [Header("Server URL")]
    public string local_path;
    public string full_path;
    public string db_name;

    [Header("Download JSON")]
    public string json;


    [Header("Files")] 
    private List<string> files = new List<string>();

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Setup(string buttonActionType, string l, string fp, string lp)
    {
        
        ButtonActionType = buttonActionType;
        label.text = l;
        full_path = fp;
        local_path = lp;
        name = l;
    }

    /// <summary>
    /// Leaves ButtonActionType at its default or inspector value, since only the four-argument
    /// overload sets it.
    /// </summary>
    public void Setup(string l, string json)
    {
        
        label.text = l;
        this.json = json;
        name = l;
    }

    public void RunButtonAction()
    {
        Download();
    }

    
    public void Download()
    {
        var DatabaseDownloader = GameObject.Find("DatabaseDownloader");
        DatabaseDownloader.GetComponent<DatabaseDownloader>().ResetDownloadButtonsState("DatabaseSet");
        // SetTargetDownloadButton reads a DB_DownloadButton component from btn, so the object
        // assigned here needs one.
        DatabaseDownloader.GetComponent<DatabaseDownloader>().SetTargetDownloadButton(this.btn);
        this.GetComponent<Button>().interactable = false;
    }

}
