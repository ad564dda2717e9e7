/*
 * Fills the screenshot gallery each time it is enabled. It shows a loading object, destroys old
 * thumbnails, waits 0.1 seconds, then instantiates one thumbnail per *.jpg name returned by
 * ScreenshotSystem.GetFilesInPath. The loading object is hidden a frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenshotSystem_ViewAll_GV : MonoBehaviour
{
    [Header("Reference Managers")]
    public ScreenshotSystem_GV ScreenshotSystem;
    public GameObject imagesContainer;

    [Header("Thumbnail Prefab")]
    public GameObject screenshotSaved_prefab;

    [Header("Loading obj")]
    public GameObject LoadingObject;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnEnable()
    {

        StartCoroutine(OnEnable_enum());

    }

    IEnumerator OnEnable_enum()
    {

        LoadingObject.SetActive(true);
        //Clear Menu Images
        ClearAllThumbnails();

        // Destroy takes effect at the end of the frame, so the short wait lets the old thumbnails
        // go before new ones are added.
        yield return new WaitForSeconds(0.1f);

        //Load images
        LoadAllThumbnails();
    }

    public void ClearAllThumbnails()
    {
        // Also called by ScreenshotSystem_GV after it deletes all files.
        foreach (Transform child in imagesContainer.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void LoadAllThumbnails()
    {

        string folder = ScreenshotSystem.screenshot_folder;
        string screenshot_extension = "*.jpg";
        List<string> files = ScreenshotSystem.GetFilesInPath(folder, screenshot_extension);

        StartCoroutine(LoadImages_enum(files));

        LogSystem.Instance.Log("<b>[Screenshot System][View All]</b> LoadAllThumbnails / ");

    }

    IEnumerator LoadImages_enum(List<string> files)
    {
        for (int f = 0; f < files.Count; f++)
        {

            GameObject screenshot = Instantiate(screenshotSaved_prefab, imagesContainer.transform);
            ScreenshotSystem_Thumbnail_GV script = screenshot.GetComponent<ScreenshotSystem_Thumbnail_GV>();
            // Names count from one: the first file gives "Screenshot 1".
            screenshot.name = "Screenshot " + (f + 1);
            // The system reference is set first because SetImage reads the folder paths from it.
            script.ScreenshotSystem = ScreenshotSystem;
            script.SetName(files[f]);
            script.SetFilepath(files[f]);
            script.SetImage(files[f]);

        }

        yield return null;

        LoadingObject.SetActive(false);

    }
}
