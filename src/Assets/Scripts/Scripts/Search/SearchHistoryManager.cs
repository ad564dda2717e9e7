using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Nothing in this class fills or reads the prefab or the row list.
/// </summary>
public class SearchHistoryManager : MonoBehaviour
{
    public GameObject searchHistory_prefab;
    
    public List<GameObject> searchHistoryRows;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


}
