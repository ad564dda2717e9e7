using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds a temporary tube mesh over the base-pair window around a hovered world position and
/// reports that window's range in bp_Start and bp_End.
/// </summary>
public class HoverMeshManager_GV : MonoBehaviour
{

    // Game Script References
    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header("Render System")]
    public RenderSystem_GV RenderSystem;

    // Spline generator used to build the hover meshes
    Spline_GV Spline;

    [Header("Base pair start / end")]
    public int bp_Start;
    public int bp_End;

    [Header("Ratio of units in data to world space")]
    [Range(1, 100)]
    public float GenomeScale = 1;

    // We can define how many sides the spline will have
    [Header("Total polygon sides")]
    public int PolygonSides = 5;

    // Each node can have multiple segments among its lines
    [Header("Number of interpolating steps we will take between each actual data point")]
    [Range(1f, 50f)]
    public int InterpolateSteps = 2;

    // We can give this spline any color we want
    [Header("Color that will be assigned to spline")]
    public Color SplineColor = Color.green;

    // The side profile of our shape, we will create a shape using _sides_ and radius
    [Header("Spline")]
    public float SplineRadius = 0.015f;

    [Header("Hovermesh width")]
    public int width;

    [Header("Touched Segment")]
    public Segment_GV touched;

    [Header("Hover Mesh Materials")]
    public GameObject HoverMesh_prefab;
    public Material searchMaterial;

    [Header("Mouse controller / hover")]
    public GameObject HoverMeshObj;

    public int HoverSelectionWidth = 50;
    public int SequenceSelectionWidth_Multiplier = 2000;

    public bool IsHovering;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    public void Setup()
    {

        // The scale must be read before SetupSpline, because the spline radius is multiplied by it
        // when the spline is built.
        GenomeScale = GenomeManager.GetGenomeScale();
        SetupSpline();
        SetupHoverObjects();
    }

    /*
    * SPLINE RENDERING
    */
    private void SetupSpline()
    {
        Spline = new Spline_GV(PolygonSides, SplineRadius * GenomeScale);
    }

    private void SetupHoverObjects()
    {

        // Only one hover object exists at a time; a repeated Setup replaces the previous instance.
        if (HoverMeshObj != null)
            Destroy(HoverMeshObj);
        HoverMeshObj = Instantiate(HoverMesh_prefab, transform);
        HoverMeshObj.name = "HoverMesh";
    }

    public void CreateHoverEffect(Vector3 position)
    {
        IsHovering = true;
        CreateHoverMesh(position);
    }
    public void DisableHoverEffect()
    {
        IsHovering = false;
        // Meshes created from code are not freed with their object, so the previous mesh is
        // destroyed explicitly before the reference is cleared.
        Destroy(HoverMeshObj.GetComponent<MeshFilter>().sharedMesh);
        HoverMeshObj.GetComponent<MeshFilter>().sharedMesh = null;
    }


    private void CreateHoverMesh(Vector3 position)
    {
        Segment_GV segment = new Segment_GV();
        segment.sourceFile = GenomeManager.ModelVisuals.SourceFile;

        List<DataPoint_GV> dataPoints = GenomeManager.ModelVisuals.CurrentModel.GetComponent<Model_GV>().Points;
        List<DataPoint_GV> pointCopies = new List<DataPoint_GV>();

        // Only these four fields are copied; any other field of the copies keeps its default.
        foreach (var v in dataPoints)
        {
            var point = new DataPoint_GV();
            point.Bp_index = v.Bp_index;
            point.Index = v.Index;
            point.SourceFile = v.SourceFile;
            point.Position = v.Position;
            pointCopies.Add(point);
        }

        // Now it is just the same as cutting
        DataPoint_GV closest = FindClosestDataPoint(position, pointCopies);
        DataPoint_GV first; DataPoint_GV second;
        // At index 0 the helper always answers true and at the last index always false, so the
        // neighbour taken here stays in range. The model needs at least two points.
        if (ClosestIsBefore(position, closest, pointCopies))
        {
            first = closest;
            second = pointCopies[pointCopies.IndexOf(closest) + 1];
        }
        else
        {
            first = pointCopies[pointCopies.IndexOf(closest) - 1];
            second = closest;
        }

        segment.start = first;
        segment.end = second;

        Matrix4x4 matrix = Matrix4x4.TRS(GenomeManager.ModelVisuals.CurrentModel.transform.position, Quaternion.identity, Vector3.one);

        var projectedRelativeDistance = GetProjectedRelativeDistance(position, segment);

        // Calculate cuts to be made
        width = HoverSelectionWidth * SequenceSelectionWidth_Multiplier;
        CalculateBasePairsImplicatedByHover(projectedRelativeDistance, first, second, pointCopies);


        var mesh = CreateHoverMesh(projectedRelativeDistance, segment);

        List<int> newTriangles = new List<int>(mesh.triangles);
        // Appends every triangle again with its last two indices swapped, so the mesh has both
        // windings and stays visible from inside and outside under back-face culling.
        for (int i = 0; i < mesh.triangles.Length / 3; ++i)
        {
            newTriangles.Add(mesh.triangles[3 * i + 0]);
            newTriangles.Add(mesh.triangles[3 * i + 2]);
            newTriangles.Add(mesh.triangles[3 * i + 1]);
        }
        mesh.triangles = newTriangles.ToArray();

        touched = segment;
        // The old mesh is destroyed before it is replaced, so repeated hovering does not
        // accumulate meshes.
        Destroy(HoverMeshObj.GetComponent<MeshFilter>().sharedMesh);
        HoverMeshObj.GetComponent<MeshFilter>().sharedMesh = mesh;
        HoverMeshObj.GetComponent<HoverMesh_GV>().Setup(bp_Start, bp_End);
        HoverMeshObj.GetComponent<HoverMesh_GV>().SetInteractionPoint(position);
    }

    private DataPoint_GV FindClosestDataPoint(Vector3 position, List<DataPoint_GV> points)
    {
        // An empty list returns a fresh default point that is not in the list.
        float minDistance = 1000000000;
        DataPoint_GV closestPoint = new DataPoint_GV();

        foreach (DataPoint_GV point in points)
        {
            float dist = Vector3.Distance(position, point.Position);
            if (dist < minDistance)
            {
                closestPoint = point;
                minDistance = dist;
            }
        }

        return closestPoint;
    }

    // True if the position lies after the closest point (between it and the next one)
    private bool ClosestIsBefore(Vector3 pos, DataPoint_GV closest, List<DataPoint_GV> points)
    {
        int sel_index = points.IndexOf(closest);

        if (sel_index == 0)
            return true;

        if (sel_index == points.Count - 1)
            return false;

        var prev = points[sel_index - 1];

        var next = points[sel_index + 1];
        Vector3 dir1 = (closest.Position - prev.Position).normalized;

        Vector3 dir2 = (closest.Position - next.Position).normalized;

        Vector3 click_dir = (closest.Position - pos).normalized;


        // dir1 points from prev toward closest and click_dir from pos toward closest. When they
        // agree more, pos lies on the prev side.
        if (Vector3.Distance(dir1, click_dir) < Vector3.Distance(dir2, click_dir))
        {
            return false;
        }
        else
            return true;

    }

    private static float GetProjectedRelativeDistance(Vector3 hit, Segment_GV segment)
    {
        // Start (0,0,0), end (2,0,0) and hit (0.5,1,0) project to (0.5,0,0), giving 0.25. The
        // magnitude drops the sign, so a hit behind start also yields a positive value. Start and
        // end must have different positions.
        Vector3 project = Vector3.Project(hit - segment.start.Position,
                    segment.end.Position - segment.start.Position);

        // Dividing by the magnitude of the line segment gives us the percentage along the line that the point crosses
        return project.magnitude / (segment.end.Position - segment.start.Position).magnitude;

    }

    private void CalculateBasePairsImplicatedByHover(float t, DataPoint_GV firstPoint, DataPoint_GV secondPoint,
        List<DataPoint_GV> points)
    {
        // We treat t as the interpolater to linearly change between the points.
        int implicated = System.Convert.ToInt32(firstPoint.Bp_index + (secondPoint.Bp_index - firstPoint.Bp_index) * t);

        // For mose next and prev, we just add or remove a specified amount of bp

        bp_Start = implicated - width / 2;
        // Clamped to [0, last Bp_index]. With width 100000, an implicated value of 1250 gives
        // -48750, which becomes 0.
        if (bp_Start < 0) bp_Start = 0;
        bp_End = implicated + width / 2;
        if (bp_End > points[points.Count - 1].Bp_index) bp_End = points[points.Count - 1].Bp_index;
    }

    private Mesh CreateHoverMesh(float t, Segment_GV segment)
    {

        // Mathf.Lerp clamps t to [0,1], so values past the segment end stop at its Bp_index.
        int implicated = Mathf.RoundToInt(Mathf.Lerp(segment.start.Bp_index, segment.end.Bp_index, t));

        return RenderMeshPartial(Mathf.Max(0, implicated - width / 2), implicated + width / 2,
            GenomeManager.ModelVisuals.CurrentModel.GetComponent<Model_GV>(), GenomeScale);

    }

    public Mesh RenderMeshPartial(int bpStart, int bpEnd, Model_GV model, float scale)
    {

        int interpolationSteps = InterpolateSteps;

        // If number of data points is low, interpolate more finely
        if (model.Points.Count < 200)
        {
            interpolationSteps = 10;
        }

        // We want to retrieve some segments to the left
        // and right of the range provided
        var idxStart = BinarySearchRenderedPoints(bpStart, model);
        var startPoint = model.Points[idxStart];
        var endOfStart = model.Points[idxStart + 1];

        var idxEnd = BinarySearchRenderedPoints(bpEnd, model);
        var endPoint = model.Points[idxEnd];
        var endOfEnd = model.Points[idxEnd + 1];

        // This is the fraction of the first segment where the range begins: bp 1250 between 1000
        // and 2000 gives 0.25. Values outside the data give t below 0 or above 1. Consecutive
        // points need distinct Bp_index.
        var tStart = (float)(bpStart - startPoint.Bp_index) / (endOfStart.Bp_index - startPoint.Bp_index);
        var tEnd = (float)(bpEnd - endPoint.Bp_index) / (endOfEnd.Bp_index - endPoint.Bp_index);

        List<Vector3> positions = new List<Vector3>();
        var leadingExtensionUsed = false;
        var trailingExtensionUsed = false;

        // The extra control point before the range shapes the curve. The flag tells the spline
        // this point lies outside the rendered range.
        if (idxStart > 0)
        {
            leadingExtensionUsed = true;
            positions.Add(model.Points[idxStart - 1].Position);
        }

        // Adds the points from idxStart through idxEnd+1. For idxStart 3 and idxEnd 5, that is
        // points 3 to 6.
        for (var i = 0; i < (idxEnd - idxStart + 2); i++)
        {
            positions.Add(model.Points[idxStart + i].Position);
        }

        // idxEnd+2 exists only when idxEnd < Count-2.
        if (idxEnd < model.Points.Count - 2)
        {
            trailingExtensionUsed = true;
            positions.Add(model.Points[idxEnd + 2].Position);
        }

        return Spline.CreateMesh(positions.ToArray(), interpolationSteps, tStart, tEnd,
            leadingExtensionUsed, trailingExtensionUsed, GenomeScale * 1.15f);
    }

    /*
    * Implementation of a moified binary search which searches a list sorted on bp_index.
    *
    * This function searches for a pair of points such that:
    * point1.bp_index <= position and point2.bp_index > position
    *
    * Required: All items in the dataPoints list must be sorted on bp_index for this to work
    * at all.  You have been warned.
    */
    public static int BinarySearchRenderedPoints(int position, Model_GV model)
    {
        // A position below the first Bp_index returns 0, and one at or above the last returns
        // Count-2. With fewer than two points the loop never runs and 0 is returned.
        var dataPoints = model.Points;

        var min = 0;
        var max = dataPoints.Count - 2;
        var mid = 0;

        while (min <= max)
        {
            mid = (max + min) / 2;
            if (position < dataPoints[mid].Bp_index)
            {
                max = mid - 1;
            }
            else if (position >= dataPoints[mid + 1].Bp_index)
            {
                min = mid + 1;
            }
            else
            {
                break;
            }
        }

        return mid;
    }
    public Mesh CreateHoverMesh_Search(int start, int end)
    {

        int implicated = Mathf.RoundToInt(Mathf.Lerp(start, end, 0.5f));
        return RenderMeshPartial_Search(start, end, GenomeManager.ModelVisuals.CurrentModel.GetComponent<Model_GV>(), 1f);

    }

    /// <summary>
    /// Unlike RenderMeshPartial, this multiplies every position by scale and sizes the tube by
    /// scale instead of GenomeScale.
    /// </summary>
    private Mesh RenderMeshPartial_Search(int bpStart, int bpEnd, Model_GV model, float scale)
    {

        int interpolationSteps = InterpolateSteps;

        // If number of data points is low, interpolate more finely
        if (model.Points.Count < 200)
        {
            interpolationSteps = 10;
        }

        // We want to retrieve some segments to the left
        // and right of the range provided
        var idxStart = BinarySearchRenderedPoints(bpStart, model);
        var startPoint = model.Points[idxStart];
        var endOfStart = model.Points[idxStart + 1];

        var idxEnd = BinarySearchRenderedPoints(bpEnd, model);
        var endPoint = model.Points[idxEnd];
        var endOfEnd = model.Points[idxEnd + 1];

        var tStart = (float)(bpStart - startPoint.Bp_index) / (endOfStart.Bp_index - startPoint.Bp_index);
        var tEnd = (float)(bpEnd - endPoint.Bp_index) / (endOfEnd.Bp_index - endPoint.Bp_index);

        List<Vector3> positions = new List<Vector3>();
        var leadingExtensionUsed = false;
        var trailingExtensionUsed = false;

        if (idxStart > 0)
        {
            leadingExtensionUsed = true;
            positions.Add(model.Points[idxStart - 1].Position * scale);
        }

        for (var i = 0; i < (idxEnd - idxStart + 2); i++)
        {
            positions.Add(model.Points[idxStart + i].Position * scale);
        }

        if (idxEnd < model.Points.Count - 2)
        {
            trailingExtensionUsed = true;
            positions.Add(model.Points[idxEnd + 2].Position * scale);
        }

        return Spline.CreateMesh(positions.ToArray(), interpolationSteps, tStart, tEnd,
            leadingExtensionUsed, trailingExtensionUsed, scale * 1.15f);
    }
}
