/*
 * A single settings row holding an ID and a string Value, shown through a slider with a label or
 * through a set of radio buttons. SetSettings pushes a value into the widgets without applying it.
 * UpdateSettings reads the slider back, rounds it, and hands the row to the manager, which applies
 * its Value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsManager_Item_GV : MonoBehaviour
{
    public SettingsManager_GV SettingsManager;

    [Header("ID / Value")]
    public string ID;
    public string Value;

    [Header("Input Type")]
    [SerializeField]
    public _InputType InputType;
    public enum _InputType { Slider, TextField, RadioButtons }

    [Header("Slider")]
    public Slider Slider;
    public Text Value_txt;

    [Header("Radio Buttons")]
    public List<Button> Buttons;
    public List<Button> ButtonsValues;
    public Button Button_selected;

    void Start()
    {

    }

    void Update()
    {

    }

    public void UpdateSettings()
    {
        switch (InputType)
        {
            case _InputType.Slider:
                float value = Slider.value;
                // Rounds to one decimal: 7.46 becomes 74.6, then 75, then 7.5.
                value = Mathf.Round(value * 10f) / 10f;
                Value_txt.text = value.ToString();
                Value = value.ToString();
                break;
            case _InputType.TextField:

                break;
            default:
                break;
        }

        // For radio buttons and text fields Value is not refreshed here, so whatever SetSettings
        // last stored is sent.
        SettingsManager.UpdateSettings(gameObject);
    }

    public void SetSettings(string value)
    {
        switch (InputType)
        {
            case _InputType.Slider:
                Value = value;
                Value_txt.text = value;
                // float.Parse throws on an empty or non-numeric value.
                Slider.value = float.Parse(Value);
                break;

            case _InputType.RadioButtons:
                Value = value;

                foreach (var b in Buttons)
                {
                    // Buttons are matched by name: value "On" matches "On (Button)". The match is
                    // disabled to mark it as selected, and all others are enabled. TextField rows
                    // are left unchanged.
                    if (b.name == (value + " (Button)"))
                    {
                        b.interactable = false;
                    } else
                    {
                        b.interactable = true;
                    }

                }

                break;
            default:
                break;
        }
    }

    
}
