using UnityEngine;

/// <summary>
/// Placed on a group container. key is its combined file+model key, count the number of gene
/// objects rendered into it.
/// </summary>
public class GV_GeneGroupElement : MonoBehaviour
{
    public string key;
    public int count;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
