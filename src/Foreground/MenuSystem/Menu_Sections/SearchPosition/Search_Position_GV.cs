/*
 * A form that jumps the player to a base-pair range on a chosen chromosome. On enable it takes
 * scale and settings from the genome manager, fills the chromosome list and works out the allowed
 * maximum position. Each input check re-reads the form and gates the submit button. Search runs a
 * coroutine that loads the chosen chromosome if it differs and waits for its model. It then builds
 * a highlight mesh over the range, moves the player to its nearest vertex except in Ar mode, saves
 * the hover effect and closes the search section.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;


public class Search_Position_GV : SerializedMonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header ("World Scale")]
    [Tooltip ("Ratio of units in data to world space")]
    [Range (1, 100)]
    public float GenomeScale = 1f;


    [Header("Search Settings")]
    public Dictionary<string, string> GenomeSettings = new Dictionary<string, string>
    {
        { "Species", "" },
        { "GenomeSet", "" },
        { "CellType", "" },
        { "ModelSet", "" },
        { "Chromosome", "" },
        { "Genes", "Off"},
        { "Annotations", "" },
    };

    [Header ("UI Form - Input Fields")]
    public Dropdown Chromosome_DropDownList;
    public InputField StartPosition_InputField;
    public InputField EndPosition_InputField;
    public Button Submit_btn;

    [Header ("UI Form - Input Values")]
    public string _Chromosome = ""; // GL456213.1
    public string _StartPosition = ""; // 2415885
    public string _EndPosition = ""; // 2973038


    [Header("Search (Min / Max Positions)")]
    public int MinPosition = 0;
    public int MaxPosition = 0;

    [Header("Hover Mesh Materials")]
    public GameObject HoverMesh_prefab;
    public Material searchMaterial;

    // Initialization
    void Start()
    {

    }

    void Update()
    {
    }

    void OnEnable()
    {
        // Setup must run first: InitializeValues reads the settings it copies in, and
        // SetMinMaxPositions compares the chosen chromosome with them.
        Setup();
        InitializeValues();
        SetMinMaxPositions();
    }

    private void Setup()
    {
        GenomeScale = GenomeManager.GetGenomeScale();
        // Dictionary is a reference type, so this shares the manager's settings object, and the
        // write in Search_enum changes the manager's settings directly.
        GenomeSettings = GenomeManager.GenomeSettings;
    }

    private void InitializeValues()
    {
        _Chromosome = GenomeSettings["Chromosome"];
        SetupChromomosomeList();
    }


    private void SetMinMaxPositions()
    {
        MinPosition = 0;
        MaxPosition = GenomeManager.ModelVisuals.CurrentModel.GetComponent<Model_GV>().GetMaxPointBP();

        // Another chromosome chosen in the list: the highest base pair of its model file (rows index,bp,x,y,z)
        if (_Chromosome != GenomeSettings["Chromosome"])
        {
            // A copy with the chromosome swapped, so the shared settings stay untouched.
            Dictionary<string, string> settings = new Dictionary<string, string>(GenomeSettings) { ["Chromosome"] = _Chromosome };
            // Rows with exactly five fields are kept, and the second field is truncated to an int,
            // so "3,2415885.7,1.2,0.4,-2" counts as 2415885. If no row qualifies, Max throws on
            // the empty sequence.
            MaxPosition = File.ReadLines(GenomeManager.Database.GetModelFile(settings, true)).Select(line => line.Split(',')).Where(values => values.Length == 5)
                .Max(values => (int)float.Parse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture));
        }
    }

    private void SetupChromomosomeList()
    {
        Dropdown dropdown = Chromosome_DropDownList;

        List<string> Chromosomes = GenomeManager.Database.GetAllChromosomes(GenomeManager.GenomeSettings, true);

        List<int> ChromIntValues = new List<int>();
        List<string> ChromStringValues = new List<string>();
        List<string> TotalValues = new List<string>();

        foreach (string chrom in Chromosomes)
        {
            // Names whose file name without extension is an integer are sorted numerically and
            // rebuilt as "N.csv". All others are kept whole, sorted as strings and placed after
            // them. "10.csv", "X.csv", "2.csv" become "2.csv", "10.csv", "X.csv".
            if (int.TryParse(System.IO.Path.GetFileNameWithoutExtension(chrom), out int _))
            {
                ChromIntValues.Add(int.Parse(System.IO.Path.GetFileNameWithoutExtension(chrom)));
            }
            else
            {
                ChromStringValues.Add(chrom);
            }
        }

        ChromIntValues.Sort();
        ChromStringValues.Sort();

        // Sort the list
        foreach (int chromIntValue in ChromIntValues)
        {
            TotalValues.Add(chromIntValue.ToString() + ".csv");
        }
        foreach (string chromStringValue in ChromStringValues)
        {
            TotalValues.Add(chromStringValue);
        }

        PopulateDropdown(dropdown, TotalValues);
        // IndexOf returns -1 when the current chromosome string is not in the rebuilt list.
        int pos = TotalValues.IndexOf(_Chromosome);
        Chromosome_DropDownList.value = pos;

    }

    private void PopulateDropdown(Dropdown dropdown, List<string> options)
    {

        dropdown.ClearOptions();
        dropdown.AddOptions(options);
    }


    // -------------------------------------------------------

    // Set Submit Button
    public void EnableSubmitBtnCheck()
    {
        GetInputData();
        // Recomputes the maximum for whichever chromosome is now selected before checking the
        // range.
        SetMinMaxPositions();
        int startPosVal = -1;
        int endPosVal = -1;

        // Unparsable text becomes -1, which always fails the check below because MinPosition is 0.
        // With a maximum of 3000000, 2415885 to 2973038 enables the button, while equal start and
        // end disable it.
        if (!int.TryParse(_StartPosition, out startPosVal))
        {
            startPosVal = -1;
        }
        if (!int.TryParse(_EndPosition, out endPosVal))
        {
            endPosVal = -1;
        }

        if (startPosVal >= MinPosition 
            && endPosVal <= MaxPosition 
            && startPosVal < endPosVal
            && (endPosVal - startPosVal) > 0) {
            Submit_btn.interactable = true;
        }
        else {
            Submit_btn.interactable = false;
        }

    }


    void GetInputData()
    {
        // Read input values
        _StartPosition = StartPosition_InputField.text;
        _EndPosition = EndPosition_InputField.text;

        // Read drop down list
        _Chromosome = Chromosome_DropDownList.options[Chromosome_DropDownList.value].text;
    }


    // Search Method on Submit
    public void Search()
    {
        LogSystem.Instance.Log($"[Search_Position_GV][Search] : ");
        // The coroutine is started by name, so this string must match the method name.
        StartCoroutine("Search_enum");
    }

    IEnumerator Search_enum()
    {
        LogSystem.Instance.Log($"[Search_Position_GV][Search_enum] : ");

        string currentChromosome = GenomeManager.GenomeSettings["Chromosome"];
        string selectedChromosome = _Chromosome;

        LogSystem.Instance.Log($"<b>[Search_Position_GV][Search_enum]</b> : [currentChromosome  - {currentChromosome}] | [selectedChromosome - {selectedChromosome}]");

        // On a chromosome change the new model is loaded and polled once per frame until
        // generation completes, so the highlight is built on the new model.
        if (currentChromosome != selectedChromosome)
        {
            GenomeSettings["Chromosome"] = selectedChromosome;
            GenomeManager.LoadGenomeSettings(GenomeSettings);

            while (!GenomeManager.ModelVisuals.ModelGeneratedComplete)
            {
            	yield return null;	
            }
        }

        // Using the highlight mesh to determine the destination
      	yield return new WaitForSeconds(1);
        GameObject hoverMeshSelected = CreateHighlightMesh();
        hoverMeshSelected.name = "Search Position (HighlightMesh)";
        hoverMeshSelected.GetComponent<HoverMesh_GV>().HoverType = "SearchPosition";
        // int.Parse throws on non-numeric text; only the submit-button check keeps these fields
        // numeric.
        hoverMeshSelected.GetComponent<HoverMesh_GV>().Setup(int.Parse(_StartPosition), int.Parse(_EndPosition));

        // The destination is the highlight mesh's vertex closest to the player.
        Vector3 nearestVertex = GenomeManager.Player.InteractionManager.NearestVertexTo(GenomeManager.Player.GetPosition(), hoverMeshSelected);


        // Outside Ar mode the player is moved and given two seconds; in Ar mode the player stays
        // in place.
        if (GenomeManager.Player.Mode != "Ar")
        {
            GenomeManager.Player.MovePlayer(nearestVertex);
          	yield return new WaitForSeconds(2.0f);
        }
        else
        {
          	yield return new WaitForSeconds(1);
        }

        GenomeManager.Player.InteractionManager.SaveHoverEffectSearch(hoverMeshSelected);

        // Short delay before closing section
        yield return new WaitForSeconds(.1f);
        GenomeManager.MenuSystem.CloseSection("Search");
    }


    // Render HoverMesh down when to selected position
    private GameObject CreateHighlightMesh()
    {
        float selectionWidth = GenomeManager.HoverMeshManager.SequenceSelectionWidth_Multiplier;
        int StartPos = int.Parse(_StartPosition);
        int EndPos = int.Parse(_EndPosition);

        LogSystem.Instance.Log($"[Search_Position_GV][Search_enum][CreateHighlightMesh] : [startPosition  - {StartPos}] | [endPosition - {EndPos}] | [GenomeScale - {GenomeScale}]");

        Model_GV currentModel = GenomeManager.ModelVisuals.CurrentModel.GetComponent<Model_GV>();
        // Builds the mesh for the base-pair range over the current model at the genome scale.
        Mesh hoverMesh_ = GenomeManager.HoverMeshManager.RenderMeshPartial(StartPos, EndPos, currentModel,GenomeScale);

        // The prefab must carry a MeshFilter and a MeshRenderer; the caller names and keeps the
        // returned object.
        GameObject hoverMesh = Instantiate(HoverMesh_prefab);
        hoverMesh.GetComponent<MeshFilter>().mesh = hoverMesh_;
        hoverMesh.GetComponent<MeshRenderer>().material = searchMaterial;
        return hoverMesh;
    }

}
