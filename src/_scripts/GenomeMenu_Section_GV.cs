/*
 * Fills one genome menu panel with a button for each value available to its SectionKey. Each
 * OnEnable runs LoadItems, which destroys the old buttons and takes the new names from GetValues.
 * It links each new button to this section and to GenomeMenu_DataSelection before its Setup, and
 * marks the one matching the current choice as selected and not clickable. GetValues builds a
 * database folder path from the earlier choices in GenomeSelection; any other key, such as Genes,
 * gets On and Off.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GenomeMenu_Section_GV : MonoBehaviour
{
    [Header("Reference Managers")]
    public GenomeMenu_DataSelection_GV GenomeMenu_DataSelection;

    [Header("Section")]
    public string SectionKey;
    public string NextSection;
    public bool AutoNext;

    [Header("Multi Select (Annotations)")]
    public bool MultiSelect;
    public GameObject MultiSelect_SelectedItemBtn;
    public string MultiSelect_SelectedItemKey;

    [Header("Annotations (the items' AnnotationItem_GV)")]
    public AnnotationVisuals_UI_GV AnnotationVisuals_UI;

    [Header("Items")]
    public GameObject Item_Prefab;
    public GameObject Container;
    public List<GameObject> Items = new List<GameObject>();

    void OnEnable()
    {
        LoadItems();
    }

    public void LoadNextSection()
    {
        GenomeMenu_DataSelection.LoadSection(NextSection);
    }

    // One item for each folder (or model file) of the database under the earlier choices
    public void LoadItems()
    {
        // Destroy removes the old buttons only at the end of the frame, but the list is emptied
        // now so that it tracks only the new ones.
        foreach (GameObject item in Items)
        {
            Destroy(item);
        }
        Items.Clear();

        string selected = GenomeMenu_DataSelection.GenomeSelection[SectionKey];
        foreach (string value in GetValues())
        {
            GameObject itemObj = Instantiate(Item_Prefab, Container.transform);
            itemObj.name = value;
            Annotation_Button_GV item = itemObj.GetComponent<Annotation_Button_GV>();
            item.GenomeMenu_Section = this;
            item.GenomeMenu_DataSelection = GenomeMenu_DataSelection;
            item.Section = SectionKey;
            item.Value = value;
            item.Setup();
            // Only prefabs carrying AnnotationItem_GV get the annotation visuals and the genome
            // manager.
            AnnotationItem_GV annotationItem = itemObj.GetComponent<AnnotationItem_GV>();
            if (annotationItem != null)
            {
                annotationItem.AnnotationVisuals_UI = AnnotationVisuals_UI;
                annotationItem.GenomeManager = GenomeMenu_DataSelection.GenomeManager;
            }

            // When no value equals the stored choice (an empty one, for instance), no button is
            // marked and the section's entry in GenomeSelection_Btns is left as it was.
            if (value == selected)
            {
                item.Selected = true;
                itemObj.GetComponent<Button>().interactable = false;
                GenomeMenu_DataSelection.GenomeSelection_Btns[SectionKey] = itemObj;
                MultiSelect_SelectedItemBtn = itemObj;
            }
            Items.Add(itemObj);
        }
    }

    List<string> GetValues()
    {
        Dictionary<string, string> selection = GenomeMenu_DataSelection.GenomeSelection;
        Database_GV database = GenomeMenu_DataSelection.GenomeManager.Database;
        string[] path;
        switch (SectionKey)
        {
            case "Species":
                path = new string[0];
                break;
            case "GenomeSet":
                path = new[] { selection["Species"] };
                break;
            case "CellType":
                path = new[] { selection["Species"], selection["GenomeSet"], "Cells" };
                break;
            case "ModelSet":
                path = new[] { selection["Species"], selection["GenomeSet"], "Cells", selection["CellType"], "Models" };
                break;
            case "Chromosome":
                path = new[] { selection["Species"], selection["GenomeSet"], "Cells", selection["CellType"], "Models", selection["ModelSet"] };
                break;
            case "Annotations":
                path = new[] { selection["Species"], selection["GenomeSet"], "Cells", selection["CellType"], "Annotations" };
                break;
            default:
                return new List<string> { "On", "Off" };
        }

        // Example: for CellType with Species "S" and GenomeSet "G" the folder is
        // <database>/S/G/Cells; for Species the empty path leaves <database>/.
        string folder = database.GetDatabasePath() + "/" + string.Join("/", path);
        // An unchosen earlier section (an empty part) or a missing folder gives an empty list, so
        // the panel shows no items.
        if (path.Contains("") || !Directory.Exists(folder))
        {
            return new List<string>();
        }

        if (SectionKey == "Chromosome")
        {
            // Chromosomes come from the database's chromosome list for the selection, not from
            // subfolder names.
            return database.GetAllChromosomes(selection, true);
        }

        // Takes subfolder names only and ignores files; they are sorted with the default string
        // comparer, which follows the current culture.
        return Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(name => name).ToList();
    }
}
