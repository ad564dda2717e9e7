using UnityEngine;

/// <summary>
/// Empty Start and Update; attaching this component has no effect.
/// </summary>
public class DatabaseToJson_Datasubset_GV : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
