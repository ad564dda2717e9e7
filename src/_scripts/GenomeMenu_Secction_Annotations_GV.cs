using System.Collections.Generic;
using LitJson;
using UnityEngine;

// The annotations section of the genome menu: the confidence scores (0..1) of the cell type's annotation sets, per chromosome,
// from the cell type's file (Cells/<CellType>/<CellType>.json): { "Annotations": { "<Set>": { "<chromosome>": score, ... } } }
public class GenomeMenu_Secction_Annotations_GV : MonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header("Source File")]
    public string SourceFile;

    // "<Set>/<chromosome>" -> score, for SourceFile
    private Dictionary<string, float> ConfidenceScores = new Dictionary<string, float>();

    // -1 when the annotation set has no score for the chromosome ("1", "X" ...)
    public float GetAnnoationConfidenceScore(string annotationKey, string chromosomeShort)
    {
        Database_GV database = GenomeManager.Database;
        string file = database.GetCellTypeInfoFile(GenomeManager.GenomeSettings, true);
        if (file != SourceFile)
        {
            LoadConfidenceScores(database, file);
        }

        return ConfidenceScores.TryGetValue(annotationKey + "/" + chromosomeShort, out float score) ? score : -1;
    }

    // Read once per cell type: every annotation segment asks while it is drawn
    void LoadConfidenceScores(Database_GV database, string file)
    {
        SourceFile = file;
        ConfidenceScores.Clear();

        if (!database.FileSystem.CheckFileExists(file))
        {
            return;
        }

        JsonData info = JsonMapper.ToObject(database.GetDatabaseFileText(file));
        if (!info.Keys.Contains("Annotations"))
        {
            return;
        }

        JsonData annotations = info["Annotations"];
        foreach (string annotationKey in annotations.Keys)
        {
            foreach (string chromosome in annotations[annotationKey].Keys)
            {
                ConfidenceScores[annotationKey + "/" + chromosome] = float.Parse(annotations[annotationKey][chromosome].ToString());
            }
        }
    }
}
