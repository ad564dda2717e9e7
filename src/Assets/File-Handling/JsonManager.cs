/*
 * Stores one object of type T as pretty-printed JSON in the file jsonName inside currentDirectory,
 * using Unity's JsonUtility and FileManager's file helpers.
 */
using System.IO;
using UnityEngine;
public class JsonManager<T> : FileManager
{
    static string settingsFile;
    public string jsonName;

    public T LoadData()
    {
        if (File.Exists(currentDirectory + "/" + jsonName))
        {
            print("**FILE EXISTS");
            return JsonUtility.FromJson<T>(LoadFile(jsonName));
        }
        else
        {
            print("**FILE NOT EXISTS");
            // A missing file yields default(T), which is null when T is a class.
            return default(T);
        }
    }

    public void SaveData(T data)
    {
        string json = JsonUtility.ToJson(data, true); //prettyPrint = true
        SaveFile(jsonName, json);
    }
}
