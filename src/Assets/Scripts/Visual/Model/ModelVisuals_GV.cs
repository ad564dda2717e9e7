/*
 * Turns a genome model CSV into a rendered tube mesh. CreateModel reads the file text through the
 * genome manager's database and parses the rows into scaled data points. In AR mode it shifts them
 * so their bounding-box center sits half the model's height above the target marker, wraps them in
 * a Model_GV sorted by index, and starts a coroutine. That coroutine builds the spline vertices,
 * triangles and UVs on worker threads, assigns the mesh on the main thread, moves the center
 * marker to the mesh bounds and finally queries the confidence score. Setup must run before
 * parsing because it sets the scale the parser multiplies by and the spline used for meshing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Threading.Tasks;

public class ModelVisuals_GV : MonoBehaviour
{
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header("Render System")]
    public RenderSystem_GV RenderSystem;

    // Reference to the center
    public GameObject ModelCenter_Obj;

    /// <summary>
    /// Overwritten by Setup from the genome manager; the parser multiplies coordinates by its
    /// square, so a value of 2 gives a factor of 4.
    /// </summary>
    [Header("Ratio of units in data to world space")]
    [Range(1, 100)]
    public float GenomeScale = 1.0f;

    /// <summary>
    /// Also set from the genome manager's genome scale in Setup, and passed to the spline when
    /// vertices are created.
    /// </summary>
    [Header("Ratio of units in data to world space")]
    [Range(1, 100)]
    public float ModelScale = 1.0f;

    [Header("Reference to the container")]
    public GameObject Models;

    [Header("Model Prefab")]
    public GameObject Model_prefab;

    [Header("Total polygon sides")]
    public int PolygonSides = 5;

    [Header("The spline ")]
    private Spline_GV Spline;

    /// <summary>
    /// Used as given only for models with 200 or more points; smaller models are meshed with 10
    /// steps.
    /// </summary>
    [Header("Number of interpolating steps we will take between each actual data point")]
    [Range(1, 50)]
    public int InterpolateSteps = 2;

    [Header("The material used on a spline model")]
    public Material SplineMaterial;

    [Header("Color that will be assigned to spline")]
    public Color SplineColor = Color.green;

    /// <summary>
    /// Assigned as soon as the prefab is instantiated, before its mesh exists; check
    /// ModelGeneratedComplete to know the mesh is ready.
    /// </summary>
    [Header("Current Model")]
    public GameObject CurrentModel;

    [Header("Enable Test Model")]
    public bool EnableDefaultModel = false;

    private float ScaleMultiplier = 2.0f;
    /// <summary>
    /// Cleared at the start of CreateModel and set only after the mesh, material and center marker
    /// are in place.
    /// </summary>
    public bool ModelGeneratedComplete;
	
	/// <summary>
	/// Replaced by the argument of each CreateModel call.
	/// </summary>
	[Header("Source File")]
	public string SourceFile = "/Users/user/Library/Application Support/ExampleLab/3DGV - 3D Genome Viewer/Genome Database/Human/GRCh38b/Cells/Sample_CellA/Models/MDS/1.csv";

	public ModelConfidence_GV ModelConfidence;

    /// <summary>
    /// Marker objects read only by TestAR; TestAR_Target must be assigned before calling it.
    /// </summary>
    public GameObject TestAR1;
    public GameObject TestAR_Target;

    [Header("LineRender")]
    public LineRenderer LineRender;

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Copies the genome scale into both scale fields and rebuilds the spline with PolygonSides
    /// sides and 0.01 × GenomeScale as its second argument, for example 0.05 for a scale of 5.
    /// </summary>
    public void Setup()
    {
        GenomeScale = GenomeManager.GetGenomeScale();
        ModelScale = GenomeManager.GetGenomeScale();

        Spline = new Spline_GV(PolygonSides, 0.01f * GenomeScale);
    }

    public void CreateModel(string sourceFile)
    {
        // Cleared first so anything polling the flag waits for the new coroutine to finish.
        ModelGeneratedComplete = false;
        Setup();
        SourceFile = sourceFile;

		LogSystem.Instance.Log("[ModeVisuals_GV][CreateModel] : "+ sourceFile);

        // Old models are removed before the new one is instantiated; Unity's Destroy is deferred
        // to the end of the frame, so they may still be listed as children during this frame.
        DeleteAllModels();

		string sourceFile_text = GenomeManager.Database.GetDatabaseFileText(sourceFile);
		LogSystem.Instance.Log("[ModeVisuals_GV][CreateModel][sourceFile_text.count] : "+ sourceFile_text.Length);

		float height = 0;
		List<DataPoint_GV> points = GetModelDataPoints(sourceFile_text, sourceFile, ref height);
        // Exact, case-sensitive match; any other mode keeps the parsed positions unshifted.
        if(GenomeManager.Player.Mode == "Ar")
        {
            points = GetModelDataPoints_AR(points, height);
        }

		LogSystem.Instance.Log("[ModeVisuals_GV][CreateModel][points.count] : "+ points.Count);

		Model_GV model = new Model_GV();
		// Setup sorts the points by Index in place, so the mesh follows index order rather than
		// file order.
		model.Setup(SourceFile, points);

		LogSystem.Instance.Log("[ModeVisuals_GV][CreateModel][model.count] : "+ model.Points.Count);

		// Meshing runs as a coroutine, so CreateModel returns before the model is visible.
		StartCoroutine(ModelToRenderedModel(model));
    }

    /// <summary>
    /// Parses rows of five comma-separated fields: index, base-pair position, then x, y, z. Rows
    /// with any other field count, such as blank lines, are skipped, while a five-field row whose
    /// first field is not an integer makes Int32.Parse throw. The height out-parameter receives the
    /// z span of the scaled positions.
    /// </summary>
    private List<DataPoint_GV> GetModelDataPoints(string data, string sourceFile, ref float height)
    {
        bool scaleModel = true;

		height = 0f;
		float MaxHeight = 0f;
		float MinHeight = 0f;

		List<DataPoint_GV> points = new List<DataPoint_GV>();

		// Parse data
		var lines = data.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            var values = lines[i].Split(',');
            if (values.Length != 5)
                continue;

			int index = Int32.Parse(values[0]);

            float x = float.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture);
            float y = float.Parse(values[3], System.Globalization.CultureInfo.InvariantCulture);
            float z = float.Parse(values[4], System.Globalization.CultureInfo.InvariantCulture);

            Vector3 position = new Vector3(x, y, z);

            if(scaleModel)
            {
                // Example: GenomeScale 3 multiplies (1, 2, 0.5) by 9, giving (9, 18, 4.5).
                position *= GenomeScale * GenomeScale;
            }

            // Parsed as a float first so values in exponent form, such as 1.5e6, are accepted,
            // then truncated toward zero to an int.
            int bp = (int)float.Parse(values[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);

            DataPoint_GV dataPoint = new()
            {
                Index = index,
                Bp_index = bp,
                Position = position,
                SourceFile = sourceFile,
            };

			// Tests the text line index, not the point count: the range is seeded from a point
			// only when the first text line is a data row; otherwise it starts at 0 and always
			// includes 0.
			if (i == 0)
			{
				MinHeight = position.z;
				MaxHeight = position.z;
			}
			else
			{
				MinHeight = Mathf.Min(MinHeight, position.z);
				MaxHeight = Mathf.Max(MaxHeight, position.z);
			}

			// Add to list
			points.Add(dataPoint);
		}

		height = MaxHeight - MinHeight;

		return points;
    }

	/// <summary>
	/// Returns the span of the y values, max minus min; an empty or one-point list gives 0. For the
	/// cube corners in TestAR it is 1 - (-1) = 2.
	/// </summary>
	private float GetHeight(List<Vector3> dataPoints)
    {
		float MinHeight = 0f;
		float MaxHeight = 0f;

		for (int i = 0; i < dataPoints.Count; i++)
		{
			if (i == 0)
			{
				MinHeight = dataPoints[i].y;
				MaxHeight = dataPoints[i].y;
			}
			else
			{
				if(dataPoints[i].y < MinHeight)
				{
					MinHeight = dataPoints[i].y;
				}

				if(dataPoints[i].y > MaxHeight)
                {
					MaxHeight = dataPoints[i].y;
				}
			}
		}

		return MaxHeight - MinHeight;
	}

	/// <summary>
	/// Same y span as the Vector3 overload, read from each point's Position.
	/// </summary>
	private float GetHeight(List<DataPoint_GV> dataPoints)
	{
		float MinHeight = 0f;
		float MaxHeight = 0f;

		for (int i = 0; i < dataPoints.Count; i++)
		{
			if (i == 0)
			{
				MinHeight = dataPoints[i].Position.y;
				MaxHeight = dataPoints[i].Position.y;
			}
			else
			{
				if (dataPoints[i].Position.y < MinHeight)
				{
					MinHeight = dataPoints[i].Position.y;
				}

				if (dataPoints[i].Position.y > MaxHeight)
				{
					MaxHeight = dataPoints[i].Position.y;
				}
			}
		}

		return MaxHeight - MinHeight;
	}

	/// <summary>
	/// Visual check of the AR placement math on a 2-unit cube, with spheres for the cube's center
	/// (yellow), its corners (red), the shifted center (yellow) and the shifted corners (blue). The
	/// shift moves the center to the target marker raised by half the height, which is 1 unit here.
	/// </summary>
	public void TestAR()
    {
		List<Vector3> dataPoints = new List<Vector3>()
		{
            new Vector3(1, 1, -1),
            new Vector3(1, 1, 1),
            new Vector3(1, -1, 1),
            new Vector3(1, -1, -1),
            new Vector3(-1, 1, 1),
            new Vector3(-1, 1, -1),
            new Vector3(-1, -1, 1),
            new Vector3(-1, -1, -1)
        };

		Vector3 centerPosition_01 = GetModelCenterPosition(dataPoints);
		GeneratePoint("Center Position 1 (Center Position)", centerPosition_01, Color.yellow);

        for	(int p = 0; p < dataPoints.Count; p++)
        {
			GeneratePoint("Center Position 1 (Target Position)", dataPoints[p], Color.red);
		}

		float height = GetHeight(dataPoints);

		Vector3 targetPosition = TestAR_Target.transform.position;
        targetPosition.y += height / 2;

		Vector3 centerDistance = (targetPosition - centerPosition_01);
		// Equals targetPosition, since center plus (target minus center) is the target.
		Vector3 centerPosition_02 = (centerPosition_01 + centerDistance);
		GeneratePoint("Center Position 1 (Target Position)", centerPosition_02, Color.yellow);

		List<Vector3> dataPoints_new = new List<Vector3>();
		for(int p = 0; p < dataPoints.Count; p++)
        {
            Vector3 position = dataPoints[p] + centerDistance;
			GeneratePoint("Center Position 1 (Target Position)", position, Color.blue);
		}
	}

	/// <summary>
	/// Translates every point by one vector so the model's bounding-box center lands on the target
	/// marker raised by half the model's y span. Example: center (0, 5, 0), span 4 and marker (1,
	/// 0, 1) give target (1, 2, 1) and shift (1, -3, 1). points_Temp refers to the same list as
	/// points, so the caller's list is modified and returned.
	/// </summary>
	private List<DataPoint_GV> GetModelDataPoints_AR(List<DataPoint_GV> points, float height)
    {
		List<DataPoint_GV> points_Temp = points;
		Vector3 modelCenterPosition = GetModelCenterPosition(points_Temp);

		float height_calc = GetHeight(points);
		Vector3 targetPosition = GetTargetMarkerPosition();
		targetPosition.y += height_calc / 2;

		Vector3 centerDistance = (targetPosition - modelCenterPosition);
		Vector3 centerDistance_Test = (modelCenterPosition + centerDistance);

		List<Vector3> dataPoints_new = new List<Vector3>();
		DataPoint_GV dataPoint_Temp = new DataPoint_GV();
		for (int p = 0; p < points_Temp.Count; p++)
		{
            dataPoint_Temp = points_Temp[p];
			Vector3 position = dataPoint_Temp.Position + centerDistance;
			dataPoint_Temp.Position = position;
            // Writes the shifted copy back by index so the list holds the new position.
            points_Temp[p] = dataPoint_Temp;
		}

		return points_Temp;
	}

	/// <summary>
	/// Alternate placement in which the shift is the per-axis absolute difference between the model
	/// center and the marker, so each component is zero or positive whichever side the marker is
	/// on. Half the y span is subtracted from the shift and then added back by CenterModelPositions
	/// with enableHeight true, so the net y shift is the absolute difference.
	/// </summary>
	private List<DataPoint_GV> GetModelDataPoints_AR_Original(List<DataPoint_GV> points, float height)
	{
		bool scaleModel = true;
		bool GhotChangesOfLM = true;

        List<DataPoint_GV> points_Temp = points;

		LogSystem.Instance.Log("[ModelVisuals][GetModelDataPoints][height] : " + height);

		Vector3 targetPosition_Normal = GetTargetMarkerPosition();

		Vector3 modelCenterPosition_01 = GetModelCenterPosition(points_Temp);
		Vector3 centerDifference = new Vector3(
			Mathf.Abs(modelCenterPosition_01.x - targetPosition_Normal.x),
			Mathf.Abs(modelCenterPosition_01.y - targetPosition_Normal.y),
			Mathf.Abs(modelCenterPosition_01.z - targetPosition_Normal.z)
		);
        // The incoming height is replaced by the y span recomputed here.
        height = 0f;
        float MinHeight = 0f;
        float MaxHeight = 0f;
        for (int i = 0; i < points_Temp.Count; i++)
        {
            if (i == 0)
            {
                MinHeight = points_Temp[i].Position.y;
                MaxHeight = points_Temp[i].Position.y;
            }
            else
            {
                if (points_Temp[i].Position.y < MinHeight)
                {
                    MinHeight = points_Temp[i].Position.y;
                }

                if (points_Temp[i].Position.y > MaxHeight)
                {
                    MaxHeight = points_Temp[i].Position.y;
                }
            }
        }
        height = MaxHeight - MinHeight;

        centerDifference.y -= height / 2;

        Vector3 centerPositionNew = Vector3.zero;
        if (scaleModel)
        {
            CenterModelPositions(ref points_Temp, centerDifference, height, true);
            centerPositionNew = GetModelCenterPosition(points_Temp);
			print("*** centerPosition new V2 - " + centerPositionNew);
		}

        LogSystem.Instance.Log("[ModelVisuals][GetModelDataPoints()][Target Position] : " + targetPosition_Normal);
		LogSystem.Instance.Log("[ModelVisuals][GetModelDataPoints()][Center Position] : " + modelCenterPosition_01);
		LogSystem.Instance.Log("[ModelVisuals][GetModelDataPoints()][CenterDifference] : " + centerDifference);
		LogSystem.Instance.Log("[ModelVisuals][GetModelDataPoints()][centerPositionNew] : " + centerPositionNew);

		return points_Temp;
	}

	/// <summary>
	/// Like the method above, except that the y shift gains half the y span and
	/// CenterModelPositions adds nothing more. Example: center y 2, marker y 0 and span 4 give a y
	/// shift of 2 + 2 = 4.
	/// </summary>
	private List<DataPoint_GV> GetModelDataPoints_AR2(List<DataPoint_GV> points, float height)
	{
		bool EnableModelCentering = true;
		bool EnableHeight = false;

        List<DataPoint_GV> points_Temp = points;

		Vector3 targetPosition = GetTargetMarkerPosition();

		Vector3 modelCenterPosition = GetModelCenterPosition(points_Temp);
		Vector3 centerDifference = new Vector3(
			Mathf.Abs(modelCenterPosition.x - targetPosition.x),
			Mathf.Abs(modelCenterPosition.y - targetPosition.y),
			Mathf.Abs(modelCenterPosition.z - targetPosition.z)
		);

        height = 0f;
        float MinHeight = 0f;
        float MaxHeight = 0f;
        for (int i = 0; i < points_Temp.Count; i++)
        {
            if (i == 0)
            {
                MinHeight = points_Temp[i].Position.y;
                MaxHeight = points_Temp[i].Position.y;
            }
            else
            {
                if (points_Temp[i].Position.y < MinHeight)
                {
                    MinHeight = points_Temp[i].Position.y;
                }

                if (points_Temp[i].Position.y > MaxHeight)
                {
                    MaxHeight = points_Temp[i].Position.y;
                }
            }
        }
        height = MaxHeight - MinHeight;

        centerDifference.y += height / 2;

        LogSystem.Instance.Log("[ModelVisuals][GetModelDataPoints()][Height] : " + height);
        // EnableHeight is false, so this second half-height is not added.
        if (EnableHeight)
        {
            centerDifference.y += height / 2;
        }

		// MODEL CENTERING
		Vector3 centerPositionNew = Vector3.zero;
        if (EnableModelCentering)
        {
            CenterModelPositions(ref points_Temp, centerDifference, height, false);
            centerPositionNew = GetModelCenterPosition(points_Temp);
		}

        LogSystem.Instance.Log("[ModelVisuals][GetModelDataPoints()][Target Position] : " + targetPosition);
		LogSystem.Instance.Log("[ModelVisuals][GetModelDataPoints()][Center Position] : " + modelCenterPosition);
		LogSystem.Instance.Log("[ModelVisuals][GetModelDataPoints()][CenterDifference] : " + centerDifference);
		LogSystem.Instance.Log("[ModelVisuals][GetModelDataPoints()][centerPositionNew] : " + centerPositionNew);

		return points_Temp;
	}

    private Vector3 GetTargetMarkerPosition()
    {
        return GenomeManager.CenterTargetObject.transform.position;
    }

    /// <summary>
    /// Returns the center of the axis-aligned bounding box, not the mean of the points: with points
    /// at x = 0, 1 and 10 the center x is 5. An empty list throws on dataPoints[0].
    /// </summary>
    private Vector3 GetModelCenterPosition(List<DataPoint_GV> dataPoints)
    {
		Vector3 centerPosition;

		Vector3 minPoint = dataPoints[0].Position;
		Vector3 maxPoint = dataPoints[0].Position;
        Vector3 position;

		for (int i = 0; i < dataPoints.Count; i++)
		{
			position = dataPoints[i].Position;

			if (i == 0)
			{
				minPoint = position;
				maxPoint = position;
			}
			else
			{
				if (position.x < minPoint.x)
				{
					minPoint.x = position.x;
				}

				if (position.y < minPoint.y)
				{
					minPoint.y = position.y;
				}

				if (position.z < minPoint.z)
				{
					minPoint.z = position.z;
				}

				if (position.x > maxPoint.x)
				{
					maxPoint.x = position.x;
				}

				if (position.y > maxPoint.y)
				{
					maxPoint.y = position.y;
				}

				if (position.z > maxPoint.z)
				{
					maxPoint.z = position.z;
				}
			}
		}

		float centerX = (minPoint.x + maxPoint.x) / 2f;
		float centerY = (minPoint.y + maxPoint.y) / 2f;
		float centerZ = (minPoint.z + maxPoint.z) / 2f;

		centerPosition = new Vector3(centerX, centerY, centerZ);
        LogSystem.Instance.Log("<b>GetModelCenterPosition() : </b> " + centerPosition);

		return centerPosition;
    }

    /// <summary>
    /// Vector3 version of the bounding-box center; the TestAR cube corners at ±1 give (0, 0, 0).
    /// </summary>
    private Vector3 GetModelCenterPosition(List<Vector3> dataPoints)
    {
		Vector3 min = dataPoints[0];
		Vector3 max = dataPoints[0];

		for (int i = 0; i < dataPoints.Count; i++)
		{
			Vector3 position = dataPoints[i];

			if (i == 0)
			{
				min = position;
				max = position;
			}
			else
			{
				if (position.x < min.x)
				{
					min.x = position.x;
				}

				if (position.y < min.y)
				{
					min.y = position.y;
				}

				if (position.z < min.z)
				{
					min.z = position.z;
				}

				if (position.x > max.x)
				{
					max.x = position.x;
				}

				if (position.y > max.y)
				{
					max.y = position.y;
				}

				if (position.z > max.z)
				{
					max.z = position.z;
				}
			}
		}

		float centerX = (min.x + max.x) / 2f;
		float centerY = (min.y + max.y) / 2f;
		float centerZ = (min.z + max.z) / 2f;

		return new Vector3(centerX, centerY, centerZ);
	}

    /// <summary>
    /// Adds translatePosition to each point and, when enableHeight is set, a further height / 2 to
    /// y. For example, translate (1, 0, 0) with height 4 and enableHeight moves (0, 0, 0) to (1, 2,
    /// 0). Each change is written back into the list by index.
    /// </summary>
    private void CenterModelPositions(
        ref List<DataPoint_GV> dataPoints,
        Vector3 translatePosition,
        float height,
        bool enableHeight = false
    )
    {
        DataPoint_GV newDataPointItem = new DataPoint_GV();

        Vector3 position;

        for (int i = 0; i < dataPoints.Count; i++)
        {
            newDataPointItem = dataPoints[i];

            position = newDataPointItem.Position;
            position = new Vector3(
                position.x + translatePosition.x,
                position.y + translatePosition.y,
                position.z + translatePosition.z
            );

            Vector3 position2 = position;
            if (enableHeight)
            {
                position2.y += height / 2;
            }

            newDataPointItem.Position = position2;
            dataPoints[i] = newDataPointItem;
        }
    }

    /// <summary>
    /// Coroutine that instantiates the model prefab under Models, keeps it hidden until it is
    /// finished, and fills its mesh. Points[0] is always read, and with ends true Points[1] is read
    /// as well, so at least two points are needed then.
    /// </summary>
    IEnumerator ModelToRenderedModel(Model_GV model, bool ends = true)
    {
		GameObject visual = Instantiate(Model_prefab, Models.transform);
        visual.SetActive(false);
        visual.name = model.SourceFile;
        CurrentModel = visual;

        // Copies the source file and points into the prefab's own Model_GV, which sorts the list
        // again.
        visual.GetComponent<Model_GV>().Setup(model);

        int interpolateSteps = InterpolateSteps;
        // Example: 150 points with InterpolateSteps 2 are meshed with 10 steps, while 250 points
        // keep 2.
        if(model.Points.Count < 200)
        {
            interpolateSteps = 10;
        }

        // Collect the positions (x/y/z) of the model points
		List<Vector3> positionList = new List<Vector3>();
        foreach (DataPoint_GV point in model.Points)
        {
            positionList.Add(point.Position);
        }

		// Generate the mesh
		yield return null;
		// Vertex generation runs on a thread-pool task; the coroutine checks each frame until it
		// finishes, keeping the main thread responsive.
		Task<Vector3[]> verticesTask = Task.Run(() =>
		{
			return Spline.CreateVertices(positionList.ToArray(), interpolateSteps, ends, ModelScale);
		});
		yield return new WaitUntil(() => verticesTask.IsCompleted);


		// Triangles and UVs both depend only on the finished vertices, so they run in parallel.
		Task<int[]> trianglesTask = Task.Run(() =>
		{
			return Spline.CreateTriangles(verticesTask.Result);
		});

		Task<Vector2[]> uvsTask = Task.Run(() =>
		{
			return Spline.CreateUVs(verticesTask.Result);
		});
		// If a task threw, reading Result below rethrows as an AggregateException and ends the
		// coroutine, leaving the object inactive.
		yield return new WaitUntil(() => trianglesTask.IsCompleted && uvsTask.IsCompleted);


		// The Mesh is a Unity object, so it is created and filled only here, back on the main
		// thread.
		Mesh mesh = new Mesh();
		// Vertices are assigned before triangles, which Unity checks against the vertex count.
		mesh.vertices = verticesTask.Result;
		mesh.triangles = trianglesTask.Result;
		mesh.uv = uvsTask.Result;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.RecalculateTangents();



		visual.GetComponent<MeshFilter>().mesh = mesh;
        // Reading material gives this renderer its own copy, so setting the color affects only
        // this model.
        visual.GetComponent<MeshRenderer>().material = SplineMaterial;
        visual.GetComponent<MeshRenderer>().material.color = SplineColor;

		// The collider reuses the render mesh.
		visual.GetComponent<MeshCollider>().sharedMesh = mesh;
        visual.GetComponent<GV_ModelRender__Element>().pointsCount = model.Points.Count;

		// The segment bounds are the first and last points in sorted index order.
		visual.GetComponent<Segment_GV>().start = model.Points[0];
        visual.GetComponent<Segment_GV>().end = model.Points[model.Points.Count - 1];
        visual.GetComponent<Segment_GV>().sourceFile = model.SourceFile;

       // Record the elements
        List<DataPoint_GV[]> elements = new List<DataPoint_GV[]>();
        if (ends)
        {
            //add the elements from the beginning
			DataPoint_GV point0 = new DataPoint_GV();
			point0.Bp_index = model.Points[0].Bp_index;
			point0.Position = positionList[0];
			point0.SourceFile = model.SourceFile;

			DataPoint_GV point1 = new DataPoint_GV();
			point1.Bp_index = model.Points[1].Bp_index;
			point1.Position = positionList[1];
			point1.SourceFile = model.SourceFile;

			elements.Add(new DataPoint_GV[2] { point0, point1 });

            //add the elements from the end
            if (model.Points.Count != 2)
            {
				DataPoint_GV point2 = new DataPoint_GV();
				point2.Bp_index = model.Points[model.Points.Count - 1].Bp_index;
				point2.Position = positionList[model.Points.Count - 1];
				point2.SourceFile = model.SourceFile;

				DataPoint_GV point3 = new DataPoint_GV();
				point3.Bp_index = model.Points[model.Points.Count - 2].Bp_index;
				point3.Position = positionList[model.Points.Count - 2];
				point3.SourceFile = model.SourceFile;
			}
        }

        // Samples the spline with the same step count but without end points; each sample becomes
        // the end of a segment that starts at the previous one.
        Vector3[] allPositions = Spline.GetPoints(positionList.ToArray(), interpolateSteps, false);
        DataPoint_GV thisPoint = new DataPoint_GV();
        DataPoint_GV nextPoint = new DataPoint_GV();
        thisPoint.Bp_index = model.Points[0].Bp_index;
        thisPoint.Position = positionList[0];
        thisPoint.SourceFile = model.SourceFile;
		for (int i = 0; i < allPositions.Length; i++)
        {
            // Maps sample i to a pair of model points and a blend factor. With interpolateSteps 2,
            // i = 0 gives points 1 and 2 at t 0, i = 1 gives points 1 and 2 at t 0.5, and i = 2
            // gives points 2 and 3 at t 0.
            int nextIndex = (i + interpolateSteps) / interpolateSteps;
            int newIndex = nextIndex + 1;
            float t = (float)((i + interpolateSteps) % interpolateSteps) / interpolateSteps;

			nextPoint = new DataPoint_GV();
			// The base-pair index is linearly interpolated between the two points and rounded; for
			// example, 1000 and 2000 at t 0.5 give 1500.
			nextPoint.Bp_index = Mathf.RoundToInt(
                Mathf.Lerp(model.Points[nextIndex].Bp_index, model.Points[newIndex].Bp_index, t)
            );
			nextPoint.Position = allPositions[i];
			nextPoint.SourceFile = model.SourceFile;

			elements.Add(new DataPoint_GV[2] { thisPoint, nextPoint });

			thisPoint = nextPoint;
        }

		nextPoint.Bp_index = model.Points[model.Points.Count - 1].Bp_index;
		nextPoint.Position = positionList[model.Points.Count - 1];
		nextPoint.SourceFile = model.SourceFile;

		// The final segment runs from the last spline sample to the last model point.
		elements.Add(new DataPoint_GV[2] { thisPoint, nextPoint });

        visual.SetActive(true);
        // Deactivated around the move and reactivated afterwards; the new position is the
        // world-space bounds center of the now-active mesh.
        ModelCenter_Obj.SetActive(false);
        ModelCenter_Obj.transform.position = visual.GetComponent<Renderer>().bounds.center;
        ModelCenter_Obj.SetActive(true);

        ModelGeneratedComplete = true;


        StartCoroutine(SetupConfidenceScore());
	}

    /// <summary>
    /// Waits 0.1 s after the mesh is done, then sets up the confidence component and passes the
    /// score for the current chromosome to the genome manager's confidence display. The chromosome
    /// code is the Chromosome setting's file name without its extension.
    /// </summary>
    IEnumerator SetupConfidenceScore()
    {
        yield return new WaitForSeconds(0.1f);

		ModelConfidence.Setup();

		string ChromosomeCode = Path.GetFileNameWithoutExtension(GenomeManager.GenomeSettings["Chromosome"]);
		float confidence_score = -2;

		confidence_score = ModelConfidence.GetConfidenceScore(ChromosomeCode);
		GenomeManager.ConfidenceScore.Setup(confidence_score);
	}

    /// <summary>
    /// Destroys every child object of the Models container.
    /// </summary>
    public void DeleteAllModels()
    {
        foreach (Transform child in Models.transform)
            Destroy(child.gameObject);
    }

    public GameObject GetCurrentModel_Object()
    {
        return CurrentModel;

    }
    public string GetCurrentModel_File()
    {
        return "file";

    }
    /// <summary>
    /// Throws if no model has been created yet, since CurrentModel is then null.
    /// </summary>
    public Model_GV GetCurrentModel_Model()
    {
        return CurrentModel.GetComponent<Model_GV>();

    }

    /// <summary>
    /// Creates a named sphere primitive at a world position with the given color; it ends at unit
    /// scale because the second localScale assignment replaces the first.
    /// </summary>
    private GameObject GeneratePoint(string name, Vector3 position, Color color)
    {
		GameObject point = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		point.transform.position = position;
		point.GetComponent<Renderer>().material.color = color;
		point.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		point.name = name;

		point.transform.localScale = Vector3.one;

        return point;
	}

    /// <summary>
    /// Feeds the points to LineRender in list order, resizing its position count first so every
    /// SetPosition index stays in range.
    /// </summary>
    private void CreateLineRender(List<Vector3> points)
    {
		int positionCount = points.Count;
		LineRender.positionCount = positionCount;
		for (int i = 0; i < positionCount; i++)
		{
			LineRender.SetPosition(i, points[i]);
		}
	}
}
