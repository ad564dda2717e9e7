using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Initializes the Genome Database button-grid-title.
///
/// Responsible for...
///  - activating and deactivating tab when appropriate
/// </summary>
public class GB_FileSystemSpecies : MonoBehaviour
{

    [Header("Database Reference")]
    public GB_ManageModelData data;

    [Header("Tab Reference")]
    public GameObject speciesButton;

    [Header("Container Reference")]
    public GameObject scrollContent;

    [Header("Detailed Info")]
    public Text title;
    public Text info;

    [Header("Button Prefab")]
    public GameObject speciesPrefab;


    private void Start()
    {
    }


    private void Update()
    {
    }


    /// <summary>
    /// Species is the first step, so the list is always built, with no panel gating and no check
    /// for an earlier selection.
    /// </summary>
    void OnEnable()
    {
        title.text = "Genome / Species";
        ClearScrollContent();
        InitializeScrollContent();
        // The count is a separate query, not the number of items created above.
        info.text = data.GetNumberOfSpecies() + " Species available";
        ChangeButtonColor(0);
    }

    void OnDisable()
    {
        ChangeButtonColor(1);
    }


    // Add scroll items of the species
    public void InitializeScrollContent()
    {
        // create the items based on the database
        foreach(var species in data.GetSpecies())
        {
            GameObject speciesItem;
            speciesItem = Instantiate(speciesPrefab, new Vector3(0, 0, 0.3f), new Quaternion(0, 0, 0, 0), scrollContent.transform);
            // Instantiate takes the position in world space. This reset puts the item at the
            // parent's origin.
            speciesItem.transform.localPosition = Vector3.zero;
            speciesItem.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = species; // set the name equal to the species Name

            // change the view for the current species
            if(data.currentSpecies != null && data.currentSpecies.Equals(species))
            {
                ChangeScrollItemColor(speciesItem);
            }
        }
    }


    public void ClearScrollContent()
    {
        // destroy the generated species until all are gone
        for(var i = 0; i < scrollContent.transform.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount and the indices stay
            // fixed and every child is removed.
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
            speciesButton.GetComponent<Animator>().enabled = false;

            // change button color
            speciesButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0f, 0.69f, 1f);
            speciesButton.transform.GetComponent<Image>().color = new Color(0.87f, 0.95f, 0.99f);
        }

        // Tab Button has not been Pressed
        else
        {
            // enable blinking
            speciesButton.GetComponent<Animator>().enabled = true;

            // change button color
            speciesButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0.31f, 0.31f, 0.31f);
            speciesButton.transform.GetComponent<Image>().color = Color.white;

            // disable and enable the button (to make the new animation)
            speciesButton.SetActive(false); 
            // Deactivating the object resets its Animator, so reactivating it restarts the
            // blinking.
            speciesButton.SetActive(true);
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
}
