/*
 * Shows the app version and picks which main menu buttons appear for the platform.
 * SetExperienceType stores the chosen mode under the "experience" PlayerPrefs key.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_GV : MonoBehaviour
{
    public GameObject[] MainButtons;
    public Text Version;

    
    // Start is called before the first frame update
    void Start()
    {
        SetupButtons();
        Version.text = "v"+Application.version;
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public void SetVersion()
    {

    }


    public void SetExperienceType(string type)
    {
        PlayerPrefs.SetString("experience", type);
    }



    void SetupButtons()
    {
        // In the editor the buttons keep whatever state the scene gives them.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            return;

        // iOS and Android show buttons 2 and 3, and every other player shows buttons 0 and 1.
        // MainButtons needs at least four entries.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            MainButtons[0].SetActive(false);
            MainButtons[1].SetActive(false);
            MainButtons[2].SetActive(true);
            MainButtons[3].SetActive(true);
            return;
        }
        else
        {
            MainButtons[0].SetActive(true);
            MainButtons[1].SetActive(true);
            MainButtons[2].SetActive(false);
            MainButtons[3].SetActive(false);
        }
    }
}
