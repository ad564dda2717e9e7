/*
 * Test actions for file access. They read a text file from StreamingAssets either directly or
 * through UnityWebRequest, and write or read a timestamped file in the persistent data folder.
 * Output goes to the Unity console and to a LogSystem.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class MelodyTest : MonoBehaviour
{
    private string dataPath;
    private string fileName = "TestTestTest.txt";
    private Text textObjectFirst, textObjectSecond, textObjectThird;

    [Header("LogSystem")]
    public LogSystem LogSystem;

    void Start()
    {
    }

    public void readEditorIos()
    {
        dataPath = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
        // Direct File access works only where streamingAssetsPath is an ordinary folder; otherwise
        // this check fails and the missing-file branch runs.
        if (System.IO.File.Exists(dataPath))
        {
            LogSystem.Log("The file exists on Editor");
            System.IO.StreamReader reader = new System.IO.StreamReader(dataPath);

            string readInText = reader.ReadToEnd();
            LogSystem.Log(readInText);
            reader.Close();
        }
        else
        {
            LogSystem.Log("The file doesn\'t exist.");
        }
    }

    public void readAndroid()
    {
        dataPath = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);

        UnityWebRequest webRequest = UnityWebRequest.Get(dataPath);
        webRequest.SendWebRequest();
        // The empty loop blocks the calling frame until the request completes, and the text is
        // then decoded from the raw bytes as UTF-8.
        while (!webRequest.isDone)
        {
        }
        string fileContents = System.Text.Encoding.UTF8.GetString(webRequest.downloadHandler.data);
    }

    public void writeToPersistentDataPath()
    {
        // Combine with a single argument returns it unchanged, so the path is the persistent
        // folder plus "/newFile.txt", the same file readToPersistentDataPath reads.
        dataPath = System.IO.Path.Combine(Application.persistentDataPath + "/newFile.txt");

        if (System.IO.File.Exists(dataPath))
        {
            Debug.Log("The file already exists, override existing text");
            // WriteAllText replaces the whole content and adds no line break, while the new-file
            // branch writes one line with WriteLine.
            System.IO.File.WriteAllText(dataPath,
                "text that is added to the file and overrides the previous text" +
                System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
        }
        else
        {
            System.IO.StreamWriter writer = System.IO.File.CreateText(dataPath);
            writer.WriteLine("text that is added into the new file" +
                             System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
            writer.Close();
        }
    }

    public void readToPersistentDataPath()
    {
        dataPath = System.IO.Path.Combine(Application.persistentDataPath + "/newFile.txt");

        if (System.IO.File.Exists(dataPath))
        {
            System.IO.StreamReader reader = new System.IO.StreamReader(dataPath);

            string readInText = reader.ReadToEnd();
            Debug.Log(readInText);
            LogSystem.Log(readInText);
            reader.Close();
        }
        else
        {
            LogSystem.Log("No File Exists");
        }
    }
}
