/*
 * Rebuilds a list of bookmark elements each time the view is enabled and empties it when it is
 * disabled. LoadAllBookmarks asks BookmarkSystem to set itself up and takes its BookmarkDatabase.
 * It instantiates one BookmarkElement_prefab per entry under ItemContainer, then passes the entry
 * count to SetEmptyMessage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BookmarkSystem_ViewAll_GV : MonoBehaviour
{
    [Header("Reference Managers")]
    public BookmarkSystem_GV BookmarkSystem;
    public GameObject ItemContainer;

    [Header("Thumbnail Prefab")]
    public GameObject BookmarkElement_prefab;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnEnable()
    {

        LogSystem.Instance.Log("<b>[Bookmark System][View All]</b> OnEnable: ");

        // Clearing before loading stops entries from an earlier opening from being listed twice.
        ClearAllBookmarks();
        LoadAllBookmarks();
    }

    private void OnDisable()
    {
        ClearAllBookmarks();
    }

    public void ClearAllBookmarks()
    {
        foreach (Transform child in ItemContainer.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void LoadAllBookmarks()
    {

        LogSystem.Instance.Log("<b>[Bookmark System][View All]</b> LoadAllBookmarks: ");

        string JSON_data = PlayerPrefs.GetString("BookmarksJSON");

        // InitialSetup runs before BookmarkDatabase is read, so the list used below is the one it
        // prepares.
        BookmarkSystem.InitialSetup();

        List<BookmarkData> bookmarks = BookmarkSystem.BookmarkDatabase;

        StartCoroutine(LoadBookmarks_enum(bookmarks));

        LogSystem.Instance.Log("<b>[Bookmark System][View All]</b> LoadAllBookmarks/ ");

        // The coroutine has no yield inside its loop, so every element already exists by the time
        // this runs; for three bookmarks SetEmptyMessage receives 3.
        BookmarkSystem.SetEmptyMessage(bookmarks.Count);

    }

    IEnumerator LoadBookmarks_enum(List<BookmarkData> files)
    {
        LogSystem.Instance.Log("<b>[Bookmark System][View All]</b> LoadImages_enum / file count : "+ files.Count);

        for (int i = 0; i < files.Count; i++)
        {

            GameObject element = Instantiate(BookmarkElement_prefab, ItemContainer.transform);
            BookmarkElement_GV script = element.GetComponent<BookmarkElement_GV>();
            // The element gets the manager reference before SetupBookmark receives the entry's
            // data.
            script.BookmarkSystem = BookmarkSystem;
            script.SetupBookmark(files[i]);

            LogSystem.Instance.Log("<b>[Bookmark System][View All]</b> file : " + element.name);
        }

        yield return null;
    }
}
