/*
 * Fills a ChartAndGraph graph with points, either from a fixed demo set at start or from Setup.
 * Consecutive pairs of points go into their own category, so each pair is drawn as a separate line
 * segment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ChartAndGraph;

public class DataPanel_Graph_GV : MonoBehaviour
{
    public GraphChart Graph;
    public Material lineMaterial;
    public float lineThickness;
    public MaterialTiling lineTiling;
    public Material innerFill;
    public bool stretchFill;
    public Material pointMaterial;
    public double pointSize;
    public ChartItemEffect lineHoverPrefab;
    public ChartItemEffect pointHoverPrefab;
    public GameObject graphObj;
    public Text label;
    public int TotalPoints = 5;
    public bool SetupDemo;

    void Start()
    {

        // Nothing is drawn without a graph, and the demo data is only drawn when SetupDemo is set.
        if(Graph == null){
            return;
        }

        if(SetupDemo == true){
            List<Vector2> dataPoints = GetDataPoints();
            SetAnnotationGraph(dataPoints);
        }
       
    }

    public void Setup(List<Vector2> dataPoints){
        SetAnnotationGraph(dataPoints);
    }

    /// <summary>
    /// Demo data: ten points, which SetAnnotationGraph splits into five two-point segments.
    /// </summary>
    List<Vector2> GetDataPoints(){
        List<Vector2> dataPoints = new List<Vector2>();

        dataPoints.Add(new Vector2(10000, 0.15f));
        dataPoints.Add(new Vector2(11000, 0.15f));
        dataPoints.Add(new Vector2(11000, 0f));
        dataPoints.Add(new Vector2(14000, 0f));
        dataPoints.Add(new Vector2(14000, 0.25f));
        dataPoints.Add(new Vector2(15000, 1));
        dataPoints.Add(new Vector2(15000, 0f));
        dataPoints.Add(new Vector2(18000, 0f));
        dataPoints.Add(new Vector2(18000, 0.575f));
        dataPoints.Add(new Vector2(20000, 0.575f));

        return dataPoints;

    }
    
    public void SetAnnotationGraph(List<Vector2> dataPoints){

        GraphChartBase graph = Graph.GetComponent<GraphChartBase>();
        if (graph != null)
        {
            // Shows the label "---" for horizontal value 0.
            graph.HorizontalValueToStringMap [0] = "---";



            // Segment segmnetGame
            graph.DataSource.StartBatch();
        
            // Each even index opens a new category numbered i / 2 + 1. Indices 0 and 1 go to
            // "Segment #1", 2 and 3 to "Segment #2". With an odd count, the last point sits alone
            // in its own segment.
            int segment = 1;
            for (int i = 0; i < dataPoints.Count; i++)
            {
                if(i % 2 == 0){
                    segment = (i / 2) + 1;
                
                    string category = "Segment #" + segment;
                    graph.DataSource.AddCategory(category, lineMaterial, lineThickness, lineTiling, innerFill, stretchFill, pointMaterial, pointSize);
                    graph.DataSource.Set2DCategoryPrefabs(
                        category,
                        lineHoverPrefab,
                        pointHoverPrefab);
                }

                // Add all items to current segment
                graph.DataSource.AddPointToCategory("Segment #" + segment.ToString(), dataPoints[i].x, dataPoints[i].y, -1);
            }
           
            // Closes the batch opened before the loop, so all category and point additions above
            // are grouped in it.
            graph.DataSource.EndBatch();
        }
    }


}
