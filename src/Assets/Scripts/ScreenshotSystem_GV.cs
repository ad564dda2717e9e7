/*
 * Captures the screen as PNG-encoded bytes into a Screenshots folder under
 * Application.persistentDataPath, naming each file from the current local time, and lists or
 * deletes those files for the gallery views. A press of ScreenshotKeycode or a call to
 * TakeScreenshot hides the button canvas and turns off the AR camera when the player is in "Ar"
 * mode. It then starts a separate coroutine that reads the frame and writes the file. LoadSection
 * switches which UI section of the Sections dictionary is visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotSystem_GV : SerializedMonoBehaviour
{

    public GenomeManager_GV GenomeManager;

    [Header("Reference Managers")]
    public GameObject ScreenshotSystemContainer;
    public GameObject ScreenshotsContainer;
    public GameObject ScreenshotContainer;
    public GameObject ScreenshotButtonContainer;

    [Header("Settings")]
    public string screenshot_folder = "Screenshots/";
    public string screenshot_folder_resource = "Screenshots/";
    public KeyCode ScreenshotKeycode = KeyCode.F2;

    [Header("Default Settings")]
    public Dictionary<string, GameObject> Sections = new Dictionary<string, GameObject>()
    {
        {"MainMenu", null},
        {"ViewScreenshots", null},
        {"ViewThumbnail", null},
        {"ShareScreenshot", null}
    };

    void Awake()
    {

    }

    // Start is called before the first frame update
    void Start()
    {
        print("<b>Screenshot System</b>");
        SetupScreenshotFolder();
    }

    // Update is called once per frame
    void Update()
    {
        TakeScreenshotKeypress();
    }

    public void LoadSection(string _section)
    {
        foreach(KeyValuePair<string, GameObject> section in Sections)
        {
            section.Value.SetActive(false);
        }
        Sections[_section].SetActive(true);
    }

    private void SetupScreenshotFolder()
    {
        screenshot_folder = GetScreenshotFolder();
        CreateFolderIfNotExist(screenshot_folder);
        LogSystem.Instance.Log("<b>[Screenshot System]</b> screenshot_folder : " + screenshot_folder);
    }

    public void TakeScreenshot()
    {
        print("<b>[Screenshot System]</b> Take Screenshot");
        StartCoroutine(TakeScreenshot_enum());
    }

    public IEnumerator TakeScreenshot_enum()
    {
        //Hide Button
        ScreenshotButtonContainer.GetComponent<Canvas>().enabled = false;

        // These two waits let at least one full frame render without the button canvas before the
        // capture coroutine starts.
        yield return new WaitForEndOfFrame();

        yield return null;

        string filename = GenerateFilename();

        print("<b>[Screenshot System]</b> generated filename : " + filename);

        if (GenomeManager.Player.Mode == "Ar")
        {
            GenomeManager.Player.ArObj.GetComponent<ARManager>().DisableArCamera();
        }
        // The capture coroutine reads pixels at the end of this frame, before the yield below
        // returns, so the AR camera and the button are restored only after the picture is taken.
        TakeScreenshotAction(filename);

        yield return null;

        if (GenomeManager.Player.Mode == "Ar")
        {
            GenomeManager.Player.ArObj.GetComponent<ARManager>().EnableArCamera();
        }

        //Unhide Button
        ScreenshotButtonContainer.GetComponent<Canvas>().enabled = true;
    }

    void TakeScreenshotAction(string filename)
    {

        CreateFolderIfNotExist(screenshot_folder);
        // GetScreenshotFolder builds the same absolute path that is stored in screenshot_folder,
        // so the folder that is created and the write target match.
        string screen_path = GetScreenshotFolder() + filename;
        print("<b>[Screenshot System]</b> TakeScreenshotAction : " + screen_path);
        StartCoroutine(CaptureScreenshot_enum(screen_path));

    }

    private IEnumerator CaptureScreenshot_enum(string screen_path)
    {
        // ReadPixels copies what has already been rendered, so it must run after the frame is
        // drawn.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        Texture2D screenTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        screenTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        screenTexture.Apply();

        byte[] dataToSave = screenTexture.EncodeToPNG();
        // The texture is destroyed once it is encoded; only the byte array is written.
        Destroy(screenTexture);

        File.WriteAllBytes(screen_path, dataToSave);

        Debug.Log("<b>[Screenshot System]</b> Screenshot Taken : " + screen_path);
    }

    void TakeScreenshotKeypress()
    {
        if (Input.GetKeyDown(ScreenshotKeycode))
        {
            Debug.Log("<b>[Screenshot System]</b> Take Screenshot Keypress Code");
            TakeScreenshot();
        }
    }

    /// <summary>
    /// Captures straight away, without hiding the button canvas or touching the AR camera.
    /// </summary>
    public void TakeScreenshotAction()
    {

        TakeScreenshotAction(GenerateFilename());

    }

    void CreateFolderIfNotExist(string folder)
    {

        print("<b>[Screenshot System]</b> CreateFolderIfNotExist / " + folder);

        if (!Directory.Exists(folder))
        {
            print("<b>[Screenshot System]</b> Screenshot Taken : Folder Created");
            Directory.CreateDirectory(folder);
        }
        else
        {
            print("<b>[Screenshot System]</b> Screenshot Taken : Folder Exists");
        }

    }

    string GenerateFilename()
    {
        // Slashes and colons become dashes and spaces become underscores, so a time such as
        // 10:05:30 becomes 10-05-30. Two captures in the same second get the same name, and the
        // second write replaces the first file.
        string filename = DateTime.Now + ".jpg";
        filename = filename.Replace("/", "-");
        filename = filename.Replace(" ", "_");
        filename = filename.Replace(":", "-");
        print("<b>[Screenshot System]</b> Generate Filename : " + filename);
        return filename;
    }

    /// <summary>
    /// Returns bare file names, not full paths, so callers prepend the folder. extension is a
    /// search pattern such as "*.jpg", and names ending in "meta" are left out.
    /// </summary>
    public List<string> GetFilesInPath(string path, string extension)
    {

        print("<b>[Screenshot System]</b> GetFilesInPath");
        print("<b>[Screenshot System]</b> Path : " + path);
        print("<b>[Screenshot System]</b> Extension : " + extension);

        List<string> files = new List<string>();

        DirectoryInfo info = new DirectoryInfo(path);
        FileInfo[] fileInfo = info.GetFiles($"{extension}");

        foreach (FileInfo file in fileInfo)
        {
            if (file.Name.Substring(file.Name.Length - 4) != "meta")
            {
                files.Add(file.Name);
                print("<b>[Screenshot System]</b> file : " + file.Name);
            }
        }

        return files;
    }

    string GetScreenshotFolder()
    {

        return Application.persistentDataPath + "/" + "Screenshots/";
    }

    public void DeleteAllScreenshots()
    {

        print("<b>[Screenshot System]</b> DeleteAllScreenshots");
        string screenshot_extension = "*.jpg";
        List<string> files = GetFilesInPath(screenshot_folder, screenshot_extension);

        // Deletes every file matching *.jpg in screenshot_folder, then clears the gallery
        // thumbnails so none of them point at removed files.
        for (int f = files.Count - 1; f >= 0; f--)
        {
            string filepath = screenshot_folder + files[f];
            File.Delete(filepath);
            print("<b>[Screenshot System]</b> file : " + filepath);
        }

        //Clear Menu Images
        ScreenshotsContainer.GetComponent<ScreenshotSystem_ViewAll_GV>().ClearAllThumbnails();
    }

    public void ToggleScreenshotMenu()
    {
        print("<b>[Screenshot System]</b> ToggleScreenshotMenu");

        if(ScreenshotSystemContainer.activeSelf == false)
        {
            MaximizeScreenshotMenu();
        }
        else{
            MinimizeScreenshotMenu();
        }
    }

    public void MinimizeScreenshotMenu()
    {
        print("<b>[Screenshot System]</b> MinimizeScreenshotMenu");
        ScreenshotSystemContainer.SetActive(false);
    }

    public void MaximizeScreenshotMenu()
    {
        print("<b>[Screenshot System]</b> MaximizeScreenshotMenu");
        ScreenshotSystemContainer.SetActive(true);
    }
}
