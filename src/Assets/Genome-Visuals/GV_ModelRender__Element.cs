using UnityEngine;

/// <summary>
/// Carries only a key and a point count; its lifecycle methods do nothing.
/// </summary>
public class GV_ModelRender__Element : MonoBehaviour {
    public string key;
    public int pointsCount;

    // Start is called before the first frame update
    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
        
    }
}
