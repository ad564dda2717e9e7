using System.IO;
using UnityEngine;

// Reads the app's data files (databases, disease search files) by their full path
public class FileSystem_GV : MonoBehaviour
{
    public bool CheckFileExists(string path)
    {
        return File.Exists(path);
    }

    public string GetFileText(string path)
    {
        return File.ReadAllText(path);
    }
}
