/*
 * Holds scene-navigation handlers for UI buttons: OpenScene turns a short key into a scene name
 * through Scenes and loads it, ReloadScene restarts the active scene and QuitApp exits the
 * application.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_Functions_GV : MonoBehaviour
{
    /// <summary>
    /// Keys are what OpenScene receives; an unlisted key throws KeyNotFoundException before any
    /// load starts.
    /// </summary>
    public Dictionary<string, string> Scenes = new Dictionary<string, string>(){
        {"Root","Root_GV"},
        {"MainMenu","MainMenu_GV"},
        {"GenomeViewer","GenomeViewer_GV"},
        {"About","About_GV"},
        {"Credits","Credits_GV"},
        {"Controls","Controls_GV"},
        {"Development","Development (Scene)_GV"},
        {"CacheManager", "CacheManager (Demo)_GV" }, 
        {"Database", "Database (Scene)_GV" }, 
        { "UploadManager", "UploadManager (Demo)_GV" },
        { "DownloadDiseaseSearchFiles", "DownloadDiseaseSearchFiles_GV" },
    };

    /// <summary>
    /// Maps integer indices to keys of Scenes.
    /// </summary>
    public Dictionary<int, string> IntStringMap = new Dictionary<int, string>(){
        {0, "Root"},
        {1, "MainMenu"},
        {2, "About"},
        {3, "Credits"},
        {4, "Controls"},
        {5, "Development"},
        {6, "Database"},
        {7, "CacheManager"}
    };

    // Singleton instance
    private static UI_Functions_GV s_instance;
    public static UI_Functions_GV Instance
    {
        get
        {
            return s_instance;
        }
    }

    /// <summary>
    /// Only the first instance to wake becomes Instance; later ones leave it unchanged but still
    /// work on their own.
    /// </summary>
    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }
    
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OpenScene(string sceneKey)
    {
        SceneManager.LoadScene(Scenes[sceneKey]);
    }

    public void ReloadScene()
    {
        // Reloads by the active scene's name, so that scene's state starts over.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void QuitApp()
    {
        Application.Quit();
    }

}
