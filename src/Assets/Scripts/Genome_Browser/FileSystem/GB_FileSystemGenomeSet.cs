using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Initializes the Genome Sets.
///
/// Responsible for...
///  - creating and destroying genome set scroll items.
/// </summary>
public class GB_FileSystemGenomeSet : MonoBehaviour
{

    public GB_ManageModelData data;
    public GameObject scrollContent;
    public GameObject genomeSetPrefab;
    public Text title;
    public Text info;
    public GameObject genomeSetButton;
    public GameObject panelEnabled;
    public GameObject panelDisabled;


    private void Start()
    {
    }


    private void Update()
    {
    }


    /// <summary>
    /// Rebuilt on every enable so the list follows the species chosen in the previous tab.
    /// </summary>
    void OnEnable()
    {
        title.text = "Genome / Assembly";
        ClearScrollContent();
        EnableCorrectPanel();

        if(data.currentSpecies == null)
        {
            info.text = "No Species has been selected";
        }

        else
        {
            InitializeScrollContent();
            // The count is a separate query for the selected species, not the number of items
            // created above.
            info.text = data.GetNumberOfGenomeSets(data.currentSpecies) + " Genome Sets available";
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
        // Items appear in the order GetGenomeSets returns, with no sorting.
        foreach(var genomeSet in data.GetGenomeSets())
        {
            // generate a scroll item
            GameObject genomeSetItem;
            genomeSetItem = Instantiate(genomeSetPrefab, new Vector3(0, 0, 0.3f), new Quaternion(0, 0, 0, 0), scrollContent.transform);
            // Instantiate takes the position in world space. This reset puts the item at the
            // parent's origin.
            genomeSetItem.transform.localPosition = Vector3.zero;
            genomeSetItem.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = genomeSet; // set the name equal to the genome set name

            // change the view for the current genome set
            if(data.currentGenomeSet != null && data.currentGenomeSet.Equals(genomeSet))
            {
                ChangeScrollItemColor(genomeSetItem);
            }
        }
    }


    public void ClearScrollContent()
    {
        // destroy the generated genome sets until all are gone
        for(var i = 0; i < scrollContent.transform.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so the indices stay fixed and every
            // child is removed.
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
            genomeSetButton.GetComponent<Animator>().enabled = false;

            // change button color
            genomeSetButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0f, 0.69f, 1f);
            genomeSetButton.transform.GetComponent<Image>().color = new Color(0.87f, 0.95f, 0.99f);
        }

        // Tab Button has not been Pressed
        else
        {
            // enable blinking
            genomeSetButton.GetComponent<Animator>().enabled = true;

            // change button color
            genomeSetButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0.31f, 0.31f, 0.31f);
            genomeSetButton.transform.GetComponent<Image>().color = Color.white;

            // disable and enable the button (to make the new animation)
            genomeSetButton.SetActive(false);
            // Deactivating the object resets its Animator, so reactivating it restarts the
            // blinking.
            genomeSetButton.SetActive(true);
        }
    }


    // Changes the color of the scroll item to show it as selected
    private void ChangeScrollItemColor(GameObject scrollItem)
    {
        // disable blinking
        scrollItem.transform.GetChild(0).gameObject.GetComponent<Animator>().enabled = false;

        // change the color panels to the selected look
        var currentItem   = scrollItem.transform.GetChild(0).GetChild(0).gameObject;
        // This relies on the prefab layout: child 0 holds the Animator, child 0/0 the background
        // with its sub Image, and child 0/1 the label.
        var currentSub    = scrollItem.transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
        currentSub.active = true;
        var currentText   = scrollItem.transform.GetChild(0).GetChild(1).gameObject;
        currentItem.GetComponent<Image>().color = new Color(0f, 0.69f, 1f);
        currentSub.GetComponent<Image>().color = new Color(0.9f, 0.98f, 1f);
        currentText.GetComponent<Text>().color = new Color(0f, 0.69f, 1f);
    }


    // Function will enable the correct panel based on whether the previous step has been selected
    private void EnableCorrectPanel()
    {
        // The selection is read through GenomeManager.Instance, not through the data field.
        if(sectionPassed())
        {
            print("Active Panel");
            panelEnabled.SetActive(true);
            panelDisabled.SetActive(false);
        }

        // filter not pass => Disable Panel
        else
        {
            print("Inactive Panel");
            panelEnabled.SetActive(false);
            panelDisabled.SetActive(true);
        }
    }


    // Check if the previous filter has passed in order to enable this panel
    private bool sectionPassed()
    {
        // get the Species from the previous step
        string current = GenomeManager.Instance.GB_ManageModelData.currentSpecies;

        // nothing selected
        if((current == null) || (current == ""))
        {
            // An empty string counts as no selection, the same as null.
            return false;
        }

        return true;
    }
}
