/*
 * Scans the genome database folder under the persistent data path and writes JSON index files
 * describing it. GenerateDatabaseDataset lists every data file by relative path and writes one
 * dataset file. That file combines a shared header, those paths and the .json files already
 * present in the export "Databases" folder. GenerateDatabaseDatasubsets runs a coroutine that
 * sorts the same file list into model, gene and annotation sets by folder layout, and links each
 * model set to gene and annotation sets of the same species and genome set (and, for annotations,
 * cell type). It then writes one JSON file per model set. Both entry points rely on Start having
 * filled DatabasePath and DestinationPath, and all JSON is built by string concatenation.
 */
using LitJson;
using SimpleFileBrowser;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

public class DatabaseToJson_GV : MonoBehaviour
{
    [Header("Database Set Name")]
    public string Version = "1.0.1";

    private string ServerPath = "http://3dgv.example/";
    private string APIPath = "http://3dgv.example/api/";

    /// <summary>
    /// Folder under the export root where per-model-set files are written and from which
    /// GenerateDatabaseDataset collects subset references.
    /// </summary>
    private string DestinationPath_Database = "Databases";
    private string DatabasePath;
    private string DestinationPath;
    /// <summary>
    /// When true, GetBody writes only local_path for each entry; GenerateDatabaseDataset always
    /// sets it true before building the body.
    /// </summary>
    private bool HideFullPath;

    [Header("Database List(s)")]
    public List<string> DatabaseList = new List<string>();

    /// <summary>
    /// Relative paths of .json files found in the export "Databases" folder; becomes the
    /// "Databases" array.
    /// </summary>
    public List<string> DatabasesList = new List<string>();

    [Header("LogSystem")]
    public LogSystem LogSystem;

    // Start is called before the first frame update
    private void Start()
    {
        // Both paths must be set before either entry point runs, since the scans and the subset
        // writes read these fields.
        DatabasePath = GetDatabasePath();
        DestinationPath = GetDestinationPath();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void GenerateDatabaseDataset()
    {
        HideFullPath = true;
        // The export folder lies under the database root, so .json files from earlier exports are
        // also picked up by this scan.
        DatabaseList = GetFilesRelativePaths(DatabasePath, new string[] { ".txt", ".csv", ".bed", ".json" });


        // Only subset files present at this moment are referenced, so GenerateDatabaseDatasubsets
        // must already have written them for them to appear in the dataset.
        DatabasesList = GetFilesRelativePaths(GetDestinationPath() + "/" + DestinationPath_Database, new string[] { ".json" });

        GetFullJSON_DatabaseSet();
    }

    public void GenerateDatabaseDatasubsets()
    {
        GenerateModelsJSON();
    }

    private void GetFullJSON_DatabaseSet()
    {
        string header = GetHeader();
        string body = GetBody();
        string databaseSubsetsReferences = GetDatabaseSubsets();
        string json = GetFullJSON(header, body, databaseSubsetsReferences);

        // Written to DestinationPath/Database/Version.json, a different folder from the
        // "Databases" folder that holds subset files.
        SaveJson(json);
    }

    private string GetHeader()
    {
        // One JSON object shared by the dataset file and every subset file; database_path is the
        // API path plus "databases/" plus Version.
        string output = "{" +
                    "\"version\" :  \"" + Version + "\"" +
                    "," +
                    "\"server_path\" : " +
                    "\"" + ServerPath + "\"" +
                    "," +
                    "\"api_path\" : " +
                    "\"" + APIPath + "\"" +
                   "," +
                    "\"database_path\" : " +
                    "\"" + APIPath + "databases/" + Version + "\"" +
                   "," +
                    "\"api_version\" : " +
                    "\"" + 1.01 + "\"" +
                    "}";
        return output;
    }

    private string GetBody()
    {
        List<string> list = new List<string>();
        for (int j = 0; j < DatabaseList.Count; j++)
        {
            string data = "";
            if (HideFullPath == false)
            {
                // With HideFullPath false, each entry also gets a full_path prefixed by the API
                // path and Version.
                data = "{\"full_path\" : \"" + APIPath + "/databases/" + Version + "/" + JsonText(DatabaseList[j]) +
                    "\"" + ",\"local_path\" : \"" + JsonText(DatabaseList[j]) + "\"" + "}";
            }
            else
            {
                data = "{\"local_path\" : \"" + JsonText(DatabaseList[j]) + "\"" + "}";
            }

            list.Add(data);
        }

        // Entries are comma-joined without brackets; GetFullJSON supplies the enclosing array, so
        // an empty list yields "[]".
        string output = string.Join(",", list);
        return output;
    }

    private string GetDatabaseSubsets()
    {
        List<string> list = new List<string>();
        for (int j = 0; j < DatabasesList.Count; j++)
        {
            string data = "";
            data = "{\"local_path\" : \"" + JsonText(DatabasesList[j]) + "\"" + "}";

            list.Add(data);
        }

        string output = string.Join(",", list);
        return output;
    }

    private string GetFullJSON(string header, string body, string databaseSubsetsReferences)
    {
        // Resulting shape: {"Info":[header],"Database":[...],"Databases":[...]}.
        string output = "{" +
            "\"Info\": " + "[" + header + "]" + "," +
            "\"Database\": " + "[" + body + "]" + "," +
            "\"Databases\": " + "[" + databaseSubsetsReferences + "]" +
            "}";
        return output;
    }

    private void GenerateModelsJSON()
    {
        StartCoroutine(GetAllGenomeDB_enum());
    }

    private string GetFullJSON(string header, string modelsJson, string genesJson, string annotationsJson)
    {
        // Unlike the dataset overload, Models, Genes and Annotations are objects whose members are
        // "key":[...] pairs produced by the set JSON builders.
        string output = "{" +
            "\"Info\": " + "[" + header + "]" + "," +
            "\"Models\": " + "{" + modelsJson + "}" + "," +
            "\"Genes\": " + "{" + genesJson + "}" + "," +
            "\"Annotations\": " + "{" + annotationsJson + "}" +
            "}";
        return output;
    }

    /// <summary>
    /// The file list is read once and reused by every stage. Each stage runs synchronously within
    /// one frame; the ten-second waits only delay the next stage in scaled game time, so a time
    /// scale of zero stalls the coroutine.
    /// </summary>
    IEnumerator GetAllGenomeDB_enum()
    {
        print("***GetFilesRelativePaths");
        List<string> fullDatabaseList = GetFilesRelativePaths(DatabasePath, new string[] { ".txt", ".csv", ".bed", ".json" });
        yield return new WaitForSeconds(10);

        print("***GetAllModelSets");
        print("***fullDatabaseList : " + fullDatabaseList.Count);
        Dictionary<string, List<string>> modelSets = GetAllModelSets(fullDatabaseList);
        yield return new WaitForSeconds(10);

        print("***GetAllGeneSets");
        Dictionary<string, List<string>> geneSets = GetAllGeneSets(fullDatabaseList);
        yield return new WaitForSeconds(10);

        print("***GetAllAnnotationSets");
        Dictionary<string, List<string>> annotationSets = GetAllAnnotationSets(fullDatabaseList);
        yield return new WaitForSeconds(10);

        print("***LinkModelsAnnotationsGenesSets");
        Dictionary<string, Dictionary<string, List<string>>>
           linkedModelGenesAnnotationSets = LinkModelsAnnotationsGenesSets(modelSets, geneSets, annotationSets);
        yield return new WaitForSeconds(10);

        print("***GenerateModelGenesAnnotationsFilesJSON");
        GenerateModelGenesAnnotationsFilesJSON(linkedModelGenesAnnotationSets, modelSets, geneSets, annotationSets);
    }

    //ModelSet, DatasetPath
    private Dictionary<string, List<string>> GetAllModelSets(List<string> databaseList)
    {
        Dictionary<string, List<string>> modelSets = new Dictionary<string, List<string>>();
        Debug.Log("GetAllModelSets()");
        Debug.Log("Count databaseList : " + databaseList.Count);
        // Records whose parsed Type is not "Model" are skipped; set keys drop the file extension,
        // so files differing only by extension share one set.
        foreach (string databaseRecord in databaseList)
        {
            print("GetAllModelSets databaseRecord : " + databaseRecord);
            Dictionary<string, string> databaseMeta = ParseDatabaseRecord(databaseRecord);
            if (databaseMeta["Type"] == "Model")
            {
                string modelSetKey = databaseMeta["ModelSetKey"];
                if (!modelSets.ContainsKey(modelSetKey))
                {
                    // When a model set is first seen, its list starts with the cell-type .json
                    // path, so that path is always the first local_path written for the set;
                    // record paths follow in scan order.
                    modelSets.Add(modelSetKey, new List<string>());
                    modelSets[modelSetKey].Add(GetCellTypeJsonFile(modelSetKey));
                }
                modelSets[modelSetKey].Add(databaseRecord);
                Debug.Log("GetFilesRelativePaths " + modelSetKey + " " + databaseRecord);
            }
        }
        Debug.Log("Count " + modelSets.Count);
        return modelSets;
    }

    //"/Homo sapiens/GRCh38/Models/ENCODE_hg38/Introns"
    private string GetCellTypeJsonFile(string key)
    {
        // For a key "/S/G/x/C/Models/f", the split gives ["", "S", "G", "x", "C", "Models", "f"],
        // and the result is "/S/G/x/C/C.json": the cell-type folder name reused as the file name.
        string[] keywords = key.Split('/');
        string[] _key = { "", keywords[1], keywords[2], keywords[3], keywords[4], keywords[4] + ".json" };

        return "/" + _key[1] + "/" + _key[2] + "/" + _key[3] + "/" + _key[4] + "/" + _key[4] + ".json";
    }

    //ModelSet, DatasetPath
    private Dictionary<string, List<string>> GetAllGeneSets(List<string> databaseList)
    {
        Dictionary<string, List<string>> geneSets = new Dictionary<string, List<string>>();

        print("GetAllGeneSets()");
        foreach (string databaseRecord in databaseList)
        {
            Dictionary<string, string> databaseMeta = ParseDatabaseRecord(databaseRecord);
            // Same grouping as GetAllModelSets, except no cell-type file is prepended to a set.
            if (databaseMeta["Type"] == "Gene")
            {
                string geneSetKey = databaseMeta["GeneSetKey"];
                if (!geneSets.ContainsKey(geneSetKey))
                {
                    geneSets.Add(geneSetKey, new List<string>());
                }
                geneSets[geneSetKey].Add(databaseRecord);
                Debug.Log("GetAllGeneSets " + databaseRecord);
            }
        }
        print("Count " + geneSets.Count);
        return geneSets;
    }

    //ModelSet, DatasetPath
    private Dictionary<string, List<string>> GetAllAnnotationSets(List<string> databaseList)
    {
        Dictionary<string, List<string>> annotationSets = new Dictionary<string, List<string>>();

        print("GetAllAnnotationSets()");
        foreach (string databaseRecord in databaseList)
        {
            Dictionary<string, string> databaseMeta = ParseDatabaseRecord(databaseRecord);
            if (databaseMeta["Type"] == "Annotation")
            {
                string annotationSetKey = databaseMeta["AnnotationSetKey"];
                if (!annotationSets.ContainsKey(annotationSetKey))
                {
                    annotationSets.Add(annotationSetKey, new List<string>());
                }
                annotationSets[annotationSetKey].Add(databaseRecord);
                Debug.Log("GetAllAnnotationSets " + databaseRecord);
            }
        }
        print("Count " + annotationSets.Count);
        return annotationSets;
    }

    /// <summary>
    /// Builds and writes one subset file per linked model key; modelSets[kvpair.Key] always exists
    /// because the linked keys come from modelSets.
    /// </summary>
    private void GenerateModelGenesAnnotationsFilesJSON(Dictionary<string, Dictionary<string, List<string>>>
         linkedModelGenesAnnotationSets,
        Dictionary<string, List<string>> modelSets, Dictionary<string, List<string>> geneSets, Dictionary<string, List<string>> annotationSets)
    {
        print("GenerateModelGenesAnnotationsFilesJSON()");
        foreach (KeyValuePair<string, Dictionary<string, List<string>>> kvpair in linkedModelGenesAnnotationSets)
        {
            string json = "";
            string header = GetHeader();
            string jsonModels = GetModelSetJSON(kvpair.Key, modelSets[kvpair.Key]);
            string jsonGenes = GetGeneSetJSON(linkedModelGenesAnnotationSets[kvpair.Key]["Genes"], geneSets);
            string jsonAnnotations = GetAnnotationSetJSON(linkedModelGenesAnnotationSets[kvpair.Key]["Annotations"], annotationSets);
            json = GetFullJSON(header, jsonModels, jsonGenes, jsonAnnotations);

            string filepath = kvpair.Key + ".json";
            // For example, "/S/G/x/C/Models/f.json" becomes "_S_G_x_C_Models_f.json", flattening
            // the whole key into one file name in the Databases folder.
            filepath = filepath.Replace('/', '_');
            string path = DestinationPath + "/" + DestinationPath_Database + "/" + filepath;
            print("filepath " + path);
            print("fullJson " + json);
            SaveFile(path, json);
        }
        print("Count " + linkedModelGenesAnnotationSets.Count);
    }

    private string GetModelSetJSON(string key, List<string> modelSets)
    {
        List<string> list = new List<string>();
        string output = "";

        // Produces a single "key":[{"local_path":...},...] member for the Models object.
        string startSection = "\"" + JsonText(key) + "\":" + "[";
        foreach (string path in modelSets)
        {
            string data = "";
            data = "{\"local_path\" : \"" + JsonText(path) + "\"" + "}";

            list.Add(data);
        }
        string endSection = "]";
        output = string.Join(",", list);
        output = startSection + output + endSection;
        return output;
    }

    private string GetGeneSetJSON(List<string> geneSetKeys, Dictionary<string, List<string>> geneSets)
    {
        List<string> list = new List<string>();
        string output = "";

        foreach (string geneSetkey in geneSetKeys)
        {
            // output is reset for each key, so each key becomes one "key" : [...] member; members
            // are comma-joined for the Genes object, and an empty key list gives an empty object.
            output = "\"" + JsonText(geneSetkey) + "\" : [";
            List<string> _list = new List<string>();
            // Every key here came from geneSets during linking, so this lookup finds it.
            foreach (string geneFile in geneSets[geneSetkey])
            {
                string data = "{\"local_path\" : \"" + JsonText(geneFile) + "\"" + "}";
                _list.Add(data);
            }

            string _output = string.Join(",", _list);
            output += _output;

            output += "]";

            list.Add(output);
        }

        return string.Join(",", list);
    }

    private string GetAnnotationSetJSON(List<string> annotationSetKeys, Dictionary<string, List<string>> annotationSets)
    {
        List<string> list = new List<string>();
        string output = "";

        foreach (string annotationSetKey in annotationSetKeys)
        {
            // Same layout as GetGeneSetJSON, applied to annotation sets.
            output = "\"" + JsonText(annotationSetKey) + "\" : [";
            List<string> _list = new List<string>();
            foreach (string annotationFile in annotationSets[annotationSetKey])
            {
                string data = "{\"local_path\" : \"" + JsonText(annotationFile) + "\"" + "}";
                _list.Add(data);
            }

            string _output = string.Join(",", _list);
            output += _output;

            output += "]";

            list.Add(output);
        }

        return string.Join(",", list);
    }

    private Dictionary<string, Dictionary<string, List<string>>> LinkModelsAnnotationsGenesSets
        (
        Dictionary<string, List<string>> modelSets,
        Dictionary<string, List<string>> geneSets,
        Dictionary<string, List<string>> annotationSets)
    {
        // LogSystem must be assigned before the coroutine reaches this stage.
        LogSystem.Log("<b>LINK MODELS GENES ANNOTATIONS</b>");

        Dictionary<string, Dictionary<string, List<string>>> output = new Dictionary<string, Dictionary<string, List<string>>>();
        foreach (KeyValuePair<string, List<string>> kvpairModels in modelSets)
        {
            string keyModel = kvpairModels.Key;
            // Every model set gets both lists, even when empty, so later lookups of "Genes" and
            // "Annotations" always find them.
            output.Add(keyModel, new Dictionary<string, List<string>>());
            output[keyModel].Add("Genes", new List<string>());
            output[keyModel].Add("Annotations", new List<string>());

            // Each model key is compared with every gene and annotation key, so the cost grows
            // with models times (genes + annotations).
            foreach (KeyValuePair<string, List<string>> kvpairGenes in geneSets)
            {
                if (CheckModelGeneAnnotationCompatibility("model/gene", keyModel, kvpairGenes.Key))
                {
                    output[keyModel]["Genes"].Add(kvpairGenes.Key);
                    Debug.Log("LinkModelsAnnotationsGenesSets : " + keyModel + " - " + kvpairGenes.Key);
                }
            }

            foreach (KeyValuePair<string, List<string>> kvpairAnnotations in annotationSets)
            {
                if (CheckModelGeneAnnotationCompatibility("model/annotation", keyModel, kvpairAnnotations.Key))
                {
                    output[keyModel]["Annotations"].Add(kvpairAnnotations.Key);
                    Debug.Log("LinkModelsAnnotationsGenesSets : " + keyModel + " - " + kvpairAnnotations.Key);
                }
            }
        }

        return output;
    }

    /// <summary>
    /// Keys are reparsed with ParseDatabaseRecord: a model key splits into seven parts and a gene
    /// key into four, so they land in the Models and Genes branches. Gene sets match on species and
    /// genome set, annotation sets must also share the cell-type folder, and any other association
    /// type returns false.
    /// </summary>
    private bool CheckModelGeneAnnotationCompatibility(string associationType, string key1, string key2)
    {
        bool condition = false;
        if (associationType == "model/gene")
        {
            Dictionary<string, string> kvpairModel = ParseDatabaseRecord(key1);
            Dictionary<string, string> kvpairGene = ParseDatabaseRecord(key2);
            if ((kvpairModel["Species"] == kvpairGene["Species"]) && (kvpairModel["GenomeSet"] == kvpairGene["GenomeSet"]))
            {
                condition = true;
            }
        }
        else if (associationType == "model/annotation")
        {
            Dictionary<string, string> kvpairModel = ParseDatabaseRecord(key1);
            Dictionary<string, string> kvpairAnn = ParseDatabaseRecord(key2);
            if ((kvpairModel["Species"] == kvpairAnn["Species"]) && (kvpairModel["GenomeSet"] == kvpairAnn["GenomeSet"])
                && (kvpairModel["CellType"] == kvpairAnn["CellType"]))
            {
                condition = true;
            }
        }
        return condition;
    }

    /// <summary>
    /// Splits a relative path or set key on '/'; with the leading slash, part 0 is empty, part 1 is
    /// the species, part 2 the genome set and part 4 the cell type. The Models test runs first, so
    /// a path with Models in part 5 is a model even if part 3 is Genes.
    /// </summary>
    private Dictionary<string, string> ParseDatabaseRecord(string key)
    {
        Dictionary<string, string> output = new Dictionary<string, string>();

        string[] keywords = key.Split('/');
        if (keywords.Length >= 6 && keywords[5] == "Models")
        {
            output.Add("Type", "Model");
            output.Add("Species", keywords[1]);
            output.Add("GenomeSet", keywords[2]);
            output.Add("CellType", keywords[4]);

            // Part 6 is the file name; dropping its extension makes the set key name the file
            // stem.
            string file = keywords[6];
            file = System.IO.Path.GetFileNameWithoutExtension(file);
            output.Add("ModelSet", file);

            string key_ = "/" + keywords[1] + "/" + keywords[2] + "/" + keywords[3] + "/" + keywords[4] + "/" + keywords[5] +
                "/" + file;
            output.Add("ModelSetKey", key_);
        }
        else if (keywords.Length >= 6 && keywords[5] == "Annotations")
        {
            output.Add("Type", "Annotation");
            output.Add("Species", keywords[1]);
            output.Add("GenomeSet", keywords[2]);
            output.Add("CellType", keywords[4]);

            string file = keywords[6];
            file = System.IO.Path.GetFileNameWithoutExtension(file);
            output.Add("AnnotationSet", file);

            string key_ = "/" + keywords[1] + "/" + keywords[2] + "/" + keywords[3] + "/" + keywords[4] + "/" + keywords[5] +
                "/" + file;
            output.Add("AnnotationSetKey", key_);
        }
        else if (keywords.Length >= 4 && keywords[3] == "Genes")
        {
            output.Add("Type", "Gene");
            output.Add("Species", keywords[1]);
            output.Add("GenomeSet", keywords[2]);

            string file = keywords[4];
            file = System.IO.Path.GetFileNameWithoutExtension(file);
            output.Add("GeneSet", file);

            // Gene paths are shorter: "/S/G/Genes/f.bed" gives set key "/S/G/Genes/f".
            string key_ = "/" + keywords[1] + "/" + keywords[2] + "/" + keywords[3] + "/" + file;
            output.Add("GeneSetKey", key_);
        }
        else
        {
            // Anything else is typed Json and ignored by all three set builders;
            // ElementAtOrDefault yields null for missing parts.
            output.Add("Type", "Json");
            output.Add("Species", keywords.ElementAtOrDefault(1));
            output.Add("GenomeSet", keywords.ElementAtOrDefault(2));
            output.Add("ExperimentMeta", key);
        }

        return output;
    }

    private string GetDatabasePath()
    {
        return Application.persistentDataPath + "/Genome Database";
    }

    private string GetDestinationPath()
    {
        return GetDatabasePath() + "/ExportJSON/";
    }

    private List<string> GetFilesRelativePaths(string rootPath, string[] extensions)
    {
        System.Func<string, string> convertoRelativePath = delegate (string path)
        {
            // Replace removes the root wherever it appears, leaving each path starting from the
            // separator after the root.
            return path.Replace(rootPath, "");
        };

        List<string> filesPaths = new List<string>();

        // Directories are listed too, but only entries whose extension exactly matches one in the
        // list are kept; the match is case-sensitive, so ".TXT" is skipped.
        foreach (string path in Directory.GetFileSystemEntries(rootPath, "*", SearchOption.AllDirectories).Select(convertoRelativePath))
        {
            string extension = System.IO.Path.GetExtension(path);
            if (extensions.Contains(extension))
            {
                filesPaths.Add(path);
                Debug.Log("GetFilesRelativePaths " + filesPaths.Count + " : " + path);
            }
        }

        return filesPaths;
    }

    // A path as the text of a JSON string: its backslashes and quotes escaped
    private string JsonText(string text)
    {
        return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }

    private void SaveJson(string json)
    {
        string filename = Version + ".json";
        string path = DestinationPath + "/Database/" + filename;
        SaveFile(path, json);
    }

    private void SaveFile(string filepath, string text)
    {
        // Creates the target folder if missing, then overwrites any existing file.
        string dirPath = System.IO.Path.GetDirectoryName(filepath);
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
        StreamWriter writer = new StreamWriter(filepath, false);
        writer.Write(text);
        writer.Close();
    }
}
