/*
 * Builds a map from disease names to gene names. GetAllGenes reads a BED gene file into Genes, and
 * GetGeneDiseases asks ServerAPI about each gene in turn. AddGeneDiseaseJSON merges one JSON reply
 * into the private dictionary, and SaveDiseaseGeneJSON writes that dictionary to a JSON file
 * beside the gene file. The steps share Genes and DiseasesGenesDict, so genes must be loaded
 * before querying and replies merged before saving.
 */
using LitJson;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GeneDiseaseAPI_GV : SerializedMonoBehaviour
{
    [Header("Server Manager")]
    public ServerAPI_GV ServerAPI;

    public FileSystem_GV FileSystem;

    [Header("DB Genes")]
    public List<string> Genes = new List<string>();

    [Header("Dictionary")]
    private Dictionary<string, List<string>> DiseasesGenesDict = new Dictionary<string, List<string>>();

    private static GeneDiseaseAPI_GV instance;

    /// <summary>
    /// Finds a scene instance with FindObjectOfType on first use and caches it; the setter replaces
    /// the cached one.
    /// </summary>
    public static GeneDiseaseAPI_GV Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(GeneDiseaseAPI_GV)) as GeneDiseaseAPI_GV;
            }

            return instance;
        }
        set
        {
            instance = value;
        }
    }

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void GetAllGenes()
    {
        string filepath = Application.persistentDataPath + "/Genome Database/Human/GRCh38/Genes/hg38_refGene.bed";

        string fileContent = GetFileContent(filepath);

        // A missing file gives empty content and so an empty Genes list.
        Genes = ExtractDataFromFile(fileContent);
        print(fileContent);
    }

    private List<string> ExtractDataFromFile(string data)
    {
        // Only lines with exactly six tab-separated columns count; column 3 is the gene name, and
        // duplicates are dropped by linear search, keeping first-seen order.
        string[] lines = data.Split('\n');
        List<string> list = new List<string>();
        foreach (string line in lines)
        {
            string[] cols = line.Split('\t');
            if (cols.Length == 6)
            {
                string gene = cols[3];
                if (!list.Contains(gene))
                {
                    list.Add(gene);
                }
            }
        }
        return list;
    }

    private string GetFileContent(string file)
    {
        string output = "";
        if (FileSystem.CheckFileExists(file))
        {
            output = FileSystem.GetFileText(file);
        }
        else
        {
            output = "";
        }

        return output;
    }

    public void GetGeneDiseases()
    {
        StartCoroutine(GetGeneDiseases_enum2());
    }

    private IEnumerator GetGeneDiseases_enum2()
    {
        yield return null;

        for (int i = 0; i < Genes.Count; i++)
        {
            // Waiting on RequestInProgress before and after each call keeps one request in flight
            // at a time, provided ServerAPI sets it while a request runs.
            while (ServerAPI.RequestInProgress)
            {
                yield return null;
            }
            print("GetGeneDiseases_enum2 : " + i + " - " + Genes[i]);
            GetGeneDisease(Genes[i]);

            while (ServerAPI.RequestInProgress)
            {
                yield return null;
            }
        }
    }

    private IEnumerator GetGeneDiseases_enum()
    {
        List<string> genes = new List<string>()
        {
            "1-SF",
            "11-BETA-HSD3"
        };

        for (int i = 0; i < genes.Count; i++)
        {
            while (ServerAPI.RequestInProgress)
            {
                yield return null;
            }

            GetGeneDisease(genes[i]);
        }
    }

    private void GetGeneDisease(string gene)
    {
        print("GetGeneDisease : " + gene);
        ServerAPI.get_geneToDiseases(gene);
    }

    public void AddGeneDiseaseJSON(string json)
    {
        print("JSON " + json);
        JsonData data = JsonMapper.ToObject(json);

        print("***" + data["diseases"].Count + "***");
        // An empty diseases array adds nothing.
        if (data["diseases"].Count == 0)
        {
            return;
        }

        // Only the first element of the diseases array is read.
        string gene = data["diseases"][0]["Gene"].ToString();
        string diseaseNames = data["diseases"][0]["DiseaseNames"].ToString();

        print("GENE " + gene);
        print("DISEASE NAMES " + diseaseNames);

        // Strips the first and last characters: "[\"A\",\"B, x\"]" becomes "\"A\",\"B, x\"", which
        // CsvParser splits into two quoted values before their quotes are removed below.
        diseaseNames = diseaseNames.Substring(1, diseaseNames.Length - 2);
        string[] diseases = CsvParser(diseaseNames);

        for (int i = 0; i < diseases.Length; i++)
        {
            diseases[i] = diseases[i].Replace("\"", "");

            // These two checks keep each disease's gene list free of duplicates.
            if (!DiseasesGenesDict.ContainsKey(diseases[i]))
            {
                DiseasesGenesDict.Add(diseases[i], new List<string>());
            }
            if (!DiseasesGenesDict[diseases[i]].Contains(gene))
            {
                DiseasesGenesDict[diseases[i]].Add(gene);
            }
        }
    }

    /// <summary>
    /// Splits on commas outside double quotes. For a,"b,c",d: the comma at index 1 emits "a", the
    /// comma at 4 is inside quotes and skipped, the comma at 7 emits "b,c" with its quotes kept,
    /// and "d" is added after the loop. The last field is added only when the text does not end
    /// with a comma, so empty input gives an empty array.
    /// </summary>
    public string[] CsvParser(string csvText)
    {
        List<string> values = new List<string>();
        int index = -1;
        bool open = false;

        for (int i = 0; i < csvText.Length; i++)
        {
            char ch = csvText[i];

            switch (ch)
            {
                case '"':
                    open = !open;
                    break;

                case ',':
                    if (!open)
                    {
                        values.Add(csvText.Substring(index + 1, i - (index + 1)).Trim(' ', ','));
                        index = i;
                    }
                    break;
            }
        }

        if (index != csvText.Length - 1)
        {
            values.Add(csvText.Substring(index + 1).Trim());
        }

        return values.ToArray();
    }

    public void SaveDiseaseGeneJSON()
    {
        // Overwrites any earlier export at this fixed path.
        StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/Genome Database/Human/GRCh38/Genes/ExportDiseaseGeneJSON.json", false);

        writer.WriteLine("{");
        writer.WriteLine("\"DiseaseGenes\" : {");
        int i = 0;
        foreach (KeyValuePair<string, List<string>> kvpair in DiseasesGenesDict)
        {
            string key = kvpair.Key;
            string _genes = string.Join(",", kvpair.Value);

            string genes = "";
            List<string> list = new List<string>();
            print("TEST123 " + kvpair.Value.Count);
            for (int j = 0; j < kvpair.Value.Count; j++)
            {
                list.Add("\"" + kvpair.Value[j] + "\"");
            }
            genes = string.Join(",", list);
            // The counter adds a comma after every entry except the last, keeping the object valid
            // JSON.
            writer.WriteLine("\"" + key + "\"" + " : [" + genes + "]" + (i < DiseasesGenesDict.Count - 1 ? "," : ""));

            i++;
        }
        writer.WriteLine("}");
        writer.WriteLine("}");
        writer.Close();
    }
}
