using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DiseaseItem_GV : MonoBehaviour
{
    public Text Text;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Shows the given label on this list item; Text must be assigned in the inspector.
    /// </summary>
    public void Setup(string text)
    {
        Text.text = text;
    }
}
