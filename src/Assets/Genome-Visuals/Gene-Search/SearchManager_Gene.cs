/*
 * Runs the gene search. As the user types, it scans the tab-separated gene source file for names
 * containing the text and shows one GeneSearch_Button per match. On a selection it switches the
 * rendered chromosome if needed, highlights the gene's range, moves the player there and opens a
 * data panel. activeGenes holds the keys of selected genes, so their rows stay disabled across
 * searches until RemoveGene and EnableButton release them. SelectItem stores the chosen chromosome
 * and range in fields that the RunSearch_enum coroutine reads later.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SearchManager_Gene : MonoBehaviour
{

    GB_ManageModelData data;
    [Tooltip("Ratio of units in data to world space")]
    [Range(1, 100)]
    public float WorldScale = 1;

    public InputField Species;
    public InputField GenomeSet;
    public InputField ModelSet;
    public string _Chromosome = "";
    public InputField Chromosome;
    [Header("UI Form Values")]
    private string _StartPos = "400000";
    public InputField StartPos;
    private string _EndPos = "600000";
    public InputField EndPos;

    public InputField Gene;

    [Header("Input Fields")]
    public Button submitBtn;

    [Header("Input Fields2")]
    public GameObject container;
    public GameObject buttonPrefab;
    public List<GameObject> itemsButtons_list;

    public List<string> activeGenes;

    public class GeneObj
    {
        public string chromosome;
        public string name;
        public string startPos;
        public string endPos;
        public string direction;

        public GeneObj(string chromosome, string name, string startPos, string endPos, string direction)
        {
            this.chromosome = chromosome;
            this.name = name;
            this.startPos = startPos;
            this.endPos = endPos;
            this.direction = direction;
        }
    }

    public Dictionary<string, List<GeneObj>> geneCoordinates;


    [Header("Toggle to turn smart search on/off")]
    public bool smartSearch = true;

    private static SearchManager_Gene instance;

    /// <summary>
    /// Found in the scene on first use and cached; FindObjectOfType gives null if no instance
    /// exists.
    /// </summary>
    public static SearchManager_Gene Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SearchManager_Gene)) as SearchManager_Gene;
            }
            return instance;
        }
        set { instance = value; }
    }

    // Start is called before the first frame update
    public void Start()
    {
        // Replaces the inspector value with the renderer's world scale.
        WorldScale = GenomeManager.Instance.render.WorldScale;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        GetActiveSection1();
    }

    void GetActiveSection1()
    {
        data = GenomeManager.Instance.modelDataManager;
    }

    /// <summary>
    /// Example with smart search on: "TP" enables submit but clears the results, "TP5" starts a
    /// search, and an empty field disables submit.
    /// </summary>
    public void EnableSubmitBtnCheck()
    {
        if (Gene.text.Length < 1)
        {
            submitBtn.interactable = false;
        }
        else
        {
            submitBtn.interactable = true;
        }

        if (smartSearch)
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
        // Stopping by the same string name cancels a search still in progress, so fast typing
        // leaves only the latest one running. This works only because StartCoroutine uses the
        // string form as well.
        StopCoroutine("RunSearch__enum");
        StartCoroutine("RunSearch__enum");
    }

    public IEnumerator RunSearch__enum()
    {
        // The yields spread clearing, file scanning and button creation over separate frames.
        yield return null;
        LogSystem.Instance.Log("<b>[RunSearch]</b>");
        List<GeneObj> geneObjList = new List<GeneObj>();

        ClearSearchResults();
        yield return null;
        LoadSearchResultsData(ref geneObjList);
        LogSystem.Instance.Log("<b>[LoadSearchResultsData] 7</b> " + geneObjList.Count);
        yield return null;
        LoadSearchResultsButtons(ref geneObjList);
        yield return null;
    }

    void LoadSearchResultsData(ref List<GeneObj> geneObjList)
    {
        StreamReader reader = new StreamReader(GenomeManager.Instance.GeneVisuals.GetFullGeneSource());

        char[] delimiterChars = "\t".ToCharArray();
        LogSystem.Instance.Log("<b>[LoadSearchResultsData] 1</b>");
        while (!reader.EndOfStream)
        {
            string line = reader.ReadLine();
            string[] pieces = line.Split(delimiterChars);
            // Columns used are 0 chromosome, 1 start, 2 end, 3 name and 5 direction. The first
            // line with fewer than six fields ends the whole scan, not just that line.
            if (pieces.Length < 6)
            {
                break;
            }


            string chromosome = pieces[0];
            string startPos = pieces[1];
            string endPos = pieces[2];
            string name = pieces[3];
            string direction = pieces[5];

            // Case-insensitive substring match, e.g. typed "tp5" matches "TP53".
            if (name.ToLower().IndexOf(Gene.text.ToLower()) >= 0)
            {
                LogSystem.Instance.Log("<b>--</b>" + chromosome + "-" + name + "-" + startPos + "-" + endPos + "-" +
                                       direction);
                geneObjList.Add(new GeneObj(chromosome, name, startPos, endPos, direction));
                LogSystem.Instance.Log("<b>[LoadSearchResultsData] 2</b>");
            }
        }

        reader.Close();
        LogSystem.Instance.Log("<b>[LoadSearchResultsData END]</b>");
    }

    void LoadSearchResultsButtons(ref List<GeneObj> geneObjList)
    {
        LogSystem.Instance.Log("<b>[LoadSearchResultsButtons]</b>" + geneObjList.Count);
        for (int i = 0; i < geneObjList.Count; i++)
        {
            GeneObj geneObj = geneObjList[i];


            GameObject geneButton =
                Instantiate(buttonPrefab, container.transform);
            geneButton.GetComponent<GeneSearch_Button>().Setup(geneObj.chromosome, geneObj.name,
                geneObj.startPos, geneObj.endPos, geneObj.direction);
            geneButton.name = geneObj.name + " (Button)";
            itemsButtons_list.Add(geneButton);

            string key = GenomeManager.Instance.GB_ManageModelData.GetGenomeKey() + "|" + geneObj.name;


            geneButton.GetComponent<GeneSearch_Button>().key = key;

            // Rows whose key is already in activeGenes come up disabled, so a gene already on
            // display can't be selected twice.
            if (activeGenes.Contains(key))
            {
                geneButton.GetComponent<UnityEngine.UI.Button>().interactable = false;
            }
        }
    }

    IEnumerator RunSearch_enum(string key)
    {
        // A re-render is requested only when the target chromosome differs. The loop waits until
        // renderModel goes false, then one more second before gene visuals are switched on.
        if (data.currentChromosome != _Chromosome)
        {
            GenomeManager.Instance.modelDataManager.SetChromosome(_Chromosome);
            GenomeManager.Instance.GB_ManageModelData.SetCurrentModel();
            GenomeManager.Instance.GB_ManageModelData.AskForRendering();
            while (GenomeManager.Instance.modelDataManager.renderModel)
            {
                yield return null;
            }

            yield return new WaitForSeconds(1);


            GenomeManager.Instance.GeneVisuals.ToggleOn();
        }

        yield return new WaitForSeconds(1);

        // int.Parse throws if the stored start or end text is not a plain integer.
        GameObject highlightMesh = GenomeManager.Instance.HoverMeshManager.CreateHighlightMesh(int.Parse(_StartPos),
            int.Parse(_EndPos), "GeneHover");
        // Outside AR mode the player is moved to the centre of the highlight and given two seconds
        // before the panel opens; in AR the player stays where they are.
        if (GenomeManager.Instance.Player.mode != Player.Mode.Ar)
        {
            GenomeManager.Instance.Player.MovePlayer(highlightMesh.GetComponent<Renderer>().bounds.center);
            yield return new WaitForSeconds(2);
        }

        yield return new WaitForSeconds(0.1f);

        GenomeManager.Instance.Player.interaction.GetComponent<GenomeBrowser.GV_PlayerPointer>()
            .generateDataPanelAndHover_GeneSearch(highlightMesh, int.Parse(_StartPos), int.Parse(_EndPos), key);

        if (GenomeManager.Instance.Player.mode != Player.Mode.Ar)
        {
            GenomeManager.Instance.Player.GetActiveModeObj().transform.Find("Controller").gameObject
                .SetActive(true);
        }
    }


    public void ClearSearchResults()
    {
        itemsButtons_list.Clear();
        foreach (Transform child in container.transform)
        {
            // Destroy takes effect at frame end, so the child enumeration still visits every
            // existing row.
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Only forgets the key; rows already shown stay disabled until EnableButton is called for it.
    /// </summary>
    public void RemoveGene(string key)
    {
        activeGenes.Remove(key);
    }

    public void EnableButton(string key)
    {
        for (int i = 0; i < itemsButtons_list.Count; i++)
        {
            Debug.Log(key + ", " + itemsButtons_list[i].GetComponent<GeneSearch_Button>().key);
            if (itemsButtons_list[i].GetComponent<GeneSearch_Button>().key == key)
            {
                itemsButtons_list[i].GetComponent<Button>().interactable = true;
            }
        }
    }

    public void SelectItem(string chromosome, string startPos, string endPos, string key)
    {
        activeGenes.Add(key);

        // Replace drops every "chr" in the text, e.g. "chr7" becomes "7", which is the form
        // compared with data.currentChromosome.
        chromosome = chromosome.Replace("chr", "");
        // RunSearch_enum reads these three fields after its waits, so they must not change until
        // it has used them.
        _Chromosome = chromosome;
        _StartPos = startPos;
        _EndPos = endPos;
        StartCoroutine(RunSearch_enum(key));
    }
}
