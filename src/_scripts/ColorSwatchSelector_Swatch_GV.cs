using UnityEngine;
using UnityEngine.UI;

public class ColorSwatchSelector_Swatch_GV : MonoBehaviour
{
    public ColorSwatchSelector_GV ColorSwatchSelector;
    public Color SwatchColor;
    public Image SwatchImage;
    public Image SwatchImageBorder;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    
    /// <summary>
    /// The border uses the swatch color at 10% alpha, e.g. #0010FF gives a faint blue ring;
    /// SelectItem raises it to full alpha.
    /// </summary>
    public void Setup(Color c)
    {
        SwatchColor = c;
        SwatchImage.color = SwatchColor;
        Color bc = SwatchColor;
        bc.a = .1f;
        SwatchImageBorder.color = bc;
    }

    public void SelectItem()
    {
        // The chosen swatch gets a full border, the others the faint one of Setup
        foreach (GameObject swatch in ColorSwatchSelector.ColorSwatches.Values)
        {
            ColorSwatchSelector_Swatch_GV other = swatch.GetComponent<ColorSwatchSelector_Swatch_GV>();
            other.Setup(other.SwatchColor);
        }
        SwatchImageBorder.color = SwatchColor;
        // SelectedColor is the color that UpdateAnnotation applies.
        ColorSwatchSelector.SelectedColor = SwatchColor;
    }
}
