/*
 * Plain data component holding one annotation's location, name, raw and formatted score, score
 * bounds and merge count.
 */
using UnityEngine;

public class AnnotationVisuals_Element_GV : MonoBehaviour
{
    public string Chr;
    public string Name;

    public int Start;
    public int End;
    public float Score;
    public float ScoreMin;
    public float ScoreMax;
    public float FormatedScore;
    public int MergeCount;

    public string File;
}
