/*
 * Drives a share-by-email form: a file path field, an address field and a Submit button. Each time
 * the form is enabled it shows the form section and re-checks validity. Setup fills the file path
 * and restores the last used address from the "ShareEmail" PlayerPrefs key. Submit passes address
 * and file to EmailManager_GV, sends, switches to the message section, and stores the address for
 * next time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class EmailManagerForm : MonoBehaviour
{
    [Header("EmailManager")]
    public EmailManager_GV EmailManager;

    [Header("Input Fields")]
    public Image File_Image;
    public InputField File_InputField;
    public InputField Email_InputField;
    public Button Submit_Button;

    [Header("Input Fields")]
    public GameObject Form_Container;
    public GameObject Message_Container;

    [Header("Demo Mode")]
    public bool DemoMode;

    // Start is called before the first frame update
    void Start()
    {
        EnableDemoMode();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    
    void OnEnable()
    {
        EnableSection("form");
        // Keeps Submit in step with the current field contents each time the form opens.
        CheckValidateForm();
    }

    /*
     * DEMO MODE
     * */


    void EnableDemoMode()
    {
        // In demo mode the form opens already filled with a fixed test image path.
        if (DemoMode)
        {
            string filepath = "/Users/user/Library/Application Support/Company/3DGV - 3D Genome Viewer/test.jpg";
            Setup(filepath);
        }
    }

    

    /*
     * SETUP
     * */


    public void Setup(string filepath)
    {
        File_InputField.text = filepath;
        LoadEmail_PlayerPref();
    }


    /*
     * SUBMIT
     * */

    public void Submit()
    {
        string receiver = Email_InputField.text;
        string file = File_InputField.text;

        EmailManager.Setup(receiver, file);
        EmailManager.SendMessage();

        EnableSection("message");

        SaveEmail_PlayerPref(receiver);
    }

    

    /*
     * SETUP
     * */


    public void EnableSection(string section)
    {
        // Any section name other than "form" or "message" leaves both containers unchanged.
        if (section == "form")
        {
            Form_Container.SetActive(true);
            Message_Container.SetActive(false);
        }
        else if (section == "message")
        {
            Form_Container.SetActive(false);
            Message_Container.SetActive(true);
        }
    }

    void SaveEmail_PlayerPref(string email)
    {
        Set_PlayerPref("ShareEmail", email);
    }

    void LoadEmail_PlayerPref()
    {
        Email_InputField.text = Load_PlayerPref("ShareEmail");
    }

    string Load_PlayerPref(string playerPref)
    {
        // Stores an empty value the first time, so a missing key reads as "".
        if (!PlayerPrefs.HasKey(playerPref))
            PlayerPrefs.SetString(playerPref, "");

        return PlayerPrefs.GetString(playerPref);
    }

    void Set_PlayerPref(string playerPref, string value)
    {
        PlayerPrefs.SetString(playerPref, value);
    }


    /*
     * VALIDATE FORM
     * */


    public void CheckValidateForm()
    {
        // Submit is enabled only when both the file and the email pass validation.
        if (ValidateForm())
            Submit_Button.interactable = true;
        else
            Submit_Button.interactable = false;
    }
    public bool ValidateForm()
    {
        string file = File_InputField.text;
        string email = Email_InputField.text;

        if (File_InputField.text == "" || !IsValidFile(file))
            return false;

        if (Email_InputField.text == "" || !IsValidEmail(email))
            return false;

        return true;
    }

    bool IsValidFile(string file)
    {
        if (file == "")
            return false;
        return true;
    }

    bool IsValidEmail(string strIn)
    {
        return Regex.IsMatch(strIn, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
    }
}
