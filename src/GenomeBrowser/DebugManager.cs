/*
 * Provides an in-game debug panel that writes to a TextMeshPro label, shown or hidden with the F1
 * key, plus public methods that query or change the viewer's state through the
 * GenomeManager.Instance singleton and its sub-managers and report the result on that panel.
 * Nearly every reporting method builds its block by prepending lines to debugText.text, so the
 * newest block sits at the top and each block's lines read in reverse of the order they are
 * written. DebugText is the one writer that appends at the bottom, with an optional timestamp.
 * Setters change a selection on GB_ManageModelData first and then read the stored value back for
 * display. Methods ending in _test write to the Unity console instead of the panel, and
 * SetCurrentAnnotation runs two annotation steps two seconds apart through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

namespace GenomeBrowser
{
    /// <summary>
    /// A MonoBehaviour, so it lives on a GameObject and gets Update calls and coroutine support
    /// from Unity. Its three public fields are dereferenced without checks, so each must be
    /// assigned in the Inspector before any method that uses it runs. All other state it reads or
    /// changes belongs to GenomeManager.Instance; this class keeps none of its own.
    /// </summary>
    public class DebugManager : MonoBehaviour
    {
        /// <summary>
        /// Label that holds the whole log; every method here reads its current text and writes a
        /// new string back to it.
        /// </summary>
        public TextMeshProUGUI debugText;
		/// <summary>
		/// Panel root whose active flag the F1 check flips; hiding it leaves debugText's contents
		/// as they are.
		/// </summary>
		public GameObject DebugCanvas;
		/// <summary>
		/// Parent object whose direct child count TotalModelsEnabled reports.
		/// </summary>
		public GameObject ModelVisuals;

		void Awake()
        {

        }

        /// <summary>
        /// Runs once per rendered frame, which is what lets the F1 key be noticed on the exact
        /// frame it is pressed.
        /// </summary>
        void Update()
        {
            // Input.GetKeyDown is true only on the frame the key goes down, so holding F1 toggles
            // the panel once rather than every frame.
            EnableDebugKeyCheck();
        }

        /// <summary>
        /// Appends one line at the end of the log, unlike the other reporting methods, which
        /// prepend. With the timestamp on, a call with "done" adds a newline, then " [ &lt;time&gt;
        /// ] ", a space and "done"; with it off, the empty stamp still leaves a single space before
        /// the message.
        /// </summary>
        public void DebugText(string txt, bool enableTimestamp = true)
        {
            DateTime currentDateTime = DateTime.Now;
            // DateTime.Now.ToString() formats local time with the current culture's default
            // pattern, so the stamp's layout depends on the machine's regional settings.
            string timeStamp = enableTimestamp ? " [ " + currentDateTime.ToString() + " ] " : "";
            // Every call adds a leading newline, so the first call on an empty label leaves a
            // blank first line.
            debugText.text += "\n" + timeStamp + " " + txt;
        }

        /// <summary>
        /// Empties the whole log, including blocks written by both the prepending methods and
        /// DebugText.
        /// </summary>
        public void CearText()
        {
            debugText.text = "";
        }

        /// <summary>
        /// Toggles the panel: it shows the canvas when it is hidden and hides it when it is shown.
        /// </summary>
        private void EnableDebugKeyCheck()
        {
            if (Input.GetKeyDown(KeyCode.F1))
            {
                // activeSelf reads this object's own flag, not whether its parents are active, so
                // the toggle follows the canvas's own state alone.
                if (!DebugCanvas.activeSelf)
                {
                    DebugCanvas.SetActive(true);
                    // Returning here keeps the same key press from falling through to the hide
                    // call below and undoing the show it just did.
                    return;
                }
                DebugCanvas.SetActive(false);
            }
        }

        /// <summary>
        /// SceneManager.LoadScene with a name loads that scene in single mode by default, which
        /// unloads the current scene, this panel's scene included unless its object is kept across
        /// loads.
        /// </summary>
        public void LoadLevel(string lvl)
        {
            SceneManager.LoadScene(lvl);
        }

        /// <summary>
        /// Copies the full log to the system clipboard. Rich text tags such as &lt;b&gt; in the
        /// label are copied as literal text.
        /// </summary>
        public void CopyToClipboard()
        {
            string txt = debugText.text;
            // UnityEngine.TextEditor is used only as a carrier: SelectAll marks its entire text
            // and Copy then places the selection on the system clipboard.
            TextEditor te = new TextEditor();
            te.text = txt;
            te.SelectAll();
            te.Copy();
        }


        /*
        * ------------------------------------------------------------------------------------
        * SETTERS
        * ------------------------------------------------------------------------------------
        */
        public void SetCurrentSpecies(string species)
        {
            // Each setter prepends its block in four steps. Tracing the writes, the divider goes
            // in first, then the heading, then the value line, then a second divider, so the panel
            // shows top to bottom: divider, value, heading, divider, above all older output.
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>SET SPECIES</b>" + "\n" + debugText.text;
            // The selection change happens before the read-back below, so the log shows the
            // species as stored after the call.
            GenomeManager.Instance.GB_ManageModelData.SetSpecies(species);
            // currentSpecies is read back rather than echoing the argument, so the value shown is
            // whatever SetSpecies actually kept.
            string si = GenomeManager.Instance.GB_ManageModelData.currentSpecies;
            debugText.text = "current species set : " + si + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Same four-step prepended block as SetCurrentSpecies, applied to the genome set
        /// selection.
        /// </summary>
        public void SetCurrentGenomeSet(string genomeSet)
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>SET GENOME SET</b>" + "\n" + debugText.text;
            GenomeManager.Instance.GB_ManageModelData.SetGenomeSet(genomeSet);
            // Shows the stored genome set after SetGenomeSet, not the string that was passed in.
            string si = GenomeManager.Instance.GB_ManageModelData.currentGenomeSet;
            debugText.text = "current genome set set : " + si + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Same prepended block pattern, applied to the cell type selection.
        /// </summary>
        public void SetCurrentCellType(string cellType)
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>SET CELL TYPE</b>" + "\n" + debugText.text;
            GenomeManager.Instance.GB_ManageModelData.SetCellType(cellType);
            // Shows the stored cell type after SetCellType, not the argument.
            string si = GenomeManager.Instance.GB_ManageModelData.currentCellType;
            debugText.text = "current cell type : " + si + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Same prepended block pattern, applied to the model set selection.
        /// </summary>
        public void SetCurrentModelSet(string modelSet)
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>SET MODEL SET</b>" + "\n" + debugText.text;
            GenomeManager.Instance.GB_ManageModelData.SetModelSet(modelSet);
            // Shows the stored model set after SetModelSet, not the argument.
            string si = GenomeManager.Instance.GB_ManageModelData.currentModelSet;
            debugText.text = "current model set : " + si + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Differs from the other setters by calling SetCurrentModel after storing the chromosome.
        /// </summary>
        public void SetCurrentChromosome(string chromosome)
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>SET CHROMOSOME</b>" + "\n" + debugText.text;
            GenomeManager.Instance.GB_ManageModelData.SetChromosome(chromosome);
            // Called after SetChromosome so the model is set once the chromosome selection is
            // already in place.
            GenomeManager.Instance.GB_ManageModelData.SetCurrentModel();
            // The chromosome is read back after both calls, so the log reflects the state left by
            // SetCurrentModel as well.
            string si = GenomeManager.Instance.GB_ManageModelData.currentChromosome;
            debugText.text = "current chromosome : " + si + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Asks GB_ManageModelData to render with the current selections and logs that the request
        /// was made. The block does not wait for or report the rendering result.
        /// </summary>
        public void RenderModel()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>RENDER MODEL (WITH SELECTED SETTINGS)</b>" + "\n" + debugText.text;
            GenomeManager.Instance.GB_ManageModelData.AskForRendering();
            // No newline follows "rendering...", so this text is joined to the start of the
            // heading line prepended just before it.
            debugText.text = "rendering..." + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }


        /*
        * ------------------------------------------------------------------------------------
        * GETTERS
        * ------------------------------------------------------------------------------------
        */
        public void GetCurrentSpecies()
        {
            // Getters use the same prepended block pattern as the setters but only read state. The
            // value line is prepended after the heading, so it shows above the heading.
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT SPECIES</b>" + "\n" + debugText.text;
            string species = GenomeManager.Instance.GB_ManageModelData.currentSpecies;
            debugText.text = species + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Reports currentGenomeSet with the same prepended block layout.
        /// </summary>
        public void GetCurrentGenomeSet()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT GENOME SET</b>" + "\n" + debugText.text;
            string genomeSet = GenomeManager.Instance.GB_ManageModelData.currentGenomeSet;
            debugText.text = genomeSet + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Reports currentCellType with the same prepended block layout.
        /// </summary>
        public void GetCurrentCellType()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT CELL TYPE</b>" + "\n" + debugText.text;
            string cellType = GenomeManager.Instance.GB_ManageModelData.currentCellType;
            debugText.text = cellType + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Reports currentModelSet with the same prepended block layout.
        /// </summary>
        public void GetCurrentModelSet()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT MODEL SET</b>" + "\n" + debugText.text;
            string modelSet = GenomeManager.Instance.GB_ManageModelData.currentModelSet;
            debugText.text = modelSet + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Reports currentChromosome with the same prepended block layout.
        /// </summary>
        public void GetCurrentChromosome()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT CHROMOSOME</b>" + "\n" + debugText.text;
            string chromo = GenomeManager.Instance.GB_ManageModelData.currentChromosome;
            debugText.text = chromo + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Reports whether GeneVisuals has genes enabled and, when it does, the source it loaded
        /// them from.
        /// </summary>
        public void GetCurrentGeneActiveStatus()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT GENE ACTIVE STATUS</b>" + "\n" + debugText.text;
            if(GenomeManager.Instance.GeneVisuals.genesEnabled == true)
            {
                debugText.text = "true\n" + debugText.text;
                // Prepended after "true", so on screen the "filepath:" line and the source path
                // sit above the "true" line.
                debugText.text = "filepath: \n" + GenomeManager.Instance.GeneVisuals.currentGeneSource + "\n" + debugText.text;
            }
            else
            {
                debugText.text = "false\n" + debugText.text;
            }
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Lists what GetAnnotations returns for the current selection.
        /// </summary>
        public void GetCurrentCompatibleAnnotations()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT COMPATIBLE ANNOTATIONS</b>" + "\n" + debugText.text;
            List<string> annotations = GenomeManager.Instance.GB_ManageModelData.GetAnnotations();
            // Each item is prepended in turn, so the list shows in reverse: for ["a", "b", "c"]
            // the panel reads c, b, a from the top. An empty list leaves just the heading between
            // the two dividers.
            for (int k = 0; k < annotations.Count; k++)
            {
                debugText.text = annotations[k] + "\n" + debugText.text;
            }
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Same output as GetCurrentCompatibleAnnotations: same heading, same GetAnnotations source
        /// and same reversed listing.
        /// </summary>
        public void GetCurrentActiveAnnotations()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT COMPATIBLE ANNOTATIONS</b>" + "\n" + debugText.text;
            List<string> annotations = GenomeManager.Instance.GB_ManageModelData.GetAnnotations();
            for (int k = 0; k < annotations.Count; k++)
            {
                debugText.text = annotations[k] + "\n" + debugText.text;
            }
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Counts genome sets for the species currently stored on GB_ManageModelData, not for a
        /// species passed in.
        /// </summary>
        public void GetNumberOfGenomeSets()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>GET NUMBER OF GENOME SETS</b>" + "\n" + debugText.text;
            string species = GenomeManager.Instance.GB_ManageModelData.currentSpecies;
            int count = GenomeManager.Instance.GB_ManageModelData.GetNumberOfGenomeSets(species);
            // The int is joined to the string here, so it appears as its decimal text on its own
            // line.
            debugText.text = count + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Reports the file name of modelDataManager.currentModel. This read goes through
        /// modelDataManager rather than GB_ManageModelData.
        /// </summary>
        public void GetCurrentModelFile()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>SET CHROMOSOME</b>" + "\n" + debugText.text;
            string si = GenomeManager.Instance.modelDataManager.currentModel.file;
            debugText.text = "current model file : " + si + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Lists every species from GetSpecies, prepended so the last species returned shows at the
        /// top.
        /// </summary>
        public void GetAllSpecies()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>ALL SPECIES</b>" + "\n" + debugText.text;
            List<string> species = GenomeManager.Instance.GB_ManageModelData.GetSpecies();
            for (int k = 0; k < species.Count; k++)
            {
                debugText.text = species[k] + "\n" + debugText.text;
            }
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Lists every genome set from GetGenomeSets in the same reversed, prepended order.
        /// </summary>
        public void GetAllGenomeSets()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>ALL GENOME SETS</b>" + "\n" + debugText.text;
            List<string> gS = GenomeManager.Instance.GB_ManageModelData.GetGenomeSets();
            for (int k = 0; k < gS.Count; k++)
            {
                debugText.text = gS[k] + "\n" + debugText.text;
            }
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Console-only check: prints the key that AnnotationVisuals currently reports, through
        /// MonoBehaviour.print.
        /// </summary>
        public void GetCurrentKey_test()
        {
            print("KEY :: " + GenomeManager.Instance.AnnotationVisuals.GetCurrentKey());
        }

        /// <summary>
        /// Reads the current key from AnnotationVisuals and then uses it to index the color table
        /// of GV_FileSystemAnnotation, linking the two components' state in one lookup.
        /// </summary>
        public void GetColorByKey_test()
        {
            string key = GenomeManager.Instance.AnnotationVisuals.GetCurrentKey();
            Color c = GenomeManager.Instance.GV_FileSystemAnnotation.annotationColors[key];
            print("COLOR :: " + c);
        }

        /// <summary>
        /// Prints each key in GV_FileSystemAnnotation's color table together with its color, two
        /// console lines per entry.
        /// </summary>
        public void GetAllColorKeys_test()
        {
            foreach (var kvp in GenomeManager.Instance.GV_FileSystemAnnotation.annotationColors)
            {
                print("KEY ::: " + kvp.Key);
                print("COLOR ::: " + GenomeManager.Instance.GV_FileSystemAnnotation.annotationColors[kvp.Key]);
            }
        }

        /// <summary>
        /// Same console dump as GetAllColorKeys_test, but over the annoColors table held by
        /// AnnotationVisuals, so the two tables can be compared.
        /// </summary>
        public void GetAllColorKeysInAV_test()
        {
            foreach (var kvp in GenomeManager.Instance.AnnotationVisuals.annoColors)
            {
                print("KEY ::: " + kvp.Key);
                print("COLOR ::: " + GenomeManager.Instance.AnnotationVisuals.annoColors[kvp.Key]);
            }
        }

        /// <summary>
        /// Dumps three pieces of AnnotationVisuals state into one block: the current source file,
        /// the enabled annotation list, and the keys of StagedProps. Because of prepending, the key
        /// lines end up at the top and the source file line at the bottom.
        /// </summary>
        public void GetAnnotationInfo()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>GET ANNOTATION PATH</b>" + "\n" + debugText.text;
            string path = GenomeManager.Instance.AnnotationVisuals.currentAnnotationSourceFile;
            debugText.text = "currentAnnotationSourceFile : " + path + "\n" + debugText.text;

            // Short separator that sits between the source file line and the list entries once the
            // block is complete.
            debugText.text = "-----\n" + debugText.text;
            for (int i = 0; i < GenomeManager.Instance.AnnotationVisuals.enabledAnnotations.Count; i++)
            {
                debugText.text = "enabledAnnotations : " + GenomeManager.Instance.AnnotationVisuals.enabledAnnotations[i] + "\n" + debugText.text;
            }

            // Only the keys are written; the staged values themselves are not shown.
            foreach (var kvp in GenomeManager.Instance.AnnotationVisuals.StagedProps)
            {
                debugText.text = "key : " + kvp.Key + "\n" + debugText.text;
            }

            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        public void GetAnnotationsOfModels()
        {

        }

        /// <summary>
        /// Shows two enabled-annotation lists one after the other: the list held on GenomeManager
        /// and the list held on AnnotationVisuals. This makes any difference between the two lists
        /// visible.
        /// </summary>
        public void GetActiveAnnotationsOfModels()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>ANNOTATIONS ACTIVE</b>" + "\n" + debugText.text;
            List<string> annotationsEnabled = GenomeManager.Instance.enabledAnnotations;
            for (int i = 0; i < annotationsEnabled.Count; i++)
            {
                debugText.text = annotationsEnabled[i] + "\n" + debugText.text;
            }

            // Separator between the two lists. Because of prepending, the AnnotationVisuals
            // entries appear above it and the GenomeManager entries below it.
            debugText.text = "-----\n" + debugText.text;
            List<string> annotationsEnabled2 = GenomeManager.Instance.AnnotationVisuals.enabledAnnotations;
            for (int i = 0; i < annotationsEnabled2.Count; i++)
            {
                debugText.text = annotationsEnabled2[i] + "\n" + debugText.text;
            }

            debugText.text = "--------------------------------------------------\n" + debugText.text;

        }

        /// <summary>
        /// Writes only a heading between two dividers; no data is read.
        /// </summary>
        public void GetCurrentAnnotationDataPath()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT ANNOTATION DATA PATH</b>" + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Heading and dividers only; no data is read.
        /// </summary>
        public void GetCurrentAnnotationMainFile()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT ANNOTATION MAIN FILE</b>" + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Heading and dividers only; no data is read.
        /// </summary>
        public void GetCurrentAnnotationSubFile()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT ANNOTATION SUB FILE</b>" + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
       }

        /// <summary>
        /// Heading and dividers only; no data is read.
        /// </summary>
        public void GetCurrentAnnotation2()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT ANNOTATION 2</b>" + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Heading and dividers only. GetAnnotationInfo is the method that prints the StagedProps
        /// keys.
        /// </summary>
        public void GetStagedProps()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>STAGED PROPS</b>" + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Lists every key and color pair from GV_FileSystemAnnotation's color table, one line per
        /// pair. A Color is joined to the string using its own ToString text, which gives the RGBA
        /// components.
        /// </summary>
        public void GetAnnotationsKeyColor()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>ANNOTATIONS COLOR</b>\n" + debugText.text;
            string currentModelFileName = GenomeManager.Instance.modelDataManager.currentModel.file;
            GV_Model GVModel = GenomeManager.Instance.database.GetModel(currentModelFileName);
            foreach (var kvp in GenomeManager.Instance.GV_FileSystemAnnotation.annotationColors)
            {
                debugText.text = "key: " + kvp.Key + " | color: " + GenomeManager.Instance.GV_FileSystemAnnotation.annotationColors[kvp.Key] + "\n" + debugText.text;
            }
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Builds two labelled sub-lists inside one block: the entries of the
        /// GV_FileSystemAnnotation component's disabled collection, then AnnotationVisuals' enabled
        /// annotations.
        /// </summary>
        public void GetActiveAnnotations()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>ACTIVE ANNOTATIONS</b>\n" + debugText.text;

            debugText.text = "<b>fileSystemAnnotation:</b>\n" + debugText.text;
            // GetComponent is called again on every check and every element read, so the component
            // is looked up on each loop step.
            for (int k = 0; k < GenomeManager.Instance.AnnotationVisuals.fileSystemAnnotation.GetComponent<GV_FileSystemAnnotation>().disabled.Count; k++)
            {
                // Entries are read as object and joined to the string with their own ToString
                // text.
                object e = GenomeManager.Instance.AnnotationVisuals.fileSystemAnnotation.GetComponent<GV_FileSystemAnnotation>().disabled[k];
                debugText.text = "--| " + e + "\n" + debugText.text;
            }
            debugText.text = "----------\n" + debugText.text;

            debugText.text = "<b>enabledAnnotations:</b>\n" + debugText.text;
            for (int k = 0; k < GenomeManager.Instance.AnnotationVisuals.enabledAnnotations.Count; k++)
            {
                string e = GenomeManager.Instance.AnnotationVisuals.enabledAnnotations[k];
                debugText.text = "--| " + e + "\n" + debugText.text;
            }
            debugText.text = "----------\n" + debugText.text;

            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Runs the two annotation steps with a two-second pause before each, so step 1 starts two
        /// seconds after the coroutine begins and step 2 starts two seconds after step 1 ends.
        /// WaitForSeconds uses scaled time, so a time scale of zero stalls the sequence.
        /// </summary>
        public IEnumerator SetCurrentAnnotation_enum2()
        {
            yield return new WaitForSeconds(2f);
            SetCurrentAnnotation_1();
            yield return new WaitForSeconds(2f);
            SetCurrentAnnotation_2();
        }

        /// <summary>
        /// Starts the timed sequence on this component and returns at once. Unity stops the
        /// coroutine if this GameObject is deactivated or destroyed before the sequence finishes.
        /// </summary>
        public void SetCurrentAnnotation()
        {
            StartCoroutine(SetCurrentAnnotation_enum2());
        }

        /// <summary>
        /// Selects the annotation by its fixed name, resolves the matching item, and refreshes the
        /// annotation folder. It then queries GV_FileSystemAnnotation, and the only action it can
        /// take is fetching a color when the file is not enabled now but has been enabled before.
        /// </summary>
        public void SetCurrentAnnotation_1()
        {
            string annotationName = "CpGIslandsUcsc";
            GenomeManager.Instance.GB_ManageModelData.SetAnnotation(annotationName);
            // Must follow SetAnnotation so the item is resolved for the name just set; combineKey
            // below reads currentAnnotationItem.file from it.
            GenomeManager.Instance.GB_ManageModelData.SetCurrentAnnotationItem();

            string currentModelF = GenomeManager.Instance.enabledModel;
            // Joins the annotation file and the enabled model with "+": a file "a.bed" with model
            // "m1" gives "a.bed+m1". This composite key is what GetColor receives below.
            string combineKey = GenomeManager.Instance.GB_ManageModelData.currentAnnotationItem.file + "+" + currentModelF;

            Color dColor = GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.defaultColor;

            // Refreshes the folder before reading modelDataManager's current item and the key4
            // value, so those reads follow the selection made above.
            GenomeManager.Instance.AnnotationVisuals.UpdateAnnotationFolder();
            string currentFile = GenomeManager.Instance.modelDataManager.currentAnnotationItem.file;
            string key4 = GenomeManager.Instance.GV_FileSystemAnnotation.GetCurrentAnnotationKey4();
            bool fileEnabled = GenomeManager.Instance.GV_FileSystemAnnotation.IsAnnotationFileEnabled(currentFile);
            bool fileEverEnabled = GenomeManager.Instance.GV_FileSystemAnnotation.IsAnnotationFileEverEnabled(key4);

            // If the file is enabled now, only a console message is printed. If it was never
            // enabled, nothing further happens.
            if (fileEnabled)
            {
                print("GB_ButtonManager : Annotation has been activated before 111");
            }
            else
            {
                if (fileEverEnabled)
                {
                    // Reached only when the file is not enabled now but
                    // IsAnnotationFileEverEnabled is true for key4.
                    GenomeManager.Instance.AnnotationVisuals.GetColor(combineKey);
                }
            }
        }

        /// <summary>
        /// Writes one fixed annotation file path into GB_ManageModelData's current item and into
        /// AnnotationVisuals' source file, and writes the file's parent directory into
        /// AnnotationVisuals' folder. It then selects the annotation by name.
        /// </summary>
        public void SetCurrentAnnotation_2()
        {
            string annotationName = "CpGIslandsUcsc";
            string test_filepath = "/Users/vallenix/Library/Application Support/IxriLix/3DGV - 3D Genome Viewer/Genome Database/Human/GRCh38/Cells/GM06990/Annotations/CpGIslandsUcsc.bed";
            // Directory.GetParent works on the path string alone, so it yields the containing
            // directory's full path whether or not the file exists.
            string directory_filepath = Directory.GetParent(test_filepath).FullName;
            GenomeManager.Instance.GB_ManageModelData.currentAnnotationItem.file = test_filepath;
            GenomeManager.Instance.AnnotationVisuals.currentAnnotationSourceFile = test_filepath;
            GenomeManager.Instance.AnnotationVisuals.currentAnnotationFolder = directory_filepath;

            // The path fields are written before the selection calls, so the selection runs with
            // those paths already in place.
            GenomeManager.Instance.GB_ManageModelData.SetAnnotation(annotationName);
            GenomeManager.Instance.GB_ManageModelData.SetCurrentAnnotationItem();
        }

        /// <summary>
        /// Third step, run on its own: switches AnnotationVisuals on, with no selection or path
        /// changes.
        /// </summary>
        public void SetCurrentAnnotation_3()
        {
            GenomeManager.Instance.AnnotationVisuals.ToggleOn();
        }

        /// <summary>
        /// Folds the step 1 selection and queries, a three-second wait, the step 2 path writes and
        /// reselection, and a final ToggleOn into one private coroutine.
        /// </summary>
        IEnumerator SetCurrentAnnotation_enum()
        {
            string annotationName = "CpGIslandsUcsc";
            GenomeManager.Instance.GB_ManageModelData.SetAnnotation(annotationName);
            GenomeManager.Instance.GB_ManageModelData.SetCurrentAnnotationItem();

            string currentModelF = GenomeManager.Instance.enabledModel;
            string combineKey = GenomeManager.Instance.GB_ManageModelData.currentAnnotationItem.file + "+" + currentModelF;
            // Prints the composite file+model key to the console before the wait, so it reflects
            // the selection made before any path writes.
            print("combineKey ::: " + combineKey);

            Color dColor = GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.defaultColor;

            GenomeManager.Instance.AnnotationVisuals.UpdateAnnotationFolder();
            string currentFile = GenomeManager.Instance.modelDataManager.currentAnnotationItem.file;
            string key4 = GenomeManager.Instance.GV_FileSystemAnnotation.GetCurrentAnnotationKey4();
            bool fileEnabled = GenomeManager.Instance.GV_FileSystemAnnotation.IsAnnotationFileEnabled(currentFile);
            bool fileEverEnabled = GenomeManager.Instance.GV_FileSystemAnnotation.IsAnnotationFileEverEnabled(key4);

            // Everything after this line runs three seconds later, once the selection made above
            // has been processed.
            yield return new WaitForSeconds(3f);

            string test_filepath = "/Users/vallenix/Library/Application Support/IxriLix/3DGV - 3D Genome Viewer/Genome Database/Human/GRCh38/Cells/GM06990/Annotations/CpGIslandsUcsc.bed";
            string directory_filepath = Directory.GetParent(test_filepath).FullName;
            GenomeManager.Instance.GB_ManageModelData.currentAnnotationItem.file = test_filepath;
            GenomeManager.Instance.AnnotationVisuals.currentAnnotationSourceFile = test_filepath;
            GenomeManager.Instance.AnnotationVisuals.currentAnnotationFolder = directory_filepath;

            // The opening divider and heading are written after the wait, and the closing divider
            // only after ToggleOn, so the block brackets the reselection and toggle calls.
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CURRENT ANNOTATION SUB FILE</b>" + "\n" + debugText.text;

            GenomeManager.Instance.GB_ManageModelData.SetAnnotation(annotationName);
            GenomeManager.Instance.GB_ManageModelData.SetCurrentAnnotationItem();
            // Toggles annotations on only after the path fields and the selection have been set
            // again.
            GenomeManager.Instance.AnnotationVisuals.ToggleOn();

            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Heading and value are prepended as one string, so unlike the setters the heading here
        /// stays above its value. GenomeOffset is shown using its own ToString text.
        /// </summary>
        public void GetGenomeOffset()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>GENOME OFFSET</b>" + "\n" + GenomeManager.Instance.GenomeOffset + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }


        /// <summary>
        /// Reports GenomeScale with the same one-string layout, heading above value.
        /// </summary>
        public void GetGenomeScale()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>GENOME SCALE</b>" + "\n" + GenomeManager.Instance.GenomeScale + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Reports the world position of CenterTargetObject's transform. Vector3's ToString rounds
        /// components to a few decimals, so small differences may not show.
        /// </summary>
        public void GetTargetPlaceholder()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>TARGET PLACEHOLDER</b>" + "\n" + GenomeManager.Instance.CenterTargetObject.transform.position + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Reports the current model's file name with the heading above the value.
        /// </summary>
        public void GetModelName()
        {
            string fileName = GenomeManager.Instance.modelDataManager.currentModel.file;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>MODEL NAME</b>" + "\n" + fileName + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Looks up the loaded model in the database by the current model file name and reports how
        /// many points it holds.
        /// </summary>
        public void GetModelPoints()
        {
            string currentModelFileName = GenomeManager.Instance.modelDataManager.currentModel.file;
            GV_Model GVModel = GenomeManager.Instance.database.GetModel(currentModelFileName);

            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>MODEL POINTS</b>" + "\n" + GVModel.Points.Count + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Renderer.bounds is the world-space axis-aligned box around the model, so this center
        /// moves with the object's transform and differs from its pivot when the mesh is
        /// off-center. The call needs a Renderer on currentModelObj itself.
        /// </summary>
        public void GetModelCenter()
        {
            Vector3 c = GenomeManager.Instance.currentModelObj.GetComponent<Renderer>().bounds.center;

            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>MODEL CENTER</b>" + "\n" + c + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Sums the straight-line distances between consecutive points along the chain, then
        /// divides the sum by the number of points. For points at 0, 1 and 3 on one axis, the total
        /// is 1 + 2 = 3 and the value shown is 3 / 3 = 1.
        /// </summary>
        public void GetChromosomePointsDistanceAverage()
        {
            string currentModelFileName = GenomeManager.Instance.modelDataManager.currentModel.file;
            GV_Model GVModel = GenomeManager.Instance.database.GetModel(currentModelFileName);
            float total = 0;

            // The loop stops at Count - 1 so that i + 1 always indexes an existing point. With
            // zero or one point the loop body never runs.
            for (int i = 0; i < GVModel.Points.Count - 1; i++)
            {
                Vector3 p1 = GVModel.Points[i].Position;
                Vector3 p2 = GVModel.Points[i + 1].Position;
                float dist = Vector3.Distance(p1, p2);
                total += dist;
            }

            // With an empty point list this is 0f / 0, which in float arithmetic gives NaN, and
            // NaN is what gets shown.
            float average = total / GVModel.Points.Count;

            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CHROMOSOME AVERAGE POINTS DISTANCE</b>" + "\n" + average + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Reports the same Points.Count as GetModelPoints, under a chromosome heading.
        /// </summary>
        public void GetChromosomePointsCount()
        {
            string currentModelFileName = GenomeManager.Instance.modelDataManager.currentModel.file;
            GV_Model GVModel = GenomeManager.Instance.database.GetModel(currentModelFileName);

            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CHROMOSOME POINTS COUNT</b>" + "\n" + GVModel.Points.Count + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Counts the children of obj's first child, not of obj itself. Transform.GetChild(0)
        /// throws if obj has no children.
        /// </summary>
        public void GetChildObjectCount(GameObject obj)
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>CHILDREN COUNT</b>" + "\n" + obj.transform.GetChild(0).transform.childCount + "\n" + debugText.text;
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }





        /*
        * ------------------------------------------------------------------------------------
        * GB_DATABASE LOGICS
        * ------------------------------------------------------------------------------------
        */
        public void GB_ModelDatabase__GetSpecies()
        {
            // Reads species straight from modelDatabase, bypassing GB_ManageModelData's own
            // GetSpecies used by GetAllSpecies, so the two results can be compared.
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>ALL SPECIES</b>" + "\n" + debugText.text;
            List<string> species = GenomeManager.Instance.GB_ManageModelData.modelDatabase.GetSpecies();
            for (int k = 0; k < species.Count; k++)
            {
                debugText.text = species[k] + "\n" + debugText.text;
            }
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Dumps every model record as seven labelled lines and a divider. Since each line is
        /// prepended, one record reads divider, chromosome, modelSet, cellType, genomeSet, species,
        /// file, label from the top, and the last model in the list appears first.
        /// </summary>
        public void GB_ModelDatabase__GetModels()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>ALL MODELS</b>" + "\n" + debugText.text;
            List<ModelItem> models = GenomeManager.Instance.GB_ManageModelData.modelDatabase.GetModels();
            for (int m = 0; m < models.Count; m++)
            {
                debugText.text = "label : " + models[m].label + "\n" + debugText.text;
                debugText.text = "file : " + models[m].file + "\n" + debugText.text;
                debugText.text = "species : " + models[m].species + "\n" + debugText.text;
                debugText.text = "genomeSet : " + models[m].genomeSet + "\n" + debugText.text;
                debugText.text = "cellType : " + models[m].cellType + "\n" + debugText.text;
                debugText.text = "modelSet : " + models[m].modelSet + "\n" + debugText.text;
                debugText.text = "chromosome : " + models[m].chromosome + "\n" + debugText.text;
                debugText.text = "--------------------------------------------------\n" + debugText.text;
            }
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Queries one model by a fixed set of five selection values and shows its label and file.
        /// Those values are passed to GetModel in the order species, genome set, cell type, model
        /// set, chromosome.
        /// </summary>
        public void GB_ModelDatabase__GetModel()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>ONE MODEL</b>" + "\n" + debugText.text;

            string species = "Mouse";
            string genomeSet = "GRCm38";
            string cellType = "Neural Progenitor";
            string modelSet = "Neural Progenitor (SuperRec)";
            string chromosome = "9";

            // The result is dereferenced directly below, so the fixed selection has to match a
            // model in the database.
            ModelItem model = GenomeManager.Instance.GB_ManageModelData.modelDatabase.GetModel(species, genomeSet, cellType, modelSet, chromosome);

            debugText.text = "label : " + model.label + "\n" + debugText.text;
            debugText.text = "file : " + model.file + "\n" + debugText.text;

            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        /// <summary>
        /// Resolves the same fixed model as GB_ModelDatabase__GetModel, then lists each compatible
        /// annotation's name, file and chromosome entries, with a divider after each annotation.
        /// </summary>
        public void GB_ModelDatabase__GetCompatibleAnnotations()
        {
            debugText.text = "--------------------------------------------------\n" + debugText.text;
            debugText.text = "<b>ALL MODELS</b>" + "\n" + debugText.text;

            string species = "Mouse";
            string genomeSet = "GRCm38";
            string cellType = "Neural Progenitor";
            string modelSet = "Neural Progenitor (SuperRec)";
            string chromosome = "9";

            ModelItem model = GenomeManager.Instance.GB_ManageModelData.modelDatabase.GetModel(species, genomeSet, cellType, modelSet, chromosome);

            List<AnnotationItem> annotations = GenomeManager.Instance.GB_ManageModelData.modelDatabase.GetCompatibleAnnotations(model);
            for (int i = 0; i < annotations.Count; i++)
            {
                debugText.text = "name : " + annotations[i].name + "\n" + debugText.text;
                debugText.text = "file : " + annotations[i].file + "\n" + debugText.text;
                // Chromosome entries are prepended after the name and file lines, so on screen
                // they sit above those lines for each annotation.
                for (int k = 0; k < annotations[i].chromosomes.Count; k++)
                {
                    debugText.text = "annotation : " + annotations[i].chromosomes[k] + "\n" + debugText.text;
                }

                debugText.text = "--------------------------------------------------\n" + debugText.text;
            }
            debugText.text = "--------------------------------------------------\n" + debugText.text;
        }

        public void GB_ModelDatabase__SaveDatabase()
        {

        }




        /// <summary>
        /// Reports the number of direct children of ModelVisuals; grandchildren are not counted.
        /// The divider and count go in as one prepend, and no closing divider is added.
        /// </summary>
        public void TotalModelsEnabled()
        {
            int count = ModelVisuals.transform.childCount;
            debugText.text = "--------------------------------------------------\nchildCount : " + count + "\n" + debugText.text;
        }

    }
}
