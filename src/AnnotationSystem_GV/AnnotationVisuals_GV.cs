/*
 * Loads tab-separated annotation files into cached annotation sets and draws each annotation as a
 * mesh segment along the current genome model's point path. EnableAnnotation registers an
 * AnnotationItem with a palette color and starts the EnableAnnotationSet coroutine. That coroutine
 * waits for the file to be read and parsed, waits for a Model_GV, creates a container under this
 * transform, renders the segments at 40 per frame and stages them as a StageProp_GV. It then
 * activates the segments in batches. Setup must run before any rendering, because it creates the
 * spline used to build every mesh. Per-annotation state is keyed by the annotation key, while
 * parsed data and in-flight loads are keyed by file path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System;
using System.Globalization;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

//------------------- Generates the total annotation visual -------------------------------//
[Serializable]
public class AnnotationVisuals_GV : SerializedMonoBehaviour
{
    // Generates a spline view of the genomic map
    // Uses a center spline to generate the map

    [Header("Genome Manager")]
    public GenomeManager_GV GenomeManager;

    [Header("Render System")]
    public RenderSystem_GV RenderSystem;

    /// <summary>
    /// Setup overwrites this from the genome manager. It also drives the spline built in Setup and
    /// the base of the last argument passed to Spline.CreateMesh.
    /// </summary>
    [Header("Ratio of units in data to world space")]
    [Range(1, 100f)]    
    public float GenomeScale = 1f;

    /// <summary>
    /// Setup assigns this the same genome scale as GenomeScale.
    /// </summary>
    [Header("Ratio of units in data to world space")]
    [Range(1, 100f)]
    public float ModelScale = 1f;

    /// <summary>
    /// Read only when Setup constructs the spline, so a change takes effect only after Setup runs
    /// again.
    /// </summary>
    [Header("Total polygon sides")]
    public int PolygonSides = 5;

    /// <summary>
    /// RenderMeshPartial uses this, except for models with fewer than 200 points, where it uses 10
    /// instead.
    /// </summary>
    [Header("Number of interpolating steps we will take between each actual data point")]
    [Range(1, 50)]
    public int InterpolateSteps = 2;

    /// <summary>
    /// CreateAnnotation instantiates Annotation_prefab under this object's transform.
    /// </summary>
    [Header("Reference to the container")]
    public GameObject Annotations;

    [Header("Annotation Prefab")]
    public GameObject Annotation_prefab;

    /// <summary>
    /// Stays null until Setup runs, and RenderMeshPartial calls CreateMesh on it.
    /// </summary>
    [Header("The spline ")]
    private Spline_GV Spline;

    [Header("The material used on a spline model")]
    public Material SplineMaterial;

    [Header("Color that will be assigned to spline")]
    public Color SplineColor = Color.green;

    [Header("Current Model")]
    // A pointer to the current model
    public GameObject CurrentModel;

    [Header("--- Annotation Design ---")]

    public GameObject AnnotationPrefab;
    public Material annotationMaterial;

    /// <summary>
    /// When true, every triangle of a segment mesh is appended again with reversed winding so that
    /// both faces draw.
    /// </summary>
    private bool DoubleSidedAnnotation = true; 

    [Header("Enabled Annotations")]
	public Dictionary<string,AnnotationItem> EnabledAnnotations = new Dictionary<string, AnnotationItem>();

    /// <summary>
    /// Palette indexed by color code. EnableAnnotation treats code 0 as "pick a free color", and
    /// the picker only returns 0 when indices 1 and up are all taken.
    /// </summary>
    public List<Color> AnnotationColors = new List<Color>();

    [Header("--- References ---")]
    Dictionary<string, IEnumerator> asyncPropEnableCoroutines = new Dictionary<string, IEnumerator>();
    [Tooltip("A dictionary showing what game objects contains what staged prop")]
    public Dictionary<string, StageProp_GV> StagedProps = new Dictionary<string, StageProp_GV>();
    /// <summary>
    /// Records a pending wish while a key is building: true means show when done, false means keep
    /// hidden. EnableAnnotationSet also treats the presence of a key as a build already in
    /// progress.
    /// </summary>
    Dictionary<string, bool> asyncPropEnableValue = new Dictionary<string, bool>();
    // A dictionary of open annotation requests that contains singular or lists of annotation lines.
    [OdinSerialize]
    public Dictionary<string, GameObject> annotationObjects = new Dictionary<string, GameObject>();
    [OdinSerialize]
    public Dictionary<string, List<GameObject>> FinishedAnnotationRenders = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// File paths currently being read or parsed. GetAnnotationSet reports null for them even if
    /// data exists.
    /// </summary>
    public List<string> CurrentAnnotationProcesses = new List<string>();
    public bool AnnotationGeneratedComplete = false;
    // A dictionary of datapoints for the Scene
    public Dictionary<string, AnnotationSet_GV> annotationData = new Dictionary<string, AnnotationSet_GV>();

    /// <summary>
    /// Caps the number of loop iterations per set. In the merged path one iteration is a whole
    /// group of adjacent annotations.
    /// </summary>
    private int MaxAnnotations = 40000;


	/// <summary>
	/// State of one annotation key. Obj is the object shown or hidden, Enabled means visible, and
	/// Processing means a render is still running.
	/// </summary>
	public class AnnotationItem {
		public GameObject Obj;
		public string Key;
		public string SourceFile;
		public Color Color;
		public int ColorCode;
		public bool Enabled;
		public bool Processing;

		public AnnotationItem(string key,string sourceFile,GameObject obj,int colorCode,Color color,bool enabled = true, bool processing = false){
			Obj = obj;
			Key = key;
			SourceFile = sourceFile;
			ColorCode = colorCode;
			Color = color;
			Enabled = enabled;
			Processing = processing;
		}

		/// <summary>
		/// Obj starts as the placeholder from CreateAnnotation and is replaced by the set's
		/// container, so after that this shows the whole set at once.
		/// </summary>
		public void Enable(){
			Enabled = true;
			Obj.SetActive (true);
		}

		public void Disable(){
			Enabled = false;
			Obj.SetActive (false);
		}


	}

	/// <summary>
	/// Throws KeyNotFoundException for a key that was never registered.
	/// </summary>
	public string GetAnnotationFile(string key){
		return EnabledAnnotations [key].SourceFile;
	}

	// Use this for initialization
	void Awake ()
	{
        // Discards any entries the serializer restored, so each session starts with no registered
        // annotations.
        EnabledAnnotations = new Dictionary<string,AnnotationItem>();
    }

    // Use this for initialization
    void Start ()
	{
		
	}   
		
	/// <summary>
	/// Setup chromosome visuals scale poly sides and generates the initial rings.
	/// </summary>
	public void Setup ()
	{
		// Get a reference to the genome manager
		GenomeScale = this.GenomeManager.GetGenomeScale ();

		// The spline below receives 0.011 times GenomeScale as its second argument. For example, a
		// genome scale of 10 gives 0.11.
		ModelScale = this.GenomeManager.GetGenomeScale ();
		// Create the spline
		Spline = new Spline_GV (PolygonSides, 0.011f * GenomeScale);
	}

	/// <summary>
	/// Returns 0 for an unknown key, 1 when it is shown, and -1 when it is registered but hidden,
	/// which includes keys still building.
	/// </summary>
	public int GetAnnotationKeyState(string annotationKey){
		int retout = 0;
		if (EnabledAnnotations.ContainsKey (annotationKey)) {
			if (EnabledAnnotations [annotationKey].Enabled == true) {
				retout = 1;
			} else {
				retout = -1;
			}
		}
		return retout;
	}

	/// <summary>
	/// Counts only visible items, so keys still processing are excluded, unlike
	/// GetEnabledAnnotations.
	/// </summary>
	public int GetAnnotationsEnabledCount(){
		int retout = 0;
		foreach (var item in EnabledAnnotations) {
			if (EnabledAnnotations [item.Key].Enabled == true) {
				retout++;
			}
		}
		return retout;
	}

	/// <summary>
	/// Destroys the children of this transform, which are the per-key containers, and clears
	/// per-key bookkeeping. Unity defers Destroy to the end of the frame, and the annotationData
	/// cache is kept.
	/// </summary>
	public void DeleteAllAnnotations(){

		foreach (Transform child in transform) {
			GameObject.Destroy (child.gameObject);
		}
		StagedProps.Clear ();
		annotationObjects.Clear ();
		FinishedAnnotationRenders.Clear ();
		EnabledAnnotations.Clear();
		asyncPropEnableValue.Clear();
    }

    /// <summary>
    /// Lists every fully rendered key, whether currently visible or not.
    /// </summary>
    public List<string> GetEnabledSets()
    {
        List<string> keys = new List<string>();
        foreach ( KeyValuePair<string,List<GameObject>> set in FinishedAnnotationRenders)
        {
            keys.Add(set.Key);

        }
            return keys;
    }


    /// <summary>
    /// Unknown keys are ignored, and known keys flip between shown and hidden.
    /// </summary>
    public void Toggle(string annotationKey){
		if (EnabledAnnotations.ContainsKey (annotationKey) && !EnabledAnnotations[annotationKey].Enabled) {
			ToggleOn (annotationKey);
		} else if (EnabledAnnotations.ContainsKey (annotationKey) && EnabledAnnotations[annotationKey].Enabled) {
			ToggleOff (annotationKey);
		}
	}

	/// <summary>
	/// These only change Obj's active state and the item flag; the StageProp_GV Enabled flags are
	/// left untouched.
	/// </summary>
	public void ToggleOn(string annotationKey){
		EnabledAnnotations [annotationKey].Enable ();;
	}

	public void ToggleOff(string annotationKey){
		EnabledAnnotations [annotationKey].Disable ();;
	}


    /// <summary>
    /// The first call for a key registers an item with Enabled false, marks it Processing, and
    /// starts the build. Later calls only show the existing object. With a palette of five where
    /// codes 1 and 2 are taken, code 0 resolves to 3.
    /// </summary>
    public void EnableAnnotation(string annotation, string sourceFile, int colorCode = 0)
    {
		AnnotationGeneratedComplete = false;
		//--- Toggle off ----//

		if (EnabledAnnotations.ContainsKey (annotation) == false) {
			// Create an annotation object
			GameObject annotationObj = CreateAnnotation(sourceFile);
			// Prepare an Annotation Item
			if (colorCode == 0) {
				colorCode = GetColorIDByRandom ();
			}
			// Indexes the palette directly, so a code at or past AnnotationColors.Count throws.
			Color color = GetColorByID (colorCode);
			AnnotationItem annotationItem = new AnnotationItem(annotation,sourceFile,annotationObj,colorCode,color,false,false);
			EnabledAnnotations.Add (annotation, annotationItem);
			// Processing makes GetEnabledAnnotations report the key while it is still building.
			EnabledAnnotations [annotation].Processing = true;
			EnableAnnotation_Render(annotation);
        } else {
            EnabledAnnotations [annotation].Enable ();
        }
    }

    /// <summary>
    /// Throws for a key that was never registered.
    /// </summary>
    public void DisableAnnotation(string annotation)
    {
        
        EnabledAnnotations[annotation].Disable();

    }

    public void UpdateAnnotation(string annotation)
    {
    }

	/// <summary>
	/// Returns the keys that are visible or still building joined by commas, for example "a,b", or
	/// an empty string if there are none.
	/// </summary>
	public string GetEnabledAnnotations(){
		List<string> enabled = new List<string>();
		foreach (var item in EnabledAnnotations) {
			if (EnabledAnnotations[item.Key].Enabled == true || EnabledAnnotations[item.Key].Processing == true) {
				enabled.Add (item.Key);
			}
		}
		return string.Join (",", enabled.ToArray ());
	}

    /// <summary>
    /// Creates a placeholder named after the file. EnableAnnotationSet later swaps the item's Obj
    /// to the real container.
    /// </summary>
    public GameObject CreateAnnotation(string sourceFile)
    {
        GameObject newAnnotationParent = Instantiate<GameObject>(Annotation_prefab, Annotations.transform);
        newAnnotationParent.name = sourceFile;
        return newAnnotationParent;
    }


	public void EnableAnnotation_Render(string annotationKey)
	{
        StartCoroutine(EnableAnnotationSet(annotationKey));
    }

    /// <summary>
    /// Builds a set at most once per key. Later calls skip straight to EnableProp, which reuses the
    /// staged visuals.
    /// </summary>
    public IEnumerator EnableAnnotationSet(string annotationKey)
    {

        string sourceFile = EnabledAnnotations[annotationKey].SourceFile;

      // Skips building when the key is already staged or when another call has a build pending for
      // it.
      if (!StagedProps.ContainsKey(annotationKey) && !asyncPropEnableValue.ContainsKey(annotationKey))
        {
            // Marks the build as in flight with a default wish of showing the set when it
            // finishes.
            asyncPropEnableValue[annotationKey] = true;
            // Make a staged prop
            StageProp_GV annoProp = new StageProp_GV();
            annoProp.SourceFile = sourceFile;
            annoProp.Enabled = false;

            // Loads only when no parsed set is cached for the file.
            if (GetAnnotationSet(sourceFile) == null)
            {
				Task loadTask = LoadAnnotationAsync(sourceFile);

                // Also waits for the file to leave CurrentAnnotationProcesses. If another load of
                // the same file is running, LoadAnnotationAsync returns at once, so the task alone
                // would complete before the data exists.
                yield return new WaitUntil(() => loadTask.IsCompleted == true && !CurrentAnnotationProcesses.Contains(sourceFile));

                // A fault is only logged. The null check below then ends the build.
                if (loadTask.IsFaulted)
                {
                    Debug.LogError($"Load task {sourceFile} failed during loading.");
                }


            }


            AnnotationSet_GV annotationSet = GetAnnotationSet(sourceFile);
            if (annotationSet == null)
            {
                // Clears the pending marker and the Processing flag. The item stays registered but
                // is never staged.
                asyncPropEnableValue.Remove(annotationKey);
                EnabledAnnotations[annotationKey].Processing = false;
                yield break;
            }


            // If the component is missing, waits three real-time seconds, unaffected by time
            // scale, and tries once more before giving up.
            Model_GV currentModel = this.GenomeManager.ModelVisuals.CurrentModel.GetComponent<Model_GV>();

            if (currentModel == null)
            {
                yield return new WaitForSecondsRealtime(3);
                currentModel = this.GenomeManager.ModelVisuals.CurrentModel.GetComponent<Model_GV>();

                if (currentModel == null)
                {
                    asyncPropEnableValue.Remove(annotationKey);
                    EnabledAnnotations[annotationKey].Processing = false;
                    yield break;
                }
            }

            // The container is named by the key because RenderAnnotationHighlight first looks up
            // the parent by that name.
            annoProp.Container = new GameObject(annotationKey);
            annoProp.Container.transform.SetParent(transform);
            annoProp.Container.transform.localScale = Vector3.one;

			// Throws if the key already has a container.
			annotationObjects.Add(annotationKey,annoProp.Container);

            // From here on, ToggleOn and ToggleOff show or hide this container and all its
            // segments.
            EnabledAnnotations[annotationKey].Obj = annoProp.Container;
            // Create that annotation
            yield return StartCoroutine(RenderAnnotationSetAsync(annotationSet, currentModel, annotationKey));
            annoProp.Visuals = FinishedAnnotationRenders[annotationKey];
            StagedProps.Add(annotationKey, annoProp);
            packageProp(annoProp);

        }
        // Runs on both the first build and later calls. Enabled is set afterwards whatever
        // EnableProp returns.
        EnableProp(annotationKey);
        EnabledAnnotations[annotationKey].Enabled = true;
    }

      /// <summary>
      /// Returns true when the key is staged. A pending false wish, left by a disable during the
      /// build, is consumed and returns false, so the visuals stay hidden. For an unstaged key it
      /// records a wish to show and returns false.
      /// </summary>
      private bool EnableProp(string key)
    {
        if (StagedProps.TryGetValue(key, out StageProp_GV prop))
        {
            if (asyncPropEnableValue.ContainsKey(key))
            {
                if (asyncPropEnableValue[key] == false)
                {
                    asyncPropEnableValue.Remove(key);
                    return false;
                }
                else
                {
                    asyncPropEnableValue.Remove(key);
                }

            }

            if (false == prop.Enabled)
            {
                // Stops any batch still running for the key, so that an enable and a disable never
                // interleave on the same objects.
                if (asyncPropEnableCoroutines.ContainsKey(key))
                {
                    StopCoroutine(asyncPropEnableCoroutines[key]);
                }
                asyncPropEnableCoroutines[key] = EnablePropAsync(prop);
                StartCoroutine(asyncPropEnableCoroutines[key]);
            }
            else
            {
            }
            return true;
        }
        asyncPropEnableValue[key] = true;
        Debug.Log("Source not yet loaded.");
        return false;
    }

    /// <summary>
    /// Sets the flag at once, then activates the visuals in batches per frame. For example, 100
    /// visuals with the default of 40 take three frames: 40, 40 and 20.
    /// </summary>
    private IEnumerator EnablePropAsync(StageProp_GV prop, int activeSetsPerFrame = 40)
    {
        int activeObjectsPassed = 0;
        prop.Enabled = true;
        if (prop.Visuals != null)
        {
            foreach (GameObject item in prop.Visuals)
            {

                item.SetActive(true);
                activeObjectsPassed++;
                if (activeObjectsPassed == activeSetsPerFrame)
                {
                    yield return null;
                    activeObjectsPassed = 0;
                }

            }
        }
    }

    /// <summary>
    /// Iterates over a copy of the keys and hides each registered annotation's object.
    /// </summary>
    public void DisableAll()
    {
        foreach (string item in EnabledAnnotations.Keys.ToList())
        {
            ToggleOff(item);
        }
    }

    /// <summary>
    /// Prepares the annotation data and reads it from a file locaton.
    /// </summary>
    public async Task LoadAnnotationAsync(string file)
	{
		// Returns immediately if the file is already loading or cached. Callers must therefore
		// also watch CurrentAnnotationProcesses to know when data is ready.
		if(CurrentAnnotationProcesses.Contains(file) || annotationData.ContainsKey(file))
		{
			return;
		}
		CurrentAnnotationProcesses.Add(file);
		try
		{
            string data;
			// File.OpenText throws for a missing file. The exception faults the returned task, and
			// the finally block still removes the marker.
			using (StreamReader reader = File.OpenText(file))
            {
				data = await reader.ReadToEndAsync();
            }
		
			if (data != null)
			{
				AnnotationSet_GV annotationSet = new AnnotationSet_GV();
				annotationSet.SourceFile = file;
                // Parsing runs on the thread pool via Task.Run. A parse exception propagates and
                // faults the task.
                List<Annotation_GV> annotations = await Task.Run(()=>ParseAnnotation(data));
                annotationSet.Annotations = annotations;

                annotationData.Add(file, annotationSet);
			}
			else
			{
				Debug.LogError($"File path {file} not found.");
			} 
		}
		finally
		{
			CurrentAnnotationProcesses.Remove(file);
		}
    }

	/// <summary>
	/// Renders an annotation set asynchronously.
	/// </summary>
    public IEnumerator RenderAnnotationSetAsync(AnnotationSet_GV annotationSet,Model_GV model,string key)
	{
        bool tads = false;
        // Keys containing "_TADs" get a second color at 0.6 brightness; for other keys both colors
        // are the same.
        if (key.Contains("_TADs"))
        {
            tads = true;
        }

          int genesPerFrame = 40;

		Color col = EnabledAnnotations[key].Color;
		Color col2 = (tads == true) ? ChangeColorBrightness(col, 0.1f) : col;

		// Waits until the shared loading display is free before claiming it for this set.
		while (this.GenomeManager.LoadingManager.IsLoading()==true)
		{
			yield return null;
		}	
		this.GenomeManager.LoadingManager.SetupLoading("Loading Annotations", key, 1, annotationSet.Annotations.Count);
        this.GenomeManager.LoadingManager.target = Camera.main.gameObject;
		this.GenomeManager.LoadingManager.SetupLocation();


		List<GameObject> annotationVisuals = new List<GameObject>();
        int counter = 0;
        int mergedCount = 0;


        // Expects at least one annotation, since the range starts from index 0.
        Vector2 minMaxScore = GetMaxMinScore(annotationSet);

        yield return new WaitForSeconds(1);
        // Above this size, adjacent annotations are merged to reduce the number of objects.
        if (annotationSet.Annotations.Count > 10000)
        {
            for (int i = 0; i < annotationSet.Annotations.Count; i++)
            {
                if (counter >= MaxAnnotations)
                {
                    break;
                }

                this.GenomeManager.LoadingManager.SetFraction(i + 1, annotationSet.Annotations.Count);
                this.GenomeManager.LoadingManager.SetMessageFractionFull();

                counter++;
                List<Annotation_GV> annotationList = new List<Annotation_GV>();
                //define list of annotations, iterate over set, merge adjacent genes
                int length = GetMergedAnnotationsCount(annotationSet,i);
                for (int n = 0; n <= length; n++)
                {
                    annotationList.Add(annotationSet.Annotations[i+n]);
                }
                if (annotationList.Count>0)
                {
                    mergedCount+=(1);
                }
                Annotation_GV annotation = MergeAnnotation(annotationList);
                GameObject newGenAnno = RenderAnnotationHighlight(annotation, model, key, col, minMaxScore);
                // Records how many source annotations this segment stands for.
                newGenAnno.GetComponent<AnnotationVisuals_Element_GV>().MergeCount = annotationList.Count;
                annotationList.Clear();
                i += length;


                this.GenomeManager.LoadingManager.SetFraction(i + 1, annotationSet.Annotations.Count);
                this.GenomeManager.LoadingManager.SetMessageFractionFull();
                if (newGenAnno != null)
                {
                    annotationVisuals.Add(newGenAnno);
                }
                // counter counts groups here, so the yield comes after every 40 segments rather
                // than every 40 source lines.
                if ((counter) % genesPerFrame == 0)
                {
                    yield return null;
                }
            }

            FinishedAnnotationRenders.Add(key, annotationVisuals);
            yield return new WaitForSeconds(1);
            this.GenomeManager.LoadingManager.EndLoading();
              AnnotationGeneratedComplete = true;
			EnabledAnnotations [key].Processing = false;
		}
		else
		{
			foreach (Annotation_GV annotation in annotationSet.Annotations)
			{
				if (counter >= MaxAnnotations)
				{
					break;
				}


				this.GenomeManager.LoadingManager.SetFraction (counter+1, annotationSet.Annotations.Count);
				this.GenomeManager.LoadingManager.SetMessageFractionFull();

				counter++; 
				GameObject newGenAnno;
				// Odd counters take the second color and even ones the base color, so neighbouring
				// segments alternate when the two colors differ.
				if (counter % 2 == 0)
				{
					newGenAnno = RenderAnnotationHighlight(annotation, model, key, col, minMaxScore);
				}
				else
				{ 
					newGenAnno = RenderAnnotationHighlight(annotation, model, key, col2, minMaxScore);
				} 
				if ( newGenAnno != null)
				{
					annotationVisuals.Add(newGenAnno);
				}
				if ((counter) % genesPerFrame == 0)
				{
					yield return null;
				}
			}

			FinishedAnnotationRenders.Add(key, annotationVisuals);
            yield return new WaitForSeconds(1);
			this.GenomeManager.LoadingManager.EndLoading();
             AnnotationGeneratedComplete = true;
			EnabledAnnotations [key].Processing = false;
		}


	}


    /// <summary>
    /// Render an <see cref="Annotation_GV"/> annotation.
    /// </summary>
    private GameObject RenderAnnotationHighlight(Annotation_GV annotation,Model_GV model,string key, Color colorToBeUsed, Vector2 minMaxScore)
    {

		GameObject newObj;

        try
        {
            // GameObject.Find returns null when no active object has that name. Accessing
            // transform then throws, and the catch falls back to the container stored for the key.
            GameObject par = GameObject.Find(key);
            newObj = Instantiate(AnnotationPrefab, par.transform);
        }
        catch(Exception ex)
        {
            GameObject par = annotationObjects[key];
            newObj = Instantiate(AnnotationPrefab, par.transform);
        }


        // Render the geometry
        int start = annotation.Start;
        int end = annotation.End;
        int margin;

        // Intervals of 10000 or fewer are padded by half their length on each side. For example,
        // [5000, 9000] has length 4000, margin 2000, and is drawn as [3000, 11000]. The name and
        // element data still use the unpadded values.
        int min_length = 10000;
        int length = end - start;
        margin = length / 2;
        if (length <= min_length)
        {
            start = start - margin;
            end = end + margin;

        }


        // Kept inactive until EnablePropAsync activates it in batches.
        newObj.SetActive (false);
		// The mesh comes from ModelVisuals.CurrentModel.
		newObj.GetComponent<MeshFilter> ().sharedMesh = RenderMeshPartial (start, end,this.GenomeManager.ModelVisuals.CurrentModel.GetComponent<Model_GV>(),1.2f);
		//make two-sided
		if(DoubleSidedAnnotation == true){
			// For each triangle (a, b, c) the indices (a, c, b) are appended. For example, 2
			// triangles grow from 6 to 12 indices.
			List<int> newTriangles = new List<int> (newObj.GetComponent<MeshFilter> ().sharedMesh.triangles);
			for(int i=0;i<newObj.GetComponent<MeshFilter> ().sharedMesh.triangles.Length/3;i++){
				newTriangles.Add (newObj.GetComponent<MeshFilter> ().sharedMesh.triangles [3 * i]);
				newTriangles.Add (newObj.GetComponent<MeshFilter> ().sharedMesh.triangles [3 * i+2]);
				newTriangles.Add (newObj.GetComponent<MeshFilter> ().sharedMesh.triangles [3 * i+1]);
			}
			newObj.GetComponent<MeshFilter> ().sharedMesh.triangles = newTriangles.ToArray ();
		}

		newObj.GetComponent<MeshRenderer>().material = annotationMaterial;


        // Produces names such as "[100, 400] key" from the original coordinates.
        newObj.name = "["+ annotation.Start + ", "+ annotation.End + "] "+ key;

		float h;
		float s;
		float v;

		Color.RGBToHSV (colorToBeUsed, out h, out s, out v);

		float currentScore = annotation.Score;

        float scoreMax = minMaxScore[1];
        float scoreMin = minMaxScore[0];

        // Normalized score in the range 0.1 to 1, used as alpha unless confidence mode replaces
        // it.
        float formattedScore = formatScore(scoreMin, scoreMax, annotation.Score);



              // When the stored setting is "On", a confidence score for this key and chromosome
              // sets the alpha, with -1 meaning none is available.
              if (PlayerPrefs.GetString("SETTING__AnnotationConfidenceMode") == "On")
        {
            print("RenderAnnotationHighlight : ON");
       
            string currentAnnotation = key;
			print("currentAnnotation : " + currentAnnotation);
            string chromosome = System.IO.Path.GetFileNameWithoutExtension(GenomeManager.GenomeSettings["Chromosome"]);

            float confidenceScore = -1;
            confidenceScore = GenomeManager.GenomeMenu_Secction_Annotations.GetAnnoationConfidenceScore(currentAnnotation, chromosome);
            print("RenderAnnotationHighlight : scoreTmp = " + confidenceScore);
            if (confidenceScore != -1)
            {

                // Maps confidence from 0–1 onto 0.1–0.9. For example, 0.5 gives 0.5 × 0.8 + 0.1 =
                // 0.5.
                formattedScore = confidenceScore * 0.8f + 0.1f;

                colorToBeUsed.a = formattedScore;
            }
            else
            {
                formattedScore = formatScore(scoreMin, scoreMax, annotation.Score);
                // Without a confidence score, alpha spans 0.5 to 0.95. A normalized score of 0.1
                // gives 0.5, and 1 gives 0.95.
                colorToBeUsed.a = formattedScore * 0.5f + 0.45f;
            }
        }
        else
        {
            colorToBeUsed.a = formattedScore;
        } 
        // Reading .material gives this renderer its own material instance, so each segment can
        // hold its own color and alpha.
        newObj.GetComponent<MeshRenderer>().material.color = colorToBeUsed;
        newObj.GetComponent<MeshRenderer>().material.SetColor ("_OutlineColor",colorToBeUsed);


        // Stores the original coordinates, score and the set's score range on the element
        // component for later use.
        newObj.GetComponent<AnnotationVisuals_Element_GV>().Name = annotation.Name;
		newObj.GetComponent<AnnotationVisuals_Element_GV>().FormatedScore = formattedScore;
		newObj.GetComponent<AnnotationVisuals_Element_GV>().Score = annotation.Score;

        newObj.GetComponent<AnnotationVisuals_Element_GV>().Chr = annotation.Chr;
        newObj.GetComponent<AnnotationVisuals_Element_GV>().Start = annotation.Start;
        newObj.GetComponent<AnnotationVisuals_Element_GV>().End = annotation.End;


        newObj.GetComponent<AnnotationVisuals_Element_GV>().ScoreMin = minMaxScore[0];
        newObj.GetComponent<AnnotationVisuals_Element_GV>().ScoreMax = minMaxScore[1];

        return newObj;
    }

    /// <summary>
    /// Finds the model segments that hold bpStart and bpEnd and takes the fractional position of
    /// each inside its segment. It collects the point path between them, plus one context point on
    /// each side where one exists, and hands these to the spline.
    /// </summary>
    private Mesh RenderMeshPartial(int bpStart, int bpEnd,Model_GV model, float scale)
    {

        int steps = InterpolateSteps;
        // Models with fewer than 200 points use 10 interpolation steps.
        if(model.Points.Count< 200)
        {
            steps = 10;
        }

        // Search for the starting values
        int startIndex = BinarySearchRenderedPoints(bpStart, model);
        int endIndex = BinarySearchRenderedPoints(bpEnd, model);

		DataPoint_GV currentPoint = model.Points[startIndex];
        DataPoint_GV nextPoint = model.Points[startIndex+1];
        
        
		DataPoint_GV currentPointEnd = model.Points[endIndex];
        DataPoint_GV nextPointEnd = model.Points[endIndex+1];


		// Data points step sizes are currently unequal. This can mean 1 or 2 bps per DataPoint
		float startOffsetMod = (float)(bpStart - currentPoint.Bp_index)/(nextPoint.Bp_index - currentPoint.Bp_index);
        // For example, a segment from bp 1000 to 1200 with bpStart 1050 gives a start offset of 50
        // / 200 = 0.25.
        float endOffsetMod = (float)(bpEnd - currentPointEnd.Bp_index)/(nextPointEnd.Bp_index - currentPointEnd.Bp_index);


		List<Vector3> meshPoints = new List<Vector3>();
		// Adding points BEFORE the first point 
		bool firstP = false;
        bool lastP = false;
		// firstP tells the spline whether a point before the start segment was added.
		if (startIndex > 0)
		{
			firstP = true;
            meshPoints.Add (model.Points [startIndex - 1].Position);

		}
		// Adds endIndex − startIndex + 2 points, which is every point from startIndex through
		// endIndex + 1. For example, a start of 4 and an end of 6 add points 4 to 7.
		for (int i = 0; i < endIndex- startIndex+2; i++)
		{
			meshPoints.Add(model.Points[startIndex+i].Position);
		}

		// Adding a point AFTER the last point
		if (endIndex < model.Points.Count-2  ) {
			lastP = true;
            meshPoints.Add (model.Points [endIndex + 2].Position);

		}


		// The last CreateMesh argument grows by one per registered annotation. For example,
		// GenomeScale 10 with 3 registered keys passes 13.
		int lengthExtension = EnabledAnnotations.Count;

		return Spline.CreateMesh(meshPoints.ToArray(),steps,startOffsetMod,endOffsetMod,firstP,lastP,GenomeScale+lengthExtension);
	}

	/// <summary>
	/// Packages the prop under a grouped object
	/// </summary>
	private void packageProp (StageProp_GV prop)
	{
		// Reparents each rendered segment under the prop's container, so toggling the container
		// covers all of them.
		if (prop.Visuals != null ) {
			foreach (GameObject item in prop.Visuals) {

				item.transform.SetParent (prop.Container.transform);
			}
		}

	}

  

    /// <summary>
    /// Disables an <see cref="Annotation_GV"/> prop.
    /// </summary>
    /// <param name="key">The key of the <see cref="Annotation_GV"/> prop to disable.</param>
    /// <returns>True denotes a dissabled annotation.</returns>
    private bool DisableProp(string key)
    {
        // Mirrors EnableProp. For an unstaged key it records a false wish, so that EnableProp
        // leaves the set hidden once the build finishes.
        if (StagedProps.TryGetValue(key, out StageProp_GV prop))
        {
            if (prop.Enabled == true)
            {
                if (asyncPropEnableCoroutines.ContainsKey(key))
                {
                    StopCoroutine(asyncPropEnableCoroutines[key]);
                }
                asyncPropEnableCoroutines[key] = DisablePropAsync(prop);
                StartCoroutine(asyncPropEnableCoroutines[key]);
            }
            else
            {
            }
            return true;
        }
        asyncPropEnableValue[key] = false;
        Debug.LogWarning("Disable the object");
        return false;
    }

    /// <summary>
    /// Disables async use to gain performance.
    /// </summary>
    /// <param name="prop">The <see cref="Annotation_GV"/> prop to disable.</param>
    /// <returns>True denotes disabling the annotation.</returns>
    private IEnumerator DisablePropAsync(StageProp_GV prop, int activeSetsPerFrame = 40)
    {
        int activeObjectsPassed = 0;
        prop.Enabled = false;


        if (prop.Visuals != null)
        {
            foreach (GameObject item in prop.Visuals)
            {

                item.SetActive(false);
                activeObjectsPassed++;
                if (activeObjectsPassed == activeSetsPerFrame)
                {
                    yield return null;
                    activeObjectsPassed = 0;
                }

            }
        }

        if (asyncPropEnableCoroutines.ContainsKey(prop.SourceFile))
        {
            asyncPropEnableCoroutines.Remove(prop.SourceFile);
        }
    }

    /// <summary>
    /// Utilizes a binary search algorithm to find the needed Nucleotide Positions.
    /// </summary>
    /// <param name="position">The position which needs to be determined.</param>
    /// <returns></returns>
    private static int BinarySearchRenderedPoints(int position, Model_GV model)
    {
        List<DataPoint_GV> searchArea = model.Points;
        int searchLow = 0;
        // The upper bound stops at Count − 2 so that searchArea[i + 1] is always in range.
        int searchHigh = searchArea.Count - 2;
        int i = 0;

        while (searchLow <= searchHigh)
        {
            i = (searchHigh + searchLow) / 2;

            if (position < searchArea[i].Bp_index)
            {
                searchHigh = i - 1;
            }
            else if (position >= searchArea[i + 1].Bp_index)
            {
                searchLow = i + 1;
            }
            else
            {
                return i;
            }
        }
        return i;
    }


    /// <summary>
    /// Retrieves a loaded <see cref="AnnotationSet_GV"/> for a data file.
    /// </summary>
    /// <param name="file">The file which's data needs to be retrieved.</param>
    /// <returns>Returns the annotation set, or null if it is not loaded yet.</returns>
    public AnnotationSet_GV GetAnnotationSet(string file)
    {
        // Returns null while the file is still in CurrentAnnotationProcesses, even if a set for it
        // is already cached.
        if (!CurrentAnnotationProcesses.Contains(file) && annotationData.TryGetValue(file, out AnnotationSet_GV value))
        {
            return value;
        }
        else
        {
            return null;
        }
    }


    /// <summary>
    /// Parse the annotation as list of Annotation class.
    /// </summary>
    /// <param name="data"></param>
    private List<Annotation_GV> ParseAnnotation(string data)
    {
        string[] contentLine = data.Split('\n');
        List<Annotation_GV> annotations = new List<Annotation_GV>();
        
        foreach (string item in contentLine)
        {
            string[] elements = item.Split('\t');
            if(elements.Length < 3)
            {
                Debug.LogWarning("annotation line misformated: incorrect number of parameters size was (" + elements.Length +")");
                continue;
            }
            Annotation_GV annotation = new Annotation_GV();
            annotation.Chr = elements[0];
            annotation.Start = Int32.Parse(elements[1]);
            annotation.End = Int32.Parse(elements[2]);

            // With 3 fields the name is "---" and the score is 1.
            if (elements.Length == 3)
            {
                annotation.Name = "---";
            }
            if (elements.Length >= 4)
            {
                annotation.Name = elements[3];
            }
            // Default annotation value
            if (elements.Length == 3 || elements.Length == 4)
            {
                annotation.Score = 1;
            }

            // With 5 or more fields the fifth is the score, parsed in invariant culture, so "2.5"
            // reads the same under any locale.
            if (elements.Length >= 5)
            {
                annotation.Score = float.Parse(elements[4], CultureInfo.InvariantCulture);
            }

            // With exactly 4 fields the score is 1, unless the fourth field parses as a number. In
            // that case it serves as both the name and the score.
            if (elements.Length == 4 && float.TryParse(elements[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float score))
            {
                annotation.Score = score;
            }

            annotations.Add(annotation);
        }

        return annotations;
    }

    /// <summary>
    /// Returns the count of merge-able annotations.
    /// Merge-able means adjacent and with the minimal distance = 1. Currently range is one rather than chromosome based.
    /// </summary>
    /// <param name="annotationSet">Annotation set.</param>
    /// <param name="currentAnnotationIndex">Index of the current annotation to compare.</param>
    /// <returns>count of merge-able annotations.</returns>
    private int GetMergedAnnotationsCount(AnnotationSet_GV annotationSet, int currentAnnotationIndex)
    {
        int retOut = 0;
        if(currentAnnotationIndex + 1 >= annotationSet.Annotations.Count)
        {
            return retOut;
        }
        int index = currentAnnotationIndex + 1;
        Annotation_GV currentAnnotation = annotationSet.Annotations[currentAnnotationIndex];
        Annotation_GV nextAnnotation = annotationSet.Annotations[index];
        while(MergeAnnotationsCheck(currentAnnotation,nextAnnotation))
        {
            retOut++;
            index = currentAnnotationIndex + (retOut + 1);
            if(index >= annotationSet.Annotations.Count)
            {
                break;
            }
            currentAnnotation = nextAnnotation;
            nextAnnotation = annotationSet.Annotations[index];
        }
        
        return retOut;
    }

    /// <summary>
    /// Determines if the annotations are mergeable based on a specified distance.
    /// </summary>
    /// <param name="anno1">One of the annotations to merge.</param>
    /// <param name="anno2">One of the annotations to merge.</param>
    /// <returns>true if the annotations are mergeable.</returns>
    private bool MergeAnnotationsCheck(Annotation_GV anno1, Annotation_GV anno2)
    {
        // Touching means the next start equals the previous end or is one past it. [100,200]
        // followed by [201,300] merges, but followed by [202,300] does not.
        if(anno1.End == anno2.Start || anno1.End + 1 == anno2.Start)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Merges the given annotations into a single annotation object using the mean score and min-max start and end position.
    /// </summary>
    /// <param name="annotationList">List of annotations to be merged.</param>
    /// <returns>a singular merged annotation.</returns>
    private Annotation_GV MergeAnnotation(List<Annotation_GV> annotationList)
    {
        float score = 0;
        for(int i = 0; i < annotationList.Count; i++)
        {
            score += annotationList[i].Score; 
        }
        Annotation_GV retOut = new Annotation_GV
        {
            Start = annotationList[0].Start,
            End = annotationList[annotationList.Count-1].End,
            Chr = annotationList[0].Chr,
            Name = annotationList[0].Name,
            Score = score/annotationList.Count
            
        };

        return retOut;
    }

    /// <summary>
    /// Returns the minimum in x and the maximum in y. When all scores are equal, the maximum is set
    /// to the minimum plus 1 so that formatScore never divides by zero; all scores of 1 give (1,
    /// 2).
    /// </summary>
    public Vector2 GetMaxMinScore(AnnotationSet_GV annotationSet)
    {
        float Min = annotationSet.Annotations[0].Score;
        float Max = annotationSet.Annotations[0].Score;

        for (int j = 0; j < annotationSet.Annotations.Count; j++)
        {
            Min = Mathf.Min(Min,annotationSet.Annotations[j].Score);
            Max = Mathf.Max(Max, annotationSet.Annotations[j].Score);

        }

        if (Min == Max)
        {
            Max = Min+1;
        }


        return new Vector2(Min, Max);


    }

    /// <summary>
    /// Normalizes linearly, then raises anything below 0.1 to 0.1. With a range of 0 to 10, a score
    /// of 5 gives 0.5 and a score of 0.5 gives 0.1.
    /// </summary>
    private float formatScore(float scoreMin, float scoreMax, float score)
    {
        float result = 0;
        float rangeScore = scoreMax - scoreMin;

        result = (score - scoreMin) / rangeScore;


        if (result < 0.1f)
        {
            result = 0.1f;
        }




        return result;
    }


    private Color GetColorByID(int colorID)
	{
		
		return AnnotationColors [colorID];
	}

	/// <summary>
	/// Returns the lowest palette index from 1 upward not used by any registered item. With four
	/// colors and codes 1, 2 and 3 taken, it returns 0.
	/// </summary>
	private int GetColorIDByRandom()
	{
		// Choose the best color
		List<int> usedColors = new List<int>();
		foreach (var item in EnabledAnnotations) {
			usedColors.Add (EnabledAnnotations [item.Key].ColorCode);
		}
		int retOut = 0;
		for (int i = 1; i < AnnotationColors.Count; i++) {
			if (!usedColors.Contains(i)) {
				retOut = i;
				return retOut;
			}
		}


		return retOut;
	}

	/// <summary>
	/// Returns 1 regardless of any state.
	/// </summary>
	private int GetAnnotationColorID()
	{
		
		return 1;
	}

	private int GetAnnotationColor()
	{

		return 1;

	}

	/// <summary>
	/// Scales red, green and blue by 0.6 and keeps alpha, so (1, 0.5, 0) becomes (0.6, 0.3, 0).
	/// </summary>
	public static Color ChangeColorBrightness(Color color, float correctionFactor)
	{
		float red = color.r;
		float green = color.g;
		float blue = color.b;

		red = red * 0.6f;
		green = green * 0.6f;
		blue = blue * 0.6f;

		return new Color(red, green, blue,color.a);
	}

	/// <summary>
	/// Throws for a key that was never registered.
	/// </summary>
	public Color GetColor(string key){
		return EnabledAnnotations [key].Color;
	}

	/// <summary>
	/// Uses exact color equality, and the last matching index wins. With no match it returns 0, the
	/// same as the palette's first entry.
	/// </summary>
	private int GetIdByColor(Color c){
		int retOut = 0;
		for(int i=0;i< AnnotationColors.Count;i++){
			if (AnnotationColors [i]== c) {
				retOut = i;
			}
		}
		return retOut;
	}

	/// <summary>
	/// Needs the key's container in annotationObjects, which exists only once the build has created
	/// it. Every child takes the new color while keeping its own alpha, so score-based transparency
	/// is preserved.
	/// </summary>
	public void UpdateAnnotationColor(string annotationKey,Color color){
		EnabledAnnotations [annotationKey].Color = color;
		EnabledAnnotations [annotationKey].ColorCode = GetIdByColor (color);
        for (int i = 0; i < annotationObjects[annotationKey].transform.childCount; i++)
        {
            GameObject tmpObj = annotationObjects[annotationKey].transform.GetChild(i).gameObject;

            Color c = color;
            {
                c.a = tmpObj.GetComponent<MeshRenderer>().material.color.a;
            }
            tmpObj.GetComponent<MeshRenderer>().material.color = c;
            tmpObj.GetComponent<MeshRenderer>().material.SetColor("_OutlineColor", c);

        }
    }

}
