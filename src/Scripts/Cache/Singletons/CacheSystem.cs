using System.Collections;
using UnityEngine;

// Controller of the cache manager scene: the user picks the data and the action, CacheDatabase runs the job, the end stage shows
public class CacheSystem : MonoBehaviour {
    [Header("Cache Jobs")]
    public CacheDatabase CacheDatabase;

    [Header("Stages")]
    // One panel per choice (data, then action), then the progress panel, then the end panel
    public GameObject[] Stages;

    [Header("Selected Actions")]
    // The option picked in each choice: [0] data: 1 Genes, 2 Annotations, 3 All Data; [1] action: 1 Clear, 2 Load, 3 Clear & Load
    public int[] phaseSelectedActions = new int[2];

    int currentStage;

    void Start() {
        // Set by RootManager when the whole cache is to be rebuilt at start
        if (PlayerPrefs.GetString("cache_reload_all") == "true") {
            PlayerPrefs.SetString("cache_reload_all", "false");
            phaseSelectedActions[0] = 3;
            phaseSelectedActions[1] = 3;
            EnableStage(phaseSelectedActions.Length);
            StartCoroutine(ReloadAll_enum());
        }
        else {
            EnableStage(0);
        }
    }

    IEnumerator ReloadAll_enum() {
        // wait a frame for the database managers to start
        yield return null;

        RunSelectedJob();
    }

    // Button of a choice stage: option 1, 2 or 3
    public void SelectAction(int option) {
        phaseSelectedActions[currentStage] = option;

        if (currentStage + 1 < phaseSelectedActions.Length) {
            EnableStage(currentStage + 1);
        }
        else {
            RunSelectedJob();
        }
    }

    void RunSelectedJob() {
        int data = phaseSelectedActions[0];
        int action = phaseSelectedActions[1];
        print("[CacheSystem] data " + data + " action " + action);

        EnableStage(phaseSelectedActions.Length);
        CacheDatabase.ProgressBarElement.ResetLoading();

        // CacheDatabase ends the stage after one part unless the action is 3, as for every job of several parts
        if (data == 3) {
            phaseSelectedActions[1] = 3;
        }

        if (data == 1) {
            if (action == 1) {
                CacheDatabase.Genes_Clear();
            }
            else if (action == 2) {
                CacheDatabase.Genes_Load();
            }
            else {
                CacheDatabase.ClearAndLoadGenes();
            }
        }
        else if (data == 2) {
            if (action == 1) {
                CacheDatabase.Annotations_Clear();
            }
            else if (action == 2) {
                CacheDatabase.Annotations_Load();
            }
            else {
                CacheDatabase.ClearAndLoadAnnotations();
            }
        }
        else {
            if (action == 1) {
                CacheDatabase.AllData_Clear();
            }
            else if (action == 2) {
                CacheDatabase.AllData_Load();
            }
            else {
                CacheDatabase.AllData_ClearLoad();
            }
        }
    }

    // Called by CacheDatabase when a job has ended
    public void EnableLastStage_End() {
        EnableStage(Stages.Length - 1);
    }

    void EnableStage(int stage) {
        currentStage = stage;

        for (int i = 0; i < Stages.Length; i++) {
            Stages[i].SetActive(i == stage);
        }
    }

    // Toggle of the end stage: rebuild the whole cache at every start (read by RootManager)
    public void SetAutoReloadAll(bool on) {
        PlayerPrefs.SetString("cache_auto_reload_all", on ? "true" : "false");
    }
}
