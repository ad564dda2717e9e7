/*
 * Loads a genome model from the database, turns its points into a tube mesh along a spline and
 * places it in the scene as the active model. RenderModel starts RenderModel_enum, which waits for
 * the asynchronous load and then hands the sorted GV_Model to Render3DModelAsync. That coroutine
 * first clears measurements, annotations, genes, data panels and this object's children. It then
 * builds vertices, triangles and UVs on worker threads and assembles the mesh, collider and
 * segment data on the main thread. Start must have run first, since it creates the spline that
 * every mesh step uses.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace GenomeBrowser
{
    /// <summary>
    /// Value type for one model point: a position in data units, a base-pair index, an ordinal
    /// Index used for sorting, and the file it came from; being a struct, each copy is independent.
    /// </summary>
    public struct GV_DataPoint
    {
        private Vector3 position;
        public Vector3 Position { get => position; set => position = value; }

        public int Bp_index;
        public int Index;
        public string SourceFile;
    }

    public class GV_Model
    {
        public readonly string SourceFile;
        public readonly List<GV_DataPoint> Points;

        /// <summary>
        /// Sorts the caller's list in place by Index and keeps that same list as Points, so the
        /// caller sees the new order and both share later changes; a null list throws on Sort.
        /// </summary>
        public GV_Model(string sourceFile, List<GV_DataPoint> points)
        {
            // Sort the points by their index property
            points.Sort((x, y) => x.Index.CompareTo(y.Index));

            SourceFile = sourceFile;
            Points = points;
        }

        /// <summary>
        /// Because Points is sorted by Index, this is the Bp_index of the point with the highest
        /// Index, not necessarily the largest Bp_index; an empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int GetMaxPointBP()
        {
            // Get the BP index of the last point
            return Points[Points.Count - 1].Bp_index;
        }
    }

    public class GV_Search
    {
        public int start;
        public int end;
    }

    /// <summary>
    /// Attached to a rendered model to hold its first and last sorted points and its source file.
    /// </summary>
    public class GV_Segment : MonoBehaviour
    {
        [HideInInspector]
        public GV_DataPoint start;
        [HideInInspector]
        public GV_DataPoint end;
        [HideInInspector]
        public string sourceFile;
    }

    public class GV_ModelVisuals : MonoBehaviour
    {
        [Tooltip("Reference to the container GameObject for models")]
        public GameObject Models;

        public bool autoEnableGene = true;

        [Tooltip("Color that will be assigned to spline")]
        public Color splineColor = Color.green;

        [Tooltip("Total polygon sides")]
        public int polygonSides = 5;

        /// <summary>
        /// The interpolation loop divides by this value, and the range keeps it from being set to
        /// zero in the Inspector.
        /// </summary>
        [Tooltip("Number of interpolating steps we will take between each actual data point")]
        [Range(1, 50)]
        public int interpolateSteps = 2;

        [Tooltip("Ratio of units in data to world space")]
        [Range(1, 100)]
        public float WorldScale = 1f;

        [Tooltip("The spline ")]
        private GV_Spline spline;

        [Tooltip("The spline ")]
        public GV_Spline geneSpline;

        [Tooltip("The material used on a spline model")]
        public Material splineMaterial;

        [HideInInspector]
        public Dictionary<string, Tuple<GameObject, List<GameObject>>> FinishedModelRenders = new Dictionary<string, Tuple<GameObject, List<GameObject>>>();

        [Tooltip("Reference to the prefab to represent a selectable segment")]
        public GameObject SegmentPrefab;

        // Start is called before the first frame update
        void Start()
        {
            // Get the global world scale
            WorldScale = GameObject.Find("RenderSystem").GetComponent<GV_RenderSystem>().WorldScale;

            // Initialize the spline
            spline = new GV_Spline(polygonSides, .01f * WorldScale * GenomeManager.Instance.GenomeScale);
        }

        /// <summary>
        /// The renderModel flag is cleared as soon as the coroutine starts, not when rendering
        /// ends; StartCoroutine runs the coroutine up to its first yield before returning.
        /// </summary>
        public void RenderModel()
        {
            string path = GenomeManager.Instance.modelDataManager.currentModel.file;
            StartCoroutine(RenderModel_enum(path));
            GenomeManager.Instance.modelDataManager.renderModel = false;
        }

        public IEnumerator RenderModel_enum(string sourceFile)
        {
            // Queue The task to process the model from file on a separate thread
            Task loadTask = GenomeManager.Instance.database.LoadModelAsync(sourceFile);

            // IsCompleted is also true for a faulted or cancelled task, so a failed load still
            // reaches GetModel and stops at the null check below.
            yield return new WaitUntil(() => loadTask.IsCompleted);
            LogSystem.Instance.Log("<b>[RenderModel_enum]</b>" + sourceFile);
            var model = GenomeManager.Instance.database.GetModel(sourceFile);
            if ( model == null){
                LogSystem.Instance.Log("MODL NULL");
                yield break;
            }else{
             LogSystem.Instance.Log("MODL NOT NULL");

            }

            LogSystem.Instance.Log("<b>[RenderModel_enum count]</b>"+model.Points.Count);
            yield return null;

            yield return StartCoroutine(Render3DModelAsync(model));

        }

        /// <summary>
        /// Builds and shows the mesh for an already loaded model; ends is passed to the spline's
        /// vertex step and also adds a first segment from point 0 to point 1.
        /// </summary>
        IEnumerator Render3DModelAsync(GV_Model model, bool ends = true)
        {
            print("Render3DModelAsync A");
            LogSystem.Instance.Log("<b>[Render3DModelAsync A]</b>");
            GB_ManageModelData fileSystemData = GenomeManager.Instance.modelDataManager;
            print("Render3DModelAsync B");
            LogSystem.Instance.Log("<b>[Render3DModelAsync B]</b>");


            // Delete all the objects and remove them from dict
            yield return StartCoroutine(deleteExistingModelsGenesAnnotationsAndDataPanels());
            yield return null;
            print("Render3DModelAsync C");
            LogSystem.Instance.Log("<b>[Render3DModelAsync C]</b>");
            // For species 1, genome set 2, model set 3 and chromosome 4, this key is
            // "species1genome set2model set3_chr4".
            GenomeManager.Instance.enabledModel = "species" + fileSystemData.currentSpecies +
                "genome set" + fileSystemData.currentGenomeSet +
                "model set" + fileSystemData.currentModelSet +
                "_chr" + fileSystemData.currentChromosome;

            LogSystem.Instance.Log("<b>[Render3DModelAsync C2]</b>"+
            GenomeManager.Instance.enabledModel);

            yield return null;

            List<Vector3> positionList = new List<Vector3>();

            LogSystem.Instance.Log("<b>[Render3DModelAsync C3 nada]</b>");
            LogSystem.Instance.Log("<b>[Render3DModelAsync C3]</b>"+ model.Points.Count);
       
            // Read the 3D coordinates and push for a list
            foreach (var point in model.Points)
            {
                // Scaling happens here, so all later positions, including segment endpoints, are
                // in world units, while Position in the model's points stays in data units.
                positionList.Add(point.Position * WorldScale);
            }
            yield return null;

            LogSystem.Instance.Log("<b>[Render3DModelAsync D]</b>");
            // Get the vertices on a separate thread   
            Task<Vector3[]> verticesTask = Task.Run(() => spline.CreateVertices(
                positionList.ToArray(),
                interpolateSteps,
                ends, 1f
            ));
            // The triangle and UV tasks read verticesTask.Result, which returns without blocking
            // only because this wait has already seen the task finish.
            yield return new WaitUntil(() => verticesTask.IsCompleted);

            // Use the vertices to generate triangles and UVs on eparate threads
            Task<int[]> trianglesTask = Task.Run(() => spline.CreateTriangles(verticesTask.Result));
            Task<Vector2[]> uvsTask = Task.Run(() => spline.CreateUVs(verticesTask.Result));
            yield return new WaitUntil(() => trianglesTask.IsCompleted && uvsTask.IsCompleted);

            //init elements
            LogSystem.Instance.Log("<b>[Render3DModelAsync E]</b>");
             
            // UInt32 indices allow more than 65,535 vertices; vertices are assigned before
            // triangles because Unity rejects triangle indices beyond the current vertex count.
            Mesh mesh = new Mesh
            {
                indexFormat = UnityEngine.Rendering.IndexFormat.UInt32,
                vertices = verticesTask.Result,
                triangles = trianglesTask.Result,
                uv = uvsTask.Result
            };

            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            // Tangents are derived from normals and UVs, so this must follow RecalculateNormals
            // and the uv assignment.
            mesh.RecalculateTangents();

            // Render the 3d model mesh
            GameObject model3D = new GameObject(model.SourceFile + "-Spline");
            GenomeManager.Instance.currentModelObj = model3D;
            model3D.transform.SetParent(Models.transform);
            // The object stays inactive while components are added and is activated only after the
            // segments are built.
            model3D.SetActive(false);

            model3D.AddComponent<MeshFilter>().mesh = mesh;

            // Mesh renderer
            MeshRenderer renderer = model3D.AddComponent<MeshRenderer>();
            renderer.material = splineMaterial;
            renderer.material.color = splineColor;

            // With a kinematic Rigidbody and no gravity, physics does not move the model, while
            // the MeshCollider sharing the rendered mesh lets rays and other colliders hit its
            // exact surface.
            model3D.AddComponent<Rigidbody>();
            model3D.GetComponent<Rigidbody>().useGravity = false;
            model3D.GetComponent<Rigidbody>().isKinematic = true;
            model3D.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;

            model3D.AddComponent<MeshCollider>();
            model3D.GetComponent<MeshCollider>().sharedMesh = mesh;

            model3D.AddComponent<GV_ModelRender__Element>();
            model3D.GetComponent<GV_ModelRender__Element>().key =
            "species" + fileSystemData.currentSpecies +
                "genome set" + fileSystemData.currentGenomeSet +
                "model set" + fileSystemData.currentModelSet +
                "/chr" + fileSystemData.currentChromosome;
            model3D.GetComponent<GV_ModelRender__Element>().pointsCount = model.Points.Count;
            GV_Segment segmentController = model3D.AddComponent<GV_Segment>();
            // After the Index sort these are the lowest and highest Index points, with positions
            // still in data units.
            segmentController.start = model.Points[0];
            segmentController.end = model.Points[model.Points.Count - 1];
            Debug.Log("Model Points Total " + segmentController.end);
            segmentController.sourceFile = model.SourceFile;

            // Connect each original point from the source data
            // These will be selectable for later traversal
            List<GV_DataPoint[]> segments = new List<GV_DataPoint[]>();
            //0, 1
            //n_1, n
            // Add the second segment to the beginning, from start -> [0]
            if (ends)
            {
                // Reads Points[1], so this branch needs at least two points; the segment uses the
                // scaled positions of points 0 and 1 with their own Bp_index values.
                GV_DataPoint s1 = new GV_DataPoint
                {
                    Bp_index = model.Points[0].Bp_index,
                    Position = positionList[0],
                    SourceFile = model.SourceFile
                };
                GV_DataPoint s2 = new GV_DataPoint
                {
                    Bp_index = model.Points[1].Bp_index,
                    Position = positionList[1],
                    SourceFile = model.SourceFile
                };
                segments.Add(new GV_DataPoint[] { s1, s2 });

                // Build the segment at the end from [n] -> end
                if (model.Points.Count !=2){
                GV_DataPoint s3 = new GV_DataPoint
                {
                    Bp_index = model.Points[model.Points.Count - 1].Bp_index,
                    Position = positionList[model.Points.Count - 1],
                    SourceFile = model.SourceFile
                };
                GV_DataPoint s4 = new GV_DataPoint
                {
                    Bp_index = model.Points[model.Points.Count - 2].Bp_index,
                    Position = positionList[model.Points.Count - 2],
                    SourceFile = model.SourceFile
                };
                }
            }

            // Get the interpolated points
            Vector3[] interpolated = spline.GetPoints(positionList.ToArray(), interpolateSteps, false);
            GV_DataPoint lastPoint = new GV_DataPoint();
            GV_DataPoint newPoint = new GV_DataPoint();
            //1
            lastPoint.Bp_index = model.Points[0].Bp_index;
            lastPoint.Position = positionList[0];
            lastPoint.SourceFile = model.SourceFile;

            // floorIndex equals i / interpolateSteps + 1 and stepDelta equals (i %
            // interpolateSteps) / interpolateSteps; with 2 steps, i = 0 blends points 1 and 2 at
            // 0, i = 1 blends them at 0.5, and i = 2 blends points 2 and 3 at 0. Bp_index is
            // rounded from the blend, so 1000 and 1500 at 0.5 give 1250.
            for (int i = 0; i < interpolated.Length; i++)
            {

                // Interpolate between the BP indices
                int floorIndex = (i + interpolateSteps) / interpolateSteps;
                int ceilIndex = floorIndex + 1;
                // stepDelta is the percentage between two indices
                float stepDelta = ((float)((i + interpolateSteps) % interpolateSteps)) / interpolateSteps;

                // Create the new point
                newPoint = new GV_DataPoint
                {
                    Bp_index = Mathf.RoundToInt(Mathf.Lerp(model.Points[floorIndex].Bp_index, model.Points[ceilIndex].Bp_index, stepDelta)),
                    Position = interpolated[i],
                    SourceFile = model.SourceFile

                };

                // Add a new segment from the last point to this new point
                segments.Add(new GV_DataPoint[] { lastPoint, newPoint });
                // Each segment starts where the previous one ended, so the segments form an
                // unbroken chain.
                lastPoint = newPoint;
            }
            //2
            newPoint.Bp_index = model.Points[model.Points.Count - 1].Bp_index;
            newPoint.Position = positionList[model.Points.Count - 1];
            newPoint.SourceFile = model.SourceFile;
            segments.Add(new GV_DataPoint[] { lastPoint, newPoint });

            model3D.SetActive(true);
       
            model3D.transform.localScale = Vector3.one;
            yield return null;
            GenomeManager.Instance.enabledModelClass = model;

            GenomeManager.Instance.GB_ArrowsContainer.enableeAll();

            GenomeManager.Instance.render.ScaleWorld();

            print("Loading end");
            LogSystem.Instance.Log("<b>[Render3DModelAsync F]</b>");
            LogSystem.Instance.Log("<b>[Render3DModelAsync F]</b>"+GenomeManager.Instance.GenomeScale);
            yield return null;
            GenomeManager.Instance.Player.MoveToCenter();
            // When autoEnableGene is set, genes are switched on 2.5 seconds after the player moves
            // to the centre, and the state is autosaved last.
            yield return new WaitForSeconds(2.5f);
            if (autoEnableGene)
            {
                GenomeManager.Instance.GeneVisuals.ToggleOn();

            }
            GenomeManager.Instance.BookmarkSystem.AutoSaveState();
        }

        /// <summary>
        /// Tears down everything tied to the previous model, yielding a frame between steps;
        /// measurements are cleared first, and DeleteAllElements calls Remove on the data panels
        /// they reference.
        /// </summary>
        IEnumerator deleteExistingModelsGenesAnnotationsAndDataPanels()
        {
            print("Render3DModelAsync D");
            yield return null;
            GenomeManager.Instance.MeasureManager.DeleteAllElements();

            // Initial state at start.
            // first we delete the data in Hover Panels
            // but before destroy delete relation with Hover Manager, delete label and reference in panel
            yield return null;
            print("deleteExistingModelsGenesAnnotationsAndDataPanels");
            // GameObject.Find returns only active objects, so all four must exist and be active,
            // or the following GetComponent or transform access throws.
            GameObject Ann = GameObject.Find("AnnotationVisuals");
            GameObject genes = GameObject.Find("GeneVisuals");
            GameObject dps = GameObject.Find("DataPanels");
            GameObject PanelToHover = GameObject.Find("PanelToHover");
            Ann.GetComponent<GV_AnnotationVIsuals>().DisableAnnotationsAll();
            yield return null;
            genes.GetComponent<GV_GeneVisuals>().ToggleOff();
            yield return null;
            // Destroy takes effect at the end of the frame, so removing children while iterating
            // over them skips none.
            foreach (Transform child in dps.transform)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in PanelToHover.transform)
            {
                Destroy(child.gameObject);
            }
            GenomeManager.Instance.Player.interaction.GetComponent<GV_PlayerPointer>().deleteSavedHovers();

            // childCount does not fall inside this loop because destruction is deferred, so every
            // child of this object is destroyed.
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
