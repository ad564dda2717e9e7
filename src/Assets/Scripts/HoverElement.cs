using UnityEngine;

public class HoverElement : MonoBehaviour
{
    /// <summary>
    /// Stored only; nothing in this class reads or writes it.
    /// </summary>
    public Vector3 hitPosition;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
