using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NumberPadManager : MonoBehaviour
{
    public Text inputTextField;
    public InputField inputField;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }



    // Append pressed key to the input field
    public void UpdateInputField(string c)
    {
        // Appends the whole string, so one key can insert more than one character.
        inputField.text += c;
    }

    public void ClearTextField()
    {
        inputField.text = "";
    }

    // Remove last character
    public void DeleteTextField()
    {
        // Remove(-1) would throw on an empty field.
        if (inputField.text.Length > 0)
        {
            inputField.text = inputField.text.Remove(inputField.text.Length - 1);
        }
    }
}
