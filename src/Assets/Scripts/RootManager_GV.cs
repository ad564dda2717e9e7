/*
 * Shows the app version, then after two seconds opens either the CacheManager or the MainMenu
 * scene through UI_Functions_GV.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RootManager_GV : MonoBehaviour
{

    [Header("App Version Text UI")]
    public Text version;

    [Header("Redirection Scenes (Key names)")]
    string CacheManager_Scene = "CacheManager";
    string MainMenu_Scene = "MainMenu";

    // Start is called before the first frame update
    void Start()
    {
        SetVersionNumber();

        LoadScene();
    }

    void LoadScene()
    {

        // Only the exact string "true" under cache_auto_reload_all leads to the cache manager.
        // cache_reload_all is written on both paths, so it is rewritten on every launch rather
        // than kept from the last one.
        if (
            PlayerPrefs.HasKey("cache_auto_reload_all") &&
            PlayerPrefs.GetString("cache_auto_reload_all") == "true"
        )

        {
            PlayerPrefs.SetString("cache_reload_all", "true");
            StartCoroutine(LoadScene_enum(CacheManager_Scene));
        }
        else
        {
            PlayerPrefs.SetString("cache_reload_all", "false");
            StartCoroutine(LoadScene_enum(MainMenu_Scene));

        }

    }

    IEnumerator LoadScene_enum(string scene)
    {

        yield return new WaitForSeconds(2);

        UI_Functions_GV.Instance.OpenScene(scene);

    }

    private void SetVersionNumber()
    {
        version.text = "v" + Application.version;
    }
}
