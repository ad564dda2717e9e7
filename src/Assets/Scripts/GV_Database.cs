/*
 * Loads genome structure files into GV_Model objects keyed by file path and hands them out once
 * loaded. LoadModelAsync reads a file asynchronously, sets TargetMarker on the calling thread,
 * then runs ParseModel on a worker thread. ParseModel turns comma-separated rows into scaled data
 * points and, in AR mode or under CenteringTest, moves them so their bounding-box center lands on
 * TargetMarker. CurrentProcesses lists paths still loading, which GetModel and repeated loads
 * treat as not ready.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace GenomeBrowser
{ 
    public class GV_Database : MonoBehaviour
    {
        [Header("Model Reference")]
        public Dictionary<string, GV_Model> modelData = new Dictionary<string, GV_Model>();

        [Header("Current Processes")] public List<string> CurrentProcesses = new List<string>();

        [Header("LogSystem")]
        public LogSystem LogSystem;
		
        /// <summary>
        /// World point that the model's bounding-box center is moved onto during parsing; set for
        /// each load in LoadModelAsync.
        /// </summary>
        public Vector3 TargetMarker = Vector3.zero;

        /// <summary>
        /// When set, centering also runs outside AR mode, and the target comes from
        /// CenterTargetObject.
        /// </summary>
        [Header("Centering Test")] public bool CenteringTest;
        private Vector3 CenterDifference = Vector3.zero;

        private bool runTests;
        public LineRenderer TranslationCenter;
 
        /// <summary>
        /// Returns null both while the file is still loading and when it was never loaded, so
        /// callers cannot tell these apart from the result alone.
        /// </summary>
        public GV_Model GetModel(string file)
        {
	        LogSystem.Log("<b>GetModel() : </b>" + file);
	        if (!CurrentProcesses.Contains(file))
	        {
		        LogSystem.Log("<b>GetModel() : </b> CurrentProcesses 1");

		        GV_Model currModel = null;
		        if (modelData.TryGetValue(file, out currModel))
		        {
			        LogSystem.Log("<b>GetModel() : </b> CurrentProcesses 2");
			        return currModel;
		        }
	        }
	        LogSystem.Log("<b>GetModel() : </b> CurrentProcesses 3");
	        return null;
        }

        

        public async Task LoadModelAsync(string file)
        {
	        // The path is added to CurrentProcesses before any await, so a second call made while
	        // the first is pending returns at once without waiting for it.
	        if (CurrentProcesses.Contains(file) || modelData.ContainsKey(file))
	        {
		        Debug.Log("Current processes already contain file: " + file);
		        return;
	        }

			Debug.Log("Current processes doesnt already contain file: " + file);
			LogSystem.Log("<b>GetModel() CurrentProcesses Add : </b> " + file);
			CurrentProcesses.Add(file);
			LogSystem.Log("<b>GetModel() CurrentProcesses Added </b> ");
			try
			{
				LogSystem.Log("<b>GetModel() Read Data START </b> ");
				string data = null;
				using (System.IO.StreamReader reader = new System.IO.StreamReader(file))
				{
					LogSystem.Log("<b>GetModel() Read Data MIDDLE </b> ");
					data = await reader.ReadToEndAsync();
				}

				LogSystem.Log("<b>GetModel() Read Data END </b> " + data.Length);

				GV_Model model = null;

				if (data != null)
				{
					LogSystem.Log("<b>GetModel() Data Null 1</b> ");

					String sourceFile = file;
				
				
					// The target is chosen here, before the worker thread starts, because
					// ParseModel reads TargetMarker. AR uses GenomeOffset unless CenteringTest is
					// set.
					if (GenomeManager.Instance.Player.mode == Player.Mode.Ar && !CenteringTest)
					{
						TargetMarker = GenomeManager.Instance.GenomeOffset;
					}
					else
					{
						TargetMarker = GenomeManager.Instance.CenterTargetObject.transform.position; 
					}

					LogSystem.Instance.Log("<b>[AR - TargetMarker]</b>" + TargetMarker);
				
					LogSystem.Log("<b>GetModel() A</b> ");

					// Parsing runs off the main thread; the model is added to modelData only after
					// it completes.
					List<GV_DataPoint> dataPoints = await Task.Run(()=> ParseModel(data, file));

					LogSystem.Log("<b>GetModel() B</b> ");

					model = new GV_Model(sourceFile, dataPoints);
				
					LogSystem.Log("<b>GetModel() C</b> ");

				
					modelData.Add(file,model);

				}
				else
				{
					LogSystem.Log("<b>GetModel() Data is Null</b> ");
					Debug.LogError($"File path {file} not found.");
				}
			}
			finally
			{
				// Runs even if reading or parsing throws, so the path never stays marked as
				// loading and a later call can retry.
				LogSystem.Log("<b>GetModel() CurrentProcesses Remove : </b> " + file);
				CurrentProcesses.Remove(file);
				LogSystem.Log("<b>GetModel() CurrentProcesses Remove </b> ");
			}
		}

		/// <summary>
		/// Expects lines of the form Index, BP_Index, X, Y, Z; rows with any other field count,
		/// such as headers or blank lines, are skipped.
		/// </summary>
		private List<GV_DataPoint> ParseModel(string data, string sourceFile)
		{
			
			bool scaleEnabled = true;
			bool translateEnabled = true;
			bool translateAdjustHeight = false;
			float height = 0f;

			float currentUniqueDataPointglobalYLowest = 0;
			float currentUniqueDataPointglobalYHighest = 0;
			
			List<GV_DataPoint> dataPoints = new List<GV_DataPoint>();

			string[] lines = data.Split('\n');
			//Parse data points into array
			//Format: Index, BP_Index, X, Y, Z 
			for (int i = 0; i < lines.Length; i++)
			{
				string[] values = lines[i].Split(',');
				if (values.Length == 5)
				{
					int index = int.Parse(values[0]);
					// BP_Index is parsed as a float and truncated, so 1.5e6 becomes 1500000 and
					// 12.9 becomes 12.
					int bp_index = (int)float.Parse(values[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);

					float x = float.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture);
					float y = float.Parse(values[3], System.Globalization.CultureInfo.InvariantCulture);
					float z = float.Parse(values[4], System.Globalization.CultureInfo.InvariantCulture);
					Vector3 position = new Vector3(x, y , z);
					if(scaleEnabled)
						position *= GenomeManager.Instance.GenomeScale;



					GV_DataPoint currentUniqueDataPoint = new GV_DataPoint
					{
						Index = index,
						Bp_index = bp_index,
						Position = position,
						SourceFile = sourceFile
					};

					if (i == 0)
					{
						currentUniqueDataPointglobalYLowest = position.z;
						currentUniqueDataPointglobalYHighest = position.z;
					}

					currentUniqueDataPointglobalYLowest =
						Mathf.Min(currentUniqueDataPointglobalYLowest, position.z);
					currentUniqueDataPointglobalYHighest =
						Mathf.Max(currentUniqueDataPointglobalYHighest, position.z);

					dataPoints.Add(currentUniqueDataPoint);
				}
			}

			// Height is the span of the scaled z values; CenterModelPositions later lifts the
			// model by half of it.
			height = currentUniqueDataPointglobalYHighest - currentUniqueDataPointglobalYLowest;
			
			print("<b>[Height]</b> " + height);
			
			
			if (GenomeManager.Instance.Player.mode == Player.Mode.Ar || CenteringTest)
			{
				Vector3 centerPosition = GetModelCenterPosition(dataPoints);
				
				print("[*** CenterPosition] " + centerPosition);
				print("[*** TargetMarker] " + TargetMarker);

				float xx = Mathf.Abs(centerPosition.x - TargetMarker.x);
				float yy = Mathf.Abs(centerPosition.y - TargetMarker.y);
				float zz = Mathf.Abs(centerPosition.z - TargetMarker.z);
				
				print("[*** CenterPosition TargetMarker Difference1] " + xx + "-" + yy + "-" + zz);

				if (translateAdjustHeight)
				{
					yy = yy + height;
				}
				
				print("[*** CenterPosition TargetMarker Difference2] " + xx + "-" + yy + "-" + zz);

				CenterDifference = new Vector3(xx, yy, zz);

				// Offset from the target to the model center; subtracting it from every point
				// moves the center onto TargetMarker.
				CenterDifference = centerPosition - TargetMarker;

				if (translateEnabled)
				{
					print("<b>[AR - Genome Scale]</b>" + GenomeManager.Instance.GenomeScale);

						CenterModelPositions(ref dataPoints, CenterDifference, height);

				}
				
			}
			
			return dataPoints;
		}
		
		/// <summary>
		/// Returns the midpoint of the axis-aligned bounding box, not the mean. The list must hold
		/// at least one point, since index 0 is read first. Example: x values -2, 0 and 6 give
		/// center x 2.
		/// </summary>
		Vector3 GetModelCenterPosition(List<GV_DataPoint> dataPoints)
		{
			Vector3 centerPosition;
			Vector3 minPoint = dataPoints[0].Position;;
			Vector3 maxPoint = dataPoints[0].Position;;
			Vector3 currentPoint;
			
			for (int i = 0; i < dataPoints.Count; i++)
			{
				currentPoint = dataPoints[i].Position;

				if (i == 0)
				{
					minPoint = currentPoint;
					maxPoint = currentPoint;
				}
				else
				{
					if (currentPoint.x < minPoint.x)
					{
						minPoint.x = currentPoint.x;
					}
					if (currentPoint.y < minPoint.y)
					{
						minPoint.y = currentPoint.y;
					}
					if (currentPoint.z < minPoint.z)
					{
						minPoint.z = currentPoint.z;
					}
					if (currentPoint.x > maxPoint.x)
					{
						maxPoint.x = currentPoint.x;
					}
					if (currentPoint.y > maxPoint.y)
					{
						maxPoint.y = currentPoint.y;
					}
					if (currentPoint.z > maxPoint.z)
					{
						maxPoint.z = currentPoint.z;
					}
				}
			}
			
			float x = (minPoint.x + maxPoint.x)/2f;
			float y = (minPoint.y + maxPoint.y)/2f;
			float z = (minPoint.z + maxPoint.z)/2f;
			
			centerPosition = new Vector3(x, y, z);
			
			print("<b>GetModelCenterPosition() : </b> " + centerPosition);
			
			return centerPosition;
		}
		
		/// <summary>
		/// Shifts each point by -translatePosition, then raises y by height/2. Example: center
		/// (2,5,1), target at the origin and height 4 move point (2,5,1) to (0,2,0).
		/// </summary>
		void CenterModelPositions(ref List<GV_DataPoint> dataPoints, Vector3 translatePosition, float height)
		{
			
			GV_DataPoint tempDataPoint = new GV_DataPoint();
			
			for (int i = 0; i < dataPoints.Count; i++)
			{
				tempDataPoint = dataPoints[i];



				Vector3 newPosition = (tempDataPoint.Position - translatePosition);

				newPosition.y = newPosition.y + height / 2f;

				tempDataPoint.Position = newPosition;

				dataPoints[i] = tempDataPoint;
			}
		}
		
		/// <summary>
		/// Creates a named sphere of scale 0.1 at the given world position, tinted with the given
		/// color.
		/// </summary>
		private GameObject GeneratePoint(string name, Vector3 position, Color color)
		{
			GameObject point = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			point.transform.position = position;
			point.GetComponent<Renderer>().material.color = color;
			point.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			point.name = name;
			return point;
		}
	}
	
}
