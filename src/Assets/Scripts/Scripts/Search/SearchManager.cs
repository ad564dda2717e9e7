/*
 * Drives a search menu made of panel GameObjects indexed by position in searchPanels, where each
 * navigation button is paired with a greyed-out twin in searchPanelsDisabledBtns. Each time the
 * menu is enabled it reads the current species, genome set, model set and chromosome from the
 * model data manager and shows them in the info texts. It also enables or disables navigation
 * depending on whether genome setup is complete and genes are shown, and moves away from panels
 * that no longer apply. EnablePanel switches to one panel by index and selects its button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchManager : MonoBehaviour
{

    public GameObject[] searchPanels;
    public GameObject[] searchPanelsBtns;
    public GameObject[] searchPanelsDisabledBtns;



    /// <summary>
    /// Overwritten in Start from the renderer's WorldScale; the Range attribute only limits the
    /// inspector slider.
    /// </summary>
    [Tooltip("Ratio of units in data to world space")]
    [Range(1, 100)]
    public float WorldScale = 1;


    public Text species_txt;
    public Text genomeSet_txt;
    public Text modelSet_txt;
    public Text chromosome_txt;
    /// <summary>
    /// Defaults that stay only until OnEnable copies the live values over them.
    /// </summary>
    private string _Species = "Human";
    private string _GenomeSet = "GRCh37hg19";
    private string _ModelSet = "Models1";
    private string _Chromosome = "1";
    private GB_ManageModelData data;



    public void Start()
    {
        WorldScale = GenomeManager.Instance.render.WorldScale;
    }

    void Update()
    {
    }






    void OnEnable()
    {
        GetActiveSection1();
        GetActiveSection2();

        // Has to follow GetActiveSection1, which fills the fields this writes into the texts.
        InitializeValuesDebug();

        // Disable Loading Screen, before opening home
        if (GenomeManager.Instance.modelDataManager.GenomeSetupComplete() && searchPanels[5].activeSelf)
        {
            // Panel 5 is swapped for panel 1 only when setup is complete and 5 is still open;
            // otherwise the open panel stays.
            searchPanels[5].SetActive(false);
            searchPanels[1].SetActive(true);
        }


        // Route to Gene and Home page appropriately
        EnableCorrectGenePanel();

    }
    private void EnableCorrectGenePanel(){
        // Swaps panel 6 for panel 2 when genes are enabled and panel 2 for panel 6 when they are
        // not. A panel is swapped only if it is the active one, so any other open panel is left
        // alone.
        if (GameObject.Find("GeneVisuals").GetComponent<GV_GeneVisuals>().genesEnabled){
            // Send to Genes
            if (searchPanels[6].activeSelf) {
                searchPanels[6].SetActive(false);
                searchPanels[2].SetActive(true);
            }
        }
        else{
            // Send to Home
            if (searchPanels[2].activeSelf) {
                searchPanels[2].SetActive(false);
                searchPanels[6].SetActive(true);
            }
        }
    }




    /* ==================================================================================================*/
    /* ==================================================================================================*/
    /* ================================================ == ================================================*/
    /* ================================================ == ================================================*/

    

    // Populate [Section 1] variables from singletons
    private void GetActiveSection1()
    {
        data = GenomeManager.Instance.modelDataManager;
        _Species = data.currentSpecies;
        _GenomeSet = data.currentGenomeSet;
        _ModelSet = data.currentModelSet;
        _Chromosome = data.currentChromosome;

        print("chromosome[" + _Chromosome + "]");


        // Disable Navigation if no Geneset is selected
        if (GenomeManager.Instance.modelDataManager.GenomeSetupComplete())
        {
            // Button 1 and disabled twin 0 are always set opposite each other, so exactly one of
            // the pair is shown.
            searchPanelsBtns[1].SetActive(true);
            searchPanelsDisabledBtns[0].SetActive(false);
        }
        else
        {
            searchPanelsBtns[1].SetActive(false);
            searchPanelsDisabledBtns[0].SetActive(true);
        }
    }

    private void GetActiveSection2()
    {
        // Disable Navigation if Genes aren't displayed
        if (GameObject.Find("GeneVisuals").GetComponent<GV_GeneVisuals>().genesEnabled)
        {
            // Same pairing for button 2 and disabled twin 1, driven by the gene visuals'
            // genesEnabled flag.
            searchPanelsBtns[2].SetActive(true);
            searchPanelsDisabledBtns[1].SetActive(false);
        }
        else
        {
            searchPanelsBtns[2].SetActive(false);
            searchPanelsDisabledBtns[1].SetActive(true);
        }
    }




    // Set [Section 2] empty values with defaults
    private void InitializeValuesDebug()
    {
        species_txt.text = _Species;
        if (species_txt.text == "") { species_txt.text = "-"; }

        genomeSet_txt.text = _GenomeSet;
        if (genomeSet_txt.text == "") { genomeSet_txt.text = "-"; }

        modelSet_txt.text = _ModelSet;
        if (modelSet_txt.text == "") { modelSet_txt.text = "-"; }

        // An empty species, genome set or model set shows "-". A chromosome of "1" shows
        // "Chromosome 1", while a null or empty one shows "-".
        if (!string.IsNullOrEmpty(_Chromosome))
        {
            chromosome_txt.text = "Chromosome " + _Chromosome;
        }
        else { chromosome_txt.text = "-"; }
    }





    /* ==================================================================================================*/
    /* ==================================================================================================*/
    /* ================================================ == ================================================*/
    /* ================================================ == ================================================*/



    public void EnablePanel(int section)
    {
        // Panel
        DisableAllPanels();
        // section indexes both searchPanels and searchPanelsBtns, so it has to be valid in both
        // arrays.
        searchPanels[section].SetActive(true);

        // Button
        DisableAllPanelButtons();
        // Puts the button in the event system's selected state.
        searchPanelsBtns[section].GetComponent<Button>().Select();
    }





    public void DisableAllPanels()
    {
        for (int i = 0; i < searchPanels.Length; i++)
        {
            searchPanels[i].SetActive(false);
        }
    }





    public void DisableAllPanelButtons()
    {
        for (int i = 0; i < searchPanelsBtns.Length; i++)
        {
        }
    }
}
