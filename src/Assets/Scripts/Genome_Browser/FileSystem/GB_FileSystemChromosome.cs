using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Initializes the Chromosomes.
///
/// Responsible for...
///  - creating and destroying chromosome scroll items.
/// </summary>
public class GB_FileSystemChromosome : MonoBehaviour
{

    public GB_ManageModelData data;
    public GameObject scrollContent;
    public GameObject chromosomePrefab;
    public Text title;
    public Text info;
    public GameObject chromosomeButton;
    public GameObject panelEnabled;
    public GameObject panelDisabled;


    private void Start()
    {
    }


    private void Update()
    {
    }


    /// <summary>
    /// Runs every time the tab opens, so the list is rebuilt from the current selection rather than
    /// kept from the last visit. The tab button is marked as selected last.
    /// </summary>
    void OnEnable()
    {
        title.text = "Genome / Chromosome";
        ClearScrollContent();
        EnableCorrectPanel();

        if(data.currentModelSet == null)
        {
            info.text = "No Model Set has been selected";
        }

        else
        {
            InitializeScrollContent();
            // The count comes from a separate query on the four upper selections, not from the
            // number of items created above.
            info.text = data.GetNumberOfChromosomes(data.currentSpecies, data.currentGenomeSet, data.currentCellType, data.currentModelSet) + " Chromosomes available";
        }
        
        ChangeButtonColor(0);
    }

    void OnDisable()
    {
        ChangeButtonColor(1);
    }


    // Generates the Scroll Items
    public void InitializeScrollContent()
    {
        
        // Create two lists system: the value found in the database are sorted into lists and sorted based on thier types
        // integer values => numberList, string values => stringList
        List<int> numberList = new List<int>();
        List<string> stringList = new List<string>();
        // Numbers and names are kept apart so numeric chromosomes sort by value: 1, 10, 2, X
        // becomes 1, 2, 10, then X. A value too large for int fails TryParse and is listed as a
        // name.
        foreach(var chr in data.GetChromosomes())
        {
            // if the database item is a number value
            if(int.TryParse(chr, out _))
            {
                numberList.Add(int.Parse(chr));
            }

            // if the database item is a text value => (X, Y)
            else
            {
                stringList.Add(chr);
            }
        }

        // sort the list of numbers
        numberList.Sort();


        // Numeric items are created first, so names such as X and Y always follow the numbers.
        // Names keep the order GetChromosomes returned.
        foreach(var chr in numberList)
        {
            // generate a scroll item
            GameObject chrItem;
            chrItem = Instantiate(chromosomePrefab, new Vector3(0, 0, 0.3f), new Quaternion(0, 0, 0, 0), scrollContent.transform);
            // Instantiate takes this position in world space. Resetting the local position puts
            // the item at the parent's origin.
            chrItem.transform.localPosition = Vector3.zero;
            chrItem.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = chr.ToString(); // set the name equal to the chromosome number

            // change the view for the current chromosome
            if(data.currentChromosome != null && data.currentChromosome.Equals(chr.ToString()))
            {
                ChangeScrollItemColor(chrItem);
            }
        }

        foreach(var chr in stringList)
        {
            // generate a scroll item
            GameObject chrItem;
            chrItem = Instantiate(chromosomePrefab, new Vector3(0, 0, 0.3f), new Quaternion(0, 0, 0, 0), scrollContent.transform);
            chrItem.transform.localPosition = Vector3.zero;
            chrItem.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = chr; // set the name equal to the chromosome name (X, Y)

            // change the view for the current chromosome
            if(data.currentChromosome != null && data.currentChromosome.Equals(chr))
            {
                ChangeScrollItemColor(chrItem);
            }
        }
    }


    public void ClearScrollContent()
    {
        // destroy the generated chromosomes until all are gone
        for(var i = 0; i < scrollContent.transform.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount and the child indices
            // stay fixed during this loop and every child is removed. An immediate destroy here
            // would skip every other child.
            Destroy(scrollContent.transform.GetChild(i).gameObject);
        }
    }


    // Sets tab button to blue when pressed
    private void ChangeButtonColor(int id)
    {
        // Tab Button has been Pressed
        if(id == 0)
        {
            // disable blinking
            chromosomeButton.GetComponent<Animator>().enabled = false;

            // change button color
            chromosomeButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0f, 0.69f, 1f);
            chromosomeButton.transform.GetComponent<Image>().color = new Color(0.87f, 0.95f, 0.99f);
        }

        // Tab Button has not been Pressed
        else
        {
            // enable blinking
            chromosomeButton.GetComponent<Animator>().enabled = true;

            // change button color
            chromosomeButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0.31f, 0.31f, 0.31f);
            chromosomeButton.transform.GetComponent<Image>().color = Color.white;

            // disable and enable the button (to make the new animation)
            chromosomeButton.SetActive(false); 
            // Deactivating the object resets its Animator, so reactivating it restarts the
            // blinking from the beginning.
            chromosomeButton.SetActive(true);
        }
    }


    // Changes the color of the scroll item to show it as selected
    private void ChangeScrollItemColor(GameObject scrollItem)
    {
        // disable blinking
        scrollItem.transform.GetChild(0).gameObject.GetComponent<Animator>().enabled = false;

        // change the color panels to the selected look
        var currentItem   = scrollItem.transform.GetChild(0).GetChild(0).gameObject;
        // This relies on the prefab layout. Child 0 holds the Animator, its child 0 is the
        // background Image with a sub Image inside, and its child 1 is the label Text written in
        // InitializeScrollContent.
        var currentSub    = scrollItem.transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
        // The sub image is switched on only through this method.
        currentSub.active = true;
        var currentText   = scrollItem.transform.GetChild(0).GetChild(1).gameObject;
        currentItem.GetComponent<Image>().color = new Color(0f, 0.69f, 1f);
        currentSub.GetComponent<Image>().color = new Color(0.9f, 0.98f, 1f);
        currentText.GetComponent<Text>().color = new Color(0f, 0.69f, 1f);
    }


    // Function will enable the correct panel based on whether the previous step has been selected
    private void EnableCorrectPanel()
    {
        // The selection is read through GenomeManager.Instance, not through the data field used by
        // OnEnable.
        if(sectionPassed())
        {
            panelEnabled.SetActive(true);
            panelDisabled.SetActive(false);
        }

        // filter not pass => Disable Panel
        else
        {
            panelEnabled.SetActive(false);
            panelDisabled.SetActive(true);
        }
    }


    // Check if the previous filter has passed in order to enable this panel
    private bool sectionPassed()
    {
        // get the Model Set
        string current = GenomeManager.Instance.GB_ManageModelData.currentModelSet;

        // nothing selected
        if((current == null) || (current == ""))
        {
            // An empty string counts as no selection, the same as null.
            return false;
        }

        return true;        
    }
}
