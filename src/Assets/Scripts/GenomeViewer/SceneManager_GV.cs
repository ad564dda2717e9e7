using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManager_GV : MonoBehaviour
{
    public Dictionary<string, string> Scenes = new Dictionary<string, string>(){
        {"Root","Root_GV"},
        {"MainMenu","MainMenu_GV"},
        {"Development","Development (Scene)_GV"},
        {"About","About_GV"},
        {"Credits","Credits_GV"},
        {"Controls","Controls_GV"},
        {"CacheManager", "CacheManager (Demo)_GV" },
    };

    // Singleton instance
    private static SceneManager_GV s_instance;
    /// <summary>
    /// Holds the first instance to wake. Later instances never replace it, and it is null until one
    /// Awake has run.
    /// </summary>
    public static SceneManager_GV Instance
    {
        get
        {
            return s_instance;
        }
    }

    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    // Function to load a scene upon a button click
    public void LoadScene(string sceneKey)
    {
        // The key must be in Scenes; an unknown key throws KeyNotFoundException.
        SceneManager.LoadScene(Scenes[sceneKey]);
    }
}
