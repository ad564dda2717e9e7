/*
 * Turns BED gene annotation files into gene meshes laid along the currently enabled genome model,
 * and shows or hides them. Toggle finds the Genes folder for the current species and genome set
 * and has each combined .bed split into a folder of per-file .bed files. EnableGene then picks the
 * file whose name matches part of the model's name. EnableGeneFile parses it off the main thread,
 * drops duplicate gene names, builds a few meshes per frame and groups them under a container
 * keyed by gene file plus model. Show and hide requests share pending flags and per-key
 * coroutines, so a hide requested during loading still wins.
 */
using System.IO;
using GenomeBrowser;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sirenix.Serialization;
using UnityEngine.Events;
using UnityEngine.UI;

public class GV_StageProp
{
    public string SourceFile;
    public bool Enabled;
    public List<GameObject> Visuals;
    public GameObject Container;
}

public class GV_GeneVisuals : MonoBehaviour {
    
    //holds game objects associated with staged prop objects e.g model.fa -> model gameObj
    Dictionary<string, GameObject> GeneObjects = new Dictionary<string, GameObject>();
	/// <summary>
	/// Files whose parsing is in progress. While a file is listed here, GetGeneSet returns null for
	/// it and ExtractDataFromFile will not start a second parse.
	/// </summary>
	public List<string> CurrentGeneProcesses = new List<string>();
	
	/// <summary>
	/// Maps the current per-file gene source back to the combined file it was split from. For a
	/// source of Genes/X/chr1.bed, the directory Genes/X plus ".bed" gives Genes/X.bed. It is only
	/// meaningful after EnableGeneFile has set currentGeneSource.
	/// </summary>
	public string GetFullGeneSource()
	{
		string originalGeneSource = null;
		
		print("tmp " + currentGeneSource);
		originalGeneSource = Path.GetDirectoryName(currentGeneSource) + ".bed";
		print("tmp " + originalGeneSource);
		LogSystem.Instance.Log("<b>[originalGeneSource]</b>" + originalGeneSource);
		
		return originalGeneSource;
	}
    
    /// <summary>
    /// The show or hide coroutine running for each combined key. A new request stops the previous
    /// coroutine first, so the two never act on the same visuals at once.
    /// </summary>
    private Dictionary<string, IEnumerator> asyncPropEnableCoroutines = new Dictionary<string, IEnumerator>();
    
    [Tooltip("A dictionary showing what game objects contains what staged prop")]
    public Dictionary<string, GV_StageProp> StagedProps = new Dictionary<string, GV_StageProp>();
    
    /// <summary>
    /// Overwritten in Start by the RenderSystem object's value. It multiplies every model point
    /// position used to build gene meshes.
    /// </summary>
    [Range(1, 100), Tooltip("Ratio of units in data to world space")]
    public float WorldScale = 1;

    //these hold the mapping between file:gene set, meaning even if disabled can easily recall genes.
    public Dictionary<string, GV_GeneSet> geneData = new Dictionary<string, GV_GeneSet>();
    
    public GameObject textObj;
    public GameObject textObj2;
    
    public bool isInit = false;

    /// <summary>
    /// Folder of gene .bed files for the current species and genome set, set by Toggle. GetGeneFile
    /// looks for per-file folders beneath it.
    /// </summary>
    private string geneDataPath;
    /// <summary>
    /// First .bed file found in geneDataPath when genes were turned on. geneFile() resolves it
    /// again against the enabled model.
    /// </summary>
    private string bedFileSource = null;
    
    private GB_ManageModelData fileSystemData;

    /// <summary>
    /// Must carry a GV_RenderSystem whose geneSpline builds each gene mesh.
    /// </summary>
    public GameObject RenderSystem;
    /// <summary>
    /// Instantiated once per gene. It needs MeshFilter, MeshRenderer and GV_GenePrefab components,
    /// all fetched in GenerateGeneObject.
    /// </summary>
    public GameObject GenePrefab;
    public Material posDirectionMaterial;
    public Material negDirectionMaterial;
    
    /// <summary>
    /// A pending show (true) or hide (false) request per combined key, recorded while a gene file
    /// is still loading. EnableGeneChildrenObjects consumes it once the prop is staged, so a false
    /// set by DisableProp during loading keeps the genes hidden.
    /// </summary>
    private Dictionary<string, bool> asyncPropEnableValue = new Dictionary<string, bool>();
    
    /// <summary>
    /// Gene objects built by RenderGenes, stored per combined key. EnableGeneFile reads each list
    /// back into its staged prop.
    /// </summary>
    public Dictionary<string, List<GameObject>> FinishedGeneRenders = new Dictionary<string, List<GameObject>>();
    
    //values of current operations to be read by a progress bar.
    public int geneBeingLoaded = 0;
    public int geneBeingDisabled = 0;
    /// <summary>
    /// On/off state driven by Toggle, ToggleOn and ToggleOff.
    /// </summary>
    public bool genesEnabled = false;
    
    /// <summary>
    /// Path of the per-file gene .bed enabled last. It is the geneData key used by
    /// GetCurrentGeneSet and the source part of the key that DisableGene rebuilds.
    /// </summary>
    public string currentGeneSource = null;

    public bool waitingToEnableGene;
    
    
    
    // Use this for initialization
    void Start ()
    {
        // Requires scene objects named exactly RenderSystem and FileSystemData.
        WorldScale = GameObject.Find("RenderSystem").GetComponent<GV_RenderSystem>().WorldScale;
        
        fileSystemData = GameObject.Find("FileSystemData").GetComponent<GB_ManageModelData>();
    }
    
    /// <summary>
    /// DisableProp only schedules the hiding coroutine, so geneBeingDisabled is back to its prior
    /// value before this method returns.
    /// </summary>
    private void DisableGeneFile(string sourceFile, string modelFile)
    {
        geneBeingDisabled++;
        string combinedKey = GetCombinedKey(sourceFile, modelFile);

        DisableProp(combinedKey);

        geneBeingDisabled--;
    }
    
    /// <summary>
    /// Loads one gene file into geneData. The whole file is read asynchronously, then parsed and
    /// deduplicated on thread-pool tasks. The set enters geneData before deduplication, but
    /// GetGeneSet ignores it until the file leaves CurrentGeneProcesses, so callers only see the
    /// trimmed list. If reading or parsing throws, the task faults with the file still listed, and
    /// EnableGeneFile's fault path removes it.
    /// </summary>
    async Task ExtractDataFromFile(string file)
    {
        // Skips a file that is already loading or loaded, so several enables of one file parse it
        // only once.
        if (CurrentGeneProcesses.Contains(file)|| geneData.ContainsKey(file))
            return;

        float start = Time.time;
        
        CurrentGeneProcesses.Add(file);
        
        string data;
        using (StreamReader reader = File.OpenText(file))
        {
            data = await reader.ReadToEndAsync();
        }

        if (data != null)
        {
            var newSet = new GV_GeneSet();
            newSet.SourceFile = file;
            
            newSet.Genes = await Task.Run(() => ParseGene(data));
            geneData.Add(file, newSet);

            // Deduplication rewrites newSet.Genes in place, and newSet is the same object already
            // stored in geneData.
            await Task.Run(() => RemoveDuplicateGenes(new Dictionary<string, GV_GeneSet> { { file, newSet } }));
        }
        else
        {
            Debug.LogError(string.Format("File path {0} not found.", file));
        }

        CurrentGeneProcesses.Remove(file);
        Debug.Log("TIME TAKEN FOR DATA PARSING AND STUFF: " + (Time.time - start));
    }

    /// <summary>
    /// Turns BED text into genes: one line per gene, with exactly six tab-separated fields
    /// required. Fields chr1, 100, 250, geneA, 0, + give Chr chr1, Start 100, End 250, Name geneA
    /// and Direction "+". The fifth field is not used.
    /// </summary>
    List<Gene_GV> ParseGene(string data)
    {
        Debug.Log("Parse Gene");
        var geneLines = data.Split('\n');
        var genes = new List<Gene_GV>();
        foreach (var geneLine in geneLines)
        {
            var geneLineValues = geneLine.Split('\t');
            // A line without exactly six fields is skipped with a warning. This includes the empty
            // piece left after a trailing newline.
            if (geneLineValues.Length != 6)
            {
                Debug.LogWarning("gene line misformated: incorrect number of parameters size was (" + geneLineValues.Length + ")");
                continue;
            }
            var gene = new Gene_GV();

            gene.Chr = geneLineValues[0];

            // int.Parse throws on a non-numeric coordinate, which faults the whole parse task
            // instead of skipping the line.
            gene.Start = int.Parse(geneLineValues[1]);
            gene.End = int.Parse(geneLineValues[2]);
            gene.Name = geneLineValues[3];
            gene.Direction = geneLineValues[5];
            genes.Add(gene);
        }
        return genes;
    }
    
    //this will probably get changed as its highly unoptimized
    IEnumerator EnableGeneFile(string sourceFile, string modelFile)
    {
        geneBeingLoaded++;

        // The key is built from GenomeManager's currently enabled model name. DisableGene rebuilds
        // the same key, so that model must still be enabled when the genes are hidden.
        string combinedKey = GetCombinedKey(sourceFile, GenomeManager.Instance.enabledModel);

        //if the combined key does not exist and its not been triggered to load by something else earlier
        if (!StagedProps.ContainsKey(combinedKey) && !asyncPropEnableValue.ContainsKey(combinedKey))
        {
            // Marks a show as pending before any yield. A second enable for this key during
            // loading then skips straight to EnableGeneChildrenObjects instead of loading twice,
            // and a DisableProp in the meantime can flip the flag to false.
            asyncPropEnableValue[combinedKey] = true;

            var geneProp = new GV_StageProp();
            geneProp.SourceFile = sourceFile;
            geneProp.Enabled = false;

            //if there is no geneSet for this gene file already (its not loaded) attempt to load it.
            if (GetGeneSet(sourceFile) == null)
            {
                // Parsing runs as a Task, and the coroutine checks it each frame instead of
                // blocking the main thread.
                var loadTask = ExtractDataFromFile(sourceFile);

                yield return new WaitUntil(()=>loadTask.IsCompleted);

                // On failure, clears the in-progress and pending entries so a later enable can try
                // the file again.
                if (loadTask.IsFaulted)
                {
                    Debug.LogError(string.Format("Load task {0} failed during loading.", sourceFile));
                    CurrentGeneProcesses.Remove(sourceFile);
                    asyncPropEnableValue.Remove(combinedKey);
                    geneBeingLoaded--;
                    yield break;
                }
            }

            var geneSet = GetGeneSet(sourceFile);

            var model = GenomeManager.Instance.enabledModelClass;
            
            

            //will need changing when inter model genes are implemented
            //we should not encounter this problem, but just in case lets handle it properly.
            if (model == null)
            {
                // Gives the model three real-time seconds to become available before giving up on
                // this gene file.
                yield return new WaitForSecondsRealtime(3);
                model = GenomeManager.Instance.enabledModelClass;
                if (model == null)
                {
                    Debug.LogError("Model not yet loaded for gene " + sourceFile);
                    yield break;
                }
            }
            
            //add to a record of what props are disabled, used in the disable and clean up methods     
            
            StagedProps.Add(combinedKey, geneProp);
            // The prop is staged before rendering, so later enables for this key skip loading. The
            // container is named after the key so GenerateGeneObject can find it with
            // GameObject.Find, and GeneObjects backs that lookup.
            geneProp.Container = new GameObject(combinedKey);
            geneProp.Container.transform.SetParent(this.transform);
            GeneObjects.Add(combinedKey, geneProp.Container);

            geneProp.Container.transform.localScale = Vector3.one;
            
            // Waits until every gene object is built. RenderGenes stores them in
            // FinishedGeneRenders under this key, which the next lines read.
            yield return StartCoroutine(RenderGenes(geneSet, model, combinedKey));

            //create a group element so it can be altered/destroyed later
            geneProp.Container.AddComponent<GV_GeneGroupElement>();
            geneProp.Container.GetComponent<GV_GeneGroupElement>().key = combinedKey;
            geneProp.Container.GetComponent<GV_GeneGroupElement>().count = FinishedGeneRenders[combinedKey].Count;

            geneProp.Visuals = FinishedGeneRenders[combinedKey];

            // Parents every visual to the container so the group can be moved or destroyed as one.
            packageProp(geneProp);
        }
        
        // Runs for both fresh and already-staged keys. For a fresh key it consumes the pending
        // flag, which stays true unless DisableProp set it to false during loading.
        EnableGeneChildrenObjects(combinedKey);
        
        print("Gene Source File 2: " + sourceFile);
        
        // Set only after the prop is staged and its show is scheduled. From here on, DisableGene
        // and GetCurrentGeneSet refer to this file.
        currentGeneSource = sourceFile;
     
        geneBeingLoaded--;
    }

    /// <summary>
    /// Shows a staged prop, or records a pending show if the prop is still loading.
    /// </summary>
    private void EnableGeneChildrenObjects(string key)
    {
        Debug.Log("EnableProp");

        if (StagedProps.TryGetValue(key, out var geneProp))
        {
            if (asyncPropEnableValue.ContainsKey(key))
            {
                // A hide was requested while loading, so the request is dropped and the newly
                // built genes stay inactive.
                if (asyncPropEnableValue[key] == false)
                {
                    asyncPropEnableValue.Remove(key);
                    return;
                }

                asyncPropEnableValue.Remove(key);
            }

            if (!geneProp.Enabled)
            {
                // Stops any show or hide still running for this key, so the newest request decides
                // the final state.
                if (asyncPropEnableCoroutines.ContainsKey(key))
                {
                    StopCoroutine(asyncPropEnableCoroutines[key]);
                }

                asyncPropEnableCoroutines[key] = ActivateGeneChildrenObjects(geneProp);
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
    /// Activates the prop's gene objects in batches, waiting a frame after every activeSetsPerFrame
    /// objects (40 by default). With 100 genes, the last 20 appear on the third frame. Enabled is
    /// set before the first batch, so the prop counts as enabled while it is still appearing.
    /// </summary>
    IEnumerator ActivateGeneChildrenObjects(GV_StageProp prop, int activeSetsPerFrame = 40)
    {
        int counter = 0;

        prop.Enabled = true;
        
        if (prop.Visuals != null)
        {
            foreach (var geneVisual in prop.Visuals)
            {
                geneVisual.SetActive(true);
                counter++;
                if (counter == activeSetsPerFrame)
                {
                    yield return null;
                    counter = 0;
                }
            }
        }
    
        //gracefully reset so we can enable/disable on the same frame
        if (asyncPropEnableCoroutines.ContainsKey(prop.SourceFile))
        {
            asyncPropEnableCoroutines.Remove(prop.SourceFile);
        }
    }
    
    void packageProp(GV_StageProp prop)
    {
        if (prop.Visuals != null)
        {
            foreach (var geneVisual in prop.Visuals)
            {
                geneVisual.transform.SetParent(prop.Container.transform);
            }
        }
    }

    /// <summary>
    /// Starts hiding a staged, enabled prop, and returns true for any staged key. For a key that is
    /// not staged it records a pending hide and returns false; a load still in progress honours
    /// that hide once the prop is staged.
    /// </summary>
    private bool DisableProp(string key)
    {
        if (StagedProps.TryGetValue(key, out var prop))
        {
            // A prop that is not enabled needs nothing done, since gene objects are created
            // inactive.
            if (prop.Enabled == true)
            {
                if (asyncPropEnableCoroutines.ContainsKey(key))
                {
                    StopCoroutine(asyncPropEnableCoroutines[key]);
                }

                asyncPropEnableCoroutines[key] = DisablePropAsync(prop);
                StartCoroutine(asyncPropEnableCoroutines[key]);
            }
            return true;
        }

        asyncPropEnableValue[key] = false;
        Debug.LogWarning("Disable the object");
        return false;
    }

    /// <summary>
    /// Mirrors ActivateGeneChildrenObjects: clears Enabled at once, then deactivates 40 objects per
    /// frame by default.
    /// </summary>
    IEnumerator DisablePropAsync(GV_StageProp prop, int activeSetsPerFrame = 40)
    {
        int counter = 0;

        prop.Enabled = false;

        if (prop.Visuals != null)
        {
            foreach (var geneVisual in prop.Visuals)
            {
                geneVisual.SetActive(false);
                counter++;
                if (counter == activeSetsPerFrame)
                {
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
    /// For each gene name, keeps only the entry with the largest span, |End - Start|; on a tie, the
    /// first one seen stays. If geneA appears at 100-200 and again at 500-900, only the 500-900
    /// copy (span 400) survives. Each set's Genes list is replaced in place.
    /// </summary>
    async Task RemoveDuplicateGenes(Dictionary<string, GV_GeneSet> geneSets)
    {
        foreach (var key in geneSets.Keys)
        {
            Dictionary<string, Gene_GV> longestByName = new Dictionary<string, Gene_GV>();
            List<Gene_GV> finalResults = new List<Gene_GV>();
            GV_GeneSet geneSet = new GV_GeneSet();
            geneSets.TryGetValue(key, out geneSet);
            Debug.Log(geneSet.Genes.Count);
            for (int i = 0; i < geneSet.Genes.Count; i++)
            {
                
                var g = geneSet.Genes[i].Name;
                if (!longestByName.ContainsKey(g))
                {
                    longestByName.Add(g, geneSet.Genes[i]);
                    
                }
                else
                {
                    var sizeOfOldGene = GeneLength(longestByName[g]);
                    var sizeOfNewGene = GeneLength(geneSet.Genes[i]);
                    if (sizeOfOldGene < sizeOfNewGene)
                    {
                        longestByName[g] = geneSet.Genes[i];
                    }
                }
                
            }

            foreach (var g in longestByName.Keys)
            {
                finalResults.Add(longestByName[g]);
            }
            geneSet.Genes = finalResults;
        }
    }
    
    private int GeneLength(Gene_GV g)
    {
        return Mathf.Abs(g.End - g.Start);
    }
    
    /// <summary>
    /// Finds the segment index i with Points[i].Bp_index &lt;= position &lt; Points[i+1].Bp_index,
    /// assuming Bp_index ascends. For Bp_index 0, 100, 200, 300 and position 150, the first probe
    /// at index 1 matches and returns 1. A position before the first point ends at 0, and one at or
    /// past the last point ends at Count - 2.
    /// </summary>
    private static int BinarySearchRenderedPoints(int position, GV_Model model)
    {
        var arr = model.Points;
        int low = 0;
        // Stops one short of the end because each probe also reads arr[rangeIndex + 1].
        int high = arr.Count - 2;
        int rangeIndex = 0;
        while (low <= high)
        {
            rangeIndex = (high + low) / 2;
            if (position < arr[rangeIndex].Bp_index)
            {
                high = rangeIndex - 1;
            }
            else if (position >= arr[rangeIndex + 1].Bp_index)
            {
                low = rangeIndex + 1;
            }
            else
            {
                return rangeIndex;
            }
        }

        return rangeIndex;
    }
    
    /// <summary>
    /// Returns null both for unknown files and for files still being parsed, so a non-null result
    /// is a finished, deduplicated set.
    /// </summary>
    public GV_GeneSet GetGeneSet(string file)
    {
        if (!CurrentGeneProcesses.Contains(file))
        {
            if (geneData.TryGetValue(file, out var value))
            {
                return value;
            }
        }

        return null;
    }

    /// <summary>
    /// Joins the two with '+': genes/chr1.bed and model name M give genes/chr1.bed+M. The same
    /// string names the container GameObject.
    /// </summary>
    private string GetCombinedKey(string geneSourceFile, string modelName)
    {
        return geneSourceFile + '+' + modelName;
    }
    
    /// <summary>
    /// Picks the per-file gene file that matches the model. The model's file name without extension
    /// is split on '_', and the first .bed in geneDataPath/&lt;gene base name&gt; whose base name
    /// equals one of those parts is returned. For gene source annot.bed and model model_chr2, it
    /// looks for chr2.bed in Genes/annot. Returns null when nothing matches; Directory.GetFiles
    /// throws if the folder is missing.
    /// </summary>
    private string GetGeneFile(string gene, string model)
    {
        string g = Path.GetFileNameWithoutExtension(gene);
        
        string[] modelParts = Path.GetFileNameWithoutExtension(model).Split('_');
        string geneDir = geneDataPath + '/' + g;
        string[] chromosomeFiles = Directory.GetFiles(geneDir, "*.bed");
        foreach (string f in chromosomeFiles)
        {
            foreach (var m in modelParts)
            {
                if (m.Equals(Path.GetFileNameWithoutExtension(f)))
                {
                    return f;
                }
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Builds one inactive gene object: a mesh along the model over the gene's span, tagged with
    /// its coordinates and name, with a material chosen by the first character of Direction.
    /// </summary>
    GameObject GenerateGeneObject (Gene_GV gene, string key)
    {
        GameObject geneObject;
        
        //you cannot parent and change scale in the instantiate method.
        try {
            // GameObject.Find returns null for a container it cannot find, such as an inactive
            // one, and reading .transform then throws. The catch falls back to the container
            // registered in GeneObjects.
            GameObject parent = GameObject.Find(key);
            geneObject = Instantiate(GenePrefab, parent.transform);
        } catch (Exception) {
            GameObject parent = GeneObjects[key];
            geneObject = Instantiate(GenePrefab, parent.transform);
        }
        // Created inactive; ActivateGeneChildrenObjects shows it later in batches.
        geneObject.SetActive(false);
        Matrix4x4.TRS(GenomeManager.Instance.currentModelObj.transform.position, Quaternion.identity, Vector3.one);
        
        var mesh = CreateGeneMesh(0, GenomeManager.Instance.currentModelObj.name,  Mathf.Abs(gene.End - gene.Start), gene.Start, gene.End);
        
        // Keeps the original triangles and appends a reversed copy of each one, so (a, b, c) also
        // appears as (a, c, b). The mesh then has faces of both windings and is drawn from either
        // side under back-face culling.
        var reversedTriangles = new List<int>(mesh.triangles);
        for(int i = 0; i < mesh.triangles.Length / 3; i++)
        {
          reversedTriangles.Add(mesh.triangles[i * 3]);
          reversedTriangles.Add(mesh.triangles[i * 3 + 2]);
          reversedTriangles.Add(mesh.triangles[i * 3 + 1]);
        }
        
        mesh.triangles = reversedTriangles.ToArray();
        
        geneObject.GetComponent<MeshFilter>().mesh = mesh;
        geneObject.GetComponent<GV_GenePrefab>().initialize(gene.Start, gene.End, gene.Name);
        
        if (gene.Direction[0] == '+')
        {
            geneObject.GetComponent<MeshRenderer>().material = negDirectionMaterial;
        }
        else
        {
            geneObject.GetComponent<MeshRenderer>().material = posDirectionMaterial;
        }
        
        
        geneObject.transform.localScale = Vector3.one;
        
        return geneObject;
    }

    /// <summary>
    /// Fulfils a similar purpose to MeshRender Exclusive,
    /// but it renders a subsection to reduce memory usage.
    /// </summary>
    private Mesh RenderMeshPartial(int bpStart, int bpEnd, GV_Model model, float scale)
    {
        // Segment indices that hold the gene's two ends. The ratios below give how far into each
        // segment the ends fall: a segment from 100 to 200 with bpStart 150 gives 0.5.
        int startModel = BinarySearchRenderedPoints(bpStart, model);
        int endModel = BinarySearchRenderedPoints(bpEnd, model);


        var point1 = model.Points[startModel];
        var point2 = model.Points[startModel + 1];
        var point1_end = model.Points[endModel];
        var point2_end = model.Points[endModel + 1];

        float ratioOfTimestepBeforeStart =
            (bpStart - point1.Bp_index) / (float) (point2.Bp_index - point1.Bp_index);

        float ratioOfTimestepBeforeEnd =
            (bpEnd - point1_end.Bp_index) / (float) (point2_end.Bp_index - point1_end.Bp_index);

        //generate a list of all the points to render plus 2 either side for the maths.
        List<Vector3> points = new List<Vector3>();

        // need to add 2 points beyond start and End for curve
        
        bool startIsNotStart = false;
        bool endIsNotEnd = false;
        
        // Adds one extra control point before and one after the covered segments when the model
        // has them, so the spline has neighbours at both ends. The flags tell CreateMesh whether
        // each extra point was added.
        if (startModel > 0)
        {
            startIsNotStart = true;
            points.Add(model.Points[startModel - 1].Position * WorldScale);
        }
        
        // Adds the points of every covered segment, with both ends included: startModel 3 and
        // endModel 5 add points 3 to 6, four in all.
        for (int c = 0; c < endModel - startModel + 2; c++)
        {
            points.Add(model.Points[startModel + c] .Position * WorldScale);
        }
        
        if (endModel < model.Points.Count - 2)
        {
            endIsNotEnd = true;
            points.Add(model.Points[endModel + 2].Position * WorldScale);
        }

        return RenderSystem.GetComponent<GV_RenderSystem>().geneSpline.CreateMesh(points.ToArray(), 4,
            ratioOfTimestepBeforeStart, ratioOfTimestepBeforeEnd, startIsNotStart, endIsNotEnd, scale);
    }
		
    /// <summary>
    /// Re-centres the span on its rounded midpoint, so reversed coordinates give the same range:
    /// start 1000, end 1300 and start 1300, end 1000 both become 1000 to 1300. The lower end is
    /// clamped at 0. The mesh follows GenomeManager's enabledModelClass.
    /// </summary>
    Mesh CreateGeneMesh (float t, string source, int widthOfGene, int start, int end)
    {
        int location = Mathf.RoundToInt(Mathf.Lerp(start, end, 0.5f));
        
        return RenderMeshPartial(Mathf.Max(0,location - widthOfGene / 2), location + widthOfGene / 2, GenomeManager.Instance.enabledModelClass, 1.02f);
    }
    
    /// <summary>
    /// Waits until the shared loading display is free, then builds one object per gene, 15 per
    /// frame, reporting progress after each. With 40 genes the work spreads over three frames. The
    /// finished list is added under the key in FinishedGeneRenders for EnableGeneFile to pick up;
    /// Add throws on a repeated key, which the StagedProps check in EnableGeneFile prevents.
    /// </summary>
    IEnumerator RenderGenes (GV_GeneSet geneSet, GV_Model model, string key)
    {
        while (GenomeManager.Instance.LoadingManager.IsLoading())
        {
            yield return null;
        }

        GenomeManager.Instance.LoadingManager.SetupLoading("Loading Genes", "Genes", 1, geneSet.Genes.Count);
        // Requires a scene object named Player with a Player component.
        GenomeManager.Instance.LoadingManager.target = GameObject.Find("Player").GetComponent<Player>().playerCam;
        GenomeManager.Instance.LoadingManager.SetupLocation();
        
        int genesPerFrame = 15;
        int counter = 0;
        
        List<GameObject> geneVisuals = new List<GameObject>();

        foreach (var gene in geneSet.Genes)
        {
            GenomeManager.Instance.LoadingManager.SetFraction(counter+1, geneSet.Genes.Count);
            GenomeManager.Instance.LoadingManager.SetMessageFractionFull();
            counter++;

            var geneObject = GenerateGeneObject(gene, key);

            if (geneObject != null)
            {
                geneVisuals.Add(geneObject);
            }
         

            if (counter % genesPerFrame == 0)
            {
                yield return null;
            }
        }
        GenomeManager.Instance.LoadingManager.EndLoading();
        
        FinishedGeneRenders.Add(key, geneVisuals);
    }
    
    private void UpdateText(string txt)
    {
        textObj.GetComponent<Text>().text = txt;
        textObj2.GetComponent<Text>().text = txt;
    }
    
    /// <summary>
    /// Turning on rebuilds geneDataPath for the current species and genome set, splits any combined
    /// .bed that lacks its folder, then enables the first .bed found. Indexing [0] throws if the
    /// folder has none, and genesEnabled becomes true even when EnableGene finds no matching file.
    /// Turning off hides the current gene file and forgets it.
    /// </summary>
    public void Toggle() {
        if (!genesEnabled)
        {
            geneDataPath = DatabaseManager.Instance.GetDatabasePath() + "/" + fileSystemData.currentSpecies + "/" + fileSystemData.currentGenomeSet + "/Genes";
            separateGeneFiles(geneDataPath);
            bedFileSource = Directory.GetFiles(geneDataPath, "*.bed")[0];
            EnableGene(bedFileSource);
            genesEnabled = true;
            UpdateText("On");
        }
        else
        {
            DisableGene();
            currentGeneSource = null;
            genesEnabled = false;
            UpdateText("Off");
        }
    }
    
    public void ToggleOn() {
        if (!genesEnabled)
        {
            Toggle();
        }
    }
    
    /// <summary>
    /// Same steps as the off branch of Toggle, but does nothing when genes are already off.
    /// </summary>
    public void ToggleOff() {
        if (genesEnabled)
        {
            DisableGene();
            currentGeneSource = null;
            genesEnabled = false;
            UpdateText("Off");
        }
    }
    
    /// <summary>
    /// Does nothing until a model is enabled, or when no per-file gene file matches that model.
    /// </summary>
    public void EnableGene(string geneSource)
    {
        if (GenomeManager.Instance.enabledModel != null)
        {
            String gene = GetGeneFile(geneSource, GenomeManager.Instance.enabledModel);
            if (gene != null)
            {
                StartCoroutine(EnableGeneFile(gene, GenomeManager.Instance.enabledModel)); 
            }
        } 
    }
    
    /// <summary>
    /// Rebuilds the key from currentGeneSource and the enabled model, so it only finds the prop
    /// while the same model is still enabled.
    /// </summary>
    private void DisableGene()
    {
        if (GenomeManager.Instance.enabledModel != null)
        {
            DisableGeneFile(currentGeneSource, GenomeManager.Instance.enabledModel);
        }
    }
    
    public string geneFile()
    {
        return GetGeneFile(bedFileSource, GenomeManager.Instance.enabledModel);
    }
    
    /// <summary>
    /// Throws when currentGeneSource is null or its file is not in geneData.
    /// </summary>
    public GV_GeneSet GetCurrentGeneSet()
    {
        return this.geneData[currentGeneSource];
    }
    
    /// <summary>
    /// Hands each .bed file that has no sibling folder of the same base name to GB_BEDManager;
    /// GetGeneFile later expects the split files in that folder. Existing folders are left alone,
    /// so each file is split only once.
    /// </summary>
    private void separateGeneFiles (string geneDataPath)
    {
        if (Directory.Exists(geneDataPath))
        {
            string[] geneFiles = Directory.GetFiles(geneDataPath, "*.bed");
            foreach (var gene in geneFiles)
            {
                string geneName = Path.GetFileNameWithoutExtension(gene);
                if (!Directory.Exists(geneDataPath + '/' + geneName))
                {
                    GB_BEDManager gb_bedManager = new GB_BEDManager();
                    gb_bedManager.currentDirectory = geneDataPath;
                    gb_bedManager.ManageAnnotationData(Path.GetFileName(gene));
                }
            }
        }
    }
}
