/*
 * At start, shows either the first or the second pair of MainButtons depending on the runtime
 * platform, and stores a chosen experience string in PlayerPrefs under "experience".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour {

    public GameObject[] MainButtons;

    // Start is called before the first frame update
    void Start() {
        SetupButtons();
    }

    // Update is called once per frame
    void Update() { }

    //---------------------------------------------------

    public void SetExperienceType(string type) {
        // Overwrites any earlier value; the string is stored exactly as given, with no check.
        PlayerPrefs.SetString("experience", type);
    }


    //---------------------------------------------------
    private void SetupButtons() {
        //--- EDITOR ---------------------------------
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
            // In the Windows or macOS editor, the buttons keep whatever active state the scene
            // gives them.
            return;
        }

        //--- MOBILE ---------------------------------
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            // Needs at least four entries. Android and iOS show entries 2 and 3, and every other
            // player platform shows 0 and 1.
            this.MainButtons[0].SetActive(false);
            this.MainButtons[1].SetActive(false);

            this.MainButtons[2].SetActive(true);
            this.MainButtons[3].SetActive(true);
            return;
        }

        //--- DEFAULT ---------------------------------
        this.MainButtons[0].SetActive(true);
        this.MainButtons[1].SetActive(true);

        this.MainButtons[2].SetActive(false);
        this.MainButtons[3].SetActive(false);
    }
}
