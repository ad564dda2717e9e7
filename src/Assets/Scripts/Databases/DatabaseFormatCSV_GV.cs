/*
 * Inspector-set locations and state for turning a CSV export into a database folder: the source
 * CSV, the target folder, and import folders for models and annotations. CSVHeader and CSVData
 * hold parsed CSV content.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;


public class DatabaseFormatCSV_GV : MonoBehaviour
{
    [Header("CSV File")]
    public string FilePathCSV = "/Users/user/Desktop/GenomeDatabaseExport/Database.csv";

    [Header("Target Folder - Database")]
    public string TargetFolder = "/Users/user/Desktop/GenomeDatabaseExport/Genome Database/";

    [Header("IMPORT FOLDER - Models / Annotations")]
    public string ModelsImportPath = "/Users/user/Desktop/GenomeDatabaseExport/IMPORTS/MODELS_IMPORTS/";
    public string AnnotationsImportPath = "/Users/user/Desktop/GenomeDatabaseExport/IMPORTS/ANNOTATIONS_IMPORTS/";
    public string AnnotationsImportPath2 = "/Users/user/Desktop/GenomeDatabaseExport/IMPORTS/ANNOTATIONS_IMPORTS2/";

    [Header("CSV File Dictionary")]
    public List<string> CSVHeader = new List<string>();
    /// <summary>
    /// Unity does not serialize Dictionary fields, so this starts empty on every run whatever the
    /// Inspector shows.
    /// </summary>
    public Dictionary<string, List<string>> CSVData = new Dictionary<string, List<string>>();


    /// <summary>
    /// Private and without SerializeField, so the Inspector neither shows nor saves this value.
    /// </summary>
    bool AppendChrToBEDFiles = true;

    public bool EnableSecondaryAnnotationsAB = true;
}
