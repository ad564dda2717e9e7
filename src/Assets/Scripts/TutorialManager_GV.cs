using UnityEngine;

// The tutorial section's start-up behaviour: whether it opens on start, and the message box telling so
public class TutorialManager_GV : MonoBehaviour
{
    [Header("Auto Load")]
    public bool AutoLoadTutorial = true;
    public GameObject AutoLoadMessageBox;

    public void SetAutoLoadTutorial(string autoLoad)
    {
        AutoLoadTutorial = autoLoad == "On";

        if (!AutoLoadTutorial)
        {
            AutoLoadMessageBox.SetActive(false);
        }
    }

    public void EnableAutoLoadMessageBox(bool b)
    {
        AutoLoadMessageBox.SetActive(b);
    }
}
