/*
 * Stores a rendered segment's first and last points and source file, hidden from the inspector.
 */
using UnityEngine;

public class Segment_GV : MonoBehaviour
{
    [HideInInspector]
    public DataPoint_GV start;
    [HideInInspector]
    public DataPoint_GV end;
    [HideInInspector]
    public string sourceFile;
}
