/*
 * Drives the annotation tab of the data browser. When enabled, it highlights its tab button and
 * shows one of two panels, depending on whether a chromosome is chosen. If one is, it fills a
 * scroll list with one button per annotation from GB_ManageModelData. Buttons, stored colours and
 * the disabled list all share a key made of the annotation name plus the enabled model, so the
 * same annotation keeps a separate colour per model. Colour changes come in through
 * changeEnabledAnnotationColor and repaint the matching button. The swatch methods push colours to
 * GV_AnnotationColorMenu, and the key and test methods print key variants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GV_FileSystemAnnotation : MonoBehaviour
{
  [Header("Tab Reference")]
  public GameObject annotationButton;
  [Header("Managers")]
  public GB_ManageModelData data;

  [Header("UI Reference")]
  public Text title;
  public Text info;

  [Header("Advance Button Section")]
  public GameObject advancedButtonsContainer;
  public GameObject enableAnnotation_btn;
  public GameObject reenableAnnotation_btn;
  public GameObject disableAnnotation_btn;

  [Header("Color Menu Reference")]
  public GV_AnnotationColorMenu GV_AnnotationColorMenu;
  public GameObject ColorMenuSwatch;

  [Header("Design Reference")]
  public GameObject scrollContent;
  public GameObject annotationPrefab;
  public GameObject panelEnabled;
  public GameObject panelDisabled;

  [Header("Database Section")]
  public Dictionary<string, GameObject> annotations = new Dictionary<string, GameObject>();
  /// <summary>
  /// Colour chosen for each annotation-plus-model key. changeEnabledAnnotationColor sets it, and
  /// InitializeScrollContent reads it to repaint buttons on rebuild.
  /// </summary>
  public Dictionary<string, UnityEngine.Color> annotationColors = new Dictionary<string, UnityEngine.Color>();
  /// <summary>
  /// Keys listed here are not repainted with their stored colour on rebuild. The
  /// IsAnnotationFile...Ever/Now methods report membership in this list.
  /// </summary>
  public ArrayList disabled = new ArrayList();
  public List<GameObject> annotationButtons;
  /// <summary>
  /// Number of highlights applied in the last rebuild; a button that is both the current annotation
  /// and coloured counts twice. Any value above zero shows the bottom menu.
  /// </summary>
  public int currentActiveButtons;

  // Use this for initialization
  void Start()
  {
  }
  // Update is called once per frame
  void Update()
  {
  }

  /// <summary>
  /// Concatenates with no separator, so annotation a.bed and model m1 give a.bedm1.
  /// </summary>
  public string GetCurrentAnnotationKeyModelCombo()
  {
    return GenomeManager.Instance.GB_ManageModelData.currentAnnotation + GenomeManager.Instance.enabledModel;
  }

  void OnDisable()
  {
    // Restores the tab's default gray-on-white look when the panel closes.
    SetTabColor(1);
  }

  public void OnEnable()
  {
    SetTabColor(0);

    // Resets the count and clears old buttons before choosing a panel. The list is rebuilt only
    // when a chromosome is set. The bottom menu stays hidden unless the rebuild highlighted at
    // least one button.
    currentActiveButtons = 0;
    title.text = "Select Data / Annotation";
    ClearScrollContent();
    ToggleBottomAnnotaitonMenu(false);
    EnableCorrectPanel();

    if (sectionOnePassed())
    {
      InitializeScrollContent();
      info.text = data.GetNumberOfAnnotations() + " Annotations available";

      if (currentActiveButtons > 0)
      {
        ToggleBottomAnnotaitonMenu(true);
      }

      SetColorMenuSwatch();
    }

  }

  private void EnableCorrectPanel()
  {
    if (sectionOnePassed())
    {
      panelEnabled.SetActive(true);
      panelDisabled.SetActive(false);
    }
    else
    {
      panelEnabled.SetActive(false);
      panelDisabled.SetActive(true);
    }
  }

  private bool sectionOnePassed()
  {
    // A null or empty chromosome name means nothing is selected yet, so no annotations are listed.
    string chromosome = GenomeManager.Instance.GB_ManageModelData.currentChromosome;
    if (chromosome == null || chromosome == "")
      return false;
    return true;
  }

  void SetTabColor(int id)
  {
    // With id 0 the Animator is turned off so it cannot overwrite the selected colours. Any other
    // id re-enables it and restores the default colours.
    if (id == 0) //activate
    {
      annotationButton.GetComponent<Animator>().enabled = false;
      annotationButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0, 176 / 255f, 255 / 255f); //blue
      annotationButton.transform.GetComponent<Image>().color = new Color(222 / 255f, 242 / 255f, 253 / 255f);
    }
    else //deactivate base default colors
    {
      annotationButton.GetComponent<Animator>().enabled = true;
      annotationButton.transform.GetChild(0).GetComponent<Text>().color = new Color(80 / 255f, 80 / 255f, 80 / 255f); //gray
      annotationButton.transform.GetComponent<Image>().color = Color.white;
      // Turning the object off and on again restarts its Animator from its default state.
      annotationButton.SetActive(false);
      annotationButton.SetActive(true);
    }
  }

  public void ToggleBottomAnnotaitonMenu(bool b)
  {
    advancedButtonsContainer.SetActive(b);
  }

  // Empty the scroll content and reset the array that holds the referece
  // when you switch models
  public void ClearScrollContent()
  {
    // Empty the game object list
    annotationButtons.Clear();

    // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop and
    // every child is visited.
    for (int i = 0; i < scrollContent.transform.childCount; i++)
    {
      Destroy(scrollContent.transform.GetChild(i).gameObject);
    }
  }

  // Create new set of annotation name list when a new model is loaded
  public void InitializeScrollContent()
  {
    currentActiveButtons = 0;
    // Each annotation name gets a button under scrollContent, labelled on child 0's child 1 and
    // named after the annotation.
    foreach (String item in data.GetAnnotations())
    {
      GameObject buttonInstance = Instantiate(annotationPrefab, new Vector3(0, 0, 0.3f), new Quaternion(0, 0, 0, 0), scrollContent.transform);
      // Zeroing localPosition after parenting puts the button at the parent's origin.
      buttonInstance.transform.localPosition = Vector3.zero;
      buttonInstance.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = item;
      annotationButtons.Add(buttonInstance);
      buttonInstance.name = item;
      // The current annotation gets the default blue highlight.
      if (data.currentAnnotation != null && data.currentAnnotation.Equals(item))//keeps current data selected
      {
        ChangeScrollItemColor(buttonInstance);
        currentActiveButtons++;
      }

      string annoModelKey = item + GenomeManager.Instance.enabledModel;
      // A coloured key not in disabled gets its stored colour. This runs after the blue highlight,
      // so the stored colour wins when both apply.
      if (annotationColors.ContainsKey(annoModelKey) &&
           !disabled.Contains(annoModelKey))
      {
        ChangeScrollItemColor(buttonInstance, annotationColors[annoModelKey]);
        currentActiveButtons++;
      }
      annotations[annoModelKey] = buttonInstance;
    }
  }

  public void SetColorMenuSwatch()
  {
    // currentHighlight is never changed in this method, so the button swatch always receives
    // black.
    Color currentHighlight = Color.black;//color not found

    string currentAnnotationKey = GetCurrentAnnotationKey4();
    // The colour is looked up under annotation-plus-model key from GetSelectedAnnotationKey_1.
    Color currentColor = GenomeManager.Instance.AnnotationVisuals.GetColorByKey(currentAnnotationKey);
    GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.UpdateColorSwatch(currentColor);
    GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.SetCurrentAnnotationButtonSwatchColor(currentHighlight);
    print("SET COLOR " + currentHighlight);
    GenomeManager.Instance.DebugManager.DebugText(this.name + ".SetColorMenuSwatch() : " + currentHighlight, true);
  }

  public void SetColorMenuSwatch2()
  {
    Color currentHighlight = Color.black;//color not found
    // Same steps as SetColorMenuSwatch, but the key comes from AnnotationVisuals.GetCurrentKey.
    string combineKey = GetCurrentAnnotationKey3();
    print("combineKey " + combineKey);
    Color currentColor = GenomeManager.Instance.AnnotationVisuals.GetColorByKey(combineKey);

    GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.UpdateColorSwatch(currentColor);
    GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.SetCurrentAnnotationButtonSwatchColor(currentHighlight);
    print("SET COLOR " + currentHighlight);
    GenomeManager.Instance.DebugManager.DebugText(this.name + ".SetColorMenuSwatch() : " + currentHighlight, true);
  }

  //turn scroll item blue and white
  private void ChangeScrollItemColor(GameObject scrollItem)
  {
    // Expects a prefab layout: child 0 holds the Animator, its child 0 is the lamp Image with a
    // fill Image below it, and its child 1 is the label Text. Disabling the Animator keeps it from
    // overriding these colours.
    scrollItem.transform.GetChild(0).gameObject.GetComponent<Animator>().enabled = false;
    GameObject columnLamp = scrollItem.transform.GetChild(0).GetChild(0).gameObject;
    GameObject columnLampColor = scrollItem.transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
    columnLampColor.active = true;
    GameObject buttonLabel = scrollItem.transform.GetChild(0).GetChild(1).gameObject;


    columnLamp.GetComponent<Image>().color = new Color(0 / 255f, 176 / 255f, 255 / 255f);
    columnLampColor.GetComponent<Image>().color = new Color(230 / 255f, 250 / 255f, 255 / 255f);
    buttonLabel.GetComponent<Text>().color = new Color(0 / 255f, 176 / 255f, 255 / 255f);
  }

  /// <summary>
  /// Tints the lamp and label with c, but unlike the one-argument version leaves the fill image's
  /// colour unchanged.
  /// </summary>
  private void ChangeScrollItemColor(GameObject scrollItem, Color c)
  {
    scrollItem.transform.GetChild(0).gameObject.GetComponent<Animator>().enabled = false;
    GameObject columnLamp = scrollItem.transform.GetChild(0).GetChild(0).gameObject;
    GameObject columnLampColor = scrollItem.transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
    columnLampColor.active = true;
    GameObject buttonLabel = scrollItem.transform.GetChild(0).GetChild(1).gameObject;

    columnLamp.GetComponent<Image>().color = c;
    buttonLabel.GetComponent<Text>().color = c;
  }

  public void changeEnabledAnnotationColor(string annotation, Color c)
  {
    // The colour is stored even when the repaint is skipped, so the next rebuild applies it.
    string annoModelKey = annotation + GenomeManager.Instance.enabledModel;
    annotationColors[annoModelKey] = c;
    changeEnabledAnnotationColorButton(annoModelKey, c);
  }

  public void changeEnabledAnnotationColorButton(string annotationModelKey, Color c)
  {
    // Repaints only while the file system section is visible. The dictionary lookup throws
    // KeyNotFoundException if no button was built for this key.
    if (GenomeManager.Instance.Section_FileSystem.gameObject.activeSelf == true)
    {
      GameObject annotationObject = annotations[annotationModelKey];
      annotationObject.transform.GetChild(0).gameObject.GetComponent<Animator>().enabled = false;
      GameObject columnLamp = annotationObject.transform.GetChild(0).GetChild(0).gameObject;
      GameObject columnLampColor = annotationObject.transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
      columnLampColor.active = true;
      GameObject buttonLabel = annotationObject.transform.GetChild(0).GetChild(1).gameObject;


      columnLamp.GetComponent<Image>().color = c;
      buttonLabel.GetComponent<Text>().color = c;
    }
  }

  private string GetCurrentAnnotationModelKey2()
  {
    string model = GenomeManager.Instance.enabledModel;
    string filename = GenomeManager.Instance.modelDataManager.currentAnnotationItem.file;
    // Loads the current annotation file for the enabled model before building the key. The key
    // joins file and model with a plus sign, unlike the other key methods.
    GenomeManager.Instance.AnnotationVisuals.loadAnno(filename, model);
    return GenomeManager.Instance.GB_ManageModelData.currentAnnotationItem.file + "+" + model;
  }

  public void SetColorMenuSwatch3()
  {
    Color currentHighlight = Color.black;//color not found
    for (int i = 0; i < annotationButtons.Count; i++)
    {
      // The first button with its Animator disabled is treated as the highlighted one, and its
      // lamp colour goes to the button swatch. If no button qualifies, the swatch calls are
      // skipped and only black is logged.
      if (!annotationButtons[i].transform.GetChild(0).gameObject.GetComponent<Animator>().isActiveAndEnabled)//not active
      {
        currentHighlight = annotationButtons[i].transform.GetChild(0).GetChild(0).gameObject.GetComponent<Image>().color;
        string currentAnnotationKey = GetCurrentAnnotationModelKey2();
        Color currentColor = GenomeManager.Instance.AnnotationVisuals.GetColorByKey(currentAnnotationKey);
        GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.UpdateColorSwatch(currentColor);
        GenomeManager.Instance.GV_FileSystemAnnotation.GV_AnnotationColorMenu.SetCurrentAnnotationButtonSwatchColor(currentHighlight);
        print("SET COLOR " + currentHighlight);
        break;
      }
    }
    GenomeManager.Instance.DebugManager.DebugText(this.name + ".SetColorMenuSwatch() : " + currentHighlight, true);
  }

  /// <summary>
  /// Annotation name plus enabled model with no separator.
  /// </summary>
  public string GetCurrentAnnotationKey1()
  {
    return GenomeManager.Instance.GB_ManageModelData.currentAnnotation + GenomeManager.Instance.enabledModel;
  }
  /// <summary>
  /// Annotation name alone.
  /// </summary>
  public string GetCurrentAnnotationKey2()
  {
    return GenomeManager.Instance.GB_ManageModelData.currentAnnotation;
  }
  /// <summary>
  /// Key as tracked by AnnotationVisuals.
  /// </summary>
  public string GetCurrentAnnotationKey3()
  {
    return GenomeManager.Instance.AnnotationVisuals.GetCurrentKey();
  }
  /// <summary>
  /// Delegates to GetSelectedAnnotationKey_1, which reads the name through the data field rather
  /// than through GenomeManager.
  /// </summary>
  public string GetCurrentAnnotationKey4()
  {
    return GetSelectedAnnotationKey_1();
  }

  public bool IsAnnotationFileEnabled(string filename)
  {
    print("IsAnnotationFileEnabled " + filename);
    // The filename is matched exactly against AnnotationVisuals.enabledAnnotations.
    if (GenomeManager.Instance.AnnotationVisuals.enabledAnnotations.Contains(filename))
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Returns true exactly when key is in disabled. IsAnnotationFileEnabledNow and
  /// IsAnnotationFileEverEnabled repeat the same check.
  /// </summary>
  public bool IsAnnotationFileEnabledEver(string key)
  {
    if (disabled.Contains(key))
      return true;
    else
      return false;
  }

  public bool IsAnnotationFileEnabledNow(string key)
  {
    if (disabled.Contains(key))
      return true;
    else
      return false;
  }

  public bool IsAnnotationFileEverEnabled(string key)
  {
    if (disabled.Contains(key))
      return true;
    else
      return false;
  }

  private string GetSelectedAnnotationKey_1()
  {
    string annotationModelKey = data.currentAnnotation + GenomeManager.Instance.enabledModel;
    print("annotationModelKey " + annotationModelKey);
    return annotationModelKey;
  }
  public void GetSelectedAnnotationKey_1_test()
  {
    print("GetSelectedAnnotationKey_1_test :: " + GetSelectedAnnotationKey_1());
  }
  public void GetCurrentAnnotationKey_Test()
  {
    // Prints every enabled annotation and whether a fixed file path is among them, then prints
    // three current key variants.
    string annotationModelKey = "/Volumes/Workspace/PROJECT - 3DGV (Refactored)/3DGV - Refactored/Assets/Resources/Genome Database/Human/GRCh38/Cells/GM06990/Annotations/CpGIslandsUcsc.bed";

    foreach (string k in GenomeManager.Instance.AnnotationVisuals.enabledAnnotations)
    {
      print("IsAnnotationFileEnabledTest() - K " + k);
    }

    if (GenomeManager.Instance.AnnotationVisuals.enabledAnnotations.Contains(annotationModelKey))
    {
      print("IsAnnotationFileEnabledTest() - TRUE " + annotationModelKey);
    }
    else
    {
      print("IsAnnotationFileEnabledTest() - FALSE " + annotationModelKey);
    }

    print("IsAnnotationFileEnabledTest() - 1 " + GetCurrentAnnotationKey1());
    print("IsAnnotationFileEnabledTest() - 2 " + GetCurrentAnnotationKey2());
    print("IsAnnotationFileEnabledTest() - 3 " + GetCurrentAnnotationKey3());
  }
  public void GetCurrentAnnotationKey1_test()
  {
    print("IsAnnotationFileEnabledTest() - 1 " + GetCurrentAnnotationKey1());
  }
  public void GetCurrentAnnotationKey2_test()
  {
    print("IsAnnotationFileEnabledTest() - 2 " + GetCurrentAnnotationKey2());
  }
  public void GetCurrentAnnotationKey3_test()
  {
    print("IsAnnotationFileEnabledTest() - 3 " + GetCurrentAnnotationKey3());
  }
  public void IsAnnotationFileEnabledTest()
  {
    // Does the same as GetCurrentAnnotationKey_Test, without printing the key variants.
    string annotationModelKey = "/Volumes/Workspace/PROJECT - 3DGV (Refactored)/3DGV - Refactored/Assets/Resources/Genome Database/Human/GRCh38/Cells/GM06990/Annotations/CpGIslandsUcsc.bed";

    foreach (string k in GenomeManager.Instance.AnnotationVisuals.enabledAnnotations)
    {
      print("IsAnnotationFileEnabledTest() - K " + k);
    }

    if (GenomeManager.Instance.AnnotationVisuals.enabledAnnotations.Contains(annotationModelKey))
    {
      print("IsAnnotationFileEnabledTest() - TRUE " + annotationModelKey);
    }
    else
    {
      print("IsAnnotationFileEnabledTest() - FALSE " + annotationModelKey);
    }
  }
}
