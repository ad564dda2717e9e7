/*
 * Switches between the search panel's sections, showing one at a time and starting on "SearchMenu"
 * whenever the panel is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Sirenix.OdinInspector;

public class Search_GV : SerializedMonoBehaviour
{
    [Header("Default Settings")]
    public Dictionary<string, GameObject> Sections = new Dictionary<string, GameObject>()
    {
        {"SearchPosition", null},
        {"SearchGene", null},
        {"SearchDisaese", null},
        {"SearchMenu", null},
    };

    void Start()
    {
     
    }

    void Update()
    {
        
    }

    void OnEnable(){
        LoadSection("SearchMenu");
    }

    /// <summary>
    /// Every section object must be assigned. An unknown name throws KeyNotFoundException after all
    /// sections are already hidden.
    /// </summary>
    public void LoadSection(string _section){
        foreach(KeyValuePair<string, GameObject> item in Sections){
            item.Value.SetActive(false);
        }
        
        Sections[_section].SetActive(true);
    }

}
