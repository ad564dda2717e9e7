/*
 * Builds the older viewer scene and the developers' test scene, and registers both with Engine.
 * Development creates GenomeManager first and then fills its fields one subsystem at a time. Each
 * helper receives the objects it links to, so later steps read what earlier ones stored: the
 * player rigs must exist before the follow script, the tutorial and the arrows take them, and the
 * measurements before the data panel template. Templates are built under one hidden object and
 * kept as prefabs. The menu sections share one GB_OpenFileSystem and switch to each other through
 * GB_SwitchMenu buttons, each wired by naming a target and method with an optional argument.
 */
using System.Collections.Generic;
using System.Linq;
using ChartAndGraph;
using GenomeBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using VRTK;

namespace Genome3D.Host
{
    // The older viewer, Development (Scene)_GV: GenomeManager and the managers its fields name, the Player with a rig per
    // experience, the menu sections (data selection through the GB_ file system, measurements, search, settings), data panels,
    // arrows and screenshots; and the developers' test scene its debug panel opens.
    static partial class Scenes
    {
        /// <summary>
        /// Registers the two scene names that the debug panel's LoadLevel button and the test
        /// scene's Back button use.
        /// </summary>
        static void RegisterDevelopment()
        {
            Engine.RegisterScene("Development (Scene)_GV", Development);
            Engine.RegisterScene("Developer Tests", DeveloperTests);
        }

        /// <summary>
        /// Builds the viewer in dependency order: moving a step can leave a field read before it is
        /// set.
        /// </summary>
        static void Development()
        {
            // TestMode is set off and the enabled annotation list starts empty; the hover material
            // made here is also given to the player's shared hover prefab.
            GenomeManager gm = Add<GenomeManager>("GenomeManager");
            gm.TestMode = false;
            gm.enabledAnnotations = new List<string>();
            gm.hoverMaterial = Paint(new Color(1f, 0.9f, 0f));
            // The EventSystem routes pointer and keyboard input to the menus' buttons and fields.
            Add<EventSystem>("EventSystem");
            // Scene templates: inactive, cloned where the code instantiates them; their listeners may name scene objects
            Transform templates = Object("Templates", null, false).transform;

            // The console is created without a canvas parent, and its menu is built from the
            // console itself.
            LogSystem log = gm.LogSystem = LogConsole(null);
            log.Menu = LogMenu(log);

            // The debug canvas starts hidden; two of its LoadLevel buttons name scenes registered
            // in this class (Developer Tests and DatabaseTools_GV).
            DebugManager debug = gm.DebugManager = Add<DebugManager>("DebugManager");
            debug.DebugCanvas = Object("DebugCanvas", debug, false);
            debug.debugText = Add<TextMeshProUGUI>("Text", debug.DebugCanvas);
            Button("Copy", debug.DebugCanvas.transform, debug, "CopyToClipboard");
            Button("Main Menu", debug.DebugCanvas.transform, debug, "LoadLevel", "MainMenu");
            Button("Developer Tests", debug.DebugCanvas.transform, debug, "LoadLevel", "Developer Tests");
            Button("Database Tools", debug.DebugCanvas.transform, debug, "LoadLevel", "DatabaseTools_GV");
            // A field for each handler that takes a name, a button for each that takes nothing
            foreach (string setter in new[] { "SetCurrentSpecies", "SetCurrentGenomeSet", "SetCurrentCellType", "SetCurrentModelSet", "SetCurrentChromosome" })
                Add<InputField>(setter, debug.DebugCanvas).onEndEdit.AddPersistentListener(debug, setter);
            // Each name is both the button's label and the DebugManager method it calls, so an
            // entry here must match a method on DebugManager.
            string[] handlers =
            {
                "CearText", "RenderModel", "GetCurrentSpecies", "GetCurrentGenomeSet", "GetCurrentCellType", "GetCurrentModelSet", "GetCurrentChromosome",
                "GetCurrentGeneActiveStatus", "GetCurrentCompatibleAnnotations", "GetCurrentActiveAnnotations", "GetNumberOfGenomeSets", "GetCurrentModelFile",
                "GetAllSpecies", "GetAllGenomeSets", "GetCurrentKey_test", "GetColorByKey_test", "GetAllColorKeys_test", "GetAllColorKeysInAV_test",
                "GetAnnotationInfo", "GetAnnotationsOfModels", "GetActiveAnnotationsOfModels", "GetCurrentAnnotationDataPath", "GetCurrentAnnotationMainFile",
                "GetCurrentAnnotationSubFile", "GetCurrentAnnotation2", "GetStagedProps", "GetAnnotationsKeyColor", "GetActiveAnnotations", "SetCurrentAnnotation",
                "SetCurrentAnnotation_1", "SetCurrentAnnotation_2", "SetCurrentAnnotation_3", "GetGenomeOffset", "GetGenomeScale", "GetTargetPlaceholder",
                "GetModelName", "GetModelPoints", "GetModelCenter", "GetChromosomePointsDistanceAverage", "GetChromosomePointsCount",
                "GB_ModelDatabase__GetSpecies", "GB_ModelDatabase__GetModels", "GB_ModelDatabase__GetModel", "GB_ModelDatabase__GetCompatibleAnnotations",
                "GB_ModelDatabase__SaveDatabase", "TotalModelsEnabled"
            };
            foreach (string handler in handlers)
                Button(handler, debug.DebugCanvas.transform, debug, handler);

            DatabaseManager databases = Databases(log);
            // The same GB_ManageModelData is stored in both GenomeManager fields, and it reads
            // models through the DatabaseManager's ModelsManager.
            GB_ManageModelData data = gm.GB_ManageModelData = gm.modelDataManager = Add<GB_ManageModelData>("FileSystemData");
            data.modelDatabase = databases.ModelsManager;
            // The current model starts as a ModelItem of seven empty strings.
            data.currentModel = new ModelItem("", "", "", "", "", "", "");
            // Add mode is on; it has no objects to turn off, and the one object it turns on, the
            // Add Data button, is set further down once that button exists.
            data.enableAddMode = true;
            data.enableAddOffObj = new GameObject[0];
            // The GV_Database shares the scene's log console.
            gm.database = Add<GV_Database>("Database");
            gm.database.LogSystem = log;

            // What is drawn: the model (its object is the parent the pointer's ray must hit), genes, annotations
            GV_RenderSystem render = gm.render = Add<GV_RenderSystem>("RenderSystem");
            // The three visuals sit under the render system, whose object is also the models
            // container given to the VR user controls.
            GV_ModelVisuals models = gm.ModelVisuals = Add<GV_ModelVisuals>("ModelVisuals", render);
            // debug.ModelVisuals and models.Models both name the model visuals' own object.
            debug.ModelVisuals = models.gameObject;
            models.Models = models.gameObject;
            models.splineMaterial = Paint(new Color(1f, 1f, 1f));
            // Genes get one prefab and a material for each direction, red-orange (0.9, 0.3, 0.2)
            // for positive and blue (0.2, 0.4, 0.9) for negative.
            GV_GeneVisuals genes = gm.GeneVisuals = Add<GV_GeneVisuals>("GeneVisuals", render);
            genes.RenderSystem = render.gameObject;
            genes.GenePrefab = MeshPrefab("Gene", typeof(GV_GenePrefab));
            genes.posDirectionMaterial = Paint(new Color(0.9f, 0.3f, 0.2f));
            genes.negDirectionMaterial = Paint(new Color(0.2f, 0.4f, 0.9f));
            // The annotation visuals keep a back reference to the render object, as the gene
            // visuals do.
            GV_AnnotationVIsuals annotations = gm.AnnotationVisuals = Add<GV_AnnotationVIsuals>("AnnotationVisuals", render);
            annotations.RenderSystem = render.gameObject;
            annotations.AnnotationPrefab = MeshPrefab("Annotation", typeof(GV_Annotation__Element));
            annotations.annotationMaterial = Paint(new Color(1f, 1f, 1f));
            // Twelve colours, from the six primaries and secondaries through orange, violet, dark
            // green and brown to grey and white.
            annotations.annotationColors = new List<Color>
            {
                Color.red, Color.green, Color.blue, Color.yellow, Color.cyan, new Color(1f, 0f, 1f), new Color(1f, 0.5f, 0f),
                new Color(0.5f, 0f, 1f), new Color(0f, 0.5f, 0.25f), new Color(0.6f, 0.3f, 0.1f), new Color(0.5f, 0.5f, 0.5f), new Color(1f, 1f, 1f)
            };
            Object("HoverVisuals");
            // The hover mesh prefab and green search material set here are reused by the position
            // search form in Search.
            gm.PanelToHoverManager = Add<PanelToHoverManager>("PanelToHover");
            gm.HoverMeshManager = Add<HoverMeshManager>("HoverMeshManager");
            gm.HoverMeshManager.HoverMesh_prefab = MeshPrefab("HoverMesh", typeof(HoverElement));
            gm.HoverMeshManager.searchMaterial = Paint(Color.green);

            // The panel manager keeps its panels under its own transform; that object can be
            // dragged through VRTK and is given to each rig's pointer as panelMan.
            GV_DataPanelManager panels = gm.GV_DataPanelManager = Add<GV_DataPanelManager>("DataPanels");
            panels.DataPanelContainer = panels.transform;
            panels.gameObject.AddComponent<VRTK_UIDraggableItem>();

            // The menu object is GenomeManager's MainMenu and the parent of every section;
            // GV_MainMenu lists it as its only VR object.
            GameObject menu = gm.MainMenu = Object("MainMenu");
            menu.AddComponent<Canvas>();
            Sounds(menu);
            GV_MainMenu mainMenu = gm.GV_MainMenu = menu.AddComponent<GV_MainMenu>();
            mainMenu.VRObjs = new[] { menu };
            menu.AddComponent<VRTK_UICanvas>();
            // The lock icon starts hidden.
            mainMenu.LockScreenIcon = Object("Locked", menu.transform, false);
            gm.LoadingManager = Loading();
            // The player is built here because the follow script, the tutorial and the arrows
            // below all take its object.
            gm.Player = PlayerRigs(gm, panels.gameObject);
            menu.AddComponent<GV_FollowUser>().user = gm.Player.gameObject;
            // The tutorial window in front of the user at start
            GV_Initialize initialize = gm.gameObject.AddComponent<GV_Initialize>();
            initialize.GenomeManager = gm.gameObject;
            initialize.user = gm.Player.gameObject;
            // Each tutorial window is a separate prefab built by Tutorial for its type.
            initialize.TutorialWindow2D = Tutorial("2D");
            initialize.TutorialWindowVR = Tutorial("VR");
            // ArrowSystem reads the four rig cameras, so it must follow PlayerRigs.
            gm.GB_ArrowsContainer = ArrowSystem(gm.Player);
            gm.GV_DisplayGenes = Add<GV_DisplayGenes>("DisplayGenes");
            // The gene display gets its own canvas and text and reads the gene visuals.
            gm.GV_DisplayGenes.gameObject.AddComponent<Canvas>();
            gm.GV_DisplayGenes.GV_GeneVisuals = genes;
            gm.GV_DisplayGenes.text = Add<TextMeshProUGUI>("Text", gm.GV_DisplayGenes);
            gm.UIManager = Add<UIManager>("UIManager");
            // Both button lists are one shared empty array.
            gm.UIManager.viewExpandBtn = gm.UIManager.viewShrinkBtn = new GameObject[0];
            gm.GV_SettingsManager = Add<GV_SettingsManager>("SettingsManager");
            // The viewer's music, at the volume of the settings
            gm.GV_SettingsManager.music = gm.GV_SettingsManager.gameObject.AddComponent<AudioSource>();
            // The clip loops, and PlayBackgroundMusic sits on the same object as the source.
            gm.GV_SettingsManager.music.clip = Clip("Viewer Music");
            gm.GV_SettingsManager.music.loop = true;
            gm.GV_SettingsManager.gameObject.AddComponent<PlayBackgroundMusic>();

            // The bookmark system fills both GenomeManager fields.
            BookmarkSystem_GV bookmarks = gm.BookmarkSystem = gm.BookmarkSystemElement = Add<BookmarkSystem_GV>("Bookmarks");
            // Sections already holds its keys; they are copied to a list so that the loop does not
            // enumerate the collection it writes to, and each key gets a hidden child object of
            // that name.
            foreach (string section in bookmarks.Sections.Keys.ToList())
                bookmarks.Sections[section] = Object(section, bookmarks, false);
            // The bookmark template points back at its system.
            bookmarks.BookmarkTmp = Add<BookmarkSystem_Button>("BookmarkTmp", bookmarks);
            bookmarks.BookmarkTmp.BookmarkSystem = bookmarks;

            // The menu sections; the one shown last opens again on start (GB_SwitchMenu tells GV_MainMenu)
            gm.openFileSystem = menu.AddComponent<GB_OpenFileSystem>();
            // Only Menu is built active; the six other sections start hidden and are reached
            // through its buttons.
            GameObject main = gm.Section_MainMenu = mainMenu.MainMenu = Section("Menu", menu, gm.openFileSystem, true);
            GameObject status = Section("Status", menu, gm.openFileSystem);
            GameObject fileSystem = gm.Section_FileSystem = Section("FileSystem", menu, gm.openFileSystem);
            GameObject measure = gm.Section_Measurement = Section("Measurements", menu, gm.openFileSystem);
            GameObject search = gm.Section_Search = Section("Search", menu, gm.openFileSystem);
            GameObject settings = gm.Section_Settings = Section("Settings", menu, gm.openFileSystem);
            GameObject addData = Section("Add Data", menu, gm.openFileSystem);
            // Each switchMenu call goes through Menu's GB_SwitchMenu and passes the section to
            // open; Select Data opens Status, not FileSystem.
            Button("Select Data", main.transform, main.GetComponent<GB_SwitchMenu>(), "switchMenu", status);
            Button("Measure", main.transform, main.GetComponent<GB_SwitchMenu>(), "switchMenu", measure);
            Button("Search", main.transform, main.GetComponent<GB_SwitchMenu>(), "switchMenu", search);
            Button("Settings", main.transform, main.GetComponent<GB_SwitchMenu>(), "switchMenu", settings);
            // The Add Data button is the only object that add mode turns on.
            data.enableAddOnObj = new[] { Button("Add Data", main.transform, main.GetComponent<GB_SwitchMenu>(), "switchMenu", addData).gameObject };
            // The add-model form goes into the Add Data section, whose Back returns to Menu.
            AddModelPanel(data, addData);
            Button("Back", addData.transform, addData.GetComponent<GB_SwitchMenu>(), "switchMenu", main);
            // Built with no target, then given GeneButton_GV and its Toggle listener; its State
            // label, which starts at "Off", is also the gene visuals' textObj2.
            GeneButton_GV geneButton = Button("Genes", main.transform, null, null).gameObject.AddComponent<GeneButton_GV>();
            Listen(geneButton.GetComponent<Button>(), geneButton, "Toggle");
            geneButton.geneVisuals = genes.gameObject;
            geneButton.textObj = genes.textObj2 = Label("State", geneButton, "Off").gameObject;
            // Exit opens MainMenu through UIManager.
            Button("Exit", main.transform, gm.UIManager, "OpenScene", "MainMenu");
            // Hover sounds go to the buttons under Menu at this point; the buttons of the other
            // sections are not under Menu and get none here.
            foreach (Button button in main.GetComponentsInChildren<Button>())
                HoverSound(button);

            // Measurements must run before DataPanel, which reads
            // gm.MeasureManager.MeasureManager_Measure, and Search reads the hover mesh prefab and
            // material set above.
            FileSystem(gm, data, status, fileSystem, main, templates);
            Measurements(gm, measure, main);
            panels.DataPanelPrefab = DataPanel(gm.MeasureManager.MeasureManager_Measure, templates);
            Search(gm, search, main);
            Settings(gm.GV_SettingsManager, settings, main);
            // The screenshot system takes no object built above.
            Screenshots();
        }

        /// <summary>
        /// The window holds the controls help for its type; its Close button deactivates the window
        /// object, and the whole window becomes a prefab.
        /// </summary>
        static GameObject Tutorial(string type)
        {
            Canvas window = Add<Canvas>("Tutorial (" + type + ")");
            ControlsPanel(type, window, true);
            Button("Close", window, window.gameObject, "SetActive", false);
            return Prefab(window.gameObject);
        }

        // A grid of cells in a panel 900 wide
        static GridLayoutGroup Grid(GameObject panel)
        {
            // The size is set on the panel's RectTransform, which the panel must already have, and
            // the grid is returned so that callers can set its spacing and padding.
            GridLayoutGroup grid = panel.AddComponent<GridLayoutGroup>();
            panel.GetComponent<RectTransform>().sizeDelta = new Vector2(900f, 600f);
            return grid;
        }

        // The player and a rig per experience: camera, pointer (GV_PlayerPointer on "Interaction"), controller
        static Player PlayerRigs(GenomeManager gm, GameObject panels)
        {
            // The hover prefab is made once, with GenomeManager's hover material, and shared by
            // the pointers of all four rigs.
            Player player = Add<Player>("Player");
            player.TestMode = false;
            GameObject hover = MeshPrefab("Hover", typeof(HoverElement));
            hover.GetComponent<MeshRenderer>().sharedMaterial = gm.hoverMaterial;
            // Rig builds a hidden rig under the player with a MainCamera-tagged camera and a
            // pointer on Interaction, fills the player's three fields for that rig through the out
            // parameters, and returns the pointer.
            GV_PlayerPointer Rig(string name, out GameObject rig, out GameObject cam, out GameObject interaction)
            {
                rig = Object(name, player, false);
                cam = Add<Camera>("Camera", rig).gameObject;
                cam.tag = "MainCamera";
                GV_PlayerPointer pointer = Add<GV_PlayerPointer>("Interaction", rig);
                interaction = pointer.gameObject;
                pointer.Player = player.gameObject;
                pointer.hoverPrefab = hover;
                // Every rig's pointer gets the same width of 100000 and the same panel manager.
                pointer.width = 100000;
                pointer.panelMan = panels;
                return pointer;
            }

            // The screen rig's controller gets a back reference to the player.
            Rig("Screen", out player.ScreenObj, out player.ScreenCam, out player.ScreenInteraction);
            PlayerControllerScreen screen = Add<PlayerControllerScreen>("Controller", player.ScreenObj);
            screen.player = player.gameObject;
            player.ScreenController = screen.gameObject;

            // The VR rig's controllers are two VRTK event objects, left and right, each with its
            // own straight pointer renderer.
            GV_PlayerPointer vr = Rig("Vr", out player.VrObj, out player.VrCam, out player.VrInteraction);
            player.VrController = Object("Controller", player.VrObj.transform);
            vr.controllerEventsLeft = Add<VRTK_ControllerEvents>("Controller (left)", player.VrController);
            vr.controllerEvents = Add<VRTK_ControllerEvents>("Controller (right)", player.VrController);
            vr.pointerRendererLeft = vr.controllerEventsLeft.gameObject.AddComponent<VRTK_StraightPointerRenderer>();
            vr.pointerRenderer = vr.controllerEvents.gameObject.AddComponent<VRTK_StraightPointerRenderer>();
            // The VR user (GV_User: the player is its eyes) and its controls, which scale the models with the touchpads or the wheel
            GV_User user = player.gameObject.AddComponent<GV_User>();
            // The player object serves as the user's eyes, and the keyboard mode uses the screen
            // rig's camera.
            user.Eyes = player.gameObject;
            user.KeyboardModeCamera = player.ScreenCam.GetComponent<Camera>();
            user.LeftController = vr.controllerEventsLeft.gameObject;
            user.RightController = vr.controllerEvents.gameObject;
            // Both hands get a SteamVR_TrackedObject.
            foreach (GameObject hand in new[] { user.LeftController, user.RightController })
                hand.AddComponent<SteamVR_TrackedObject>();
            // The user controls sit on the VR controller object and take the render system's
            // object as the models container.
            GV_UserControls controls = player.VrController.AddComponent<GV_UserControls>();
            controls.userGameObject = player.gameObject;
            controls.modelsContainer = gm.render.gameObject;

            // TouchRig builds the touch controller (Rotate, Move and a hidden Interact) and the
            // cursor with its three hidden states, hands the controller out and returns the
            // cursor; the mobile and AR rigs both use it.
            MobileHover TouchRig(GameObject rig, out GameObject controller)
            {
                MobileControler mobile = Add<MobileControler>("Controller", rig);
                controller = mobile.gameObject;
                mobile.ControllerRotate = Object("Rotate", mobile);
                mobile.ControllerMove = Object("Move", mobile);
                mobile.ControllerInteracte = Object("Interact", mobile, false);
                MobileHover cursor = Add<MobileHover>("Cursor", rig);
                cursor.hoverOn = Object("On", cursor, false);
                cursor.hoverOff = Object("Off", cursor, false);
                cursor.movePanel = Object("Move", cursor, false);
                return cursor;
            }
            GV_PlayerPointer mobilePointer = Rig("Mobile", out player.MobileObj, out player.MobileCam, out player.MobileInteraction);
            mobilePointer.MobileHover = TouchRig(player.MobileObj, out player.MobileController);
            // MobileControls reads player.MobileController, so it must follow the TouchRig call
            // that fills it; the AR rig gets no such controls here.
            MobileControls(player);
            GV_PlayerPointer arPointer = Rig("Ar", out player.ArObj, out player.ArCam, out player.ArInteraction);
            arPointer.ArHover = TouchRig(player.ArObj, out player.ArController);
            // The marker placed on a plane becomes GenomeManager's centre target.
            ARManager ar = player.ArObj.AddComponent<ARManager>();
            ar.PlaceObjectsOnPlane = Add<PlaceObjectsOnPlane>("Marker", player.ArObj);
            gm.CenterTargetObject = ar.PlaceObjectsOnPlane.gameObject;
            return player;
        }

        // On a phone: one finger turns the view (RotateCamera3), the joystick too (at rest here); the buttons and two fingers move
        // the user; the lock leaves the finger to the pointer
        static void MobileControls(Player player)
        {
            // The controller and camera are read back from the player fields filled in PlayerRigs.
            MobileControler mobile = player.MobileController.GetComponent<MobileControler>();
            Camera cam = player.MobileCam.GetComponent<Camera>();
            mobile.ControllerRotate.AddComponent<RotateCamera3>().cam = cam;
            PlayerControllerMobile move = mobile.ControllerMove.AddComponent<PlayerControllerMobile>();
            move.cam = player.MobileCam;
            // The joystick is placed under Rotate but is held by the move script.
            move.joystickControl_btn = Add<VariableJoystick>("Joystick", mobile.ControllerRotate);
            // Both move buttons are built with no target and then get UiButtonMobile.
            move.moveForward_btn = Button("Forward", mobile.ControllerMove.transform, null, null).gameObject;
            move.moveBackward_btn = Button("Backward", mobile.ControllerMove.transform, null, null).gameObject;
            move.moveForward_btn.AddComponent<UiButtonMobile>();
            move.moveBackward_btn.AddComponent<UiButtonMobile>();
            // CameraMovement gets both the player object it moves and the mobile camera.
            CameraMovement pinch = mobile.ControllerMove.AddComponent<CameraMovement>();
            pinch.Player = player.gameObject;
            pinch.camera = cam;
            // The lock toggle passes its value to the controller's ToggleLockMode_Mobile.
            Add<Toggle>("Lock", mobile).onValueChanged.AddPersistentListener(mobile, "ToggleLockMode_Mobile");
        }

        // The arrow at the screen's edge that points at the model when it is out of view
        static GB_ArrowsContainer ArrowSystem(Player player)
        {
            // The arrows get their own canvas and one camera field per rig.
            GB_ArrowsContainer arrows = Add<GB_ArrowsContainer>("Arrows");
            arrows.gameObject.AddComponent<Canvas>();
            arrows.CameraContainer2D = player.ScreenCam;
            arrows.CameraContainerVR = player.VrCam;
            arrows.CameraContainerMobile = player.MobileCam;
            arrows.CameraContainerAr = player.ArCam;
            arrows.ArrowElement = Object("ArrowElement", arrows);
            // One arrow, for the chromosome, is built under ArrowElement and points back at its
            // container.
            GB_ArrowFunction arrow = Add<GB_ArrowFunction>("Chromosome", arrows.ArrowElement);
            arrow.GB_ArrowsContainer = arrows;
            arrows.chrArrow = arrow.gameObject;
            return arrows;
        }

        // A menu section: a canvas that GB_SwitchMenu opens in place of another
        static GameObject Section(string name, GameObject menu, GB_OpenFileSystem open, bool active = false)
        {
            // The flag decides whether the section starts shown; every section's GB_SwitchMenu
            // gets the one GB_OpenFileSystem passed in.
            GameObject section = Object(name, menu.transform, active);
            section.AddComponent<Canvas>();
            section.AddComponent<GB_SwitchMenu>().mainMenu = open;
            return section;
        }

        // Data selection: the status panel, and the file system's tabs with a panel each under "Right (Content)"
        static void FileSystem(GenomeManager gm, GB_ManageModelData data, GameObject status, GameObject fileSystem, GameObject main, Transform templates)
        {
            // One GB_FileSystemStatus drives both the Status and FileSystem sections, and it is
            // given each panel at the end.
            GB_FileSystemStatus state = status.AddComponent<GB_FileSystemStatus>();
            state.data = data;
            state.statusMenu = status;
            state.fileSystemMenu = fileSystem;
            state.title = Label("Title", status.transform);
            state.info = Label("Info", status.transform);
            // The seven names set the order of the status buttons, the tabs and the panels.
            string[] names = { "Species", "Genome Set", "Cell Type", "Model Set", "Chromosome", "Annotation", "Gene" };
            // Each button calls Open plus the name without spaces, so "Cell Type" calls
            // OpenCellTypeMenu; its inner Value label starts empty, except Gene's.
            Text[] values = names.Select(name => Label("Value", Button(name, status.transform, state, "Open" + name.Replace(" ", "") + "Menu"), name == "Gene" ? "Genes on or off" : "")).ToArray();
            state.speciesText = values[0];
            state.genomeSetText = values[1];
            state.cellTypeText = values[2];
            state.modelSetText = values[3];
            state.chromosomeText = values[4];
            state.annotationText = values[5];
            Button("Back", status.transform, status.GetComponent<GB_SwitchMenu>(), "switchMenu", main);

            // The tabs call the same Open methods and carry an Image and an Animator for their
            // look.
            Transform tabs = Object("Tabs", fileSystem.transform).transform;
            GameObject[] tab = names.Select(name =>
            {
                Button button = Button(name, tabs, state, "Open" + name.Replace(" ", "") + "Menu");
                button.gameObject.AddComponent<Image>();
                button.gameObject.AddComponent<Animator>();
                return button.gameObject;
            }).ToArray();
            // One title and one info label are shared by all the panels.
            Text title = Label("Title", fileSystem.transform), info = Label("Info", fileSystem.transform);
            Transform right = Object("Right (Content)", fileSystem.transform).transform;
            // FileSystem's Back returns to Status, not to Menu.
            Button("Back", fileSystem.transform, fileSystem.GetComponent<GB_SwitchMenu>(), "switchMenu", status);

            // The panels, in the order GB_ButtonManager finds them by index; each shows its list once the step before is chosen
            GameObject Panel(string name, out GameObject enabled, out GameObject disabled, string message)
            {
                // Panel builds a hidden panel with Enabled and Disabled parts and puts the message
                // in Disabled.
                GameObject panel = Object(name, right, false);
                enabled = Object("Enabled", panel.transform);
                disabled = Object("Disabled", panel.transform);
                Label("Text", disabled.transform, message);
                return panel;
            }
            // The ScrollRect's own object serves as the list's scroll content.
            GameObject Scroll(GameObject enabled) => Add<ScrollRect>("Scroll", enabled).gameObject;

            // Item builds a list item template under the hidden templates: a GB_ButtonManager, a
            // Button, and a look with an Animator, a Lamp image holding a hidden Tick, and a Name
            // label.
            GameObject Item(string name, string method, MonoBehaviour info = null)
            {
                GameObject item = Object(name, templates);
                GB_ButtonManager manager = item.AddComponent<GB_ButtonManager>();
                Button button = item.AddComponent<Button>();
                Transform look = Object("Item", item.transform).transform;
                look.gameObject.AddComponent<Animator>();
                Add<Image>("Tick", Add<Image>("Lamp", look)).gameObject.SetActive(false);
                Label("Name", look);
                // The method string may hold several names split by spaces, each added as a
                // listener in turn, then PlaySound with 1; "SetChromosome SetCurrentModel", for
                // example, gives three listeners.
                foreach (string call in method.Split(' '))
                    Listen(button, manager, call);
                Listen(button, manager, "PlaySound", 1);
                // With an info target, the item also gets a hidden Info button that calls
                // DisplayInfo with the item.
                if (info != null)
                {
                    GB_EditButton edit = item.AddComponent<GB_EditButton>();
                    edit.editButton = Button("Info", item.transform, info, "DisplayInfo", item).gameObject;
                    edit.editButton.SetActive(false);
                }
                return item;
            }
            GameObject InfoPanel(GameObject enabled)
            {
                // The record panel shows a title and info and has a Close button that hides it.
                GV_DatabaseRecordInfo record = Add<GV_DatabaseRecordInfo>("InfoPanel", enabled);
                record.Title = Label("Title", record);
                record.Info = Label("Info", record);
                Button("Close", record.transform, record.gameObject, "SetActive", false);
                return record.gameObject;
            }

            // Species gets no enabled or disabled fields; its disabled part is discarded and its
            // message is empty.
            GB_FileSystemSpecies species = Panel("Species", out GameObject on, out _, "").AddComponent<GB_FileSystemSpecies>();
            species.data = data;
            species.title = title;
            species.info = info;
            species.speciesButton = tab[0];
            species.scrollContent = Scroll(on);
            species.speciesPrefab = Item("Species Item", "SetSpecies");
            // Three species a row, whatever the panel's width
            GridLayoutGroup grid = Grid(species.scrollContent);
            grid.spacing = new Vector2(10f, 10f);
            // Padding is set on the left and right only, ten each, with ten of spacing between
            // cells both ways.
            grid.padding = new RectOffset { left = 10, right = 10 };
            species.scrollContent.AddComponent<UIGridResponsive>().Container = species.scrollContent;

            // From here on, each panel reuses on and off for its own Enabled and Disabled parts.
            GB_FileSystemGenomeSet genomeSet = Panel("Genome Set", out on, out GameObject off, "No species has been selected").AddComponent<GB_FileSystemGenomeSet>();
            genomeSet.data = data;
            genomeSet.title = title;
            genomeSet.info = info;
            genomeSet.genomeSetButton = tab[1];
            genomeSet.panelEnabled = on;
            genomeSet.panelDisabled = off;
            genomeSet.scrollContent = Scroll(on);
            genomeSet.genomeSetPrefab = Item("Genome Set Item", "SetGenomeSet");

            GB_FileSystemCellType cellType = Panel("Cell Type", out on, out off, "No genome set has been selected").AddComponent<GB_FileSystemCellType>();
            cellType.data = data;
            cellType.title = title;
            cellType.info = info;
            cellType.cellTypeButton = tab[2];
            cellType.panelEnabled = on;
            cellType.panelDisabled = off;
            cellType.scrollContent = Scroll(on);
            cellType.InfoPanel = InfoPanel(on);
            // The cell type component is both the item's info target and the owner of the
            // InfoPanel, so the item's Info button calls its DisplayInfo; the model set below
            // works the same way.
            cellType.cellTypePrefab = Item("Cell Type Item", "SetCellType", cellType);

            GB_FileSystemModelSet modelSet = Panel("Model Set", out on, out off, "No cell type has been selected").AddComponent<GB_FileSystemModelSet>();
            modelSet.data = data;
            modelSet.title = title;
            modelSet.info = info;
            modelSet.modelSetButton = tab[3];
            modelSet.panelEnabled = on;
            modelSet.panelDisabled = off;
            modelSet.scrollContent = Scroll(on);
            modelSet.InfoPanel = InfoPanel(on);
            modelSet.modelSetPrefab = Item("Model Set Item", "SetModelSet", modelSet);

            // A chromosome chosen is drawn
            GB_FileSystemChromosome chromosome = Panel("Chromosome", out on, out off, "No model set has been selected").AddComponent<GB_FileSystemChromosome>();
            chromosome.data = data;
            chromosome.title = title;
            chromosome.info = info;
            chromosome.chromosomeButton = tab[4];
            chromosome.panelEnabled = on;
            chromosome.panelDisabled = off;
            chromosome.scrollContent = Scroll(on);
            // Choosing a chromosome calls SetChromosome, SetCurrentModel and PlaySound, then the
            // AskForRendering added below.
            chromosome.chromosomePrefab = Item("Chromosome Item", "SetChromosome SetCurrentModel");
            chromosome.chromosomePrefab.AddComponent<GV_ChromosomeBtn>();
            // The chromosome list uses the grid with no spacing or responsive cells.
            Grid(chromosome.scrollContent);
            // AskForRendering is added to the template's Button after Item's listeners, so it is
            // last in the list.
            Listen(chromosome.chromosomePrefab.GetComponent<Button>(), data, "AskForRendering");

            // The annotation panel is also kept in GenomeManager, and its advanced buttons are
            // built under its enabled part.
            GV_FileSystemAnnotation annotation = gm.GV_FileSystemAnnotation = Panel("Annotation", out on, out off, "No chromosome has been selected").AddComponent<GV_FileSystemAnnotation>();
            annotation.data = data;
            annotation.title = title;
            annotation.info = info;
            annotation.annotationButton = tab[5];
            annotation.panelEnabled = on;
            annotation.panelDisabled = off;
            annotation.scrollContent = Scroll(on);
            annotation.annotationPrefab = Item("Annotation Item", "SetAnnotation");
            annotation.annotationButtons = new List<GameObject>();
            AnnotationMenu(gm.AnnotationVisuals, annotation, on);

            // The gene panel shows the same message as the annotation panel and has no list, only
            // a Genes toggle.
            GV_FileSystemGene gene = Panel("Gene", out on, out off, "No chromosome has been selected").AddComponent<GV_FileSystemGene>();
            gene.data = data;
            gene.title = title;
            gene.geneButton = tab[6];
            gene.panelEnabled = on;
            gene.panelDisabled = off;
            GV_GeneButton geneButton = Button("Genes", on.transform, null, null).gameObject.AddComponent<GV_GeneButton>();
            Listen(geneButton.GetComponent<Button>(), geneButton, "Toggle");
            geneButton.geneVisuals = gm.GeneVisuals.gameObject;
            // This State label is the gene visuals' textObj, while the Menu's gene button label is
            // its textObj2.
            geneButton.textObj = gm.GeneVisuals.textObj = Label("State", geneButton, "Off").gameObject;

            // The panels are handed to the status component last, once all of them exist.
            state.speciesMenu = species.gameObject;
            state.genomeSetMenu = genomeSet.gameObject;
            state.cellTypeMenu = cellType.gameObject;
            state.modelSetMenu = modelSet.gameObject;
            state.chromosomeMenu = chromosome.gameObject;
            state.annotationMenu = annotation.gameObject;
            state.geneMenu = gene.gameObject;
        }

        // Under the annotation list: enable, re-enable or disable the chosen set, and its colour through the colour menu
        static void AnnotationMenu(GV_AnnotationVIsuals visuals, GV_FileSystemAnnotation annotation, GameObject panel)
        {
            // The advanced buttons start hidden, and the colour menu component sits on the same
            // object.
            GameObject buttons = annotation.advancedButtonsContainer = Object("Advanced", panel.transform, false);
            GV_AnnotationColorMenu colors = annotation.GV_AnnotationColorMenu = buttons.AddComponent<GV_AnnotationColorMenu>();
            colors.GV_AnnotationVIsuals = visuals;
            // The swatch opens or closes the colour menu.
            Button swatch = Button("Color", buttons.transform, colors, "ToggleColorMenu");
            colors.activeColorSwatch = swatch.gameObject;
            swatch.gameObject.AddComponent<Image>();
            // Enable and Re-enable both call ToggleOn, and Disable calls ToggleOff.
            GameObject enable = annotation.enableAnnotation_btn = Button("Enable", buttons.transform, visuals, "ToggleOn").gameObject;
            GameObject reenable = annotation.reenableAnnotation_btn = Button("Re-enable", buttons.transform, visuals, "ToggleOn").gameObject;
            GameObject disable = annotation.disableAnnotation_btn = Button("Disable", buttons.transform, visuals, "ToggleOff").gameObject;
            // Each shows the buttons GB_ButtonManager.SetAnnotationAdvanceButtons gives the new state
            Listen(Listen(enable.GetComponent<Button>(), enable, "SetActive", false), disable, "SetActive", true);
            // Re-enable hides itself, and Disable shows Re-enable.
            Listen(reenable.GetComponent<Button>(), reenable, "SetActive", false);
            Listen(disable.GetComponent<Button>(), reenable, "SetActive", true);

            GameObject menu = colors.colorMenuContainer = Object("ColorMenu", buttons.transform, false);
            colors.BtnContainer = Object("Colors", menu.transform);
            // The swatch template passes its own object to UpdateColor and is hidden once it is
            // kept as the prefab.
            Button color = Button("Swatch", colors.BtnContainer.transform, null, null);
            color.gameObject.AddComponent<Image>();
            color.gameObject.AddComponent<Animator>();
            Listen(color, colors, "UpdateColor", color.gameObject);
            colors.ColorSelectorBtn_prefab = color.gameObject;
            color.gameObject.SetActive(false);
            // Save calls UpdateAnnotationColor and then closes the menu by passing false.
            colors.SaveButton = Listen(Button("Save", menu.transform, visuals, "UpdateAnnotationColor"), colors, "ToggleColorMenu", false).gameObject;
            // Save And Enable calls ToggleOn, closes the menu, hides Enable and shows Disable, as
            // Enable does.
            Button create = Listen(Button("Save And Enable", menu.transform, visuals, "ToggleOn"), colors, "ToggleColorMenu", false);
            colors.SaveAndCreateButton = Listen(Listen(create, enable, "SetActive", false), disable, "SetActive", true).gameObject;
            // Cancel calls CancelUpdate and then closes the menu.
            Listen(Button("Cancel", menu.transform, colors, "CancelUpdate"), colors, "ToggleColorMenu", false);
        }

        // Measurements: the list of those kept, and a new one measured between two kept points (their panels' "Measure")
        static void Measurements(GenomeManager gm, GameObject section, GameObject main)
        {
            // The measure manager and its record list live on the section object.
            MeasureManager manager = gm.MeasureManager = section.AddComponent<MeasureManager>();
            manager.databaseList = new List<MeasureManager.MeasureRecord>();
            // The NoModel message becomes section 0 in the list below.
            GameObject noModel = Message("NoModel", section.transform, "Load a chromosome to measure on it");

            MeasureManager_List list = manager.MeasureManager_List = Add<MeasureManager_List>("List", section);
            list.Items = new List<GameObject>();
            list.containerActive = Object("Measurements", list);
            list.listContainer = Object("Items", list.containerActive.transform);
            // containerActive holds the items and containerInactive the note shown when there are
            // none.
            list.containerInactive = Object("Empty", list);
            Label("Text", list.containerInactive.transform, "No measurements");
            Button("Add", list.transform, list, "AddItem");
            list.Edit_btn = Button("Edit", list.transform, list, "EditItem");
            list.Delete_btn = Button("Delete", list.transform, list, "DeleteItem");
            list.Select_btn = Button("Select", list.transform, list, "SelectItem");
            // Edit, Delete and Select start off.
            list.Edit_btn.interactable = list.Delete_btn.interactable = list.Select_btn.interactable = false;
            // The row template is a Button that calls its own SelectItem and shows the ID, the
            // distance and both points.
            MeasureManager_Button item = Add<MeasureManager_Button>("Measurement");
            Listen(item.gameObject.AddComponent<Button>(), item, "SelectItem");
            item.id_label = Label("ID", item);
            item.distance_label = Label("Distance", item);
            item.position1_label = Label("Point 1", item);
            item.position2_label = Label("Point 2", item);
            list.measurementButton_prefab = Prefab(item.gameObject);

            MeasureManager_Measure measure = manager.MeasureManager_Measure = Add<MeasureManager_Measure>("Measure", section);
            measure.positions = new List<Vector3>();
            // Measurement lines are kept under a top-level MeasurementLines object.
            measure.container = Object("MeasurementLines");
            MeasureManager_Measurement line = Add<MeasureManager_Measurement>("Measurement");
            line.DataPanels = new List<GameObject>();
            line.line = Add<LineRenderer>("Line", line);
            // The line template has two positions and starts hidden.
            line.line.positionCount = 2;
            line.line.gameObject.SetActive(false);
            measure.measurementPrefab = Prefab(line.gameObject);
            // Three messages, one per step: the first point, the second point, then the distance.
            measure.messages = new[] { "Keep a point on the model, then press Measure on its panel", "Now the second point", "Distance" }
                .Select(text => Label("Message", measure, text).gameObject).ToArray();
            measure.position1_label = Label("Point 1", measure, "---");
            measure.position2_label = Label("Point 2", measure, "---");
            measure.distance_label = Label("Distance", measure, "---");
            // The two point buttons are built with no target.
            measure.point1_btn = Button("First Point", measure.transform, null, null);
            measure.point2_btn = Button("Second Point", measure.transform, null, null);
            // Done calls EnableSection with 2, which is the Measure object in sections.
            measure.distance_btn = Button("Done", measure.transform, manager, "EnableSection", 2);
            // The order is 0 NoModel, 1 List, 2 Measure, 3 a hidden Edit object.
            manager.sections = new[] { noModel, list.gameObject, measure.gameObject, Object("Edit", section.transform, false) };
            Button("Back", section.transform, section.GetComponent<GB_SwitchMenu>(), "switchMenu", main);
        }

        // The panel of a kept region: its range, its tabs (a button over each), and the buttons to measure from it and remove it
        static GameObject DataPanel(MeasureManager_Measure measure, Transform templates)
        {
            // The panel template sits under the hidden templates and has its own canvas.
            GV_DataPanel panel = Add<GV_DataPanel>("DataPanel", templates);
            panel.gameObject.AddComponent<Canvas>();
            panel.border = Add<Image>("Border", panel);
            panel.chromosome = Label("Chromosome", panel);
            panel.bases = Label("Bases", panel);
            panel.NoDataPanel = Message("NoData", panel, "No genes or annotations shown here");
            panel.btnContent = Add<RectTransform>("Buttons", panel);
            panel.tabContent = Add<RectTransform>("Tabs", panel);
            // The tab button is built with no parent or target, and GV_Btn gets the button's Text
            // child as its name.
            Button tab = Button("Tab", null, null, null);
            tab.gameObject.AddComponent<GV_Btn>().btnName = tab.GetComponentInChildren<Text>();
            panel.btnPrefab = Prefab(tab.gameObject);
            // The gene and annotation tabs are plain Text prefabs.
            panel.geneTabPrefab = Prefab(Add<Text>("Genes").gameObject);
            panel.annoTabPrefab = Prefab(Add<Text>("Annotations").gameObject);
            // The graph tab holds a GraphChart on its own object.
            DataPanel_Graph_GV graph = Add<DataPanel_Graph_GV>("Graph");
            graph.Graph = graph.gameObject.AddComponent<GraphChart>();
            panel.graphTabPrefab = Prefab(graph.gameObject);
            // Measure passes the panel object to HoverPoint_Add.
            Button("Measure", panel.transform, measure, "HoverPoint_Add", panel.gameObject);
            Button("Remove", panel.transform, panel, "Remove");
            return panel.gameObject;
        }

        // Search: a position typed on the number pads (SearchManager_Model), or a gene by name (SearchManager_Gene). Until a
        // chromosome is chosen page 5 stands for the position's page 1, and while genes are off page 6 for the genes' page 2;
        // the number pads are pages 3 and 4.
        static void Search(GenomeManager gm, GameObject section, GameObject main)
        {
            SearchManager search = section.AddComponent<SearchManager>();
            Transform pages = Object("Pages", section.transform).transform;
            // Home shows the current species, genome set, model set and chromosome.
            GameObject home = Object("Home", section.transform, false);
            search.species_txt = Label("Species", home.transform);
            search.genomeSet_txt = Label("Genome Set", home.transform);
            search.modelSet_txt = Label("Model Set", home.transform);
            search.chromosome_txt = Label("Chromosome", home.transform);
            GameObject position = Object("Position", section.transform, false), gene = Object("Gene", section.transform, false);

            // The position form has fields for species, genome set, model set and chromosome, a
            // chromosome dropdown, and the start and end fields.
            SearchManager_Model form = position.AddComponent<SearchManager_Model>();
            form.Species = Add<InputField>("Species", position);
            form.GenomeSet = Add<InputField>("Genome Set", position);
            form.ModelSet = Add<InputField>("Model Set", position);
            form.Chromosome = Add<InputField>("Chromosome", position);
            form.ChromosomeList = Add<Dropdown>("Chromosome List", position);
            // StartPos and startInputField hold the same field, as do EndPos and endInputField.
            form.StartPos = form.startInputField = Add<InputField>("Start", position);
            form.EndPos = form.endInputField = Add<InputField>("End", position);
            // Each field opens its number pad and checks the range as it changes
            GameObject Pad(InputField field, int type)
            {
                field.onValueChanged.AddPersistentListener(form, "EnableSubmitBtnCheck");
                Listen(field.gameObject.AddComponent<Button>(), form, "ActivateNumpad", type);
                NumberPadManager pad = NumberPad(field, field.name + " Pad", section.transform);
                pad.gameObject.SetActive(false);
                return pad.gameObject;
            }
            form.start_numPad = Pad(form.StartPos, 1);
            form.end_numPad = Pad(form.EndPos, 2);
            form.submitBtn = Button("Search", position.transform, form, "RunSearch");
            // The form shares HoverMeshManager's hover mesh prefab and search material.
            form.HoverMesh_prefab = gm.HoverMeshManager.HoverMesh_prefab;
            form.searchMaterial = gm.HoverMeshManager.searchMaterial;

            // Genes whose name holds the text typed (from 3 letters on), a row each; a row chosen is flown to
            SearchManager_Gene genes = gm.SearchManager_Gene = gene.AddComponent<SearchManager_Gene>();
            genes.Gene = Add<InputField>("Name", gene);
            // Each change of the name calls EnableSubmitBtnCheck.
            genes.Gene.onValueChanged.AddPersistentListener(genes, "EnableSubmitBtnCheck");
            genes.submitBtn = Button("Search", gene.transform, genes, "RunSearch");
            genes.container = Object("Results", gene.transform);
            genes.itemsButtons_list = new List<GameObject>();
            genes.activeGenes = new List<string>();
            // The result row template calls its own SelectItem and shows the name, chromosome,
            // start, end, strand and position.
            GeneSearch_Button row = Add<GeneSearch_Button>("Gene");
            Listen(row.gameObject.AddComponent<Button>(), row, "SelectItem");
            row.label = Label("Name", row);
            row.chromosome_label = Label("Chromosome", row);
            row.startPos_label = Label("Start", row);
            row.endPos_label = Label("End", row);
            row.direction_label = Label("Strand", row);
            row.position_label = Label("Position", row);
            genes.buttonPrefab = Prefab(row.gameObject);

            GameObject noChromosome = Message("No Chromosome", section.transform, "Choose a chromosome to search in", true);
            GameObject noGenes = Message("No Genes", section.transform, "Show the genes to search them");
            // The seven panels' indexes are 0 Home, 1 Position, 2 Gene, 3 and 4 the start and end
            // pads, 5 No Chromosome and 6 No Genes.
            search.searchPanels = new[] { home, position, gene, form.start_numPad, form.end_numPad, noChromosome, noGenes };
            // Select passes each button's index, so Home calls EnablePanel with 0, Position with 1
            // and Gene with 2.
            search.searchPanelsBtns = new[] { "Home", "Position", "Gene" }.Select((name, i) => Button(name, pages, search, "EnablePanel", i).gameObject).ToArray();
            // The Off buttons for Position and Gene have no handler and are made uninteractable.
            search.searchPanelsDisabledBtns = new[] { "Position", "Gene" }.Select(name => Button(name + " (Off)", pages, null, null).gameObject).ToArray();
            foreach (GameObject off in search.searchPanelsDisabledBtns)
                off.GetComponent<Button>().interactable = false;
            Button("Back", section.transform, section.GetComponent<GB_SwitchMenu>(), "switchMenu", main);
        }

        // Settings: each choice is saved, and applied by GV_SettingsManager
        static void Settings(GV_SettingsManager settings, GameObject section, GameObject main)
        {
            // Row makes one button per value, labelled with the number and passing it; Speed, for
            // example, gives 5, 10 and 20 to SetPlayerSpeed.
            void Row(string name, string method, params int[] values)
            {
                Transform row = Object(name, section.transform).transform;
                foreach (int value in values)
                    Button(value.ToString(), row, settings, method, value);
            }
            Row("Speed", "SetPlayerSpeed", 5, 10, 20);
            Row("Model Scale", "SetModelScale", 1, 2, 3);
            Row("Sequence Selection", "SetSequenceSelection", 10, 50, 100);
            Row("Music", "SetSoundVolume", 0, 50, 100);
            Transform colours = Object("World Colour", section.transform).transform;
            // Each colour button calls the three channel setters in turn; Blue, for example, gives
            // 40, 60 and 120.
            foreach ((string name, int red, int green, int blue) in new[] { ("White", 255, 255, 255), ("Black", 0, 0, 0), ("Blue", 40, 60, 120) })
                Listen(Listen(Button(name, colours, settings, "SetColorRed", red), settings, "SetColorGreen", green), settings, "SetColorBlue", blue);
            Button("Back", section.transform, section.GetComponent<GB_SwitchMenu>(), "switchMenu", main);
        }

        // Screenshots: the button to take one (hidden while it is taken), the gallery, one shown large, and its share form
        static void Screenshots()
        {
            // The system has its own canvas, and its menu starts hidden.
            ScreenshotSystem system = Add<ScreenshotSystem>("Screenshot [System]");
            system.gameObject.AddComponent<Canvas>();
            system.ScreenshotButtonContainer = Object("Buttons", system);
            Button("Take", system.ScreenshotButtonContainer.transform, system, "TakeScreenshot");
            Button("Screenshots", system.ScreenshotButtonContainer.transform, system, "ToggleScreenshotMenu");
            GameObject menu = system.ScreenshotSystemContainer = Object("Menu", system, false);

            ScreenshotSystem_ViewAll all = Add<ScreenshotSystem_ViewAll>("Gallery", menu);
            system.ScreenshotsContainer = all.gameObject;
            all.ScreenshotSystem = system;
            all.imagesContainer = Object("Images", all);
            // Square thumbnails, three a row
            all.gameObject.AddComponent<ResponsiveCells>().container = all.imagesContainer;
            Grid(all.imagesContainer);
            // Each thumbnail calls its own LoadImage.
            ScreenshotSystem_Thumbnail thumbnail = Add<ScreenshotSystem_Thumbnail>("Screenshot");
            Listen(thumbnail.gameObject.AddComponent<Button>(), thumbnail, "LoadImage");
            thumbnail.text = Label("Name", thumbnail);
            thumbnail.image = Add<Image>("Image", thumbnail);
            all.screenshotSaved_prefab = Prefab(thumbnail.gameObject);
            Button("Delete All", all.transform, system, "DeleteAllScreenshots");
            Button("Close", menu.transform, system, "MinimizeScreenshotMenu");

            ScreenshotSystem_ViewSingle single = Add<ScreenshotSystem_ViewSingle>("View", menu);
            system.ScreenshotContainer = single.gameObject;
            single.ScreenshotSystem = system;
            single.image = Add<Image>("Image", single);
            single.file = Label("File", single);
            Button("Open Folder", single.transform, single, "OpenImagesFolder");
            EmailManagerForm share = single.EmailManagerForm = Add<EmailManagerForm>("Share", menu);
            // Share calls SetShare and then shows the share form.
            Listen(Button("Share", single.transform, single, "SetShare"), share.gameObject, "SetActive", true);
            Button("Close", single.transform, single.gameObject, "SetActive", false);

            ShareForm(share);
            Button("Close", share.transform, share.gameObject, "SetActive", false);
            // The single view and the share form are hidden only after ShareForm has built into
            // them.
            single.gameObject.SetActive(false);
            share.gameObject.SetActive(false);
        }

        // The add-model panel of the older viewer's data menu (GB_ManageModelData in add mode) with the file browser it
        // opens in front of the camera
        static void AddModelPanel(GB_ManageModelData data, GameObject section)
        {
            // The five fields take the parts of the model being added; Browse and Add call the
            // form's own methods.
            GB_BrowseToGenomeDatabase add = Add<GB_BrowseToGenomeDatabase>("AddModel", section);
            add.data = data;
            add.speciesText = Add<InputField>("Species", add);
            add.genomeSetText = Add<InputField>("Genome Set", add);
            add.cellTypeText = Add<InputField>("Cell Type", add);
            add.modelSetText = Add<InputField>("Model Set", add);
            add.chromosomeText = Add<InputField>("Chromosome", add);
            Button("Browse", add, add, "BrowseModel");
            Button("Add", add, add, "AddModel");
            add.browser = Add<GB_OpenFileBrowserVR>("Browser", add);

            // The browser: its rows sit six levels under it (GB_FileBrowserPrefab.GetBrowser) and show their name two levels down
            GB_FileBrowser browser = Add<GB_FileBrowser>("FileBrowser");
            // The panel sits under a canvas child of the browser, and scrollContent is Content
            // under Viewport under ScrollView.
            Transform panel = Object("Panel", Add<Canvas>("Canvas", browser)).transform;
            browser.titleTextBox = Label("Title", panel).gameObject;
            browser.scrollContent = Object("Content", Object("Viewport", Object("ScrollView", panel).transform).transform);
            // Directory rows call ChangeDirectory and file rows ReturnFilePath.
            browser.directoryPrefab = BrowserRow("Directory", "ChangeDirectory");
            browser.filePrefab = BrowserRow("File", "ReturnFilePath");
            Button("Up", panel, browser, "PrecedentFolder");
            Button("Home", panel, browser, "DefaultFolder");
            // The browser becomes a prefab that GB_OpenFileBrowserVR keeps.
            add.browser.fileBrowserPrefab = Prefab(browser.gameObject);
        }

        static GameObject BrowserRow(string name, string method)
        {
            // The row's text is under a Name child, and the row's click goes to its
            // GB_FileBrowserPrefab.
            Button row = Add<Button>(name);
            Label("Text", Object("Name", row).transform);
            Listen(row, row.gameObject.AddComponent<GB_FileBrowserPrefab>(), method);
            return Prefab(row.gameObject);
        }

        // The developers' test scene, which the debug panel opens: MelodyTest's file, Test_GV's centre marker, the log demo, the
        // arrow demo, an object dragged with the mouse, a model CSV typed in drawn as a line
        static void DeveloperTests()
        {
            // The camera sits at z = -10, tagged MainCamera, and the arrow demo below tracks from
            // it.
            Camera camera = Add<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Add<EventSystem>("EventSystem");
            Canvas canvas = Add<Canvas>("Canvas");
            LogSystem log = LogConsole(canvas);
            Add<LogSystem_Demo>("LogSystem_Demo").LogSystem = log;
            // Back opens the viewer through UI_Functions.
            Button("Back", canvas, Add<UI_Functions>("UI_Functions"), "OpenScene", "Development (Scene)_GV");

            MelodyTest melody = Add<MelodyTest>("MelodyTest", canvas);
            melody.LogSystem = log;
            // MelodyTest shares the scene's log console.
            Button("Write File", melody, melody, "writeToPersistentDataPath");
            Button("Read File", melody, melody, "readToPersistentDataPath");

            // Eight points at the corners of a box from (0, 0, 0) to (2, 4, 6)
            Test_GV points = Add<Test_GV>("Test_GV");
            points.MarkersContainer = Object("Markers");
            points.PointsObjs = new List<GameObject>();
            for (int i = 0; i < 8; i++)
            {
                points.PointsObjs.Add(Object("Point " + (i + 1), points));
                // The parts of i pick the corner: i % 2 gives x, i / 2 % 2 gives y and i / 4 gives
                // z, so Point 6 (i = 5) sits at (2, 0, 6) and Point 4 (i = 3) at (2, 4, 0).
                points.PointsObjs[i].transform.position = new Vector3(i % 2 * 2, i / 2 % 2 * 4, i / 4 * 6);
            }
            Button("Centre Marker", canvas, points, "SetupCenterMarker");

            // The arrow at the screen's edge that points at a box behind the camera, on its right
            GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
            box.name = "Tracked";
            box.transform.position = new Vector3(10f, 0f, -20f);
            ArrowSystem_Demo demo = Add<ArrowSystem_Demo>("ArrowSystem_Demo", canvas);
            // The demo and the manager share the one arrow and the tracked box, and the arrow
            // reads the camera and the box directly.
            ArrowSystem_Manager arrows = demo.gameObject.AddComponent<ArrowSystem_Manager>();
            arrows.On_btn = Object("On", demo);
            arrows.Off_btn = Object("Off", demo);
            ArrowElement_GV arrow = Add<ArrowElement_GV>("Arrow", demo);
            arrow.ArrowSystem_Manager = arrows;
            arrow.MainCamera = camera;
            arrow.TrackingObject = box;
            arrow.ArrowContainer = Object("Container", arrow);
            arrow.ArrowElement = Add<Image>("Arrow", arrow.ArrowContainer).gameObject;
            demo.ArrowElement = arrows.ArrowElement = arrow.gameObject;
            demo.TrackingObject = arrows.TrackingObject = box;
            Button("Track", canvas, demo, "SetupArrowTracking");

            GameObject draggable = GameObject.CreatePrimitive(PrimitiveType.Cube);
            draggable.name = "Draggable";
            // A second cube that can be dragged.
            draggable.AddComponent<GV_Draggable>();

            Model_LineRender_GV line = Add<Model_LineRender_GV>("Model Line");
            line.LineRender = line.gameObject.AddComponent<LineRenderer>();
            // The text typed is passed to Setup when editing ends.
            Add<InputField>("Model File", canvas).onEndEdit.AddPersistentListener(line, "Setup");
        }
    }
}
