/*
 * Shows the privacy policy panel at startup while the PrivacyPolicy PlayerPrefs value is missing
 * or "false". Accepting stores "true" and hides the panel; declining stores "false" and quits.
 */
using UnityEngine;

public class PrivacyPolicy_GV : MonoBehaviour
{
    public GameObject PrivacyPolicyPanel;

    //Privacy Policy 
    void Awake()
    {
        CheckPrivacyPolicy();
    }

    void Update()
    {
        
    }


    public void SubmitAgreement()
    {
        PlayerPrefs.SetString("PrivacyPolicy", "true");

        UnlockPanel(true);
    }

    public void DeclineAgreement()
    {
        PlayerPrefs.SetString("PrivacyPolicy", "false");

        UnlockPanel(false);

        Application.Quit();
    }

    void CheckPrivacyPolicy()
    {
        if(!PlayerPrefs.HasKey("PrivacyPolicy") || PlayerPrefs.GetString("PrivacyPolicy") == "false")
        {
            UnlockPanel(false);
        }
        else
        {
            UnlockPanel(true);
        }
    }

    void UnlockPanel(bool b)
    {
        // The panel is shown when b is false, so b means access is unlocked.
        PrivacyPolicyPanel.SetActive(!b);
    }
}
