/*
 * Builds a text list of matching diseases for each gene BED file in the hg38 refGene folder under
 * the persistent Genome Database. Setup_enum runs the steps in order with 0.1 s pauses: it loads
 * disease names from FullDiseaseSetFile, lists the .bed files, then processes one file per pause.
 * A disease's ID is its 1-based position in FullDiseaseSet, and that ID selects a JSON resource
 * holding its genes. A disease is listed for a file when the two share any gene name. Results are
 * written beside each source file as its path plus ".txt".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using LitJson;
using System.Linq;

public class DiseaseGeneDatabase_GV : MonoBehaviour
{
    [Header("File System")]
    public FileSystem_GV FileSystem;

    [Header("Database")]
    public Database_GV Database;

    [Header("Step #1")]
    public List<string> FullDiseaseSet = new List<string>();
    public TextAsset FullDiseaseSetFile;

    [Header("Step #2")]
    public List<string> GenesetFileList = new List<string>();

    public List<string> DiseaseListCleaned;

    // Start is called before the first frame update
    void Start()
    {
        Setup();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Setup()
    {
        StartCoroutine(Setup_enum());
    }
    IEnumerator Setup_enum()
    {
        // The disease set and the file list must both be filled before GetAllGeneSetDiseases reads
        // them.
        SetupFullDiseaseSet();
        yield return new WaitForSeconds(0.1f);
        GetAllGeneFiles();
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(GetAllGeneSetDiseases());
    }

    void SetupFullDiseaseSet()
    {
        FullDiseaseSet = GetFullDiseaseSet();
    }
    List<string> GetFullDiseaseSet()
    {
        // One entry per line. An empty last line still becomes an entry with its own ID.
        return new List<string>(FullDiseaseSetFile.text.Split('\n'));
    }
    void GetAllGeneFiles()
    {
        string folder = Application.persistentDataPath + "/Genome Database";
        // If this folder is missing, DirectoryInfo.GetFiles throws and the remaining steps never
        // run.
        GenesetFileList = GetGeneFileList(folder + "/Human/GRCh38/Genes/hg38_refGene/");
    }
    List<string> GetGeneFileList(string geneFileFolder)
    {
        string pattern = "*.bed";

        List<string> MyFiles = new List<string>();

        DirectoryInfo d = new DirectoryInfo(geneFileFolder);

        foreach (var file in d.GetFiles(pattern))
        {
            // Full paths are kept, so the output files land in the same folder as their sources.
            MyFiles.Add(file.FullName);
        }

        return MyFiles;
    }

    IEnumerator GetAllGeneSetDiseases()
    {
        // Handles one file per 0.1 s pause, writing its result before moving to the next.
        for (int i = 0; i < GenesetFileList.Count; i++)
        {
            print(GenesetFileList[i]);
            string geneFile = GenesetFileList[i];
            List<string> geneSetDiseasaes = GetGeneSetDiseases(geneFile);
            string diseasePath = GetGeneChromosomeDiseaseSetFilePath(geneFile);
            SaveGeneChromosomeDiseaseSet(diseasePath, geneSetDiseasaes);
            print("geneSetDiseasaes : " + geneSetDiseasaes.Count + " - " + geneFile);
            yield return new WaitForSeconds(0.1f);
        }
    }

    List<string> GetGeneSetDiseases(string filepath)
    {

        List<string> GenesetList = GetGenes(filepath);

        List<string> diseaseSetHits = new List<string>();

        // Loads one gene resource per disease for each file, so the work grows with the product of
        // files and diseases.
        for (int diseseIndex = 0; diseseIndex < FullDiseaseSet.Count; diseseIndex++)
        {
            int id = GetDiseaseID(FullDiseaseSet[diseseIndex]);
            // GetDiseaseID returns 0 for a name not in the set, and those names are skipped.
            if (id > 0)
            {
                List<string> dgenes = GetDiseaseGenes(id);
                // Any single shared gene name counts as a hit, and the disease is added once.
                bool hit = GenesetList.Intersect(dgenes).Any();
                if (hit)
                {
                    
                    diseaseSetHits.Add(GetDiseaseName(id));
                }
            }
        }

        return diseaseSetHits;
    }
    /// <summary>
    /// Takes the gene names from the fourth column of each BED line, keeping the first occurrence
    /// only.
    /// </summary>
    List<string> GetGenes(string file)
    {
        List<string> geneDiseasesSet = new List<string>();
        string[] lines = GetDiseaseFile(file).Split('\n');
        for (int l = 0; l < lines.Length; l++)
        {
            string[] segs = lines[l].Split('\t');
            // Only lines with exactly 6 tab-separated fields are read. Example:
            // "chr1\t100\t200\tGENE1\t0\t+" yields "GENE1". Other lines are ignored.
            if (segs.Length == 6)
            {
                lines[l] = segs[3];
                string gene = lines[l];
                if (!geneDiseasesSet.Contains(lines[l]))
                {
                    geneDiseasesSet.Add(gene);
                    print(gene);
                }
            }
        }
        return geneDiseasesSet;
    }

    string GetGeneChromosomeDiseaseSetFilePath(string filepath)
    {
        // Example: ".../hg38_refGene/chr1.bed" becomes ".../hg38_refGene/chr1.bed.txt".
        return filepath + ".txt";
    }

    void SaveGeneChromosomeDiseaseSet(string filepath, List<string> geneSetDiseasaes)
    {
        string path = (string.Concat(Application.persistentDataPath, "/Genome Database/testfile.csv"));

        // Overwrites the file with one disease name per line. An empty hit list leaves an empty
        // file.
        File.WriteAllLines(filepath, geneSetDiseasaes);
    }


    public int GetDiseaseID(string disease)
    {
        // IndexOf is -1 when the name is absent, so the ID is 0. The first entry gets ID 1.
        return FullDiseaseSet.IndexOf(disease) +1;
    }
    public string GetDiseaseName(int id)
    {
        // Reverses GetDiseaseID. An ID of 0 or above the set size throws.
        return FullDiseaseSet[id -1];
    }


    string GetDiseaseFile(string file)
    {
        return GetDatabaseFileText(file);
    }
    string GetDatabaseFileText(string file)
    {
        return FileSystem.GetFileText(file);
    }

    /// <summary>
    /// Same parsing and de-duplication as GetGenes, without printing each gene.
    /// </summary>
    List<string> GetGeneDiseases(string file)
    {
        List<string> geneDiseasesSet = new List<string>();
        string[] lines = GetDiseaseFile(file).Split('\n');
        for (int l = 0; l < lines.Length; l++)
        {
            string[] segs = lines[l].Split('\t');
            if (segs.Length == 6)
            {
                lines[l] = segs[3];
                string gene = lines[l];
                if (!geneDiseasesSet.Contains(lines[l]))
                {
                    geneDiseasesSet.Add(gene);
                }
            }
        }
        return geneDiseasesSet;
    }
    public string GetGeneFile()
    {
        return "";
    }
    void CleanDiseaseList(List<string> diseaseList)
    {
    }

    List<string> GetDiseaseGenes(int diseaseId)
    {
        print("<b>[DiseaseGeneDatabase_GV][GetDiseaseGenes]: </b> - diseaseId: " + diseaseId);
        LogSystem.Instance.Log("<b>[DiseaseGeneDatabase_GV][GetDiseaseGenes]: </b> - diseaseId: " + diseaseId);
        List<string> diseaseGenes = new List<string>();

        string filepath = "DiseaseGenesDB_JSON/";
        string assetPath = Application.persistentDataPath+"/DiseaseGenesDB_JSON";
        string filename = diseaseId.ToString() + ".json";
        string file_url = assetPath + filename;

        // Loads the TextAsset at Resources path "DiseaseGenesDB_JSON/<id>". If it is missing, the
        // result is null and reading .text throws.
        TextAsset diseaseGeneJson = Resources.Load(filepath + diseaseId) as TextAsset;
        JsonData data = JsonMapper.ToObject(diseaseGeneJson.text);
        diseaseGenes = new List<string>();
        // Reads the genes from the JSON's first element, turning each of its items into a
        // gene-name string.
        for (int gene = 0; gene < data[0].Count; gene++)
        {
            string geneName = data[0][gene].ToString();
            diseaseGenes.Add(geneName);
        }

        return diseaseGenes;
    }
}
