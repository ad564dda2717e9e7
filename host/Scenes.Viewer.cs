/*
 * Builds the GenomeViewer_GV scene in code. RegisterViewer registers the builder, and the builder
 * creates the GenomeManager_GV first. It then passes that manager to ViewerPlayer, ViewerVisuals,
 * ViewerMenu and Screenshots, which create the other managers and store them back on it. The
 * manager is the shared hub: later steps read what earlier ones stored on it, such as the
 * Interaction object, the hover mesh prefab and material, and the DataPanelManager, so the order
 * of those calls matters. Buttons, toggles, sliders and dropdowns are wired to their handlers by
 * method-name strings, and section dictionaries are filled by enumerating keys the components
 * already hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChartAndGraph;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Genome3D.Host
{
    // The newer viewer, GenomeViewer_GV: GenomeManager_GV and the managers it hands out, the player with its four rigs,
    // the menu with its sections, and the prefabs they instantiate.
    static partial class Scenes
    {
        /// <summary>
        /// Twelve swatch colours as #RRGGBB strings. The colour selector gets one swatch per entry,
        /// with ids "1" to "12". The annotation colour list puts "#FFFFFF" in front of these, so
        /// list index n holds SwatchColors[n - 1]: swatch "1" lines up with index 1, "#0010FF".
        /// Editing this array changes both in step.
        /// </summary>
        static readonly string[] SwatchColors = { "#0010FF", "#CCCCCC", "#DDDDDD", "#FFFFFF", "#000000", "#C1C1C1", "#F1F1F1", "#D1D1D1", "#DDDFFF", "#FFFDDD", "#CCCDDD", "#DDDCCC" };

        /// <summary>
        /// Registers GenomeViewer_GV as the builder for the scene of the same name; the builder is
        /// only passed here, not called.
        /// </summary>
        static void RegisterViewer()
        {
            Engine.RegisterScene("GenomeViewer_GV", GenomeViewer_GV);
        }

        static void GenomeViewer_GV()
        {
            // The manager comes first because every later step either parents objects to it or
            // stores what it builds on it. Database, RenderSystem, Settings and Audio get gm as
            // parent, while the debug manager, player, menu and screenshots are added without one.
            GenomeManager_GV gm = Add<GenomeManager_GV>("GenomeManager");
            gm.Database = Add<Database_GV>("Database", gm);
            // One FileSystem_GV sits on the database's object; the gene and disease search
            // databases built later are handed this same instance.
            gm.Database.FileSystem = gm.Database.gameObject.AddComponent<FileSystem_GV>();
            gm.RenderSystem = Add<RenderSystem_GV>("RenderSystem", gm);
            gm.LoadingManager = Loading();
            LogSystem log = LogConsole(null, false);
            log.Menu = LogMenu(log);
            // The log console's first child and its menu join gm.DeveloperObjects, the same list
            // the debug canvas is added to below.
            gm.DeveloperObjects.AddRange(new[] { log.transform.GetChild(0).gameObject, log.Menu });
            // The debug panel (F1), shown in developer mode too
            DebugManager_GV debug = Add<DebugManager_GV>("DebugManager");
            debug.GenomeManager = gm;
            debug.DebugCanvas = Object("DebugCanvas", debug, false);
            debug.debugText = Add<TextMeshProUGUI>("Text", debug.DebugCanvas);
            // Each handler is named as a string on the debug manager, with an optional string
            // argument as for "MainMenu_GV"; renaming a handler means changing the string here
            // too.
            Button("Test Hover Mesh", debug.DebugCanvas.transform, debug, "GenerateHoverMesh_Test1");
            Button("Copy", debug.DebugCanvas.transform, debug, "CopyToClipboard");
            Button("Center User", debug.DebugCanvas.transform, debug, "CenterUser");
            Button("Main Menu", debug.DebugCanvas.transform, debug, "LoadLevel", "MainMenu_GV");
            gm.DeveloperObjects.Add(debug.DebugCanvas);
            // Settings must exist before the menu is built, because SettingsMenu hands gm.Settings
            // to the settings panel.
            gm.Settings = Add<Settings_GV>("Settings", gm);
            gm.Settings.GenomeManager = gm;
            gm.Settings.EnableStart = false;
            // ViewerVisuals sets gm.Interaction.HoverMeshManager, so the player, which creates
            // gm.Interaction, must come first. The search menus copy gm.HoverMeshManager's prefab
            // and material, and the data panels menu reads gm.DataPanelManager, so visuals must
            // come before the menu. Reordering these calls would read those fields before they are
            // set.
            ViewerPlayer(gm);
            ViewerVisuals(gm);
            ViewerMenu(gm);
            Screenshots(gm);
            gm.AudioManager = Add<AudioManager_GV>("Audio", gm);
            gm.AudioManager.BackgroundMusicEnable = true;
            gm.AudioManager.BackgroundMusicAudioSource = gm.AudioManager.gameObject.AddComponent<AudioSource>();
            // The sound clip prefab is an AudioSource on its own object, while the music source
            // sits on the audio manager's own object.
            gm.AudioManager.SoundClip_prefab = Prefab(Add<AudioSource>("SoundClip").gameObject);
            // Each clip has 4410 samples, one channel, 44100 Hz and is not streamed: 4410 / 44100
            // gives 0.1 seconds. The clip names double as the keys of the AudioClip dictionary.
            foreach (string clip in new[] { "BackgroundMusic", "MouseSelect", "MouseOver", "HoverCheckpoint" })
                gm.AudioManager.AudioClip[clip] = AudioClip.Create(clip, 4410, 1, 44100, false);
        }

        // Player_GV with a rig per experience; Setup turns on the one PlayerPrefs "experience" names
        static void ViewerPlayer(GenomeManager_GV gm)
        {
            // The player and, on the next lines, the Interaction component are each stored in two
            // places by chained assignment, so both references name one component.
            Player_GV player = gm.Player = Add<Player_GV>("Player");
            player.GenomeManager = gm;
            gm.Interaction = player.InteractionManager = Add<Interaction_GV>("Interaction", gm);
            gm.Interaction.GenomeManager = gm;
            gm.Interaction.HoverObj = Object("HoverPoint", gm.Interaction, false);

            // Each rig fills the player's object, camera and controller fields through Rig's out
            // parameters. Only the Screen rig gets a ControllerScreen_GV and an
            // InteractionScreen_GV pointer. The Vr rig gets nothing more here, and the Mobile
            // rig's interaction object is a bare object.
            player.ScreenObj = Rig("Screen", player, out player.ScreenCam, out player.ScreenController);
            ControllerScreen_GV controller = player.ScreenController.AddComponent<ControllerScreen_GV>();
            controller.Player = player;
            InteractionScreen_GV pointer = Add<InteractionScreen_GV>("Interaction", player.ScreenObj);
            pointer.Player = player;
            player.ScreenInteraction = pointer.gameObject;
            player.VrObj = Rig("Vr", player, out player.VrCam, out player.VrController);
            player.MobileObj = Rig("Mobile", player, out player.MobileCam, out player.MobileController);
            player.MobileInteraction = Object("Interaction", player.MobileObj.transform);
            // On a phone one finger turns the view (RotateCamera3), two pinch it nearer (CameraMovement_GV); the lock stops the pinch
            RotateCamera3 rotate = player.MobileController.AddComponent<RotateCamera3>();
            // RotateCamera3 turns the Mobile rig's own camera, taken from the object Rig created;
            // it and the pinch component both sit on the Mobile controller.
            rotate.cam = player.MobileCam.GetComponent<Camera>();
            rotate.NewMode = true;
            rotate.GenomeManager = gm;
            CameraMovement_GV pinch = player.MobileController.AddComponent<CameraMovement_GV>();
            pinch.GenomeManager = gm;
            // The Lock toggle is a child of the Mobile controller, and every change of its value
            // calls LockMovement_Btn on the player.
            Add<Toggle>("Lock", player.MobileController).onValueChanged.AddPersistentListener(player, "LockMovement_Btn");
            player.ArObj = Rig("Ar", player, out player.ArCam, out player.ArController);
            // The phone held 1.5 above the floor the AR stand-in finds its plane on
            player.ArCam.transform.localPosition = new Vector3(0f, 1.5f, 0f);
            // The AR marker is a PlaceObjectsOnPlane under the AR rig. It is both ARManager's
            // PlaceObjectsOnPlane and gm.CenterTargetObject, so gm's centre target is that marker
            // object.
            ARManager ar = player.ArObj.AddComponent<ARManager>();
            ar.PlaceObjectsOnPlane = Add<PlaceObjectsOnPlane>("Marker", player.ArObj);
            gm.CenterTargetObject = ar.PlaceObjectsOnPlane.gameObject;
        }

        /// <summary>
        /// Builds one rig under the player, created with the false flag. It holds a Camera object
        /// tagged MainCamera and an empty Controller object, returned through out parameters so
        /// callers store them straight into the player's fields. All four rigs tag their camera
        /// MainCamera. Unity's Camera.main returns the first enabled camera with that tag, so its
        /// result depends on which rig is active.
        /// </summary>
        static GameObject Rig(string name, Player_GV player, out GameObject camera, out GameObject controller)
        {
            GameObject rig = Object(name, player, false);
            camera = Add<Camera>("Camera", rig).gameObject;
            camera.tag = "MainCamera";
            controller = Object("Controller", rig.transform);
            return rig;
        }

        /// <summary>
        /// Every material colour in this scene goes through this helper, from a #RRGGBB string via
        /// Html and Paint.
        /// </summary>
        static Material Colored(string color) => Paint(Html(color));

        static Color Html(string color)
        {
            ColorUtility.TryParseHtmlString(color, out Color c);
            return c;
        }

        // The model, genes, annotations, hover meshes and checkpoints drawn in the world
        static void ViewerVisuals(GenomeManager_GV gm)
        {
            // Models holds the model instances and ModelCenter_Obj is a separate child. The model
            // prefab carries a MeshCollider alongside the segment and model scripts, and
            // confidence is its own component under gm.
            ModelVisuals_GV models = gm.ModelVisuals = Add<ModelVisuals_GV>("ModelVisuals", gm);
            models.GenomeManager = gm;
            models.Models = Object("Models", models);
            models.ModelCenter_Obj = Object("ModelCenter", models);
            models.Model_prefab = MeshPrefab("Model", typeof(MeshCollider), typeof(GV_ModelRender__Element), typeof(Segment_GV), typeof(Model_GV));
            models.SplineMaterial = Colored("#4CAF50");
            models.ModelConfidence = Add<ModelConfidence_GV>("ModelConfidence", gm);
            models.ModelConfidence.GenomeManager = gm;

            GeneVisuals_GV genes = gm.GeneVisuals = Add<GeneVisuals_GV>("GeneVisuals", gm);
            genes.GenomeManager = gm;
            // Genes are parented to the GeneVisuals object itself, rather than to a child
            // container.
            genes.Genes = genes.gameObject;
            genes.Gene_prefab = MeshPrefab("Gene", typeof(GenePrefab_GV));
            genes.posDirectionMaterial = Colored("#2196F3");
            genes.negDirectionMaterial = Colored("#F44336");

            AnnotationVisuals_GV annotations = gm.AnnotationVisuals = Add<AnnotationVisuals_GV>("AnnotationVisuals", gm);
            annotations.GenomeManager = gm;
            annotations.Annotations = annotations.gameObject;
            // Two annotation prefabs are kept: an empty Annotation object and an AnnotationSegment
            // mesh with the element script.
            annotations.Annotation_prefab = Prefab(new GameObject("Annotation"));
            annotations.AnnotationPrefab = MeshPrefab("AnnotationSegment", typeof(AnnotationVisuals_Element_GV));
            annotations.annotationMaterial = Colored("#FFFFFF");
            // Thirteen colours: "#FFFFFF" followed by the twelve SwatchColors, each parsed by
            // Html. Index 0 is the white added here, and index 5 is SwatchColors[4], "#000000".
            annotations.AnnotationColors = new[] { "#FFFFFF" }.Concat(SwatchColors).Select(Html).ToList();

            gm.HoverMeshManager = Add<HoverMeshManager_GV>("HoverMeshManager", gm);
            gm.HoverMeshManager.GenomeManager = gm;
            gm.HoverMeshManager.HoverMesh_prefab = MeshPrefab("HoverMesh", typeof(HoverMesh_GV));
            // The hover mesh prefab's renderer gets the yellow material, and searchMaterial is
            // kept separately. The position, gene and disease-gene searches copy both, so these
            // must be set before ViewerMenu runs.
            gm.HoverMeshManager.HoverMesh_prefab.GetComponent<MeshRenderer>().sharedMaterial = Colored("#FFEB3B");
            gm.HoverMeshManager.searchMaterial = Colored("#FF9800");
            // gm.Interaction was created in ViewerPlayer. From here on, Interaction_GV and gm
            // share one hover mesh manager and one selected-region manager.
            gm.Interaction.HoverMeshManager = gm.HoverMeshManager;
            gm.HoverMeshSelectedManager = gm.Interaction.HoverMeshSelectedManager = Add<HoverMeshSelectedManager_GV>("HoverMeshSelectedManager", gm);
            gm.HoverMeshSelectedManager.GenomeManager = gm;
            // SelectedRegions starts as an empty list, not null.
            gm.HoverMeshSelectedManager.SelectedRegions = new List<GameObject>();

            DataPanel_CheckPointManager_GV checkPoints = Add<DataPanel_CheckPointManager_GV>("CheckPoints", gm);
            checkPoints.GenomeManager = gm;
            checkPoints.Container = checkPoints.gameObject;
            // The checkpoint is assembled on a plain object before it becomes a prefab. It gets
            // the checkpoint script, given its own LineRenderer prefab for the hover line, and a
            // SphereCollider on a child.
            GameObject checkPoint = new GameObject("CheckPoint");
            checkPoint.AddComponent<DataPanel_CheckPoint_GV>().HoverLine_Prefab = Prefab(new GameObject("HoverLine", typeof(LineRenderer)));
            Add<SphereCollider>("Collider", checkPoint);
            checkPoints.CheckPoint_Prefab = Prefab(checkPoint);
            // One DataPanelManager_GV is stored under both gm fields and given the checkpoint
            // manager; DataPanelsMenu later adds the data panel system to it.
            gm.DataPanelManager = gm.DataPanel_Manager = Add<DataPanelManager_GV>("DataPanelManager", gm);
            gm.DataPanelManager.GenomeManager = gm;
            gm.DataPanelManager.CheckPointManager = checkPoints;
        }

        // The menu canvas: a bar opening its sections (genome, search, data panels, bookmarks, tutorial), the confidence score
        static void ViewerMenu(GenomeManager_GV gm)
        {
            // The menu is added without a parent and gets its own Canvas. The sections, the
            // settings panel and the confidence score are built under it, and the bookmark system
            // is added to its object.
            MenuSystem_GV menu = gm.MenuSystem = Add<MenuSystem_GV>("Menu");
            menu.gameObject.AddComponent<Canvas>();
            Transform bar = Object("Bar", menu).transform;
            // MenuItems already holds the section names as keys. ToList snapshots them so values
            // can be assigned into the dictionary inside the loop. Each section gets a bar button
            // that loads it and a Close button inside it, both keyed by the section's name.
            foreach (string section in menu.MenuItems.Keys.ToList())
            {
                Button(section, bar, menu, "LoadSection", section);
                menu.MenuItems[section] = Object(section, menu, false);
                Button("Close", menu.MenuItems[section].transform, menu, "CloseSection", section);
            }
            menu.LockMovement_Icon = Object("Lock", menu, false);
            SettingsMenu(gm, menu, bar);
            // The confidence score's label is a Text added on the ConfidenceScore object itself.
            gm.ConfidenceScore = Add<ConfidenceScore_GV>("ConfidenceScore", menu);
            gm.ConfidenceScore.Score_text = gm.ConfidenceScore.gameObject.AddComponent<Text>();

            // These lookups need "Genome", "Search", "DataPanels", "Bookmarks" and "Tutorial"
            // among the keys of MenuItems; a missing key throws KeyNotFoundException.
            // BookmarksMenu reads gm.MenuSystem and gm.Player, both set by now.
            GenomeMenu(gm, menu.MenuItems["Genome"].transform);
            SearchMenu(gm, menu.MenuItems["Search"].transform);
            DataPanelsMenu(gm, menu.MenuItems["DataPanels"]);
            BookmarksMenu(gm, menu.MenuItems["Bookmarks"].transform);
            // The tutorial manager sits on the Tutorial section's object, and its
            // AutoLoadMessageBox is a child of that section.
            gm.TutoriaManager = menu.MenuItems["Tutorial"].AddComponent<TutorialManager_GV>();
            Label("Text", menu.MenuItems["Tutorial"].transform, "Choose a genome in the Genome menu; hover the model to see a region, click to keep it.");
            gm.TutoriaManager.AutoLoadMessageBox = Object("AutoLoad", menu.MenuItems["Tutorial"].transform);
            Label("Text", gm.TutoriaManager.AutoLoadMessageBox.transform, "The tutorial opens on start (Settings: Tutorial).");
        }

        // The settings, opened from the bar: a slider or On / Off buttons per setting, applied through Settings_GV
        static void SettingsMenu(GenomeManager_GV gm, MenuSystem_GV menu, Transform bar)
        {
            // The settings panel is under the menu but is not one of MenuItems. The bar's Settings
            // button and the panel's Close button call GameObject.SetActive on the panel, with
            // true and with false.
            GameObject panel = Object("Settings", menu, false);
            Button("Settings", bar, panel, "SetActive", true);
            Button("Close", panel.transform, panel, "SetActive", false);
            SettingsManager_GV settings = panel.AddComponent<SettingsManager_GV>();
            settings.Settings = gm.Settings;
            Button("Reset", panel.transform, settings, "ResetSettingsToDefault");
            // The keys SectionContainers already holds decide the tabs. Each key gets a tab button
            // calling EnableSection with its name and a container named after it. Only "Genome" is
            // passed true.
            foreach (string section in settings.SectionContainers.Keys.ToList())
            {
                settings.SectionTabs[section] = Button(section, panel.transform, settings, "EnableSection", section).gameObject;
                settings.SectionContainers[section] = Object(section + " Settings", panel.transform, section == "Genome");
            }
            // Each setting's section, and its slider's range (none: On / Off buttons)
            (string key, string section, float min, float max)[] items =
            {
                ("SETTING__UserSpeed", "User", 0, 10), ("SETTING__MusicVolume", "Sound", 0, 100), ("SETTING__GenomeScale", "Genome", 1, 10),
                ("SETTING__AutoEnableGenes", "Genome", 0, 0), ("SETTING__AnnotationConfidenceMode", "Genome", 0, 0),
                ("SETTING__HoverSelectionWidth", "Genome", 1, 100), ("SETTING__DeveloperMode", "User", 0, 0), ("SETTING__TutorialAutoMode", "User", 0, 0)
            };
            // Each item is named by its key without the nine-character "SETTING__" prefix, so
            // "SETTING__UserSpeed" becomes "UserSpeed". It goes into its section's container, so
            // the section must be a key of SectionContainers. A max above 0 gives a slider:
            // GenomeScale gets one from 1 to 10. A max of 0, as for DeveloperMode, gives the
            // buttons instead.
            foreach ((string key, string section, float min, float max) in items)
            {
                SettingsManager_Item_GV item = Add<SettingsManager_Item_GV>(key.Substring("SETTING__".Length), settings.SectionContainers[section]);
                item.SettingsManager = settings;
                item.ID = key;
                if (max > 0)
                {
                    item.InputType = SettingsManager_Item_GV._InputType.Slider;
                    item.Slider = Add<Slider>("Slider", item);
                    item.Slider.minValue = min;
                    item.Slider.maxValue = max;
                    item.Value_txt = Label("Value", item);
                    // Value_txt is the label beside the slider, and every change of the slider's
                    // value calls UpdateSettings on the item.
                    item.Slider.onValueChanged.AddPersistentListener(item, "UpdateSettings");
                }
                else
                {
                    item.InputType = SettingsManager_Item_GV._InputType.RadioButtons;
                    // "On (Button)" and "Off (Button)" each call SetSettings with their word, then
                    // UpdateSettings, which Listen adds as a second listener. Listen hands back
                    // the button, so Buttons holds On then Off.
                    item.Buttons = new[] { "On", "Off" }.Select(value => Listen(Button(value + " (Button)", item, item, "SetSettings", value), item, "UpdateSettings")).ToList();
                }
                // SettingItem is keyed by the full key, prefix included, unlike the item's object
                // name.
                settings.SettingItem[key] = item.gameObject;
            }
        }

        // The overview and the data selection: a section per choice, each item a button of the database's folders
        static void GenomeMenu(GenomeManager_GV gm, Transform parent)
        {
            gm.GenomeMenu_Overview = Add<GenomeMenu_Overview_GV>("Overview", parent);
            gm.GenomeMenu_Overview.GenomeManager = gm;
            Label("Title", gm.GenomeMenu_Overview, "Annotations shown");
            // The annotation count label starts at "0" and is kept in Annotations_text.
            gm.GenomeMenu_Overview.Annotations_text = Label("Annotations", gm.GenomeMenu_Overview, "0");

            Transform tabs = Object("Sections", parent).transform;
            GenomeMenu_DataSelection_GV selection = Add<GenomeMenu_DataSelection_GV>("DataSelection", parent);
            selection.GenomeManager = gm;
            GameObject item = MenuItem("Item");
            // The keys are snapshotted so values can be replaced in the loop, and their order sets
            // the chain. A section whose key comes before "Annotations" gets AutoNext and names
            // the following key as NextSection. With keys [X, Y, Annotations], X leads to Y and Y
            // to Annotations; Annotations gets AutoNext false and an empty NextSection.
            List<string> keys = selection.Section.Keys.ToList();
            foreach (string key in keys)
            {
                Button(key, tabs, selection, "LoadSection", key);
                GenomeMenu_Section_GV section = Add<GenomeMenu_Section_GV>(key, selection);
                // Each section starts inactive, and only Annotations allows several selections.
                // All sections share the plain item prefab and use their own object as container,
                // until Annotations' values are replaced below.
                section.gameObject.SetActive(false);
                section.GenomeMenu_DataSelection = selection;
                section.SectionKey = key;
                section.AutoNext = keys.IndexOf(key) < keys.IndexOf("Annotations");
                section.NextSection = section.AutoNext ? keys[keys.IndexOf(key) + 1] : "";
                section.MultiSelect = key == "Annotations";
                section.Item_Prefab = item;
                section.Container = section.gameObject;
                selection.Section[key] = section.gameObject;
            }

            // The annotations section: its items switch their set on and off and open the colour swatches
            GenomeMenu_Section_GV annotations = selection.Section["Annotations"].GetComponent<GenomeMenu_Section_GV>();
            // AnnotationVisuals_UI_GV is referenced from the Annotations section and refers back
            // to it and to the data selection. Its Enable, Disable and Update buttons are kept in
            // SectionButtons under those names.
            AnnotationVisuals_UI_GV ui = annotations.AnnotationVisuals_UI = annotations.gameObject.AddComponent<AnnotationVisuals_UI_GV>();
            ui.GenomeManager = gm;
            ui.GenomeMenu_DataSelection = selection;
            ui.Section = annotations;
            ui.SectionButtons["Enable"] = Button("Enable", annotations, ui, "EnableAnnotation").gameObject;
            ui.SectionButtons["Disable"] = Button("Disable", annotations, ui, "DisableAnnotation").gameObject;
            ui.SectionButtons["Update"] = Button("Update", annotations, ui, "UpdateAnnotation").gameObject;
            // These replace the container and plain item prefab the loop gave Annotations: a child
            // Items object and the annotation variant of the item.
            annotations.Container = Object("Items", annotations);
            annotations.Item_Prefab = MenuItem("AnnotationItem", typeof(AnnotationItem_GV), typeof(ColorSwatchSelector_Item_GV));
            gm.GenomeMenu_Secction_Annotations = annotations.gameObject.AddComponent<GenomeMenu_Secction_Annotations_GV>();
            gm.GenomeMenu_Secction_Annotations.GenomeManager = gm;

            // The selector starts inactive. Each swatch's id, from 1 to SwatchColors.Length, is
            // both its object name and its ColorSwatches key: "1" to "12".
            ColorSwatchSelector_GV swatches = ui.ColorSwatchSelector = Add<ColorSwatchSelector_GV>("ColorSwatchSelector", annotations);
            swatches.gameObject.SetActive(false);
            for (int id = 1; id <= SwatchColors.Length; id++)
            {
                ColorSwatchSelector_Swatch_GV swatch = Add<ColorSwatchSelector_Swatch_GV>(id.ToString(), swatches);
                swatch.ColorSwatchSelector = swatches;
                swatch.SwatchImage = swatch.gameObject.AddComponent<Image>();
                swatch.SwatchImageBorder = Add<Image>("Border", swatch);
                // A swatch click calls the swatch's SelectItem and then the UI's UpdateAnnotation,
                // added by the outer Listen.
                Listen(Listen(swatch.gameObject.AddComponent<Button>(), swatch, "SelectItem"), ui, "UpdateAnnotation");
                swatches.ColorSwatches[id.ToString()] = swatch.gameObject;
            }
            swatches.DisableColorSwatchSelector = Object("Disabled", swatches, false);
            // Close passes false to the UI's EnableColorSwatchSelector.
            Button("Close", swatches, ui, "EnableColorSwatchSelector", false);
        }

        // An item of a data-selection section; the annotations' items also switch their set and show its colour
        static GameObject MenuItem(string name, params Type[] components)
        {
            // Every item carries a Button and GenomeMenu_Item_GV plus any extra types passed in.
            // The annotation variant is detected by AnnotationItem_GV being among them, not by the
            // name. Without it, On and Off are plain objects created with the false flag. With it,
            // they are buttons wired crosswise: On calls Disable_btn and Off calls Enable_btn.
            GameObject go = new GameObject(name, new[] { typeof(Button), typeof(GenomeMenu_Item_GV) }.Concat(components).ToArray());
            GenomeMenu_Item_GV item = go.GetComponent<GenomeMenu_Item_GV>();
            Listen(go.GetComponent<Button>(), item, "SelectItem");
            item.Value_text = Label("Text", go.transform);
            AnnotationItem_GV annotation = go.GetComponent<AnnotationItem_GV>();
            item.ToggleOn_bt = (annotation == null ? Object("On", go.transform, false) : Button("On", go.transform, annotation, "Disable_btn").gameObject);
            item.ToggleOff_btn = (annotation == null ? Object("Off", go.transform, false) : Button("Off", go.transform, annotation, "Enable_btn").gameObject);
            if (annotation != null)
            {
                ColorSwatchSelector_Item_GV color = go.GetComponent<ColorSwatchSelector_Item_GV>();
                // The Color chip calls the item's SelectItem and then the swatch item's
                // SelectItem; its Image is stored as that component's SwatchImage.
                Button chip = Button("Color", go.transform, item, "SelectItem");
                color.SwatchImage = chip.gameObject.AddComponent<Image>();
                Listen(chip, color, "SelectItem");
            }
            return Prefab(go);
        }

        // The search sections: position (chromosome, start, end) and diseases of the genome's genes
        static void SearchMenu(GenomeManager_GV gm, Transform parent)
        {
            // Search_GV sits on the Search section itself. Its section keys, including
            // "SearchDisaese" as spelled, get objects under the parent, and the three menu buttons
            // load them by those names.
            Search_GV search = parent.gameObject.AddComponent<Search_GV>();
            foreach (string section in search.Sections.Keys.ToList())
                search.Sections[section] = Object(section, parent, false);
            Transform searchMenu = search.Sections["SearchMenu"].transform;
            Button("Position", searchMenu, search, "LoadSection", "SearchPosition");
            Button("Gene", searchMenu, search, "LoadSection", "SearchGene");
            Button("Disease", searchMenu, search, "LoadSection", "SearchDisaese");

            Search_Position_GV position = search.Sections["SearchPosition"].AddComponent<Search_Position_GV>();
            position.GenomeManager = gm;
            position.Chromosome_DropDownList = Add<Dropdown>("Chromosome", position);
            position.StartPosition_InputField = Add<InputField>("Start", position);
            position.EndPosition_InputField = Add<InputField>("End", position);
            // The submit button starts not interactable; any change of the dropdown or of either
            // field calls EnableSubmitBtnCheck.
            position.Chromosome_DropDownList.onValueChanged.AddPersistentListener(position, "EnableSubmitBtnCheck");
            position.StartPosition_InputField.onValueChanged.AddPersistentListener(position, "EnableSubmitBtnCheck");
            position.EndPosition_InputField.onValueChanged.AddPersistentListener(position, "EnableSubmitBtnCheck");
            position.Submit_btn = Button("Search", position, position, "Search");
            position.Submit_btn.interactable = false;
            // The position search reuses the hover mesh prefab and material from the manager built
            // in ViewerVisuals.
            position.HoverMesh_prefab = gm.HoverMeshManager.HoverMesh_prefab;
            position.searchMaterial = gm.HoverMeshManager.searchMaterial;
            NumberPad(position.StartPosition_InputField, "StartPad", position);
            NumberPad(position.EndPosition_InputField, "EndPad", position);

            GeneSearch(gm, search);
            DiseaseSearch(gm, search.Sections["SearchDisaese"]);
        }

        // The gene search: by name in the chromosome's gene file (rows of SearchGene_Button_GV), and the list of the
        // genes of the genome's diseases (SearchGeneSystem_GV), whose Enable button flies to the chosen one
        static void GeneSearch(GenomeManager_GV gm, Search_GV search)
        {
            // The by-name search works like the position search: its submit starts not
            // interactable, and field changes call EnableSubmitBtnCheck. Result rows are
            // SearchGene_Button_GV rows whose click calls SelectItem, and both lists start empty
            // rather than null.
            Search_Gene_GV byName = search.Sections["SearchGene"].AddComponent<Search_Gene_GV>();
            byName.GenomeManager = gm;
            byName.Gene = Add<InputField>("Gene", byName);
            byName.Gene.onValueChanged.AddPersistentListener(byName, "EnableSubmitBtnCheck");
            byName.Submit_Btn = Button("Search", byName, byName, "RunSearch");
            byName.Submit_Btn.interactable = false;
            byName.container = Object("Results", byName);
            byName.NoDataPanel = Label("NoResults", byName, "No gene found: type three letters or more of its name.").gameObject;
            byName.ItemsButtons_List = new List<GameObject>();
            byName.activeGenes = new List<string>();
            byName.HoverMesh_prefab = gm.HoverMeshManager.HoverMesh_prefab;
            byName.searchMaterial = gm.HoverMeshManager.searchMaterial;
            byName.buttonPrefab = Row<SearchGene_Button_GV>("Gene", "SelectItem");

            // SearchGeneSystem_GV sits under the by-name search, with its own
            // SearchGeneDatabase_GV that shares the database's FileSystem_GV.
            SearchGeneSystem_GV genes = Add<SearchGeneSystem_GV>("DiseaseGenes", byName);
            genes.GenomeManager = gm;
            genes.Search = search;
            genes.SearchDiseasesDatabase = genes.gameObject.AddComponent<SearchGeneDatabase_GV>();
            genes.SearchDiseasesDatabase.FileSystem = gm.Database.FileSystem;
            genes.HoverMesh_prefab = gm.HoverMeshManager.HoverMesh_prefab;
            genes.searchMaterial = gm.HoverMeshManager.searchMaterial;
            // Every section key except "DiseaseGenesSet" gets its own object. That key is set
            // below to the list's object, so "DiseaseGenesSet" and "DiseaseSearch" name the same
            // GameObject.
            foreach (string section in genes.SectionContainers.Keys.Where(key => key != "DiseaseGenesSet").ToList())
                genes.SectionContainers[section] = Object(section, genes, false);
            Label("Text", genes.SectionContainers["DiseaseSearchDataNotExist"].transform, "This genome has no disease data.");

            // One list shows the genes of all the diseases, or of the disease searched
            RecyclableScrollerDemo_Genes list = genes.RecyclableScrollerDemo_Genes = genes.SectionContainers["DiseaseSearch"].AddComponent<RecyclableScrollerDemo_Genes>();
            genes.SectionContainers["DiseaseGenesSet"] = list.gameObject;
            list.SearchGeneSystem = genes;
            list.SearchGeneDatabase = genes.SearchDiseasesDatabase;
            list.Search_InputField = Add<InputField>("Search", list);
            // All calls ResetSearch on the system, and the rows are GeneItem_GV rows with no click
            // method.
            Button("All", list, genes, "ResetSearch");
            list.Container = Object("Rows", list);
            list.Row_Prefab = Row<GeneItem_GV>("Gene");
            // Enable starts hidden and Disable starts not interactable.
            genes.Enable_button = Button("Enable", list, genes, "EnableGene_manual").gameObject;
            genes.Enable_button.SetActive(false);
            genes.Disable_button = Button("Disable", list, genes, "DisableGene_manual").gameObject;
            genes.Disable_button.GetComponent<Button>().interactable = false;
        }

        // A label for each Text field of the component, named after the field
        static void Labels(Component component)
        {
            // Reflects over the component's public fields, keeping those whose declared type is
            // exactly Text, not a subclass. Each one is set to a new label named after the field:
            // a public Text field Title gets a label "Title".
            foreach (FieldInfo field in component.GetType().GetFields().Where(field => field.FieldType == typeof(Text)))
                field.SetValue(component, Label(field.Name, component));
        }

        // The disease search: the diseases of the genome's gene-disease file, the genes of the one chosen, shown on the model
        static void DiseaseSearch(GenomeManager_GV gm, GameObject disease)
        {
            // The disease system and its SearchDiseasesDatabase_GV sit on the section object. The
            // database shares gm.Database's FileSystem_GV, and highlighted genes get the purple
            // material.
            SearchDiseaseGeneSystem_GV diseases = disease.AddComponent<SearchDiseaseGeneSystem_GV>();
            diseases.GenomeManager = gm;
            diseases.GeneMaterialHighlighted = Colored("#9C27B0");
            SearchDiseasesDatabase_GV database = diseases.SearchDiseasesDatabase = disease.AddComponent<SearchDiseasesDatabase_GV>();
            database.FileSystem = gm.Database.FileSystem;
            // Every section key gets an object under the section. Three of them get a text, and
            // the enabled-genes section also gets a Back button that calls
            // FinishedDiseaseGeneSearch.
            foreach (string section in diseases.SectionContainers.Keys.ToList())
                diseases.SectionContainers[section] = Object(section, disease.transform, false);
            Label("Text", diseases.SectionContainers["DiseaseSearchLanding"].transform, "Search the diseases of the genome's genes.");
            Label("Text", diseases.SectionContainers["DiseaseSearchDataNotExist"].transform, "This genome has no disease data.");
            Label("Text", diseases.SectionContainers["DiseaseGenesEnabled"].transform, "The disease's genes are marked on the model.");
            Button("Back", diseases.SectionContainers["DiseaseGenesEnabled"].transform, diseases, "FinishedDiseaseGeneSearch");

            // Two lists share the database: disease rows in DiseaseSearch and gene rows in
            // DiseaseGenesSet. Show asks the system to SelectGenes.
            RecyclableScrollerDemo_Disease list = diseases.RecyclableScrollerDemo_Disease = diseases.SectionContainers["DiseaseSearch"].AddComponent<RecyclableScrollerDemo_Disease>();
            list.SearchDiseaseGeneSystem = diseases;
            list.SearchDiseasesDatabase = database;
            list.Search_InputField = Add<InputField>("Search", list);
            list.Container = Object("Rows", list);
            list.Row_Prefab = Row<DiseaseItem_GV>("Disease");

            RecyclableScrollerDemo_DiseaseGenes genes = diseases.RecyclableScrollerDemo_DiseaseGenes = diseases.SectionContainers["DiseaseGenesSet"].AddComponent<RecyclableScrollerDemo_DiseaseGenes>();
            genes.SearchDiseaseGeneSystem = diseases;
            genes.SearchDiseasesDatabase = database;
            genes.Search_InputField = Add<InputField>("Disease", genes);
            genes.Container = Object("Rows", genes);
            genes.Row_Prefab = Row<GeneItem_GV>("Gene");
            Button("Show", genes, diseases, "SelectGenes");
        }

        // A list row: a button with the item's script and its texts; a click runs the script's method if one is given
        static GameObject Row<T>(string name, string method = null) where T : Component
        {
            // The row's Button is added without a parent, and T goes on the same object. Labels
            // gives T a label for each public Text field before the object becomes a prefab.
            // Without a method, no click listener is added, as for the gene and disease rows.
            Button row = Add<Button>(name);
            T item = row.gameObject.AddComponent<T>();
            Labels(item);
            if (method != null)
                Listen(row, item, method);
            return Prefab(row.gameObject);
        }

        // The data panels: the list of kept regions and the open panel with a tab per gene set or annotation set
        static void DataPanelsMenu(GenomeManager_GV gm, GameObject section)
        {
            // One DataPanel_System_GV is stored on gm and on the DataPanelManager, and it refers
            // back to that manager.
            DataPanel_System_GV panels = gm.DataPanel_System = gm.DataPanelManager.DataPanel_System = section.AddComponent<DataPanel_System_GV>();
            panels.DataPanelManager = gm.DataPanelManager;
            panels.NoDataPanel = Label("NoData", section.transform, "No data panels yet: click the model to keep a region.").gameObject;
            Button("Delete All", section.transform, panels, "DeleteAll_Btn");
            panels.DataPanel_ViewAll = Add<DataPanel_ViewAll_GV>("List", section);
            panels.DataPanel_ViewAll.DataPanelManager = gm.DataPanelManager;
            panels.DataPanel_ViewAll.DataPanelSystem = panels;
            panels.DataPanel_ViewAll.ItemContainer = Object("Items", panels.DataPanel_ViewAll);
            panels.DataPanel_ViewAll.DataPanelElement_prefab = Row<DataPanel_List_Item_GV>("DataPanelItem", "SelectItem");
            panels.DataPanel_Panels = Add<DataPanel_Panels_GV>("Panel", section);
            panels.DataPanel_Panels.gameObject.SetActive(false);
            panels.DataPanel_Panels.DataPanel_System = panels;
            // Sections maps "DataPanels" to the list and "DataPanel" to the panel, which starts
            // inactive.
            panels.Sections["DataPanels"] = panels.DataPanel_ViewAll.gameObject;
            panels.Sections["DataPanel"] = panels.DataPanel_Panels.gameObject;

            // A panel: its region, a dropdown of its tabs, each tab a table and a graph
            GameObject panel = new GameObject("DataPanel");
            // The panel is built on a plain object. It gets labels for genome, base-pair range and
            // ID, and a tab dropdown whose changes call SelectDropdownTab. It also gets a Tab
            // container and Back, Minimize and Delete buttons calling Close, Minimize and Delete.
            DataPanel_Panel_GV panelScript = panel.AddComponent<DataPanel_Panel_GV>();
            panelScript.GenomeKey_text = Label("Genome", panel.transform);
            panelScript.BasePairRange_text = Label("BasePairs", panel.transform);
            panelScript.ID_text = Label("ID", panel.transform);
            panelScript.TabSelector_Dropdown = Add<Dropdown>("Tabs", panel);
            panelScript.TabSelector_Dropdown.onValueChanged.AddPersistentListener(panelScript, "SelectDropdownTab");
            panelScript.TabsContainer = Object("Tab", panel.transform);
            Button("Back", panel.transform, panelScript, "Close");
            Button("Minimize", panel.transform, panelScript, "Minimize");
            Button("Delete", panel.transform, panelScript, "Delete");

            // A tab pairs a table and a graph. The table gets a Text prefab for heading columns, a
            // Cell prefab holding a label for body columns, and an empty Row prefab.
            GameObject tab = new GameObject("Tab");
            DataPanel_Panel_Tab_GV tabScript = tab.AddComponent<DataPanel_Panel_Tab_GV>();
            DataPanel_Panel_Table_GV table = tabScript.DataPanel_Table = Add<DataPanel_Panel_Table_GV>("Table", tab);
            table.Heading_Container = Object("Heading", table);
            table.Body_Container = Object("Body", table);
            table.HeadingColumn_Prefab = Prefab(Add<Text>("Column").gameObject);
            GameObject cell = new GameObject("Cell");
            Label("Text", cell.transform);
            table.BodyColumn_Prefab = Prefab(cell);
            table.BodyRow_Prefab = Prefab(new GameObject("Row"));
            tabScript.DataPanel_Graph = Add<DataPanel_Graph_GV>("Graph", tab);
            // The graph is a ChartAndGraph GraphChart on the graph's own object.
            tabScript.DataPanel_Graph.Graph = tabScript.DataPanel_Graph.gameObject.AddComponent<GraphChart>();
            // The tab prefab is stored on the panel's script before the panel itself becomes a
            // prefab, so the panel prefab holds that reference.
            panelScript.DataPanelTab_Prefab = Prefab(tab);
            panels.DataPanel_Prefab = Prefab(panel);
        }

        // The screenshot button (its canvas hidden while the screen is read) and the gallery: the pictures, one viewed,
        // deleted, its folder opened or the picture mailed through the server (EmailManagerForm, EmailManager_GV)
        static void Screenshots(GenomeManager_GV gm)
        {
            // The screenshot system has its own Canvas, separate from the menu's. Its buttons sit
            // on it directly, and the gallery is a child Menu object created with the false flag.
            ScreenshotSystem_GV shots = Add<ScreenshotSystem_GV>("Screenshots");
            shots.GenomeManager = gm;
            shots.ScreenshotButtonContainer = shots.gameObject;
            shots.gameObject.AddComponent<Canvas>();
            Button("Screenshot", shots, shots, "TakeScreenshot");
            Button("Gallery", shots, shots, "ToggleScreenshotMenu");
            shots.ScreenshotSystemContainer = Object("Menu", shots, false);
            // Every key of Sections gets an object in the gallery, with only "MainMenu" passed
            // true. The buttons move between the sections by name through LoadSection.
            foreach (string section in shots.Sections.Keys.ToList())
                shots.Sections[section] = Object(section, shots.ScreenshotSystemContainer.transform, section == "MainMenu");
            Transform main = shots.Sections["MainMenu"].transform;
            Button("View All", main, shots, "LoadSection", "ViewScreenshots");
            Button("Delete All", main, shots, "DeleteAllScreenshots");
            Button("Close", main, shots, "MinimizeScreenshotMenu");

            // The view-all section's object is also ScreenshotsContainer. A thumbnail is a button
            // with a name label and a picture, and its click calls LoadImage on its script.
            ScreenshotSystem_ViewAll_GV all = shots.Sections["ViewScreenshots"].AddComponent<ScreenshotSystem_ViewAll_GV>();
            shots.ScreenshotsContainer = all.gameObject;
            all.ScreenshotSystem = shots;
            all.imagesContainer = Object("Images", all);
            all.LoadingObject = Label("Loading", all, "Loading the screenshots...").gameObject;
            Button("Back", all, shots, "LoadSection", "MainMenu");
            GameObject thumbnail = new GameObject("Screenshot", typeof(Button), typeof(ScreenshotSystem_Thumbnail_GV));
            ScreenshotSystem_Thumbnail_GV thumbnailScript = thumbnail.GetComponent<ScreenshotSystem_Thumbnail_GV>();
            thumbnailScript.text = Label("Name", thumbnailScript);
            thumbnailScript.image = Add<Image>("Picture", thumbnail);
            all.screenshotSaved_prefab = Prefab(Listen(thumbnail.GetComponent<Button>(), thumbnailScript, "LoadImage").gameObject);

            // The single view is the ViewThumbnail section. Share calls SetShare on it and then
            // LoadSection("ShareScreenshot") on the system, in that order.
            ScreenshotSystem_ViewSingle_GV single = shots.Sections["ViewThumbnail"].AddComponent<ScreenshotSystem_ViewSingle_GV>();
            shots.ScreenshotContainer = single.gameObject;
            single.ScreenshotSystem = shots;
            single.file = Label("Name", single);
            single.image = Add<Image>("Picture", single);
            Button("Delete", single, single, "DeleteScreenshot");
            Button("Open Folder", single, single, "OpenImagesFolder");
            Listen(Button("Share", single, single, "SetShare"), shots, "LoadSection", "ShareScreenshot");
            Button("Back", single, shots, "LoadSection", "ViewScreenshots");

            // The EmailManagerForm sits on the ShareScreenshot section, is referenced from the
            // single view and is filled by ShareForm.
            EmailManagerForm form = single.EmailManagerForm = shots.Sections["ShareScreenshot"].AddComponent<EmailManagerForm>();
            ShareForm(form);
            Button("Back", form, shots, "LoadSection", "ViewThumbnail");
        }

        // The bookmarks kept by BookmarkSystem_GV (on the menu's canvas, which it hides for the bookmark's picture) and their list
        static void BookmarksMenu(GenomeManager_GV gm, Transform parent)
        {
            // The bookmark system sits on the menu's object, which is therefore also
            // BookmarkContainer, while its sections live under the Bookmarks section. Both lists
            // start empty.
            BookmarkSystem_GV bookmarks = gm.BookmarkSystem = gm.MenuSystem.gameObject.AddComponent<BookmarkSystem_GV>();
            bookmarks.BookmarkContainer = bookmarks.gameObject;
            bookmarks.GenomeManager = gm;
            bookmarks.Player = gm.Player;
            bookmarks.DatabaseList = new List<string>();
            bookmarks.BookmarkDatabase = new List<BookmarkData>();
            // Only "MainMenu" is passed true. The main section gets Save, View All, List and
            // Delete buttons and a Rows container for BookmarkSystem_Button rows.
            foreach (string section in bookmarks.Sections.Keys.ToList())
                bookmarks.Sections[section] = Object(section, parent, section == "MainMenu");
            Transform main = bookmarks.Sections["MainMenu"].transform;
            Button("Save", main, bookmarks, "SaveBookmark");
            Button("View All", main, bookmarks, "LoadSection", "ViewBookmarks");
            Button("List", main, bookmarks, "LoadBookmarks");
            Button("Delete", main, bookmarks, "DeleteBookmark");
            bookmarks.container = Object("Rows", main);
            bookmarks.BookmarkBtn_prefab = Row<BookmarkSystem_Button>("Bookmark", "SelectItem");
            // The deleted message starts inactive. BookmarkTmp is a bookmark button kept on the
            // system, with labels given to its Text fields.
            bookmarks.BookmarkMessage_deleted = Label("Deleted", main, "Bookmark deleted.").gameObject;
            bookmarks.BookmarkMessage_deleted.SetActive(false);
            bookmarks.BookmarkTmp = Add<BookmarkSystem_Button>("BookmarkTmp", bookmarks);
            bookmarks.BookmarkTmp.BookmarkSystem = bookmarks;
            Labels(bookmarks.BookmarkTmp);

            // All bookmarks with their pictures, each loaded or previewed
            BookmarkSystem_ViewAll_GV all = bookmarks.Sections["ViewBookmarks"].AddComponent<BookmarkSystem_ViewAll_GV>();
            all.BookmarkSystem = bookmarks;
            all.ItemContainer = Object("Items", all);
            // The view-all section holds the system's NoDataPanel. Each element prefab gets its
            // labels, a picture, and Load and Preview buttons calling its own LoadBookmark and
            // LoadBookmarkPreview.
            bookmarks.NoDataPanel = Label("NoData", all, "No bookmarks yet.").gameObject;
            Button("Back", all, bookmarks, "LoadSection", "MainMenu");
            GameObject element = new GameObject("Bookmark", typeof(BookmarkElement_GV));
            BookmarkElement_GV elementScript = element.GetComponent<BookmarkElement_GV>();
            Labels(elementScript);
            elementScript.BookmarkImage_image = Add<Image>("Picture", element);
            Button("Load", elementScript, elementScript, "LoadBookmark");
            Button("Preview", elementScript, elementScript, "LoadBookmarkPreview");
            all.BookmarkElement_prefab = Prefab(element);

            // The bookmark just saved, and the one previewed (loaded or deleted from there)
            BookmarkSystem_Saved_GV saved = bookmarks.BookmarkSystem_Saved = bookmarks.Sections["SavedBookmark"].AddComponent<BookmarkSystem_Saved_GV>();
            // The saved and preview sections each get labels from their Text fields and a picture.
            // The preview's Load and Delete call its own methods, and its Back returns to
            // ViewBookmarks rather than MainMenu.
            saved.BookmarkSystem = bookmarks;
            Labels(saved);
            saved.BookmarkImage_image = Add<Image>("Picture", saved);
            Button("Back", saved, bookmarks, "LoadSection", "MainMenu");
            BookmarkSystem_Preview_GV preview = bookmarks.Sections["PreviewBookmark"].AddComponent<BookmarkSystem_Preview_GV>();
            preview.BookmarkSystem = bookmarks;
            Labels(preview);
            preview.BookmarkImage_image = Add<Image>("Picture", preview);
            Button("Load", preview, preview, "LoadBookmark");
            Button("Delete", preview, preview, "DeleteBookmark");
            Button("Back", preview, bookmarks, "LoadSection", "ViewBookmarks");
        }
    }
}
