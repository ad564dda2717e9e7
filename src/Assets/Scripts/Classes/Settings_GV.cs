/*
 * Keeps user settings in PlayerPrefs as strings and applies each one to the genome scene through
 * GenomeManager. DefaultSettings lists every key with a storage type and default.
 * LoadDefaultPlayerPrefs writes defaults only for missing keys. LoadAllSavedSettings then reads
 * each string key back and routes it through UpdateSettings, which picks a setter by key; the
 * setter saves the value and applies it. Setup runs these in that order, so each listed key exists
 * before it is read. A separate AR path keeps a float "GenomeScale_AR" tied to a slider and text
 * label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Settings_GV : MonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;
    public SettingsManager_GV SettingsManager;

    [Header("Default Settings")]
    public Dictionary<string, string[]> DefaultSettings = new Dictionary<string, string[]>()
    {
        { "SETTING__UserSpeed", new string []{ "string", "1" } },
        { "SETTING__MusicVolume", new string []{ "string", "50"} },
        { "SETTING__GenomeScale", new string []{ "string", "5" } },
        { "SETTING__AutoEnableGenes", new string []{ "string", "On" } },

        { "SETTING__AnnotationConfidenceMode", new string []{ "string", "Off" } },
        { "SETTING__HoverSelectionWidth", new string []{ "string", "50" } },
        { "SETTING__DeveloperMode", new string []{ "string", "Off" } },
        { "SETTING__TutorialAutoMode", new string []{ "string", "On" } },
    };

    [Header("Stand alone scene")]
    public float GenomeScale_DEFAULT = 0.1f;
    public Slider GenomeScale_slider;
    public Text GenomeScale_text;
    /// <summary>
    /// When false, Awake seeds the defaults. When true, Start loads the AR genome scale into the
    /// slider and label instead. TutorialAutoMode_Initial runs in both cases.
    /// </summary>
    public bool EnableStart = true;

    void Awake()
    {
        if (EnableStart == false)
        {
            // Seeding happens in Awake, so Start methods that read settings find the keys already
            // present.
            LoadDefaultPlayerPrefs();
        }
    }
    void Start()
    {
        if (EnableStart == true)
        {
            LoadGenomeScale();
        }

        TutorialAutoMode_Initial();
    }

    void Update()
    {

    }

    public void Setup()
    {
        // Reset the annotation confidence mode to off
        PlayerPrefs.SetString("SETTING__AnnotationConfidenceMode", "Off");

        LoadDefaultPlayerPrefs();
        LoadAllSavedSettings();

    }

    #region Player Prefs
    /// <summary>
    /// Only missing keys are written, so saved user choices survive. "float" entries go through
    /// float.Parse; any other type is skipped.
    /// </summary>
    void LoadDefaultPlayerPrefs()
    {
        foreach (var saved in DefaultSettings)
        {
            string type = saved.Value[0];
            string value = saved.Value[1];

            if (!PlayerPrefs.HasKey(saved.Key))
            {
                switch (type)
                {
                    case "string":
                        PlayerPrefs.SetString(saved.Key, value);
                        break;
                    case "float":
                        PlayerPrefs.SetFloat(saved.Key, float.Parse(saved.Value[1]));
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Call this after LoadDefaultPlayerPrefs, as Setup does. A missing key reads back as an empty
    /// string, and the numeric setters would throw parsing it. Float-typed entries are never
    /// applied here.
    /// </summary>
    public void LoadAllSavedSettings()
    {
        print("[Settings_GV][LoadAllSavedSettings]");
        foreach (var settingType in DefaultSettings)
        {
            string key = settingType.Key;
            string type = settingType.Value[0];
            string value = settingType.Value[1];
            switch (type)
            {
                case "string":
                    UpdateSettings(key, PlayerPrefs.GetString(key));
                    break;
                case "float":
                    break;
            }
        }
    }

    /// <summary>
    /// Every setter also re-saves its value, so this is both the apply path and the save path for
    /// UI edits. "SETTING__GenomeScaleAr" shares the genome scale setter but is not in
    /// DefaultSettings, so it runs only when passed in directly. Unknown keys do nothing.
    /// </summary>
    public void UpdateSettings(string settingType, string value)
    {

        switch (settingType)
        {
            case "SETTING__UserSpeed":
                SetUserSpeed(settingType, value);
                break;
            case "SETTING__MusicVolume":
                SetMusicVolume(settingType, value);
                break;
            case "SETTING__GenomeScale":
                SetGenomeScale(settingType, value);
                break;
            case "SETTING__GenomeScaleAr":
                SetGenomeScale(settingType, value);
                break;
            case "SETTING__AutoEnableGenes":
                SetAutoEnableGene(settingType, value);
                break;
            case "SETTING__AnnotationConfidenceMode":
                SetAnnotationConfidenceMode(settingType, value);
                break;
            case "SETTING__HoverSelectionWidth":
                SetHoverSelectionWidth(settingType, value);
                break;
            case "SETTING__DeveloperMode":
                SetDeveloperMode(settingType, value);
                break;
            case "SETTING__TutorialAutoMode":
                SetTutorialAutoMode(settingType, value);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// If the key is missing, its default is stored first, so the returned string exists in
    /// PlayerPrefs afterwards. A key absent from DefaultSettings throws KeyNotFoundException.
    /// </summary>
    public string GetSavedSetting(string key)
    {
        if (PlayerPrefs.HasKey(key) == false)
        {
            print("key " + key);
            string defaultValue = DefaultSettings[key][1];
            PlayerPrefs.SetString(key, defaultValue);

        }
        return PlayerPrefs.GetString(key);
    }

    /// <summary>
    /// Prefs are rewritten first, then the same defaults are pushed into the scene.
    /// </summary>
    public void ResetSettings()
    {
        ResetSettings_PlayerPrefs();
        ResetSettings_SettingAction();
    }

    void ResetSettings_PlayerPrefs()
    {
        foreach (var saved in DefaultSettings)
        {
            var type = saved.Value[0];
            switch (type)
            {
                case "string":
                    PlayerPrefs.SetString(saved.Key , saved.Value[1]);

                    break;
                case "float":
                    PlayerPrefs.SetFloat(saved.Key, float.Parse(saved.Value[1]));
                    break;
                default:
                    break;
            }
        }
    }

    void ResetSettings_SettingAction()
    {
        foreach (var setting in DefaultSettings)
        {
            // The default is passed straight to the setter, not read back from PlayerPrefs.
            UpdateSettings(setting.Key, setting.Value[1]);
        }
    }
    #endregion


    #region Settings
    void SetUserSpeed(string settingType, string userSpeed)
    {
        // Parsing runs before saving, so a non-numeric string throws and is never stored.
        float speed = float.Parse(userSpeed);
        PlayerPrefs.SetString(settingType, userSpeed);
        GenomeManager.Player.SetUserSpeed(speed);
        print("[Settings_GV][SetUserSpeed] : " + userSpeed);
    }

    void SetMusicVolume(string settingType, string musicVolume)
    {
        // Stored on a 0–100 scale; AudioManager_GV divides by 100, so "50" becomes 0.5.
        float volume = float.Parse(musicVolume);
        PlayerPrefs.SetString(settingType, musicVolume);
        GenomeManager.AudioManager.SetBackgroundMusicVolume(volume);
        print("[Settings_GV][SetMusicVolume] : " + musicVolume);
    }

    void SetGenomeScale(string settingType, string genomeScale)
    {
        float scale = float.Parse(genomeScale);
        PlayerPrefs.SetString(settingType, genomeScale);
        GenomeManager.SetGenomeScale(scale);
    }
    public void SetAnnotationConfidenceMode(string settingType, string autoEnableConfidenceMode)
    {
        PlayerPrefs.SetString(settingType, autoEnableConfidenceMode);
        GenomeManager.SetAnnotationConfidenceMode(autoEnableConfidenceMode);
    }

    void SetAutoEnableGene(string settingType, string autoEnableGene)
    {
        PlayerPrefs.SetString(settingType, autoEnableGene);
        GenomeManager.SetAutoEnableGene(autoEnableGene);
        // After the flag changes, the overview menu re-runs its gene toggling.
        GenomeManager.GenomeMenu_Overview.ToggleGenes();
    }

    void SetDeveloperMode(string settingType, string value)
    {
        PlayerPrefs.SetString(settingType, value);
        GenomeManager.SetDeveloperMode(value);
        GenomeManager.ToggleDeveloperMode();
    }

    void SetTutorialAutoMode(string settingType, string value)
    {
        PlayerPrefs.SetString(settingType, value);
        GenomeManager.TutoriaManager.SetAutoLoadTutorial(value);

        // After one second the model centre object is hidden when the value is "On". "Off" does
        // not reactivate it.
        StartCoroutine(HideModelCenter_enum(value));
    }

    IEnumerator HideModelCenter_enum(string value)
    {
        yield return new WaitForSeconds(1f);
        if (value == "On")
        {
            GenomeManager.ModelVisuals.ModelCenter_Obj.SetActive(false);
        }
    }

    void SetHoverSelectionWidth(string settingType, string hoverSelectionWidth)
    {
        // Unlike the other numeric settings, this is parsed as an int, so the stored string must
        // be a whole number such as "50".
        int hoverSelectionWidthInt = int.Parse(hoverSelectionWidth);
        PlayerPrefs.SetString(settingType, hoverSelectionWidth);
        GenomeManager.SetHoverSelectionWidth(hoverSelectionWidthInt);
    }

    void SetBackgroundColor(string settingType, string value)
    {

    }

    void SetVrControls(string settingType, string value)
    {

    }

    #endregion


    #region AR Scene
    /// <summary>
    /// Seeds 0.1 if the key is absent, then shows the stored float in both the slider and the
    /// label.
    /// </summary>
    public void LoadGenomeScale()
    {
        if (!PlayerPrefs.HasKey("GenomeScale_AR"))
        {
            PlayerPrefs.SetFloat("GenomeScale_AR", GenomeScale_DEFAULT);
        }
        GenomeScale_slider.value = PlayerPrefs.GetFloat("GenomeScale_AR");
        GenomeScale_text.text = PlayerPrefs.GetFloat("GenomeScale_AR").ToString();
    }

    public void UpdateGenomeScale()
    {
        float value = GenomeScale_slider.value;
        // Rounds to one decimal: 0.437 becomes 4.37, then 4, then 0.4.
        value = Mathf.Round(value * 10f) / 10f;
        GenomeScale_text.text = value.ToString();
        PlayerPrefs.SetFloat("GenomeScale_AR", value);
    }

    public void TutorialAutoMode_Initial()
    {
        // GetSavedSetting stores the default "On" if the key is missing. With "On", the Tutorial
        // section opens and the auto-load message box is enabled.
        if (GetSavedSetting("SETTING__TutorialAutoMode") == "On")
        {
            print("TutorialAutoMode_Initial " + 1);

            GenomeManager.MenuSystem.LoadSection("Tutorial");
            GenomeManager.TutoriaManager.EnableAutoLoadMessageBox(true);            
        } else
        {
            GenomeManager.TutoriaManager.EnableAutoLoadMessageBox(false);
        }
    }

    #endregion


    #region Auto Settings

    public void UpdatePlayerPrefs(Slider slider)
    {
        // Unlike UpdateGenomeScale, the slider value is stored unrounded.
        float value = slider.value;
        PlayerPrefs.SetFloat("GenomeScale_AR", value);
        GenomeScale_text.text = PlayerPrefs.GetFloat("GenomeScale_AR").ToString();
    }

    #endregion

    #region LOCAL DB

    public void ResetDownloadDefaultDBPlayerPref()
    {
        PlayerPrefs.SetString("DownloadDefaultDB", "True");
    }
    #endregion

    #region Genome Loading
    public void ResetDefaultBookmarkPlayerPref()
    {
        PlayerPrefs.SetString("AutoSaveState", "");
    }

    #endregion
}
