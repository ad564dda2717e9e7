/*
 * Shows one saved bookmark as a list entry. SetupBookmark copies a BookmarkData's fields into
 * public values and UI texts, fetches its sprite from BookmarkSystem, and keeps the data.
 * LoadBookmark and LoadBookmarkPreview later pass that same data back to BookmarkSystem, so
 * SetupBookmark must run before either of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class BookmarkElement_GV : MonoBehaviour
{
    [Header("Bookmark Manager")]
    public BookmarkSystem_GV BookmarkSystem;
    /// <summary>
    /// Record stored by SetupBookmark and handed back unchanged by both load methods.
    /// </summary>
    BookmarkData BookmarkData;

    [Header("Bookmark Key")]
    public string BookmarkKey;
    public string BookmarkID;
    public Text BookmarkID_text;
    public Vector3 PositionVector;

    [Header("Bookmark UI Elements")]
    public Image BookmarkImage_image;
    public Text Species_text;
    public Text GenomeSet_text;
    public Text CellType_text;
    public Text ModelSet_text;
    public Text Chromosome_text;
    public Text Position_text;

    [Header("Bookmark Detail Values")]
    public string BookmarkImage;
    public string Species;
    public string GenomeSet;
    public string CellType;
    public string ModelSet;
    public string Chromosome;
    public string Position;
    public float Scale;


    // Start is called before the first frame update
    void Start()
    { }

    // Update is called once per frame
    void Update()
    { }


    public void SetupBookmark(BookmarkData bookmarkData)
    {
        BookmarkData = bookmarkData;

        BookmarkID = bookmarkData.BookmarkID;
        BookmarkImage = bookmarkData.BookmarkImage;
        Species = bookmarkData.Species;
        GenomeSet = bookmarkData.GenomeSet;
        CellType = bookmarkData.CellType;
        ModelSet = bookmarkData.ModelSet;
        Chromosome = bookmarkData.Chromosome;
        PositionVector = bookmarkData.PositionVector;

        //// Round Position Values
        string[] positions = bookmarkData.Position.Split(char.Parse(","));
        // The stored Position string is split on commas, and its first three parts are replaced by
        // the vector components with at most two decimals, so it needs at least three parts; any
        // further parts are kept. Example: vector (1.236, 0.5, 2) gives "1.24,0.5,2".
        positions[0] = PositionVector.x.ToString("0.##");
        positions[1] = PositionVector.y.ToString("0.##");
        positions[2] = PositionVector.z.ToString("0.##");
        Position = string.Join(",", positions);
        Position_text.text = Position;

        Scale = bookmarkData.Scale;

        // The sprite is looked up through BookmarkSystem by the BookmarkImage key, so
        // BookmarkSystem must be assigned before setup.
        BookmarkImage_image.sprite = BookmarkSystem.GetImage(BookmarkImage);
        BookmarkID_text.text = BookmarkID;
        Species_text.text = Species;
        GenomeSet_text.text = GenomeSet;
        CellType_text.text = CellType;
        ModelSet_text.text = ModelSet;
        Chromosome_text.text = Chromosome;
        Position_text.text = Position;
    }

    public void LoadBookmark()
    {
        print("[BookmarkSystem][LoadBookmark]" + BookmarkData.PositionVector);

        BookmarkSystem.LoadBookmark(BookmarkData);
    }

    public void LoadBookmarkPreview()
    {
        print("[BookmarkSystem][LoadBookmark]" + BookmarkData.PositionVector);

        BookmarkSystem.LoadBookmarkPreview(BookmarkData);
    }

}
