/*
 * Parses one bookmark line into a BookmarkData, shows its ID as a row of the bookmarks list, and
 * hands selection and loading to the parent BookmarkSystem_GV. Setup must run first, since it
 * finds the parent system that SelectItem and LoadBookmark use.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class BookmarkSystem_Button : MonoBehaviour
{
    [Header("Bookmark Manager")]
    public BookmarkSystem_GV BookmarkSystem;

    [Header("Bookmark (row of the bookmarks file)")]
    public int index;
    public string ID;
    public BookmarkData Bookmark;
    public Text BookmarkID_text;

    // A bookmark line: ID|Bookmark|genomeKey|x,y,z|genesEnabled|annotations[|image| scale] (the auto-saved state has no image and scale)
    public void Setup(int index, string bookmarkLine)
    {
        this.index = index;
        // Found before parsing, because the scale fallback below reads the system's genome
        // manager.
        BookmarkSystem = GetComponentInParent<BookmarkSystem_GV>();

        string[] str = bookmarkLine.Split('|');
        // The key begins with '/', so part [0] is empty and parts [1] to [5] hold species, genome
        // set, cell type, model set and chromosome.
        string[] genomeKey = str[2].Split('/');
        string[] position = str[3].Split(',');

        Bookmark = new BookmarkData();
        Bookmark.BookmarkID = str[0];
        Bookmark.BookmarkKey = str[2];
        Bookmark.Species = genomeKey[1];
        Bookmark.GenomeSet = genomeKey[2];
        Bookmark.CellType = genomeKey[3];
        Bookmark.ModelSet = genomeKey[4];
        Bookmark.Chromosome = genomeKey[5];
        Bookmark.Position = str[3];
        // Invariant culture keeps '.' as the decimal sign, since ',' already separates the three
        // components.
        Bookmark.PositionVector = new Vector3(float.Parse(position[0], CultureInfo.InvariantCulture), float.Parse(position[1], CultureInfo.InvariantCulture), float.Parse(position[2], CultureInfo.InvariantCulture));
        Bookmark.GenesEnabled = bool.Parse(str[4]);
        Bookmark.Annotations = str[5];
        Bookmark.BookmarkImage = str.Length > 6 ? str[6] : "";
        // A line without the scale field takes the genome manager's current GenomeScale.
        Bookmark.Scale = str.Length > 7 ? float.Parse(str[7], CultureInfo.InvariantCulture) : BookmarkSystem.GenomeManager.GenomeScale;

        ID = Bookmark.BookmarkID;
        BookmarkID_text.text = ID;
    }

    // The row chosen in the list, for BookmarkSystem_GV.DeleteBookmark
    public void SelectItem()
    {
        BookmarkSystem.BookmarkBtnSelected = gameObject;
        BookmarkSystem.SelectedBookmarkID = ID;
    }

    public void LoadBookmark()
    {
        print("[BookmarkSystem_Button][LoadBookmark] " + ID);

        BookmarkSystem.LoadBookmark(Bookmark);
    }
}
