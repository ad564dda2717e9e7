/*
 * Switches the ten section panels held by GenomeManager into world space and toggles the expand
 * and shrink buttons to match. ExpandPanel changes only each canvas's render mode. ShrinkPanel
 * also copies the layout of sampleWorldSpace onto every panel and moves them in front of the
 * player camera, at a distance chosen by player mode. At start, both button sets are hidden when
 * the player is in VR mode. The single-panel methods apply the same kind of changes to one panel
 * passed in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour {

    //---------------------------------------------------

    public GameObject sampleWorldSpace;
    public GameObject sampleScreenSpace;

    /// <summary>
    /// Visible after ShrinkPanel; hidden after ExpandPanel and at start in VR mode.
    /// </summary>
    public GameObject[] viewExpandBtn;

    /// <summary>
    /// Visible after ExpandPanel; hidden after ShrinkPanel and at start in VR mode.
    /// </summary>
    public GameObject[] viewShrinkBtn;

    public List<GameObject> viewExpandDataPanelBtn;

    public List<GameObject> viewShrinkDataPanelBtn;

    //---------------------------------------------------

    // Start is called before the first frame update
    void Start() {
        DisableViewBtnVR();
    }

    // Update is called once per frame
    void Update() { }

    //---------------------------------------------------

    private void DisableViewBtnVR() {
        // Needs a scene object named "Player" with a Player component; GameObject.Find returns
        // null otherwise and this line throws. Only the two arrays are hidden here; the list
        // fields are not touched.
        if (GameObject.Find("Player").GetComponent<Player>().mode == Player.Mode.Vr) {
            for (int i = 0; i < viewExpandBtn.Length; i++) {
                viewExpandBtn[i].SetActive(false);
            }

            for (int i = 0; i < viewShrinkBtn.Length; i++) {
                viewShrinkBtn[i].SetActive(false);
            }
        }
    }

    public void OpenScene(string sceneName) {
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Passing true hides every expand button and shows every shrink button, and false does the
    /// reverse, so one set is visible afterwards.
    /// </summary>
    private void ToggleBtns(bool type) {
        for (int i = 0; i < viewExpandBtn.Length; i++) {
            viewExpandBtn[i].SetActive(!type);
        }

        for (int i = 0; i < viewShrinkBtn.Length; i++) {
            viewShrinkBtn[i].SetActive(type);
        }

    }

    //--- ON EXPAND BUTTON CLICK ----------------------

    public void ExpandPanel() {
        // Looks up GenomeManager by object name on each line, while ShrinkPanel reads
        // GenomeManager.Instance; both need all ten sections assigned.
        GameObject SectionSettings = GameObject.Find("GenomeManager").GetComponent<GenomeManager>().Section_Settings;
        GameObject SectionMainMenu = GameObject.Find("GenomeManager").GetComponent<GenomeManager>().Section_MainMenu;
        GameObject SectionDataPanels = GameObject.Find("GenomeManager").GetComponent<GenomeManager>().Section_DataPanels;
        GameObject SectionFileSystem = GameObject.Find("GenomeManager").GetComponent<GenomeManager>().Section_FileSystem;
        GameObject SectionOverview = GameObject.Find("GenomeManager").GetComponent<GenomeManager>().Section_Overview;
        GameObject SectionSearch = GameObject.Find("GenomeManager").GetComponent<GenomeManager>().Section_Search;
        GameObject SectionExit = GameObject.Find("GenomeManager").GetComponent<GenomeManager>().Section_Exit;
        GameObject SectionControls = GameObject.Find("GenomeManager").GetComponent<GenomeManager>().Section_Controls;
        GameObject SectionBookmark = GameObject.Find("GenomeManager").GetComponent<GenomeManager>().Section_Bookmark;
        GameObject SectionMeasurement = GameObject.Find("GenomeManager").GetComponent<GenomeManager>().Section_Measurement;

        // Only the render mode changes here; position, rotation and RectTransform layout stay as
        // they were.
        SectionSettings.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        SectionMainMenu.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        SectionDataPanels.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        SectionFileSystem.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        SectionOverview.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        SectionSearch.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        SectionExit.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        SectionControls.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        SectionBookmark.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        SectionMeasurement.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;

        ToggleBtns(true);
    }

    //--- ON SHRINK BUTTON CLICK ----------------------

    public void ShrinkPanel() {
        List<GameObject> panels = new List<GameObject>();

        panels.Add(GenomeManager.Instance.Section_Settings);
        panels.Add(GenomeManager.Instance.Section_MainMenu);
        panels.Add(GenomeManager.Instance.Section_DataPanels);
        panels.Add(GenomeManager.Instance.Section_FileSystem);
        panels.Add(GenomeManager.Instance.Section_Overview);
        panels.Add(GenomeManager.Instance.Section_Search);
        panels.Add(GenomeManager.Instance.Section_Exit);
        panels.Add(GenomeManager.Instance.Section_Controls);
        panels.Add(GenomeManager.Instance.Section_Bookmark);
        panels.Add(GenomeManager.Instance.Section_Measurement);

        // Layout is copied to every panel before any panel is positioned, because copying
        // anchoredPosition moves the panel; SetPanelPosition then overwrites that position.
        for (int i = 0; i < panels.Count; i++) {
            SetPanelComponents(panels[i]);
        }

        // Every panel gets the same camera-based position and rotation, so all ten sections end up
        // at one spot, facing the same way as the camera.
        Transform player = GameObject.Find("Player").GetComponent<Player>().playerCam.transform;
        float distance = this.GetCameraDistance();

        for (int i = 0; i < panels.Count; i++) {
            SetPanelPosition(panels[i], player, distance);
        }

        ToggleBtns(false);
    }


    //--- SET PANEL POSITION ----------------------

    private void SetPanelPosition(GameObject panel, Transform player, float distance) {
        // For example, a camera at (0, 1.6, 0) looking along +z with distance 0.35 puts the panel
        // at (0, 1.6, 0.35), turned to the camera's rotation.
        panel.transform.position = player.position + distance * player.forward;
        panel.transform.rotation = player.rotation;
    }


    //--- SET PANEL COMPONENTS ----------------------

    private void SetPanelComponents(GameObject panel) {
        // Anchors, size, anchored position and scale all come from sampleWorldSpace, so editing
        // that template object changes every shrunk panel.
        panel.GetComponent<RectTransform>().anchoredPosition = sampleWorldSpace.GetComponent<RectTransform>().anchoredPosition;
        panel.GetComponent<RectTransform>().anchorMin = sampleWorldSpace.GetComponent<RectTransform>().anchorMin;
        panel.GetComponent<RectTransform>().anchorMax = sampleWorldSpace.GetComponent<RectTransform>().anchorMax;
        panel.GetComponent<RectTransform>().sizeDelta = sampleWorldSpace.GetComponent<RectTransform>().sizeDelta;
        panel.GetComponent<RectTransform>().localScale = sampleWorldSpace.GetComponent<RectTransform>().localScale;
        panel.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;

        panel.transform.localScale = sampleWorldSpace.transform.localScale;
    }


    /// <summary>
    /// Returns 0.35 for the mode strings "Mobile" and "Ar" and 0.5 for anything else. The
    /// comparison is exact, so any other casing falls through to 0.5.
    /// </summary>
    private float GetCameraDistance() {
        float dist = 0.5f;

        if (GenomeManager.Instance.Player.GetModeType() == "Mobile") {
            dist = 0.35f;
        }
        else if (GenomeManager.Instance.Player.GetModeType() == "Ar") {
            dist = 0.35f;
        }

        return dist;
    }

    //--------------------------------------------------------

    /// <summary>
    /// Sets the panel canvas to world space
    /// </summary>
    public void ExpandPanelUI(GameObject panel) {
        panel.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
    }

    /// <summary>
    /// Sets the panel canvas to world space and places it in front of the player
    /// </summary>
    public void ShrinkPanelUI(GameObject panel) {
        // Unlike ShrinkPanel, this uses a fixed 0.5 distance in every player mode and leaves the
        // expand and shrink buttons unchanged.
        panel.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;

        panel.transform.localScale = sampleWorldSpace.transform.localScale;
        panel.GetComponent<RectTransform>().anchoredPosition = sampleWorldSpace.GetComponent<RectTransform>().anchoredPosition;
        panel.GetComponent<RectTransform>().anchorMin = sampleWorldSpace.GetComponent<RectTransform>().anchorMin;
        panel.GetComponent<RectTransform>().anchorMax = sampleWorldSpace.GetComponent<RectTransform>().anchorMax;
        panel.GetComponent<RectTransform>().sizeDelta = sampleWorldSpace.GetComponent<RectTransform>().sizeDelta;
        panel.GetComponent<RectTransform>().localScale = sampleWorldSpace.GetComponent<RectTransform>().localScale;

        Transform player = GameObject.Find("Player").GetComponent<Player>().playerCam.transform;

        // Position is set after the RectTransform copy, so this camera placement is the one that
        // stays.
        panel.transform.position = player.position + 0.5f * player.forward;
        panel.transform.rotation = player.rotation;
    }

    //--------------------------------------------------------

}
