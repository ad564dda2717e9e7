/*
 * A selectable list entry for one database. Setup fills its label and paths. Clicking it makes the
 * scene's DatabaseDownloader_GV re-enable every entry and select this one, then disables this
 * entry's own Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class DB_DownloadButton_GV : MonoBehaviour
{
    public string local_path;
    public string full_path;
    public string db_name;

    public GameObject btn;
    public Text label;
   


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Setup(string l, string fp, string lp)
    {
        label.text = l;
        full_path = fp;
        local_path = lp;
    }

    public void RunButtonAction()
    {
        GameObject databaseDownloader = GameObject.Find("DatabaseDownloader");
        databaseDownloader.GetComponent<DatabaseDownloader_GV>().ResetDownloadButtonsState();
        databaseDownloader.GetComponent<DatabaseDownloader_GV>().SetTargetDownloadButton(btn);
        // Runs after ResetDownloadButtonsState, so this entry stays disabled while the others
        // become clickable again.
        GetComponent<Button>().interactable = false;
    }
}
