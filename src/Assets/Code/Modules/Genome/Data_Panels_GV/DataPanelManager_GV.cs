/*
 * Keeps a registry of data panels keyed by generated string IDs and creates them either from a
 * hover mesh or from a disease-search map of game objects to positions. Each add gets the next ID
 * from a counter, builds a DataPanelData_GV record from the genome manager's current settings,
 * stores it in DataPanelsDatabase, and passes the same ID to DataPanel_System and to a checkpoint
 * made through the checkpoint manager. The ID is therefore the shared key across all three.
 * DeleteAll clears the checkpoints, the panel UI and the registry, and restarts the counter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using System.Linq;

using Sirenix.OdinInspector;

public class DataPanelManager_GV : SerializedMonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header("Data Panel - Managers")]
    public DataPanelManager_GV DataPanel_Manager;
    public DataPanel_System_GV DataPanel_System;

    [Header("Data Panel - Database")]
    public Dictionary<string, DataPanelData_GV> DataPanelsDatabase = new Dictionary<string, DataPanelData_GV>();

    public DataPanel_CheckPointManager_GV CheckPointManager;

    /// <summary>
    /// Counter behind GetNextID. The first panel gets "1", the next "2", and DeleteAll sets it back
    /// to 0.
    /// </summary>
    int maxID = 0;
    
    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Setup(){
        // Copies the genome scale into the checkpoint manager, the same assignment
        // DataPanel_CheckPointManager_GV.Setup makes.
        CheckPointManager.GenomeScale = GenomeManager.GetGenomeScale();
    }

    public void DeleteDataPanel(string id){
        // Only the registry entry is removed; checkpoints and panel UI for this ID are untouched.
        // Removing an unknown ID does nothing.
        DataPanelsDatabase.Remove(id);
    }

    public void AddDataPanel_DiseaseSearch(Vector3 userPosition, Dictionary<string, Dictionary<GameObject, Vector3>> dict){
        string id = GetNextID();
        // The checkpoint is registered under the new ID before the record exists. CreateCheckpoint
        // throws if the ID is already in its dictionary.
        GameObject checkPoint = GenomeManager.DataPanel_Manager.CheckPointManager.CreateCheckpoint(id);
        checkPoint.GetComponent<DataPanel_CheckPoint_GV>().Setup_DiseaseSearch(CheckPointManager, id, userPosition, dict);

        // Checkpoint and line link are passed as null, so the stored record holds no checkpoint
        // reference.
        AddItem_DiseaseSearch(id, GetGenomeSettings(), dict, null, null);

    }

    /// <summary>
    /// Settings are read with the indexer, so a settings dictionary missing any of the five keys
    /// throws KeyNotFoundException before anything is stored.
    /// </summary>
    void AddItem_DiseaseSearch(string id, Dictionary<string, string> genomeSettings, Dictionary<string, Dictionary<GameObject, Vector3>> dict, GameObject checkPoint, GameObject lineLink){
        DataPanelData_GV dataPanel = new DataPanelData_GV();

        dataPanel.ID = id;
        dataPanel.SetupGenomeSettings(genomeSettings);

        // Genome settings
        dataPanel.Species = genomeSettings["Species"];
        dataPanel.GenomeSet = genomeSettings["GenomeSet"];
        dataPanel.CellType = genomeSettings["CellType"];
        dataPanel.ModelSet = genomeSettings["ModelSet"];
        dataPanel.Chromosome = genomeSettings["Chromosome"];

        // Prefabs
        dataPanel.CheckPoint = checkPoint;
        dataPanel.Type = "GeneSearch";

        // Add dataPanel to database
        DataPanelsDatabase.Add(id, dataPanel);

        // Data Panel
        DataPanel_System.AddDataPanel_DiseaseSearch(id, dict);
    }

    string GetNextID(){
        maxID++;

        return maxID.ToString();
    }

    // Add data panel to database and crate datapanel prefab
    public void AddDataPanel(GameObject hoverMesh, string type, Vector3 userPosition, Vector3 targetPosition){

        // Create Id
        string id = GetNextID();

        // Add item to database
        AddItem(id, GetGenomeSettings(), hoverMesh, null, null);

        // Open Data Panel for quick save item setup
        if(type == "Hover"){
            // Hover panels are opened right after AddItem has registered the ID, because
            // LoadDataPanel looks that ID up. These three calls match LoadDataPanel below.
            GenomeManager.MenuSystem.LoadSection("DataPanels");
            GenomeManager.MenuSystem.MenuItems["DataPanels"].GetComponent<DataPanel_System_GV>().LoadSection("DataPanel");
            GenomeManager.DataPanel_System.LoadDataPanel(id);
        }
        

        // create Checkpoint and hover line link
        GameObject checkPoint = GenomeManager.DataPanel_Manager.CheckPointManager.CreateCheckpoint(id);
        checkPoint.GetComponent<DataPanel_CheckPoint_GV>().Setup(CheckPointManager, id, hoverMesh, userPosition, targetPosition, type);

        // Disable hover, or open the data panel
        if(type == "Hover"){
            // For hover panels the panel is already open, so only the checkpoint's hover is turned
            // off. Other types open the panel here, after the checkpoint exists.
            checkPoint.GetComponent<DataPanel_CheckPoint_GV>().DisableHover();
        }else{
            GenomeManager.DataPanel_System.LoadDataPanel(id);
        }
    }

    /// <summary>
    /// Base-pair range and type come from the HoverMesh_GV on hoverMesh, so that component must be
    /// present. Dictionary.Add throws ArgumentException on an ID that is already registered.
    /// </summary>
    void AddItem(string id, Dictionary<string, string> genomeSettings, GameObject hoverMesh, GameObject checkPoint, GameObject lineLink){

        // Create data panel
        DataPanelData_GV dataPanel = new DataPanelData_GV();

        dataPanel.ID = id;


        // Gene Panel - Basepair data
        dataPanel.BasePair_Start = hoverMesh.GetComponent<HoverMesh_GV>().BasePair_StartPosition;
        dataPanel.BasePair_End = hoverMesh.GetComponent<HoverMesh_GV>().BasePair_EndPosition;
        dataPanel.Type = hoverMesh.GetComponent<HoverMesh_GV>().HoverType;

        // Genome settings
        dataPanel.SetupGenomeSettings(genomeSettings);
        dataPanel.Species = genomeSettings["Species"];
        dataPanel.GenomeSet = genomeSettings["GenomeSet"];
        dataPanel.CellType = genomeSettings["CellType"];
        dataPanel.ModelSet = genomeSettings["ModelSet"];
        dataPanel.Chromosome = genomeSettings["Chromosome"];

        // Prefabs
        dataPanel.HoverMesh = hoverMesh;
        dataPanel.CheckPoint = checkPoint;

        // Add dataPanel to database
        DataPanelsDatabase.Add(id, dataPanel);

        // Data Panel
        DataPanel_System.AddDataPanel(id);

    }

    public void LoadDataPanel(string id){
        GenomeManager.MenuSystem.LoadSection("DataPanels");
        GenomeManager.MenuSystem.MenuItems["DataPanels"].GetComponent<DataPanel_System_GV>().LoadSection("DataPanel");
        GenomeManager.DataPanel_System.LoadDataPanel(id);
    }

    Dictionary<string, string> GetGenomeSettings(){
        return GenomeManager.GenomeSettings;
    }


    // Delete all data panels from database and UI(canvas)
    public void DeleteAll(){
        // Restarting at 0 only avoids key collisions because the registry and checkpoint
        // dictionary are emptied in the same call.
        maxID = 0;

        CheckPointManager.DeleteAll();
        DataPanel_System.DeleteAll();
        DataPanelsDatabase.Clear();
    }
}

/// <summary>
/// Serializable record for one panel: ID, type, base-pair range, the five genome settings and the
/// scene objects tied to it.
/// </summary>
[System.Serializable]
public class DataPanelData_GV
{
    public string ID;
    public string Type;
    public int BasePair_Start;
    public int BasePair_End;

    public string Species;
    public string GenomeSet;
    public string CellType;
    public string ModelSet;

    public string Chromosome;

    public GameObject HoverPoint;
    public GameObject HoverLine;
    public GameObject HoverMesh;
    public GameObject CheckPoint;

    /// <summary>
    /// All five keys must be present or the indexer throws.
    /// </summary>
    public void SetupGenomeSettings(Dictionary<string, string> genomeSettings){
        this.Species = genomeSettings["Species"];
        this.GenomeSet = genomeSettings["GenomeSet"];
        this.CellType = genomeSettings["CellType"];
        this.ModelSet = genomeSettings["ModelSet"];
        this.Chromosome = genomeSettings["Chromosome"];
    }

    public string GetGenomeSettingsKey(){
        // Joins the five settings with " / ". For example, values "a", "b", "c", "d", "e" give "a
        // / b / c / d / e".
        return  Species + " / " + 
                GenomeSet + " / " + 
                CellType + " / " + 
                ModelSet + " / " +
                Chromosome;
    }
}
