/*
 * Shows the bookmark that was just saved, with its fields as text and its screenshot as a sprite.
 * BookmarkSystem_GV.TakeBookmark_enum calls SetupBookmarkValues and then activates this object, so
 * OnEnable's image coroutine runs with the new screenshot name. That coroutine waits a second,
 * giving the capture coroutine time to write the file. Unlike the preview panel, it keeps no
 * BookmarkData and offers no load or delete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class BookmarkSystem_Saved_GV : MonoBehaviour
{
    [Header("Bookmark System")]
    public BookmarkSystem_GV BookmarkSystem;

    [Header("Bookmark Key")]
    public string BookmarkKey;

    [Header("Bookmark UI Elements")]
    public Text BookmarkImage_text;
    public Image BookmarkImage_image;
    public Text BookmarkID_text;
    public Text Species_text;
    public Text GenomeSet_text;
    public Text CellType_text;
    public Text ModelSet_text;
    public Text Chromosome_text;
    public Text Position_text;
    public Text Annotations_text;
    public Text GenesEnabled_text;


    [Header("Bookmark Detail Values")]
    public string BookmarkImage;
    public string BookmarkID;
    public string Species;
    public string GenomeSet;
    public string CellType;
    public string ModelSet;
    public string Chromosome;
    public string Position;
    public string Annotations;
    public bool GenesEnabled;
    public float Scale;

    private void Start()
    {

    }

    private void Update()
    {

    }

    /// <summary>
    /// Clears the old sprite. The image loads only when the object becomes active, not when values
    /// change while it is already active.
    /// </summary>
    private void OnEnable()
    {
        BookmarkImage_image.sprite = null;
        StartCoroutine(SetImage());
    }

    /// <summary>
    /// Fills seven text fields from parts 1 to 7 of a '/'-separated key, which needs at least eight
    /// parts.
    /// </summary>
    public void SetupBookmark(string bookmarkKey)
    {
        BookmarkKey = bookmarkKey;
        string[] texts = bookmarkKey.Split('/');
        SetupBookmarkValues(texts[1], texts[2], texts[3], texts[4], texts[5], texts[6], texts[7]);
    }

    public void SetupBookmarkValues(BookmarkData BookmarkData)
    {
        BookmarkID = BookmarkData.BookmarkID;
        BookmarkImage = BookmarkData.BookmarkImage;
        BookmarkImage_text.text = BookmarkImage;
        Species = BookmarkData.Species;
        GenomeSet = BookmarkData.GenomeSet;
        CellType = BookmarkData.CellType;
        ModelSet = BookmarkData.ModelSet;
        Chromosome = BookmarkData.Chromosome;
        Position = BookmarkData.Position;
        Annotations = BookmarkData.Annotations;
        GenesEnabled = BookmarkData.GenesEnabled;
        // Read from GenomeManager_GV, not from the BookmarkData passed in.
        Scale = BookmarkSystem.GenomeManager.GenomeScale;

        BookmarkID_text.text = BookmarkID;
        Species_text.text = Species;
        GenomeSet_text.text = GenomeSet;
        CellType_text.text = CellType;
        ModelSet_text.text = ModelSet;
        Chromosome_text.text = Chromosome;
        Position_text.text = Position;
        Annotations_text.text = Annotations;
        GenesEnabled_text.text = GenesEnabled.ToString();
    }

    /// <summary>
    /// Waits for end of frame and then one second before loading the screenshot file. A missing
    /// file makes File.ReadAllBytes throw, and the sprite stays empty.
    /// </summary>
    private IEnumerator SetImage()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(1);

        byte[] fileData = File.ReadAllBytes(BookmarkSystem.GetScreenshotFolder() + BookmarkImage);
        Texture2D tex = new Texture2D(Screen.width, Screen.height);
        tex.LoadImage(fileData);
        Rect r = new Rect(0, 0, Screen.width, Screen.height);

        BookmarkImage_image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f), 100.0f);
    }

    /// <summary>
    /// Returns null for a missing path; unlike SetImage, it does not throw.
    /// </summary>
    private static Texture2D LoadImage(string filePath)
    {
        Texture2D tex = null;
        byte[] fileData;

        if (File.Exists(filePath))
        {
            fileData = File.ReadAllBytes(filePath);
            tex = new Texture2D(2, 2);
            tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
        }
        return tex;
    }

    private void SetupBookmarkValues(string bookmarkID, string species, string genomeSet, string cellType, string modelSet, string chromosome, string position)
    {
        BookmarkID = bookmarkID;
        Species = species;
        GenomeSet = genomeSet;
        CellType = cellType;
        ModelSet = modelSet;
        Chromosome = chromosome;
        Position = position;

        BookmarkID_text.text = BookmarkID;
        Species_text.text = Species;
        GenomeSet_text.text = GenomeSet;
        CellType_text.text = CellType;
        ModelSet_text.text = ModelSet;
        Chromosome_text.text = Chromosome;
        Position_text.text = Position;
    }
}
