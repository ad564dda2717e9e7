/*
 * Holds inspector references to the genome manager and to the model, gene and annotation visual
 * objects, plus scale, polygon-side and spline settings; Awake runs Setup once when the component
 * loads.
 */
using System;
using UnityEngine;

public class RenderSystem_GV : MonoBehaviour
{
	[Header("Genome Manager")]
	public GenomeManager_GV GenomeManager;

	[Header("Render System Managers")]
	public GameObject ModelVisuals;
	public GameObject GeneVisuals;
	public GameObject AnnotationVisuals;

	[Header("Genome Scale")]
	[Range(1, 100)]
	public float GenomeScale = 1.0f;

	[Header("Total polygon sides")]
	public int PolygonSides = 5;

	[Header("The spline ")]
	public Spline_GV annotationSpline;

	private void Awake()
    {
		Setup();
	}
    public void Setup()
    {
    }
}
