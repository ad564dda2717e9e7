/*
 * Drives the gene and disease search panel. On enable it checks whether the genome settings
 * changed; if so, it loads the disease-gene file for them or shows a no-data section. Single-gene
 * search runs as a coroutine: it waits for gene renders, builds a temporary highlight mesh over
 * the gene's base-pair range, moves the player, and saves a hover effect before closing the search
 * menu. Disease search trims the selected disease's gene list, highlights the genes present in the
 * scene and hands them to the interaction manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;
using Debug = UnityEngine.Debug;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using System.IO;

using Sirenix.OdinInspector;
using UnityEngine.UI;

public class SearchGeneSystem_GV : SerializedMonoBehaviour
{
    // Genome Manager
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header("Search Disease Database")]
    public SearchGeneDatabase_GV SearchDiseasesDatabase;
    public Search_GV Search;

    /// <summary>
    /// Shown one at a time through EnableSection. Every value must be assigned, since
    /// DisableSections calls SetActive on each.
    /// </summary>
    [Header("Section - Containers")]
    public Dictionary<string, GameObject> SectionContainers = new Dictionary<string, GameObject>()
    {
        {"DiseaseSearch", null},
        {"DiseaseGenesSet", null},
        {"DiseaseGenesEnabled", null},
        {"DiseaseSearchLanding", null},
        {"DiseaseSearchDataNotExist", null},
    };

    [Header("Selected Disease Set")]
    public Dictionary<string, List<string>> SelectedDiseaseGenesSet = new Dictionary<string, List<string>>();
    /// <summary>
    /// Key into DiseasesGenes_Dict read by SelectGenes and set by SetDisease.
    /// </summary>
    [Header("Selected Disease")]
    public string SelectedDisease = "";
    /// <summary>
    /// Genome key cached by the last successful Setup. An empty value forces a reload on the next
    /// enable.
    /// </summary>
    [Header("Genome Settings")]
    public string GenomeSettings = "";

    public Material GeneMaterialHighlighted;

    [Header("Hover Mesh Materials")]
    public GameObject HoverMesh_prefab;
    public Material searchMaterial;

    public List<string> SelectedGenes = new List<string>();

    public RecyclableScrollerDemo_Genes RecyclableScrollerDemo_Genes;
    public GameObject Enable_button;
    public GameObject Disable_button;
    public GameObject Selected_button;

    /// <summary>
    /// Captured in SearchGene before the coroutine starts and read by CreateHighlightMesh.
    /// </summary>
    float GenomeScale;

    void Update(){
       
    }


    /// <summary>
    /// Keeps SelectedGenes free of duplicates.
    /// </summary>
    public void AddGene(string gene){
        if(SelectedGenes.Contains(gene) == false){
            SelectedGenes.Add(gene);
        }
    }

    public bool IsGeneSelected(string gene){
        return SelectedGenes.Contains(gene);
    }



    /// <summary>
    /// Shows the disable button, makes both buttons non-interactive and clears the current gene.
    /// Runs when the panel is disabled.
    /// </summary>
    void ResetButtons(){
        Disable_button.SetActive(true);
        Enable_button.SetActive(false);

        Disable_button.GetComponent<Button>().interactable = false;
        Enable_button.GetComponent<Button>().interactable = false;
        SelectedGene = "";

    }

    /// <summary>
    /// Any type other than "Enable" shows the disable button. Only the button that is shown is made
    /// interactive.
    /// </summary>
    void SetButtons(string type, string setting){
        
        if(type == "Enable"){
            Disable_button.SetActive(false);
            Enable_button.SetActive(true);

            Enable_button.GetComponent<Button>().interactable = true;
            
        }else{
            Disable_button.SetActive(true);
            Enable_button.SetActive(false);
            
            Disable_button.GetComponent<Button>().interactable = true;
        }

    }
  
    public void DisableGene_manual(){
    }

    /// <summary>
    /// Goes through the static Instance, not this object. It runs the search for the current gene,
    /// then records the gene as selected.
    /// </summary>
    public void EnableGene_manual(){
        Instance.SetGene(SelectedGene);
        Instance.AddGene(SelectedGene);
    }

  
  
    void Start()
    {

    }

    void OnEnable(){
        Setup();
    }

    /// <summary>
    /// Returns the parent search panel to its menu section, so it opens there next time.
    /// </summary>
    void OnDisable(){
        ResetButtons();
        Search.Sections["SearchGene"].SetActive(false);
        Search.Sections["SearchMenu"].SetActive(true);
    }
  
  


    // INSTANCE of SearchGeneSystem_GV
    private static SearchGeneSystem_GV instance;

    /// <summary>
    /// Finds the scene's instance on first access and caches it. Returns null if there is none.
    /// </summary>
    public static SearchGeneSystem_GV Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SearchGeneSystem_GV)) as SearchGeneSystem_GV;
            }
            return instance;
        }

        set
        {
            instance = value;
        }
    }

    public bool LocalDiseaseDBMode = true;
    public string SelectedGene = "";

    public void ResetSearch()
    {
        print("ResetSearch()");
        RecyclableScrollerDemo_Genes.ResetSearch();
    }

    /// <summary>
    /// Compares the current genome key with the cached one. On a change, or when nothing is cached,
    /// the selection is cleared and the disease-gene file is looked up.
    /// </summary>
    void Setup(){
        // check if setings change

        string _GenomeSettings = GetGenomeSettings();
        if(_GenomeSettings != GenomeSettings || GenomeSettings == ""){
            SelectedGenes.Clear();

            GenomeSettings = _GenomeSettings;

            // check if Gene Disease File exists
            string geneDiseaseFile = GetGeneDiseaseFile();

            print("geneDiseaseFile " + geneDiseaseFile);

            if(SearchDiseasesDatabase.FileSystem.CheckFileExists(geneDiseaseFile) == true){
                // Load and disabled genes in  database
                string geneDiseaseFileData = SearchDiseasesDatabase.GetFileContent(geneDiseaseFile);
                SearchDiseasesDatabase.Setup(geneDiseaseFileData);

                EnableSection("DiseaseSearch");
            }
            else{
                // Clearing the cache makes the next enable retry the file check.
                GenomeSettings = "";
                EnableSection("DiseaseSearchDataNotExist");
            }
        
        }else{
            // Unchanged settings reuse the database that is already loaded.
            EnableSection("DiseaseSearch");
        }
    }

    string GetGenomeSettings(){
        return GenomeManager.GetGenomeKey();
    }

    /// <summary>
    /// The file name is appended to the folder string as it is.
    /// </summary>
    public string GetGeneDiseaseFile(){
        string geneFileFolder = GenomeManager.Database.GetGeneFileFolder(GenomeManager.GenomeSettings, true);

        return geneFileFolder + "GeneInfo_DiseaseGeneSearch.json";
    }

    

    // Enable section from dictionary
    public void EnableSection(string section){
        DisableSections();
        SectionContainers[section].SetActive(true);
    }

    // Disable sections
    void DisableSections(){
        foreach(KeyValuePair<string, GameObject> sc in SectionContainers){
            sc.Value.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the gene-set section over the current one without going through EnableSection, and
    /// puts the disease name in its search field.
    /// </summary>
    public void SetDisease(string disease){
        SelectedDisease = disease;
        SectionContainers["DiseaseGenesSet"].SetActive(true);

        SectionContainers["DiseaseGenesSet"].GetComponent<RecyclableScrollerDemo_Genes>().Search_InputField.text = disease;
    }


    /// <summary>
    /// A gene already in SelectedGenes offers the disable button; any other gene offers the enable
    /// button.
    /// </summary>
    public void SetSelectedGene(string gene){
        SelectedGene = gene;

        // if on list, disable button
         if(SelectedGenes.Contains(gene)){
            SetButtons("Disable", "active");
        }else{
            SetButtons("Enable", "active");
        }

    }

    public void ResetSelectedGenes2(){
        SelectedGene = "";

        SetButtons("Disable", "");

    }

    public void ResetSelectedGenes(){
        if(Selected_button != null){
            Selected_button.GetComponent<Button>().interactable = true;
        }
        
    }

    

    /// <summary>
    /// Throws KeyNotFoundException if SelectedDisease has no entry in DiseasesGenes_Dict.
    /// </summary>
    public void SelectGenes(){
        print("SelectedDisease : " + SelectedDisease);
        EnableDiseaseGeneCheckpoint(SearchDiseasesDatabase.DiseasesGenes_Dict[SelectedDisease]);
       
        EnableSection("DiseaseGenesEnabled");
    }

    public void SetGene(string gene){
        print("GENE2 " + gene);
        SearchGene(gene);
    }

 

    // Searches a gene by name
    public void SearchGene(string key = "")
    {
        // The scale is read here, so the coroutine's mesh uses the genome scale at the time of the
        // call.
        GenomeScale = GenomeManager.GetGenomeScale();
        StartCoroutine(SearchGene_enum(key));
    }

    public IEnumerator SearchGene_enum(string key){
        int startPosition = 1;
        int endPosition = 10000;

        GenomeManager.GeneVisuals.ToggleOn();
        // Waits one frame at a time until at least one gene render has finished. It stops waiting
        // if gene visuals are turned off.
        while (GenomeManager.GeneVisuals.GenesEnabled && GenomeManager.GeneVisuals.FinishedGeneRenders.Count == 0)
        {
            yield return null;
        }

        GameObject Gene_GO = GenomeManager.GeneVisuals.GetGeneObject(key);
        // An unknown gene name ends the search without creating anything.
        if(Gene_GO == null){
            yield break;
        }

        startPosition = Gene_GO.GetComponent<GenePrefab_GV>().Start;
        endPosition = Gene_GO.GetComponent<GenePrefab_GV>().End;

        // --------
        GameObject hoverMeshSelected = CreateHighlightMesh(startPosition, endPosition);
        hoverMeshSelected.name = "Search Position (HighlightMesh)";

        // Hover mesh component
        hoverMeshSelected.GetComponent<HoverMesh_GV>().HoverType = "SearchPosition";
        
        // Setup hoverMesh - start/end position
        hoverMeshSelected.GetComponent<HoverMesh_GV>().Setup(startPosition, endPosition);

        // Get Nearest Vertex to user and get target position
        Vector3 userPosition = GenomeManager.Player.GetPosition();
        // The target is the vertex of the highlight mesh nearest to the player.
        Vector3 targetPosition = GenomeManager.Player.InteractionManager.NearestVertexTo(userPosition, hoverMeshSelected);   


        // Move Player (if not Arkit mode)
        if(GenomeManager.Player.Mode != "Ar"){
            // In any mode except "Ar", the player is moved and given two seconds before the hover
            // effect is saved.
            GenomeManager.Player.MovePlayer(targetPosition);
            yield return new WaitForSeconds(2f);
                
        }
        
        // Enable hover mesh (highlight mesh) in searched position
        GenomeManager.Player.InteractionManager.SaveHoverEffectSearch(hoverMeshSelected);

        // wait 0.1 seconds before closing menu       
        yield return new WaitForSeconds(0.1f);
   
         // Close Search menu
        GenomeManager.MenuSystem.CloseSection("Search"); 
        
        // destroy search HoverMesh
        Destroy(hoverMeshSelected);
    }





  


    // Used in custom gene search - to create highlight mesh
    GameObject CreateHighlightMesh(int _StartPosition, int _EndPosition){
        float offset = GenomeManager.HoverMeshManager.SequenceSelectionWidth_Multiplier;

        int startPosition = _StartPosition;
        int endPosition = _EndPosition;

        LogSystem.Instance.Log("[Search_Position_GV][Search_enum][CreateHighlightMesh] : [startPosition  - " + startPosition + "] | [endPosition - " + endPosition + "] | [GenomeScale - " + GenomeScale + "]");


        // Builds a partial mesh from startPosition to endPosition on the current model at the
        // captured GenomeScale. It is shown on a new prefab instance with searchMaterial, which
        // SearchGene_enum destroys at its end.
        Model_GV model = GenomeManager.ModelVisuals.CurrentModel.GetComponent<Model_GV>();
        
        // create segmented mesh
        Mesh segment = GenomeManager.HoverMeshManager.RenderMeshPartial(startPosition, endPosition, model, GenomeScale);
        GameObject obj = Instantiate(HoverMesh_prefab);
        obj.GetComponent<MeshFilter>().mesh = segment;
        
        // change mesh material
        obj.GetComponent<MeshRenderer>().material = searchMaterial;

        return obj;
    }


    /// <summary>
    /// Displays at most nChekpoints (15) genes of a disease.
    /// </summary>
    private void EnableDiseaseGeneCheckpoint(List<string> diseaseGenesList){
        int nChekpoints = 15;
        // Copies the list, so trimming leaves the database's list unchanged.
        diseaseGenesList = new List<string>(diseaseGenesList);

        if(diseaseGenesList.Count == 0){
            return;
        }

        // Limit number of  genes  to display
        if(nChekpoints > 0){
            // n is how many genes exceed the limit. With 20 genes, n = (15 - 20) * -1 = 5, and the
            // last five are dropped. With 15 or fewer, n is zero or negative and nothing is
            // removed.
            int n = (nChekpoints - diseaseGenesList.Count) * -1;
            for(int i = 0; i < n; i++){
                diseaseGenesList.RemoveAt(diseaseGenesList.Count - 1);


                if(diseaseGenesList.Count <= nChekpoints){
                    break;
                }
                
            
            }
        }
        
        print("COUNT ::: " + diseaseGenesList.Count);

        // Create list of disease genes objects
        Dictionary<string, GameObject> gameObjects = new Dictionary<string, GameObject>();
 
        print("EnableDiseaseGeneCheckpoint A : " + diseaseGenesList.Count);

        for(int i = 0; i < (diseaseGenesList.Count); i++){
            string key = diseaseGenesList[i];
            // Genes missing from the current gene dictionary are skipped. A gene named twice in
            // the list would make Dictionary.Add throw.
            GameObject Gene_GO = GenomeManager.GeneVisuals.GenesCurrentDict.GetValueOrDefault(key);

            if(Gene_GO != null){
                gameObjects.Add(diseaseGenesList[i], Gene_GO);

                Gene_GO.GetComponent<MeshRenderer>().material = GeneMaterialHighlighted;
            }
        }

        print("EnableDiseaseGeneCheckpoint B : " + gameObjects.Count);

        // Create HightLight Mesh and ChekpointMarker
        if(gameObjects.Count > 0){
            // Runs only when at least one gene was found; the search menu closes either way.
            GenomeManager.Player.InteractionManager.SaveHoverEffectSearch_DiseaseGenes(gameObjects);
        }

        // Close Search menu
        GenomeManager.MenuSystem.CloseSection("Search"); 
    }

    /// <summary>
    /// Returns the panel to the disease search section.
    /// </summary>
    public void FinishedDiseaseGeneSearch()
    {                
        EnableSection ("DiseaseSearch");
    }
}
