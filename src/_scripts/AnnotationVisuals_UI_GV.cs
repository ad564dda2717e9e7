/*
 * Drives the annotations section of the genome menu by mirroring which annotations are on, showing
 * the Enable or Disable button for the selected item, and passing enable, disable and recolor
 * requests to GenomeManager. On enable it shows a disabled Enable button. After a 0.1-second
 * coroutine delay it colors each enabled item from
 * GenomeManager.AnnotationVisuals.EnabledAnnotations and marks items on or off from the
 * comma-separated GenomeSettings entry. Enable, disable and the phase update read the selected
 * item of the Annotations section, while UpdateAnnotation reads GenomeSelection[SectionKey]; all
 * three actions end by refreshing the overview through LoadAnnotationsState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class AnnotationVisuals_UI_GV : SerializedMonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header("Reference Managers")] public GenomeMenu_DataSelection_GV GenomeMenu_DataSelection;
    
    /// <summary>
    /// Key into GenomeMenu_DataSelection.GenomeSelection, used only by UpdateAnnotation; the other
    /// methods use the literal "Annotations" or CurrentSection.
    /// </summary>
    public string SectionKey = "Annotations";

    [Header("Section Reference")]
    public GenomeMenu_Section_GV Section;
    [Header("Color Swatch Selector Manager")]
    public ColorSwatchSelector_GV ColorSwatchSelector;
    
    
    [Header("Section Buttons")]
    public Dictionary<string, GameObject> SectionButtons = new Dictionary<string, GameObject>
    {
        { "Enable" , null},
        { "Disable" , null},
        { "Update" , null}
    };
    
    
    /// <summary>
    /// Section key UpdateSectionButtonsPhase uses to find the selected item; nothing here reassigns
    /// it.
    /// </summary>
    private string CurrentSection = "Annotations";

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Shows a non-interactable Enable button at once, so no action can run until a selection
    /// updates the phase, then starts the delayed item refresh.
    /// </summary>
    private void OnEnable()
    {
        SetSectionButtonsPhase("Initial");
        StartCoroutine(OnEnable_enum());
    }

    /// <summary>
    /// Maps the selected item's GetAnnotationKeyState result to a phase: 1 shows Disable, while -1
    /// and every other value show Enable. For example, an id with state 0 gets the interactable
    /// Enable button.
    /// </summary>
    public void UpdateSectionButtonsPhase()
    {
        string id = GenomeMenu_DataSelection.Section[CurrentSection]
            .GetComponent<GenomeMenu_Section_GV>().MultiSelect_SelectedItemBtn.GetComponent<GenomeMenu_Item_GV>().Value;

        int annotationKeyState = GenomeManager.AnnotationVisuals.GetAnnotationKeyState(id);
        print("annotationKeyState "+ annotationKeyState);
        if (annotationKeyState == 1)
        {
            SetSectionButtonsPhase("Disable");
        }
        else if (annotationKeyState == -1)
        {
            SetSectionButtonsPhase("Enable");
        }
        else
        {
            SetSectionButtonsPhase("Enable");
        }

        
    }

    /// <summary>
    /// Hides all three buttons first so that only one phase is visible. Initial shows Enable
    /// non-interactable, Enable shows it interactable and Disable shows Disable; any other key,
    /// such as "Update", leaves all three hidden.
    /// </summary>
    private void SetSectionButtonsPhase(string key)
    {
        SectionButtons["Enable"].SetActive(false);
        SectionButtons["Disable"].SetActive(false);
        SectionButtons["Update"].SetActive(false);
        print("annotationKeyState SetSectionButtonsPhase " + 11111 + " " + key);
        if (key == "Initial")
        {
            print("annotationKeyState "+ 0);
            SectionButtons["Enable"].SetActive(true);
            SectionButtons["Enable"].GetComponent<Button>().interactable = false;
        }
        else if (key == "Enable")
        {
            print("annotationKeyState "+ 0);
            SectionButtons["Enable"].SetActive(true);
            SectionButtons["Enable"].GetComponent<Button>().interactable = true;
        }
        else if (key == "Disable")
        {
            print("annotationKeyState " + 0);
            SectionButtons["Disable"].SetActive(true);
        }
        else
        {
            print("annotationKeyState SetSectionButtonsPhase " + 777777 + " " + key);
        }
        
        
    }

    /// <summary>
    /// Shows or hides the whole selector object; ColorSwatchSelector_Item_GV.SelectItem calls it
    /// with true.
    /// </summary>
    public void EnableColorSwatchSelector(bool b)
    {
        ColorSwatchSelector.gameObject.SetActive(b);
    }
    
    /// <summary>
    /// Waits 0.1 seconds of scaled time, so the items are read after that delay rather than in the
    /// OnEnable frame; colors are set before enabled states.
    /// </summary>
    IEnumerator OnEnable_enum()
    {
        print("OnEnable_enum() " + Section.Items.Count);
        yield return new WaitForSeconds(0.1f);

        
        SetItemColors();
        SetItemsEnabled();
        

        
        SetItemConfidenceScore();
    }

    private void SetItemConfidenceScore()
    {

    }

    private void SetItemColors()
    {
        foreach (GameObject item in Section.Items)
        {
            string id = item.GetComponent<GenomeMenu_Item_GV>().Value;

            // Only items whose Value is a key of EnabledAnnotations are touched; the rest keep the
            // swatch they showed before.
            if (GenomeManager.AnnotationVisuals
                .EnabledAnnotations.ContainsKey(id))
            {
                print("OnEnable_enum() foreach ");
                // Points the item's swatch back at the AnnotationVisuals_UI_GV on this object, so
                // its SelectItem can open the color selector through EnableColorSwatchSelector.
                item.GetComponent<ColorSwatchSelector_Item_GV>().AnnotationVisuals_UI = GetComponent<AnnotationVisuals_UI_GV>();
                print("OnEnable_enum() id " + id);
                int colorCode = GenomeManager.AnnotationVisuals
                    .EnabledAnnotations[id].ColorCode;
                Color c = GenomeManager.AnnotationVisuals
                    .EnabledAnnotations[id].Color;



                print("OnEnable_enum() colorCode " + colorCode);
                item.GetComponent<ColorSwatchSelector_Item_GV>().Setup(colorCode, c);
            }
        }
    }

    private void SetItemsEnabled()
    {
        // Splits the setting on commas without trimming, so "a,b" yields "a" and "b", but "a, b"
        // yields " b", which matches no item Value.
        List<string> annotationKeys = GenomeMenu_DataSelection.GenomeManager.GenomeSettings["Annotations"].Split(',').ToList();

        foreach (GameObject item in Section.Items)
        {
            GenomeMenu_Item_GV menuItem = item.GetComponent<GenomeMenu_Item_GV>();
            // Every item is set explicitly, on if listed and off otherwise, so no earlier
            // multi-select state survives the refresh.
            if (annotationKeys.Contains(menuItem.Value))
            {
                
                
                menuItem.EnableItem_MultiSelect(true);
            }
            else
            {
                menuItem.EnableItem_MultiSelect(false);
            }
        }
    }

    /// <summary>
    /// Enables the selected annotation and marks its button on, then reports to the overview. If
    /// the entry in EnabledAnnotations is still Processing it passes the enabled count plus one,
    /// otherwise -1.
    /// </summary>
    public void EnableAnnotation()
    {
        string selectedItem =  GenomeMenu_DataSelection.Section["Annotations"].GetComponent<GenomeMenu_Section_GV>().MultiSelect_SelectedItemKey;
        print("EnableAnnotation : selectedItem '" + selectedItem + "'");

        GenomeManager.EnableAnnotation(selectedItem, false);
        
        GenomeMenu_DataSelection.Section["Annotations"].GetComponent<GenomeMenu_Section_GV>().MultiSelect_SelectedItemBtn.GetComponent<GenomeMenu_Item_GV>().EnableItem_MultiSelect(true);

        
        
        
        print("[AnnotationVisuals_UI_GV][EnableAnnotation]");
        print("[AnnotationVisuals_UI_GV][EnableAnnotation]" + selectedItem);
        if (GenomeManager.AnnotationVisuals.EnabledAnnotations[selectedItem].Processing)
        {
            // Example: with 2 annotations counted as enabled, the overview receives 3.
            int newAnnotation =  GenomeManager.AnnotationVisuals.GetAnnotationsEnabledCount();
            ++newAnnotation;
            
            GenomeManager.GenomeMenu_Overview.LoadAnnotationsState(newAnnotation);
        }
        else
        {
            GenomeManager.GenomeMenu_Overview.LoadAnnotationsState(-1);
            
        }
    }

    /// <summary>
    /// Mirrors EnableAnnotation: it turns the annotation off in GenomeManager, marks the selected
    /// button off and always sends -1 to the overview.
    /// </summary>
    public void DisableAnnotation()
    {
        string selectedItem =  GenomeMenu_DataSelection.Section["Annotations"].GetComponent<GenomeMenu_Section_GV>().MultiSelect_SelectedItemKey;
        print("DisableAnnotion : selectedItem '" + selectedItem + "'");
        GenomeManager.DisableAnnotation(selectedItem);
        GenomeMenu_DataSelection.Section["Annotations"].GetComponent<GenomeMenu_Section_GV>().MultiSelect_SelectedItemBtn.GetComponent<GenomeMenu_Item_GV>().EnableItem_MultiSelect(false);
        GenomeManager.GenomeMenu_Overview.LoadAnnotationsState(-1);
        
        
        
        print("[AnnotationVisuals_UI_GV][DisableAnnotion]");
        print("[AnnotationVisuals_UI_GV][DisableAnnotion]" + selectedItem);
    }
    
    public void UpdateAnnotation()
    {
        // Takes the key from GenomeSelection[SectionKey], not from the section's multi-select key,
        // so it recolors whichever item that selection records.
        string selectedItem =  GenomeMenu_DataSelection.GenomeSelection[SectionKey];
        GenomeManager.AnnotationVisuals.UpdateAnnotationColor(selectedItem, ColorSwatchSelector.SelectedColor);
        // Reapplies the item colors after UpdateAnnotationColor so the item swatches reflect what
        // EnabledAnnotations now holds.
        SetItemColors();
        GenomeManager.GenomeMenu_Overview.LoadAnnotationsState(-1);
        
        
        
        print("[AnnotationVisuals_UI_GV][UpdateAnnotation]");
        print("[AnnotationVisuals_UI_GV][UpdateAnnotation]" + selectedItem);
    }
}
