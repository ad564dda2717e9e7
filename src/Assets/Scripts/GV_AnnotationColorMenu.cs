/*
 * Drives a color picker for the current annotation. At Start it creates swatch buttons from
 * GV_AnnotationVIsuals.annotationColors. Clicking a swatch records selectedColor, shows it in
 * activeColorSwatch and disables that button while re-enabling the others. Opening the menu reads
 * the annotation's stored color from GV_FileSystemAnnotation.annotationColors and keeps it in
 * originalColor, so CancelUpdate can restore the swatch and button state. Each toggle also picks
 * between the Save and Save-and-create buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GV_AnnotationColorMenu : MonoBehaviour
{
    public GV_AnnotationVIsuals GV_AnnotationVIsuals;

    /// <summary>
    /// Swatch buttons in creation order, matched against a color by ActivateButtonByColor.
    /// </summary>
    public List<GameObject> ButtonsObjs = new List<GameObject>();

    public GameObject colorMenuContainer;
    public GameObject selectedColorBtn;
    public GameObject activeColorSwatch;
    public Color selectedColor;

    public Color defaultColor;
    /// <summary>
    /// Color shown when the menu was last opened; CancelUpdate returns to it.
    /// </summary>
    public Color originalColor;

    public GameObject BtnContainer;
    public GameObject ColorSelectorBtn_prefab;
    public GameObject SaveButton; // Save in file (=Update)
    public GameObject SaveAndCreateButton; // Save and create file

    void Awake()
    {
        
    }

    private void Start()
    {
        SetupColorSwatchButtons();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void Enable()
    {
        SetCurrentAnnotationButtonSwatchColor();
    }

    /// <summary>
    /// Afterwards exactly one save button is active: Save when the current annotation file is
    /// enabled or was ever enabled under its key, otherwise Save-and-create. It reads
    /// currentAnnotationItem.file, so a current annotation item must be set.
    /// </summary>
    private void EnableCorrectSaveButton()
    {
        string filePath = GenomeManager.Instance.modelDataManager.currentAnnotationItem.file;
        string annotationKey = GenomeManager.Instance.GV_FileSystemAnnotation.GetCurrentAnnotationKey4();
        bool annotationEnabled = GenomeManager.Instance.GV_FileSystemAnnotation.IsAnnotationFileEnabled(filePath);
        bool annotationEverEnabled = GenomeManager.Instance.GV_FileSystemAnnotation.IsAnnotationFileEverEnabled(annotationKey);

        if(annotationEnabled || annotationEverEnabled)
        {
            SaveButton.SetActive(true);
            SaveAndCreateButton.SetActive(false);
        } else
        {
            SaveButton.SetActive(false);
            SaveAndCreateButton.SetActive(true);
        }

    }

    private void SetupColorSwatchButtons()
    {
        int lenAnnotationColorsBtns = GV_AnnotationVIsuals.annotationColors.Count;

        // The loop builds twelve buttons regardless of the list's count, so annotationColors needs
        // at least twelve entries or indexing throws ArgumentOutOfRangeException.
        lenAnnotationColorsBtns = 12;
        for (int i = 0; i < lenAnnotationColorsBtns; i++)
        {
            GameObject newBtnObj = Instantiate(ColorSelectorBtn_prefab, BtnContainer.transform);

            
            // The button's own Image color is the value UpdateColor later reads back as the chosen
            // color.
            newBtnObj.GetComponent<Image>().color = GV_AnnotationVIsuals.annotationColors[i];
            newBtnObj.SetActive(true);
            ButtonsObjs.Add(newBtnObj);
        }
    }

    // Update color of AnnotationButtonGoup
    public void UpdateColorAnnotationBtnPress(Color annotationColor)
    {
        print("UPDATE COLOR");
        selectedColor = annotationColor;
        UpdateColorSwatch(selectedColor);
        UpdateEnableAnnotationButtonGoup();
    }
    /// <summary>
    /// Called with the clicked swatch. The button stays non-interactable, marking the choice, until
    /// another swatch is picked.
    /// </summary>
    public void UpdateColor(GameObject btn_obj)
    {
        print("UPDATE COLOR");
        selectedColorBtn = btn_obj;
        Color newColor = btn_obj.GetComponent<Image>().color;
        selectedColor = newColor;
        UpdateColorSwatch(newColor);
        btn_obj.GetComponent<Button>().interactable = false;

        ResetButtonsState(btn_obj);

        UpdateEnableAnnotationButtonGoup();
    }

    /// <summary>
    /// Reads the stored color, falling back to the swatch's current color, and records it as
    /// originalColor before any change.
    /// </summary>
    public void SetCurrentAnnotationButtonSwatchColor()
    {
        Color annotationColor = GetCurrentSelectedAnnotationColor();
        UpdateColorSwatch(annotationColor);
        ActivateButtonByColor(annotationColor);

        originalColor = annotationColor;
    }

    /// <summary>
    /// Restores only the swatch and button state; selectedColor keeps the last picked value.
    /// </summary>
    public void CancelUpdate()
    {
        SetCurrentAnnotationButtonSwatchColor(originalColor);
    }

    public void SetCurrentAnnotationButtonSwatchColor(Color c)
    {
        UpdateColorSwatch(c);
        ActivateButtonByColor(c);
    }

    private Color GetCurrentSelectedAnnotationColor()
    {
        string annotationKey = GenomeManager.Instance.GV_FileSystemAnnotation.GetCurrentAnnotationKeyModelCombo();
        // When the key is missing, the swatch's own current color is returned, so the display
        // stays as it is.
        return GenomeManager.Instance.GV_FileSystemAnnotation.annotationColors.GetValueOrDefault(annotationKey, activeColorSwatch.GetComponent<Image>().color);
    }

    public void UpdateColorSwatch(Color c)
    {
        activeColorSwatch.GetComponent<Image>().color = c;
    }

    private void ActivateButtonByColor(Color c)
    {
        for (int i=0; i<ButtonsObjs.Count; i++)
        {          
            // A color that matches no swatch leaves every button interactable.
            if(ButtonsObjs[i].GetComponent<Image>().color == c)
            {
                ButtonsObjs[i].GetComponent<Button>().interactable = false;
            } else
            {
                ButtonsObjs[i].GetComponent<Button>().interactable = true;
                // Playing the Normal state clears any highlighted or pressed look left on the
                // button.
                ButtonsObjs[i].GetComponent<Animator>().Play("Normal");
            }
        }
    }

    private void UpdateEnableAnnotationButtonGoup()
    { 
        string annotationName = GenomeManager.Instance.modelDataManager.currentAnnotationItem.name + GenomeManager.Instance.enabledModel;
        Color res;
        if (GenomeManager.Instance.GV_FileSystemAnnotation.annotationColors.ContainsKey(annotationName))
        {
            res = GenomeManager.Instance.GV_FileSystemAnnotation.annotationColors[annotationName];
        }
        else
        {
            res = selectedColor;
        }
        res = selectedColor;
    }

    

    /// <summary>
    /// Re-enables every swatch except btn_obj and returns each of them to its Normal animation
    /// state.
    /// </summary>
    private void ResetButtonsState(GameObject btn_obj)
    {
        
        for (int i = 0; i < ButtonsObjs.Count; i++)
        {
            
            if (ButtonsObjs[i] != btn_obj)
            {
                ButtonsObjs[i].GetComponent<Button>().interactable = true;
                ButtonsObjs[i].GetComponent<Animator>().Play("Normal");
            }
        }
    }

    public void ToggleColorMenu()
    {
        // An active container is closed. Otherwise it is opened and the swatch is reloaded from
        // the stored color, which also resets originalColor.
        if(colorMenuContainer.activeSelf)
        {
            print("TOGGLE MENU ON");
            
            ToggleColorMenu(false);
        } else {
            print("TOGGLE MENU OFF");
            ToggleColorMenu(true);
            SetCurrentAnnotationButtonSwatchColor();
        }
    }

    public void ToggleColorMenu(bool b)
    {
        // The save button choice is refreshed on both open and close, before the container's
        // visibility changes.
        EnableCorrectSaveButton();
        colorMenuContainer.SetActive(b);

        
    }
}
