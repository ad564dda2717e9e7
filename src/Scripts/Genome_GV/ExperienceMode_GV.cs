using UnityEngine;

/// <summary>
/// Holds scene references only; Start and Update do nothing.
/// </summary>
public class ExperienceMode_GV : MonoBehaviour
{
    public Camera Camera;
    public GameObject Controller;
    public GameObject Interaction;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
