/*
 * Backs one selectable entry in the database download lists. Setup fills its label and paths. A
 * click goes through RunButtonAction to the DatabaseDownloader that the code finds by name in the
 * scene. The downloader re-enables every button in the same list and stores this button's btn
 * object as the selection. This button then turns its own Button off, so it reads as the chosen
 * one.
 */
using System.Collections.Generic;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;

public class DB_DownloadButton : MonoBehaviour
{
    [Header("Buttons")]
    public GameObject Download_btn;
    public GameObject View_btn;

    [Header("Server URL")] 
    public GameObject btn;

    [Header("Label")]
    public Text label;

    [Header("Enable Buttons")]
    private bool DisableButtons = true;

    [Header("Server URL")]
    public string ButtonActionType = "DatabaseSet";

    [Header("Server URL")]
    public string local_path;
    public string full_path;
    public string db_name;

    [Header("Server URL")]
    public string Json;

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

    /// <summary>
    /// DatabaseDownloader calls this overload with the set's version as the label, its path as fp
    /// and its manifest JSON URL as lp. So local_path ends up holding the URL that is later
    /// downloaded.
    /// </summary>
    public void Setup(string buttonActionType, string l, string fp, string lp)
    {
        if (buttonActionType == "DatabaseSet") {
            View_btn.SetActive(true);
        }
        ButtonActionType = buttonActionType;
        label.text = l;
        full_path = fp;
        local_path = lp;
        name = l;

        DisableButtonsCheck();
    }

    void DisableButtonsCheck()
    {
        if (DisableButtons) {
            View_btn.SetActive(false);
            Download_btn.SetActive(false);
        }
    }

    /// <summary>
    /// Used for subset entries. The json argument is a full manifest URL, stored in both Json and
    /// full_path; local_path keeps whatever it held before.
    /// </summary>
    public void Setup(string buttonActionType, string l, string json)
    {
        if (buttonActionType == "DatabaseSet") {
            View_btn.SetActive(true);
        }
        ButtonActionType = buttonActionType;
        this.Json = json;
        label.text = l;
        full_path = json;
        name = l;

        DisableButtonsCheck();
    }

    /// <summary>
    /// Any other action type, such as "ViewDetails", makes a click do nothing.
    /// </summary>
    public void RunButtonAction()
    {
        if (ButtonActionType == "DatabaseSubset") {
            ViewDetails();
        }
        else if (ButtonActionType == "DatabaseSet") {
            DownloadAll();
        }
    }

    public void ViewDetails()
    {
        var DatabaseDownloader = GameObject.Find("DatabaseDownloader");
        DatabaseDownloader.GetComponent<DatabaseDownloader>().ResetDownloadButtonsState("DatabaseSubset");
        DatabaseDownloader.GetComponent<DatabaseDownloader>().SetTargetDownloadButton(this.btn);
        this.GetComponent<Button>().interactable = false;
    }
    
    public void DownloadAll()
    {
        var DatabaseDownloader = GameObject.Find("DatabaseDownloader");
        DatabaseDownloader.GetComponent<DatabaseDownloader>().ResetDownloadButtonsState("DatabaseSet");
        DatabaseDownloader.GetComponent<DatabaseDownloader>().SetTargetDownloadButton(this.btn);
        this.GetComponent<Button>().interactable = false;
    }

}
