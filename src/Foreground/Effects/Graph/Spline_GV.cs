/*
 * Builds tube meshes around a centripetal Catmull-Rom curve that runs through a list of control
 * points. Each sample on the curve gets a ring of edges vertices, set perpendicular to the local
 * tangent. CreateTriangles then stitches consecutive rings into quads, and CreateMesh adds UVs,
 * normals, bounds and tangents. The curve is evaluated one window of four points at a time, so
 * only the span between the second and second-to-last points is curved. The outer points either
 * only shape that span or become straight end pieces. GetPoints returns the same samples as bare
 * centerline points.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spline_GV
{
    /// <summary>
    /// Vertices per ring. Every vertex array here is laid out as consecutive rings of this many
    /// vertices, and CreateUVs and CreateTriangles rely on that layout.
    /// </summary>
    private int edges;
    /// <summary>
    /// Base ring radius, multiplied by the per-call scale in GenerateRing.
    /// </summary>
    private float radius;

    public Spline_GV(int edges_, float radius_){
        edges = edges_;
        radius = radius_;
    }

    public Mesh CreateMesh(Vector3[] points, int interpolateSteps, bool ends = false, float scale = 1)
    {
        Mesh mesh = new Mesh();
        // Vertices must be set before triangles, because Unity rejects triangle indices beyond the
        // current vertex count. Normals need the triangles, and RecalculateTangents needs both
        // normals and UVs, so this order matters.
        mesh.vertices = CreateVertices(points, interpolateSteps, ends, scale);
        mesh.triangles = CreateTriangles(mesh.vertices);
        mesh.uv = CreateUVs(mesh.vertices);
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.RecalculateTangents();
        return mesh;
    }

    /// <summary>
    /// Same pipeline as the other overload, but the tube is trimmed: t1 is the start fraction of
    /// the first curved segment and t2 the end fraction of the last. padLeft and padRight choose
    /// whether each outer control point only shapes the curve or becomes a straight piece.
    /// </summary>
    public Mesh CreateMesh(Vector3[] points, int interpolateSteps, float t1, float t2, bool padLeft, bool padRight, float scale = 1)
    {
        Mesh mesh = new Mesh();
        mesh.vertices = CreateVerticesTruncated(points, interpolateSteps, t1, t2, padLeft, padRight, scale);
        mesh.triangles = CreateTriangles(mesh.vertices);
        mesh.uv = CreateUVs(mesh.vertices);
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.RecalculateTangents();
        return mesh;
    }

    /// <summary>
    /// i / edges is the ring index, so u flips between 0 and 1 on each ring, while v alternates
    /// with every vertex. With edges = 4, vertices 0–3 get u 0 and vertices 4–7 get u 1, and v runs
    /// 0,1,0,1.
    /// </summary>
    public Vector2[] CreateUVs(Vector3[] vertices)
    {
        Vector2[] uvs = new Vector2[vertices.Length];
        for (int i = 0; i < uvs.Length; i++)
        {
            uvs[i] = new Vector2(i / edges % 2 == 0 ? 0 : 1, i % 2);
        }
        return uvs;
    }

    /// <summary>
    /// startT and endT are fractions of a segment's knot interval, not of its length: with t1 = 2,
    /// t2 = 5 and startT = 0.5, the curve is evaluated at 3.5. On a padded side the tube starts or
    /// ends inside the curved segment next to the outer point. On an unpadded side the outer
    /// segment is drawn as a straight line, trimmed at the same fraction.
    /// </summary>
    public Vector3[] CreateVerticesTruncated(Vector3[] points, int interpolateSteps, float startT, float endT, bool paddedLeft, bool paddedRight, float scale){
        List<Vector3> vertices = new List<Vector3>();
        if (points.Length >= 4)
        {
            // The first ring sits exactly at startT of segment points[1]→points[2], and regular
            // samples of that segment below startT are skipped. With interpolateSteps = 4 and
            // startT = 0.3, samples 0 and 0.25 are dropped and 0.5 and 0.75 are kept.
            if (paddedLeft)
            {
                Vector3 point0 = points[0];
                Vector3 point1 = points[1];
                Vector3 point2 = points[2];
                Vector3 point3 = points[3];
                float t0 = 0;
                float t1 = GetT(t0, point0, point1);
                float t2 = GetT(t1, point1, point2);
                float t3 = GetT(t2, point2, point3);
                Vector3 splinepoint = GetPoint(t1 + (t2 - t1) * startT, t0, t1, t2, t3, point0, point1, point2, point3);
                vertices.AddRange(GenerateRing(splinepoint, GetTangent(t1 + (t2 - t1) * startT, t0, t1, t2, t3, point0, point1, point2, point3), scale));

                // With exactly four points and right padding, this segment also needs the endT
                // cut. Its samples are therefore left to the four-point branch below, which
                // applies both limits.
                if (!(paddedRight && points.Length == 4))
                {
                    for (int j = 0; j < interpolateSteps; j++)
                    {
                        float t = 1f / interpolateSteps * j;
                        if (t < startT)
                        {
                            continue;
                        }
                        splinepoint = GetPoint(t1 + (t2 - t1) * t, t0, t1, t2, t3, point0, point1, point2, point3);
                        vertices.AddRange(GenerateRing(splinepoint, GetTangent(t1 + (t2 - t1) * t, t0, t1, t2, t3, point0, point1, point2, point3), scale));
                    }
                }
            }
            else
            {
                // Unpadded left: a single ring at startT on the straight line points[0]→points[1].
                // The next ring comes at points[1], so this piece is a straight stretch of tube.
                Vector3 splinepoint = Vector3.Lerp(points[0], points[1], startT);
                Vector3 tangent = points[1] - points[0];
                vertices.AddRange(GenerateRing(splinepoint, tangent, scale));
            }

            // Middle segments. The first window is skipped when the left-padding branch already
            // sampled it, and the last window is left to the right-padding branch. Each window
            // restarts its knots at 0, which works because GetPoint depends only on knot
            // differences.
            for (int i = paddedLeft ? 1 : 0; i < points.Length - (paddedRight ? 4 : 3); i++)
            {
                Vector3 point0 = points[i];
                Vector3 point1 = points[i + 1];
                Vector3 point2 = points[i + 2];
                Vector3 point3 = points[i + 3];
                float t0 = 0;
                float t1 = GetT(t0, point0, point1);
                float t2 = GetT(t1, point1, point2);
                float t3 = GetT(t2, point2, point3);
                for (int j = 0; j < interpolateSteps; j++)
                {
                    // Samples at j / interpolateSteps of the knot interval, from t1 up to but not
                    // including t2. The ring at t2 comes from the next window's j = 0 or from a
                    // closing ring after the loop.
                    Vector3 splinepoint = GetPoint(t1 + (t2 - t1) / interpolateSteps * j, t0, t1, t2, t3, point0, point1, point2, point3);
                    vertices.AddRange(GenerateRing(splinepoint, GetTangent(t1 + (t2 - t1) / interpolateSteps * j, t0, t1, t2, t3, point0, point1, point2, point3), scale));
                }
            }
            // Handling paddedRight properly
            if (paddedRight && points.Length > 4)
            {
                float t0 = 0;
                // Closes the last middle segment with a ring at its end, points[len-3]. It is
                // taken at knot t2 of window points[len-5..len-2], where the curve passes exactly
                // through that point.
                float t1 = GetT(t0, points[points.Length - 5], points[points.Length - 4]);
                float t2 = GetT(t1, points[points.Length - 4], points[points.Length - 3]);
                float t3 = GetT(t2, points[points.Length - 3], points[points.Length - 2]);
                Vector3 splinepoint = GetPoint(t2, t0, t1, t2, t3, points[points.Length - 5], points[points.Length - 4], points[points.Length - 3], points[points.Length - 2]);
                vertices.AddRange(GenerateRing(splinepoint, GetTangent(t2, t0, t1, t2, t3, points[points.Length - 5], points[points.Length - 4], points[points.Length - 3], points[points.Length - 2]), scale));

                t0 = 0;
                Vector3 point0_1 = points[points.Length - 4];
                Vector3 point1_1 = points[points.Length - 3];
                Vector3 point2_1 = points[points.Length - 2];
                Vector3 point3_1 = points[points.Length - 1];
                t1 = GetT(t0, point0_1, point1_1);
                t2 = GetT(t1, point1_1, point2_1);
                t3 = GetT(t2, point2_1, point3_1);
                for (int j = 0; j < interpolateSteps; j++)
                {

                    // Samples of the final segment points[len-3]→points[len-2] stop at the first
                    // one beyond endT, and the ring at endT itself follows the loop. With endT =
                    // 0.6 and 4 steps, rings fall at 0, 0.25, 0.5 and then 0.6.
                    float t = 1f / interpolateSteps * j;
                    if (t > endT)
                    {
                        break;
                    }
                    splinepoint = GetPoint(t1 + (t2 - t1) * t, t0, t1, t2, t3, point0_1, point1_1, point2_1, point3_1);
                    vertices.AddRange(GenerateRing(splinepoint, GetTangent(t1 + (t2 - t1) * t, t0, t1, t2, t3, point0_1, point1_1, point2_1, point3_1), scale));
                }
                splinepoint = GetPoint(t1 + (t2 - t1) * endT, t0, t1, t2, t3, point0_1, point1_1, point2_1, point3_1);
                vertices.AddRange(GenerateRing(splinepoint, GetTangent(t1 + (t2 - t1) * endT, t0, t1, t2, t3, point0_1, point1_1, point2_1, point3_1), scale));
            }
            else if (paddedRight && points.Length == 4)
            {
                // Four points with right padding: the only curved segment is points[1]→points[2].
                // It is cut at endT and, when also left-padded, at startT. Its opening ring was
                // already added by the left branch.
                Vector3 point0 = points[points.Length - 4];
                Vector3 point1 = points[points.Length - 3];
                Vector3 point2 = points[points.Length - 2];
                Vector3 point3 = points[points.Length - 1];
                float t0 = 0;
                float t1 = GetT(t0, point0, point1);
                float t2 = GetT(t1, point1, point2);
                float t3 = GetT(t2, point2, point3);

                for (int j = 0; j < interpolateSteps; j++)
                {

                    float t = 1f / interpolateSteps * j;
                    if (t > endT || (paddedLeft && t < startT))
                    {
                        continue;
                    }
                    Vector3 splinepoint = GetPoint(t1 + (t2 - t1) * t, t0, t1, t2, t3, point0, point1, point2, point3);
                    vertices.AddRange(GenerateRing(splinepoint, GetTangent(t1 + (t2 - t1) * t, t0, t1, t2, t3, point0, point1, point2, point3), scale));

                }
                Vector3 splinepoint1 = GetPoint(t1 + (t2 - t1) * endT, t0, t1, t2, t3, point0, point1, point2, point3);
                vertices.AddRange(GenerateRing(splinepoint1, GetTangent(t1 + (t2 - t1) * endT, t0, t1, t2, t3, point0, point1, point2, point3), scale));
            }
            else
            {
                // Unpadded right: a ring at points[len-2] ends the curve. A ring at endT along the
                // straight line points[len-2]→points[len-1] then ends the tube.
                float t0 = 0;
                float t1 = GetT(t0, points[points.Length - 4], points[points.Length - 3]);
                float t2 = GetT(t1, points[points.Length - 3], points[points.Length - 2]);
                float t3 = GetT(t2, points[points.Length - 2], points[points.Length - 1]);
                Vector3 splinepoint = GetPoint(t2, t0, t1, t2, t3, points[points.Length - 4], points[points.Length - 3], points[points.Length - 2], points[points.Length - 1]);
                vertices.AddRange(GenerateRing(splinepoint, GetTangent(t2, t0, t1, t2, t3, points[points.Length - 4], points[points.Length - 3], points[points.Length - 2], points[points.Length - 1]), scale));
                
                Vector3 splinepoint1 = Vector3.Lerp(points[points.Length - 2], points[points.Length - 1], endT);
                Vector3 tangent = points[points.Length - 1] - points[points.Length - 2];
                vertices.AddRange(GenerateRing(splinepoint1, tangent, scale));
            }
        }
        else if (points.Length == 3)
        {
            // Three points produce only straight pieces, each running from startT to endT of its
            // own segment, and an unpadded side draws its segment. With both sides padded nothing
            // is added; with neither padded both segments are drawn and an error is logged. Fewer
            // than three points yield an empty array.
            if (!paddedLeft)
            {
                vertices.AddRange(GenerateRing(Vector3.Lerp(points[0], points[1], startT), points[1] - points[0], scale));
                vertices.AddRange(GenerateRing(Vector3.Lerp(points[0], points[1], endT), points[1] - points[0], scale));
            }
            
            if (!paddedRight)
            {
                vertices.AddRange(GenerateRing(Vector3.Lerp(points[1], points[2], startT), points[2] - points[1], scale));
                vertices.AddRange(GenerateRing(Vector3.Lerp(points[1], points[2], endT), points[2] - points[1], scale));
            }

            if (!paddedRight && !paddedLeft)
            {
                Debug.LogError("Both are happening! That shouldn't happen here");
            }
        }
        return vertices.ToArray();
    }

    /// <summary>
    /// Optional end rings sit exactly on the first and last control points, oriented along the
    /// first and last segment. ends needs at least two points, since it reads points[1] and
    /// points[len-2].
    /// </summary>
    public Vector3[] CreateVertices(Vector3[] points, int interpolateSteps, bool ends, float scale){
        List<Vector3> vertices = new List<Vector3>();
        if (ends)
        {
            vertices.AddRange(GenerateRing(points[0], points[1] - points[0], scale));
        }

        AddInnerVertices(points, vertices, interpolateSteps, scale);
        
        if (ends)
        {
            vertices.AddRange(GenerateRing(points[points.Length - 1], points[points.Length - 1] - points[points.Length - 2], scale));
        }
        return vertices.ToArray();
    }

    /// <summary>
    /// Four or more points yield (points.Length − 3) * interpolateSteps + 1 rings: each window adds
    /// interpolateSteps samples of its middle segment, and a final ring lands on points[len-2].
    /// Five points with 4 steps give 9 rings. Three points give one ring on the middle point, whose
    /// tangent is the sum of both segment vectors; fewer points give none.
    /// </summary>
    private void AddInnerVertices(Vector3[] points, List<Vector3> vertices, int interpolateSteps, float scale){
        if(points.Length >= 4){
            for (int i = 0; i < points.Length - 3; i++)
            {
                Vector3 point0 = points[i];
                Vector3 point1 = points[i + 1];
                Vector3 point2 = points[i + 2];
                Vector3 point3 = points[i + 3];
                float t0 = 0;
                float t1 = GetT(t0, point0, point1);
                float t2 = GetT(t1, point1, point2);
                float t3 = GetT(t2, point2, point3);
                for (int j = 0; j < interpolateSteps; j++)
                {
                    Vector3 splinepoint = GetPoint(t1 + (t2 - t1) / interpolateSteps * j, t0, t1, t2, t3, point0, point1, point2, point3);
                    vertices.AddRange(GenerateRing(splinepoint, GetTangent(t1 + (t2 - t1) / interpolateSteps * j, t0, t1, t2, t3, point0, point1, point2, point3), scale));
                }
            }

            float t0_1 = 0;
            float t1_1 = GetT(t0_1, points[points.Length - 4], points[points.Length - 3]);
            float t2_1 = GetT(t1_1, points[points.Length - 3], points[points.Length - 2]);
            float t3_1 = GetT(t2_1, points[points.Length - 2], points[points.Length - 1]);
            Vector3 splinepoint1 = GetPoint(t2_1, t0_1, t1_1, t2_1, t3_1, points[points.Length - 4], points[points.Length - 3], points[points.Length - 2], points[points.Length - 1]);
            vertices.AddRange(GenerateRing(splinepoint1, GetTangent(t2_1, t0_1, t1_1, t2_1, t3_1, points[points.Length - 4], points[points.Length - 3], points[points.Length - 2], points[points.Length - 1]), scale));

        }
        else if(points.Length == 3){
            vertices.AddRange(GenerateRing(points[1], points[1] - points[0] + (points[2] - points[1]), scale));
        }
    }

    /// <summary>
    /// Matches AddInnerVertices sample for sample when there are four or more points, and adds the
    /// first and last control points when ends is true. Three points give no middle sample, only
    /// the two ends when requested.
    /// </summary>
    public Vector3[] GetPoints(Vector3[] points, int interpolateSteps, bool ends = true)
    {
        List<Vector3> vertices = new List<Vector3>();
        if (ends)
        {
            vertices.Add(points[0]);
        }
        for (int i = 0; i < points.Length - 3; i++)
        {
            Vector3 point0 = points[i];
            Vector3 point1 = points[i + 1];
            Vector3 point2 = points[i + 2];
            Vector3 point3 = points[i + 3];
            float t0 = 0;
            float t1 = GetT(t0, point0, point1);
            float t2 = GetT(t1, point1, point2);
            float t3 = GetT(t2, point2, point3);
            for (int j = 0; j < interpolateSteps; j++)
            {
                vertices.Add(GetPoint(t1 + (t2 - t1) / interpolateSteps * j, t0, t1, t2, t3, point0, point1, point2, point3));
            }
        }
        if (points.Length >= 4)
        {
            float t0 = 0;
            float t1 = GetT(t0, points[points.Length - 4], points[points.Length - 3]);
            float t2 = GetT(t1, points[points.Length - 3], points[points.Length - 2]);
            float t3 = GetT(t2, points[points.Length - 2], points[points.Length - 1]);
            vertices.Add(GetPoint(t2, t0, t1, t2, t3, points[points.Length - 4], points[points.Length - 3], points[points.Length - 2], points[points.Length - 1]));
        }
        if (ends)
        {
            vertices.Add(points[points.Length - 1]);
        }
        return vertices.ToArray();
    }

    /// <summary>
    /// Each ring is stitched to the next with two triangles per edge, giving (rings − 1) * edges *
    /// 2 triangles, hence the length (vertices.Length − edges) * 6. vertices.Length must be a whole
    /// number of rings. With fewer than edges vertices the length is negative and the allocation
    /// throws.
    /// </summary>
    public int[] CreateTriangles(Vector3[] vertices){
        int[] triangles = new int[(vertices.Length - edges) * 2 * 3];
        for(int k = 0; k < vertices.Length / edges - 1; k++)
        {
            // Finds the closest vertex pair between ring k and ring k+1 and turns it into a
            // rotation offset. Vertex i is then joined to vertex i + offset of the next ring,
            // which keeps the tube from twisting. With edges = 4 and closest pair i = 1, j = 3,
            // offset = (3 − 1 + 4) % 4 = 2.
            int offset = 0;
            float bestDistance = float.PositiveInfinity;
            for(int i = 0; i < edges; i++)
            {
                for(int j = 0; j < edges; j++)
                {
                    float currDistance = (vertices[k * edges + i] - vertices[(k + 1) * edges + j]).magnitude;
                    if(currDistance < bestDistance)
                    {
                        bestDistance = currDistance;
                        offset = (j - i + edges) % edges;
                    }
                }
            }
            for (int i = 0; i < edges; i++)
            {
                // Each quad is split into (i, i+1, i′) and (i+1, (i+1)′, i′), where primed
                // vertices are the offset vertices of the next ring. The % edges wraps the last
                // quad back to vertex 0.
                triangles[k*edges * 2 * 3 + i * 6] = k * edges + i;
                triangles[k*edges * 2 * 3 + i * 6 + 1] = k * edges + (i + 1) % edges;
                triangles[k*edges * 2 * 3 + i * 6 + 2] = k * edges + (i + offset) % edges + edges;

                triangles[k*edges * 2 * 3 + i * 6 + 3] = k * edges + (i + 1) % edges;
                triangles[k*edges * 2 * 3 + i * 6 + 4] = k * edges + (i + 1 + offset) % edges + edges;
                triangles[k*edges * 2 * 3 + i * 6 + 5] = k * edges + (i + offset) % edges + edges;

            }
        }
        return triangles;
    }

    /// <summary>
    /// Centripetal knot spacing: adds the square root of the distance between p0 and p1 to t. The
    /// nested powers take the length from its square, then the root of that length. Points 4 units
    /// apart advance t by 2.
    /// </summary>
    public static float GetT(float t, Vector3 p0, Vector3 p1){
        return Mathf.Pow(Mathf.Pow(Mathf.Pow(p1.x - p0.x, 2) + Mathf.Pow(p1.y - p0.y, 2) + Mathf.Pow(p1.z - p0.z, 2), 0.5f), 0.5f) + t;
    }

    /// <summary>
    /// Places edges vertices at radius * scale from position, in the plane perpendicular to
    /// tangent, spaced 360 / edges degrees apart about it. With edges = 8 they fall at 0, 45, …,
    /// 315 degrees from the rotated up axis.
    /// </summary>
    Vector3[] GenerateRing(Vector3 position, Vector3 tangent, float scale){
        Vector3[] points = new Vector3[edges];
        for (int c = 0; c < edges; c++)
        {
            float a = 360f / edges * c;
            Quaternion look = Quaternion.LookRotation(tangent) * Quaternion.Euler(Vector3.forward * a);
            points[c] = look * Vector3.up * radius * scale + position;
        }
        return points;
    }

    /// <summary>
    /// Evaluates the segment between point1 and point2 by repeated linear interpolation over knots
    /// t0..t3, so t = t1 returns point1 and t = t2 returns point2. Every knot gap is a divisor, so
    /// two equal consecutive points give non-finite results.
    /// </summary>
    public static Vector3 GetPoint(float t, float t0, float t1, float t2, float t3, Vector3 point0, Vector3 point1, Vector3 point2, Vector3 point3)
    {
        Vector3 a1 = (t1 - t) / (t1 - t0) * point0 + (t - t0) / (t1 - t0) * point1;
        Vector3 a2 = (t2 - t) / (t2 - t1) * point1 + (t - t1) / (t2 - t1) * point2;
        Vector3 a3 = (t3 - t) / (t3 - t2) * point2 + (t - t2) / (t3 - t2) * point3;
        Vector3 b1 = (t2 - t) / (t2 - t0) * a1 + (t - t0) / (t2 - t0) * a2;
        Vector3 b2 = (t3 - t) / (t3 - t1) * a2 + (t - t1) / (t3 - t1) * a3;
        return (t2 - t) / (t2 - t1) * b1 + (t - t1) / (t2 - t1) * b2;
    }

    /// <summary>
    /// Forward difference over 0.01 knot units. The result is not normalized; GenerateRing uses
    /// only its direction.
    /// </summary>
    public static Vector3 GetTangent(float t, float t0, float t1, float t2, float t3, Vector3 point0, Vector3 point1, Vector3 point2, Vector3 point3)
    {
        Vector3 sample = GetPoint(t, t0, t1, t2, t3, point0, point1, point2, point3);
        Vector3 sample2 = GetPoint(t + 0.01f, t0, t1, t2, t3, point0, point1, point2, point3);
        return sample2 - sample;
    }
}
