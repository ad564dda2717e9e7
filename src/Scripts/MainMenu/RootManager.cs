/*
 * On start, shows the application version, then uses PlayerPrefs flags to pick a scene and loads
 * it after a two-second delay. The database scene wins over the auto-reload choice whenever its
 * download flag is missing or "True", because DatabaseDownloadInitial stops the coroutine that
 * LoadScene has already started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RootManager : MonoBehaviour {

    //---------------------------------------------------

    public Text version;

    public string SceneName1 = "MainMenu";
    public string SceneName2 = "CacheManager (Demo)";
    public string SceneName3 = "Database (Scene)";

    //---------------------------------------------------

    // Start is called before the first frame update
    void Start() {
        this.SetVersionNumber();
        this.LoadScene();
    }

    //---------------------------------------------------

    //#################### LOAD SCENE ####################

    private void LoadScene() {
        // Only the exact string "true" counts. cache_reload_all is written on both branches, so
        // the next scene always finds a value.
        if (PlayerPrefs.HasKey("cache_auto_reload_all") && PlayerPrefs.GetString("cache_auto_reload_all") == "true") {
            PlayerPrefs.SetString("cache_reload_all", "true");
            StartCoroutine(LoadScene_enum(this.SceneName2));
        }
        else {
            PlayerPrefs.SetString("cache_reload_all", "false");
            StartCoroutine(LoadScene_enum(this.SceneName1));
        }

        this.DatabaseDownloadInitial();
    }

    //######## LOAD DEFAULT DATABASE SCENE #########

    public void DatabaseDownloadInitial() {
        // On a first run the key is absent, so it is created as "True" and the database scene
        // loads. The check is case-sensitive, so on later runs only "True" repeats this.
        if (!PlayerPrefs.HasKey("DownloadDefaultDB") || PlayerPrefs.GetString("DownloadDefaultDB") == "True") {
            PlayerPrefs.SetString("DownloadDefaultDB", "True");
            // Cancels the pending two-second load started in LoadScene, so only SceneName3 is
            // loaded.
            StopAllCoroutines();
            StartCoroutine(LoadScene_enum(SceneName3));
        }
    }


    //######## LOAD NEXT SCENE ENUM #########

    IEnumerator LoadScene_enum(string scene) {
        // WaitForSeconds uses scaled time, so the delay stretches when Time.timeScale is below 1
        // and never finishes at 0.
        yield return new WaitForSeconds(2);
        SceneManager.LoadScene(scene);
    }

    //---------------------------------------------------

    //#################### VERSION NUMBER ####################

    /// <summary>
    /// Sets UI Text with Application.version
    /// </summary>
    private void SetVersionNumber() {
        this.version.text = "v" + Application.version;
    }

    //---------------------------------------------------
}
