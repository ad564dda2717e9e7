using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using System;

/// <summary>
/// Full view of one screenshot, with share, delete and open-folder actions.
/// </summary>
public class ScreenshotSystem_ViewSingle_GV : MonoBehaviour
{

    [Header("References")]
    public ScreenshotSystem_GV ScreenshotSystem;
    public Image image;
    public Text file;

    [Header("Details")]
    public string filepath;
    public string screenshot_folder;

    [Header("Setup Share")]
    public EmailManagerForm EmailManagerForm;

    void Start(){
        screenshot_folder = ScreenshotSystem.screenshot_folder;
    }

    public void SetShare()
    {
        EmailManagerForm.Setup(filepath);
    }

    public void SetImage(string filename)
    {

        // Re-read because SetImage can be called before this object's Start has run.
        screenshot_folder = ScreenshotSystem.screenshot_folder;

        // filepath is kept for SetShare and DeleteScreenshot.
        filepath = screenshot_folder + filename;
        byte[] FileData;
        
        FileData = File.ReadAllBytes(filepath);

        Texture2D Tex2D;

        Tex2D = new Texture2D(Screen.width, Screen.height);

        // Load data into the texture.
        Tex2D.LoadImage(FileData);
        
        // Create a sprite using the new texture.
        Sprite NewSprite = Sprite.Create(Tex2D, new Rect(0, 0, Tex2D.width, Tex2D.height), new Vector2(0.5f, 0.5f));
        
        // Apply the sprite.
        image.GetComponent<Image>().sprite =  NewSprite;

        file.text = filename;
        
    }

    public void OpenImagesFolder()
    {
        OpenInFileBrowser(screenshot_folder);
    }

    /// <summary>
    /// Tries both platforms in turn. The one that does not apply fails with Win32Exception, which
    /// is caught and ignored.
    /// </summary>
    public static void OpenInFileBrowser(string path)
    {
        OpenInWinFileBrowser(path);
        OpenInMacFileBrowser(path);
    }

    public static void OpenInMacFileBrowser( string path )
    {
         bool openInsidesOfFolder = false;
         
        // try mac
        string macPath = path.Replace( "\\", "/" ); // mac finder doesn't like backward slashes
     
        if ( Directory.Exists(macPath) ) // if path requested is a folder, automatically open insides of that folder
        {
            openInsidesOfFolder = true;
        }
     
        if ( !macPath.StartsWith( "\"" ) )
        {
            macPath = "\"" + macPath;
        }
     
        if ( !macPath.EndsWith( "\"" ) )
        {
            macPath = macPath + "\"";
        } 
         
        // open -R reveals a file in Finder. A folder is opened directly.
        string arguments = (openInsidesOfFolder ? "" : "-R ") + macPath;
     
        try
        {  
            Process.Start( "open", arguments );
        }
        catch ( System.ComponentModel.Win32Exception e )
        {
            // tried to open mac finder in windows
            // just silently skip error
            // we currently have no platform define for the current OS we are in, so we resort to this
            e.HelpLink = ""; // do anything with this variable to silence warning about not using it
        } 
    }

    public static void OpenInWinFileBrowser( string path )
    {
        bool openInsidesOfFolder = false;

        // try windows
        string winPath = path.Replace( "/", "\\" ); // windows explorer doesn't like forward slashes

        if ( Directory.Exists(winPath) ) // if path requested is a folder, automatically open insides of that folder
        {
            openInsidesOfFolder = true;
        }

        try
        {  
            // /root, opens the folder itself. /select, opens the parent folder with the file
            // selected.
            Process.Start( "explorer.exe", (openInsidesOfFolder ? "/root," : "/select,") + winPath );
        }
        catch ( System.ComponentModel.Win32Exception e )
        {
            // tried to open win explorer in mac
            // just silently skip error
            // we currently have no platform define for the current OS we are in, so we resort to this
            e.HelpLink = ""; // do anything with this variable to silence warning about not using it
        }
    }

    public void DeleteScreenshot()
    {
        print("<b>[Screenshot System]</b> DeleteAllScreenshots");

        File.Delete(filepath);
        // LoadSection deactivates every section first, so the target section's OnEnable runs
        // again.
        ScreenshotSystem.LoadSection("ViewScreenshots");
    }
}
