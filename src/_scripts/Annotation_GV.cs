/*
 * Holds one annotation record: Chr, Name, Start, End, Score and its AnnotationSet.
 */
using UnityEngine;

public class Annotation_GV : MonoBehaviour
{
    public AnnotationSet_GV AnnotationSet;
    public string Chr;
    public string Name;
    public int Start;
    public int End;
    public float Score;
}
