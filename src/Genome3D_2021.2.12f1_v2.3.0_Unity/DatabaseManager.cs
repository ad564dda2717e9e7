/*
 * Holds scene references to the annotation, sequence and model database components and a log
 * system, and exposes a singleton that is found lazily. It builds storage paths under
 * Application.persistentDataPath. It also derives a default bookmark from the first species,
 * genome set and cell type in the model database, which it reaches through GenomeManager.
 */
using UnityEngine;
using UnityEngine.Networking;

public class DatabaseManager : MonoBehaviour 
{
    [Header("Database")]
    public GB_BEDManager AnnotationsManager;
    public GB_SequenceManager GenesManager;
    public GB_ModelDatabase ModelsManager;
    [Header("LogSystem")]
    public LogSystem LogSystem;

    private static DatabaseManager instance;
    /// <summary>
    /// The first get searches the scene with FindObjectOfType and caches the result. It stays null
    /// if no DatabaseManager exists, and the setter can replace it.
    /// </summary>
    public static DatabaseManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(DatabaseManager)) as DatabaseManager;
            }
            return DatabaseManager.instance;
        }
        set { DatabaseManager.instance = value; }
    }


    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}


    /// <summary>
    /// Every platform branch returns the same folder: persistentDataPath followed by /Genome
    /// Database.
    /// </summary>
    public string GetDatabasePath()
    {
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            return Application.persistentDataPath + "/Genome Database";
            
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return Application.persistentDataPath + "/Genome Database";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return Application.persistentDataPath + "/Genome Database";
        }
        else
        {
            return Application.persistentDataPath + "/Genome Database";
        }
    }

    /// <summary>
    /// Returns persistentDataPath with a trailing slash on every platform, so a file name can be
    /// appended directly.
    /// </summary>
    public string GetResourcePath()
    {
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            return Application.persistentDataPath + "/";

        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return Application.persistentDataPath + "/";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return Application.persistentDataPath + "/";
        }
        else
        {
            return Application.persistentDataPath + "/";
        }
    }

    /// <summary>
    /// Returns at the first cell type reached. For example, species A, set B and cell C give
    /// |A|B|C/Models. Which entry counts as first follows the dictionaries' enumeration order, and
    /// an empty database yields an empty string.
    /// </summary>
    public string GetDefaultBookmark()
    {
        string bookmark = "";
        foreach (string species in GenomeManager.Instance.GB_ManageModelData.modelDatabase.database.Keys)
        {
            foreach (string gs in GenomeManager.Instance.GB_ManageModelData.modelDatabase.database[species].genomeSets.Keys)
            {
                foreach (string cellType in GenomeManager.Instance.GB_ManageModelData.modelDatabase.database[species].genomeSets[gs].cellTypes.Keys)
                {
                    bookmark = "|" + species + "|" + gs + "|" + cellType + "/Models";
                    return bookmark;
                }
            }
        }
        return bookmark;
    }
}
