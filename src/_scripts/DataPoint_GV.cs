/*
 * Value-type record tying a Position to Bp_index, Index and SourceFile.
 */
using System;
using UnityEngine;

public struct DataPoint_GV
{
    public Vector3 Position { get; set; }
    public int Bp_index;
    public int Index;
    public string SourceFile;
}
