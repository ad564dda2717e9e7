/*
 * Stores viewer bookmarks as pipe-separated lines in a text file under
 * Application.persistentDataPath, with a PNG screenshot for each in a separate folder, and
 * switches between the bookmark menu panels. Start prepares the file and folder and parses any
 * existing lines into BookmarkData. Saving runs as a coroutine: it reads genome state from
 * GenomeManager_GV and the player position, hides the menu canvas, captures the screen, appends a
 * record and shows the saved panel. DatabaseList holds the raw lines in file order, and both
 * row-based deletes and the list buttons depend on it matching the file. Loading turns a
 * BookmarkData back into a settings dictionary for GenomeManager_GV, and a shorter record is kept
 * in PlayerPrefs for automatic restore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Parsed form of one stored line. The position is kept both as raw text and as a Vector3, and
/// Scale is the genome scale at save time, which LoadBookmark uses to rescale the position.
/// </summary>
[System.Serializable]
public class BookmarkData
{
    public string BookmarkID ;
    public string BookmarkKey ;
    public string BookmarkImage ;
    public string Species ;
    public string GenomeSet ;
    public string CellType ;
    public string ModelSet ;
    public string Chromosome ;
    public bool GenesEnabled;
    public string Annotations;
    public string Position ;
    public Vector3 PositionVector;
    public float Scale ;
}

public class BookmarkSystem_GV : SerializedMonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;
    [Header("Player")]
    public Player_GV Player;

    [Header("Container")]
    public GameObject BookmarkContainer;

    /// <summary>
    /// Maps each panel name to its panel object. LoadSection hides all of them and shows one, so
    /// every key needs an assigned object. A dictionary field is editable in the inspector here
    /// because the class derives from Odin's SerializedMonoBehaviour.
    /// </summary>
    [Header("Default Settings")]
    public Dictionary<string, GameObject> Sections = new Dictionary<string, GameObject>() {
          {"MainMenu", null}
        , {"ViewBookmarks", null}
        , {"SavedBookmark", null}
        , {"PreviewBookmark", null}
    };

    [Header("Database File Reference")]
    public string Folder = "Bookmarks";
    public string Filename = "BookmarksGV.txt";
    /// <summary>
    /// Full path of the database file, built from Folder and Filename in InitialSetup; every file
    /// read and write below uses it.
    /// </summary>
    public string Filepath = "";
    /// <summary>
    /// Screenshot subfolder relative to persistentDataPath. The trailing slash matters because
    /// GetScreenshotFolder's callers append file names directly.
    /// </summary>
    public string BookmarksFolder = "Bookmarks/";
    public string BookmarksFolderFull = "Bookmarks/";

    [Header("Bookmark Database")]
    public string[] Database;
    /// <summary>
    /// Raw lines in file order. A bookmark button's index is a position in this list, and
    /// DeleteBookmark_updateFile removes by that position.
    /// </summary>
    public List<string> DatabaseList;
    /// <summary>
    /// Parsed lines. Within this class it is built only by InitialSetup, so saves and deletes do
    /// not change it.
    /// </summary>
    public List<BookmarkData> BookmarkDatabase;

    [Header("Saved Container")]
    public BookmarkSystem_Saved_GV BookmarkSystem_Saved;
    public List<GameObject> Items = new List<GameObject>();
    public GameObject BookmarkBtn_prefab;
    public GameObject BookmarkBtnSelected;
    public GameObject container;
    public Button AddBookmark_btn;
    public Button DeleteBookmark_btn;
    public Button EditBookmark_btn;
    public Button SelectBookmark_btn;

    public GameObject BookmarkMessage_added;
    public GameObject BookmarkMessage_deleted;
    public GameObject BookmarkMessage_selected;

    public bool enablingBookmark = false;
    public bool reloadBookmarks = true;

    [Header("No Data")]
    public GameObject NoDataPanel;
    /// <summary>
    /// LoadBookmarks makes any button whose ID equals this non-interactable.
    /// </summary>
    public string SelectedBookmarkID;
    /// <summary>
    /// Button instance reused by LoadBookmark_enum to load a record string that is not in the list.
    /// </summary>
    public BookmarkSystem_Button BookmarkTmp;
    /// <summary>
    /// The file and the screenshot folder are prepared before anything reads them; the OnEnable
    /// called here has an empty body.
    /// </summary>
    void Start()
    {
        InitialSetup();


        SetupScreenshotFolder();
        OnEnable();
    }

    void Update()
    {
    }

    public void OnEnable()
    {
    }

    /// <summary>
    /// Leaving the bookmark UI resets it to the main menu for the next time it opens.
    /// </summary>
    public void OnDisable()
    {
        LoadSection("MainMenu");
    }

    /// <summary>
    /// Only a positive count hides the no-data panel; the default of -1, zero and negative counts
    /// all show it.
    /// </summary>
    public void SetEmptyMessage(int count = -1)
    {
        if (count > 0)
        {
            NoDataPanel.SetActive(false);
        }
        else
        {
            NoDataPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Deactivates every panel, then activates the requested one. An unknown name throws
    /// KeyNotFoundException after all panels have already been hidden.
    /// </summary>
    public void LoadSection(string _section)
    {
        foreach (KeyValuePair<string, GameObject> Section in Sections)
        {
            Section.Value.SetActive(false);
        }

        Sections[_section].SetActive(true);
    }


    public void InitialSetup()
    {
        // Built before the existence checks so that Filepath is valid even when the file is new.
        Filepath = Application.persistentDataPath + "/" + Folder + "/" + Filename;
        String DirectoryPath = Application.persistentDataPath + "/" + Folder + "/";
        if (!Directory.Exists(DirectoryPath))
        {
            Directory.CreateDirectory(DirectoryPath);
        }

        // A new file is created empty and nothing is loaded; on later runs all lines are read both
        // raw and parsed.
        if (!File.Exists(Filepath))
        {
            File.WriteAllText(Filepath, "");
            print("filepath1 " + Filepath);
        }
        else
        {
            print("filepath2 " + Filepath);
            Database = File.ReadAllLines(Filepath);
            DatabaseList = Database.ToList();
            BookmarkDatabase = JsonFileToBookmarkDataList(Filepath);
        }
    }

    /// <summary>
    /// Turns each line into a BookmarkData. Field 0 is the ID, also used as key. Field 2 is the
    /// genome key split on '/', with parts 1–5 as species, genome set, cell type, model set and
    /// chromosome. Field 3 is the position 'x,y,z', 4 the genes flag, 5 annotations, 6 the
    /// screenshot file name and 7 the scale. Every line needs at least eight fields and six key
    /// parts, and its numbers must parse in invariant culture; otherwise the whole load throws.
    /// </summary>
    List<BookmarkData> JsonFileToBookmarkDataList(string filepath)
    {
        List<BookmarkData> BookmarkDatabase = new List<BookmarkData>();
        string[] Database = File.ReadAllLines(Filepath);
        print("JsonFileToBookmarkDataList " + Database.Length);
        for (int i = 0; i < Database.Length; i++)
        {
            string[] str = Database[i].Split('|');
            string[] geneStr = str[2].Split('/');



            var BookmarkData = new BookmarkData();
            BookmarkData.BookmarkID = str[0];
            BookmarkData.BookmarkKey = str[0];
            BookmarkData.BookmarkImage = str[6];

            BookmarkData.Species = geneStr[1];
            BookmarkData.GenomeSet = geneStr[2];
            BookmarkData.CellType = geneStr[3];
            BookmarkData.ModelSet = geneStr[4];
            BookmarkData.Chromosome = geneStr[5];

            string[] posStr = str[3].Split(',');
            // Invariant culture matches how TakeBookmark_enum wrote the numbers, so a system
            // culture that uses comma decimals does not misread them.
            BookmarkData.PositionVector = new Vector3( float.Parse(posStr[0], CultureInfo.InvariantCulture), float.Parse(posStr[1], CultureInfo.InvariantCulture), float.Parse(posStr[2], CultureInfo.InvariantCulture));
            BookmarkData.Position = str[3];
            print("SCALE "+str[7]);
            // The stored scale follows '| ', and float.Parse's default number style allows the
            // leading space.
            BookmarkData.Scale = float.Parse(str[7], CultureInfo.InvariantCulture);

            BookmarkData.GenesEnabled = bool.Parse(str[4]);
            BookmarkData.Annotations = str[5];
            BookmarkDatabase.Add(BookmarkData);
        }

        return BookmarkDatabase;
    }


    /// <summary>
    /// Loads a screenshot from the screenshot folder into a sprite. Texture2D.LoadImage resizes the
    /// texture to the image, so the sprite rectangle uses the loaded size, not the screen size. The
    /// pivot is centred, at 100 pixels per unit.
    /// </summary>
    public Sprite GetImage(string bookmarkImage)
    {
        byte[] fileData = File.ReadAllBytes(GetScreenshotFolder() + bookmarkImage);
        Texture2D tex = new Texture2D(Screen.width, Screen.height);
        tex.LoadImage(fileData);
        Rect r = new Rect(0, 0, Screen.width, Screen.height);

        return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f), 100.0f);
    }

    /// <summary>
    /// Activating the panel first runs its OnEnable, which starts the image coroutine. The values
    /// set just after are in place before that coroutine reads the image name a second later.
    /// </summary>
    public void LoadBookmarkPreview(BookmarkData bookmark)
    {
        LoadSection("PreviewBookmark");
        Sections["PreviewBookmark"].GetComponent<BookmarkSystem_Preview_GV>().SetupBookmarkValues(bookmark);
    }
    /// <summary>
    /// Removes every line with this bookmark's ID, then returns to the main menu.
    /// </summary>
    public void DeleteBookmark(BookmarkData bookmark)
    {
        string bookmarkID = bookmark.BookmarkID;
        print("DeleteBookmark " + bookmarkID);

        SaveBookmark_updateFile_removeLine(bookmarkID);
        LoadSection("MainMenu");
    }

    /// <summary>
    /// Rewrites the file without lines whose first field equals bookmarkID, so duplicates of an ID
    /// are removed together. It then replaces DatabaseList with the kept lines, so row indices
    /// match the file again.
    /// </summary>
    public void SaveBookmark_updateFile_removeLine(string bookmarkID)
    {
        String[] arrLine = File.ReadAllLines(Filepath);
        List<string> lines = new List<string>();
        for (int i = 0; i < arrLine.Length; i++)
        {
            if(arrLine[i].Split('|')[0] != bookmarkID)
            {
                lines.Add(arrLine[i]);
            }
        }
        File.WriteAllLines(Filepath, lines);
        DatabaseList = lines;
    }

    /// <summary>
    /// Removes only lines that equal the whole given text exactly; DatabaseList is left unchanged.
    /// </summary>
    public void DeleteLinesFromFile(string strLineToDelete)
    {
        File.WriteAllLines(Filepath, File.ReadAllLines(Filepath).Where(line => line != strLineToDelete));
    }

    /// <summary>
    /// Builds the settings dictionary that GenomeManager_GV.LoadGenomeSettings receives. Genes is
    /// always sent as Off, whatever GenesEnabled holds.
    /// </summary>
    public void LoadBookmark(BookmarkData bookmark)
    {
        print("[BookmarkManager_GV][LoadBookmark] ");
        Dictionary<string, string> settings = new Dictionary<string, string>
        {
            {"Species",  bookmark.Species},
            {"GenomeSet",  bookmark.GenomeSet},
            {"CellType",  bookmark.CellType},
            {"ModelSet",  bookmark.ModelSet},
            {"Chromosome",  bookmark.Chromosome},
            {"Genes",  "Off"},
            {"Annotations",  bookmark.Annotations}
        };

        // The scale setting is applied before the position is computed.
        this.GenomeManager.Settings.UpdateSettings("SETTING__GenomeScale", bookmark.Scale.ToString());

        // Converts the saved position to scale 1 and then to the current GenomeScale. Example:
        // saved (10, 4, 2) at Scale 2 gives (5, 2, 1), and with a GenomeScale of 3 the player goes
        // to (15, 6, 3). A saved Scale of 0 gives infinite or NaN components.
        Vector3 temp_pos = bookmark.PositionVector;
        temp_pos.x /= bookmark.Scale;
        temp_pos.y /= bookmark.Scale;
        temp_pos.z /= bookmark.Scale;

        Vector3 final_pos = temp_pos * this.GenomeManager.GenomeScale;

        settings.Add("UserPosition", final_pos.ToString());

        print("[BookmarkManager_GV][LoadBookmark][UserPosition] " + final_pos.ToString());

        this.GenomeManager.LoadGenomeSettings(settings);

        LoadSection("MainMenu");

        GenomeManager.MenuSystem.CloseSection("Bookmarks");
    }

    /// <summary>
    /// Runs as a coroutine because the capture has to wait for rendered frames.
    /// </summary>
    public void SaveBookmark()
    {
        StartCoroutine(TakeBookmark_enum());
    }

    /// <summary>
    /// Order matters here. State is read first, then the menu canvas is disabled before
    /// TakeScreenshot's coroutine reaches end of frame, so the menu is left out of the image. The
    /// end-of-frame and 0.1 s waits give that capture time to write its file before the saved panel
    /// shows it.
    /// </summary>
    public IEnumerator TakeBookmark_enum()
    {
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeBookmark_enum][] : </b> ");
        yield return new WaitForEndOfFrame();
        yield return null;
        // The timestamp text becomes the bookmark ID and first field; it must not contain '|',
        // which separates the fields.
        string index = DateTime.Now.ToString();
        string genomeKey = GenomeManager.GetGenomeKeyMinimal();
        string annotationsEnabled = GenomeManager.AnnotationVisuals.GetEnabledAnnotations();
        bool geneEnabled = GenomeManager.GeneVisuals.GenesEnabled;
        float scale = GenomeManager.GenomeScale;
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeBookmark_enum][genomeKey] : </b> " + genomeKey);

        Vector3 playerPosition = Player.GetPosition();
        // Invariant culture keeps '.' as the decimal mark, so ',' stays the only separator inside
        // this field.
        string playerPosition_str = playerPosition.x.ToString(CultureInfo.InvariantCulture) + "," + playerPosition.y.ToString(CultureInfo.InvariantCulture) + "," + playerPosition.z.ToString(CultureInfo.InvariantCulture);
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeBookmark_enum][playerPosition] : </b> " + playerPosition);
        yield return null;

        this.GenomeManager.MenuSystem.GetComponent<Canvas>().enabled = false;

        string bookmarkScreenshot = TakeScreenshot();

        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.1f);

        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeBookmark_enum][bookmarkScreenshot] : </b> " + bookmarkScreenshot);

        // Eight fields, in the order JsonFileToBookmarkDataList reads them; the scale follows '|
        // ', with a space.
        string bookmarkRecord = index + "|" + "Bookmark" + "|" + genomeKey + "|" + playerPosition_str + "|" + geneEnabled.ToString() + "|" + annotationsEnabled + "|" + bookmarkScreenshot + "| " + scale.ToString(CultureInfo.InvariantCulture);

        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeBookmark_enum][bookmarkRecord] : </b> " + bookmarkRecord);

        var BookmarkData = new BookmarkData();
        BookmarkData.BookmarkID = index;
        BookmarkData.BookmarkKey = GenomeManager.GetGenomeKeyMinimal();
        BookmarkData.BookmarkImage= bookmarkScreenshot;
        BookmarkData.Species = GenomeManager.GenomeSettings["Species"];
        BookmarkData.GenomeSet = GenomeManager.GenomeSettings["GenomeSet"];
        BookmarkData.CellType = GenomeManager.GenomeSettings["CellType"];
        BookmarkData.ModelSet = GenomeManager.GenomeSettings["ModelSet"];
        BookmarkData.Chromosome = GenomeManager.GenomeSettings["Chromosome"];
        // Unlike the file record, this in-memory copy uses Vector3.ToString for the Position text.
        BookmarkData.Position = playerPosition.ToString();
        BookmarkData.PositionVector = playerPosition;
        BookmarkData.Scale = GenomeManager.GenomeScale;
        BookmarkData.GenesEnabled = GenomeManager.GeneVisuals.GenesEnabled;
        BookmarkData.Annotations = GenomeManager.AnnotationVisuals.GetEnabledAnnotations();

        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeBookmark_enum][Filepath] : </b> " + Filepath);
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeBookmark_enum][BookmarkData] : </b> " + 1);
        SaveBookmark_updateFile(bookmarkRecord);

        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeBookmark_enum][BookmarkData] : </b> " + 2);

        yield return null;
        BookmarkContainer.GetComponent<Canvas>().enabled = true;

        // Values are set before activation so that the panel's OnEnable image load finds the new
        // screenshot name. If the panel is already active, OnEnable does not run again.
        BookmarkSystem_Saved.GetComponent<BookmarkSystem_Saved_GV>().SetupBookmarkValues(BookmarkData);
        BookmarkSystem_Saved.gameObject.SetActive(true);
    }

    /// <summary>
    /// Appends one line and also adds it to DatabaseList, keeping the list's row order equal to the
    /// file's.
    /// </summary>
    public void SaveBookmark_updateFile(string s)
    {
        StreamWriter file = File.AppendText(Filepath);
        file.WriteLine(s);
        file.Close();
        DatabaseList.Add(s);
    }

    /// <summary>
    /// Returns the file name at once; a coroutine writes the image file later, at end of frame.
    /// </summary>
    public string TakeScreenshot()
    {
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeBookmark_enum][TakeScreenshot()] : </b>");

        var filename = GenerateFilename();
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeBookmark_enum][TakeScreenshot()][filename] : </b>" + filename);

        TakeScreenshotAction(filename);
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeBookmark_enum][TakeScreenshot][TakeScreenshotAction()] : </b>" + filename);

        return filename;
    }

    private void SetupScreenshotFolder()
    {
        var folder = GetScreenshotFolder();
        CreateFolderIfNotExist(folder);
        print("<b>[Screenshot System]</b> BookmarksFolder : " + BookmarksFolder);
    }

    /// <summary>
    /// Returns persistentDataPath plus BookmarksFolder; callers append a file name directly.
    /// </summary>
    public string GetScreenshotFolder()
    {
        var folder = Application.persistentDataPath + "/" + BookmarksFolder;
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][GetScreenshotFolder][BookmarksFolder] : </b>" + folder);

        return folder;
    }

    private void CreateFolderIfNotExist(string folder)
    {
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][CreateFolderIfNotExist][folder]</b> " + folder);

        if (!Directory.Exists(folder))
        {
            LogSystem.Instance.Log("<b>[BookmarkSystem_GV][CreateFolderIfNotExist]</b> Folder Created");

            Directory.CreateDirectory(folder);
        }
        else LogSystem.Instance.Log("<b>[BookmarkSystem_GV][CreateFolderIfNotExist]</b> Folder Exists");
    }

    /// <summary>
    /// Builds a name from the current time, with '/', spaces and ':' replaced so it is usable as a
    /// file name. Captures whose time text is equal share a name, and the later write replaces the
    /// file.
    /// </summary>
    private string GenerateFilename()
    {
        return (System.DateTime.Now + ".jpg").Replace("/", "-").Replace(" ", "_").Replace(":", "-");
    }

    /// <summary>
    /// Makes sure the folder exists again right before the write, then starts the capture.
    /// </summary>
    private void TakeScreenshotAction(string filename)
    {
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeScreenshotAction] : </b>" + BookmarksFolder);

        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeScreenshotAction][CreateFolderIfNotExist][_PRE] : </b>");
        CreateFolderIfNotExist(GetScreenshotFolder());
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeScreenshotAction][CreateFolderIfNotExist][_POST] : </b>");

        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeScreenshotAction][GetScreenshotFolder][_PRE] : </b>");
        var fullFilename = GetScreenshotFolder() + filename;
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][TakeScreenshotAction][GetScreenshotFolder][_POST] : </b>");

        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][CreateFolderIfNotExist][fullFilename] : </b>" + fullFilename);
        StartCoroutine(CaptureScreenshot_enum(fullFilename));
    }

    /// <summary>
    /// ReadPixels must run after rendering completes, which WaitForEndOfFrame provides; run
    /// earlier, it would read an unfinished frame. The texture is destroyed once encoded, because
    /// only the byte array is written.
    /// </summary>
    private IEnumerator CaptureScreenshot_enum(string screen_path)
    {
        LogSystem.Instance.Log("<b>[BookmarkSystem_GV][CaptureScreenshot_enum][screen_path] : </b>" + screen_path);

        yield return new WaitForEndOfFrame();

        var w = Screen.width;
        var h = Screen.height;
        var tex = new Texture2D(w, h, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        tex.Apply();
        byte[] bytes = tex.EncodeToPNG();

        Destroy(tex);
        File.WriteAllBytes(screen_path, bytes);

        LogSystem.Instance.Log("<b>[Screenshot System]</b> Screenshot Taken : " + screen_path);
    }

    /// <summary>
    /// Shows the deleted message, then deletes the selected button's row, using its index into
    /// DatabaseList.
    /// </summary>
    public void DeleteBookmark()
    {
        BookmarkMessage_deleted.SetActive(true);

        int index = BookmarkBtnSelected.GetComponent<BookmarkSystem_Button>().index;
        DeleteBookmark_updateFile(index);
    }

    /// <summary>
    /// Removes the row from DatabaseList and rewrites the whole file from the list. An index
    /// outside the list throws before the file is touched.
    /// </summary>
    public void DeleteBookmark_updateFile(int row)
    {
        DatabaseList.RemoveAt(row);
        StreamWriter file = File.CreateText(Filepath);

        for (int i = 0; i < DatabaseList.Count; i++)
        {
            file.WriteLine(DatabaseList[i]);
        }

        file.Close();

    }

    /// <summary>
    /// Instantiates one button per DatabaseList line under container, passing its row index and its
    /// raw line.
    /// </summary>
    public void LoadBookmarks()
    {
        Items.Clear();

        for (int index = 0; index < DatabaseList.Count; index++)
        {
            var BookmarkBtn = GameObject.Instantiate(BookmarkBtn_prefab, container.transform);
            BookmarkBtn.GetComponent<BookmarkSystem_Button>().Setup(index, DatabaseList[index]);
            BookmarkBtn.name = "Bookmark " + index + " (Button)";
            Items.Add(BookmarkBtn);

            if (BookmarkBtn.GetComponent<BookmarkSystem_Button>().ID == SelectedBookmarkID)
            {
                BookmarkBtn.GetComponent<BookmarkSystem_Button>().GetComponent<Button>().interactable = false;
            }
        }
    }



    /// <summary>
    /// Returns a fixed pipe-separated record.
    /// </summary>
    private string GetDefaultBookmark()
    {
        return "AutoSaveState|Bookmark|Human|GRCh38|Rao_HUVEC|MDS|1|Center|True|";
    }

    // Automatic save and load
    public void AutoSaveState()
    {
        // The older viewer (GenomeManager) has no GenomeManager_GV whose state this keeps
        if (GenomeManager == null)
            return;
        // The stored record has six fields, with no screenshot or scale, and uses the fixed ID
        // AutoSaveState. Its position comes from the player transform held by GenomeManager.
        string bookmarkID = "AutoSaveState";
        var genomeKey = GenomeManager.GetGenomeKeyMinimal();
        var annotationsEnabled = GenomeManager.AnnotationVisuals.GetEnabledAnnotations();
        var geneEnabled = GenomeManager.GeneVisuals.GenesEnabled;

        Vector3 playerPosition = this.GenomeManager.Player.transform.position;
        string playerPosition_str = playerPosition.x.ToString(CultureInfo.InvariantCulture) + "," + playerPosition.y.ToString(CultureInfo.InvariantCulture) + "," + playerPosition.z.ToString(CultureInfo.InvariantCulture);
        string autoSaveState = bookmarkID + "|Bookmark|" + genomeKey + "|" + playerPosition_str + "|" + geneEnabled.ToString() + "|" + annotationsEnabled;

        // Kept in PlayerPrefs instead of the bookmark file, so it never appears in the list.
        PlayerPrefs.SetString("AutoSaveState", autoSaveState);
    }
    public void AutoLoadState()
    {
        // PlayerPrefs.GetString returns an empty string when nothing was saved, which skips
        // loading.
        string autoSaveState = PlayerPrefs.GetString("AutoSaveState");
        if (autoSaveState != "" && GenomeManager != null)
        {
            StartCoroutine(LoadBookmark_enum(autoSaveState));
        }
    }

    /// <summary>
    /// Waits one frame, then delay seconds, before loading through BookmarkTmp with index -1, which
    /// is outside any DatabaseList row.
    /// </summary>
    IEnumerator LoadBookmark_enum(string bookmarkStr, float delay = 0)
    {
        yield return null;
        yield return new WaitForSeconds(delay);

        BookmarkTmp.Setup(-1, bookmarkStr);
        BookmarkTmp.LoadBookmark();
    }

    /// <summary>
    /// Only yields one frame and loads nothing.
    /// </summary>
    IEnumerator LoadDefaultBookmark_enum(string bookmarkStr)
    {
        yield return null;
    }
}
