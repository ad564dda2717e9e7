using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

// Genome Manager - main manager of the genome viewer scene: holds the managers, the genome settings and the scale,
// starts the scene and loads the genome the settings name
public class GenomeManager_GV : SerializedMonoBehaviour
{
    [Header("Genome Settings")]
    public Dictionary<string, string> GenomeSettings = new Dictionary<string, string>
    {
        { "Species", "" },
        { "GenomeSet", "" },
        { "CellType", "" },
        { "ModelSet", "" },
        { "Chromosome", "" },
        { "Genes", "Off" },
        { "Annotations", "" },
    };

    [Header("Genome Scale")]
    public float GenomeScale = 5f;
    public float GenomeScale_AR = 0.1f;

    [Header("Start")]
    public bool AutoLoadBookmark = true;
    public GameObject CenterTargetObject;

    [Header("Player")]
    public Player_GV Player;
    public Interaction_GV Interaction;

    [Header("Render System")]
    public RenderSystem_GV RenderSystem;
    public ModelVisuals_GV ModelVisuals;
    public GeneVisuals_GV GeneVisuals;
    public AnnotationVisuals_GV AnnotationVisuals;
    public ConfidenceScore_GV ConfidenceScore;

    [Header("Hover / Selection")]
    public HoverMeshManager_GV HoverMeshManager;
    public HoverMeshSelectedManager_GV HoverMeshSelectedManager;

    [Header("Data Panels (both names are the same manager)")]
    public DataPanelManager_GV DataPanel_Manager;
    public DataPanelManager_GV DataPanelManager;
    public DataPanel_System_GV DataPanel_System;

    [Header("Database")]
    public Database_GV Database;

    [Header("Menus")]
    public MenuSystem_GV MenuSystem;
    public GenomeMenu_Overview_GV GenomeMenu_Overview;
    public GenomeMenu_Secction_Annotations_GV GenomeMenu_Secction_Annotations;
    public TutorialManager_GV TutoriaManager;
    public BookmarkSystem_GV BookmarkSystem;

    [Header("Settings / Sound / Loading")]
    public Settings_GV Settings;
    public AudioManager_GV AudioManager;
    public LoadingManager LoadingManager;

    [Header("Settings Values")]
    public string AutoEnableGenes = "On";
    public string AnnotationConfidenceMode = "Off";
    public bool DeveloperMode = false;
    public List<GameObject> DeveloperObjects = new List<GameObject>();

    private readonly string[] GenomeKeys = { "Species", "GenomeSet", "CellType", "ModelSet", "Chromosome" };
    private Coroutine LoadingGenome;

    void Start()
    {
        Player.Setup(GetPlayerMode());

        // Replays the saved settings (speed, music, scale, genes, hover width ...) into the managers
        Settings.Setup();

        // SetWorldScale gives the screen controller the world scale as its speed; the user's speed goes back after it
        Player.SetWorldScale();
        Player.SetUserSpeed(Player.Speed);

        RenderSystem.Setup();

        StartCoroutine(Initialize_enum());
        StartCoroutine(EndTransition_enum());
    }

    // PlayerPrefs "experience" is set by the main menu: "VR", "2D", "Mobile" or "AR"
    string GetPlayerMode()
    {
        switch (PlayerPrefs.GetString("experience"))
        {
            case "VR":
                return "Vr";
            case "Mobile":
                return "Mobile";
            case "AR":
                return "Ar";
            default:
                return "Screen";
        }
    }

    IEnumerator Initialize_enum()
    {
        // Every manager of the scene has started
        yield return null;

        // In AR the genome stands on the marker the user places
        if (Player.Mode == "Ar")
        {
            ARManager arManager = Player.ArObj.GetComponent<ARManager>();
            while (!arManager.PlaceObjectsOnPlane.markerPlaced)
            {
                yield return null;
            }
        }

        // The last state saved, else the settings of the scene, else the first model of the database
        if (AutoLoadBookmark && SavedStateExists())
        {
            BookmarkSystem.AutoLoadState();
        }
        else if (ModelExists(GenomeSettings) || Database.FindFirstModel(GenomeSettings))
        {
            LoadGenomeSettings(GenomeSettings);
        }
        else
        {
            print("[GenomeManager_GV][Initialize] No model in the database " + Database.GetDatabasePath());
        }
    }

    // The state BookmarkSystem_GV.AutoSaveState keeps: "AutoSaveState|Bookmark|/Species/GenomeSet/CellType/ModelSet/Chromosome|..."
    bool SavedStateExists()
    {
        string[] state = PlayerPrefs.GetString("AutoSaveState").Split('|');
        if (state.Length < 3)
        {
            return false;
        }
        string[] key = state[2].Split('/');
        if (key.Length < 6)
        {
            return false;
        }

        Dictionary<string, string> settings = new Dictionary<string, string>();
        for (int i = 0; i < GenomeKeys.Length; i++)
        {
            settings[GenomeKeys[i]] = key[i + 1];
        }
        return ModelExists(settings);
    }

    bool ModelExists(Dictionary<string, string> settings)
    {
        return GenomeKeys.All(key => settings.ContainsKey(key) && settings[key] != "")
            && Database.FileSystem.CheckFileExists(Database.GetModelFile(settings, true));
    }

    IEnumerator EndTransition_enum()
    {
        yield return new WaitForSeconds(0.5f);

        LoadingTransition_GV transition = FindObjectOfType<LoadingTransition_GV>();
        if (transition != null)
        {
            transition.EndTransition();
        }
    }

    //---------------------------------------------------------------------------------------------------------------
    // Genome key and scale
    //---------------------------------------------------------------------------------------------------------------

    public string GetGenomeKey()
    {
        return string.Join("|", GenomeKeys.Select(key => GenomeSettings[key]));
    }

    // Written into the bookmark lines ('|' separated) and read back split on '/': parts [1..5]
    public string GetGenomeKeyMinimal()
    {
        return "/" + string.Join("/", GenomeKeys.Select(key => GenomeSettings[key]));
    }

    public float GetGenomeScale()
    {
        if (Player.Mode == "Ar")
        {
            return PlayerPrefs.HasKey("GenomeScale_AR") ? PlayerPrefs.GetFloat("GenomeScale_AR") : GenomeScale_AR;
        }
        return GenomeScale;
    }

    public void SetGenomeScale(float scale)
    {
        if (scale == GenomeScale)
        {
            return;
        }

        float oldScale = GetGenomeScale();
        GenomeScale = scale;
        Player.SetWorldScale();
        Player.SetUserSpeed(Player.Speed);

        // AR keeps its own scale; before the first load there is nothing to redraw
        if (Player.Mode == "Ar" || !ModelVisuals.ModelGeneratedComplete)
        {
            return;
        }

        // Redraw the genome at the new size (its points scale by GenomeScale²), the user at the same place relative to it
        Dictionary<string, string> settings = new Dictionary<string, string>(GenomeSettings);
        settings["UserPosition"] = (Player.GetPosition() * (scale * scale / (oldScale * oldScale))).ToString();
        LoadGenomeSettings(settings);
    }

    //---------------------------------------------------------------------------------------------------------------
    // Loading a genome
    //---------------------------------------------------------------------------------------------------------------

    // Loads the model, genes and annotations the settings name ("UserPosition", a Vector3 string, places the user;
    // without it the user is centred on the model). The settings may be GenomeSettings itself.
    public void LoadGenomeSettings(Dictionary<string, string> settings)
    {
        if (!ModelExists(settings))
        {
            print("[GenomeManager_GV][LoadGenomeSettings] No model for " + string.Join("/", GenomeKeys.Select(key => settings.ContainsKey(key) ? settings[key] : "")));
            return;
        }

        foreach (string key in GenomeSettings.Keys.ToList())
        {
            if (settings.ContainsKey(key))
            {
                GenomeSettings[key] = settings[key];
            }
        }
        string userPosition = settings.ContainsKey("UserPosition") ? settings["UserPosition"] : null;

        print("[GenomeManager_GV][LoadGenomeSettings] " + GetGenomeKey());

        // The last load wins
        if (LoadingGenome != null)
        {
            StopCoroutine(LoadingGenome);
        }
        ModelVisuals.StopAllCoroutines();
        GeneVisuals.StopAllCoroutines();
        AnnotationVisuals.StopAllCoroutines();
        LoadingManager.SetFraction(0, 0);
        LoadingManager.EndLoading();

        // What belongs to the model shown so far
        GeneVisuals.DeleteAllGenes();
        AnnotationVisuals.DeleteAllAnnotations();
        DataPanelManager.DeleteAll();
        HoverMeshSelectedManager.Setup();

        // The managers take the genome scale
        GeneVisuals.Setup();
        AnnotationVisuals.Setup();
        HoverMeshManager.Setup();
        DataPanelManager.Setup();

        ModelVisuals.CreateModel(Database.GetModelFile(GenomeSettings, true));

        LoadingGenome = StartCoroutine(LoadGenomeSettings_enum(userPosition));
    }

    IEnumerator LoadGenomeSettings_enum(string userPosition)
    {
        while (!ModelVisuals.ModelGeneratedComplete)
        {
            yield return null;
        }

        if (userPosition != null)
        {
            Player.SetUserPosition(ParseVector3(userPosition));
        }
        else
        {
            yield return StartCoroutine(Player.CenterUser_enum());
        }

        GenomeSettings["Genes"] = AutoEnableGenes;
        if (GenomeSettings["Genes"] == "On")
        {
            GeneVisuals.ToggleOn();
        }

        foreach (string annotationKey in GetAnnotationKeys())
        {
            EnableAnnotation(annotationKey, true);
        }
        GenomeMenu_Overview.LoadAnnotationsState(AnnotationVisuals.EnabledAnnotations.Count);

        BookmarkSystem.AutoSaveState();
        LoadingGenome = null;
    }

    // Vector3.ToString(): "(x, y, z)"
    Vector3 ParseVector3(string text)
    {
        string[] values = text.Trim('(', ')', ' ').Split(',');
        return new Vector3(
            float.Parse(values[0], CultureInfo.InvariantCulture),
            float.Parse(values[1], CultureInfo.InvariantCulture),
            float.Parse(values[2], CultureInfo.InvariantCulture));
    }

    //---------------------------------------------------------------------------------------------------------------
    // Annotations
    //---------------------------------------------------------------------------------------------------------------

    List<string> GetAnnotationKeys()
    {
        return GenomeSettings["Annotations"].Split(',').Where(key => key != "").ToList();
    }

    // fromSettings: the key is one of GenomeSettings["Annotations"] being loaded; otherwise the user's choice is added to them
    public void EnableAnnotation(string annotationKey, bool fromSettings)
    {
        string sourceFile;
        if (AnnotationVisuals.GetAnnotationKeyState(annotationKey) != 0)
        {
            sourceFile = AnnotationVisuals.GetAnnotationFile(annotationKey);
        }
        else
        {
            sourceFile = Database.GetAnnotationFile(GenomeSettings, annotationKey, true);
        }

        // A set with nothing on this chromosome is on all the same, with nothing to draw
        if (!Database.FileSystem.CheckFileExists(sourceFile))
        {
            print("[GenomeManager_GV][EnableAnnotation] No annotation file " + sourceFile);
            AnnotationVisuals.EnabledAnnotations[annotationKey] = new AnnotationVisuals_GV.AnnotationItem(annotationKey, sourceFile, AnnotationVisuals.CreateAnnotation(sourceFile), 0, AnnotationVisuals.AnnotationColors[0]);
        }
        else
        {
            AnnotationVisuals.EnableAnnotation(annotationKey, sourceFile);
        }

        List<string> keys = GetAnnotationKeys();
        if (!fromSettings && !keys.Contains(annotationKey))
        {
            keys.Add(annotationKey);
            GenomeSettings["Annotations"] = string.Join(",", keys);
        }
    }

    public void DisableAnnotation(string annotationKey)
    {
        if (AnnotationVisuals.GetAnnotationKeyState(annotationKey) != 0)
        {
            AnnotationVisuals.DisableAnnotation(annotationKey);
        }

        List<string> keys = GetAnnotationKeys();
        keys.Remove(annotationKey);
        GenomeSettings["Annotations"] = string.Join(",", keys);
    }

    //---------------------------------------------------------------------------------------------------------------
    // Settings (replayed by Settings_GV on start and on reset)
    //---------------------------------------------------------------------------------------------------------------

    // The annotations' transparency comes from their confidence scores ("On") or from their own scores ("Off");
    // the enabled annotations are drawn again when it changes
    public void SetAnnotationConfidenceMode(string mode)
    {
        bool changed = mode != AnnotationConfidenceMode;
        AnnotationConfidenceMode = mode;

        if (changed && ModelVisuals.ModelGeneratedComplete)
        {
            AnnotationVisuals.DeleteAllAnnotations();
            foreach (string annotationKey in GetAnnotationKeys())
            {
                EnableAnnotation(annotationKey, true);
            }
        }
    }

    // "On": genes are shown with the genome (GenomeMenu_Overview.ToggleGenes applies it)
    public void SetAutoEnableGene(string autoEnableGene)
    {
        AutoEnableGenes = autoEnableGene;
    }

    public void SetDeveloperMode(string developerMode)
    {
        DeveloperMode = developerMode == "On";
    }

    // Shows the developer objects (log, debug canvas ...) as the developer mode says
    public void ToggleDeveloperMode()
    {
        foreach (GameObject developerObject in DeveloperObjects)
        {
            developerObject.SetActive(DeveloperMode);
        }
    }

    public void SetHoverSelectionWidth(int width)
    {
        HoverMeshManager.HoverSelectionWidth = width;
    }
}
