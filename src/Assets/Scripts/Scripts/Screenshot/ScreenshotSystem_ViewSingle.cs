using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using System.ComponentModel;
using System.IO;

public class ScreenshotSystem_ViewSingle : MonoBehaviour
{
    [Header("References")]
    public ScreenshotSystem ScreenshotSystem;

    public Image image;
    public Text file;

    [Header("Details")]
    public string filepath;
    public string screenshot_folder;

    [Header("Setup Share")]
    public EmailManagerForm EmailManagerForm;
    

    // Start is called before the first frame update
    void Start()
    {
        screenshot_folder = ScreenshotSystem.screenshot_folder;
    }





    // ======================================== == ========================================
    // Open Email Form

    public void SetShare()
    {
        // Run Email Manager Form with Filepath
        EmailManagerForm.Setup(this.filepath); 
    }








    // ======================================== == ========================================
    // Coverts

    // THIS IS THE MAGIC FUNCTION THAT WILL ALLOW US TO LOAD A PREVIOSULY TAKEN SCREENSHOT
    public void SetImage(string filename)
    {
        screenshot_folder = ScreenshotSystem.screenshot_folder;
        // filename is the bare name. The folder is read again on each call, so this works even
        // before Start has run.
        filepath = screenshot_folder + filename;

        // Read before the old sprite is released, so a failed read leaves the previous image on
        // screen.
        var bytes = File.ReadAllBytes(filepath);
        // The screenshot shown before, released
        if (image.sprite != null)
        {
            // Sprites from Sprite.Create and their textures are not freed automatically.
            Destroy(image.sprite.texture);
            Destroy(image.sprite);
        }
        // LoadImage replaces this size with the decoded image's size.
        var texture = new Texture2D(Screen.width, Screen.height);
        texture.LoadImage(bytes);
        this.image.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
        this.file.text = filename;
    }





    // ======================================== == ========================================
    // Open Explorer

    public void OpenImagesFolder()
    {
        OpenInFileBrowser(screenshot_folder);
    }
    
    /// <summary>
    /// Both are tried on every platform; the one whose program cannot start throws Win32Exception,
    /// which is caught.
    /// </summary>
    public static void OpenInFileBrowser(string path)
    {
        OpenInWinFileBrowser(path);
        OpenInMacFileBrowser(path);
    }

    public static void OpenInMacFileBrowser(string path)
    {
        bool openInsidesOfFolder = false;

        // try mac
        string macPath = path.Replace("\\", "/"); // mac finder doesn't like backward slashes

        if (Directory.Exists(macPath)) // if path requested is a folder, automatically open insides of that folder
        {
            openInsidesOfFolder = true;
        }

        // Quoting keeps a path with spaces as one argument.
        if (!macPath.StartsWith("\""))
        {
            macPath = "\"" + macPath;
        }

        if (!macPath.EndsWith("\""))
        {
            macPath = macPath + "\"";
        }

        // "-R" reveals the file in Finder; without it, the folder itself is opened.
        string arguments = (openInsidesOfFolder ? "" : "-R ") + macPath;

        try
        {
            Process.Start("open", arguments);
        }
        catch (Win32Exception e)
        {
            // tried to open mac finder in windows
            // just silently skip error
            // we currently have no platform define for the current OS we are in, so we resort to this
            e.HelpLink = ""; // do anything with this variable to silence warning about not using it
        }
    }

    public static void OpenInWinFileBrowser(string path)
    {


        bool openInsidesOfFolder = false;

        // try windows
        string winPath = path.Replace("/", "\\"); // windows explorer doesn't like forward slashes

        if (Directory.Exists(winPath)) // if path requested is a folder, automatically open insides of that folder
        {
            openInsidesOfFolder = true;
        }

        try
        {
            // "/root," opens the folder itself; "/select," opens the parent folder with the file
            // highlighted.
            Process.Start("explorer.exe", (openInsidesOfFolder ? "/root," : "/select,") + winPath);
        }
        catch (Win32Exception e)
        {
            // tried to open win explorer in mac
            // just silently skip error
            // we currently have no platform define for the current OS we are in, so we resort to this
            e.HelpLink = ""; // do anything with this variable to silence warning about not using it
        }
    }



}
