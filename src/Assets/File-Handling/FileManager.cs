/*
 * Reads and writes text files in currentDirectory, joining names with "/". SaveFile overwrites any
 * existing file, and LoadFile returns null when the file is absent.
 */
using System.IO;
using UnityEngine;

public class FileManager : MonoBehaviour
{
    public string currentDirectory;

    public void SaveFile(string fileName, string content)
    {
        File.WriteAllText(currentDirectory + "/" + fileName, content);
    }

    public string LoadFile(string fileName)
    {
        string path = currentDirectory + "/" + fileName;
        if (File.Exists(path))
        {
            return File.ReadAllText(path);
        }
        else
        {
            return null;
        }
    }

    public string[] GetDirectoryFiles()
    {
        return Directory.GetFiles(currentDirectory);
    }
}
