/*
 * Acts as the scene-wide hub that holds inspector references to the genome browser's managers and
 * exposes the first created instance through the static Instance property. Awake registers that
 * instance and restores the AR scale saved in PlayerPrefs. Start always schedules the
 * loading-screen transition to end after half a second. Unless TestMode is set, it also runs a
 * start-up coroutine that waits one second, waits for the AR marker when in AR mode, and then
 * opens the main menu, restores bookmark state and initializes settings.
 */
using GenomeBrowser;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenomeManager : MonoBehaviour
{
    [Header("Test Mode")]
    public bool TestMode = true;
    /// <summary>
    /// Read only inside Initialize, so it has no effect while TestMode is true.
    /// </summary>
    public bool AutoLoadBookmark = true;

    public GameObject CenterTargetObject;
    public Vector3 GenomeOffset;
    public UIManager UIManager;

    [Header("Genome Manager - Main Manager to control whole scene" , order = 1), Space(10, order = 0)] 

    [Header("Player", order = 3), Space(40, order = 2)]
    public Player Player;
    public GV_PlayerPointer GV_PlayerPointer;

    [Header("Main Managers")]
    public GV_RenderSystem render;
    public GV_ModelVisuals ModelVisuals;
    public GV_GeneVisuals GeneVisuals;
    public GV_AnnotationVIsuals AnnotationVisuals;
    public GV_FileSystemAnnotation GV_FileSystemAnnotation;
    public BookmarkSystem_GV BookmarkSystem;
    public BookmarkSystem_GV BookmarkSystemElement;
    public MeasureManager MeasureManager;
    public HoverMeshManager HoverMeshManager;
    public PanelToHoverManager PanelToHoverManager;
    public GV_SettingsManager GV_SettingsManager;

    [Header("Modules")]
    public GV_DisplayGenes GV_DisplayGenes;
    public GB_ArrowsContainer GB_ArrowsContainer;

    [Header("Database")]
    public string DatabasePath = "/Resources/Genome Database";
    public GV_Database database;
    public GB_ManageModelData modelDataManager;
    public GB_OpenFileSystem openFileSystem;

    public Transform models;
    public GV_Model enabledModelClass;
    public string enabledModel;
    public List<String> enabledAnnotations;
    public GameObject currentModelObj;

    public SearchManager_Gene SearchManager_Gene;

    public GB_ManageModelData GB_ManageModelData;
    public GV_DataPanelManager GV_DataPanelManager;

    public float GenomeScale = 1;
    public float GenomeScale_DEFAULT = 5;
    /// <summary>
    /// Acts only as a default, because Awake overwrites it with the stored "GenomeScale_AR" value
    /// whenever that key exists.
    /// </summary>
    public float GenomeScale_AR = 0.1f;

    public Material hoverMaterial;

    public GV_MainMenu GV_MainMenu;

    [Header("UI Menu Sections / Settings")]
    public GameObject MainMenu;

    public bool menuOpenAuto = true;

    public GameObject Section_MainMenu;
    public GameObject Section_Overview;
    public GameObject Section_DataPanels;
    public GameObject Section_Settings;
    public GameObject Section_FileSystem;
    public GameObject Section_Search;
    public GameObject Section_Exit;
    public GameObject Section_Controls;
    public GameObject Section_Bookmark;
    public GameObject Section_BookmarkElement;
    public GameObject Section_Measurement;



    [Header("Debug Manager")]
    public DebugManager DebugManager;
    public SoundManager SoundManager;
    public LoadingManager LoadingManager;

    [Header("LogSystem")]
    public LogSystem LogSystem;

    /// <summary>
    /// Every instance's Awake runs, but only the first one assigns itself here; later instances
    /// leave Instance pointing at the first.
    /// </summary>
    private static GenomeManager s_instance;
    public static GenomeManager Instance { get { return s_instance; } }

    private void Awake()
    {
        // create static instance
        if (s_instance == null)
        {
            s_instance = this;
        }

        // restore the saved AR scale
        if (PlayerPrefs.HasKey("GenomeScale_AR"))
            GenomeScale_AR = PlayerPrefs.GetFloat("GenomeScale_AR");
    }


    // Start is called before the first frame update
    void Start()
    {
        if (TestMode == false)
            StartCoroutine(Initialize_enum());

        StartCoroutine(StopTransition_enum());
    }

    IEnumerator StopTransition_enum()
    {
        yield return new WaitForSeconds(0.5f);

        // Scans every active GameObject and ends the transition on each one whose name is exactly
        // "Loading (Canvas)", so renaming that canvas stops the transition from ending here.
        foreach (GameObject current in FindObjectsOfType(typeof(GameObject)) as GameObject[])
        {
            if (current.name == "Loading (Canvas)")
                current.GetComponent<LoadingTransition_GV>().EndTransition();
        }
    }


    ////---------------------------------------------------------------------------------------------------------------
    /// When everything is loaded / created in the scene, we can go a head to the next step
    ///---------------------------------------------------------------------------------------------------------------

    IEnumerator Initialize_enum()
    {
        // In AR mode the one-second delay comes first, and the marker check below follows it, so
        // start-up takes at least one second.
        yield return new WaitForSeconds(1f);

        // Wait for marker to be placed
        if (Player.mode == Player.Mode.Ar)
            while (!Player.ArObj.GetComponent<ARManager>().PlaceObjectsOnPlane.markerPlaced)
                yield return null;


        // Reached only once per Start call, and in AR mode only after markerPlaced becomes true;
        // until then the coroutine yields every frame.
        Initialize();
    }

    void Initialize()
    {
        if (menuOpenAuto)
        {
            // Goes through the static Instance rather than this object's own DebugManager field,
            // so it logs via whichever GenomeManager registered first.
            GenomeManager.Instance.DebugManager.DebugText("Enable Main Menu", true);
            GV_MainMenu.OpenMenuInitial();
        }

        if (AutoLoadBookmark)
        {
            BookmarkSystemElement.AutoLoadState();
        }


        // Runs whatever the menuOpenAuto and AutoLoadBookmark flags are, always after the menu and
        // bookmark steps above.
        GV_SettingsManager.Initialize();
    }




}
