/*
 * Loads tab-separated BED annotation files, turns each interval into a highlight mesh laid along
 * the enabled genome model's point path, and shows or hides those meshes per annotation and model.
 * A toggle resolves the annotation folder and the per-model .bed file. EnableAnnotationSet then
 * loads and parses that file off the main thread, renders one GameObject per interval (or per run
 * of touching intervals for large sets) under a container, stages the result and activates it a
 * batch per frame. Everything is keyed by "bedPath+modelPath", so each model gets its own visuals
 * while the parsed data is shared between models. Visibility requests made while a key is still
 * loading are parked and applied when staging ends, and colors come from a palette indexed per key
 * and per model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using GenomeBrowser;
using System.Linq;
using Sirenix.Serialization;

[Serializable]
public class GV_AnnotationVIsuals : MonoBehaviour
{
    /// <summary>
    /// Container GameObject for each combined key, created in EnableAnnotationSet; recoloring walks
    /// its children.
    /// </summary>
    [OdinSerialize]
    public Dictionary<string, GameObject> annotationObjects = new Dictionary<string, GameObject>();

    /// <summary>
    /// Source .bed paths whose load is running. GetAnnotationSet returns null for these and
    /// LoadAnnotationAsync returns early for them, so one file is not parsed twice at once.
    /// </summary>
    public System.Collections.Generic.List<String> CurrentAnnotationProcesses = new System.Collections.Generic.List<String>();

    /// <summary>
    /// Full paths of annotation files currently toggled on, in toggle order. The position of
    /// currentAnnotationSourceFile in this list sets the mesh radius offset in RenderMeshPartial,
    /// and its count picks the palette entry while a bookmark is being enabled.
    /// </summary>
    public List<String> enabledAnnotations = new System.Collections.Generic.List<String>();

    [Header("Database")]
    public string currentAnnotationSourceFile;
    /// <summary>
    /// Parent directory of the selected annotation file. loadAnno looks for a subfolder named after
    /// the annotation inside it, so this has to be set before any loadAnno call.
    /// </summary>
    public string currentAnnotationFolder;

    public GameObject RenderSystem;
    /// <summary>
    /// Cached from GenomeManager in Start; the toggle and key methods read the selected annotation
    /// item from it, so they depend on Start having run.
    /// </summary>
    private GB_ManageModelData systemData;

    public GV_FileSystemAnnotation fileSystemAnnotation;
    [Header("Loaded / Disabled Queue")]
    [SerializeField] public int annotationsBeingLoaded = 0;
    /// <summary>
    /// Raised and lowered around a synchronous disable, so it is back to its old value by the time
    /// those methods return.
    /// </summary>
    [SerializeField] public int annotationsBeingDisabled = 0;

    [Header("Annotation Design")]
    public GameObject AnnotationPrefab;
    public Material annotationMaterial;

    [Header("World Scale")]
    [Tooltip("Ratio of units in data to world space")]
    [Range(1, 100)]
    public float WorldScale = 1f;

    // A dictionary showing what game objects contains what staged prop
    [Tooltip("A dictionary showing what game objects contains what staged prop")]
    public Dictionary<string, GV_StageProp> StagedProps = new Dictionary<string, GV_StageProp>();
    // Secondary storage
    [OdinSerialize]
    public Dictionary<string, List<GameObject>> FinishedAnnotationRenders = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Show or hide coroutine currently running per combined key; starting a new one stops the
    /// stored one first, so a quick toggle doesn't leave both running on the same objects.
    /// </summary>
    private Dictionary<string, IEnumerator> asyncPropEnableCoroutines = new Dictionary<string, IEnumerator>();

    /// <summary>
    /// Parsed sets keyed by .bed path only, so a file loaded once is reused for every model that
    /// maps to it.
    /// </summary>
    public Dictionary<string, GV_AnnotationSet> annotationData = new Dictionary<string, GV_AnnotationSet>();
    
    /// <summary>
    /// Wanted visibility for keys that are loading or not yet staged: set true when
    /// EnableAnnotationSet starts, switched to false by DisableProp, then read once and removed by
    /// EnableProp. Its presence also marks a key as in progress.
    /// </summary>
    private Dictionary<string, bool> asyncPropEnableValue = new Dictionary<string, bool>();

    [Header("Annotation Assigned Colors")]
    [SerializeField]
    public Dictionary<string, int> annoColors = new Dictionary<string, int>();
    /// <summary>
    /// Last palette index handed out per model path; a model is registered at -1, so its next index
    /// is 0.
    /// </summary>
    public Dictionary<string, int> modelColors = new Dictionary<string, int>();
    /// <summary>
    /// Palette that annoColors and modelColors index into.
    /// </summary>
    public List<Color> annotationColors;

    private void Awake()
    {
        
    }

    void Start()
    {
        systemData = GenomeManager.Instance.GB_ManageModelData;
        fileSystemAnnotation = GenomeManager.Instance.GV_FileSystemAnnotation;
    }

    /// <summary>
    /// Chooses by whether the selected item's file is already in enabledAnnotations; that same full
    /// path is what ToggleOn adds and ToggleOff removes.
    /// </summary>
    public void Toggle(){
        var currentAnnoFile = systemData.currentAnnotationItem.file;
        if (!enabledAnnotations.Contains(currentAnnoFile))
            ToggleOn();
        else
            ToggleOff();
    }
    // Turns on the selected annotation file
    // This is different than enableAnnotation(), which actually just stages the annotation
    public void ToggleOn(){
        var currentAnnoFile = systemData.currentAnnotationItem.file;
        currentAnnotationSourceFile = currentAnnoFile;
        // The folder is set before enableAnnotation because loadAnno builds its search directory
        // from it.
        currentAnnotationFolder = (Directory.GetParent(currentAnnoFile)).FullName;
        enableAnnotation(currentAnnotationSourceFile);
        // The disabled title is the annotation name plus the model name, both without extensions;
        // "genes.bed" with model "m1.dat" gives "genesm1". Removing it undoes what
        // disableAnnotationFile adds.
        var disableAnnoTitle = Path.GetFileNameWithoutExtension(currentAnnotationSourceFile) + Path.GetFileNameWithoutExtension(GenomeManager.Instance.enabledModel);
        fileSystemAnnotation.disabled.Remove(disableAnnoTitle);
        enabledAnnotations.Add(currentAnnotationSourceFile);
        // GenomeManager gets only bare file names, rebuilt from the whole list after each change.
        GenomeManager.Instance.enabledAnnotations = enabledAnnotations.Select(Path.GetFileNameWithoutExtension).ToList<string>();
    }

    /// <summary>
    /// Builds the same bare names that are published to GenomeManager, fresh on each call.
    /// </summary>
    public List<string> GetEnabledAnnotations(){
        List<string> converted = new System.Collections.Generic.List<string>();
        foreach(var item in enabledAnnotations){
            converted.Add(Path.GetFileNameWithoutExtension(item));
        }
        return converted;
    }

    public void ToggleOff(){
        var currentAnnoFile = systemData.currentAnnotationItem.file;
        currentAnnotationSourceFile = currentAnnoFile;
        // As in ToggleOn, the folder must be current before disableAnnotationFile resolves the
        // .bed file through loadAnno.
        currentAnnotationFolder = (Directory.GetParent(currentAnnoFile)).FullName;
        disableAnnotationFile(currentAnnoFile);
        enabledAnnotations.Remove(currentAnnoFile);
        GenomeManager.Instance.enabledAnnotations = enabledAnnotations.Select(Path.GetFileNameWithoutExtension).ToList<string>();
    }

    /// <summary>
    /// Refreshes the source path and folder from the selected item without changing any visibility.
    /// </summary>
    public void UpdateAnnotationFolder(){
        var currentAnnoFile = systemData.currentAnnotationItem.file;
        currentAnnotationSourceFile = currentAnnoFile;
        currentAnnotationFolder = (Directory.GetParent(currentAnnoFile)).FullName;
    }


    /// <summary>
    /// Overload for a path that need not be the selected item; disableAll uses it. It sets only the
    /// folder, and disableAnnotationFile then clears currentAnnotationSourceFile.
    /// </summary>
    public void ToggleOff(string annotationSourceFile){

        GenomeManager.Instance.DebugManager.DebugText(name + ".ToggleOff() : " + annotationSourceFile, true);

        currentAnnotationFolder = (Directory.GetParent(annotationSourceFile)).FullName;
        disableAnnotationFile(annotationSourceFile);
        enabledAnnotations.Remove(annotationSourceFile);
        GenomeManager.Instance.enabledAnnotations = enabledAnnotations.Select(Path.GetFileNameWithoutExtension).ToList<string>();
    }

    /// <summary>
    /// Resolves the per-model .bed file and starts staging it; when no .bed file matches the model,
    /// nothing is started. Directory.GetFiles inside loadAnno throws if the annotation subfolder is
    /// missing.
    /// </summary>
    public void enableAnnotation(string annotationSource){

        print("*** enableAnnotation()");
        print("annotationSource :: " + annotationSource);
        string enabledModel = GenomeManager.Instance.enabledModel;
        print("enabledModel :: " + enabledModel);
        string source = loadAnno(annotationSource, enabledModel);
        print("x :: " + source);
        if(source != null){
            StartCoroutine(EnableAnnotationSet(source, enabledModel));
        }
    }

    /// <summary>
    /// Finds the .bed file for this annotation and model. The model's file name without extension
    /// is split on '_', and the first .bed file in currentAnnotationFolder/&lt;annotation name&gt;
    /// whose bare name equals one of those parts is returned. Example: annotation "genes.bed" and
    /// model "A_B.obj" search ".../genes" for "A.bed" or "B.bed". Returns null when nothing
    /// matches.
    /// </summary>
    public string loadAnno(string anno, string model){
         print("loadAnno1 " + anno);
         print("loadAnno2 " + model);
         var annotationName = Path.GetFileNameWithoutExtension(anno);
         print("loadAnno3 " + annotationName);
         var availableAnnotations = Path.GetFileNameWithoutExtension(model).Split('_');
         print("loadAnno4 " + currentAnnotationFolder);
         var directory = currentAnnotationFolder + "/" + annotationName;
         print("loadAnno6 " + directory);
         var files = Directory.GetFiles(directory, "*.bed");
             for(int i = 0; i < files.Length; i++)
               print("loadAnno DirectoryFiles : " + files[i]);
              // The outer loop runs over files, so the directory listing order decides the result
              // when several parts match.
              foreach(var file in files)
                    foreach(var name in availableAnnotations)
                        if (name == Path.GetFileNameWithoutExtension(file))
                            return file;
                return null;
    }

    /// <summary>
    /// Same lookup as loadAnno, without the logging.
    /// </summary>
    public string loadAnno_ORIGINAL(string anno, string model){
         var availableAnnotations = Path.GetFileNameWithoutExtension(model).Split('_');
              foreach(var file in Directory.GetFiles(currentAnnotationFolder + "/" + Path.GetFileNameWithoutExtension(anno), "*.bed"))
                    foreach(var name in availableAnnotations)
                        if (name.Equals(Path.GetFileNameWithoutExtension(file)))
                            return file;
                return null;
    }

    /// <summary>
    /// True while a key is staged or still being staged, so callers can avoid starting a second
    /// EnableAnnotationSet for it.
    /// </summary>
    public bool IsAnnotationEverCreated(string sourceFile, string modelFile)
    {
        // This can either mean that it's already has been created (=> trivial) or the game
        // object is currently being created asynchronously.
        var combinedKey = GetCombinedKey(sourceFile, modelFile);

        if (!StagedProps.ContainsKey(combinedKey) && !asyncPropEnableValue.ContainsKey(combinedKey))
            return false;

        return true;
    }

    /// <summary>
    /// Combined key for the selected annotation on the enabled model, built the same way
    /// EnableAnnotationSet builds it.
    /// </summary>
    public string GetCurrentKey() {
        var annoFile = systemData.currentAnnotationItem.file;
        var sourceFile = loadAnno(annoFile, GenomeManager.Instance.enabledModel);
        return GetCombinedKey(sourceFile, GenomeManager.Instance.enabledModel);
    }

     /// <summary>
     /// Coroutine that stages a key once and then shows it. Staging runs only when the key is
     /// neither staged nor in progress; a later call for an already staged key goes straight to
     /// EnableProp.
     /// </summary>
     public IEnumerator EnableAnnotationSet(string sourceFile, string modelFile)
    {
        var combinedKey = GetCombinedKey(sourceFile, modelFile);

        if (!StagedProps.ContainsKey(combinedKey) && !asyncPropEnableValue.ContainsKey(combinedKey))
        {
            annotationsBeingLoaded++;

            // Marks the key as in progress before the first yield, so a second call during loading
            // skips staging.
            asyncPropEnableValue[combinedKey] = true;

           GV_StageProp annoProp = new GV_StageProp();

            annoProp.SourceFile = sourceFile;
            annoProp.Enabled = false;

            // Parsed data is reused when another model already loaded the same .bed file.
            if (GetAnnotationSet(sourceFile) == null)
            {
                var loadTask = LoadAnnotationAsync(sourceFile);

                // We wait until the load is successful before continuing.
                yield return new WaitUntil(() => loadTask.IsCompleted);
                // After a failed load the coroutine still continues, and GetAnnotationSet then
                // returns null.
                if (loadTask.IsFaulted)
                    Debug.LogError(string.Format("Load task {0} failed during loading.", sourceFile));
            }

            var annotationSet = GetAnnotationSet(sourceFile);

            var enabledModelClass = GenomeManager.Instance.enabledModelClass;
            // Gives the model one 3-second realtime grace period; if it is still missing, the
            // in-progress marker and the load counter are rolled back so a later call can retry.
            if (enabledModelClass == null)
            {
                yield return new WaitForSecondsRealtime(3f);
                enabledModelClass = GenomeManager.Instance.enabledModelClass;
                if (enabledModelClass == null)
                {
                    Debug.LogError("Model not yet loaded for annotation " + sourceFile);
                    annotationsBeingLoaded--;
                    asyncPropEnableValue.Remove(combinedKey);
                    yield break;
                }
            }

            // The container is named after the combined key; RenderAnnotationHighlight finds it by
            // that name to parent each new object.
            annoProp.Container = new GameObject(combinedKey);
            annoProp.Container.transform.SetParent(GameObject.Find("AnnotationVisuals").transform);
            annoProp.Container.transform.localScale = Vector3.one;

            annotationObjects.Add(combinedKey, annoProp.Container);

            print("RenderAnnotationSetAsync : " + annotationSet);
            print("RenderAnnotationSetAsync : " + enabledModelClass);
            print("RenderAnnotationSetAsync : " + combinedKey);

           
            // Waits for rendering to finish, since the rendered list is read from
            // FinishedAnnotationRenders right after.
            yield return StartCoroutine(RenderAnnotationSetAsync(annotationSet, enabledModelClass, combinedKey));

            print("**** combinedKey " + combinedKey);
            if (FinishedAnnotationRenders.ContainsKey(combinedKey)) {
                print("**** combinedKey HAS KEY");
            } else {
                print("**** combinedKey DOESNT HAVE KEY");
            }
            // RenderAnnotationSetAsync adds this key's list before it ends; the indexer throws if
            // the list is absent.
            annoProp.Visuals = FinishedAnnotationRenders[combinedKey];

            // From this Add on the key counts as staged, so EnableProp and DisableProp act on it
            // directly instead of parking a value.
            StagedProps.Add(combinedKey, annoProp);

            // Moves the rendered objects under the container.
            packageProp(annoProp);

            annotationsBeingLoaded--;
        }

        // Then we continue.
        EnableProp(combinedKey);

        Debug.Log("Annotation done");
    }
    /// <summary>
    /// Shows a staged prop. If DisableProp parked false while the key was loading, that value is
    /// consumed and the prop stays hidden; a parked true is just consumed. Props already enabled
    /// are left alone. For an unstaged key it parks true and returns false.
    /// </summary>
    private bool EnableProp(string key)
    {
        Debug.Log("EnableProp");
        if (StagedProps.TryGetValue(key, out GV_StageProp prop))
        {
            if (asyncPropEnableValue.ContainsKey(key))
            {
                // If this is false we need to stop staging.
                // Else we continue to set the enabled value to true.
                if (asyncPropEnableValue[key] == false)
                {
                    asyncPropEnableValue.Remove(key);
                    return false;
                }
                else 
                    asyncPropEnableValue.Remove(key);
            }

            if (!prop.Enabled)
            {
                // Stops any running show or hide for this key so the new coroutine is the only one
                // touching these objects.
                if (asyncPropEnableCoroutines.ContainsKey(key))
                {
                    StopCoroutine(asyncPropEnableCoroutines[key]);
                }
                asyncPropEnableCoroutines[key] = EnablePropAsync(prop);
                StartCoroutine(asyncPropEnableCoroutines[key]);
            }

            return true;
        }
        else
        {
            asyncPropEnableValue[key] = true;
            Debug.Log("Source not yet loaded.");
            return false;
        }
    }
    /// <summary>
    /// Parents every rendered object under the prop's container; a null visuals list is ignored.
    /// </summary>
    private void packageProp(GV_StageProp prop)
    {
        var activeList = prop.Visuals;

        if (activeList != null)
        {
            foreach (var obj in activeList)
                obj.transform.SetParent(prop.Container.transform);
        }
    }

    /// <summary>
    /// Sets Enabled at once, then activates the objects 40 per frame by default, yielding after
    /// each batch so a large set doesn't stall one frame. Example: 100 objects take three frames
    /// (40, 40, 20).
    /// </summary>
    private IEnumerator EnablePropAsync(GV_StageProp prop, int activeSetsPerFrame = 40)
    {
        Debug.Log("EnablePropAsync");
        int count = 0;

        prop.Enabled = true;

        var activeList = prop.Visuals;
        
        if (activeList != null)
        {
            foreach (var obj in activeList)
            {
                
                obj.SetActive(true);

                count++;
                if (count == activeSetsPerFrame)
                {
                    yield return null;
                    count = 0;
                }
            }
        }

        if (asyncPropEnableCoroutines.ContainsKey(prop.SourceFile))
        {
            asyncPropEnableCoroutines.Remove(prop.SourceFile);
        }
    }

    /// <summary>
    /// Hides every staged annotation. A key's first part is a per-model .bed path such as
    /// ".../annos/genes/A.bed"; its directory plus ".bed" gives ".../annos/genes.bed", the
    /// annotation file path that ToggleOff expects.
    /// </summary>
    public void disableAll(){

        print("disableAll()");

        // Iterates a copy of the keys.
        foreach (var annotationSourceFile in StagedProps.Keys.ToList()) {

            print("annotationSourceFile1 : " + annotationSourceFile);

            var keyParts = annotationSourceFile.Split('+');

            var fileName = Path.GetFileNameWithoutExtension(keyParts[0]);
            print("annotationSourceFile2 : " + fileName);
            var directory = Path.GetDirectoryName(keyParts[0]);
            print("annotationSourceFile3 : " + directory);
            directory = directory + ".bed";
            print("annotationSourceFile5 : " + fileName);
            // The file-name values built here feed only the log lines; ToggleOff receives the
            // directory value.
            fileName = Path.GetDirectoryName(fileName);
             fileName = fileName + ".bed";
            print("annotationSourceFile4 : " + fileName);

            ToggleOff(directory);
        }
    }

    /// <summary>
    /// Resolves the .bed file through loadAnno, which depends on currentAnnotationFolder, records
    /// the annotation-plus-model title as disabled and hides the prop.
    /// </summary>
    public void disableAnnotationFile(string annotationFile) {

        var sourceFile = loadAnno(annotationFile, GenomeManager.Instance.enabledModel);

        annotationsBeingDisabled++;
        var disableAnnoTitle = Path.GetFileNameWithoutExtension(annotationFile) + Path.GetFileNameWithoutExtension(GenomeManager.Instance.enabledModel);
        fileSystemAnnotation.disabled.Add(disableAnnoTitle);
        string combinedKey = GetCombinedKey(sourceFile, GenomeManager.Instance.enabledModel);
        DisableProp(combinedKey);
        annotationsBeingDisabled--;
        currentAnnotationSourceFile = null;
    }
    /// <summary>
    /// Hides every staged key and, for each one, records disabled titles, removes the annotation
    /// path rebuilt as in disableAll from enabledAnnotations and republishes the names. Each key is
    /// split at its first '+', so firstPart is the .bed path and secondPart the model path.
    /// </summary>
    public void DisableAnnotationsAll() {
         foreach (var annotationFile in StagedProps.Keys) {
                int plusIndex = annotationFile.IndexOf('+');
                string firstPart = annotationFile.Substring(0, plusIndex);
                string secondPart = annotationFile.Substring(plusIndex + 1);
                fileSystemAnnotation.disabled.Add(Path.GetFileNameWithoutExtension(firstPart) + secondPart);
                // DisableProp only starts coroutines and parks values and leaves StagedProps
                // unchanged, so iterating its Keys here stays valid.
                DisableProp(annotationFile);
            
            currentAnnotationFolder = (Directory.GetParent(firstPart)).FullName;
            annotationsBeingDisabled++;
            var disableAnnoTitle = Path.GetFileNameWithoutExtension(firstPart) + Path.GetFileNameWithoutExtension(GenomeManager.Instance.enabledModel);
            fileSystemAnnotation.disabled.Add(disableAnnoTitle);
            annotationsBeingDisabled--;
            currentAnnotationSourceFile = null;
            enabledAnnotations.Remove(Path.GetDirectoryName(firstPart) + ".bed");
            GenomeManager.Instance.enabledAnnotations = enabledAnnotations.Select(Path.GetFileNameWithoutExtension).ToList<string>();
            currentAnnotationSourceFile = null;
         }
    }
    /// <summary>
    /// Like disableAnnotationFile, but the argument is already the resolved .bed path, so no
    /// loadAnno lookup or folder is needed.
    /// </summary>
    public void disableAnnotationFiles(string annotationFile) {
        string sourceFile = annotationFile;

        annotationsBeingDisabled++;
        var disableAnnoTitle = Path.GetFileNameWithoutExtension(annotationFile) + Path.GetFileNameWithoutExtension(GenomeManager.Instance.enabledModel);
        fileSystemAnnotation.disabled.Add(disableAnnoTitle);
        print("disableAnnotationFiles " + disableAnnoTitle);
        string combinedKey = GetCombinedKey(sourceFile, GenomeManager.Instance.enabledModel);
        DisableProp(combinedKey);
        print("key " + combinedKey);
        annotationsBeingDisabled--;
        currentAnnotationSourceFile = null;
    }
        /// <summary>
        /// Logs every staged key.
        /// </summary>
        public void GetAllProps() {
         foreach (var item in StagedProps.Keys) {
            print("KEY " + item);
         }
    }
    
    /// <summary>
    /// Hides a staged prop if it is enabled, replacing any running show or hide. For a key not
    /// staged yet it parks false, which EnableProp consumes at the end of EnableAnnotationSet, so
    /// that set is never shown.
    /// </summary>
    private bool DisableProp(string key)
    {
        if (StagedProps.TryGetValue(key, out GV_StageProp prop))
        {

            if (prop.Enabled)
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
        else
        {
            
            asyncPropEnableValue[key] = false;

            Debug.LogWarning("Disable the object");
            return false;
        }
    }
    /// <summary>
    /// Mirror of EnablePropAsync: Enabled becomes false at once and objects are deactivated 40 per
    /// frame.
    /// </summary>
    private IEnumerator DisablePropAsync(GV_StageProp prop, int activeSetsPerFrame = 40)
    {
        int count = 0;

        prop.Enabled = false;

        var activeList = prop.Visuals;
        if (activeList != null)
        {
            foreach (var obj in activeList)
            {
                obj.SetActive(false);

                count++;
                if (count == activeSetsPerFrame)
                {
                    yield return null;
                    count = 0;
                }
            }
        }

        if (asyncPropEnableCoroutines.ContainsKey(prop.SourceFile))
        {
            asyncPropEnableCoroutines.Remove(prop.SourceFile);
        }
    }

    /// <summary>
    /// Parses BED-style text, one record per '\n'-separated line with tab-separated chromosome,
    /// start, end, optional name and optional score. Lines with fewer than three fields are logged
    /// and skipped; lines whose start or end isn't an integer are skipped silently. Example:
    /// "chr1\t100\t200" gives name "---" and score 1, while "chr1\t100\t200\tg1\t7.5" gives name
    /// "g1" and score 7.5, parsed with the invariant culture. Runs on a worker thread from
    /// LoadAnnotationAsync.
    /// </summary>
    private List<Annotation_GV> ParseAnnotation(string data)
    {
        string[] lines = data.Split('\n');
        List<Annotation_GV> annotations = new List<Annotation_GV>();

        // chomosome start stop name strand score
        foreach (string line in lines)
        {
            string[] stats = line.Split('\t');

            if (stats.Length < 3)
            {
                Debug.LogWarning("annotation line misformated: incorrect number of parameters size was (" + stats.Length + ")");
                continue;
            }

            Annotation_GV a = new Annotation_GV();

            a.Chr = stats[0];
            if (!int.TryParse(stats[1], out a.Start) || !int.TryParse(stats[2], out a.End))
                continue;

            if (stats.Length == 3)
                a.Name = "---";

            if (stats.Length >= 4)
                a.Name = stats[3];

            if (stats.Length == 3 || stats.Length == 4)
                a.Score = 1f;

            if (stats.Length >= 5)
                a.Score = float.Parse(stats[4], CultureInfo.InvariantCulture);

            annotations.Add(a);
        }

        return annotations;
    }

    /// <summary>
    /// Returns a cached set only when it isn't being loaded; otherwise, and for unknown files, it
    /// returns null.
    /// </summary>
    public GV_AnnotationSet GetAnnotationSet(string file)
    {
        if (!CurrentAnnotationProcesses.Contains(file))
            if (annotationData.TryGetValue(file, out GV_AnnotationSet set))
                return set;
        
        return null;
    }

    /// <summary>
    /// Counts how many records directly after the given index chain onto it, each touching the one
    /// before (see MergeAnnotationsCheck). Example: [100,200], [200,300], [301,400], [500,600] from
    /// index 0 give 2, since the fourth breaks the chain. Returns 0 at the last index.
    /// </summary>
    private int GetMergedAnnotationsCount(GV_AnnotationSet annotationSet, int currentAnnotationIndex)
    {
        int count = 0;
        int next_index = currentAnnotationIndex + 1;
        if (next_index >= annotationSet.Annotations.Count)
        {
            return count;
        }
        var current = annotationSet.Annotations[currentAnnotationIndex];
        var next = annotationSet.Annotations[next_index];
        while (MergeAnnotationsCheck(current, next))
        {
            count += 1;
            next_index = currentAnnotationIndex + (count + 1);
            if (next_index >= annotationSet.Annotations.Count)
            {
                break;
            }
            current = next;
            next = annotationSet.Annotations[next_index];
        }
        return count;
    }
    /// <summary>
    /// Touching means the next start equals the previous end or is one past it.
    /// </summary>
    private bool MergeAnnotationsCheck(Annotation_GV anno1, Annotation_GV anno2)
    {
        if (anno1.End == anno2.Start || anno1.End + 1 == anno2.Start)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Builds one record from the first start to the last end, with the first record's chromosome
    /// and name and the mean score; scores 2, 4 and 9 give 5. Needs a non-empty list.
    /// </summary>
    private Annotation_GV MergeAnnotation(List<Annotation_GV> annotationList)
    {
        float scoreSum = 0;
        for (int i = 0; i < annotationList.Count; i ++)
        {
            scoreSum += annotationList[i].Score;
        }
        return new Annotation_GV
        {
            Start = annotationList[0].Start,
            End = annotationList[annotationList.Count - 1].End,
            Chr = annotationList[0].Chr,
            Name = annotationList [0].Name,
            Score = scoreSum / annotationList.Count
        };
    }

    /// <summary>
    /// Reads the whole file asynchronously, parses it on the thread pool and caches the set under
    /// the file path. Returns at once for a file already cached or in progress; the in-progress
    /// entry is removed after the set is stored.
    /// </summary>
    public async Task LoadAnnotationAsync(string file)
    {
        if (CurrentAnnotationProcesses.Contains(file) || annotationData.ContainsKey(file))
            return;

        CurrentAnnotationProcesses.Add(file);

        string data = null;



        using (StreamReader sr = File.OpenText(file))
        {
            data = await sr.ReadToEndAsync();
        }

        if (data != null)
        {
            var annotationSet = new GV_AnnotationSet();

            annotationSet.SourceFile = file;

            annotationSet.Annotations = await Task.Run(() => ParseAnnotation(data));


            annotationData.Add(file, annotationSet);
        }
        else
        {
            Debug.LogError(string.Format("File path {0} not found.", file));
        }


        CurrentAnnotationProcesses.Remove(file);
    }

    /// <summary>
    /// Coroutine that builds one highlight object per record, or per merged run, under the key's
    /// container, reports progress through the loading manager and stores the list in
    /// FinishedAnnotationRenders under the key. It creates at most 40000 objects and yields a frame
    /// after every 40.
    /// </summary>
    public IEnumerator RenderAnnotationSetAsync(
        GV_AnnotationSet annotationSet,
        GV_Model model,
        string key)
    {
        print("***RenderAnnotationSetAsync*** 1");
        print("***RenderAnnotationSetAsync***" + annotationSet);
        print("***RenderAnnotationSetAsync***" + model);
        print("***RenderAnnotationSetAsync***" + key);
        var DarkenTAD = false;
        // Keys containing "_TADs" get a darker alternate color, so in the small-set path
        // neighboring domains alternate between two shades.
        if (key.Contains("_TADs")) {
            DarkenTAD = true;
            print("***RenderAnnotationSetAsync*** TRUE" + key);
        }
        int genesPerFrame = 40;

        Color col;
        print("KEY:::" + key);
        // Color choice: a key that already has a palette index uses it. Otherwise the color menu's
        // active swatch is used, or, while a bookmark is being enabled, the palette entry at the
        // number of enabled annotations minus one.
        if (annoColors.ContainsKey(key)) {
            col = GetColor(key);
        } else {
            if(!GenomeManager.Instance.BookmarkSystem.enablingBookmark){
                col = GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.activeColorSwatch.GetComponent<UnityEngine.UI.Image>().color;
            }
            else{
                col = annotationColors[enabledAnnotations.Count - 1];
            }
        }

        Color alternateColor;
        if(DarkenTAD){
        alternateColor = ChangeColorBrightness(

              
                col

            , 0.1f);
        } else {
                    alternateColor = col;

        }
    
        
        

        print("***RenderAnnotationSetAsync*** 2");
        string currentAnnoFile = systemData.currentAnnotation;
        fileSystemAnnotation.changeEnabledAnnotationColor(currentAnnoFile,col);
        print("***RenderAnnotationSetAsync*** 3");

        var col_key = col;

        print("COLOR PASSED");

        print("LOADING PASSED 1");
        // Waits for any other loading display to finish before taking over the progress bar.
        while (GenomeManager.Instance.LoadingManager.IsLoading()){
            print("LOADING PASSED 2");
            yield return null;
        }

        print("LOADING PASSED 3");
        // The progress total is the record count; in the merged path the fraction uses the record
        // index, so progress still reaches the total.
        GenomeManager.Instance.LoadingManager.SetupLoading("Loading Annotations", systemData.currentAnnotation, 1, annotationSet.Annotations.Count);
        print("LOADING PASSED 4");
        GenomeManager.Instance.LoadingManager.target = GameObject.Find("Player").GetComponent<Player>().playerCam;
        GenomeManager.Instance.LoadingManager.SetupLocation();
        print("LOADING PASSED");
        List<GameObject> annotationVisuals = new System.Collections.Generic.List<GameObject>();

        int counter = 0;
        int mergedCount = 0;
        print("Annotations Count " + annotationSet.Annotations.Count);
        // Needs at least one record, since GetMaxMinScore reads index 0.
        var minMaxScore = GetMaxMinScore(annotationSet);
        yield return new WaitForSeconds(1f);

        // Above 10000 records, touching intervals are merged into single objects, each storing how
        // many records it covers in MergeCount; smaller sets get one object per record.
        if (annotationSet.Annotations.Count > 10000) {
            print("RENDER ANNOTATION SET TYPE 1");
            for (int i = 0; i < annotationSet.Annotations.Count; i++)
            {
                if (counter >= 40000)
                {
                    break;
                }

                GenomeManager.Instance.LoadingManager.SetFraction(i + 1, annotationSet.Annotations.Count);
                GenomeManager.Instance.LoadingManager.SetMessageFractionFull();

                counter += 1;
                print("counter : " + i);
                List<Annotation_GV> mergeGroup = new List<Annotation_GV>();
                int merge = GetMergedAnnotationsCount(annotationSet, i);
                print("merge count : " + merge);
                for (int j = 0; j <= merge; j ++)
                {
                    mergeGroup.Add(annotationSet.Annotations[i + j]);
                }
                if (mergeGroup.Count > 0)
                {
                    print("merge length : " + mergeGroup.Count);
                    mergedCount += 1;
                }
                Annotation_GV merged = MergeAnnotation(mergeGroup);
                GameObject annotationObj = RenderAnnotationHighlight(merged, model, key, col_key, minMaxScore);
                annotationObj.GetComponent<GV_Annotation__Element>().MergeCount = mergeGroup.Count;
                mergeGroup.Clear();
                // Skips the records just merged; with the loop's own increment, the next pass
                // starts at the first record outside the run, so i = 0 with merge 2 continues at i
                // = 3.
                i += merge;

                GenomeManager.Instance.LoadingManager.SetFraction(i + 1, annotationSet.Annotations.Count);
                GenomeManager.Instance.LoadingManager.SetMessageFractionFull();
                if (annotationObj != null)
                {
                    annotationVisuals.Add(annotationObj);
                }
                // counter counts objects made, not records, so in this path the 40000 cap and the
                // per-frame batches apply to merged objects.
                if (counter % genesPerFrame == 0)
                {
                    yield return null;
                }
            }
            print("mergedCount" + mergedCount);
            print("FinishedAnnotationRenders ADD1 " + key);
            // Dictionary.Add throws on an existing key; EnableAnnotationSet reaches this only for
            // keys not yet staged.
            FinishedAnnotationRenders.Add(key, annotationVisuals);
        
            yield return new WaitForSeconds(1f);
            GenomeManager.Instance.LoadingManager.EndLoading();
        }
        else {
            print("RENDER ANNOTATION SET TYPE 2");
            foreach (var annotation in annotationSet.Annotations)
            {
                if(counter >= 40000)
                {
                    break;
                }


                GenomeManager.Instance.LoadingManager.SetFraction(counter + 1, annotationSet.Annotations.Count);
                GenomeManager.Instance.LoadingManager.SetMessageFractionFull();

                counter += 1;
                GameObject annotationObj;
                // Even-numbered objects use the base color and odd ones the alternate color; the
                // two are equal unless the key is a TAD key.
                if (counter % 2 == 0) {
                    annotationObj =  RenderAnnotationHighlight(annotation, model, key, col_key, minMaxScore);
                } else {
                    annotationObj =  RenderAnnotationHighlight(annotation, model, key, alternateColor, minMaxScore);
                }
        
                if (annotationObj != null)
                {
                    annotationVisuals.Add(annotationObj);
                }
                if (counter % genesPerFrame == 0)
                {
                    yield return null;
                }
            }

            print("FinishedAnnotationRenders ADD2 " + key);
            FinishedAnnotationRenders.Add(key, annotationVisuals);
             yield return new WaitForSeconds(1f);
            GenomeManager.Instance.LoadingManager.EndLoading();
        }
    }
    /// <summary>
    /// Scales red, green and blue to 60% and keeps alpha, so (1, 0.5, 0) becomes (0.6, 0.3, 0).
    /// </summary>
    public static Color ChangeColorBrightness(Color color, float correctionFactor)
    {
        float red = color.r;
        float green = color.g;
        float blue = color.b;

        return new Color(red * 0.6f, green * 0.6f, blue * 0.6f, color.a);
       }
    /// <summary>
    /// Creates one inactive highlight object for a record: a tube mesh along the model between the
    /// record's base pairs, the shared annotation material, the given color with alpha taken from
    /// the score, and the record fields copied onto its GV_Annotation__Element for selection and
    /// fly-to.
    /// </summary>
    public GameObject RenderAnnotationHighlight(
        Annotation_GV annotation,
        GV_Model model,
        
        string key,
        Color colorToBeUsed,
        Vector2 minMaxScore)

       {
        GameObject annotationObj;
        try {
            // GameObject.Find returns null for a missing name, and reading transform then throws,
            // so the catch falls back to the container stored under the key.
            var annoVis = GameObject.Find(key);
            annotationObj = Instantiate(AnnotationPrefab, annoVis.transform);
        } catch (System.Exception) {
            var annoVis = annotationObjects[key];
            annotationObj = Instantiate(AnnotationPrefab, annoVis.transform);
        }
        int beg = annotation.Start;
        int end = annotation.End;
        // Intervals up to 10000 bp are widened by half their length on each side so short features
        // get a visible mesh. Example: [1000, 1400] has length 400 and becomes [800, 1600], while
        // [0, 20000] stays unchanged.
        int radial = 10000;
        int len = end - beg;
        int diff = len / 2;
        if (len <= radial)
        {
            beg -= diff;
            end += diff;
        }
        // Created inactive; EnablePropAsync activates it later in batches.
        annotationObj.SetActive(false);

        annotationObj.GetComponent<MeshFilter>().sharedMesh = RenderMeshPartial(beg, end, GenomeManager.Instance.enabledModelClass, 1.2f);

        // With the "DoubleSidedAnnotation" preference set to "true", each triangle is appended
        // again with its second and third indices swapped, reversing its winding so the back faces
        // also render.
        if (PlayerPrefs.HasKey("DoubleSidedAnnotation") && PlayerPrefs.GetString("DoubleSidedAnnotation") == "true")
        {
            var annotationTrianglesList = new List<int>(annotationObj.GetComponent<MeshFilter>().sharedMesh.triangles);

            for (int i = 0; i < annotationObj.GetComponent<MeshFilter>().sharedMesh.triangles.Length/3; i++)
            {
                annotationTrianglesList.Add(annotationObj.GetComponent<MeshFilter>().sharedMesh.triangles[3 * i]);
                annotationTrianglesList.Add(annotationObj.GetComponent<MeshFilter>().sharedMesh.triangles[3 * i + 2]);
                annotationTrianglesList.Add(annotationObj.GetComponent<MeshFilter>().sharedMesh.triangles[3 * i + 1]);
            }

            annotationObj.GetComponent<MeshFilter>().sharedMesh.triangles = annotationTrianglesList.ToArray();

        }

        // Reading material after this assignment gives the object its own material instance, so
        // the color set below affects only this object.
        annotationObj.GetComponent<MeshRenderer>().material = annotationMaterial;

        annotationObj.name = "[" + annotation.Start + ", " + annotation.End + "] " + key;

        float h, s, v;
        Color.RGBToHSV(colorToBeUsed, out h, out s, out v);
        
        var scoreMax = minMaxScore[1];
        var scoreMin = minMaxScore[0];

        // Example: with scores from 0 to 10, a score of 5 gives 0.5 and alpha 0.7, a score of 0 is
        // raised to 0.1 and gives alpha 0.5, and a score of 10 gives alpha 0.95.
        var score = formatScore(scoreMin, scoreMax, annotation.Score);
        // Remapping from 0.1 - 1 to 0.5 - 0.95
        var mappedScore = (score * 0.5f) + 0.45f;

        print("TRANSPARENCY " + mappedScore +  " | " + score);

        colorToBeUsed.a = mappedScore;



        annotationObj.GetComponent<MeshRenderer>().material.color = colorToBeUsed;
        annotationObj.GetComponent<MeshRenderer>().material.SetColor("_OutlineColor", colorToBeUsed);
        
        // Set element values for on screen click and fly to --------------

        annotationObj.GetComponent<GV_Annotation__Element>().Name = annotation.Name;
        annotationObj.GetComponent<GV_Annotation__Element>().FormatedScore = score;
        annotationObj.GetComponent<GV_Annotation__Element>().Score = annotation.Score;

        annotationObj.GetComponent<GV_Annotation__Element>().Chr = annotation.Chr;
        annotationObj.GetComponent<GV_Annotation__Element>().Start = annotation.Start;
        annotationObj.GetComponent<GV_Annotation__Element>().End = annotation.End;

        annotationObj.GetComponent<GV_Annotation__Element>().ScoreMin = minMaxScore[0];
        annotationObj.GetComponent<GV_Annotation__Element>().ScoreMax = minMaxScore[1];
        //----------------------------------------------------------------

        return annotationObj;
    }
    /// <summary>
    /// Normalizes the score into the min–max range with a floor of 0.1. GetMaxMinScore keeps max
    /// above min, so diff is never zero here.
    /// </summary>
    private float formatScore(float scoreMin, float scoreMax, float score)
    {
        float resultScore = 0f;
        float diff = scoreMax - scoreMin;
        resultScore = (score - scoreMin) / diff;
        if (resultScore < 0.1f) resultScore = 0.1f;
        return resultScore;
    }

    /// <summary>
    /// Finds the index i with points[i].Bp_index &lt;= position &lt; points[i+1].Bp_index,
    /// searching only up to Count - 2 so that i + 1 stays in range. Example: Bp_index 0, 100, 200,
    /// 300 with position 150 returns 1. A position outside the model returns the last middle
    /// probed, which is the first or last segment. Needs at least two points.
    /// </summary>
    private static int BinarySearchRenderedPoints(int position, GV_Model model)
    {
        var points = model.Points;
        int start = 0;
        int end = points.Count - 2;
        int middle = 0;

        while (start <= end)
        {
            middle = (end + start) / 2;

            if (position < points[middle].Bp_index)
            {
                end = middle - 1;
            }
            else if (position >= points[middle + 1].Bp_index)
            {
                start = middle + 1;
            }
            else
            {
                return middle;
            }
        }

        return middle;
    }
    /// <summary>
    /// Builds the mesh for a base-pair range. The segments holding bpStart and bpEnd are found, and
    /// t1 and t2 give the fractional position inside them. The points from the start segment
    /// through one past the end segment go to the render system's spline, plus one neighbor on each
    /// side when it exists. Example: a segment from 100 to 200 with bpStart 150 gives t1 = 0.5.
    /// </summary>
    private Mesh RenderMeshPartial(int bpStart, int bpEnd, GV_Model model, float scale)
    {
        var uScale = 1f;

        int startIndex = BinarySearchRenderedPoints(bpStart, model);
        int endIndex = BinarySearchRenderedPoints(bpEnd, model);

        var startPoint = model.Points[startIndex];
        var afterStartPoint = model.Points[startIndex + 1];
        var endPoint = model.Points[endIndex];
        var afterEndPoint = model.Points[endIndex + 1];

        float t1 = (bpStart - startPoint.Bp_index) / (float)(afterStartPoint.Bp_index - startPoint.Bp_index);
        float t2 = (bpEnd - endPoint.Bp_index) / (float)(afterEndPoint.Bp_index - endPoint.Bp_index);

        var points = new List<Vector3>();
        bool addFirst = false,
            addLast = false;

        // Added an extra point before to preserve the tangent.
        if (startIndex > 0)
        {
            addFirst = true;
            points.Add(model.Points[startIndex - 1].Position * uScale);
        }

        // Takes endIndex - startIndex + 2 points, so both ends of every segment from start to end
        // are included.
        for (int i = 0; i < (endIndex - startIndex) + 2; i++)
        {
            points.Add(model.Points[startIndex + i].Position * uScale);
        }

        // Added an extra points after to preserve the tangent.
        if (endIndex < model.Points.Count - 2)
        {
            addLast = true;
            points.Add(model.Points[endIndex + 2].Position * uScale);
        }

        // Each enabled annotation sits 0.3 further out than the one before it, so overlapping sets
        // stay visible. With the 1.2 scale from RenderAnnotationHighlight, the first uses 1.2 and
        // the second 1.5. IndexOf returns -1 when currentAnnotationSourceFile isn't in the list,
        // which gives 0.9.
        float indexValue = enabledAnnotations.IndexOf(currentAnnotationSourceFile)* 0.3f;
        print(currentAnnotationSourceFile);
        print(enabledAnnotations.FirstOrDefault());
        print("ANNOTATION OFFSET: " + indexValue);

        return RenderSystem.GetComponent<GV_RenderSystem>().geneSpline.CreateMesh(
                    points.ToArray(),
                    RenderSystem.GetComponent<GV_RenderSystem>().interpolateSteps,
                    t1,
                    t2,
                    addFirst,
                    addLast,
                    scale + indexValue);
    }


    /// <summary>
    /// The '+' separator is what disableAll and DisableAnnotationsAll split on to recover the .bed
    /// path.
    /// </summary>
    private string GetCombinedKey(string filePath, string model)
    {
        return filePath + "+" + model;
    }
    /// <summary>
    /// Returns (min, max) over all scores. When all scores are equal, max becomes min + 1, so
    /// formatScore maps every score to 0.1. Requires at least one record.
    /// </summary>
    public Vector2 GetMaxMinScore(GV_AnnotationSet annotationSet)
    {
        float min = annotationSet.Annotations[0].Score;
        float max = annotationSet.Annotations[0].Score;
        for (int i = 0; i < annotationSet.Annotations.Count; i++)
        {
            min = Mathf.Min(min, annotationSet.Annotations[i].Score);
            max = Mathf.Max(max, annotationSet.Annotations[i].Score);
        }
        if (min == max)
        {
            max = min + 1;
        }
        Vector2 minMaxScore = new Vector2();
        minMaxScore[0] = min;
        minMaxScore[1] = max;
        return minMaxScore;
    }

    /// <summary>
    /// Returns the palette entry after the enabled model's last-used index, registering an unseen
    /// model at -1 so it gets entry 0. The stored index is not advanced.
    /// </summary>
    public Color GetNextAnnotationColor(int index) {
        Color col = annotationColors[index];
        if (!modelColors.ContainsKey(GenomeManager.Instance.enabledModel)) {
            modelColors.Add(GenomeManager.Instance.enabledModel, -1);
        }
        int modelIndex = modelColors[GenomeManager.Instance.enabledModel];
        modelIndex = modelIndex + 1;
        return annotationColors[modelIndex];
    }
    /// <summary>
    /// For a key with an assigned index it returns that palette entry; otherwise it returns the
    /// entry after the model's last-used index, without recording anything.
    /// </summary>
    public Color GetNextAnnotationColor_original(string key) {
        Color col;
        if (annoColors.ContainsKey(key)) {
            col = annotationColors[annoColors[key]];
        } else {
            if (!modelColors.ContainsKey(GenomeManager.Instance.enabledModel)) {
                modelColors.Add(GenomeManager.Instance.enabledModel, -1);
            }
            int modelIndex = modelColors[GenomeManager.Instance.enabledModel];
            modelIndex++;
            col = annotationColors[modelIndex];
        }

        return col;
    }
    private void GetRandomColorNotUsed(){
    }
    /// <summary>
    /// Keys without an assignment fall back to palette entry 0.
    /// </summary>
    public Color GetColorByKey(string key){
        print("GetColorByKey A: " + key);
        
             if (annoColors.ContainsKey(key)) {
            return annotationColors[annoColors[key]];
        } else {
            return annotationColors[0];
        }
    }
    public Color GetColorByID(int id){
        return annotationColors[id];
    }
    /// <summary>
    /// Returns a key's assigned palette color. For a new key it returns the color menu's selected
    /// color and records that color's palette index for both the key and the enabled model.
    /// </summary>
    public Color GetColor(string key) {
        Color col;
        var newColor = GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.selectedColor;
        if (annoColors.ContainsKey(key)) {
            col = annotationColors[annoColors[key]];
        } else {
            if (!modelColors.ContainsKey(GenomeManager.Instance.enabledModel)) {
                modelColors.Add(GenomeManager.Instance.enabledModel, -1);
            }
            col = newColor;

            // When the selected color isn't in the palette, index 0 is recorded.
            var index = GetIdByColor(newColor);
            annoColors.Add(key, index);
            modelColors[GenomeManager.Instance.enabledModel] = index;
        }

        return col;
    }
    /// <summary>
    /// Returns the last palette index whose color equals c, or 0 when none does.
    /// </summary>
    private int GetIdByColor(Color c){
        var result = 0;
        for (var i = 0; i < annotationColors.Count; i++){
          if(annotationColors[i] == c)
            result = i;
        }
        return result;
    }
    /// <summary>
    /// Applies the menu's selected color to the selected annotation. It stores the color under the
    /// file-system view's key, recolors the existing objects of the combined key and rebuilds the
    /// scroll list so the list shows the new color.
    /// </summary>
    public void UpdateAnnotationColor() {
        Color col = GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.selectedColor;
        string colorKey = GenomeManager.Instance.GV_FileSystemAnnotation.GetCurrentAnnotationKeyModelCombo();
        GenomeManager.Instance.GV_FileSystemAnnotation.annotationColors[colorKey] = col;
        print("K2 : " + colorKey);

        var annoFile = systemData.currentAnnotationItem.file;
        var sourceFile = loadAnno(annoFile, GenomeManager.Instance.enabledModel);

        var annotationKey = GetCombinedKey(sourceFile, GenomeManager.Instance.enabledModel);

        UpdateAnnotationColor(annotationKey, col);
        GenomeManager.Instance.GV_FileSystemAnnotation.ClearScrollContent();
        GenomeManager.Instance.GV_FileSystemAnnotation.InitializeScrollContent();
    }
    /// <summary>
    /// Recolors every child of the key's container and keeps each child's own alpha, so the
    /// score-based transparency survives. The key must already have a container in
    /// annotationObjects.
    /// </summary>
    public void UpdateAnnotationColor(string annotationKey, Color color) {
        print("ANNOTATION KEY " + annotationKey);
        for (int i = 0; i < annotationObjects[annotationKey].transform.childCount; i++) {
            GameObject child = annotationObjects[annotationKey].transform.GetChild(i).gameObject;
            Color col = color;
            col.a =  child.GetComponent<MeshRenderer>().material.color.a;
            child.GetComponent<MeshRenderer>().material.color = col;
            child.GetComponent<MeshRenderer>().material.SetColor("_OutlineColor", col);
        }
    }

    /// <summary>
    /// Needs the enabled model to be registered in modelColors.
    /// </summary>
    private int GetNextAvailableColorIndex() {
        return modelColors[GenomeManager.Instance.enabledModel] + 1;
    }

    public void UpdateColorMenuPallet() {
        var currentSelectedColor = GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.selectedColor;
    }

    /// <summary>
    /// Assigns palette entries to new keys in order per model: the first new key on a model gets
    /// index 0, the next 1, and so on, with each recorded in annoColors and modelColors. Known keys
    /// keep their index.
    /// </summary>
    public Color GetColor_original(string key) {
        Color col;
        if (annoColors.ContainsKey(key)) {
            col = annotationColors[annoColors[key]];
        } else {
            if (!modelColors.ContainsKey(GenomeManager.Instance.enabledModel)) {
                modelColors.Add(GenomeManager.Instance.enabledModel, -1);
            }
            int modelIndex = modelColors[GenomeManager.Instance.enabledModel];
            modelIndex++;
            col = annotationColors[modelIndex];

            annoColors.Add(key, modelIndex);
            modelColors[GenomeManager.Instance.enabledModel] = modelIndex;
        }

        return col;
    }
}
