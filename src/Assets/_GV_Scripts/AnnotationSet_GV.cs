/*
 * Stores annotations and returns, in list order, every one whose span overlaps a queried range.
 */
using System.Collections.Generic;
using UnityEngine;
public class AnnotationSet_GV : MonoBehaviour {
    public List<Annotation_GV> Annotations;
    public string SourceFile;

    public List<Annotation_GV> Query(int start, int end)
    {
        var annotations = new List<Annotation_GV>();

        foreach (var annotation in Annotations)
        {
            // Overlap is inclusive at both ends: an annotation with Start 10 and End 20 matches a
            // query of 20..30 but not 21..30.
            if (annotation.Start <= end && annotation.End >= start)
            {
                annotations.Add(annotation);
            }
        }
        return annotations;
    }
}
