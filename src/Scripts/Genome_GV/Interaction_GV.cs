/*
 * Turns hover and click events on the genome model and on checkpoints into visual feedback, sounds
 * and data panels. Hovering asks HoverMeshManager_GV to build a hover region and moves a debug
 * marker. Clicking clones that region as a kept selection and hands it, with the player's
 * position, to the data panel manager. Search results become panels anchored at each mesh's vertex
 * nearest the player. EnableInteraction gates every Run entry point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Interaction_GV : MonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header("Enable Interaction")]
    public bool EnableInteraction = true;

    [Header("Hover Mesh Manager (Hover)")]
    public HoverMeshManager_GV HoverMeshManager;
    [Header("Hover Mesh Selected Manager (Selected)")]
    public HoverMeshSelectedManager_GV HoverMeshSelectedManager;
    [Header("Enable Sound Effect")]
    public bool EnableSound = true;
    /// <summary>
    /// Holds the last checkpoint hovered; it is set on hover and is not cleared here.
    /// </summary>
    public GameObject CheckPointSelected;


    [Header("Hover Object (Debug)")]
    public GameObject HoverObj;


    void Awake()
    {

    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void RunClickAction(GameObject interactionObject, Vector3 interactionPosition)
    {
        if (!EnableInteraction)
        {
            return;
        }

        SaveHoverEffect(interactionPosition);

        PlaySound("MouseSelect");
    }

    public void RunHoverAction(GameObject interactionObject, Vector3 interactionPosition, bool hoverInitial = false)
    {
        if (!EnableInteraction)
        {
            return;
        }

        CreateHoverEffect(interactionPosition);

        //Sound effect
        if (hoverInitial == true)
        {
            PlaySound("MouseOver");
        }
    }

    public void SaveHoverEffect(Vector3 position)
    {
        GameObject hoverMeshObj = HoverMeshManager.HoverMeshObj;

        //Set it be selected region
        hoverMeshObj.GetComponent<HoverMesh_GV>().HoverType = "Hover";
        GameObject cloneHoverObj = Instantiate(hoverMeshObj);
        // The kept region takes the hover mesh; the next hover makes a new one
        hoverMeshObj.GetComponent<MeshFilter>().sharedMesh = null;


        Vector3 userPosition = GenomeManager.Player.GetPosition();

        LogSystem.Instance.Log("<b>[Interaction_GV][SaveHoverEffect][userPosition] : </b>" + userPosition);

        // The panel anchor is the clone's stored InteractionPoint.
        Vector3 interactionPosition = cloneHoverObj.GetComponent<HoverMesh_GV>().InteractionPoint;

        GenomeManager.DataPanel_Manager.AddDataPanel(cloneHoverObj, "Hover", userPosition, interactionPosition);

        print("SaveHoverEffect()");
    }

    public void SaveHoverEffectSearch_DiseaseGenes(Dictionary<string, GameObject> hoverMeshObjs)
    {
        StartCoroutine(SaveHoverEffectSearch_DiseaseGenes_enum(hoverMeshObjs));
    }

    IEnumerator SaveHoverEffectSearch_DiseaseGenes_enum(Dictionary<string, GameObject> hoverMeshObjs)
    {
        // The player position is read once, after a 0.1 s wait, and is used for every mesh.
        yield return new WaitForSeconds(0.1f);

        Vector3 userPosition = GenomeManager.Player.GetPosition();

        Dictionary < string, Dictionary<GameObject, Vector3>> hoverMeshObjects_data = new Dictionary<string, Dictionary<GameObject, Vector3>>();

        int count = 0;
        // Each key gets a one-entry inner map from its mesh to that mesh's vertex nearest the
        // player. The keys come from a dictionary, so Add cannot collide. A 0.01 s wait per entry
        // means 50 results take at least half a second before the panel is added.
        foreach (KeyValuePair<string, GameObject> kvp in hoverMeshObjs)
        {

            Vector3 interactionPosition = NearestVertexTo(userPosition, kvp.Value);

            Dictionary<GameObject, Vector3> data = new Dictionary<GameObject, Vector3>();
            data.Add(kvp.Value, interactionPosition);
            hoverMeshObjects_data.Add(kvp.Key, data);

            count++;
            yield return new WaitForSeconds(0.01f);
        }

        GenomeManager.DataPanel_Manager.AddDataPanel_DiseaseSearch(userPosition, hoverMeshObjects_data);

    }




    public void SaveHoverEffectSearch(GameObject hoverMeshObj)
    {
        // Unlike SaveHoverEffect, this keeps the search object itself and anchors the panel at the
        // vertex nearest the player.
        HoverMeshSelectedManager.SaveSelectedRegion(hoverMeshObj);

        Vector3 userPosition = GenomeManager.Player.GetPosition();
        Vector3 interactionPosition = NearestVertexTo(userPosition, hoverMeshObj);

        GenomeManager.DataPanel_Manager.AddDataPanel(hoverMeshObj, "SearchPosition", userPosition, interactionPosition);
    }

    /// <summary>
    /// Returns the closest point on the mesh's local bounding box, not on its surface, mapped back
    /// to world space. A point already inside the box comes back unchanged.
    /// </summary>
    Vector3 ClosestPointOnMeshOBB(MeshFilter meshFilter, Vector3 worldPoint)
    {
        Vector3 localSpacePoint = meshFilter.transform.InverseTransformPoint(worldPoint);
        Vector3 localSpacePointOnMesh = meshFilter.sharedMesh.bounds.ClosestPoint(localSpacePoint);
        return meshFilter.transform.TransformPoint(localSpacePointOnMesh);
    }

    /// <summary>
    /// Checks every vertex in world space. The strict less-than keeps the first of equally near
    /// vertices, and a mesh with no vertices yields the object's origin in world space.
    /// </summary>
    public Vector3 NearestVertexTo(Vector3 point, GameObject meshObj)
    {
        Mesh mesh = meshObj.GetComponent<MeshFilter>().mesh;
        float minDistance = Mathf.Infinity;
        Vector3 nearestVertex = Vector3.zero;
        // scan all vertices to find nearest
        foreach (Vector3 vertex in mesh.vertices)
        {
            float distance = Vector3.Distance(meshObj.transform.TransformPoint(vertex), point);
            if (distance < minDistance)
            {

                minDistance = distance;
                nearestVertex = vertex;
            }
        }

        // Stored vertices are local, so the winning vertex is transformed again to return a world
        // position.
        return meshObj.transform.TransformPoint(nearestVertex);
    }






    /*------------------------------------------------------------------*/
    //Hover Region Assets 
    void CreateHoverEffect(Vector3 position)
    {
        EnableHoverEffect_debug(position);

        HoverMeshManager.CreateHoverEffect(position);

        LogSystem.Instance.Log("<b>[Interaction_GV][CreateHoverEffect]: </b> " + position + " //Position");
    }

    /// <summary>
    /// Hides both the debug marker and the hover mesh, with no EnableInteraction check.
    /// </summary>
    public void DisableHoverEffect()
    {
        DisableHoverEffect_debug();

        HoverMeshManager.DisableHoverEffect();
    }

    void PlaySound(string sound)
    {
        if (EnableSound)
        {
            GenomeManager.AudioManager.PlaySound(sound);
        }
    }

    public void RunHoverAction_Checkpoint(GameObject interactionObject, bool hoverInitial = false)
    {
        if (!EnableInteraction)
        {
            return;
        }

        this.CheckPointSelected = interactionObject;

        print("interactionObject " + interactionObject);
        // The hit object must be a child of an object that carries DataPanel_CheckPoint_GV.
        interactionObject.transform.parent.GetComponent<DataPanel_CheckPoint_GV>().EnableHoverOn();

        //Sound effect
        if (hoverInitial == true)
        {
            PlaySound("HoverCheckpoint");
        }
    }

    public void RunClickAction_Checkpoint(GameObject interactionObject)
    {
        if (!EnableInteraction)
        {
            return;
        }

        LoadCheckpoint(interactionObject);
    }

    public void DisableHoverEffect_Checkpoint(GameObject interactionObject)
    {
        // This runs even while interaction is disabled.
        interactionObject.transform.parent.GetComponent<DataPanel_CheckPoint_GV>().EnableHoverOff();
        
    }

    void LoadCheckpoint(GameObject interactionObject)
    {
        string interactionID = interactionObject.transform.parent.GetComponent<DataPanel_CheckPoint_GV>().ID;

        // The parent's ID selects which saved data panel is loaded.
        GenomeManager.DataPanelManager.LoadDataPanel(interactionID);
    }

    /*------------------------------------------------------------------*/
    //Hover Debug Assets 
    void EnableHoverEffect_debug(Vector3 position)
    {
        HoverObj.SetActive(true);

        HoverObj.transform.position = position;
    }

    void DisableHoverEffect_debug()
    {
        HoverObj.SetActive(false);
    }
}
