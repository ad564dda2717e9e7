/*
 * Draws a model as a polyline. Setup clears the old points, reads the CSV at the given file path
 * line by line, scales each row's x, y and z by ModelScale, and hands the positions to LineRender
 * in file order. Unlike the mesh path, it neither sorts by index nor skips malformed rows.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

public class Model_LineRender_GV : MonoBehaviour
{
    [Header("Model Points")]
    public List<Vector3> ModelPoints = new List<Vector3>();

    public string ModelFileCSV = "/Users/user/Library/Application Support/ExampleLab/3DGV - 3D Genome Viewer/Genome Database/Human/GRCh38b/Cells/Sample_CellB/Models/MDS/1.csv";

    public float CurrentScale = 5f;
    /// <summary>
    /// Uniform factor applied to every coordinate; with 200, (0.01, 0.02, 0) becomes (2, 4, 0).
    /// </summary>
    public float ModelScale = 200f;
    public Vector3 ModelPosition = Vector3.zero;

    [Header("LineRender")]
    public LineRenderer LineRender;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Setup(string modelFileCSV)
    {
        ModelFileCSV = modelFileCSV;
        ModelPoints.Clear();
        LoadFile(ModelFileCSV);
        CreateModel();
    }

    private void LoadFile(string file)
    {
        print("[Model_GV][LoadFile] : " + file);
        // The using block closes the reader even if parsing a line throws.
        using (StreamReader streamReader = new StreamReader(file))
        { 
            while (!streamReader.EndOfStream)
            {
                AddPoint(streamReader.ReadLine());
            }
        }
        print("[Model_GV][LoadFile] : " + ModelPoints.Count);
    }

    /// <summary>
    /// Reads fields 2 to 4 as x, y, z; a line with fewer than five fields, such as a blank line,
    /// throws, as does a non-numeric header row.
    /// </summary>
    private void AddPoint(string line)
    {
        string[] values = line.Split(',');

        float x = float.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture);
        float y = float.Parse(values[3], System.Globalization.CultureInfo.InvariantCulture);
        float z = float.Parse(values[4], System.Globalization.CultureInfo.InvariantCulture);

        Vector3 pointPosition = new Vector3(x, y, z);
        float scaleMultiplier = ModelScale;
        Vector3 ScaleMultiplierFactor = new Vector3(
            scaleMultiplier, scaleMultiplier, scaleMultiplier
        );

        pointPosition = Vector3.Scale(pointPosition, ScaleMultiplierFactor);

        ModelPoints.Add(pointPosition);
    }

	private void CreateModel()
	{
        int positionCount = ModelPoints.Count;
        // The position count is set first so every SetPosition index is valid.
        LineRender.positionCount = positionCount;
        for(int i = 0; i < positionCount; i++)
        {
            LineRender.SetPosition(i, ModelPoints[i]);
        }
	}

    private void UpdateModel(Vector3 updatedPosition, float updatedScale)
    {
    }
    private void UpdateScaleCheck()
    {

    }
    private void UpdateScale()
    {

    }
    private void UpdatePositionCheck()
    {

    }
    private void UpdatePosition()
    {

    }
    private void UpdateModel()
    {

    }
}
