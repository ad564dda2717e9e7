/*
 * Button handlers for one annotation menu item: each one selects the item through its
 * GenomeMenu_Item_GV, then asks AnnotationVisuals_UI to turn the annotation on or off and refresh
 * the button phase.
 */
using UnityEngine;

public class AnnotationItem_GV : MonoBehaviour
{
    public GenomeMenu_Secction_Annotations_GV GenomeMenu_Secction_Annotations;
    public AnnotationVisuals_UI_GV AnnotationVisuals_UI;
    public GenomeMenu_Item_GV GenomeMenu_Item;
    public GenomeManager_GV GenomeManager;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Enable_btn()
    {
        print("ON : " + GetComponent<GenomeMenu_Item_GV>().Value);
        GetComponent<GenomeMenu_Item_GV>().SelectItem();
        // The phase is computed before EnableAnnotation changes anything, unlike Disable_btn,
        // which recomputes it after the change.
        AnnotationVisuals_UI.UpdateSectionButtonsPhase();
        AnnotationVisuals_UI.EnableAnnotation();
        GenomeManager.MenuSystem.CloseSection("Genome");
    }
    
    public void Disable_btn()
    {
        print("OFF : " + GetComponent<GenomeMenu_Item_GV>().Value);
        GetComponent<GenomeMenu_Item_GV>().SelectItem();
        AnnotationVisuals_UI.DisableAnnotation();
        AnnotationVisuals_UI.UpdateSectionButtonsPhase();

    }
}
