/*
 * Shows one saved data panel as a clickable row in the list view, and opens that panel when the
 * row is chosen. The list view fills the public fields and then calls the parameterless Setup,
 * which copies them into the text labels. SelectItem asks the panel system to switch to the
 * single-panel section and show the panel whose key equals Id.
 */
using UnityEngine;
using UnityEngine.UI;

public class DataPanel_List_Item_GV : MonoBehaviour
{
    /*=====================================
     *
     * 
     * 
     *      Managers
     *      
     * 
     * 
     * =====================================*/

    [Header("DataPanel Manager")]
    public DataPanelManager_GV DataPanelManager;
    public DataPanel_System_GV DataPanelSystem;


    /*=====================================
     *
     * 
     * 
     *      Thumbnail Props
     *      
     * 
     * 
     * =====================================*/
    public string Id;
    public string GenomeSettings;
    public int BasePair_Start;
    public int BasePair_End;
    public string Type;

    /*=====================================
     *
     * 
     * 
     *      Bookmark UI Elements
     *      
     * 
     * 
     * =====================================*/

    [Header("Bookmark UI Elements")]
    public UnityEngine.UI.Text Id_text;
    public UnityEngine.UI.Text GenomeSettings_text;
    public UnityEngine.UI.Text BasePairs_text;
    public UnityEngine.UI.Text Type_text;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Stores the values and fills the labels, joining the range with ", " rather than the " - "
    /// used by the parameterless overload.
    /// </summary>
    public void Setup(string id, string genomeSettings, int basePair_start, int basePair_end)
    {
        Id = id;
        GenomeSettings = genomeSettings;
        BasePair_Start = basePair_start;
        BasePair_End = basePair_end;
    
        Id_text.text = Id.ToString();
        GenomeSettings_text.text = GenomeSettings.ToString();
        BasePairs_text.text = BasePair_Start.ToString() + ", " + BasePair_End.ToString();
        Type_text.text = BasePair_End.ToString();
    }
    /// <summary>
    /// Takes no arguments and reads fields the caller has already assigned, so they must be set
    /// first. For example, 100 and 200 display as "100 - 200".
    /// </summary>
    public void Setup()
    {
        Id_text.text = Id.ToString();
        GenomeSettings_text.text = GenomeSettings;
        BasePairs_text.text = BasePair_Start.ToString() + " - " + BasePair_End.ToString();
        Type_text.text = Type;
    }

    public void SelectItem()
    {
        print("Select Item");
        // Shows the single-panel section first, then activates only the panel keyed by Id. An Id
        // that is not a key in the system's panel dictionary throws KeyNotFoundException.
        DataPanelSystem.LoadSection("DataPanel");
        DataPanelSystem.LoadDataPanel(Id);
    }
}
