/*
 * Connects the settings UI rows to Settings_GV. SettingItem maps each setting key to a row
 * carrying a SettingsManager_Item_GV. In Awake each row is filled from saved values; UI edits then
 * flow back through UpdateSettings(GameObject) into Settings_GV.UpdateSettings. Reset restores
 * defaults both in PlayerPrefs and in the rows. Section tabs and containers share names, so
 * EnableSection can show one container and disable its tab.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;

public class SettingsManager_GV : SerializedMonoBehaviour
{

    [Header("Settings Manager")]
    public Settings_GV Settings;

    [Header("Default Settings")]
    public Dictionary<string, GameObject> SettingItem = new Dictionary<string, GameObject>()
    {
        { "SETTING__UserSpeed", null },
        { "SETTING__MusicVolume", null },
        { "SETTING__GenomeScale", null },
        { "SETTING__AutoEnableGenes", null },
        { "SETTING__AnnotationConfidenceMode", null },
        { "SETTING__HoverSelectionWidth", null },
        { "SETTING__DeveloperMode", null },
        { "SETTING__TutorialAutoMode", null },
    };

    [Header("Section - Tabs")]
    public Dictionary<string, GameObject> SectionTabs = new Dictionary<string, GameObject>()
    {
        { "Genome", null },
        { "User", null },
        { "Sound", null },
    };

    [Header("Section - Containers")]
    public Dictionary<string, GameObject> SectionContainers = new Dictionary<string, GameObject>()
    {
        { "Genome", null },
        { "User", null },
        { "Sound", null },
    };
    void Awake()
    {
        // Runs in Awake. GetSavedSetting writes any missing default, so rows always get a value.
        LoadSavedSettings();
    }
    void Start()
    {

    }

    void Update()
    {

    }

    public void LoadSavedSettings()
    {
        LogSystem.Instance.Log("<b>[SettingsManager_GV][LoadSavedSettings] :</b> START");
        foreach (var item in SettingItem)
        {
            // The key comes from the row's ID, not the dictionary key. SetPlayerSettingUI then
            // indexes SettingItem by that ID, so the two must match.
            string key = item.Value.GetComponent<SettingsManager_Item_GV>().ID;
            string Value = Settings.GetSavedSetting(key); ;
            string defaultValue = Settings.DefaultSettings[key][1];
            // An empty stored string is replaced by the default for display only; it is not saved
            // back.
            if (Value == "")
            {
                Value = defaultValue;
            }

            // This only updates the widgets. The scene is not changed until the row reports back.
            SetPlayerSettingUI(key, Value);

            LogSystem.Instance.Log("<b>[SettingsManager_GV][LoadSavedSettings] :</b> " +key + " / "+ Value);
        }
        LogSystem.Instance.Log("<b>[SettingsManager_GV][LoadSavedSettings] :</b> FINISHED");
    }

    public void UpdateSettings(GameObject settingManagerItem)
    {
        string ID = settingManagerItem.GetComponent<SettingsManager_Item_GV>().ID;
        string Value = settingManagerItem.GetComponent<SettingsManager_Item_GV>().Value;

        Settings.UpdateSettings(ID, Value);
        LogSystem.Instance.Log("<b>[SettingsManager_GV][UpdateSettings] :</b> " + ID + " / " + Value);
    }

    /// <summary>
    /// Sets the row, then asks it to report. For sliders this rounds the value and calls
    /// UpdateSettings(GameObject), which applies it through Settings_GV.
    /// </summary>
    public void UpdateSettings(string key, string value)
    {
        var item = SettingItem[key];
        item.GetComponent<SettingsManager_Item_GV>().SetSettings(value);
        item.GetComponent<SettingsManager_Item_GV>().UpdateSettings();
    }

    void SetPlayerSettingUI(string key, string value)
    {
        SettingItem[key].GetComponent<SettingsManager_Item_GV>().SetSettings(value);
    }

    public void ResetSettingsToDefault()
    {
        Settings.ResetSettings();
        foreach (var item in SettingItem)
        {
            string key = item.Value.GetComponent<SettingsManager_Item_GV>().ID;
            string defaultValue = Settings.DefaultSettings[key][1];
            SetPlayerSettingUI(key, defaultValue);
        }
        LogSystem.Instance.Log("<b>[SettingsManager_GV][ResetSettingsToDefault] :</b> COMPLETED");
    }

    public void EnableSection(string section)
    {
        // All containers are hidden and all tabs enabled first. Then only the chosen container is
        // shown, and its tab is made non-interactable to mark it as current. An unknown section
        // throws after everything is already hidden.
        foreach (var item in SectionContainers)
        {
            item.Value.SetActive(false);
        }
        SectionContainers[section].SetActive(true);

        foreach (var item in SectionTabs)
        {
            item.Value.GetComponent <Button>().interactable = true;
        }
        SectionTabs[section].GetComponent<Button>().interactable = false;
        LogSystem.Instance.Log("<b>[SettingsManager_GV][EnableSection] :</b> " + section);
    }
}
