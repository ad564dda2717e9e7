/*
 * Loads tab-separated gene files, parses them off the main thread, and builds each gene as a mesh
 * from Spline_GV along the current genome model's points between the gene's base-pair bounds.
 * Toggle or ToggleOn takes the gene file from GenomeManager and starts the EnableGeneFile
 * coroutine. That coroutine waits for ExtractDataFromFile to fill geneData, stages a StageProp_GV,
 * creates one container per source path, and lets RenderGenes create inactive gene objects a batch
 * per frame. Dictionaries keyed by source path track staging, pending show or hide requests, and
 * running show or hide coroutines, so a hide requested during loading keeps the finished genes
 * hidden. Parsed sets stay cached in geneData after DeleteAllGenes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using System.Threading.Tasks;
using Sirenix.OdinInspector;
using SimpleFileBrowser;

/// <summary>
///  Handles the rendering of gene datasets into in the scene
/// </summary>
public class GeneVisuals_GV : SerializedMonoBehaviour
{
	//GENERAL
	[Header("Genome Manager")]
	public GenomeManager_GV GenomeManager;
	[Header("Render System")]
	public RenderSystem_GV RenderSystem;
	[Header("Reference to the container")] public GameObject Genes;
	/// <summary>
	/// Overwritten by Setup with the genome manager's scale, and the spline width is derived from
	/// it.
	/// </summary>
	[Range(1, 100), Header("Ratio of units in data to world space")]
	public float GenomeScale = 1f;
	/// <summary>
	/// Setup also overwrites this with the same value as GenomeScale, and every
	/// Spline_GV.CreateMesh call receives it.
	/// </summary>
	[Range(1, 100), Header("Ratio of units in data to world space")]
	public float GeneScale = 1f;
	/// <summary>
	/// Side count given to the Spline_GV constructed in Setup.
	/// </summary>
	[Header("Total polygon sides")]
	public int PolygonSides = 5;

	// RENDERING
	[Header("Model Prefab")]
	public GameObject Gene_prefab;
	/// <summary>
	/// Toggle and ToggleOn replace this with the database's gene file and DeleteAllGenes sets it to
	/// null; EnableGene loads whatever path it holds.
	/// </summary>
	[Header("Source File")] public string SourceFile = "/Users/exampleuser/Library/Application Support/IxriLix/3DGV - 3D Genome Viewer/Genome Database/Human/GRCh38b/Cells/Rao_HUVEC/Models/MDS/1.csv";
	/// <summary>
	/// Keys are source file paths, and each value is the container created for that file;
	/// GenerateGeneObject falls back to it when the name lookup fails.
	/// </summary>
	public Dictionary<string, GameObject> GeneObjects = new Dictionary<string, GameObject>(); // all the game trait containers for the genes, based on the gene symbol
	/// <summary>
	/// Paths whose parse is running; GetGeneSet returns null for them, and EnableGeneFile waits
	/// until the path leaves this list.
	/// </summary>
	public List<string> CurrentGeneProcesses = new List<string>(); // all the current source paths we are loading within this object
	public string currentGeneSource;
	/// <summary>
	/// At most one show or hide coroutine per source path, kept so a newer request can stop the
	/// running one; each coroutine removes its own entry when it finishes.
	/// </summary>
	private Dictionary<string, IEnumerator> asyncPropEnableCoroutines = new Dictionary<string, IEnumerator>();
	/// <summary>
	/// Parsed gene sets cached by source path; DeleteAllGenes leaves this intact, so enabling the
	/// same file again skips reading and parsing.
	/// </summary>
	public Dictionary<string, GeneSet_GV> geneData = new Dictionary<string, GeneSet_GV>();
	/// <summary>
	/// Pending visibility for a path that is loading but not yet staged: true means show when
	/// staging ends, and false, written by DisableProp, means keep hidden. EnableGeneFile also uses
	/// the key's presence to avoid starting a second load of the same path.
	/// </summary>
	private Dictionary<string, bool> asyncPropEnableValue = new Dictionary<string, bool>();
	/// <summary>
	/// Rendered gene objects per source path, added at the end of RenderGenes with Dictionary.Add,
	/// so it must be cleared, as DeleteAllGenes does, before the same path is rendered again.
	/// </summary>
	public Dictionary<string, List<GameObject>> FinishedGeneRenders = new Dictionary<string, List<GameObject>>();

	[Header("The spline ")]
	private Spline_GV Spline;

	[Header("The material used on a spline model")]
	public Material SplineMaterial;

	[Header("Gene Material")]
	public Material posDirectionMaterial;
	public Material negDirectionMaterial;
	[Header("Number of interpolating steps we will take between each actual data point"), Range(1, 50)]
	public int InterpolateSteps = 4;

	[Tooltip("A dictionary showing what game objects contains what staged prop")]
	public Dictionary<string, StageProp_GV> StagedProps = new Dictionary<string, StageProp_GV>();
	public bool GenesEnabled = false;
	/// <summary>
	/// Maps gene name to object for the most recent RenderGenes call only, because each render
	/// replaces it.
	/// </summary>
	public Dictionary<string, GameObject> GenesCurrentDict = new Dictionary<string, GameObject>();

	/// <summary>
	/// Allows us to get a gene GameObject static to this gene rendering system class
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public GameObject GetGeneObject(string key)
	{

		// Nothing rendered yet gives null.
		if (FinishedGeneRenders.Count == 0)
		{
			return null;
		}
		// Only the set that FinishedGeneRenders enumerates first is searched.
		string geneSetKey = FinishedGeneRenders.First().Key;
		print("GetGeneObject : " + key);
		print("GetGeneObject : " + FinishedGeneRenders[geneSetKey].Count);
		GameObject go = null;
		for (int i = 0; i < FinishedGeneRenders[geneSetKey].Count; i++)
		{
			print("GetGeneObject : " + FinishedGeneRenders[geneSetKey][i].name + "-" + key);
			if (FinishedGeneRenders[geneSetKey][i].name == key)
			{
				print("GetGeneObject B: DONE");
				go = FinishedGeneRenders[geneSetKey][i];
				// Setting i to Count ends the loop at the first name match; no match leaves go
				// null.
				i = FinishedGeneRenders[geneSetKey].Count;
			}
		}
		print("GetGeneObject C: " + go);
		return go;
	}

	void Start()
	{

	}

	/// <summary>
	/// Gets the gene state.
	/// </summary>
	/// <returns>The gene state.</returns>
	public string GetGeneState()
	{
		if (GenesEnabled == true)
		{
			return "On";
		}
		else
		{
			return "Off";
		}
	}

	/// <summary>
	/// Setup and initialize all variables
	/// </summary>
	public void Setup()
	{
		GenomeScale = GenomeManager.GetGenomeScale();
        GeneScale = GenomeManager.GetGenomeScale();
		// The spline width scales with the genome: a scale of 2 gives 0.024.
		Spline = new Spline_GV(PolygonSides, 0.012f * GenomeScale);
	}

	/// <summary>
	/// Deletes all gene visuals
	/// </summary>
	public void DeleteAllGenes()
	{
		// Destroys every child, which means the per-file containers and the genes under them;
		// Destroy takes effect at the end of the frame.
		foreach (Transform d in transform)
		{
			Destroy(d.gameObject);
		}
		// Path-keyed state is reset so the next enable renders again; geneData and
		// CurrentGeneProcesses are left as they are.
		GenesEnabled = false;
		SourceFile = null;
		StagedProps.Clear();
		GeneObjects.Clear();
		FinishedGeneRenders.Clear();
		asyncPropEnableValue.Clear();
	}

	/// <summary>
	/// Returns a list of the current genes enabled in the genome space
	/// </summary>
	/// <returns></returns>
	public List<string> GetEnabledSets()
	{
		List<string> list = new List<string>();
		foreach (KeyValuePair<string, List<GameObject>> item in FinishedGeneRenders)
		{
			list.Add(item.Key);
		}
		return list;
	}

	/// <summary>
	/// Toggles the visuals of the genes
	/// </summary>
	public void Toggle()
	{
		// Each enable reads the gene file path from the database again, so it follows the current
		// genome settings.
		if (!GenesEnabled)
		{
			SourceFile = GenomeManager.Database.GetGeneFile(GenomeManager.GenomeSettings, true);
			EnableGene(SourceFile);
		}
		else
		{
			DisableGene();
		}
	}

	/// <summary>
	/// Gets the gene file.
	/// </summary>
	/// <returns>The gene file.</returns>
	public string GetGeneFile()
	{
		return GenomeManager.Database.GetGeneFile(GenomeManager.GenomeSettings, true);
	}

	/// <summary>
	/// Gets the gene disease set file.
	/// </summary>
	/// <returns>The gene disease set file.</returns>
	public string GetGeneDiseaseSetFile()
	{
		return GenomeManager.Database.GetGeneDiseaseSetFile(GenomeManager.GenomeSettings, true);
	}


	/// <summary>
	/// Determines whether the gene exists in the gender.
	/// </summary>
	/// <returns><c>true</c> if this instance gene exists in the gender file; otherwise, <c>false</c>.</returns>
	/// <param name="geneSearch">Gene search.</param>
	public bool GeneExists(string geneSearch)
	{
		StreamReader reader = new StreamReader(GenomeManager.GeneVisuals.GetCurrentGeneFile());
		string delimiter = "\t";
		while (!reader.EndOfStream)
		{
			string[] line = reader.ReadLine().Split(delimiter.ToCharArray());
			if (line.Length < 5)
			{
				break;
			}
			print(line[3].ToLower() + " === " + geneSearch);
		}
		reader.Close();
		return true;
	}

	/// <summary>
	/// Turn on the gene visuals
	/// </summary>
	public void ToggleOn()
	{
		if (GenesEnabled == false)
		{
			SourceFile = GenomeManager.Database.GetGeneFile(GenomeManager.GenomeSettings, true);
			EnableGene(SourceFile);
		}
	}

	/// <summary>
	/// Turn off the gene visuals
	/// </summary>
	public void ToggleOff()
	{
		if (GenesEnabled == true)
		{
			DisableGene();
		}
	}

	public string GetCurrentGeneFile()
	{
		return GenomeManager.Database.GetGeneFile(GenomeManager.GenomeSettings, true);
	}

	/// <summary>
	/// Enables the gene.
	/// </summary>
	/// <param name="geneSource">Gene source.</param>
	public void EnableGene(string geneSource)
	{
		// The coroutine is started on the SourceFile field, and only when a model object exists
		// and that field is non-null.
		if (GenomeManager.ModelVisuals.GetCurrentModel_Object() != null)
		{
			if (SourceFile != null)
			{
				// GenesEnabled turns true before loading, and EnableGeneFile sets it back to false
				// when the gene set or the model cannot be obtained.
				GenesEnabled = true;
				StartCoroutine(EnableGeneFile(SourceFile));
			}
		}
	}

	/// <summary>
	/// Hides only when a model object is present; otherwise every flag stays unchanged.
	/// </summary>
	void DisableGene()
	{
		//Check if there is a model loaded
		if (GenomeManager.ModelVisuals.GetCurrentModel_Object() != null)
		{
			GenesEnabled = false;
			currentGeneSource = null;
			DisableGeneFile(SourceFile, GenomeManager.ModelVisuals.GetCurrentModel_File());
		}
	}

	void DisableGeneFile(string sourceFile, string modelFile)
	{
		DisableProp(sourceFile);
	}

	/// <summary>
	/// A path that is neither staged nor loading gets the full pipeline: parse if needed, find the
	/// model, stage, create the container, render and package. A path already staged or loading
	/// goes straight to EnableGeneChildrenObjects, which shows the staged genes or records a
	/// pending show. If the file is absent, the coroutine ends with nothing staged.
	/// </summary>
	IEnumerator EnableGeneFile(string sourceFile)
	{
		yield return null;
		//Make sure file exists
		if (File.Exists(sourceFile))
		{
			//Check if has staged model
			if (!StagedProps.ContainsKey(sourceFile) && !asyncPropEnableValue.ContainsKey(sourceFile))
			{
				print("[GeneVisuals_GV][EnableGeneFile] " + sourceFile);
				yield return new WaitForSeconds(1f);
				//Setup source and scale
				Setup();
				//current process is the source file
				asyncPropEnableValue[sourceFile] = true;

				//Create staged prop
				StageProp_GV geneProp = new StageProp_GV();
				geneProp.SourceFile = sourceFile;
				geneProp.Enabled = false;

				//Check if currently extract this geneData
				if (GetGeneSet(sourceFile) == null)
				{
					//Extract Data From File
					Task loadTask = ExtractDataFromFile(sourceFile);
					// Waiting on the process list as well covers a task that returns at once
					// because another load of the same path is running; that load's finally block
					// removes the path.
					yield return new WaitUntil(() => loadTask.IsCompleted && !CurrentGeneProcesses.Contains(sourceFile));
					// A parse exception ends up in the task, and the null check below then
					// abandons the enable.
					if (loadTask.IsFaulted)
					{
						Debug.LogError(string.Format("Load task {0} failed during loading.", sourceFile));
					}
				}

				//Get the genome set
				GeneSet_GV geneSet = GetGeneSet(sourceFile);
				// With no parsed set, the pending flag is cleared and GenesEnabled is reset so a
				// later toggle can try again.
				if (geneSet == null)
				{
					asyncPropEnableValue.Remove(sourceFile);
					GenesEnabled = false;
					yield break;
				}

				// Get the current GenomeVisual
				Model_GV genomeModel = GenomeManager.ModelVisuals.GetCurrentModel_Model();
				// Check if null
				if (genomeModel == null)
				{
					// Gives the model one real-time second to appear, independent of
					// Time.timeScale, before giving up.
					yield return new WaitForSecondsRealtime(1f);
					genomeModel = GenomeManager.ModelVisuals.GetCurrentModel_Model();
					if (genomeModel == null)
					{
						Debug.LogError("Model not yet loaded for gene " + sourceFile);
						asyncPropEnableValue.Remove(sourceFile);
						GenesEnabled = false;
						yield break;
					}
				}

				//Stage prop
				StagedProps.Add(sourceFile, geneProp);

				//We have now extracted the data, stage prop however not enabled						
				//Create parent game object
				geneProp.Container = new GameObject(sourceFile);
				// Parenting under this object lets DeleteAllGenes destroy it; the container is
				// named after the source path, which GenerateGeneObject looks up with
				// GameObject.Find.
				geneProp.Container.transform.SetParent(transform);
				GeneObjects.Add(sourceFile, geneProp.Container);

				//Make all genes a 100% size. The model is already out small to begin with so we should be safe.
				geneProp.Container.transform.localScale = Vector3.one;
				//Render the gene
				yield return StartCoroutine(RenderGenes(geneSet, genomeModel, sourceFile));


				// Tags the container with its path and the number of gene objects rendered.
				geneProp.Container.AddComponent<GeneGroupElement_GV>();
				geneProp.Container.GetComponent<GeneGroupElement_GV>().key = sourceFile;
				geneProp.Container.GetComponent<GeneGroupElement_GV>().count = FinishedGeneRenders[sourceFile].Count;

				//Create object containing visuals
				geneProp.Visuals = FinishedGeneRenders[sourceFile];

				//Setup the parent object
				packageProp(geneProp);
			}
			// Reached for fresh and already staged paths alike; for a fresh load it consumes the
			// pending flag set above, which a DisableProp during loading will have turned false.
			EnableGeneChildrenObjects(sourceFile);
			currentGeneSource = sourceFile;
		}
	}

	/// <summary>
	/// Shows a staged prop unless its pending flag is false, in which case the flag is consumed and
	/// the genes stay hidden. An unstaged key only records a pending show for the load in progress.
	/// </summary>
	void EnableGeneChildrenObjects(string key)
	{
		StageProp_GV prop;
		if (StagedProps.TryGetValue(key, out prop))
		{
			//Check if async 
			if (asyncPropEnableValue.ContainsKey(key))
			{
				//Check enable value
				if (!asyncPropEnableValue[key])
				{
					//No longer should be enabled
					asyncPropEnableValue.Remove(key);
					return;
				}
				asyncPropEnableValue.Remove(key);
			}
			//Check if is already enabled
			if (!prop.Enabled)
			{
				// Stops any show or hide coroutine still running for this key so the newest
				// request wins.
				if (asyncPropEnableCoroutines.ContainsKey(key))
				{
					//There is an async coroutine going
					StopCoroutine(asyncPropEnableCoroutines[key]);
				}
				//Start async coroutine
				asyncPropEnableCoroutines[key] = ActivateGeneChildrenObjects(prop);
				StartCoroutine(asyncPropEnableCoroutines[key]);
			}
		}
		else
		{
			asyncPropEnableValue[key] = true;
			Debug.Log("Source not yet loaded.");
		}
	}

	/// <summary>
	/// Creates one inactive object per gene while driving the shared loading display, yielding
	/// after every 15 genes: 40 genes take three frames of 15, 15 and 10. It first waits for any
	/// other loading job to end, and stores the list in FinishedGeneRenders only at the end, where
	/// EnableGeneFile reads it right after.
	/// </summary>
	IEnumerator RenderGenes(GeneSet_GV geneSet, Model_GV model, string key)
	{
		GenesCurrentDict = new Dictionary<string, GameObject>();

		while (GenomeManager.LoadingManager.IsLoading())
		{
			yield return null;
		}

		GenomeManager.LoadingManager.SetupLoading("Loading Genes", "Genes", 1, geneSet.Genes.Count);
		GenomeManager.LoadingManager.target = Camera.main.gameObject;
		GenomeManager.LoadingManager.SetupLocation();

		const int genesPerFrame = 15;
		int counter = 0;
		List<GameObject> geneVisuals = new List<GameObject>();
		foreach (Gene_GV gene in geneSet.Genes)
		{
			LogSystem.Instance.Log("<b>[GeneVisuals_GV][RenderGenes]: </b> ENABLE GENE - " + gene.Name + " | " + gene.Start + " - " + gene.End);
			GenomeManager.LoadingManager.SetFraction(counter + 1, geneSet.Genes.Count);
			GenomeManager.LoadingManager.SetMessageFractionFull();
			GameObject go = GenerateGeneObject(gene, key);
			// Dictionary.Add throws on a repeated name; RemoveDuplicateGenes leaves one gene per
			// name before rendering starts.
			GenesCurrentDict.Add(gene.Name, go);
			print("GENE : " + gene.Name);
			go.name = gene.Name;
			if (go != null)
			{
				geneVisuals.Add(go);
			}
			if (++counter % genesPerFrame == 0)
			{
				yield return null;
			}
		}
		GenomeManager.LoadingManager.EndLoading();
		FinishedGeneRenders.Add(key, geneVisuals);
	}

	/// <summary>
	/// Instantiates the prefab under the file's container, builds its mesh from the gene's
	/// base-pair span on the current model, and picks a material from the first character of
	/// Direction.
	/// </summary>
	GameObject GenerateGeneObject(Gene_GV gene, string key)
	{
		GameObject geneObj;
		try
		{
			// Find returns null when no object has that name, and go.transform then throws, so the
			// catch falls back to the GeneObjects entry.
			GameObject go = GameObject.Find(key);
			geneObj = GameObject.Instantiate(Gene_prefab, go.transform);
		}
		catch (System.Exception)
		{
			GameObject go = GeneObjects[key];
			geneObj = GameObject.Instantiate(Gene_prefab, go.transform);
		}

		// Created inactive; ActivateGeneChildrenObjects turns it on later in batches.
		geneObj.SetActive(false);
		Vector3 modelPosition = GenomeManager.ModelVisuals.CurrentModel.transform.position;
		string modelName = GenomeManager.ModelVisuals.CurrentModel.name;
		Matrix4x4 transformationMatrix = Matrix4x4.TRS(modelPosition, Quaternion.identity, Vector3.one);
		Mesh partialMesh = CreateGeneMesh(0.0f, modelName, Mathf.Abs(gene.End - gene.Start), gene.Start, gene.End);
		List<int> triangles = new List<int>(partialMesh.triangles);
		// Appends each triangle again with its second and third indices swapped, so (0,1,2) also
		// adds (0,2,1). Every face then exists in both windings and shows from either side under
		// back-face culling.
		for (int i = 0; i < partialMesh.triangles.Length / 3; i++)
		{
			triangles.Add(partialMesh.triangles[3 * i]);
			triangles.Add(partialMesh.triangles[3 * i + 2]);
			triangles.Add(partialMesh.triangles[3 * i + 1]);
		}
		partialMesh.triangles = triangles.ToArray();
		geneObj.GetComponent<MeshFilter>().mesh = partialMesh;
		geneObj.GetComponent<GenePrefab_GV>().initialize(gene.Start, gene.End, gene.Name);
		// An empty Direction string throws here; any first character other than '+' takes the else
		// branch.
		if (gene.Direction[0] == '+')
		{
			geneObj.GetComponent<MeshRenderer>().material = negDirectionMaterial;
		}
		else
		{
			geneObj.GetComponent<MeshRenderer>().material = posDirectionMaterial;
		}
		geneObj.transform.localScale = Vector3.one;
		return geneObj;
	}

	/// <summary>
	/// Centres a span of the gene's width on its midpoint and clamps the start at 0. Start 1000,
	/// end 1501: width 501, middle RoundToInt(1250.5) = 1250, which rounds to even, so the span
	/// runs from 1000 to 1500. Start and end in either order give the same span.
	/// </summary>
	private Mesh CreateGeneMesh(float t, string source, int widthOfGene, int start, int end)
	{
		int segment = widthOfGene;
		int middle = Mathf.RoundToInt(Mathf.Lerp(start, end, 0.5f));
		Model_GV model = GenomeManager.ModelVisuals.CurrentModel.GetComponent<Model_GV>();
		return RenderMeshPartial(Mathf.Max(0, middle - (segment / 2)), middle + (segment / 2), model, 1.02f);
	}

	/// <summary>
	/// Turns a base-pair range into the model points that cover it plus fractional offsets into the
	/// first and last segment, then hands them to Spline_GV.CreateMesh. At least two model points
	/// are needed, since index+1 is read for both ends.
	/// </summary>
	private Mesh RenderMeshPartial(int bpStart, int bpEnd, Model_GV model, float scale)
	{
		int startIndex = BinarySearchRenderedPoints(bpStart, model);
		int endIndex = BinarySearchRenderedPoints(bpEnd, model);
		DataPoint_GV startPoint = model.Points[startIndex];
		DataPoint_GV startPointNext = model.Points[startIndex + 1];
		DataPoint_GV endPoint = model.Points[endIndex];
		DataPoint_GV endPointNext = model.Points[endIndex + 1];
		// Fraction of the way through the segment: with Bp_index 100 and 200 around bpStart 150,
		// the offset is 0.5.
		float offsetStart = (float)(bpStart - startPoint.Bp_index) / (startPointNext.Bp_index - startPoint.Bp_index);
		float offsetEnd = (float)(bpEnd - endPoint.Bp_index) / (endPointNext.Bp_index - endPoint.Bp_index);

		List<Vector3> points = new List<Vector3>();

		bool beforeEnabled = false;
		bool afterEnabled = false;
		// One extra point before the range is added when it exists, and beforeEnabled reports it.
		if (startIndex > 0)
		{
			beforeEnabled = true;
			points.Add(model.Points[startIndex - 1].Position);
		}

		// Takes points startIndex through endIndex+1, so startIndex 1 and endIndex 3 give indices
		// 1 to 4.
		for (int i = 0; i < (endIndex - startIndex) + 2; i++)
		{
			points.Add(model.Points[startIndex + i].Position);
		}

		// endIndex+2 exists only when endIndex is below Count-2, and afterEnabled tells CreateMesh
		// whether it was added.
		if (endIndex < model.Points.Count - 2)
		{
			afterEnabled = true;
			points.Add(model.Points[endIndex + 2].Position);
		}

		return Spline.CreateMesh(points.ToArray(), InterpolateSteps, offsetStart, offsetEnd, beforeEnabled, afterEnabled, GeneScale);
	}

	/// <summary>
	/// Sets Enabled first so a repeated enable request does nothing, then activates 40 objects per
	/// frame: 100 visuals take frames of 40, 40 and 20. It removes its own coroutine entry at the
	/// end.
	/// </summary>
	IEnumerator ActivateGeneChildrenObjects(StageProp_GV prop, int activeSetsPerFrame = 40)
	{
		int counter = 0;
		prop.Enabled = true;
		if (prop.Visuals != null)
		{
			foreach (GameObject go in prop.Visuals)
			{

				go.SetActive(true);
				counter++;
				if (counter == activeSetsPerFrame)
				{
					//Yield return when we reach a certain size
					yield return null;
					counter = 0;
				}
			}
		}
		if (asyncPropEnableCoroutines.ContainsKey(prop.SourceFile))
		{
			asyncPropEnableCoroutines.Remove(prop.SourceFile);
		}
	}

	/// <summary>
	/// Reparents every rendered gene to the prop's container, covering a gene that
	/// GenerateGeneObject placed under a different object found by name.
	/// </summary>
	void packageProp(StageProp_GV prop)
	{
		if (prop.Visuals != null)
		{
			foreach (GameObject go in prop.Visuals)
			{
				go.transform.SetParent(prop.Container.transform);
			}
		}
	}

	/// <summary>
	/// Returns whether the key is staged. A staged, shown prop starts a batched hide that replaces
	/// any running coroutine for the key, and a staged, hidden prop needs nothing. An unstaged key
	/// stores false as its pending value, so a load in progress leaves its genes hidden.
	/// </summary>
	bool DisableProp(string key)
	{
		StageProp_GV prop;
		if (StagedProps.TryGetValue(key, out prop))
		{
			//Enabled
			if (prop.Enabled)
			{
				if (asyncPropEnableCoroutines.ContainsKey(key))
				{
					//There is an async coroutine going
					StopCoroutine(asyncPropEnableCoroutines[key]);
				}
				asyncPropEnableCoroutines[key] = DisablePropAsync(prop);
				StartCoroutine(asyncPropEnableCoroutines[key]);
			}
			return true;
		}
		else
		{
			asyncPropEnableValue[key] = false;
			Debug.LogWarning("Disable the object");
			return false;
		}
	}

	/// <summary>
	/// Mirrors ActivateGeneChildrenObjects: it clears Enabled first, then hides 40 objects per
	/// frame.
	/// </summary>
	IEnumerator DisablePropAsync(StageProp_GV prop, int activeSetsPerFrame = 40)
	{
		int counter = 0;
		prop.Enabled = false;
		if (prop.Visuals != null)
		{
			foreach (GameObject go in prop.Visuals)
			{

				go.SetActive(false);
				counter++;
				if (counter == activeSetsPerFrame)
				{
					//Yield return when we reach a certain size
					yield return null;
					counter = 0;
				}
			}
		}
		if (asyncPropEnableCoroutines.ContainsKey(prop.SourceFile))
		{
			asyncPropEnableCoroutines.Remove(prop.SourceFile);
		}

	}

	/// <summary>
	/// Runs on the thread pool from ExtractDataFromFile and processes every set in the dictionary,
	/// not only the new one. Each set keeps one gene per name, the longest by GeneLength, or the
	/// first seen on a tie: spans of 100 and 250 for one name keep the 250 one. The set's list is
	/// then replaced by the survivors in the dictionary's enumeration order.
	/// </summary>
	private async Task RemoveDuplicateGenes(Dictionary<string, GeneSet_GV> gens)
	{
		foreach (string key in gens.Keys)
		{
			Dictionary<string, Gene_GV> geneDict = new Dictionary<string, Gene_GV>();
			List<Gene_GV> genes = new List<Gene_GV>();
			GeneSet_GV currGenes = new GeneSet_GV();
			gens.TryGetValue(key, out currGenes);
			Debug.Log(currGenes.Genes.Count);
			for (int i = 0; i < currGenes.Genes.Count; ++i)
			{
				string currentGeneName = currGenes.Genes[i].Name;
				if (!geneDict.ContainsKey(currentGeneName))
				{
					geneDict.Add(currentGeneName, currGenes.Genes[i]);
				}
				else
				{
					Gene_GV g = geneDict[currentGeneName];
					if (g.GeneLength() < currGenes.Genes[i].GeneLength())
					{
						geneDict[currentGeneName] = currGenes.Genes[i];
					}
				}
			}

			foreach (string geneKey in geneDict.Keys)
			{
				genes.Add(geneDict[geneKey]);
			}

			currGenes.Genes = genes;
		}
	}

	/// <summary>
	/// Returns the segment index mid with points[mid].Bp_index &lt;= position &lt;
	/// points[mid+1].Bp_index, for mid from 0 to Count-2, and needs Bp_index to ascend. With
	/// Bp_index 0, 100, 200, 300, position 150 gives 1. A position below the first point ends at 0
	/// and one at or past the last ends at Count-2, so outside positions map to the end segments.
	/// </summary>
	private static int BinarySearchRenderedPoints(int position, Model_GV model)
	{
		List<DataPoint_GV> points = model.Points;
		int low = 0;
		int high = points.Count - 2;
		int mid = 0;
		while (low <= high)
		{
			mid = ((high + low) / 2);
			if (position < points[mid].Bp_index)
			{
				high = mid - 1;
			}
			else if (position >= points[mid + 1].Bp_index)
			{
				low = mid + 1;
			}
			else
			{
				return mid;
			}
		}
		return mid;
	}

	/// <summary>
	/// Get the set of genes located at a the given file path
	/// </summary>
	/// <param name="file"></param>
	/// <returns></returns>
	public GeneSet_GV GetGeneSet(string file)
	{
		// A file still being parsed reads as absent, so callers never see a half-built set; an
		// unknown path also gives null.
		if (!CurrentGeneProcesses.Contains(file))
		{
			GeneSet_GV geneSet;
			geneData.TryGetValue(file, out geneSet);
			return geneSet;
		}
		return null;
	}

	/// <summary>
	/// Does nothing when the path is already parsing or cached. Otherwise it reads the whole file
	/// asynchronously, parses it on the thread pool, caches the set and removes duplicate names.
	/// The finally block takes the path off CurrentGeneProcesses even when reading or parsing
	/// throws, so EnableGeneFile's wait ends and the fault shows on the task.
	/// </summary>
	private async Task ExtractDataFromFile(string source)
	{
		if (!CurrentGeneProcesses.Contains(source) && !geneData.ContainsKey(source))
		{
			float startTime = Time.time;
			CurrentGeneProcesses.Add(source);
			try
			{
				string data = "";

				using (StreamReader reader = File.OpenText(source))
				{
					data = await reader.ReadToEndAsync();
				}

				if (data != null)
				{
					GeneSet_GV geneSet = new GeneSet_GV();
					geneSet.SourceFile = source;
					geneSet.Genes = await Task.Run(() => ParseGene(data));
					geneData.Add(source, geneSet);
					await Task.Run(() => RemoveDuplicateGenes(geneData));
				}
				else
				{
					Debug.LogError(string.Format("File path {0} not found.", source));
				}
			}
			finally
			{
				CurrentGeneProcesses.Remove(source);
			}
			Debug.Log("TIME TAKEN FOR DATA PARSING AND STUFF: " + (Time.time - startTime));
		}
	}

	/// <summary>
	/// Each newline-separated row must split into exactly six tab fields: chromosome, start, end,
	/// name, an ignored fifth field, then direction. Other rows, including the empty one after a
	/// final newline, are logged and skipped, and a non-numeric start or end makes int.Parse throw
	/// and faults the load. In files with CRLF line endings, the carriage return stays at the end
	/// of the direction field.
	/// </summary>
	private List<Gene_GV> ParseGene(string data)
	{
		Debug.Log("Parse Gene");
		string[] rows = data.Split('\n');
		List<Gene_GV> genes = new List<Gene_GV>();
		foreach (string s in rows)
		{
			string[] line = s.Split('\t');
			if (line.Length != 6)
			{
				Debug.LogWarning("gene line misformated: incorrect number of parameters size was (" + line.Length + ")");
			}
			else
			{
				Gene_GV gene;
				gene.Chr = line[0];
				gene.Start = int.Parse(line[1]);
				gene.End = int.Parse(line[2]);
				gene.Name = line[3];
				gene.Direction = line[5];
				genes.Add(gene);
			}
		}
		return genes;
	}
}

/// <summary>
/// Marker that EnableGeneFile adds to each gene container, holding the container's source path and
/// its rendered gene count.
/// </summary>
public class GeneGroupElement_GV :MonoBehaviour
{
    public string key;
	public int count;
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
