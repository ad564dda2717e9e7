using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

// The viewer's menu (on its canvas): one section open at a time, and the sign that the user's movement is locked
public class MenuSystem_GV : SerializedMonoBehaviour
{
    [Header("Menu Items (Sections)")]
    public Dictionary<string, GameObject> MenuItems = new Dictionary<string, GameObject>()
    {
        { "Genome", null },
        { "Search", null },
        { "DataPanels", null },
        { "Bookmarks", null },
        { "Tutorial", null }
    };

    [Header("Lock Movement")]
    public GameObject LockMovement_Icon;

    public void LoadSection(string section)
    {
        // The open section stays as it is (a data panel opened while the data panels show)
        foreach (KeyValuePair<string, GameObject> item in MenuItems)
        {
            item.Value.SetActive(item.Key == section);
        }
    }

    public void CloseSection(string section)
    {
        MenuItems[section].SetActive(false);
    }

    public void LockMovementUI(bool b)
    {
        LockMovement_Icon.SetActive(b);
    }
}
