/*
 * Provides developer actions that write diagnostic values to the LogSystem. They cover the
 * database path from the DatabaseManager singleton, the gene and annotation file lists from
 * CacheDatabase, and Unity's data, persistent data and streaming assets paths.
 */
using UnityEngine;
using UnityEngine.UI;


public class DevManager : MonoBehaviour
{
    public CacheDatabase CacheDatabase;
    public CacheSystem CacheSystem;

    [Header("LogSystem")] 
    public LogSystem LogSystem;

    // Start is called before the first frame update
    void Start()
    {
    
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void GetDatabasePath() 
    {  
        var path = DatabaseManager.Instance.GetDatabasePath(); 
        LogSystem.Log("GetDatabasePath() : " + path);
    }

    public void GetGeneFileList() 
    {  
        // Each entry goes on its own log line, framed by dashed separator lines.
        var fileList = CacheDatabase.GetGeneFileList_Clear(); 
        LogSystem.Log("----------");
        LogSystem.Log("GetGeneFileList() : ");

        for (int i = 0; i < fileList.Count; i++) {
            LogSystem.Log(fileList[i]);
        }
        LogSystem.Log("----------");
        
    }

    public void GetAnnotationsFileList() 
    {  
        var fileList = CacheDatabase.GetAnnotationsFileList_Clear(); 
        LogSystem.Log("----------");
        LogSystem.Log("GetGeneFileList() : ");

        for (int i = 0; i < fileList.Count; i++) {
            LogSystem.Log(fileList[i]);
        }
        LogSystem.Log("----------");
        
    }


    
    public void SaveFile(string path)
    {
    }

    public void ReadFile(string path) 
    {
    }

    
    public void GetFileList() 
    {
    }

    public void GetResourcePath() 
    {   
        LogSystem.Log("dataPath : " + Application.dataPath);
    }

    /// <summary>
    /// persistentDataPath is the root under which DatabaseDownloader.SaveFile writes downloaded
    /// files.
    /// </summary>
    public void GetPersistantDataPath() 
    {   
        LogSystem.Log("persistentDataPath : " + Application.persistentDataPath);
    }

    public void GetStreamingAssetsPath() 
    {   
        LogSystem.Log("streamingAssetsPath : " + Application.streamingAssetsPath);
    }

   
}
