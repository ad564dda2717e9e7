/*
 * Builds and drives one data panel: a header with genome key, base-pair range and ID, a dropdown
 * of tab names, and one tab object per gene or annotation source. The panel system instantiates
 * it, assigns DataPanel_System, then calls Setup, AddTabs and LoadSection in that order. Setup
 * sets Type, and both AddTabs and LoadSection branch on it. Each tab queries the genome manager's
 * gene or annotation set over a range and passes the results to its own graph and table. Dropdown
 * option texts are used as keys into Tabs, so both must come from the same list of names.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine.EventSystems;
using System.Runtime.ExceptionServices;

public class DataPanel_Panel_GV : SerializedMonoBehaviour
{
    /*=====================================
     *
     * 
     * 
     *      Manager
     *      
     * 
     * 
     * =====================================*/

    public DataPanel_System_GV DataPanel_System;

    /// <summary>
    /// Copied from the record in Setup. "DiseaseSearch" makes AddTabs and LoadSection treat tab
    /// names as gene names with their own ranges. "Hover" gates the close message in OnDisable, and
    /// the system deletes the highest-keyed panel on disable when its Type is "Hover".
    /// </summary>
    public string Type = "";
    /*========================================================
     * 
     * 
     *      Annotation + Genes / Tabs Dictionary
     *      
     * 
     * =========================================================*/

    public List<string> TabsKey;
    [Header("Annotation + Genes / Tabs Dictionary")]
    public Dictionary<string, GameObject> Tabs = new Dictionary<string, GameObject> ();
    [Header("Menu Items / Sections Dictionary")]
    public GameObject TabsContainer;

    /*========================================================
     * 
     * 
     *      Data Panel Settings
     *      
     * 
     * =========================================================*/

    [Header("Data Panel Settings")]
    public Dictionary<string, string> GenomeSettings;
    public string GenomeKey;
    public int BasePair_Start;
    public int BasePair_End;
    public string ID;

    /*========================================================
     * 
     * 
     *      Data Panel Settings - UI
     *      
     * 
     * =========================================================*/

    [Header("Data Panel Settings - UI")]
    public Text GenomeKey_text;
    public Text BasePairRange_text;
    public Text ID_text;

    /*=====================================
     *
     * 
     *
     *      Dropdown Tab Selector
     *
     *
     * =====================================*/

    [Header("Dropdown Tab Selector")]
    public Dropdown TabSelector_Dropdown;
    public GameObject DataPanelTab_Prefab;

    /*=====================================
     *
     * 
     * 
     *      Graph / Table
     *      
     * 
     * 
     * =====================================*/

    public GameObject GraphSection;
    public GameObject TableSection;
    void Start()
    {
    }

    void Update()
    {
    }

    public void Delete()
    {
        DataPanel_System.Delete(ID);
    }

    /// <summary>
    /// Counts every OnDisable call. The close message prints only for Hover panels, and only from
    /// the third disable onward.
    /// </summary>
    int disabledCount = 0; 
    private void OnDisable()
    {
        disabledCount++;   
        if(Type == "Hover" && disabledCount > 2) {
            print("DataPanel_Panel_GV CLOSED");
        }
    }
    /// <summary>
    /// When no dropdown list is given, the tab names default to the enabled gene and annotation
    /// sources, which matches what AddDataPanel later passes to AddTabs. Type is overwritten here
    /// from the record, so a caller that needs a different Type must set it after Setup.
    /// </summary>
    public void Setup(DataPanelData_GV dataPanelRecord, List<string> dropdownItems = null)
    {   
        GenomeKey = dataPanelRecord.GetGenomeSettingsKey();
        BasePair_Start = dataPanelRecord.BasePair_Start;
        BasePair_End = dataPanelRecord.BasePair_End;
        ID = dataPanelRecord.ID;
        Type = dataPanelRecord.Type;

        if(dropdownItems == null) dropdownItems = GetEnabledGenesAndAnnotations();
        SetupTabSelectorDropdown(dropdownItems);


        GenomeKey_text.text = GenomeKey;
        BasePairRange_text.text = BasePair_Start.ToString() + " - " + BasePair_End.ToString();
        ID_text.text = ID;
    }
    /// <summary>
    /// Changes only the range label. The BasePair_Start and BasePair_End fields keep the values
    /// from Setup.
    /// </summary>
    public void SetBasePairStartEnd(int basePair_Start, int basePair_End)
    {
        BasePairRange_text.text = basePair_Start.ToString() + " - " + basePair_End.ToString(); ;
    }

    void SetupTable()
    {
    }
    void SetupGraph()
    {
        
        List<Vector2> dataPoints = new List<Vector2>();
        GraphSection.GetComponent<DataPanel_Graph_GV>().Setup(dataPoints);
    }

    /// <summary>
    /// Returns to the list-of-panels section. This panel is hidden with its section, not destroyed,
    /// so LoadDataPanel can show it again.
    /// </summary>
    public void Close()
    {
        DataPanel_System.LoadSection("DataPanels");
    }
    /// <summary>
    /// Closes the whole data-panels menu section through the menu system, instead of switching
    /// sections inside it.
    /// </summary>
    public void Minimize()
    {
        DataPanel_System.DataPanelManager.GenomeManager.MenuSystem.CloseSection("DataPanels");
    }

    /*-
    == Tab Selector
    -*/

    public void SelectDropdownTab()
    {
    print("TabSelector_Dropdown : " + TabSelector_Dropdown.value);
        
    print("TabSelector_Dropdown : " + TabSelector_Dropdown.options[TabSelector_Dropdown.value].text);
        // The selected option's text is the tab key, so an option without a matching entry in Tabs
        // makes LoadSection throw.
        string tabValue = TabSelector_Dropdown.options[TabSelector_Dropdown.value].text;
        LoadSection(tabValue);
    }
    public void SetupTabSelectorDropdown(List<string> dropdownItems)
    {
        print("TabSelector_Dropdown : " + TabSelector_Dropdown.value);

        PopulateDropdown(TabSelector_Dropdown, dropdownItems);
    }
    void PopulateDropdown(Dropdown dropdown, List<string> options)
    {
        dropdown.ClearOptions();
        dropdown.AddOptions(options);
    }

    /// <summary>
    /// In disease search, every name becomes a gene-name tab. Otherwise "Genes" builds a tab for
    /// the current gene file over the panel's range, and any other name is treated as an annotation
    /// set id.
    /// </summary>
    public void AddTabs(List<string> tabs)
    {
        if(Type == "DiseaseSearch") {
            for (int i = 0; i < tabs.Count; i++)
            {
                AddTab_DiseaseSearch(tabs[i]);
            }
        } else {
            for (int i = 0; i < tabs.Count; i++)
            {
                if (tabs[i] == "Genes")
                {
                    AddTab_Gene(tabs[i]);
                }
                else
                {
                    AddTab_Annotation(tabs[i]);
                }
            }
        }
    }

    /// <summary>
    /// Here the id is a gene name. The gene set resolves it to a [start, end] pair, and the tab
    /// lists the genes in that span rather than in the panel's own range. The span is stored on the
    /// tab so LoadSection can put it in the range label. Nothing is added when genes are disabled.
    /// </summary>
    public void AddTab_DiseaseSearch(string id){
        print("AddTab_DiseaseSearch " + id);
        if (DataPanel_System.DataPanelManager.GenomeManager.GeneVisuals.GenesEnabled) {
            GameObject tab = Instantiate(DataPanelTab_Prefab, TabsContainer.transform);
            tab.GetComponent<DataPanel_Panel_Tab_GV>().ID = id;

            string geneFile = DataPanel_System.DataPanelManager.GenomeManager.GeneVisuals.GetCurrentGeneFile();
            print("geneFile :"+geneFile+":");
            GeneSet_GV geneSet = DataPanel_System.DataPanelManager.GenomeManager.GeneVisuals.GetGeneSet(geneFile);

            int[] array = geneSet.QueryNameToStartEndPosition(id);
            Debug.Log ("QueryNameToStartEndPosition2 " + name + " - " + array[0] + " / " + array[1]);

            int start = array[0];
            int end = array[1];

            List<Gene_GV> genes = geneSet.Query (start, end);

            tab.GetComponent<DataPanel_Panel_Tab_GV>().Setup_Genes(geneSet, genes, start, end);
            tab.GetComponent<DataPanel_Panel_Tab_GV>().Type = "DiseaseSearch";
            tab.GetComponent<DataPanel_Panel_Tab_GV>().StartPosition = start;
            tab.GetComponent<DataPanel_Panel_Tab_GV>().EndPosition = end;
            Tabs.Add(id, tab);
        }
    }

    /// <summary>
    /// Queries the currently selected gene file over the panel's own BasePair_Start to BasePair_End
    /// range. It is skipped entirely when genes are disabled.
    /// </summary>
    public void AddTab_Gene(string id)
    {
        if (DataPanel_System.DataPanelManager.GenomeManager.GeneVisuals.GenesEnabled)
        {
            GameObject tab = Instantiate(DataPanelTab_Prefab, TabsContainer.transform);
            tab.GetComponent<DataPanel_Panel_Tab_GV>().ID = id;
            
            int start = BasePair_Start; int end = BasePair_End;

            string geneFile = DataPanel_System.DataPanelManager.GenomeManager.GeneVisuals.GetCurrentGeneFile();
            print("geneFile :"+geneFile+":");
            GeneSet_GV geneSet = DataPanel_System.DataPanelManager.GenomeManager.GeneVisuals.GetGeneSet(geneFile);

            List<Gene_GV> genes = geneSet.Query (start, end);

            tab.GetComponent<DataPanel_Panel_Tab_GV>().Setup_Genes(geneSet, genes, start, end);
            Tabs.Add(id, tab);
        }
    }

    /// <summary>
    /// Unlike the gene tabs, this has no enabled check. The id is resolved to a file name, then to
    /// a loaded annotation set, which is queried over the panel's range.
    /// </summary>
    public void AddTab_Annotation(string id)
    {
        GameObject tab = Instantiate(DataPanelTab_Prefab, TabsContainer.transform);
        tab.GetComponent<DataPanel_Panel_Tab_GV>().ID = id;

        int start = BasePair_Start; int end = BasePair_End;

        string file = DataPanel_System.DataPanelManager.GenomeManager.AnnotationVisuals.GetAnnotationFile(id);

        AnnotationSet_GV annotationSet = DataPanel_System.DataPanelManager.GenomeManager.AnnotationVisuals.GetAnnotationSet(file);
        List<Annotation_GV> annotations = annotationSet.Query(start, end);

        print("AddTab_Annotation : " + file);
        print("AddTab_Annotation : "+annotations.Count);

        tab.GetComponent<DataPanel_Panel_Tab_GV>().Setup_Annotations(annotationSet, annotations, start, end);
        Tabs.Add(id, tab);
    }

    /// <summary>
    /// Hides every tab, then shows the named one. In disease search the range label also switches
    /// to that tab's stored span, so a tab with StartPosition 5000 and EndPosition 9000 shows "5000
    /// - 9000".
    /// </summary>
    public void LoadSection(string section)
    {
        DisableAllSections();

        Tabs[section].SetActive(true);

        if(Type == "DiseaseSearch") {
            int start = Tabs[section].GetComponent<DataPanel_Panel_Tab_GV>().StartPosition;
            int end = Tabs[section].GetComponent<DataPanel_Panel_Tab_GV>().EndPosition;
            SetBasePairStartEnd(start, end);
        }
    }
    void DisableAllSections()
    {
        foreach (var tab in Tabs) {
            tab.Value.SetActive(false);
        }
    }

    /// <summary>
    /// Union removes duplicates and keeps order. "Genes" comes first when genes are enabled,
    /// followed by the enabled annotation sets in the order they are returned.
    /// </summary>
    public List<string> GetEnabledGenesAndAnnotations() { 
        List<string> genes = GetEnabledGenes();
        List<string> annotations = GetEnabledAnnotations();
        return genes.Union(annotations).ToList();
    }
    List<string> GetEnabledGenes()
    {
        List<string> enabledGeneFiles = new List<string>();
        if (DataPanel_System.DataPanelManager.GenomeManager.GeneVisuals.GenesEnabled) {
            enabledGeneFiles.Add("Genes");
        }
        return enabledGeneFiles;
    }
    List<string> GetEnabledAnnotations()
    {
        return DataPanel_System.DataPanelManager.GenomeManager.AnnotationVisuals.GetEnabledSets();
    }

    /// <summary>
    /// Emits six points per gene: two at (startPosition, 0), then the gene's start and end clamped
    /// into the range at a fixed height of 0.5, then two at (endPosition, 0). For range 100–200 and
    /// a gene spanning 80–150 this gives (100,0), (100,0), (100,0.5), (150,0.5), (200,0), (200,0).
    /// An empty gene list returns no points.
    /// </summary>
    public List<Vector2> GetDataPoints(List<Gene_GV> genes, int startPosition, int endPosition)
    { 
        List<Vector2> dataPoints = new List<Vector2>();

        int pointCount = 6;
        for (int i = 0; i < genes.Count; i++) {
            Vector2[] points = new Vector2[pointCount];
            int index = 2;
            points[0] = new Vector2(startPosition, 0);
            points[1] = new Vector2(startPosition, 0);

            int gene_start = genes[i].Start;
            int gene_end = genes[i].End;
            float gene_score = 0.5f;
            // if gene is outside of bounds
            if (gene_start < startPosition) {
                gene_start = startPosition;
            }
            if (gene_end > endPosition)
            {
                gene_end = endPosition;
            }
            points[index] = new Vector2(gene_start, gene_score);
            index++;
            points[index] = new Vector2(gene_end, gene_score);
            index++;
            points[index] = new Vector2(endPosition, 0);
            points[index+1] = new Vector2(endPosition, 0);

            dataPoints.AddRange(points);
        }

        return dataPoints;
    }
}
