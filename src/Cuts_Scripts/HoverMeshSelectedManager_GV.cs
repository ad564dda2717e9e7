using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds saved hover regions as children so Setup can remove them all together.
/// </summary>
public class HoverMeshSelectedManager_GV : MonoBehaviour
{

    // Game Script References
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    public List<GameObject> SelectedRegions;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Setup()
    {
        DeleteAll();
    }

    private void DeleteAll()
    {
        // Destroy takes effect after the current frame, so destroying children while iterating
        // transform is allowed.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        SelectedRegions.Clear();

    }

    public GameObject SaveSelectedRegion(GameObject obj)
    {
        // Parenting the object here is what lets DeleteAll remove it.
        obj.transform.SetParent(transform);
        SelectedRegions.Add(obj);
        return obj;
    }
}
