/*
 * Groups a SourceFile's Visuals list, Container object and Enabled flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageProp_GV
{
    public string SourceFile;
    public List<GameObject> Visuals;
    public GameObject Container;
    public bool Enabled;

}
