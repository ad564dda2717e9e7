/*
 * Holds one annotation record on a GameObject: chromosome, name, start and end, score values,
 * merge count and source file.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class GV_Annotation__Element : MonoBehaviour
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
