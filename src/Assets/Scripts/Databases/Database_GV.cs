using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

// The genome database on disk: <Species>/<GenomeSet>/Cells/<CellType>/Models/<ModelSet>/<chromosome>.csv,
// <Species>/<GenomeSet>/Genes/<Set>.bed split into Genes/<Set>/chr<chromosome>.bed,
// <Species>/<GenomeSet>/Cells/<CellType>/Annotations/<Set>/chr<chromosome>.bed and the cell type's <CellType>.json.
// A path is full (from the data folder) or relative to the database ("/Human/GRCh38/..."), as the database index writes it.
public class Database_GV : MonoBehaviour
{
    [Header("File System")]
    public FileSystem_GV FileSystem;

    public string GetDatabasePath()
    {
        return Application.persistentDataPath + "/Genome Database";
    }

    public string GetDatabaseFileText(string path)
    {
        return FileSystem.GetFileText(path);
    }

    public string GetModelFile(Dictionary<string, string> settings, bool fullPath)
    {
        return GetModelSetFolder(settings, fullPath) + settings["Chromosome"];
    }

    // The models of the model set, one per chromosome ("1.csv" or "1"): numbered ones in order, then X, Y ...
    public List<string> GetAllChromosomes(Dictionary<string, string> settings, bool withExtension)
    {
        string folder = GetModelSetFolder(settings, true);
        if (!Directory.Exists(folder))
        {
            return new List<string>();
        }

        return Directory.GetFiles(folder, "*.csv")
            .Select(file => withExtension ? Path.GetFileName(file) : Path.GetFileNameWithoutExtension(file))
            .OrderBy(name => int.TryParse(Path.GetFileNameWithoutExtension(name), out int number) ? number : int.MaxValue)
            .ThenBy(name => name, System.StringComparer.Ordinal)
            .ToList();
    }

    // The genes of the model's chromosome, from the split files of the genome set's first gene set
    public string GetGeneFile(Dictionary<string, string> settings, bool fullPath)
    {
        return GetGeneFileFolder(settings, fullPath) + GetGeneSet(GetGenomeSetFolder(settings, true) + "Genes") + "/chr" + GetChromosomeCode(settings) + ".bed";
    }

    // The diseases of the genes of that chromosome, written beside it by DiseaseGeneDatabase_GV
    public string GetGeneDiseaseSetFile(Dictionary<string, string> settings, bool fullPath)
    {
        return GetGeneFile(settings, fullPath) + ".txt";
    }

    // The genome set's genes folder: its gene sets, the folders the cache splits them into, and the disease-search file
    // (GeneInfo_DiseaseGeneSearch.json) that the database download brings beside them
    public string GetGeneFileFolder(Dictionary<string, string> settings, bool fullPath)
    {
        return GetGenomeSetFolder(settings, fullPath) + "Genes/";
    }

    public string GetAnnotationFile(Dictionary<string, string> settings, string annotationKey, bool fullPath)
    {
        return GetCellTypeFolder(settings, fullPath) + "Annotations/" + annotationKey + "/chr" + GetChromosomeCode(settings) + ".bed";
    }

    // The cell type's description, which holds the confidence scores of its models and annotations
    public string GetCellTypeInfoFile(Dictionary<string, string> settings, bool fullPath)
    {
        return GetCellTypeFolder(settings, fullPath) + settings["CellType"] + ".json";
    }

    // Sets the genome keys of the settings to the first model of the database (as DatabaseManager.GetDefaultBookmark
    // picks the first cell type); false when there is none
    public bool FindFirstModel(Dictionary<string, string> settings)
    {
        foreach (string species in GetFolders(GetDatabasePath()))
        {
            foreach (string genomeSet in GetFolders(GetDatabasePath() + "/" + species))
            {
                foreach (string cellType in GetFolders(GetDatabasePath() + "/" + species + "/" + genomeSet + "/Cells"))
                {
                    string models = GetDatabasePath() + "/" + species + "/" + genomeSet + "/Cells/" + cellType + "/Models";
                    foreach (string modelSet in GetFolders(models))
                    {
                        settings["Species"] = species;
                        settings["GenomeSet"] = genomeSet;
                        settings["CellType"] = cellType;
                        settings["ModelSet"] = modelSet;
                        List<string> chromosomes = GetAllChromosomes(settings, true);
                        if (chromosomes.Count > 0)
                        {
                            settings["Chromosome"] = chromosomes[0];
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    string GetGenomeSetFolder(Dictionary<string, string> settings, bool fullPath)
    {
        string folder = "/" + settings["Species"] + "/" + settings["GenomeSet"] + "/";
        return fullPath ? GetDatabasePath() + folder : folder;
    }

    string GetCellTypeFolder(Dictionary<string, string> settings, bool fullPath)
    {
        return GetGenomeSetFolder(settings, fullPath) + "Cells/" + settings["CellType"] + "/";
    }

    string GetModelSetFolder(Dictionary<string, string> settings, bool fullPath)
    {
        return GetCellTypeFolder(settings, fullPath) + "Models/" + settings["ModelSet"] + "/";
    }

    string GetChromosomeCode(Dictionary<string, string> settings)
    {
        return Path.GetFileNameWithoutExtension(settings["Chromosome"]);
    }

    // The first <Set>.bed of the genes folder, as GV_GeneVisuals picks it
    string GetGeneSet(string genesFolder)
    {
        if (!Directory.Exists(genesFolder))
        {
            return "";
        }
        string first = Directory.GetFiles(genesFolder, "*.bed").OrderBy(file => file, System.StringComparer.Ordinal).FirstOrDefault();
        return first == null ? "" : Path.GetFileNameWithoutExtension(first);
    }

    List<string> GetFolders(string folder)
    {
        if (!Directory.Exists(folder))
        {
            return new List<string>();
        }
        return Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(name => name, System.StringComparer.Ordinal).ToList();
    }
}
