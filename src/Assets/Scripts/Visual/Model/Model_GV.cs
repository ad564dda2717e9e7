/*
 * Holds one model's source file and its points sorted by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class Model_GV : MonoBehaviour
{
    public string SourceFile;
    public List<DataPoint_GV> Points;
    public int PointsCount;

    public void Setup(string sourceFile, List<DataPoint_GV> points)
    {
        // Sorts the caller's list in place and keeps a reference to it, not a copy.
        points.Sort(delegate (DataPoint_GV x, DataPoint_GV y)
        {
            return x.Index.CompareTo(y.Index);
        });

        SourceFile = sourceFile;
        Points = points;

        PointsCount = points.Count;
    }

    public void Setup(Model_GV model)
    {
        Setup(model.SourceFile, model.Points);
    }

    public int GetMaxPointBP()
    {
        // Returns the last point after sorting; throws on an empty list.
        return Points[Points.Count - 1].Bp_index;
    }
}
