/*
 * Owns the data-panel screen: it switches between a list section and a single-panel section, and
 * keeps every instantiated panel in DataPanels keyed by its record id. AddDataPanel and
 * AddDataPanel_DiseaseSearch build a panel from the manager's record, set up its tabs and show the
 * first one. Delete and the disable handler remove panels and return to the list. The no-data
 * placeholder is toggled on enable based on the panel count.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

public class DataPanel_System_GV : SerializedMonoBehaviour 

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

    public DataPanelManager_GV DataPanelManager;


    /*=====================================
     *
     * 
     * 
     *      Default Sections
     *      
     * 
     *      Sections - sections has to be here for reference
     * 
     * 
     * =====================================*/
    
    [Header("Default Settings")]
    public Dictionary<string, GameObject> Sections = new Dictionary<string, GameObject>()
    {
        { "DataPanels", null },
        { "DataPanel", null }
    };
    /// <summary>
    /// Keys are record ids and must parse as integers, because the disable handler orders them
    /// numerically.
    /// </summary>
    public Dictionary<string, GameObject> DataPanels = new Dictionary<string, GameObject>();
    public GameObject DataPanel_Prefab;
    
    /*=====================================
     *
     *  
     * 
     * 
     *      Data Panels
     *      
     * 
     * 
     * =====================================*/

    [Header("Data Panels")]
    public DataPanel_ViewAll_GV DataPanel_ViewAll;
    public DataPanel_Panels_GV DataPanel_Panels;
    
    /*=====================================
     *
     * 
     * 
     *      No Data
     *      
     * 
     * 
     * =====================================*/

    [Header("No Data")]
    public GameObject NoDataPanel;
    void Start()
    {
    }

    void Update()
    {
    }

    void OnEnable()
    {
        if(DataPanels.Count == 0) {
            NoDataPanel.SetActive(true);
        } else {
            NoDataPanel.SetActive(false);
        }
    }

    private void OnDisable()
    {
        LoadSection("DataPanels");

        if(DataPanels.Count > 0) {
            // Numeric ordering picks the largest id: keys "2", "9" and "10" give "10", whereas
            // string ordering would give "9". A key that is not an integer throws FormatException.
            string lastKey = DataPanels.Keys.OrderBy(int.Parse).Last();
            if(DataPanels[lastKey].GetComponent<DataPanel_Panel_GV>().Type == "Hover") {
                Delete(lastKey);
            }
        }
    }

    /// <summary>
    /// Throws if id is not a panel key. Otherwise it removes the GameObject, the dictionary entry,
    /// the manager's record and the checkpoint, then shows the list section.
    /// </summary>
    public void Delete(string id)
    {
        Destroy(DataPanels[id]);
        DataPanels.Remove(id);
        DataPanelManager.DeleteDataPanel(id);
        DataPanelManager.CheckPointManager.Delete(id);

        LoadSection("DataPanels");
    }
    /// <summary>
    /// Only destroys the panel objects and empties the dictionary. Unlike DeleteAll_Btn, it leaves
    /// manager records and checkpoints untouched.
    /// </summary>
    public void DeleteAll()
    {
        foreach (var key in DataPanels) {
            Destroy(key.Value);
        }

        DataPanels.Clear();
    }
    public void DeleteAll_Btn()
    {
        // Keys are copied first because Delete removes entries from DataPanels, which would
        // invalidate a foreach over it.
        List<string> dataPanelKeys = new List<string>();
        foreach (var key in DataPanels)
        {
            dataPanelKeys.Add(key.Key);
        }
        for (int i = 0; i < dataPanelKeys.Count; i++)
        {
            Delete(dataPanelKeys[i]);
        }
    }

    /// <summary>
    /// Every section value must be assigned, since a null entry throws on SetActive. An unknown
    /// section name throws KeyNotFoundException.
    /// </summary>
    public void LoadSection(string _section)
    {
        foreach (var key in Sections)
        {
            key.Value.SetActive(false);
        }

        Sections[_section].SetActive(true);
    }

    public void AddDataPanel(string id)
    {
        print("AddDataPanel***2"+ id);
        GameObject dataPanel = Instantiate(DataPanel_Prefab, Sections["DataPanel"].transform);
        dataPanel.GetComponent<DataPanel_Panel_GV>().DataPanel_System = GetComponent<DataPanel_System_GV>();
        dataPanel.GetComponent<DataPanel_Panel_GV>().Setup(DataPanelManager.DataPanelsDatabase[id]);
        List<string> tabs = dataPanel.GetComponent<DataPanel_Panel_GV>().GetEnabledGenesAndAnnotations();
        dataPanel.GetComponent<DataPanel_Panel_GV>().AddTabs(tabs);

        print("tabs.Count a" + tabs.Count);
        if(tabs.Count > 0) {
            dataPanel.GetComponent<DataPanel_Panel_GV>().LoadSection(tabs[0]);
        }

        DataPanels.Add(id, dataPanel);
    }

    public void AddDataPanel_DiseaseSearch(string id, Dictionary<string, Dictionary<GameObject, Vector3>> dict)
    {
        print("AddDataPanel***2" + id);
        GameObject dataPanel = Instantiate(DataPanel_Prefab, Sections["DataPanel"].transform);

        // Only the dict keys are used; they become both the dropdown options and the tab names.
        List<string> keys = new List<string>();

        foreach(var kv in dict) {
            keys.Add(kv.Key);
        }

        dataPanel.GetComponent<DataPanel_Panel_GV>().DataPanel_System = GetComponent<DataPanel_System_GV>();
        dataPanel.GetComponent<DataPanel_Panel_GV>().Setup(DataPanelManager.DataPanelsDatabase[id], keys);
        // Set after Setup, which copies Type from the record, and before AddTabs, so the tabs are
        // built as gene-name tabs.
        dataPanel.GetComponent<DataPanel_Panel_GV>().Type = "DiseaseSearch";
        dataPanel.GetComponent<DataPanel_Panel_GV>().AddTabs(keys);

        print("tabs.Count a" + keys.Count);
        if (keys.Count > 0) {
            dataPanel.GetComponent<DataPanel_Panel_GV>().LoadSection(keys[0]);
        }

        DataPanels.Add(id, dataPanel);
    }

    string GetDataPanelName()
    {
        return DataPanels.Count.ToString();
    }
    public void LoadDataPanel(string name)
    {
        foreach (var key in DataPanels) {
            key.Value.SetActive(false);
        }
            print("name : " + name);
        DataPanels[name].SetActive(true);
    }
}
