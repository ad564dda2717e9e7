using UnityEngine;
using UnityEngine.UI;

public class ColorSwatchSelector_Item_GV : MonoBehaviour
{

    public AnnotationVisuals_UI_GV AnnotationVisuals_UI;
    public Image SwatchImage;
    public Color Color;
    public int ColorCode;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// AnnotationVisuals_UI is set by SetItemColors in AnnotationVisuals_UI_GV; this call needs it
    /// set first.
    /// </summary>
    public void SelectItem()
    {
        print("[ColorSwatchSelector_Item_GV][SelectItem] ");
        AnnotationVisuals_UI.EnableColorSwatchSelector(true);
    }

    /// <summary>
    /// Stores the code and color and shows the color at once.
    /// </summary>
    public void Setup(int colorCode, Color color)
    {
        ColorCode = colorCode;
        Color = color;
        SwatchImage.color = Color;
    }
    
}
