/*
 * Builds tube meshes along a centripetal Catmull-Rom spline through a list of points. Each sample
 * on the curve gets a ring of edges vertices from GenerateRing, oriented by the curve tangent, and
 * CreateTriangles stitches consecutive rings into quads. CreateMesh tubes either the whole curve,
 * through CreateVertices and AddInnerVertices, or a cut piece, through CreateVerticesTruncated,
 * whose ends lie at fractions startT and endT of a segment. GetT, GetPoint and GetTangent are
 * shared static helpers, and GetPoints returns the sampled curve points without building rings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GenomeBrowser
{
	public class GV_Spline
	{
		/// <summary>
		/// Vertices per ring; CreateTriangles and CreateUVs assume the vertex array is a whole
		/// number of rings of this size.
		/// </summary>
		private int edges;
		private float radius;

		public GV_Spline(int edges_, float radius_)
		{
			edges = edges_;
			radius = radius_;
		}

		// Creates a spline mesh given series of points and a sidedness, edges
		public Mesh CreateMesh(Vector3[] points, int interpolateSteps, bool ends = false, float scale = 1f)
		{
			// Vertices go in before triangles since the indices refer to them, and tangents are
			// recalculated last because Unity derives them from normals and UVs.
			Mesh mesh = new Mesh();
			mesh.vertices = CreateVertices(points, interpolateSteps, ends, scale);
			mesh.triangles = CreateTriangles(mesh.vertices);
			mesh.uv = CreateUVs(mesh.vertices);
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			mesh.RecalculateTangents();
			return mesh;
		}

		public Mesh CreateMesh(Vector3[] points, int interpolateSteps, float t1, float t2, bool padLeft, bool padRight, float scale = 1f)
		{
			// Same build order as the method above, with vertices from CreateVerticesTruncated.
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
		/// U flips between 0 and 1 on alternate rings, and v alternates from vertex to vertex; with
		/// edges 5, vertices 0–4 get u 0 and vertices 5–9 get u 1.
		/// </summary>
		public Vector2[] CreateUVs(Vector3[] vertices)
		{
			Vector2[] uvs = new Vector2[vertices.Length];
			for (int i = 0; i < uvs.Length; i++)
			{
				uvs[i] = new Vector2((i / edges) % 2 == 0 ? 0 : 1, i % 2);
			}

			return uvs;
		}

		/// <summary>
		/// Rings for a piece of the curve whose start lies at fraction startT and whose end lies at
		/// fraction endT of a segment. If paddedLeft, the start is on the spline between points[1]
		/// and points[2], with points[0] only a control point; otherwise it is on the straight line
		/// from points[0] to points[1]. paddedRight works the same way at the far end. Fewer than
		/// three points yield no vertices.
		/// </summary>
		public Vector3[] CreateVerticesTruncated(Vector3[] points, int interpolateSteps, float startT, float endT,
			bool paddedLeft, bool paddedRight, float scale)
		{
			List<Vector3> vertices = new List<Vector3>();
            // Check if there are enough points to truncate
            if (points.Length >= 4)
            {
	            Vector3 p0;
	            Vector3 p1;
	            Vector3 p2;
	            Vector3 p3;
	            Vector3 innerPoint;
	            float t0;
	            float t1;
	            float t2;
	            float t3;
                
                //In the beginning, there is a truncated segment to begin ring at (0, start]
               if(paddedLeft)
               {
                   p0 = points[0];
                   p1 = points[1];
                   p2 = points[2];
                   p3 = points[3];
                   t0 = 0;
                   t1 = GetT(t0, p0, p1);
                   t2 = GetT(t1, p1, p2);
                   t3 = GetT(t2, p2, p3);

                   // Get all points on spline as determined by interpolateSteps
                   innerPoint = GetPoint(t1 + (t2 - t1) * startT, t0, t1, t2, t3, p0, p1, p2, p3);

                   // Generate ring for this point
                   vertices.AddRange(GenerateRing(innerPoint,
                       GetTangent(t1 + (t2 - t1) * startT, t0, t1, t2, t3, p0, p1, p2, p3),
                       scale));
                   
                   // With four points and both ends padded, start and end fall on the same
                   // segment, so sampling is left to the paddedRight branch below, which keeps
                   // only fractions between startT and endT.
                   if (paddedRight && points.Length == 4)
                   {
                       //If both left and right are truncated and the length is too short the quad is very small
                   }
                   else
                   {
	                   for (int i = 0; i < interpolateSteps; i++)
	                   {
		                   // Fractions step by 1/interpolateSteps; with 7 steps and startT 0.5,
		                   // samples 4/7, 5/7 and 6/7 are kept, and 3/7 ≈ 0.43 is skipped.
		                   float ct = (1f / interpolateSteps) * i;
                    
		                   if (ct < startT)
			                   continue;
                    
		                   innerPoint = GetPoint(t1 + (t2 - t1) * ct, t0, t1, t2, t3, p0, p1, p2, p3);
		                   vertices.AddRange(GenerateRing(innerPoint,
			                   GetTangent(t1 + (t2 - t1) * ct, t0, t1, t2, t3, p0, p1, p2, p3), scale));
	                   }
                   }
               }// Generate a discrete ring instead
               else
               {
	               innerPoint = Vector3.Lerp(points[0], points[1], startT);
                   Vector3 tangent = points[1] - points[0];
                   
                   vertices.AddRange(GenerateRing(innerPoint, tangent, scale));
               }
               
               
                // Add inner spline segment
                for (int i = paddedLeft ? 1 : 0; i < points.Length - (paddedRight ? 4 : 3); i++)
                {
	                // Full segments between the cut ends. Windows start at 1 when the first
	                // segment was handled above and stop one window early when the last segment is
	                // handled below. Example: 6 points with both ends padded give only i = 1,
	                // covering points[2] to points[3].
	                p0 = points[i];
	                p1 = points[i + 1];
	                p2 = points[i + 2];
	                p3 = points[i + 3];
	                t0 = 0;
	                t1 = GetT(t0, p0, p1);
	                t2 = GetT(t1, p1, p2);
	                t3 = GetT(t2, p2, p3);

	                for (int j = 0; j < interpolateSteps; j++)
	                {
		                // Get all points on spline as determined by interpolateSteps
		                innerPoint = GetPoint(t1 + ((t2 - t1) / interpolateSteps) * j, t0, t1, t2, t3, p0, p1, p2, p3);

		                // Generate ring for this point
		                vertices.AddRange(GenerateRing(innerPoint,
			                GetTangent(t1 + ((t2 - t1) / interpolateSteps) * j, t0, t1, t2, t3, p0, p1, p2, p3),
			                scale));
	                }
                }

                //In the end, there is a truncated segment to end ring at (start, 1]
                if (paddedRight && points.Length > 4)
                { 
	                // First adds a ring exactly at points[len-3], the end of the previous window,
	                // because GetPoint at t2 returns point2; then the last segment is sampled up
	                // to endT.
	                t0 = 0;
                    t1 = GetT(t0, points[points.Length - 5], points[points.Length - 4]);
                    t2 = GetT(t1, points[points.Length - 4], points[points.Length - 3]);
                    t3 = GetT(t2, points[points.Length - 3], points[points.Length - 2]);
	                
                    innerPoint = GetPoint(t2, t0, t1, t2, t3,
                        points[points.Length - 5], points[points.Length - 4],
                        points[points.Length - 3], points[points.Length - 2]);
                    vertices.AddRange(GenerateRing(innerPoint,
                        GetTangent(t2, t0, t1, t2, t3,
                            points[points.Length - 5], points[points.Length - 4],
                            points[points.Length - 3], points[points.Length - 2]), scale));

                    p0 = points[points.Length - 4];
                    p1 = points[points.Length - 3];
                    p2 = points[points.Length - 2];
                    p3 = points[points.Length - 1];
	                t0 = 0;
	                t1 = GetT(t0, p0, p1);
	                t2 = GetT(t1, p1, p2);
	                t3 = GetT(t2, p2, p3);

                    for (var i = 0; i < interpolateSteps; i++)
                    {
	                    var currentT = 1f / interpolateSteps * i;
	                    // Samples stop once the fraction passes endT; the final ring is then
	                    // placed exactly at endT.
	                    if (currentT > endT)
		                    break;
                        innerPoint = GetPoint(t1 + (t2 - t1) * currentT, t0, t1, t2, t3, p0,
                            p1, p2, p3);
                        vertices.AddRange(GenerateRing(innerPoint,
		                    GetTangent(t1 + (t2 - t1) * currentT, t0, t1, t2, t3, p0, p1, p2, p3),
		                    scale));
                        
                    }
                    
                    //Add point at split
                    innerPoint = GetPoint(t1 + (t2 - t1) * endT, t0, t1, t2, t3, p0, p1, p2, p3);
                    vertices.AddRange(GenerateRing(innerPoint,
	                    GetTangent(t1 + (t2 - t1) * endT, t0, t1, t2, t3, p0, p1, p2, p3), scale));
                }
                else if (paddedRight && points.Length == 4)
                {
	                p0 = points[points.Length - 4];
	                p1 = points[points.Length - 3];
	                p2 = points[points.Length - 2];
	                p3 = points[points.Length - 1];
	                t0 = 0;
	                t1 = GetT(t0, p0, p1);
	                t2 = GetT(t1, p1, p2);
	                t3 = GetT(t2, p2, p3);

	                for (int i = 0; i < interpolateSteps; i++)
	                { 
		                float clampedT = 1f / interpolateSteps * i;
		                // Only fractions inside [startT, endT] are kept, since here the whole
		                // piece lies on one segment.
		                if (clampedT > endT || clampedT < startT)
			                continue;
		                innerPoint = GetPoint(t1 + (t2 - t1) * clampedT, t0, t1, t2, t3, p0, p1, p2, p3);
		                vertices.AddRange(GenerateRing(innerPoint,
			                GetTangent(t1 + (t2 - t1) * clampedT, t0, t1, t2, t3, p0,
				                p1, p2, p3),
			                scale));
	                }
	                
	                //Add point at split
	                innerPoint = GetPoint(t1 + (t2 - t1) * endT, t0, t1, t2, t3, p0, p1, p2, p3);
	                vertices.AddRange(GenerateRing(innerPoint,
		                GetTangent(t1 + (t2 - t1) * endT, t0, t1, t2, t3, p0, p1, p2, p3), scale));

                }
                else
                {
                    
                    // Without right padding, the last spline ring sits at points[len-2], and the
                    // end ring is placed on the straight line along the last pair at endT.
                    t0 = 0;
                    t1 = GetT(t0, points[points.Length - 4], points[points.Length - 3]);
                    t2 = GetT(t1, points[points.Length - 3], points[points.Length - 2]);
                    t3 = GetT(t2, points[points.Length - 2], points[points.Length - 1]);
	                
                    innerPoint = GetPoint(t2, t0, t1, t2, t3,
                        points[points.Length - 4], points[points.Length - 3],
                        points[points.Length - 2], points[points.Length - 1]);
                    vertices.AddRange(GenerateRing(innerPoint,
                        GetTangent(t2, t0, t1, t2, t3,
                            points[points.Length - 4], points[points.Length - 3],
                            points[points.Length - 2], points[points.Length - 1]), scale));
                    
					Vector3 splitPoint = Vector3.Lerp(points[points.Length - 2], points[points.Length - 1], endT);
					Vector3 newTangent = points[points.Length - 1] - points[points.Length - 2];
					
					vertices.AddRange(GenerateRing(splitPoint, newTangent, scale));
					
                }
            }
            else if (points.Length == 3)
            {
	            // With three points each half is a straight segment; an unpadded side contributes
	            // two rings, at startT and endT along its pair.
	            if (!paddedLeft)
	            {
		            vertices.AddRange(GenerateRing(Vector3.Lerp(points[0], points[1], startT),
			            points[1] - points[0], scale));
		            vertices.AddRange(GenerateRing(Vector3.Lerp(points[0], points[1], endT),
			            points[1] - points[0], scale));
	            }

	            if (!paddedRight)
	            {
		            vertices.AddRange(GenerateRing(Vector3.Lerp(points[1], points[2], startT),
			            points[2] - points[1], scale));
		            vertices.AddRange(GenerateRing(Vector3.Lerp(points[1], points[2], endT),
			            points[2] - points[1], scale));
	            }

	            if (!paddedRight && !paddedLeft)
	            {
		            Debug.LogError("Both are happening! That shouldn't happen here");
	            }
            }

            return vertices.ToArray();
		}
		
		// Gets the vertices of a mesh tube
		public Vector3[] CreateVertices(Vector3[] points, int interpolateSteps, bool ends, float scale)
		{
			List<Vector3> vertices = new List<Vector3>();
           
			// Optional end rings sit exactly at the first and last input points, with tangents
			// along the first and last pair.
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
		/// Rings along each 4-point window between its middle two points, at parameters t1 + (t2 −
		/// t1)·j/steps, stopping short of t2, plus one closing ring. Example: 5 points and 7 steps
		/// give 2×7 + 1 = 15 rings. Three points give one ring at the middle point; fewer give
		/// none.
		/// </summary>
		private void AddInnerVertices(Vector3[] points, List<Vector3> vertices, int interpolateSteps, float scale)
		{
			if (points.Length >= 4)
			{
				for (int i = 0; i < points.Length - 3; i++)
				{
					Vector3 p0 = points[i];
					Vector3 p1 = points[i + 1];
					Vector3 p2 = points[i + 2];
					Vector3 p3 = points[i + 3];

					float t0 = 0;
					float t1 = GetT(t0, p0, p1);
					float t2 = GetT(t1, p1, p2);
					float t3 = GetT(t2, p2, p3);

					for(int j = 0;j < interpolateSteps; j++)
					{
						Vector3 point = GetPoint(t1 + ((t2 - t1) / interpolateSteps) * j, t0, t1, t2, t3, p0, p1, p2, p3);

						vertices.AddRange(GenerateRing(point,
							GetTangent(t1 + ((t2 - t1) / interpolateSteps) * j, t0, t1, t2, t3, p0, p1, p2, p3),
							scale));
					}
				}

                // GetPoint at t2 returns the third point of the window exactly, so this ring lands
                // on points[len−2], which the loop never reaches.
                float pHt0 = 0;
                float pHt1 = GetT(pHt0, points[points.Length - 4], points[points.Length - 3]);
                float pHt2 = GetT(pHt1, points[points.Length - 3], points[points.Length - 2]);
                float pHt3 = GetT(pHt2, points[points.Length - 2], points[points.Length - 1]);

                // Draw final segment
                var point_H = GetPoint(pHt2, pHt0, pHt1, pHt2, pHt3,
                    points[points.Length - 4], points[points.Length - 3],
                    points[points.Length - 2], points[points.Length - 1]);
                vertices.AddRange(GenerateRing(point_H,
                    GetTangent(pHt2, pHt0, pHt1, pHt2, pHt3,
                        points[points.Length - 4], points[points.Length - 3],
                        points[points.Length - 2], points[points.Length - 1]), scale));
			}
			else if (points.Length == 3)
			{
				// The tangent is the sum of both neighbouring edge directions.
				vertices.AddRange(GenerateRing(points[1], points[1] - points[0] + (points[2] - points[1]), scale));
			}
		}

		// Outputs a new list of points represented on the spline
		public Vector3[] GetPoints(Vector3[] points, int interpolateSteps, bool ends = true)
		{
			// Same sampling as AddInnerVertices, but returns the points themselves; with ends
			// true, the first and last inputs are added too. Example: 4 points, 7 steps and ends
			// true give 1 + 7 + 1 + 1 = 10 points.
			Vector3 p0;
			Vector3 p1;
			Vector3 p2;
			Vector3 p3;

			float t0;
			float t1;
			float t2;
			float t3;

			var splinePoints = new List<Vector3>();

			if (ends)
				splinePoints.Add(points[0]);

			for (var i = 0; i < points.Length - 3; i++)
			{
				p0 = points[i];
				p1 = points[i + 1];
				p2 = points[i + 2];
				p3 = points[i + 3];

				t0 = 0;
				t1 = GetT(t0, p0, p1);
				t2 = GetT(t1, p1, p2);
				t3 = GetT(t2, p2, p3);

				for (var j = 0; j < interpolateSteps; j++)
					splinePoints.Add(GetPoint(t1 + ((t2 - t1) / interpolateSteps) * j, t0, t1, t2, t3, p0, p1, p2,
						p3));
			}

			if (points.Length >= 4)
			{
				var pEt0 = 0f;
				var pEt1 = GetT(pEt0, points[points.Length - 4], points[points.Length - 3]);
				var pEt2 = GetT(pEt1, points[points.Length - 3], points[points.Length - 2]);
				var pEt3 = GetT(pEt2, points[points.Length - 2], points[points.Length - 1]);
				splinePoints.Add(GetPoint(pEt2, pEt0, pEt1, pEt2, pEt3,
					points[points.Length - 4], points[points.Length - 3], points[points.Length - 2],
					points[points.Length - 1]));
			}

			if (ends) splinePoints.Add(points[points.Length - 1]);

			return splinePoints.ToArray();
		}

		public int[] CreateTriangles(Vector3[] vertices)
		{
			// One quad, made of two triangles, per edge between each pair of consecutive rings, so
			// N rings give (N−1)·edges·6 indices. Example: 10 rings of 5 edges give 270.
			var triangles = new int[(vertices.Length - edges) * 2 * 3];
			for (var i = 0; i < vertices.Length / edges - 1; i++)
			{
				// Finds the closest vertex pair between this ring and the next and uses their
				// index offset as a twist, so quads connect nearby vertices instead of crossing.
				// Example: with edges 5, j 4 nearest to k 1 gives twist (1 − 4 + 5) % 5 = 2.
				var firstTwist = 0;
				var min = float.PositiveInfinity;

				for (var j = 0; j < edges; j++)
				for (var k = 0; k < edges; k++)
				{
					if ((vertices[i * edges + j] - vertices[(i + 1) * edges + k]).magnitude < min)
					{
						min = (vertices[i * edges + j] - vertices[(i + 1) * edges + k]).magnitude;
						firstTwist = ((k - j) + edges) % edges;
					}
				}

				for (var j = 0; j < edges; j++)
				{
					// Each quad joins vertices j and j+1 of ring i with their twisted counterparts
					// in ring i+1; the modulo wraps the last edge back to vertex 0.
					triangles[i * edges * 2 * 3 + j * 6 + 0] = i * edges + j;
					triangles[i * edges * 2 * 3 + j * 6 + 1] = i * edges + (j + 1) % edges;
					triangles[i * edges * 2 * 3 + j * 6 + 2] = i * edges + (j + firstTwist) % edges + edges;
					triangles[i * edges * 2 * 3 + j * 6 + 3] = i * edges + (j + 1) % edges;
					triangles[i * edges * 2 * 3 + j * 6 + 4] = i * edges + (j + 1 + firstTwist) % edges + edges;
					triangles[i * edges * 2 * 3 + j * 6 + 5] = i * edges + (j + firstTwist) % edges + edges;
				}
			}

			return triangles;
		}

		/// <summary>
		/// Centripetal parameter step: adds the square root of the distance between the two points
		/// to t. Example: points 4 apart advance t by 2.
		/// </summary>
		public static float GetT(float t, Vector3 p0, Vector3 p1)
		{
			var p = p1 - p0;
			return Mathf.Pow(Mathf.Pow(Mathf.Pow(p.x, 2f) + Mathf.Pow(p.y, 2f) + Mathf.Pow(p.z, 2f), 0.5f), 0.5f) + t;
		}

		/// <summary>
		/// Places edges vertices at equal angles on a circle of radius·scale around position, in
		/// the plane perpendicular to tangent; with 5 edges the angles are 0°, 72°, 144°, 216° and
		/// 288°.
		/// </summary>
		private Vector3[] GenerateRing(Vector3 position, Vector3 tangent, float scale)
		{
			var ringPos = new Vector3[edges];
			for (var i = 0; i < edges; i++)
			{
				var curAngle = 360f / edges * i;
				var dir = Quaternion.LookRotation(tangent) * Quaternion.Euler(Vector3.forward * curAngle);
				ringPos[i] = dir * Vector3.up * radius * scale + position;
			}

			return ringPos;
		}

		/// <summary>
		/// Evaluates the Catmull-Rom curve by repeated linear interpolation over the knots t0–t3;
		/// as t goes from t1 to t2, the result runs from point1 to point2.
		/// </summary>
		public static Vector3 GetPoint(float t, float t0, float t1, float t2, float t3,
			Vector3 point0, Vector3 point1, Vector3 point2, Vector3 point3)
		{
			var A1 = (t1 - t) / (t1 - t0) * point0 + (t - t0) / (t1 - t0) * point1;
			var A2 = (t2 - t) / (t2 - t1) * point1 + (t - t1) / (t2 - t1) * point2;
			var A3 = (t3 - t) / (t3 - t2) * point2 + (t - t2) / (t3 - t2) * point3;

			var B1 = (t2 - t) / (t2 - t0) * A1 + (t - t0) / (t2 - t0) * A2;
			var B2 = (t3 - t) / (t3 - t1) * A2 + (t - t1) / (t3 - t1) * A3;

			return (t2 - t) / (t2 - t1) * B1 + (t - t1) / (t2 - t1) * B2;
		}

		/// <summary>
		/// Approximates the direction by taking the difference to a point 0.01 further along in t;
		/// GenerateRing uses only its direction, not its length.
		/// </summary>
		public static Vector3 GetTangent(float t, float t0, float t1, float t2, float t3,
			Vector3 point0, Vector3 point1, Vector3 point2, Vector3 point3)
		{
			var point = GetPoint(t, t0, t1, t2, t3, point0, point1, point2, point3);
			var nextPoint = GetPoint(t + 0.01f, t0, t1, t2, t3, point0, point1, point2, point3);
			return nextPoint - point;
		}
	}
}
