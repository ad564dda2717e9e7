/*
 * Keeps the genome menu's current choice per section as text, with each section's panel and its
 * picked button. OnEnable fills the choices from the loaded genome's settings, which
 * GenomeMenu_Section_GV then reads to list and mark its items. SetGenomeSelection records a pick
 * and switches genes at once. It also clears the choices that depend on the pick, and when Species
 * through Chromosome are all set it passes a copy to GenomeManager.LoadGenomeSettings.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class GenomeMenu_DataSelection_GV : SerializedMonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    /// <summary>
    /// Every entry needs a panel, because LoadSection calls SetActive on each value.
    /// </summary>
    [Header("Sections")]
    public Dictionary<string, GameObject> Section = new Dictionary<string, GameObject>()
    {
        { "Species", null },
        { "GenomeSet", null },
        { "CellType", null },
        { "ModelSet", null },
        { "Chromosome", null },
        { "Annotations", null },
        { "Genes", null }
    };

    /// <summary>
    /// An empty string means nothing is chosen in that section.
    /// </summary>
    [Header("Genome Selection")]
    public Dictionary<string, string> GenomeSelection = new Dictionary<string, string>()
    {
        { "Species", "" },
        { "GenomeSet", "" },
        { "CellType", "" },
        { "ModelSet", "" },
        { "Chromosome", "" },
        { "Annotations", "" },
        { "Genes", "Off" }
    };

    [Header("Genome Selection (Selected Buttons)")]
    public Dictionary<string, GameObject> GenomeSelection_Btns = new Dictionary<string, GameObject>()
    {
        { "Species", null },
        { "GenomeSet", null },
        { "CellType", null },
        { "ModelSet", null },
        { "Chromosome", null },
        { "Annotations", null },
        { "Genes", null }
    };

    // Each choice depends on the one before it (Species/GenomeSet/Cells/CellType/Models/ModelSet/<chromosome>.csv)
    private readonly List<string> GenomeKeys = new List<string> { "Species", "GenomeSet", "CellType", "ModelSet", "Chromosome" };

    // The menu opens on the genome that is loaded
    void OnEnable()
    {
        foreach (string key in GenomeKeys)
        {
            GenomeSelection[key] = GenomeManager.GenomeSettings[key];
        }
        GenomeSelection["Genes"] = GenomeManager.GenomeSettings["Genes"];
    }

    public void LoadSection(string section)
    {
        foreach (KeyValuePair<string, GameObject> item in Section)
        {
            item.Value.SetActive(false);
        }

        // Hides all panels first so only the requested one stays active; an unknown key throws
        // here.
        Section[section].SetActive(true);
    }

    public void SetGenomeSelection(string section, string value, GameObject btn)
    {
        print("[GenomeMenu_DataSelection_GV][SetGenomeSelection] " + section + " : " + value);

        GenomeSelection[section] = value;
        GenomeSelection_Btns[section] = btn;

        GenomeMenu_Section_GV menuSection = Section[section].GetComponent<GenomeMenu_Section_GV>();
        menuSection.MultiSelect_SelectedItemBtn = btn;
        menuSection.MultiSelect_SelectedItemKey = value;

        // Items of a multi-select section (annotations) are enabled one by one through the genome manager
        if (menuSection.MultiSelect)
        {
            // Returns before the clearing and loading below, so the pick is recorded but nothing
            // reloads.
            return;
        }

        // The genes are switched on and off by the gene visuals themselves
        if (section == "Genes")
        {
            GenomeManager.GenomeSettings["Genes"] = value;
            if (value == "On")
            {
                GenomeManager.GeneVisuals.ToggleOn();
            }
            else
            {
                GenomeManager.GeneVisuals.ToggleOff();
            }
            return;
        }

        // A new choice clears the choices that depend on it
        int index = GenomeKeys.IndexOf(section);
        // Example: a new CellType (index 2) empties ModelSet, Chromosome and Annotations, so
        // nothing loads until a model set and a chromosome are picked again.
        if (index >= 0)
        {
            for (int i = index + 1; i < GenomeKeys.Count; i++)
            {
                GenomeSelection[GenomeKeys[i]] = "";
                GenomeSelection_Btns[GenomeKeys[i]] = null;
            }
            GenomeSelection["Annotations"] = "";
            GenomeSelection_Btns["Annotations"] = null;
        }

        // Loads only when none of the five chain keys is empty.
        if (!GenomeKeys.Exists(key => GenomeSelection[key] == ""))
        {
            Dictionary<string, string> settings = new Dictionary<string, string>(GenomeSelection);

            // Annotations belong to the cell type: they stay on while it does
            bool sameCellType = GenomeKeys.GetRange(0, 3).TrueForAll(key => GenomeManager.GenomeSettings[key] == GenomeSelection[key]);
            // sameCellType compares Species, GenomeSet and CellType with the loaded settings;
            // Annotations was emptied above, so the loaded annotations come back only when all
            // three match.
            settings["Annotations"] = sameCellType ? GenomeManager.GenomeSettings["Annotations"] : "";

            GenomeManager.LoadGenomeSettings(settings);
        }
    }
}
