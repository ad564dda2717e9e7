using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row in the screenshot list. filepath holds the bare file name, which the single view
/// prefixes with the folder.
/// </summary>
public class ScreenshotSystem_Thumbnail : MonoBehaviour
{

    [Header("Reference Objects")]
    public GameObject fullScreenImage_prefab;
    public Text text;
    public Image image;

    public ScreenshotSystem ScreenshotSystem;

    [Header("Reference Values")]
    public string file;
    public string filepath;

    public string screenshot_folder;
    public string screenshot_folder_resource;



    // Start is called before the first frame update
    void Start()
    {
        // Needs an active object named exactly "Screenshot [System]", because GameObject.Find
        // skips inactive ones.
        ScreenshotSystem = GameObject.Find("Screenshot [System]").GetComponent<ScreenshotSystem>();
        screenshot_folder = ScreenshotSystem.screenshot_folder;
        screenshot_folder_resource = ScreenshotSystem.screenshot_folder_resource;
    }



    // Update is called once per frame
    void Update()
    {
        
    }


    // THIS IS THE MAGIC FUNCTION THAT WILL ALLOW US TO LOAD A PREVIOSULY TAKEN SCREENSHOT
    public void LoadImage()
    {
        GameObject obj = GameObject.Find("Screenshot [System]");
        obj.GetComponent<ScreenshotSystem>().ScreenshotContainer.GetComponent<ScreenshotSystem_ViewSingle>().SetImage(filepath);
        obj.GetComponent<ScreenshotSystem>().ScreenshotContainer.SetActive(true);
    }




    public void SetFilepath(string txt)
    {
        this.filepath = txt;
    }

    public void SetName(string txt)
    {
        this.file = txt;
        this.text.text = txt;
    }



    // THIS IS THE MAGIC FUNCTION THAT WILL ALLOW US TO LOAD A PREVIOSULY TAKEN SCREENSHOT
    public void SetImage(string filename)
    {
        ScreenshotSystem = GameObject.Find("Screenshot [System]").GetComponent<ScreenshotSystem>();
        screenshot_folder = ScreenshotSystem.screenshot_folder;
        screenshot_folder_resource = ScreenshotSystem.screenshot_folder_resource;

        // Remove file Extension
        string filenameWithoutExtension = filename.Substring(0, filename.LastIndexOf('.'));
        // Load Image
        var sprite = Resources.Load<Sprite>(screenshot_folder_resource + filenameWithoutExtension);
        //Set in Image Component in Unity
        image.GetComponent<Image>().sprite = sprite;




        var bytes = File.ReadAllBytes(screenshot_folder + filename);
        // LoadImage resizes the texture to the decoded image, so the sprite rect below uses the
        // real image size.
        var texture = new Texture2D(Screen.width, Screen.height);
        texture.LoadImage(bytes);
        this.image.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
    }



}
