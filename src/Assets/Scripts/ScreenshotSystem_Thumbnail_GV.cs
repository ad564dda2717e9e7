/*
 * Shows one saved screenshot as a gallery thumbnail with its name. On LoadImage it hands its file
 * name to the single-image view and switches to the ViewThumbnail section. SetImage reads the file
 * from the screenshot folder into a new texture and sprite, which OnDestroy releases together with
 * the thumbnail.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotSystem_Thumbnail_GV : MonoBehaviour
{

    [Header("Reference Objects")]
    public GameObject fullScreenImage_prefab;
    public Text text;
    public Image image;
    public ScreenshotSystem_GV ScreenshotSystem;

    [Header("Reference Values")]
    public string file;
    /// <summary>
    /// Holds the bare file name set by the gallery; ScreenshotSystem_ViewSingle_GV prepends the
    /// folder itself.
    /// </summary>
    public string filepath;
    public string screenshot_folder;
    public string screenshot_folder_resource;

    void Start(){
        screenshot_folder = ScreenshotSystem.screenshot_folder;
        screenshot_folder_resource = ScreenshotSystem.screenshot_folder_resource;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void LoadImage()
    {
        ScreenshotSystem.ScreenshotContainer.GetComponent<ScreenshotSystem_ViewSingle_GV>().SetImage(filepath);
        ScreenshotSystem.LoadSection("ViewThumbnail");

    }

    public void SetFilepath(string txt)
    {
        filepath = txt;
    }

    public void SetName(string txt)
    {
        file = txt;
        text.text = txt;
    }

    public void SetImage(string filename)
    {

        // The paths are copied again here because the gallery calls SetImage right after
        // instantiating, before this object's Start has run.
        screenshot_folder = ScreenshotSystem.screenshot_folder;
        screenshot_folder_resource = ScreenshotSystem.screenshot_folder_resource;

        // Cuts at the last dot only, so "a.b.jpg" gives "a.b".
        string filename_noext = filename.Substring(0, filename.LastIndexOf('.'));

        Sprite spriteSample = Resources.Load<Sprite>(screenshot_folder_resource + filename_noext);

        image.GetComponent<Image>().sprite =  spriteSample;

        byte[] FileData;
        
        FileData = File.ReadAllBytes(screenshot_folder + filename);

        Texture2D Tex2D;

        // The starting size does not matter: LoadImage resizes the texture to the decoded image.
        Tex2D = new Texture2D(Screen.width, Screen.height);

        // Load data into the texture.
        Tex2D.LoadImage(FileData);
        
        // Create a sprite using the new texture.
        Sprite NewSprite = Sprite.Create(Tex2D, new Rect(0, 0, Tex2D.width, Tex2D.height), new Vector2(0.5f, 0.5f));
        
        // Apply the sprite.
        image.GetComponent<Image>().sprite =  NewSprite;
        
    }

    // The gallery clears its thumbnails by destroying them: the picture's texture goes with its thumbnail
    void OnDestroy()
    {
        if (image.sprite != null)
        {
            Destroy(image.sprite.texture);
        }
    }


}
