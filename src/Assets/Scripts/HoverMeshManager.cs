/*
 * Builds highlight meshes for a base-pair range of the enabled genome model. It finds the model
 * points that bracket the range and passes them, with fractional offsets into the end segments, to
 * the renderer's spline mesh builder. The GameObject overload instantiates the prefab and assigns
 * it that mesh and the search material.
 */
using System.Collections.Generic;
using UnityEngine;
using GenomeBrowser;

public class HoverMeshManager : MonoBehaviour
{
    [Header("Hover Mesh Materials")]
    public GameObject HoverMesh_prefab;

    public Material searchMaterial;

    [Tooltip("Ratio of units in data to world space")]
    [Range(1f, 100f)]
    public float WorldScale = 1f;

    // Start is called before the first frame update
    void Start()
    {
        // The inspector value holds only until Start, which replaces it with the renderer's scale
        // so that points are scaled the same way.
        WorldScale = GenomeManager.Instance.render.WorldScale;   
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    //Create highlighted Mesh for the given base pair range of the enabled model
	public Mesh CreateHighlightMesh(int start, int end)
    {
		int length = end - start;
		int mid = Mathf.RoundToInt(Mathf.Lerp(start, end, 0.5f));
		// Recenters the range on its midpoint and clamps the start at 0: start 10, end 30 gives
		// mid 20 and the same 10 to 30 range, while start -10, end 10 becomes 0 to 10.
		return RenderMeshPartial(Mathf.Max(0, mid - length / 2), mid + length / 2, GenomeManager.Instance.enabledModelClass, 1.8f);
	}

	public GameObject CreateHighlightMesh(int _StartPos, int _EndPos, string type="Gene")
    {
        Mesh highlightMesh = GenomeManager.Instance.HoverMeshManager.CreateHighlightMesh(_StartPos, _EndPos);
		
		GameObject highlightedInstance = Instantiate(HoverMesh_prefab);
        
		highlightedInstance.GetComponent<MeshFilter>().mesh = highlightMesh;
        highlightedInstance.GetComponent<MeshRenderer>().material = searchMaterial;

		return highlightedInstance;
	}



    //try to precisely highlight a part of the model
	private Mesh RenderMeshPartial(int bpStart, int bpEnd, GV_Model model, float scale) 
	{
		int renderedStart = BinarySearchRenderedPoints(bpStart, model);
		int renderedEnd = BinarySearchRenderedPoints(bpEnd, model);
		GV_DataPoint dp1 = model.Points[renderedStart];
		GV_DataPoint dp2 = model.Points[renderedStart+1];
		GV_DataPoint dp3 = model.Points[renderedEnd];
		GV_DataPoint dp4 = model.Points[renderedEnd + 1];

		

        // t and u are how far each bound lies into its segment: with points at 1000 and 2000 and a
        // bpStart of 1250, t is 0.25.
        float t = ((float)(bpStart - dp1.Bp_index)/(dp2.Bp_index - dp1.Bp_index));
        float u = ((float) (bpEnd - dp3.Bp_index)/(dp4.Bp_index - dp3.Bp_index));

		List<Vector3> pointsData = new List<Vector3>();
		bool Mstart = false;
		bool Mend = false;
		// One point before the range and one after are added when they exist, and Mstart and Mend
		// tell CreateMesh whether these extra end points are present. The model needs at least two
		// points, since renderedEnd + 1 is indexed.
		if (renderedStart > 0) {
			Mstart = true;
			pointsData.Add(model.Points[renderedStart - 1].Position * WorldScale); //post & pre
        }
		for(int i = 0; i < renderedEnd - renderedStart + 2; i++) {
			pointsData.Add(model.Points[renderedStart + i].Position * WorldScale);
		}
		if (renderedEnd < model.Points.Count - 2) {
			Mend = true; 
            pointsData.Add(model.Points[renderedEnd + 2].Position * WorldScale);
		}
		return GenomeManager.Instance.render.geneSpline.CreateMesh(pointsData.ToArray(), GenomeManager.Instance.render.interpolateSteps, t, u, Mstart, Mend, scale);
	}

	
	// binary search used in RenderMeshPartially for the same purpose as in BinarySearchSegments
	private static int BinarySearchRenderedPoints(int position, GV_Model model) 
	{
		// Returns mid such that data[mid].Bp_index <= position < data[mid + 1].Bp_index, and upper
		// stops at Count - 2 so that mid + 1 stays valid. A position before the first point
		// returns 0, and one past the last returns Count - 2.
		List<GV_DataPoint> data = model.Points;
		int lower = 0;
		int upper = data.Count-2;
		int rez = 0;

		while (lower <= upper) {
			int mid = (upper + lower)/2;
			rez = mid;
			if (position < data[mid].Bp_index) {
				upper = mid - 1;
            } else if (position >= data[mid+1].Bp_index) {
				lower = mid + 1;
            } else {
				return mid;
			}
		}
		return rez;
	}

}
