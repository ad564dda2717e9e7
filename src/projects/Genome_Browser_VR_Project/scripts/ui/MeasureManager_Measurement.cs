/*
 * Holds one on-screen measurement: two endpoint objects, the line between them, attached data
 * panels and the measured distance.
 */
using System.Collections.Generic;
using GenomeBrowser;
using UnityEngine;

public class MeasureManager_Measurement : MonoBehaviour
{

    public List<GameObject> DataPanels;
    public GameObject point1;
    public GameObject point2;
    public LineRenderer line;
    public float distance;
    public Vector3 point_1;
    public Vector3 point_2;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void FixedUpdate()
    {
    }

    /// <summary>
    /// Measures between the two endpoint objects' world positions, not the stored vectors.
    /// </summary>
    void UpdateDistance()
    {
        this.distance = Vector3.Distance(this.point1.transform.position, this.point2.transform.position);
    }

    void DisplayDistance()
    {
        
    }

    /// <summary>
    /// Sets the line's first two positions and the straight-line distance from the given vectors,
    /// so the line renderer needs at least two positions.
    /// </summary>
    public void SetMeasurement(Vector3 p1, Vector3 p2)
    {
        this.point_1 = p1;
        this.point_2 = p2;

        this.line.SetPosition(0, this.point_1);
        this.line.SetPosition(1, this.point_2);
        this.distance = Vector3.Distance(point_1, point_2);
    }
    
    public void AddDataPanel(GameObject dp)
    {
        this.DataPanels.Add(dp);
    }
}
