/*
 * Handles clicks on list items in a data-selection UI. Each Set method reads the clicked item's
 * label (Text at child 0, child 1), stores it as the current selection in the shared
 * GB_ManageModelData, then clears and rebuilds the matching panel under "Right (Content)". The
 * selection setters in GB_ManageModelData reset every lower level, so picking a species also
 * clears genome set, cell type, model set, chromosome and annotation. Awake caches the data object
 * and the container, so it must run before any handler. The annotation path also updates the
 * enable/reenable/disable buttons and the colour swatch from GenomeManager state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GB_ButtonManager : MonoBehaviour
{
    public string Button_txt;
    
    private string rightBoard = "Right (Content)";
    private GameObject rightBoardContainer;
    /// <summary>
    /// Maps each panel to its child index under the right board, so the order of those children
    /// must match; for example "chromosome" picks child 4.
    /// </summary>
    private Dictionary<string, int> gIndex = new Dictionary<string, int>()
    {
        {"species", 0},
        {"genomeSet", 1},
        {"cellType", 2},
        {"modelSet", 3},
        {"chromosome", 4},
        {"annotation", 5}
    };
    private GB_ManageModelData data;

    private SoundManager soundManager; 
    private void Awake()
    {
        data = GameObject.Find("FileSystemData").GetComponent<GB_ManageModelData>();
        rightBoardContainer = GameObject.Find(rightBoard);
    }
    public void PlaySound(int clip_id)
    {
        // The SoundManager is looked up on the "MainMenu" object on every call rather than cached.
        soundManager = GameObject.Find("MainMenu").GetComponent<SoundManager>();
        soundManager.play_sound(clip_id);
    }
    public void SetSpecies()
    {
        GB_FileSystemSpecies file = rightBoardContainer.transform.GetChild(gIndex["species"]).GetComponent<GB_FileSystemSpecies>();
        // The label path matches how the list panels build their items: child 0, child 1 of the
        // item holds the Text set to the entry's name.
        string txt = transform.GetChild(0).GetChild(1).GetComponent<Text>().text;

        // Storing the choice before rebuilding lets InitializeScrollContent compare each entry
        // with the new current value and highlight it.
        data.SetSpecies(txt);
        file.ClearScrollContent();
        file.InitializeScrollContent();
    }

    public void SetGenomeSet()
    {
        GB_FileSystemGenomeSet file = rightBoardContainer.transform.GetChild(gIndex["genomeSet"]).GetComponent<GB_FileSystemGenomeSet>();
        string txt = transform.GetChild(0).GetChild(1).GetComponent<Text>().text;

        data.SetGenomeSet(txt);
        file.ClearScrollContent();
        file.InitializeScrollContent();
    }

    public void SetCellType()  
    {
        GB_FileSystemCellType file = rightBoardContainer.transform.GetChild(gIndex["cellType"]).GetComponent<GB_FileSystemCellType>();
        string txt = transform.GetChild(0).GetChild(1).GetComponent<Text>().text;

        data.SetCellType(txt);
        file.ClearScrollContent();
        file.InitializeScrollContent();
    }

    public void SetModelSet()
    {
        GB_FileSystemModelSet file = rightBoardContainer.transform.GetChild(gIndex["modelSet"]).GetComponent<GB_FileSystemModelSet>();
        string txt = transform.GetChild(0).GetChild(1).GetComponent<Text>().text;
        // Keeps the last chosen model-set label readable from outside.
        Button_txt = txt;

        data.SetModelSet(txt);
        file.ClearScrollContent();
        file.InitializeScrollContent();
    }

    /// <summary>
    /// Same steps as SetModelSet, except Button_txt is left unchanged.
    /// </summary>
    public void SetModelSetInfoPanel()
    {
        GB_FileSystemModelSet file = rightBoardContainer.transform.GetChild(gIndex["modelSet"]).GetComponent<GB_FileSystemModelSet>();
        string txt = transform.GetChild(0).GetChild(1).GetComponent<Text>().text;
        data.SetModelSet(txt);
        file.ClearScrollContent();
        file.InitializeScrollContent();
    }

    public void SetChromosome()
    {
        GB_FileSystemChromosome file = rightBoardContainer.transform.GetChild(gIndex["chromosome"]).GetComponent<GB_FileSystemChromosome>();

        // skip if loading is active
        if (GenomeManager.Instance.LoadingManager.IsLoading()) return;

        // Reached only when no loading is in progress; otherwise the current chromosome stays as
        // it was.
        string txt = transform.GetChild(0).GetChild(1).GetComponent<Text>().text;

        data.SetChromosome(txt);
        file.ClearScrollContent();
        file.InitializeScrollContent();
    }

    public void SetCurrentModel()
    {
      // Picks the first model in the current model set whose chromosome equals currentChromosome;
      // if none matches, currentModel keeps its previous value.
      data.SetCurrentModel();
    }

    public void TestEnableAnnotation()
    {
      
    }

    public void SetAnnotation()
    {
        GV_FileSystemAnnotation file = rightBoardContainer.transform.GetChild(gIndex["annotation"]).GetComponent<GV_FileSystemAnnotation>();
        string txt = transform.GetChild(0).GetChild(1).GetComponent<Text>().text;
        data.SetAnnotation(txt);
        // Resolves currentAnnotation by name among the current cell type's annotations. It must
        // run before anything below reads currentAnnotationItem.file.
        data.SetCurrentAnnotationItem();
        file.ClearScrollContent();
        file.InitializeScrollContent();

        // If set, ToggleBottomAnnotaitonMenu to true
        GenomeManager.Instance.GV_FileSystemAnnotation.ToggleBottomAnnotaitonMenu(true);

        // Check as least once 
        SetAnnotationAdvanceButtons();

        // The key is the annotation file, "+", and the enabled model. Here it is only printed.
        string combineKey = GenomeManager.Instance.GB_ManageModelData.currentAnnotationItem.file + "+" + GenomeManager.Instance.enabledModel;
        print("combineKey ::: " + combineKey);

        // Current color of the button swatch
        var defaultColor = GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.defaultColor;
        // The swatch's present colour is kept as the result when the annotation file is already
        // enabled.
        Color currentColor = transform.GetChild(0).GetChild(0).GetComponent<Image>().color;

        // check the annotation file key with current color
        Color fileColor = GenomeManager.Instance.AnnotationVisuals.GetColorByID(transform.GetSiblingIndex());

        // full update the annotation folder for all enabled annotaitons
        GenomeManager.Instance.AnnotationVisuals.UpdateAnnotationFolder();

        string annotationFile = GenomeManager.Instance.modelDataManager.currentAnnotationItem.file;
        string annotationKey_tmp = GenomeManager.Instance.GV_FileSystemAnnotation.GetCurrentAnnotationKey4();

        bool isAnnotationFileEnabled = GenomeManager.Instance.GV_FileSystemAnnotation.IsAnnotationFileEnabled(annotationFile);

        // Check if the annotation has been activated with the current annotation key before
        bool isAnnotationFileEverEnabled_withkey = GenomeManager.Instance.GV_FileSystemAnnotation.IsAnnotationFileEverEnabled(annotationKey_tmp);

        // There are three cases. If the file is enabled now, the swatch colour is kept. If it was
        // enabled before under the current key, the colour stored for that key is used. Otherwise
        // the index-based colour is used.
        if (isAnnotationFileEnabled)
        {
          print("GB_ButtonManager : Annotation has been activated before 111");
        }
        else if(isAnnotationFileEverEnabled_withkey)
        {
          print("GB_ButtonManager : Annotation has been activated before 222");
          print("annotationKey_tmp : " + annotationKey_tmp);
          print("annotationKey_tmp : " + combineKey);
          currentColor = GenomeManager.Instance.GV_FileSystemAnnotation.annotationColors[annotationKey_tmp];
        }
        else
        {
          print("GB_ButtonManager : Annotation has never been activated before 333 :: " + transform.GetSiblingIndex());
          currentColor = fileColor;
        }

        // Whichever colour was chosen is pushed to the colour menu's current-button swatch.
        GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.SetCurrentAnnotationButtonSwatchColor(currentColor);
    }

    /// <summary>
    /// The annotation counts as active when the swatch colour differs from the colour menu's
    /// default. Color equality compares all four components exactly.
    /// </summary>
    private bool IsAnnotationActive()
    {
      Color currentColor = transform.GetChild(0).GetChild(0).GetComponent<Image>().color;
      Color defaultColor = GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.defaultColor;

      if(!Equals(currentColor, defaultColor))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Sets a three-state button group. If the file is enabled now, only Disable is shown. If it
    /// was enabled before, Reenable and Disable are shown. If it was never enabled, only Enable is
    /// shown. It reads currentAnnotationItem, so that item must already be set.
    /// </summary>
    public void SetAnnotationAdvanceButtons()
    {
      string currentAnnotationKey = GenomeManager.Instance.modelDataManager.currentAnnotationItem.file;

      bool annotationFileEnabled = GenomeManager.Instance.GV_FileSystemAnnotation.IsAnnotationFileEnabled(currentAnnotationKey);
      bool annotationFileEverEnabled = GenomeManager.Instance.GV_FileSystemAnnotation.IsAnnotationFileEverEnabled(GenomeManager.Instance.GV_FileSystemAnnotation.GetCurrentAnnotationKey4());

      if(annotationFileEnabled)
      {
        // switch to Disable
        GenomeManager.Instance.GV_FileSystemAnnotation.reenableAnnotation_btn.SetActive(false);
        GenomeManager.Instance.GV_FileSystemAnnotation.enableAnnotation_btn.SetActive(false);
        GenomeManager.Instance.GV_FileSystemAnnotation.disableAnnotation_btn.SetActive(true);
        print("ENABLE - ENABLE BUTTON");
      }
      else if(annotationFileEverEnabled)
      {
        // switch to Reenable
        GenomeManager.Instance.GV_FileSystemAnnotation.reenableAnnotation_btn.SetActive(true);
        GenomeManager.Instance.GV_FileSystemAnnotation.enableAnnotation_btn.SetActive(false);
        GenomeManager.Instance.GV_FileSystemAnnotation.disableAnnotation_btn.SetActive(true);
        print("ENABLE - REENABLE ENABLED");
      }
      else
      {
        // switch to Enable
        GenomeManager.Instance.GV_FileSystemAnnotation.reenableAnnotation_btn.SetActive(false);
        GenomeManager.Instance.GV_FileSystemAnnotation.enableAnnotation_btn.SetActive(true);
        GenomeManager.Instance.GV_FileSystemAnnotation.disableAnnotation_btn.SetActive(false);
        print("ENABLE - DISABLE BUTTON");
      }
    }
}
