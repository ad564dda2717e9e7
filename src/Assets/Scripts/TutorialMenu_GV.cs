/*
 * Pairs each button under ButtonsContainer with the panel at the same child index under
 * PanelsContainer. One button then shows its panel while the rest are hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMenu_GV : MonoBehaviour
{

    [Header("Panels / Buttons Containers")]
    public GameObject ButtonsContainer;
    public GameObject PanelsContainer;

    [Header("Information Panels / Buttons Dictionary")]
    public Dictionary<Button, GameObject> PanelsSection = new Dictionary<Button, GameObject>();

    void Awake()
    {
        CreatePanelsSectionDictionary();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void CreatePanelsSectionDictionary()
    {

        // Every child of ButtonsContainer needs a Button component and a matching child in
        // PanelsContainer; the third button, at index 2, maps to the third panel.
        foreach (Transform child in ButtonsContainer.transform)
        {
            Button btn = child.transform.gameObject.GetComponent<Button>();
            int siblingIndex = child.transform.gameObject.transform.GetSiblingIndex();
            GameObject panel = PanelsContainer.transform.GetChild(siblingIndex).gameObject;
            PanelsSection.Add(btn, panel);
        }
    }

    /// <summary>
    /// The chosen button is made non-interactable after every other button is re-enabled, so only
    /// the open panel's button stays unclickable. A button that is not in the dictionary throws
    /// KeyNotFoundException.
    /// </summary>
    public void EnablePanel(Button btn)
    {
        //Disable all buttons panels
        DisableAllButtonsPanels();

        //Activate panel
        PanelsSection[btn].SetActive(true);

        //Disable the button
        btn.interactable = false;
    }

    private void DisableAllButtonsPanels()
    {
        foreach (KeyValuePair<Button, GameObject> entry in PanelsSection)
        {
            PanelsSection[entry.Key].SetActive(false);
            entry.Key.GetComponent<Button>().interactable = true;
        }
    }

}
