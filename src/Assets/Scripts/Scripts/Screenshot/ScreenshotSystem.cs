/*
 * Captures the screen as PNG-encoded bytes into a folder under the database resource path, and
 * lists screenshots, deletes them and shows or hides the screenshot UI. A capture runs as a chain
 * of coroutines. TakeScreenshot starts TakeScreenshot_enum, which hides the button container and
 * turns off the AR camera in AR mode. It then waits for the frame to finish and yields on the
 * coroutine returned by TakeScreenshotAction, so the UI and AR camera come back only after
 * CaptureScreenshot_enum has written the file. Start must run first, since it replaces
 * screenshot_folder with the resolved path that folder creation, listing and deletion read.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ScreenshotSystem : MonoBehaviour
{
    [Header("Settings")]
    public string screenshot_folder = "Screenshots/";
    /// <summary>
    /// Start does not change this one; thumbnails put it in front of a file name without its
    /// extension for Resources.Load.
    /// </summary>
    public string screenshot_folder_resource = "Screenshots/";
    /// <summary>
    /// Polled every frame from Update through TakeScreenshotKeypress.
    /// </summary>
    public KeyCode ScreenshotKeycode = KeyCode.F2;

    [Header("Reference Managers")]
    public GameObject ScreenshotSystemContainer;
    public GameObject ScreenshotsContainer;
    public GameObject ScreenshotContainer;
    public GameObject ScreenshotButtonContainer;
    



    void Awake()
    {
    }

    void Start()
    {
        LogSystem.Instance.Log("<color=#ff00ffff><b>Screenshot System</b></color>");
        screenshot_folder = GetScreenshotFolder();
        // Creating the folder here gives GetFilesInPath a directory to list even before the first
        // capture, since DirectoryInfo.GetFiles throws on a missing directory.
        CreateFolderIfNotExist(screenshot_folder);
        LogSystem.Instance.Log("<b>[Screenshot System]</b> screenshot_folder : "+ screenshot_folder);
    }

    // Update is called once per frame
    void Update()
    {
        TakeScreenshotKeypress();
    }



    // Take Screenshot
    public void TakeScreenshot()
    {
        LogSystem.Instance.Log("<b>[Screenshot System]</b> Take Screenshot");
        StartCoroutine(TakeScreenshot_enum());
    }

    public IEnumerator TakeScreenshot_enum()
    {
        // Hidden so the screenshot buttons do not appear in the captured image, and shown again at
        // the end of the coroutine.
        ScreenshotButtonContainer.SetActive(false);

        bool ArMode = false;

        // Set up for AR
        if (GenomeManager.Instance.Player.mode == Player.Mode.Ar)
        {
            ArMode = true;
        }

        // Disable Camera for since we need native resolution to capture 
        if (ArMode)
        {
            GenomeManager.Instance.Player.ArObj.GetComponent<ARManager>().DisableArCamera();
        }

        // One plain frame, then the end of the next frame, so the hidden UI and the camera change
        // have been rendered before capture starts.
        yield return null;

        yield return new WaitForEndOfFrame();

        string filename = GenerateFilename();
        LogSystem.Instance.Log("<b>[Screenshot System]</b> generated filename : "+filename);
        // Yielding the returned Coroutine suspends this routine until the capture has written its
        // file, so the camera and buttons are not restored mid-capture.
        yield return TakeScreenshotAction(filename);

        yield return null;


        // Re enable the AR camera once the screenshot has happened.
        if (ArMode)
        {
            GenomeManager.Instance.Player.ArObj.GetComponent<ARManager>().EnableArCamera();
        }

        yield return null;

        ScreenshotButtonContainer.SetActive(true);
    }

    /// <summary>
    /// Returns the started capture coroutine so callers can wait on it; the folder is created again
    /// if it was removed after Start.
    /// </summary>
    private Coroutine TakeScreenshotAction(string filename)
    {
        CreateFolderIfNotExist(screenshot_folder);
        string full_filename = GetScreenshotFolder() + filename;
        LogSystem.Instance.Log("<b>[Screenshot System]</b> TakeScreenshotAction : " + full_filename);
        return StartCoroutine(CaptureScreenshot_enum(full_filename));
    }


    private IEnumerator CaptureScreenshot_enum(string screen_path)
    {
        // ReadPixels copies from the active render target, so it has to run after rendering has
        // finished for the frame.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;

        // RGB24 without mipmaps and sized to the screen, so alpha is not kept; nothing else
        // references the texture, so it is destroyed once encoded.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        var bytes = tex.EncodeToPNG();
        Destroy(tex);
        // Any existing file at the same path is overwritten.
        File.WriteAllBytes(screen_path, bytes);
        Debug.Log("<b>[Screenshot System]</b> Screenshot Taken : " + screen_path);
    }

    private void TakeScreenshotKeypress()
    {
        if (Input.GetKeyDown(ScreenshotKeycode))
        {
            Debug.Log("<b>[Screenshot System]</b> Take Screenshot Keypress Code");
            TakeScreenshot();
        }
    }


    /// <summary>
    /// Public overload that captures directly: it does not hide the buttons, toggle the AR camera
    /// or wait on the capture.
    /// </summary>
    public void TakeScreenshotAction()
    {
        string filename = GenerateFilename();
        TakeScreenshotAction(filename);
    }


    private void CreateFolderIfNotExist(string folder)
    {
        LogSystem.Instance.Log("<b>[Screenshot System]</b> CreateFolderIfNotExist / "+folder);
        if (!Directory.Exists(folder))
        {
            LogSystem.Instance.Log("<b>[Screenshot System]</b> Screenshot Taken : Folder Created");
            Directory.CreateDirectory(folder);
        }
        else
        {
            LogSystem.Instance.Log("<b>[Screenshot System]</b> Screenshot Taken : Folder Exists");
        }
    }


    /// <summary>
    /// Builds the name from DateTime.Now in the current culture's format, with slashes and colons
    /// turned into hyphens and spaces into underscores so it can sit in a path. The resolution is
    /// one second, so two captures in the same second get the same name and the later write
    /// replaces the earlier file.
    /// </summary>
    private string GenerateFilename()
    {
        string filename = System.DateTime.Now + ".jpg";
        filename = filename.Replace("/", "-");
        filename = filename.Replace(" ", "_");
        filename = filename.Replace(":", "-");
        LogSystem.Instance.Log("<b>[Screenshot System]</b> Generate Filename : " + filename);
        return filename;
    }


    // Get all files in path for extension type
    public List<string> GetFilesInPath(string path, string extension)
    {
        LogSystem.Instance.Log("<b>[Screenshot System]</b> GetFilesInPath");
        LogSystem.Instance.Log("<b>[Screenshot System]</b> Path : " + path);
        LogSystem.Instance.Log("<b>[Screenshot System]</b> Extension : " + extension);
        List<string> FileNames = new List<string>();

        // Get Files in Directory
        DirectoryInfo info = new DirectoryInfo(path);

        // Loop files
        foreach (FileInfo file in info.GetFiles(extension))
        {
            // Skips any name whose last four characters are "meta".
            if(file.Name.Substring(file.Name.Length - 4) != "meta")
            {
                FileNames.Add(file.Name);
                LogSystem.Instance.Log("<b>[Screenshot System]</b> file : "+ file.Name);
            }

        }
        return FileNames;
    }



    // ======================================== == ========================================
    // Buttons Functions

    private string GetScreenshotFolder()
    {

        return DatabaseManager.Instance.GetResourcePath() + "/Screenshots/";
    }



    public void DeleteAllScreenshots()
    {
        LogSystem.Instance.Log("<b>[Screenshot System]</b> DeleteAllScreenshots");
        // Only names matching *.jpg, the extension GenerateFilename gives, are deleted; each path
        // joins the folder with the bare name returned by GetFilesInPath.
        List<string> files = GetFilesInPath(screenshot_folder, "*.jpg");

        for (int i = 0; i < files.Count; i++)
        {
            string path = screenshot_folder + files[i];
            File.Delete(path);
            LogSystem.Instance.Log("<b>[Screenshot System]</b> file : " + path);
        }

        // The thumbnail list is cleared so it stops showing files that are gone.
        ScreenshotsContainer.GetComponent<ScreenshotSystem_ViewAll>().ClearAllThumbnails();
    }



    // ======================================== == ========================================
    // Menu Buttons
    public void ToggleScreenshotMenu()
    {
        LogSystem.Instance.Log("<b>[Screenshot System]</b> ToggleScreenshotMenu");
        // The menu's visible state comes from the container's own activeSelf, so there is no
        // separate flag to keep in sync.
        if (ScreenshotSystemContainer.activeSelf)
        {
            MinimizeScreenshotMenu();
        }
        else
        {
            MaximizeScreenshotMenu();
        }
    }

    public void MinimizeScreenshotMenu()
    {
        LogSystem.Instance.Log("<b>[Screenshot System]</b> MinimizeScreenshotMenu");
        ScreenshotSystemContainer.SetActive(false);
    }
    public void MaximizeScreenshotMenu()
    {
        LogSystem.Instance.Log("<b>[Screenshot System]</b> MaximizeScreenshotMenu");
        ScreenshotSystemContainer.SetActive(true);
    }


}
