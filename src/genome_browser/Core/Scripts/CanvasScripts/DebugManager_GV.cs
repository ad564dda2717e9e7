/*
 * Debug overlay helpers. F1 toggles the debug canvas, and the public methods append, clear,
 * prepend to or copy the debug text, load a scene, call the player's CenterUser and hide parts of
 * the main UI.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;


using UIElements = UnityEngine.UIElements;

public class DebugManager_GV : MonoBehaviour {
    public TextMeshProUGUI debugText;
    public GameObject DebugCanvas;

    //Reference Managers
    public GenomeManager_GV GenomeManager;

    void Awake() {

    }

    // Update is called once per frame
    void Update() {
        EnableDebugKeyCheck();
    }

    public void DebugText(string txt, bool enableTimestamp = true) {
        // With enableTimestamp false, each entry still starts with a newline and a space.
        string currentTime = enableTimestamp ? " [ " + DateTime.Now.ToString() + " ] " : "";

        debugText.text += "\n" + currentTime + " " + txt;
        return;
    }

    public void CearText() {
        debugText.text = "";
    }
    void EnableDebugKeyCheck() {
        if (Input.GetKeyDown(KeyCode.F1)) {
            if (!DebugCanvas.activeSelf) {
                DebugCanvas.SetActive(true);
            } else {
                DebugCanvas.SetActive(false);
            }
        }
    }

    public void LoadLevel(string lvl) {
        SceneManager.LoadScene(lvl);
    }

    public void CopyToClipboard() {
        string copyAllText = debugText.text;

        // Uses Unity's IMGUI TextEditor to select all of its text and then copy it to the system
        // clipboard.
        TextEditor te = new TextEditor();
        te.text = copyAllText;
        te.SelectAll();
        te.Copy();
    }

    public void GenerateHoverMesh_Test1() {
        // Each line is prepended, so reading top-down the result is dashes, the species line, the
        // bold heading, dashes, then the old text.
        debugText.text = "--------------------------------------------------\n" + debugText.text;
        debugText.text = "<b>GENERATE MESH</b>\n" + debugText.text;
        debugText.text = "current species set : " + 11111 + "\n" + debugText.text;
        debugText.text = "--------------------------------------------------\n" + debugText.text;
    }

    public void CenterUser() {
        GenomeManager.Player.CenterUser();
    }


    public void DisableUI() {
        LogSystem.Instance.HideButtons();
        LogSystem.Instance.GetComponent<GraphicRaycaster>().enabled = false;

        // GameObject.Find only locates active objects, so both objects must be active when this
        // runs.
        GameObject.Find("Genome_Tabs").SetActive(false);
        GameObject.Find("Left Menu Container").SetActive(false);
    }
}
