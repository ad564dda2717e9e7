/*
 * Fills a panel of color swatch buttons from a fixed table that maps integer ids 1 to 12 to HTML
 * hex strings, and holds the color last picked. Awake builds IdTOColorDict so that it exists
 * before Start reads it to color each swatch in ColorSwatches. Start also hides the
 * DisableColorSwatchSelector object.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class ColorSwatchSelector_GV : SerializedMonoBehaviour
{
    public List<GameObject> ColorSwatches2;

    public List<Color> Colors;
    [Header("Disable Object (Hide color swatch)")]
    public GameObject DisableColorSwatchSelector;


    [Header("ID to Color Dictionary")] public Dictionary<int, string> IdTOColorDict;

    private void SetupIdTOColorDict()
    {
        IdTOColorDict = new Dictionary<int, string>
        {
            {
                1, "#0010FF"
            },
            {
                2, "#CCCCCC"
            },
            {
                3, "#DDDDDD"
            },
            {
                4, "#FFFFFF"
            },
            {
                5, "#000000"
            },
            {
                6, "#C1C1C1"
            },
            {
                7, "#F1F1F1"
            },
            {
                8, "#D1D1D1"
            },
            {
                9, "#DDDFFF"
            },
            {
                10, "#FFFDDD"
            },
            {
                11, "#CCCDDD"
            },
            {
                12, "#DDDCCC"
            },
        };
    }
    
    private void Awake() {
        SetupIdTOColorDict();
    }
    
    private void Start()
    {
        EnableColorSwatchSelector(true);
        SetColorSwatchesColors();
    }
    
    private void Update() {
        
    }
    
    public void EnableColorSwatchSelector(bool b)
    {
        // Inverted flag: passing true hides DisableColorSwatchSelector, and passing false shows
        // it.
        DisableColorSwatchSelector.SetActive(!b);
    }
    
    public void SetColorSwatchesColors()
    {
        Color color;
        foreach (KeyValuePair<string, GameObject> swatch in ColorSwatches)
        {
            // Each ColorSwatches key must parse as an integer present in IdTOColorDict; for
            // example, key "3" looks up entry 3. A non-numeric key makes int.Parse throw, and a
            // swatch whose string fails TryParseHtmlString keeps its previous look.
            if (ColorUtility.TryParseHtmlString(IdTOColorDict[int.Parse(swatch.Key)], out color))
            {
                swatch.Value.GetComponent<ColorSwatchSelector_Swatch_GV>().Setup(color);
            }
        }
        
        
    }

    [Header("Color Swatches(Swatches Buttons)")]
    public Dictionary<string, GameObject> ColorSwatches = new Dictionary<string, GameObject>();
    /// <summary>
    /// Written by ColorSwatchSelector_Swatch_GV.SelectItem and read by
    /// AnnotationVisuals_UI_GV.UpdateAnnotation.
    /// </summary>
    public Color SelectedColor;
}
