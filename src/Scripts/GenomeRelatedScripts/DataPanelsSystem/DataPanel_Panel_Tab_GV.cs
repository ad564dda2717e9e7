/*
 * Fills one tab of a data panel with a graph and a table, for either genes or annotations over a
 * base-pair range. Setup_Genes and Setup_Annotations each turn the items into graph points for the
 * graph component, then build a dictionary of rows for the table component. The owning panel reads
 * StartPosition and EndPosition in disease-search mode to show this tab's range.
 */
using System.Collections.Generic;
using UnityEngine;



public class DataPanel_Panel_Tab_GV : MonoBehaviour
{
    /*=====================================
     *
     * 
     *      Table Manager
     *      
     * 
     * =====================================*/

    [Header("Table Manager")]
    public DataPanel_Panel_Table_GV DataPanel_Table;
    
    /*=====================================
     *
     * 
     *      Graph Manager
     *      
     * 
     * =====================================*/

    [Header("Graph Manager")]
    public DataPanel_Graph_GV DataPanel_Graph;
    
    /*=====================================
     *
     * 
     *      Tab ID
     *      
     * 
     * =====================================*/

    [Header("Tab ID")]
    public string ID = "";
    /// <summary>
    /// In the shown code these are set only on the disease-search path, so other tabs leave both at
    /// 0.
    /// </summary>
    public int StartPosition;
    public int EndPosition;
    public string Type = "";
    /*=====================================
     *
     *
     *      Startup
     *      
     *      
     *      
     * =====================================*/

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Setup(string type, GeneSet_GV geneSet, List<Gene_GV> genes, int startPosition, int endPosition)
    {
    }

    public void Setup_Genes(GeneSet_GV geneSet, List<Gene_GV> genes, int startPosition, int endPosition)
    {   
        // set up graph
        List<Vector2> dataPoints = GetDataPoints_Graph(genes, startPosition, endPosition);
        Setup_Graph(dataPoints);
        
        // Set up table
        Dictionary<int, string[]> tableDatabase_genes = GetDataPoints_Table(geneSet, genes, startPosition, endPosition);
        Setup_Table(tableDatabase_genes);
    }

    public void Setup_Annotations(AnnotationSet_GV annotationSet, List<Annotation_GV> annotations, int startPosition, int endPosition)
    {
        // set up graph

        List<Vector2> dataPoints = GetDataPointsAnnotation_Graph(annotations, startPosition, endPosition);
        Setup_Graph(dataPoints);
        
        // Set up table
        Dictionary<int, string[]> tableDatabase = GetDataPointsAnnotations_Table(annotationSet, annotations, startPosition, endPosition);
        Setup_Table(tableDatabase);
    }


    /*=====================================
     *
     * 
     *
     *
     *      Table Manager
     *      
     * 
     * =====================================*/
    
    public void Setup_Table(Dictionary<int, string[]> dataPoints)
    {
        DataPanel_Table.Setup(dataPoints);
    }

    /// <summary>
    /// Row 0 is the gene heading, and data rows take keys 1, 2, 3 and so on in query order; the
    /// table depends on these contiguous keys when it iterates by index. Rows come from querying
    /// geneSet over the range again, not from the genes argument. Each row has five columns,
    /// matching TableHeading_Genes.
    /// </summary>
    public Dictionary<int, string[]> GetDataPoints_Table(GeneSet_GV geneSet, List<Gene_GV> genes, int startPosition, int endPosition)
    { 
        Dictionary<int, string[]> dict = new Dictionary<int, string[]>();
        
        string[] headingRow = DataPanel_Table.TableHeading_Genes;
        dict.Add(0, headingRow);

        int row = 1;
        int columnCount = 5;
        foreach(var gene in geneSet.Query(startPosition, endPosition))
        {
            string[] columns = new string[columnCount];
            columns [0] = gene.Chr;
            columns [1] = gene.Name;
            columns [2] = gene.Start.ToString();
            columns [3] = gene.End.ToString();
            columns [4] = gene.Direction;

            dict.Add(row, columns);
            row++;
        }

        return dict;
    }

    /// <summary>
    /// Uses the same layout as the gene table, with four columns matching TableHeading_Annotations.
    /// An empty query leaves only the heading at key 0.
    /// </summary>
    public Dictionary<int, string[]> GetDataPointsAnnotations_Table(AnnotationSet_GV annotationSet, List<Annotation_GV> annotation, int startPosition, int endPosition)
    {
        Dictionary<int, string[]> dict = new Dictionary<int, string[]>();

        string[] headingRow = DataPanel_Table.TableHeading_Annotations;
        dict.Add(0, headingRow);
        int row = 1;
        int columnCount = 4;
        foreach (var _annotation in annotationSet.Query(startPosition, endPosition)) {
            
            string[] columns = new string[columnCount];
            columns[0] = _annotation.Chr;
            columns[1] = _annotation.Start.ToString();
            columns[2] = _annotation.End.ToString();
            columns[3] = _annotation.Score.ToString();

            dict.Add(row, columns);
            row++;
        }

        return dict;
    }
    
    /*=====================================
     *
     * 
     *
     *      Graph Manager
     *      
     * 
     * =====================================*/
    public void Setup_Graph(List<Vector2> dataPoints)
    {
        DataPanel_Graph.Setup (dataPoints);
    }

    /// <summary>
    /// Produces two points per gene at its unclamped start and end, both at height 0.5;
    /// startPosition and endPosition are not used. For example, a gene spanning 120–180 gives (120,
    /// 0.5) and (180, 0.5).
    /// </summary>
    public List<Vector2> GetDataPoints_Graph(List<Gene_GV> genes, int startPosition, int endPosition)
    { 
        List<Vector2> dataPoints = new List<Vector2>();

        for (int i = 0; i < genes.Count; i++)
        {
            Vector2 p1 = new Vector2();
            p1.x = genes [i].Start;
            p1.y = 0.5f;
            dataPoints.Add(p1);

            Vector2 p2 = new Vector2();
            p2.x = genes [i].End;
            p2.y = 0.5f;
            dataPoints.Add(p2);
        }

        return dataPoints;
    }
    
    /// <summary>
    /// Works like the gene graph, but each pair's height is the annotation's Score. An annotation
    /// spanning 300–400 with score 2 gives (300, 2) and (400, 2).
    /// </summary>
    public List<Vector2> GetDataPointsAnnotation_Graph(List<Annotation_GV> annotations, int startPosition, int endPosition)
    { 
        List<Vector2> dataPoints = new List<Vector2>();

        for (int i = 0; i < annotations.Count; i++)
        {
            Vector2 p1 = new Vector2();
            p1.x = annotations [i].Start;
            p1.y = annotations [i].Score;
            dataPoints.Add(p1);

            Vector2 p2 = new Vector2();
            p2.x = annotations [i].End;
            p2.y = annotations [i].Score;
            dataPoints.Add(p2);
        }

        return dataPoints;
    }
}
