/*
 * Searches the current genome's tab-separated gene file for names containing the typed text and
 * lists each hit as a button. Picking a result records its key in activeGenes and switches the
 * loaded chromosome if needed, waiting for the model. It then builds a temporary highlight mesh
 * over the gene's base range, moves the player near it outside AR, saves it as a search hover
 * effect and closes the search menu. Keys in activeGenes keep their buttons disabled until
 * RemoveGene and EnableButton release them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;

public class Search_Gene_GV : SerializedMonoBehaviour
{
    #region  OLD

    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;
    [Header("World Scale")]
    [Tooltip("Ratio of units in data to world space")]
    [Range(1f, 100f)]
    public float GenomeScale = 1;
    [Header("Genome Settings")]
    public Dictionary<string, string> GenomeSettings = new Dictionary<string, string>()
    {
        { "Species",""},
        { "GenomeSet",""},
        { "CellType",""},
        { "ModelSet",""},
        { "Chromosome",""},
        { "Genes","Off"},
        { "Annotations",""}
    };
    [Header("Submit Button")]
    public Button Submit_Btn;
    [Header("Toggle to turn smart search on / off")]
    public bool SmartSearch_Enabled = true;

    [Header("Search Results")]
    public List<GameObject> ItemsButtons_List;
    [Header("Hover Mesh Materials")]
    public GameObject HoverMesh_prefab;
    public Material searchMaterial;

    [Header("No Data")]
    public GameObject NoDataPanel;
    /// <summary>
    /// Chromosome of the selected gene in settings form, for example "7.csv".
    /// </summary>
    public string _Chromosome = "";

    public InputField Gene;

    /// <summary>
    /// Base-pair range of the gene being shown; SelectItem overwrites both values before the
    /// highlight mesh is built.
    /// </summary>
    [Header("UI Form Values")]
    private int _StartPosition = 400000;
    private int _EndPosition = 600000;

    #endregion
    [Header("Input Fields2")]
    public GameObject container;
    public GameObject buttonPrefab;
    /// <summary>
    /// Keys of genes already selected, formed as the genome key, a bar, then the gene name.
    /// </summary>
    public List<string> activeGenes;

    // Store Gene object to search in mesh
    public Dictionary<string, List<GeneObj_GV>> geneCoordinates;
    
    // Singleton
    private static Search_Gene_GV instance;
    /// <summary>
    /// Lazily finds an instance in the scene and caches it; the setter replaces the cached
    /// reference.
    /// </summary>
    public static Search_Gene_GV Instance {
        get {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(Search_Gene_GV)) as Search_Gene_GV;
            }
            return Search_Gene_GV.instance;
        }
        set{
           Search_Gene_GV.instance = value;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnEnable()
    {
        Setup();
        SetEmptyMessage();
    }

    /// <summary>
    /// The panel follows ItemsButtons_List, not the scene children: it shows only when that list is
    /// empty.
    /// </summary>
    public void SetEmptyMessage()
    {
        if (ItemsButtons_List.Count > 0)
        {
            NoDataPanel.SetActive(false);
        }
        else
        {
            NoDataPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshed on every enable, so searches use the scale and settings of the genome currently
    /// loaded.
    /// </summary>
    private void Setup()
    {
        // Load Genome Scale
        GenomeScale = GenomeManager.GetGenomeScale();

        // Load Genome Settings for search
        GenomeSettings = GenomeManager.GenomeSettings;
    }

    /// <summary>
    /// One character enables Submit. With smart search on, three or more characters run a search
    /// and fewer clear the results, so "TP" clears and "TP5" searches.
    /// </summary>
    public void EnableSubmitBtnCheck()
    {
        if (Gene.text.Length < 1)
        {
            Submit_Btn.interactable = false;
        }
        else
        {
            Submit_Btn.interactable = true;
        }

        // Run Search if Text Field is >= 3
        if (SmartSearch_Enabled)
        {
            if (Gene.text.Length >= 3)
            {
                RunSearch();
            }
            else
            {
                ClearSearchResults();
            }
        }
    }

    public void RunSearch()
    {
        // Stopping by name cancels a search still running from an earlier keystroke, so only the
        // latest text produces buttons. This works because the coroutine is also started by name.
        StopCoroutine("RunSearch__enum");
        StartCoroutine("RunSearch__enum");
    }

    public IEnumerator RunSearch__enum()
    {
        // Each step yields a frame, spreading clearing, file reading and button creation over
        // separate frames.
        yield return null;

        // Init
        List<GeneObj_GV> geneObjList = new List<GeneObj_GV>();

        // Clear Results
        ClearSearchResults();
        // Destroy takes effect at the end of the frame, so waiting a frame lets the old buttons go
        // before new ones are created.
        yield return null;

        // Load Data
        LoadSearchResultsData(ref geneObjList);
        yield return null;

        // Load Buttons
        LoadSearchResultsButtons(ref geneObjList);
        yield return null;

        // Toggle States
        SetEmptyMessage();
    }

    /// <summary>
    /// Columns used per line are 0 chromosome, 1 start, 2 end, 3 gene name and 5 direction; column
    /// 4 is ignored.
    /// </summary>
    private void LoadSearchResultsData(ref List<GeneObj_GV> geneObjList)
    {
        // READ FILE
        StreamReader reader = new StreamReader(GenomeManager.GeneVisuals.GetCurrentGeneFile());
        var delimitVar = "\t";

        // CHECK FILE AND READ EACH LINE    
        while (!reader.EndOfStream)
        {
            string line = reader.ReadLine();
            // Split line on tab
            string[] data = line.Split(delimitVar.ToCharArray());
            if (data.Length < 6)
            {
                // Reading stops at the first line with fewer than six fields, such as a blank
                // line, and no later line is read.
                break;
            }

            // Data
            string chromosome = data[0];
            // int.Parse throws on a non-numeric value, such as a header row.
            int startPosition = int.Parse(data[1]);
            int endPosition = int.Parse(data[2]);
            string name = data[3];
            string Direction = data[5];

            // Search
            if (name.ToLower().IndexOf(Gene.text.ToLower()) >= 0)
            {
                // Save to gene obj list
                GeneObj_GV item = new GeneObj_GV(chromosome, name, startPosition, endPosition, Direction);
                // Reached only when the gene name contains the typed text, ignoring case, so
                // "brca" matches "BRCA1" and "BRCA2".
                geneObjList.Add(item);
            }
        }
        reader.Close();
    }

    private void LoadSearchResultsButtons(ref List<GeneObj_GV> geneObjList)
    {
        foreach (GeneObj_GV element in geneObjList)
        {
            // Dynamic Gene Buttons
            GameObject _buttonObj = Instantiate(buttonPrefab, container.transform);
            _buttonObj.GetComponent<SearchGene_Button_GV>().Setup(element.Chromosome, element.Name, element.StartPosition, element.EndPosition, element.Direction);
            _buttonObj.name = element.Name + " (Button)";

            // Store reference of obj
            ItemsButtons_List.Add(_buttonObj);
            

            // Disable Button
            string key = GenomeManager.GetGenomeKey() + "|" + element.Name;
            // The key ties a button to one gene in one genome: genome key G and gene TP53 give
            // "G|TP53". EnableButton finds buttons by this value.
            _buttonObj.GetComponent<SearchGene_Button_GV>().key = key;
            // Genes already selected stay in the list but cannot be clicked again.
            if (activeGenes.Contains(key) == true)
            {
                _buttonObj.GetComponent<UnityEngine.UI.Button>().interactable = false;
            }
        }
    }

    public void ClearSearchResults()
    {
        ItemsButtons_List.Clear();
        foreach (Transform child in container.transform)
        {
            // Destruction is deferred to the end of the frame, so the children still exist until
            // then.
            GameObject.Destroy(child.gameObject);
        }
        // With the list now empty, this always shows the no-data panel.
        SetEmptyMessage();
    }

    /// <summary>
    /// Used with EnableButton to let a previously selected gene be chosen again. EnableButton
    /// reaches only buttons in the current result list.
    /// </summary>
    public void RemoveGene(string key)
    {
        activeGenes.Remove(key);
    }

    public void EnableButton(string key)
    {
        for(int i=0;i<ItemsButtons_List.Count;i++)
        {
            if(ItemsButtons_List[i].GetComponent<SearchGene_Button_GV>().key == key)
            {
                ItemsButtons_List[i].GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
        }
    }

    public void SelectItem(string chromosome, int startPos , int endPos, string key)
    {
        activeGenes.Add(key);

        // Turns a name like "chr7" into "7.csv", the form compared with the genome's Chromosome
        // setting. Replace removes every occurrence of "chr".
        chromosome = chromosome.Replace("chr", "");
        chromosome += ".csv";
        _Chromosome = chromosome;
        _StartPosition = startPos;
        _EndPosition = endPos;

        StartCoroutine(RunSearch_enum(key: key));
    }

    IEnumerator RunSearch_enum(string key)
    {
        // if genomeSettings != search -> update genome & wait
        string selectedSetting = GenomeManager.GenomeSettings["Chromosome"];
        string chromeSearch = _Chromosome;
        // The model is reloaded only when the gene sits on a different chromosome from the one
        // shown.
        if (selectedSetting != chromeSearch)
        {
            GenomeSettings["Chromosome"] = chromeSearch;
            GenomeManager.LoadGenomeSettings(GenomeSettings);

            // Polls once per frame until the model reports generation complete, so the mesh below
            // is built against the newly loaded model.
            while (GenomeManager.ModelVisuals.ModelGeneratedComplete == false)
            {
                yield return null;
            }
        }


        // 3. Enable Genes
        GenomeManager.GeneVisuals.ToggleOn();

        // 4. Create Hover Mesh
        GameObject hoverMeshSelected = CreateHighlightMesh();
        hoverMeshSelected.name = "Search Position (HighlightMesh)";
        // HoverType and Setup mark the mesh as a search-position highlight spanning the selected
        // base range.
        hoverMeshSelected.GetComponent<HoverMesh_GV>().HoverType = "SearchPosition";

        // Setup Hover Mesh
        hoverMeshSelected.GetComponent<HoverMesh_GV>().Setup(_StartPosition, _EndPosition);

        // The player's destination is the highlight mesh vertex nearest to the player's current
        // position.
        Vector3 nearestHit = GenomeManager.Player.InteractionManager.NearestVertexTo(GenomeManager.Player.GetPosition(), hoverMeshSelected);

        // In AR mode the player is not moved and there is no wait.
        if (GenomeManager.Player.Mode != "Ar")
        {
            // Waits a fixed two seconds after starting the move before the hover effect is saved.
            GenomeManager.Player.MovePlayer(nearestHit);

            // Wait for Movement to Finish
            yield return new WaitForSeconds(2f);
        }

        // Apply Hover Effect
        GenomeManager.Player.InteractionManager.SaveHoverEffectSearch(hoverMeshSelected);
        // After a short pause the menu closes and the temporary highlight mesh is destroyed,
        // leaving only the saved hover effect.
        yield return new WaitForSeconds(0.1f);

        // Close Search Menu
        GenomeManager.MenuSystem.CloseSection("Search");

        // Destroy Highlight Mesh
        Destroy(hoverMeshSelected);
    }

    /// <summary>
    /// Builds a partial mesh from _StartPosition to _EndPosition on the current model at
    /// GenomeScale. It wraps that mesh in a new instance of HoverMesh_prefab with searchMaterial,
    /// so the prefab needs MeshFilter and MeshRenderer components.
    /// </summary>
    private GameObject CreateHighlightMesh()
    {
        // 1. Setup
        float multiplier = GenomeManager.HoverMeshManager.SequenceSelectionWidth_Multiplier;

        // 2. Create Extended Selection Mesh
        int startPosition = _StartPosition;
        int endPosition = _EndPosition;

        LogSystem.Instance.Log("[Search_Position_GV][Search_enum][CreateHighlightMesh] : [startPosition  - " + startPosition + "] | [endPosition - " + endPosition + "] | [GenomeScale - " + GenomeScale + "]");

        // 4. Render extended selction mesh
        Model_GV _currentModel = GenomeManager.ModelVisuals.CurrentModel.GetComponent<Model_GV>();
        Mesh HighlightMesh_Generated = GenomeManager.HoverMeshManager.RenderMeshPartial(startPosition, endPosition, _currentModel, GenomeScale);

        GameObject HighlightMesh = Instantiate(HoverMesh_prefab);
        HighlightMesh.GetComponent<MeshFilter>().mesh = HighlightMesh_Generated;
        HighlightMesh.GetComponent<MeshRenderer>().material = searchMaterial;

        // 6. Return Object
        return HighlightMesh;

    }

    /// <summary>
    /// One parsed line of the gene file, carried from LoadSearchResultsData to the button setup.
    /// </summary>
    public class GeneObj_GV
    {
        public string Chromosome;
        public string Name;
        public int StartPosition;
        public int EndPosition;
        public string Direction;

        public GeneObj_GV(string chromosome, string name, int startPosition, int endPosition, string direction)
        {
            Chromosome = chromosome;
            Name = name;
            StartPosition = startPosition;
            EndPosition = endPosition;
            Direction = direction;
        }
    }
}
