/*
 * Clears and loads cached gene and annotation files for every organism, genome set and cell type
 * in the model database, and mirrors the progress onto a shared progress bar. Each public entry
 * point builds a file list from the database directory, raises a listener flag and the bar's
 * isUpdating, then hands the list to a coroutine on the sequence manager or the BED manager. Each
 * frame, Update polls the raised flags and copies that manager's progress into the bar. When the
 * manager reports completion, the listener clears both the flag and isUpdating. The chained
 * sequences wait on isUpdating between steps, so the listeners are what let them move on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class CacheDatabase : MonoBehaviour {

    //---------------------------------------------

    [Header("Manager")]
    public CacheSystem CacheSystem;
    public ProgressBarElement ProgressBarElement;

    //---------------------------------------------

    [Header("Database")]
    public GB_BEDManager bedManager;
    public GB_SequenceManager sequenceManager;
    public GB_ModelDatabase modelDB;
    /// <summary>
    /// Awake overwrites this from DatabaseManager, so a value set in the Inspector does not
    /// survive. Every folder path below is built from it with "/" separators.
    /// </summary>
    public string databaseDirectory;

    /// <summary>
    /// One flag per listener, keyed by these four fixed names; indexing with any other name throws.
    /// A flag stays true from the step that starts a job until its listener sees the manager
    /// finish.
    /// </summary>
    [Header("Listeners")]
    private Dictionary<string, bool> ListenersDict = new Dictionary<string, bool>() {
        { "GenesClear", false },
        { "GenesLoad", false },
        { "AnnotationsClear", false },
        { "AnnotationsLoad", false }
    };

    //---------------------------------------------

    [Header("LogSystem")]
    public LogSystem LogSystem;

    //---------------------------------------------

    private void Awake() {
        this.databaseDirectory = DatabaseManager.Instance.GetDatabasePath();
        this.LogSystem.Log("Database Directory : " + this.databaseDirectory);
    }

    /// <summary>
    /// Polling every frame is how progress reaches the bar; nothing in this class pushes updates
    /// any other way.
    /// </summary>
    private void Update() { RunListener(); }

    //#################### END PROCESS ####################

    private void RunEndProcess(bool force = false) {
        //  proceed in genomes loading is it is NOT IN STAGE 3
        if (this.CacheSystem.phaseSelectedActions[1] != 3 || force) {
            // The listeners call this without force, so when phaseSelectedActions[1] equals 3 a
            // single finished step does not end the stage. The chained sequences pass force: true
            // at their end, so EnableLastStage_End runs regardless. With any other value, every
            // finished step calls it as well.
            this.CacheSystem.EnableLastStage_End();
        }
    }

    //#################### LISTENER ####################

    private void RunListener() {

        // The checks run in a fixed order, and more than one flag can be true in the same frame.
        // Each listener acts only while the bar's isUpdating is true.
        if (this.ListenersDict["GenesClear"]) {
            this.GenesClear_Listener();
        }

        if (this.ListenersDict["GenesLoad"]) {
            this.GenesLoad_Listener();
        }


        if (this.ListenersDict["AnnotationsClear"]) {
            this.AnnotationsClear_Listener();
        }

        if (this.ListenersDict["AnnotationsLoad"]) {
            this.AnnotationsLoad_Listener();
        }

    }

    //#################### GENE MANAGER LISTENERS ####################

    private void GenesClear_Listener() {
        // Once isUpdating is false this listener does nothing, even if its flag is still set.
        if (this.ProgressBarElement.isUpdating) {
            // Until the sequence manager reports comp, the else branch shows clearingProgress.
            // After it does, the bar is pinned at 100% and the job is closed.
            if (this.sequenceManager.comp == true) {
                this.ProgressBarElement.SetHeading("Clearing Genes Complete!");
                this.ProgressBarElement.SetDetail(this.sequenceManager.file_current_name);
                this.ProgressBarElement.SetPercentage(1f);

                // The "#,##0" format groups thousands in the current culture and drops decimals;
                // for example, 1234567 is shown as 1,234,567 with a comma separator.
                string val1 = this.sequenceManager.loadingProgress_n.ToString("#,##0");
                string val2 = this.sequenceManager.loadingProgress_d.ToString("#,##0");
                this.ProgressBarElement.SetFraction($"{val1} / {val2}");
                // Clearing isUpdating here is the signal the sequence coroutines wait for. The
                // flag is dropped next, so this branch runs only once per job.
                this.ProgressBarElement.isUpdating = false;

                this.ListenersDict["GenesClear"] = false;
                // Called without force, so the stage ends here only if phaseSelectedActions[1] is
                // not 3.
                this.RunEndProcess();
            }
            else if (this.sequenceManager.comp == false) {
                this.ProgressBarElement.SetHeading("Clearing Genes ...");
                this.ProgressBarElement.SetDetail(this.sequenceManager.file_current_name);
                this.ProgressBarElement.SetPercentage(this.sequenceManager.clearingProgress);

                string val1 = this.sequenceManager.loadingProgress_n.ToString("#,##0");
                string val2 = this.sequenceManager.loadingProgress_d.ToString("#,##0");
                this.ProgressBarElement.SetFraction($"{val1} / {val2}");
            }
        }
    }

    private void GenesLoad_Listener() {
        if (this.ProgressBarElement.isUpdating) {
            if (this.sequenceManager.complete == true) {
                this.ProgressBarElement.SetHeading("Loading Genes Complete!");
                this.ProgressBarElement.SetDetail(this.sequenceManager.file_current_name);
                this.ProgressBarElement.SetPercentage(1f);

                // Builds a file counter such as "[2 of 5] ". On completion the denominator is
                // printed on both sides, for example "[5 of 5] 4,000 / 4,000".
                string val1 = $"[{this.sequenceManager.file_current} of {this.sequenceManager.file_count}] ";
                string val2 = this.sequenceManager.loadingProgress_d.ToString("#,##0") + " / " + this.sequenceManager.loadingProgress_d.ToString("#,##0");
                this.ProgressBarElement.SetFraction(val1 + val2);
                this.ProgressBarElement.isUpdating = false;

                this.ListenersDict["GenesLoad"] = false;
                this.RunEndProcess();
            }
            else if (this.sequenceManager.complete == false) {
                this.ProgressBarElement.SetHeading("Loading Genes...");
                this.ProgressBarElement.SetDetail(this.sequenceManager.file_current_name);
                // Loading reads loadingProgress, while the clear listeners read clearingProgress;
                // both go straight to SetPercentage, where 1f is used for completion.
                this.ProgressBarElement.SetPercentage(this.sequenceManager.loadingProgress);

                string val1 = $"[{this.sequenceManager.file_current} of {this.sequenceManager.file_count}] ";
                // While loading, the fraction shows the live numerator, for example "[2 of 5]
                // 1,000 / 4,000".
                string val2 = this.sequenceManager.loadingProgress_n.ToString("#,##0") + " / " + this.sequenceManager.loadingProgress_d.ToString("#,##0");
                this.ProgressBarElement.SetFraction(val1 + val2);
            }
        }

    }

    //#################### ANNOTATION MANAGER LISTENERS ####################

    private void AnnotationsClear_Listener() {
        if (this.ProgressBarElement.isUpdating) {
            // Same flow as the gene clear listener, but it reads the BED manager's comp,
            // clearingProgress and counters instead of the sequence manager's.
            if (this.bedManager.comp == true && this.ProgressBarElement.isUpdating) {
                this.ProgressBarElement.SetHeading("Clearing Annotations Complete!");
                this.ProgressBarElement.SetDetail(this.bedManager.file_current_name);
                this.ProgressBarElement.SetPercentage(1f);

                string val1 = this.bedManager.loadingProgress_n.ToString("#,##0");
                string val2 = this.bedManager.loadingProgress_d.ToString("#,##0");
                this.ProgressBarElement.SetFraction($"{val1} / {val2}");
                this.ProgressBarElement.isUpdating = false;

                this.ListenersDict["AnnotationsClear"] = false;
                this.RunEndProcess();
            }
            else if (this.bedManager.comp == false && this.ProgressBarElement.isUpdating) {
                this.ProgressBarElement.SetHeading("Clearing Annotations ...");
                this.ProgressBarElement.SetDetail(this.bedManager.file_current_name);
                this.ProgressBarElement.SetPercentage(this.bedManager.clearingProgress);

                string val1 = this.bedManager.loadingProgress_n.ToString("#,##0");
                string val2 = this.bedManager.loadingProgress_d.ToString("#,##0");
                this.ProgressBarElement.SetFraction($"{val1} / {val2}");
            }
        }
    }

    private void AnnotationsLoad_Listener() {
        if (this.ProgressBarElement.isUpdating) {
            // Mirrors the gene load listener against the BED manager; complete, not comp, is the
            // field that ends a load.
            if (this.bedManager.complete == true) {
                this.ProgressBarElement.SetHeading("Loading Annotations Complete!");
                this.ProgressBarElement.SetDetail(this.bedManager.file_current_name);
                this.ProgressBarElement.SetPercentage(1f);

                string val1 = $"[{this.bedManager.file_current} of {this.bedManager.file_count}] ";
                string val2 = this.bedManager.loadingProgress_d.ToString("#,##0") + " / " + this.bedManager.loadingProgress_d.ToString("#,##0");
                this.ProgressBarElement.SetFraction(val1 + val2);
                this.ProgressBarElement.isUpdating = false;

                this.ListenersDict["AnnotationsLoad"] = false;
                this.RunEndProcess();
            }
            else if (this.bedManager.complete == false) {
                this.ProgressBarElement.SetHeading("Loading Annotations ...");
                this.ProgressBarElement.SetDetail(this.bedManager.file_current_name);
                this.ProgressBarElement.SetPercentage(this.bedManager.loadingProgress);

                string val1 = $"[{this.bedManager.file_current} of {this.bedManager.file_count}] ";
                string val2 = this.bedManager.loadingProgress_n.ToString("#,##0") + " / " + this.bedManager.loadingProgress_d.ToString("#,##0");
                this.ProgressBarElement.SetFraction(val1 + val2);
            }
        }
    }



    #region GenesManager -- Events



    public void ClearAndLoadGenes() {
        // StartCoroutine runs the coroutine up to its first yield before returning, so Genes_Clear
        // and its file logging happen before the log line below.
        StartCoroutine(this.ClearAndLoadGenes_enum());
        this.LogSystem.Log("genes_clear_and_reload");
    }

    /// <summary>
    /// Runs clear and then load, for genes only. Each wait loop yields once per frame until a
    /// listener clears isUpdating; if the manager never reports completion, the coroutine stays in
    /// that loop.
    /// </summary>
    public IEnumerator ClearAndLoadGenes_enum() {
        this.Genes_Clear();

        while (this.ProgressBarElement.isUpdating) {
            yield return null;
        }

        // The two-second pause keeps the completed bar on screen before ResetLoading clears it for
        // the next step.
        yield return new WaitForSeconds(2f);
        this.ProgressBarElement.ResetLoading();

        this.Genes_Load();

        while (this.ProgressBarElement.isUpdating) {
            yield return null;
        }

        yield return new WaitForSeconds(2f);

        // End Process
        this.RunEndProcess(force: true);
    }

    #endregion



    #region Genes -- Events



    public void Genes_Clear() {
        this.LogSystem.Log("<b>[genes_clear]</b>");

        // Clear Genome Data
        this.ListenersDict["GenesClear"] = true;
        // Raising isUpdating before the job starts is what makes the listener act, and it is also
        // what any waiting sequence blocks on.
        this.ProgressBarElement.isUpdating = true;

        // The list is built and logged in full before the deletion coroutine starts, so the log
        // shows every path handed to it.
        List<string> filesList = this.GetGeneFileList_Clear();
        for (int i = 0; i < filesList.Count; i++) {
            this.LogSystem.Log(filesList[i]);
        }

        // The sequence manager takes the list and does the deletion; progress comes back only
        // through the fields the listener reads.
        StartCoroutine(this.sequenceManager.DeleteAnnotationGenes(filesList));
    }

    /// <summary>
    /// For each organism and genome set, collects the contents of the immediate subfolders of its
    /// Genes folder. Each subfolder's files come first and the subfolder itself follows, so a
    /// folder always comes after its own files. Files directly inside Genes are not listed, nor are
    /// deeper nested folders or their files. Missing folders are skipped, and an empty database
    /// gives an empty list.
    /// </summary>
    public List<string> GetGeneFileList_Clear() {
        List<string> list = new List<string>();

        foreach (string orgName in this.modelDB.database.Keys) {
            foreach (string gsName in this.modelDB.database[orgName].genomeSets.Keys) {
                // For example, databaseDirectory "D", organism "Org" and genome set "GS" give
                // "D/Org/GS/Genes".
                string folder = this.databaseDirectory + "/" + orgName + "/" + gsName + "/" + "Genes";

                if (Directory.Exists(folder)) {
                    foreach (string directory in Directory.GetDirectories(folder)) {
                        foreach (string file in Directory.GetFiles(directory)) {

                            list.Add(file);
                        }

                        list.Add(directory);
                    }
                }



            }
        }
        return list;
    }

    public void Genes_Load() {
        this.LogSystem.Log("<b>[genes_load]</b>");

        this.ListenersDict["GenesLoad"] = true;
        this.ProgressBarElement.isUpdating = true;

        // Unlike the clear step, this list holds only .bed files that sit directly in each Genes
        // folder.
        List<string> filesList = this.GetGeneFileList_Load();
        StartCoroutine(this.sequenceManager.ManageSequenceDataV3(filesList));
    }

    /// <summary>
    /// The folder path does not depend on the cell type, so the same Genes folder is visited once
    /// per cell type; the Contains check keeps each file only once. For example, a genome set with
    /// three cell types and two .bed files logs the folder three times but returns two paths.
    /// Genome sets with no cell types contribute nothing.
    /// </summary>
    private List<string> GetGeneFileList_Load() {
        List<string> list = new List<string>();

        foreach (string orgName in this.modelDB.database.Keys) {
            foreach (string gsName in this.modelDB.database[orgName].genomeSets.Keys) {
                foreach (string cName in this.modelDB.database[orgName].genomeSets[gsName].cellTypes.Keys) {
                    string folder = this.databaseDirectory + "/" + orgName + "/" + gsName + "/" + "Genes";
                    this.LogSystem.Log("<color=#000000><b>" + folder + "</b></color>");

                    if (Directory.Exists(folder)) {
                        foreach (string file in Directory.GetFiles(folder)) {
                            // The extension is compared exactly, so files ending in ".BED" or
                            // ".bed.gz" are not taken.
                            if (Path.GetExtension(file) == ".bed" && !list.Contains(file)) {
                                list.Add(file);
                                this.LogSystem.Log(file);
                            }
                        }
                    }
                }
            }
        }

        return list;
    }

    #endregion



    #region Annotations -- Events



    public void ClearAndLoadAnnotations() {
        this.LogSystem.Log("<b>[annotations_clear_and_reload]</b>");
        // Unlike ClearAndLoadGenes, the log line is written before StartCoroutine, so it comes
        // before Annotations_Clear's own logs.
        StartCoroutine(this.ClearAndLoadAnnotations_enum());
    }

    /// <summary>
    /// The annotation counterpart of ClearAndLoadGenes_enum, with the same wait, two-second pause
    /// and ResetLoading between clear and load.
    /// </summary>
    public IEnumerator ClearAndLoadAnnotations_enum() {
        this.Annotations_Clear();

        while (this.ProgressBarElement.isUpdating) {
            yield return null;
        }

        yield return new WaitForSeconds(2f);
        this.ProgressBarElement.ResetLoading();

        this.Annotations_Load();

        while (this.ProgressBarElement.isUpdating) {
            yield return null;
        }

        yield return new WaitForSeconds(2f);

        // End Process
        this.RunEndProcess(force: true);
    }

    public void Annotations_Clear() {
        this.LogSystem.Log("<b>[annotations_clear]</b>");

        this.ListenersDict["AnnotationsClear"] = true;
        this.ProgressBarElement.isUpdating = true;

        List<string> filesList = this.GetAnnotationsFileList_Clear();

        for (int i = 0; i < filesList.Count; i++) {
            this.LogSystem.Log(filesList[i]);
        }

        StartCoroutine(this.bedManager.DeleteAnnotationData(filesList));
        // The species count is the number of organism keys in the model database, not a count of
        // files.
        this.LogSystem.Log($"Species Count : {this.modelDB.database.Keys.Count}");
        this.LogSystem.Log($"Delete Files Count : {filesList.Count}");
    }

    /// <summary>
    /// Same layout as the gene clear list, but per cell type under
    /// Org/GS/Cells/&lt;cell&gt;/Annotations. The path includes the cell name, so each folder is
    /// visited once and no duplicate check is needed.
    /// </summary>
    public List<string> GetAnnotationsFileList_Clear() {
        List<string> list = new List<string>();

        foreach (string orgName in this.modelDB.database.Keys) {
            foreach (string gsName in this.modelDB.database[orgName].genomeSets.Keys) {
                foreach (string cName in this.modelDB.database[orgName].genomeSets[gsName].cellTypes.Keys) {

                    string folder = this.databaseDirectory + "/" + orgName + "/" + gsName + "/Cells/" + cName + "/" + "Annotations";
                    if (Directory.Exists(folder)) {
                        foreach (string directory in Directory.GetDirectories(folder)) {
                            foreach (string file in Directory.GetFiles(directory)) {

                                list.Add(file);
                            }

                            list.Add(directory);
                        }
                    }
                }
            }
        }

        return list;
    }

    public void Annotations_Load() {
        this.LogSystem.Log("<b>[annotations_load]</b>");

        this.ListenersDict["AnnotationsLoad"] = true;
        this.ProgressBarElement.isUpdating = true;

        List<string> filesList = this.GetAnnotationsFileList_Load();
        StartCoroutine(this.bedManager.ManageAnnotationDataNewVer4(filesList));
    }

    /// <summary>
    /// Returns the .bed files directly in each cell type's Annotations folder, skipping names that
    /// begin with "._". No duplicate check is needed, because each cell type has its own folder.
    /// </summary>
    public List<string> GetAnnotationsFileList_Load() {
        List<string> list = new List<string>();

        foreach (string orgName in this.modelDB.database.Keys) {
            foreach (string gsName in this.modelDB.database[orgName].genomeSets.Keys) {
                foreach (string cName in this.modelDB.database[orgName].genomeSets[gsName].cellTypes.Keys) {
                    string folder = this.databaseDirectory + "/" + orgName + "/" + gsName + "/Cells/" + cName + "/" + "Annotations";
                    this.LogSystem.Log("<color=#000000><b>" + folder + "</b></color>");

                    if (Directory.Exists(folder)) {
                        foreach (string file in Directory.GetFiles(folder)) {
                            // A ".bed" extension means the file name has at least four characters,
                            // so Substring(0, 2) stays in range.
                            if (Path.GetExtension(file) == ".bed" && Path.GetFileName(file).Substring(0, 2) != "._") {
                                list.Add(file);
                                this.LogSystem.Log(file);
                            }
                        }
                    }
                }
            }
        }

        return list;
    }

    #endregion



    #region AllData -- Events



    public void AllData_Clear() {
        this.LogSystem.Log("<b>[alldata_clear]</b>");
        StartCoroutine(this.AllData_Clear_enum());
    }

    /// <summary>
    /// Clears annotations before genes, the reverse of ClearAndLoadAll_enum's order. Every step
    /// waits on the same isUpdating flag, so whichever job clears it releases the wait.
    /// </summary>
    public IEnumerator AllData_Clear_enum() {
        this.Annotations_Clear();

        while (this.ProgressBarElement.isUpdating) {
            yield return null;
        }

        yield return new WaitForSeconds(2f);
        this.ProgressBarElement.ResetLoading();

        this.Genes_Clear();

        while (this.ProgressBarElement.isUpdating) {
            yield return null;
        }

        yield return new WaitForSeconds(2f);

        this.RunEndProcess(force: true);
    }

    public void AllData_Load() {
        this.LogSystem.Log("<b>[alldata_load]</b>");
        StartCoroutine(this.AllData_Load_enum());
    }

    /// <summary>
    /// Loads annotations first and genes second, with the same two-second pause and ResetLoading
    /// between them.
    /// </summary>
    public IEnumerator AllData_Load_enum() {
        this.Annotations_Load();

        while (this.ProgressBarElement.isUpdating) {
            yield return null;
        }

        yield return new WaitForSeconds(2f);
        this.ProgressBarElement.ResetLoading();

        this.Genes_Load();

        while (this.ProgressBarElement.isUpdating) {
            yield return null;
        }

        yield return new WaitForSeconds(2f);
        this.RunEndProcess(force: true);
    }

    public void AllData_ClearLoad() {
        this.LogSystem.Log("<b>[alldata_clearload]</b>");
        StartCoroutine(this.ClearAndLoadAll_enum());
    }

    /// <summary>
    /// Runs all four jobs in order: gene clear, annotation clear, gene load, annotation load. After
    /// the last step there is no two-second pause and no ResetLoading, so RunEndProcess follows as
    /// soon as the annotation load listener clears isUpdating.
    /// </summary>
    public IEnumerator ClearAndLoadAll_enum() {
        this.Genes_Clear();

        while (this.ProgressBarElement.isUpdating) {
            yield return null;
        }

        yield return new WaitForSeconds(2f);
        this.ProgressBarElement.ResetLoading();

        this.Annotations_Clear();

        while (this.ProgressBarElement.isUpdating) {
            yield return null;
        }

        yield return new WaitForSeconds(2f);
        this.ProgressBarElement.ResetLoading();

        this.Genes_Load();

        while (this.ProgressBarElement.isUpdating) {
            yield return null;
        }

        yield return new WaitForSeconds(2f);
        this.ProgressBarElement.ResetLoading();

        this.Annotations_Load();

        while (this.ProgressBarElement.isUpdating) {
            yield return null;
        }

        this.RunEndProcess(force: true);
    }

    #endregion

}
