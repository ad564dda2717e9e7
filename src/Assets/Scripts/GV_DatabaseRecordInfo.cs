/*
 * Fills a title and an info text for a named record within GB_ManageModelData's current species
 * and genome set. A name that is a model set of the current cell type lists that set's
 * chromosomes. Any other name is looked up as a cell type and lists its model sets and
 * annotations.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Info panel of a database record: a cell type of the selected genome set, or a model set of the selected cell type
public class GV_DatabaseRecordInfo : MonoBehaviour
{
    [Header("Info Texts")]
    public Text Title;
    public Text Info;

    public void Setup(string recordName)
    {
        GB_ManageModelData data = GenomeManager.Instance.GB_ManageModelData;
        GenomeSet genomeSet = data.modelDatabase.database[data.currentSpecies].genomeSets[data.currentGenomeSet];

        Title.text = recordName;

        // A model-set name is chosen over a cell-type name. When no cell type is current, every
        // name goes to the cell-type branch.
        if (data.currentCellType != null && genomeSet.cellTypes[data.currentCellType].modelSets.ContainsKey(recordName))
        {
            ModelSet modelSet = genomeSet.cellTypes[data.currentCellType].modelSets[recordName];

            List<string> chromosomes = new List<string>();
            foreach (ModelItem model in modelSet.models)
            {
                chromosomes.Add(model.chromosome);
            }

            // Chromosomes appear in modelSet.models order, for example "Chromosomes (3): 1, 2, X".
            Info.text = "Species: " + data.currentSpecies + "\n" +
                "Genome Set: " + data.currentGenomeSet + "\n" +
                "Cell Type: " + data.currentCellType + "\n" +
                "Chromosomes (" + chromosomes.Count + "): " + string.Join(", ", chromosomes);
        }
        else
        {
            // Unlike the branch above, this lookup is not checked first, so recordName must be a
            // cell type of the genome set.
            CellType cellType = genomeSet.cellTypes[recordName];

            List<string> annotations = new List<string>();
            foreach (AnnotationItem annotation in cellType.annotations)
            {
                annotations.Add(annotation.name);
            }

            Info.text = "Species: " + data.currentSpecies + "\n" +
                "Genome Set: " + data.currentGenomeSet + "\n" +
                "Model Sets (" + cellType.modelSets.Count + "): " + string.Join(", ", cellType.modelSets.Keys) + "\n" +
                "Annotations (" + annotations.Count + "): " + string.Join(", ", annotations);
        }
    }
}
