/*
 * Builds the database download and cache scenes and registers each builder with Engine under its
 * scene name. Every builder creates its objects through the shared helpers (Add, Object, Button,
 * Label, Listen, Prefab) and then links the components by assigning their fields, so the order of
 * steps inside a builder follows what each field needs to exist first. Buttons name a target and a
 * method by string, with an optional argument passed on a click. CacheManager builds both cache
 * variants from one method and chooses the UI functions type with a flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Genome3D.Host
{
    // The databases: the downloaders Database (Scene) (with the first run's default download) and Database (Scene)_GV,
    // the cache managers CacheManager (Demo) and CacheManager (Demo)_GV, and the database tools (DatabaseTools_GV).
    static partial class Scenes
    {
        /// <summary>
        /// Maps each scene name to its builder; the two cache managers share one builder and differ
        /// only by the flag, false giving UI_Functions and true UI_Functions_GV.
        /// </summary>
        static void RegisterDatabases()
        {
            Engine.RegisterScene("Database (Scene)", Database);
            Engine.RegisterScene("Database (Scene)_GV", Database_GV);
            Engine.RegisterScene("CacheManager (Demo)", () => CacheManager(false));
            Engine.RegisterScene("CacheManager (Demo)_GV", () => CacheManager(true));
            Engine.RegisterScene("DatabaseTools_GV", DatabaseTools_GV);
        }

        /// <summary>
        /// Builds the first downloader on a single object that carries the downloader with its
        /// details, full and auto-download parts, and the details and auto-download parts are
        /// pointed at that same DatabaseDownloader.
        /// </summary>
        static void Database()
        {
            Canvas canvas = Add<Canvas>("Canvas");
            UI_Functions ui = Add<UI_Functions>("UI_Functions");
            GameObject manager = Object("DatabaseDownloader");
            DatabaseDownloader downloader = manager.AddComponent<DatabaseDownloader>();
            DatabaseDownloader_Details details = manager.AddComponent<DatabaseDownloader_Details>();
            manager.AddComponent<DatabaseDownloader_Full>();
            manager.AddComponent<DatabaseDownload_AutoDownload>().DatabaseDownloader = downloader;
            details.DatabaseDownloader = downloader;
            // Both row lists start empty rather than unset.
            downloader.DB_DownloadButtons = new List<GameObject>();
            downloader.DB_DownloadSubsetButtons = new List<GameObject>();
            // One log console serves the downloader and its details, and its object doubles as the
            // download log view.
            downloader.LogSystem = details.LogSystem = LogConsole(canvas);
            downloader.DownloadLogView = downloader.LogSystem.gameObject;

            // The set section is built active, while the subset and progress sections below are
            // passed false and start hidden, so only the set list shows at first.
            downloader.SectionDatabaseSet = Object("DatabaseSet", canvas);
            downloader.DB_DownloadButtons_container = Object("Sets", downloader.SectionDatabaseSet.transform);
            // Download and View More go through Idle, while Details does not and can be clicked at
            // once.
            downloader.DB_DownloadBtn_action = Idle(Button("Download", downloader.SectionDatabaseSet.transform, downloader, "DownloadSelectedDatabase"));
            downloader.DB_DownloadViewMoreBtn_action = Idle(Button("View More", downloader.SectionDatabaseSet.transform, downloader, "LoadSelectedDatabaseDetails"));
            Button("Details", downloader.SectionDatabaseSet.transform, details, "LoadSelectedDatabaseDetails");
            // With T = DB_DownloadButton, the DB_DownloadButton that DownloadRow adds is the
            // component found, so a click on the row goes to its RunButtonAction.
            downloader.DB_DownloadButton_prefab = DownloadRow<DB_DownloadButton>();

            downloader.SectionDatabaseSubset = Object("DatabaseSubset", canvas, false);
            downloader.DB_DownloadSubsetButtons_container = Object("Subsets", downloader.SectionDatabaseSubset.transform);
            downloader.DB_DownloadSubsetBtn_action = Idle(Button("Download Part", downloader.SectionDatabaseSubset.transform, downloader, "DownloadSelectedDatabaseSubset"));
            downloader.DB_DownloadPartialButton_prefab = DownloadRow<DB_DownloadPartial_Button>();
            // The partial row's btn points back at the row object itself, as DownloadRow already
            // does for the row's DB_DownloadButton.
            downloader.DB_DownloadPartialButton_prefab.GetComponent<DB_DownloadPartial_Button>().btn = downloader.DB_DownloadPartialButton_prefab;

            // The assignment returns the new progress section, whose transform then parents the
            // progress bar, both messages and Add More.
            Transform progress = (downloader.SectionDownloadProgress = Object("DownloadProgress", canvas, false)).transform;
            downloader.ProgressBarElement = ProgressBar(progress);
            downloader.MessageRef_downloading = Message("Downloading", progress, "Downloading the database ...");
            downloader.MessageRef_completed = Message("Completed", progress, "The database is downloaded.");
            // Add More starts hidden; like Cancel it calls ReloadScene on the UI functions.
            downloader.Button_AddMore = Button("Add More", progress, ui, "ReloadScene").gameObject;
            downloader.Button_AddMore.SetActive(false);
            downloader.DB_CancelBtn_action = Idle(Button("Cancel", canvas, ui, "ReloadScene"));
            Button("Back", canvas, ui, "OpenScene", "MainMenu");
        }

        /// <summary>
        /// Builds the newer downloader: one DatabaseDownloader_GV, one list of rows and no subset
        /// section, with a Done button that starts hidden and opens MainMenu.
        /// </summary>
        static void Database_GV()
        {
            Canvas canvas = Add<Canvas>("Canvas");
            UI_Functions_GV ui = Add<UI_Functions_GV>("UI_Functions");
            DatabaseDownloader_GV downloader = Add<DatabaseDownloader_GV>("DatabaseDownloader");
            downloader.LogSystem = LogConsole(canvas);
            downloader.DownloadLogView = downloader.LogSystem.gameObject;

            downloader.DB_DownloadButtons = new List<GameObject>();
            downloader.DownloadListScrollView = Object("DownloadList", canvas);
            downloader.DB_DownloadButtons_container = Object("Databases", downloader.DownloadListScrollView.transform);
            downloader.DB_DownloadButton_prefab = DownloadRow<DB_DownloadButton_GV>();
            // As in Database, the row template's DB_DownloadButton_GV is pointed back at the row
            // object.
            downloader.DB_DownloadButton_prefab.GetComponent<DB_DownloadButton_GV>().btn = downloader.DB_DownloadButton_prefab;
            downloader.DownloadProgressView = Object("DownloadProgress", canvas, false);
            downloader.ProgressBarElement = ProgressBar(downloader.DownloadProgressView.transform);
            // Unlike Database, both messages sit under the canvas rather than under the progress
            // view, so hiding that view leaves them where they are.
            downloader.MessageRef_downloading = Message("Downloading", canvas, "Downloading the database ...");
            downloader.MessageRef_completed = Message("Completed", canvas, "The database is downloaded.");

            downloader.DB_DownloadBtn_action = Idle(Button("Download", canvas, downloader, "DownloadSelectedDatabase"));
            downloader.DB_DownloadCompleteBtn_action = Button("Done", canvas, ui, "OpenScene", "MainMenu").gameObject;
            downloader.DB_DownloadCompleteBtn_action.SetActive(false);
            downloader.DB_CancelBtn_action = Idle(Button("Cancel", canvas, ui, "ReloadScene"));
            Button("Back", canvas, ui, "OpenScene", "MainMenu");
        }


        // An action button that stays off until a row is chosen
        static GameObject Idle(Button button)
        {
            // The button stays visible but can't be clicked; its GameObject is returned because
            // the downloader fields hold objects, not Buttons.
            button.interactable = false;
            return button.gameObject;
        }

        // A row of the download lists (DB_DownloadButton with its Download / View buttons, which it hides); a click runs
        // the RunButtonAction of T, a component of the row
        static GameObject DownloadRow<T>() where T : MonoBehaviour
        {
            // The row object holds both a Button and a DB_DownloadButton; its label, its btn self
            // reference and the Download and View children are set before the click listener is
            // added.
            Button row = Add<Button>("Row");
            DB_DownloadButton button = row.gameObject.AddComponent<DB_DownloadButton>();
            button.label = Label("Text", row);
            button.btn = row.gameObject;
            button.Download_btn = Object("Download", row);
            button.View_btn = Object("View", row);
            // The listener is added before Prefab turns the row into the template.
            Listen(row, row.GetComponent<T>() ?? row.gameObject.AddComponent<T>(), "RunButtonAction");
            return Prefab(row.gameObject);
        }

        // The stages in CacheSystem's order: the data, the action, the progress, the end
        static void CacheManager(bool newer)
        {
            Canvas canvas = Add<Canvas>("Canvas");
            // Component is the common type of the two UI classes; here either one serves only the
            // Main Menu button's OpenScene.
            Component ui = newer ? Add<UI_Functions_GV>("UI_Functions") : Add<UI_Functions>("UI_Functions");
            LogSystem log = LogConsole(canvas);
            // The DatabaseManager from Databases gives CacheDatabase its annotations, genes and
            // models managers below.
            DatabaseManager manager = Databases(log);

            GameObject cache = Object("CacheManager");
            CacheSystem system = cache.AddComponent<CacheSystem>();
            // CacheSystem and CacheDatabase point at each other, and DevManager reads the same
            // CacheDatabase and shares its log.
            CacheDatabase database = system.CacheDatabase = cache.AddComponent<CacheDatabase>();
            DevManager developer = cache.AddComponent<DevManager>();
            database.CacheSystem = system;
            developer.CacheDatabase = database;
            database.LogSystem = developer.LogSystem = log;
            database.bedManager = manager.AnnotationsManager;
            database.sequenceManager = manager.GenesManager;
            database.modelDB = manager.ModelsManager;

            // Row 0 lists data kinds and row 1 actions, and both rows send 1 to 3 to the same
            // SelectAction; stage 1, option 3, for example, gives "Clear & Load" calling
            // SelectAction with 3.
            string[][] choices = { new[] { "Genes", "Annotations", "All Data" }, new[] { "Clear", "Load", "Clear & Load" } };
            // Four slots, in order 0 Data, 1 Action, 2 Progress, 3 End; the loop fills the first
            // two.
            system.Stages = new GameObject[4];
            for (int stage = 0; stage < 2; stage++)
            {
                system.Stages[stage] = Object(stage == 0 ? "Data" : "Action", canvas);
                for (int option = 1; option <= 3; option++)
                    Button(choices[stage][option - 1], system.Stages[stage].transform, system, "SelectAction", option);
            }
            system.Stages[2] = Object("Progress", canvas);
            // The progress bar belongs to CacheDatabase, although it sits in CacheSystem's
            // progress stage.
            database.ProgressBarElement = ProgressBar(system.Stages[2].transform);
            Transform end = (system.Stages[3] = Object("End", canvas)).transform;
            Label("Text", end, "The cache job has ended.");
            Toggle reload = Add<Toggle>("Reload At Start", end);
            Label("Label", reload, "Rebuild the whole cache at every start");
            // Each change of the toggle passes its new value to SetAutoReloadAll.
            reload.onValueChanged.AddPersistentListener(system, "SetAutoReloadAll");
            Button("Main Menu", end, ui, "OpenScene", "MainMenu");

            // The developer buttons sit beside the stages, not in the Stages array.
            Transform tools = Object("Developer", canvas).transform;
            Button("Database Path", tools, developer, "GetDatabasePath");
            Button("Gene Files", tools, developer, "GetGeneFileList");
            Button("Annotation Files", tools, developer, "GetAnnotationsFileList");
        }

        // DatabaseToJson_GV writes the index files, DiseaseGeneDatabase_GV (which works on start) the diseases of each
        // gene file, GeneDiseaseAPI_GV asks the server for the diseases of each gene and exports them
        static void DatabaseTools_GV()
        {
            // Builds three separate tools on one canvas; only DatabaseToJson_GV is given the log
            // console.
            Canvas canvas = Add<Canvas>("Canvas");
            LogSystem log = LogConsole(canvas);
            DatabaseToJson_GV toJson = Add<DatabaseToJson_GV>("DatabaseToJson");
            toJson.LogSystem = log;
            Button("Generate Datasubsets", canvas, toJson, "GenerateDatabaseDatasubsets");
            Button("Generate Dataset", canvas, toJson, "GenerateDatabaseDataset");

            // Built inactive and without a parent, so DiseaseGeneDatabase_GV does not start with
            // the scene; the Build Disease Lists button activates the object.
            GameObject diseases = Object("DiseaseGeneDatabase", null, false);
            DiseaseGeneDatabase_GV diseaseDatabase = diseases.AddComponent<DiseaseGeneDatabase_GV>();
            diseaseDatabase.FileSystem = diseases.AddComponent<FileSystem_GV>();
            // FullDiseaseSet is loaded from Resources as a TextAsset.
            diseaseDatabase.FullDiseaseSetFile = Resources.Load<TextAsset>("FullDiseaseSet");
            Button("Build Disease Lists", canvas, diseases, "SetActive", true);

            GeneDiseaseAPI_GV api = Add<GeneDiseaseAPI_GV>("GeneDiseaseAPI");
            api.FileSystem = api.gameObject.AddComponent<FileSystem_GV>();
            // The server API names its own object as server manager and gets a ServerRequest_GV on
            // that object.
            api.ServerAPI = Add<ServerAPI_GV>("ServerAPI");
            api.ServerAPI.server_manager = api.ServerAPI.gameObject;
            api.ServerAPI.gameObject.AddComponent<ServerRequest_GV>();
            Button("Get All Genes", canvas, api, "GetAllGenes");
            Button("Get Gene Diseases", canvas, api, "GetGeneDiseases");
            Button("Export", canvas, api, "SaveDiseaseGeneJSON");
            // Sign In calls the server API's user_login_bl directly.
            Button("Sign In", canvas, api.ServerAPI, "user_login_bl");
        }
    }
}
