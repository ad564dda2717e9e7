/*
 * Holds the tube-rendering settings and the spline builders for models and genes, sized from
 * WorldScale and the global genome scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GenomeBrowser
{ 
    public class GV_RenderSystem : MonoBehaviour
    {
        public GameObject GeneVisuals, ModelVisuals;

        /// <summary>
        /// A record of all <see cref="GameObject"/> renders that have finished processing.
        /// </summary>
        [HideInInspector] public Dictionary<string, Tuple<GameObject, List<GameObject>>> FinishedModelRenders =
            new Dictionary<string, Tuple<GameObject, List<GameObject>>>();

        
        [Tooltip("Color that will be assigned to spline")]
        public Color splineColor = Color.green;

        /// <summary>
        /// Vertices in each ring of the tube.
        /// </summary>
        [Tooltip("Total polygon sides")]
        public int polygonSides = 5;

        /// <summary>
        /// Rings per segment between consecutive data points; with 7, each segment is sampled at
        /// fractions 0, 1/7 … 6/7.
        /// </summary>
        [Tooltip("Number of interpolating steps we will take between each actual data point")]
        [Range(1, 50)]
        public int interpolateSteps = 7;

        [Tooltip("Ratio of units in data to world space")]
        [Range(1f, 100f)]
        public float WorldScale = 1f;

        [Tooltip("Reference to the container GameObject for models")]
        public GameObject Models;

        public GameObject AnnotationVisuals;
        
        [Tooltip("The spline ")]
        private GV_Spline spline;
        
        [Tooltip("The spline ")]
        public GV_Spline geneSpline;
        
        [Tooltip("The spline ")]
        public GV_Spline annotationSpline;
        
        [Tooltip("The material used on a spline model")]
        public Material splineMaterial;
        
        [Tooltip("Reference to the prefab to represent a selectable segment")]
        public GameObject SegmentPrefab;

        #region INITIALIZATION

        private void Awake()
        {
        }

        /// <summary>
        /// Must run before the splines are used. Builds model and gene tubes with radius 0.01 and
        /// 0.012 times WorldScale times GenomeScale, so with both scales at 1 gene tubes are 20%
        /// thicker. annotationSpline is not created here.
        /// </summary>
        public void Setup()
        {
            
            spline = new GV_Spline(polygonSides, 0.01f * WorldScale * GenomeManager.Instance.GenomeScale);
            geneSpline = new GV_Spline(polygonSides, 0.012f * WorldScale * GenomeManager.Instance.GenomeScale );
        }

        #endregion

        /// <summary>
        /// Applies the integer Model Scale preference uniformly to this object; an unset key reads
        /// as 0.
        /// </summary>
        public void ScaleWorld()
        {
            float scaleVar = PlayerPrefs.GetInt("Model Scale"); ;
            transform.localScale = new Vector3(scaleVar, scaleVar, scaleVar);
        }
	}
}
