using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Holds no state or behaviour beyond empty Unity callbacks.
/// </summary>
public class DatabaseDownloader_Full : MonoBehaviour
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
