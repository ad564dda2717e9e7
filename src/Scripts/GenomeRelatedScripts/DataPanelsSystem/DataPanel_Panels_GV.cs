/*
 * Holds a reference to the data-panel system for the panels list section. Its lifecycle methods do
 * nothing.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class DataPanel_Panels_GV : MonoBehaviour
{
    /*=====================================
     *
     * 
     *      DataPanel System
     *      
     * 
     * 
     * =====================================*/

    public DataPanel_System_GV DataPanel_System;
    void Start()
    {
    }

    void Update()
    {
    }

    private void OnDisable()
    {
    }
}
