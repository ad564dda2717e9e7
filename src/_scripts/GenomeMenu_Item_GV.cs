using UnityEngine;

// An item of a genome menu section: the selectable button of Annotation_Button_GV, with the on / off state of a multi-select item
public class GenomeMenu_Item_GV : Annotation_Button_GV
{
    public void EnableItem_MultiSelect(bool b)
    {
        ToggleOn_bt.SetActive(b);
        ToggleOff_btn.SetActive(!b);
    }
}
