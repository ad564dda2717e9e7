/*
 * Marks a saved checkpoint. Setup or Setup_DiseaseSearch places it at the user's position and
 * scales it by the manager's GenomeScale. They then draw a two-point line, parented to the
 * checkpoint, from that position to each target. The hover methods show or hide these lines
 * together with the saved-region mesh, and Delete destroys both.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataPanel_CheckPoint_GV : MonoBehaviour
{
    [Header("Data Panel ID")]
    public string ID;

    [Header("Hover Line (user position to target position)")]
    public GameObject HoverLine_Prefab;
    public List<GameObject> HoverLines = new List<GameObject>();

    [Header("Hover Mesh (saved region)")]
    public GameObject HoverMesh;

    /// <summary>
    /// Draws exactly one line, to the single targetPosition.
    /// </summary>
    public void Setup(DataPanel_CheckPointManager_GV checkPointManager, string id, GameObject hoverMesh, Vector3 userPosition, Vector3 targetPosition, string type){
        Place(checkPointManager, id, userPosition);
        HoverMesh = hoverMesh;
        AddHoverLine(userPosition, targetPosition);
    }

    public void Setup_DiseaseSearch(DataPanel_CheckPointManager_GV checkPointManager, string id, Vector3 userPosition, Dictionary<string, Dictionary<GameObject, Vector3>> dict){
        Place(checkPointManager, id, userPosition);
        // Draws one line per position across all genes of all entries, so two diseases with three
        // gene positions between them give three lines.
        foreach(Dictionary<GameObject, Vector3> gene in dict.Values){
            foreach(Vector3 targetPosition in gene.Values){
                AddHoverLine(userPosition, targetPosition);
            }
        }
    }

    // The checkpoint marks where the user stood, sized to the genome
    void Place(DataPanel_CheckPointManager_GV checkPointManager, string id, Vector3 userPosition){
        ID = id;
        transform.position = userPosition;
        // Multiplies the prefab's own scale rather than setting it, so a prefab scale of 1 and a
        // GenomeScale of 0.5 give 0.5.
        transform.localScale *= checkPointManager.GenomeScale;
    }

    // The line belongs to the checkpoint: it goes with it
    void AddHoverLine(Vector3 userPosition, Vector3 targetPosition){
        GameObject hoverLine = Instantiate(HoverLine_Prefab, transform);
        LineRenderer line = hoverLine.GetComponent<LineRenderer>();
        line.positionCount = 2;
        line.SetPosition(0, userPosition);
        line.SetPosition(1, targetPosition);
        HoverLines.Add(hoverLine);
    }

    /// <summary>
    /// DisableHover and EnableHoverOff both hide the lines and the mesh; they and EnableHoverOn are
    /// argument-free wrappers around EnableHover.
    /// </summary>
    public void DisableHover(){
        EnableHover(false);
    }

    public void EnableHoverOn(){
        EnableHover(true);
    }

    public void EnableHoverOff(){
        EnableHover(false);
    }

    void EnableHover(bool b){
        foreach(GameObject hoverLine in HoverLines){
            hoverLine.SetActive(b);
        }

        // Setup_DiseaseSearch never assigns HoverMesh, so it may be null here.
        if(HoverMesh != null){
            HoverMesh.SetActive(b);
        }
    }

    // Destroys the hover lines and the saved region; the manager destroys the checkpoint
    public void Delete(){
        foreach(GameObject hoverLine in HoverLines){
            Destroy(hoverLine);
        }
        // Emptying the list keeps a later EnableHover from reaching lines that are already
        // destroyed.
        HoverLines.Clear();

        if(HoverMesh != null){
            Destroy(HoverMesh);
        }
    }
}
