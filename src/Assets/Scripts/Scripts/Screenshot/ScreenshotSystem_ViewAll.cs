/*
 * Fills a container with one thumbnail row per screenshot file each time this object is enabled,
 * after first tearing down the rows from the previous time. The file list comes from
 * ScreenshotSystem.GetFilesInPath on its screenshot_folder, and each row is set up through the
 * thumbnail's SetName, SetFilepath and SetImage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenshotSystem_ViewAll : MonoBehaviour
{

    [Header("Reference Managers")]
    public ScreenshotSystem ScreenshotSystem;

    public GameObject imagesContainer;


    [Header("Thumbnail Prefab")]
    public GameObject screenshotSaved_prefab;



    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }



    // ======================================== == ========================================
    // Enable Script
    void OnEnable()
    {
        // Destroy is deferred to the end of the frame, so the old rows still sit beside the new
        // ones until then.
        ClearAllThumbnails();
        LoadAllThumbnails();
    }



    // ======================================== == ========================================
    // Start Functions

    public void ClearAllThumbnails()
    {

        // 1 : Destroy
        foreach (Transform child in imagesContainer.transform)
        {
            // The thumbnail's texture and sprite, made when it was loaded
            Sprite sprite = child.GetComponent<ScreenshotSystem_Thumbnail>().image.sprite;
            if (sprite != null)
            {
                // The texture and sprite are built at runtime by the thumbnail's SetImage and are
                // not freed along with the GameObject, so they are destroyed explicitly.
                Destroy(sprite.texture);
                Destroy(sprite);
            }
            Destroy(child.gameObject);
        }


    }
    public void LoadAllThumbnails()
    {
        string path = ScreenshotSystem.screenshot_folder;
        string extension = "*.jpg";
        List<string> files = ScreenshotSystem.GetFilesInPath(path, extension);

        StartCoroutine(LoadImages_enum(files));
        LogSystem.Instance.Log("<b>[Screenshot System][View All]</b> LoadAllThumbnails / ");
    }



    

    /// <summary>
    /// Every row is built in the same frame, and the single yield at the end only makes this a
    /// coroutine. Rows are numbered from 1, so the third file gives "Screenshot 3".
    /// </summary>
    private IEnumerator LoadImages_enum(List<string> files)
    {
        LogSystem.Instance.Log("<b>[Screenshot System][View All]</b> LoadImages_enum / file count : "+files.Count);
        for (int i = 0; i < files.Count; i++)
        {

            GameObject fileRowObj = Instantiate(screenshotSaved_prefab, imagesContainer.transform);
            ScreenshotSystem_Thumbnail fileRow = fileRowObj.GetComponent<ScreenshotSystem_Thumbnail>();

            fileRowObj.name = "Screenshot " + (i + 1);
            LogSystem.Instance.Log("<b>[Screenshot System][View All]</b> file : " + fileRowObj.name);
            fileRow.SetName(files[i]);
            fileRow.SetFilepath(files[i]);
            fileRow.SetImage(files[i]);
            

        }

        yield return null;
    }





}
