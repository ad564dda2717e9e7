using System.Collections.Generic;
using LitJson;
using UnityEngine;

// The confidence scores (0..1) of the model set's chromosome models. They are kept in the cell type's file
// (Cells/<CellType>/<CellType>.json): { "Models": { "<ModelSet>": { "<chromosome>": score, ... } }, "Annotations": { ... } }
public class ModelConfidence_GV : MonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header("Source File")]
    public string SourceFile;

    private Dictionary<string, float> ConfidenceScores = new Dictionary<string, float>();

    // Reads the scores of the model set in the genome settings
    public void Setup()
    {
        ConfidenceScores.Clear();

        Database_GV database = GenomeManager.Database;
        SourceFile = database.GetCellTypeInfoFile(GenomeManager.GenomeSettings, true);
        if (!database.FileSystem.CheckFileExists(SourceFile))
        {
            return;
        }

        JsonData info = JsonMapper.ToObject(database.GetDatabaseFileText(SourceFile));
        string modelSet = GenomeManager.GenomeSettings["ModelSet"];
        if (!info.Keys.Contains("Models") || !info["Models"].Keys.Contains(modelSet))
        {
            return;
        }

        JsonData scores = info["Models"][modelSet];
        foreach (string chromosome in scores.Keys)
        {
            ConfidenceScores[chromosome] = float.Parse(scores[chromosome].ToString());
        }
    }

    // -2 when the chromosome ("1", "X" ...) has no score
    public float GetConfidenceScore(string chromosomeCode)
    {
        return ConfidenceScores.TryGetValue(chromosomeCode, out float score) ? score : -2;
    }
}
