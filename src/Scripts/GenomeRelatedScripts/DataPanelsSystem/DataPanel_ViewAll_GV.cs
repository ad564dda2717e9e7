/*
 * Fills the list view with one clickable item per stored data-panel record whose Type is not
 * "Hover". The list is rebuilt each time the view is enabled and emptied when it is disabled. Each
 * item receives the panel system, the record key, its range, genome settings key and type, and
 * then formats its own labels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataPanel_ViewAll_GV : MonoBehaviour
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
    public GameObject ItemContainer;

    /*=====================================
     *
     * 
     * 
     *      Thumbnail Prefab
     *      
     * 
     * 
     * =====================================*/

    [Header("Thumbnail Prefab")]
    public GameObject DataPanelElement_prefab;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnEnable()
    {
        LogSystem.Instance.Log("<b>[Bookmark System][View All]</b> OnEnable: ");
        // Clearing before loading keeps items from the previous showing from being listed twice.
        ClearAllDataPanels();
        LoadAllDataPanels();
    }
    void OnDisable()
    {
        ClearAllDataPanels();
    }
    public void ClearAllDataPanels()
    {
        foreach (Transform child in ItemContainer.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void LoadAllDataPanels()
    {
        LogSystem.Instance.Log("<b>[Bookmark System][View All]</b> LoadAllBookmarks: ");

        Dictionary<string, DataPanelData_GV> dataPanels = DataPanelManager.DataPanelsDatabase;

        // StartCoroutine runs the body synchronously up to its first yield. Every item is created
        // before that single yield, so the list is complete when this call returns.
        StartCoroutine(LoadDataPanels_enum(dataPanels));

        LogSystem.Instance.Log("<b>[Bookmark System][View All]</b> LoadAllBookmarks/ ");
    }

    IEnumerator LoadDataPanels_enum(Dictionary<string, DataPanelData_GV> dataPanels)
    {
        LogSystem.Instance.Log("<b>[DataPanel_ViewAll_GV][LoadDataPanels_enum] / item count :</b> " + dataPanels.Count );
        foreach(KeyValuePair<string, DataPanelData_GV> kv in dataPanels) {
            if(kv.Value.Type != "Hover") {
                GameObject dataPanelElement = Instantiate(DataPanelElement_prefab, ItemContainer.transform);
                DataPanel_List_Item_GV dataPanel_thumbnail = dataPanelElement.GetComponent<DataPanel_List_Item_GV>();
                dataPanel_thumbnail.DataPanelSystem = DataPanelSystem;
                // The dictionary key, not a field of the record, becomes the item's Id, which
                // SelectItem later passes to LoadDataPanel.
                dataPanel_thumbnail.Id = kv.Key;
                dataPanel_thumbnail.BasePair_Start  = kv.Value.BasePair_Start;
                dataPanel_thumbnail.BasePair_End    = kv.Value.BasePair_End;
                dataPanel_thumbnail.GenomeSettings  = kv.Value.GetGenomeSettingsKey();
                dataPanel_thumbnail.Type            = kv.Value.Type;
                dataPanel_thumbnail.Setup();

                LogSystem.Instance.Log("<b>[Bookmark System][View All]</b> file : " + dataPanelElement.name);
            }
        }
        yield return null;
    }
}
