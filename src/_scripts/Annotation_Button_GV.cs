/*
 * Menu button for a single Value in a named Section that records itself as that section's
 * selection in GenomeMenu_DataSelection.
 */
using UnityEngine;
using UnityEngine.UI;

public class Annotation_Button_GV : MonoBehaviour
{
    [Header("Reference Managers")] 
    public GenomeMenu_Section_GV GenomeMenu_Section;
    public GenomeMenu_DataSelection_GV GenomeMenu_DataSelection;
    

    [Header("Section")]
    public string Section;

    [Header("Value")]
    public string Value;

    public Text Value_text;

    [Header("Color")]
    public Color Color;

    public Sprite Color_img;
    public string Color_hex;

    [Header("Toggle On / Off")]
    public GameObject ToggleOn_bt;

    public GameObject ToggleOff_btn;

    [Header("Selected")]
    public bool Selected;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    public void Setup()
    {
        Value_text.text = Value;
    }

    public void SelectItem()
    {

        // Only one button per Section stays non-interactable: the stored one is re-enabled and its
        // slot cleared before this one takes it. Clicking the same button twice re-enables it and
        // then disables it again.
        GameObject item = GenomeMenu_DataSelection.GenomeSelection_Btns[Section];
        if (item != null)
        {
            item.GetComponent<Button>().interactable = true;
            GenomeMenu_DataSelection.GenomeSelection_Btns[Section] = null;
        }


        Selected = true;
        GetComponent<Button>().interactable = false;

        GenomeMenu_DataSelection.SetGenomeSelection(Section, Value, this.gameObject);

        // Advances only when the section has AutoNext set, and only after the selection is stored.
        if (GenomeMenu_Section.AutoNext)
        {
            GenomeMenu_Section.LoadNextSection();
        }


    }

}
