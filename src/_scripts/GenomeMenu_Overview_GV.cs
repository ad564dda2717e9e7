using UnityEngine;
using UnityEngine.UI;

// The overview of the genome menu: the genes as the auto-enable setting says, and the number of annotations shown
public class GenomeMenu_Overview_GV : MonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header("Annotations")]
    public Text Annotations_text;

    // Follows the stored setting (Settings_GV calls it after GenomeManager_GV.SetAutoEnableGene)
    public void ToggleGenes()
    {
        string genes = GenomeManager.AutoEnableGenes;
        GenomeManager.GenomeSettings["Genes"] = genes;

        // Before the first model the load applies it
        if (!GenomeManager.ModelVisuals.ModelGeneratedComplete)
        {
            return;
        }

        if (genes == "On")
        {
            GenomeManager.GeneVisuals.ToggleOn();
        }
        else
        {
            GenomeManager.GeneVisuals.ToggleOff();
        }
    }

    // count: the annotations shown, or -1 to count the enabled ones
    public void LoadAnnotationsState(int count)
    {
        if (count == -1)
        {
            count = GenomeManager.AnnotationVisuals.GetAnnotationsEnabledCount();
        }

        Annotations_text.text = count.ToString();
    }
}
