/*
 * Instantiates checkpoint objects from a prefab under a container and tracks them by panel ID, so
 * they can be destroyed one at a time or all together.
 */
using System.Collections.Generic;
using UnityEngine;

using Sirenix.OdinInspector;

public class DataPanel_CheckPointManager_GV : MonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;


    [Header("Checkpoints Prefab")]
    public GameObject CheckPoint_Prefab;

    [Header("Checkpoints Container")]
    public GameObject Container;

    [Header("Checkpoints Database")]
    public Dictionary< string, GameObject> CheckpointsDatabase = new Dictionary<string, GameObject>();

    /// <summary>
    /// Stays at 1 until Setup copies the genome manager's scale.
    /// </summary>
    public float GenomeScale = 1f;

    void Start(){
    }

    void Update(){
    }

    public void Delete(string id){
        // Destroy checkpoint hover line
        CheckpointsDatabase[id].GetComponent<DataPanel_CheckPoint_GV>().Delete();

        // Destroy checkpoint
        Destroy(CheckpointsDatabase[id]);

        // Remove from Checpoints database
        CheckpointsDatabase.Remove(id);
    }

    public void DeleteAll(){
        foreach(KeyValuePair<string, GameObject> item in CheckpointsDatabase){
            // Destroys the objects without calling each checkpoint's Delete, unlike Delete(id).
            Destroy(item.Value);
        }
        CheckpointsDatabase.Clear();
    }

    public GameObject CreateCheckpoint(string id){
        GameObject checkPoint = Instantiate(CheckPoint_Prefab, Container.transform);
        checkPoint.SetActive(true);

        // Throws ArgumentException if the ID is already registered.
        CheckpointsDatabase.Add(id, checkPoint);

        return checkPoint;
    }

    public void Setup(){
        GenomeScale = GenomeManager.GetGenomeScale();
    }
}
