using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SearchManager_Model : MonoBehaviour
{
    GB_ManageModelData data;

    [Header("UI Form Text Objects")]
    public InputField Species;
    public InputField GenomeSet;
    public InputField ModelSet;
    public InputField Chromosome;
    public InputField StartPos;
    public InputField EndPos;
    public Dropdown ChromosomeList;


    [Header("Hover Mesh Materials")]
    public GameObject HoverMesh_prefab;
    public Material searchMaterial;


    [Header("World Scale")]
    [Tooltip("Ratio of units in data to world space")]
    [Range(1, 100)]
    public float WorldScale = 1;


    [Header("UI Form Values")]
    private string _Species = "";
    private string _GenomeSet = "";
    private string _ModelSet = "";
    private string _Chromosome = "";
    private string _StartPos = "0";
    private string _EndPos = "20000";


    [Header("Input Fields")]
    public InputField startInputField;
    public InputField endInputField;
    public Button submitBtn;


    [Header("Numpad Start / End")]
    public GameObject start_numPad;
    public GameObject end_numPad;


    /// <summary>
    /// The inspector value of WorldScale is replaced by the render system's scale when the
    /// component starts.
    /// </summary>
    public void Start()
    {
        WorldScale = GenomeManager.Instance.render.WorldScale;
    }




    // Update is called once per frame
    void Update()
    {
    }


    /// <summary>
    /// GetActiveSection1 must run first. It assigns data, which SetupChromomosomeList reads, and it
    /// refreshes species, sets and chromosome. Start and end are not refreshed, so the last
    /// searched range shows again on re-enable.
    /// </summary>
    void OnEnable()
    {
        GetActiveSection1();
        InitializeValues();

    }




    // Setup Default values in UI Form
    private void InitializeValues()
    {

        Species.text = _Species;
        GenomeSet.text = _GenomeSet;
        ModelSet.text = _ModelSet;
        Chromosome.text = _Chromosome;
        StartPos.text = _StartPos;
        EndPos.text = _EndPos;

        SetupChromomosomeList();
    }
    void SetupChromomosomeList()
    {
        // Populate Chromosome Dropdown
        Dropdown dd = ChromosomeList;
        List<string> options = data.GetChromosomes("ordered");// functions that returns a list<string> with options
        PopulateDropdown(dd, options);

        // Adjust Dd value to proper chromosome
        int index = options.IndexOf(_Chromosome);
        // If the current chromosome is not among the options, IndexOf gives -1.
        ChromosomeList.value = index;
    }

    private void PopulateDropdown(Dropdown dropdown, List<string> options)
    {
        dropdown.ClearOptions();
        dropdown.AddOptions(options);
    }






    // ======================================== == ========================================
    // Input



    // Enable the submit if values available
    public void EnableSubmitBtnCheck()
    {
        // An empty or unparsable field counts as -1. For the start this fails the minimum check,
        // and for the end it fails start < end. With a maximum of 150000, 0 to 20000 enables
        // submit, while 500 to 500 or 0 to 200000 does not.
        int startMin = 0;
        int endMax = GenomeManager.Instance.enabledModelClass.GetMaxPointBP();

        int startValue = -1;
        int endValue = -1;

        if (startInputField.text != "")
        {
            startValue = int.TryParse(startInputField.text, out int start) ? start : -1;
        }
        if (endInputField.text != "")
        {
            endValue = int.TryParse(endInputField.text, out int end) ? end : -1;
        }

        // Have to calulate length to fix highlight zero distance error
        if (startValue >= startMin && endValue <= endMax && startValue < endValue && endValue - startValue > 0)
        {
            submitBtn.interactable = true;
        }
        else
        {
            submitBtn.interactable = false;
        }
    }


    // Activate numPad for either Start / End Search
    // 1 = start
    // 2 = end
    public void ActivateNumpad(int type)
    {
        // Any value other than 1 or 2 leaves both numpads as they are.
        if (type == 1)
        {
            start_numPad.SetActive(true);
            end_numPad.SetActive(false);
        }
        else if (type == 2)
        {
            start_numPad.SetActive(false);
            end_numPad.SetActive(true);
        }
    }






    // ======================================== == ========================================
    // Go To

    // Grab selected values and move player for Search Run
    void GetActiveSection1()
    {
        data = GenomeManager.Instance.modelDataManager;

        _Species = data.currentSpecies;
        _GenomeSet = data.currentGenomeSet;
        _ModelSet = data.currentModelSet;
        _Chromosome = data.currentChromosome;


        int testMax = GenomeManager.Instance.enabledModelClass.GetMaxPointBP();
    }

    public void RunSearch()
    {
        // The coroutine is started by its name as a string, so renaming RunSearch_enum breaks this
        // call without a compile error.
        StartCoroutine("RunSearch_enum");
    }

    /// <summary>
    /// GetInputData must run first, because SetChromosome and the later int.Parse calls read the
    /// fields it fills.
    /// </summary>
    IEnumerator RunSearch_enum()
    {
        // Grab data from UI form
        GetInputData();

        // If chromosome has changed, we need to rerender the world again
        if (data.currentChromosome != ChromosomeList.options[ChromosomeList.value].text)
        {
            GenomeManager.Instance.modelDataManager.SetChromosome(_Chromosome);

            // Setup Model / Pass bool to render
            GenomeManager.Instance.GB_ManageModelData.SetCurrentModel();
            GenomeManager.Instance.GB_ManageModelData.AskForRendering();

            // Wait for Model to Render
            while (GenomeManager.Instance.modelDataManager.renderModel == true)
            {
                // renderModel is cleared in GV_ModelVisuals.RenderModel right after the render
                // coroutine starts, not when it finishes.
                yield return null;
            }
        }

        // Wait a second for Scene to Setup and Show after redrawn
        yield return new WaitForSeconds(1);

        // Create highlight mesh
        GameObject highlightMesh = CreateHighlightMesh();

        // Move Player to highlighted location only in non AR mode
        if (GenomeManager.Instance.Player.mode != Player.Mode.Ar)
        {
            // The highlight object needs a Renderer, and its world-space bounds centre is the
            // destination.
            GenomeManager.Instance.Player.MovePlayer(highlightMesh.GetComponent<Renderer>().bounds.center);

            // Wait a second to locate play in desktop mode
            yield return new WaitForSeconds(2);

            //Enable controller after desination has been found
            GenomeManager.Instance.Player.GetActiveModeObj().transform.Find("Controller").gameObject.SetActive(true);
        }

        // Create Panel & Hover
        yield return new WaitForSeconds(0.1f);
        // int.Parse throws on text that is not a whole number, which ends this coroutine after the
        // highlight mesh already exists.
        GenomeManager.Instance.Player.interaction.GetComponent<GenomeBrowser.GV_PlayerPointer>().generateDataPanelAndHover(highlightMesh, int.Parse(_StartPos), int.Parse(_EndPos));



    }

    void GetInputData()
    {
        _Species = Species.text;
        _GenomeSet = GenomeSet.text;
        _ModelSet = ModelSet.text;
        _Chromosome = Chromosome.text;
        _StartPos = StartPos.text;
        _EndPos = EndPos.text;
        // The dropdown selection overrides the chromosome text field read above.
        _Chromosome = ChromosomeList.options[ChromosomeList.value].text;
    }






    // ======================================== == ========================================
    // Hover Mesh Finder

    GameObject CreateHighlightMesh()
    {
        // Find coordinates for hover material
        Mesh mesh = GenomeManager.Instance.HoverMeshManager.CreateHighlightMesh(int.Parse(_StartPos), int.Parse(_EndPos));

        // Spawn GameObject to hold hover material
        GameObject go = Instantiate(HoverMesh_prefab);

        // Assign Mesh & Material
        go.GetComponent<MeshFilter>().mesh = mesh;
        // HoverMesh_prefab must carry a MeshFilter and a MeshRenderer, or these assignments throw.
        go.GetComponent<MeshRenderer>().material = searchMaterial;

        return go;
    }




}
