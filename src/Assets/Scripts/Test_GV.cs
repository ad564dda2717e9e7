using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places sphere markers at the given points, plus one marker at the centre of their bounding box.
/// </summary>
public class Test_GV : MonoBehaviour
{

    public List<GameObject> PointsObjs;
    public GameObject MarkersContainer;

    public List<Vector3> Points = new List<Vector3>();

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// The eight corners of a cube with side 2 centred on the origin, so the centre marker lands at
    /// (0, 0, 0).
    /// </summary>
    void SetupPoints()
    {
        Points.Add(new Vector3(1f, 1f, 1f));
        Points.Add(new Vector3(1f, 1f, -1f));
        Points.Add(new Vector3(1f, -1f, -1f));
        Points.Add(new Vector3(-1f, -1f, 1f));
        Points.Add(new Vector3(-1f, 1f, 1f));
        Points.Add(new Vector3(1f, -1f, 1f));
        Points.Add(new Vector3(-1f, -1f, -1f));
        Points.Add(new Vector3(-1f, 1f, -1f));

    }

    void SetupMarkers()
    {
        for(int p = 0; p < Points.Count; p++)
        {
            PointsObjs.Add(GeneratePoint((p+1).ToString(), Points[p], Color.yellow));
        }
    }

    GameObject GeneratePoint(string name, Vector3 position, Color color)
    {
        GameObject marker =  GameObject.CreatePrimitive(PrimitiveType.Sphere);
        marker.transform.parent = MarkersContainer.transform;
        marker.transform.position = position;
        marker.GetComponent<Renderer>().material.color = color;
        // Markers start at scale zero, so they are invisible until scaled.
        marker.transform.localScale = Vector3.zero;
        marker.name = name;
        return marker;

    }

    public void SetupCenterMarker(){
        GeneratePoint("Center", GetModelCenterPosition1(PointsObjs), Color.red);
    }

    /// <summary>
    /// Returns the centre of the axis-aligned bounding box, not the mean. Points at x = 0, 1 and 10
    /// give 5, where the mean is about 3.67. An empty list throws.
    /// </summary>
    Vector3 GetModelCenterPosition1(List<GameObject> dataPoints)
    {

        print("GetCenterPosition1");
        //Initial setup
        Vector3 minPoints = dataPoints[0].transform.position;
        Vector3 maxPoints = dataPoints[0].transform.position;

        print("GetCenterPosition2");

        for (int d = 0; d < dataPoints.Count; d++)
        {
            Vector3 currentPos = dataPoints[d].transform.position;
            // Repeats the initial setup, so the first point only seeds the bounds.
            if(d == 0)
            {
                minPoints = currentPos;
                maxPoints = currentPos;
            }
            else
            {
                if(currentPos.x < minPoints.x)
                {
                    minPoints.x = currentPos.x;
                }
                if(currentPos.y < minPoints.y)
                {
                    minPoints.y = currentPos.y;
                }
                if(currentPos.z < minPoints.z)
                {
                    minPoints.z = currentPos.z;
                }
                
                if(currentPos.x > maxPoints.x)
                {
                    maxPoints.x = currentPos.x;
                }
                if(currentPos.y > maxPoints.y)
                {
                    maxPoints.y = currentPos.y;
                }
                if(currentPos.z > maxPoints.z)
                {
                    maxPoints.z = currentPos.z;
                }
            }
        }

        print("#### minPoints" + minPoints);
        print("#### maxPoints" + maxPoints);

        float posx = (minPoints.x + maxPoints.x)/2;
        float posy = (minPoints.y + maxPoints.y)/2;
        float posz = (minPoints.z + maxPoints.z)/2;

        return new Vector3(posx, posy, posz);
    }
}
