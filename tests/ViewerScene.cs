using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Genome3D.Tests
{
    // The newer viewer's scene as the tests build it: GenomeManager_GV and the managers it reaches, on a database of the test's own.
    static class ViewerScene
    {
        // A model CSV of 12 points (rows index,bp,x,y,z)
        public static void WriteModel(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, Enumerable.Range(0, 12).Select(i => i + "," + (i * 1000) + "," + Math.Cos(i) + "," + (i * 0.5) + "," + Math.Sin(i)));
        }

        public static void WaitForModel(Host.Host host, GenomeManager_GV manager)
        {
            for (int i = 0; i < 1800 && !manager.ModelVisuals.ModelGeneratedComplete; i++)
                host.Wait(1f / 60f);
            Assert.True(manager.ModelVisuals.ModelGeneratedComplete);

            // The user is placed, then the state is saved
            host.Wait(0.5f);
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        public static GameObject Prefab(string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            foreach (Type type in components)
                go.AddComponent(type);
            return Engine.MakePrefab(go);
        }

        // What the viewer scene holds, wired as its inspector fields are
        public static GenomeManager_GV Build()
        {
            GenomeManager_GV gm = Add<GenomeManager_GV>("GenomeManager");
            Transform root = gm.transform;

            LogSystem log = Add<LogSystem>("LogSystem");
            log.scrollRect = Add<ScrollRect>("Scroll", log.transform);
            log.container = new GameObject("Logs");
            log.log_prefab = Prefab("Log", typeof(Text));
            log.log = Add<Text>("Text", log.transform);
            log.logLine = Add<Text>("Line", log.transform);

            Player_GV player = gm.Player = Add<Player_GV>("Player");
            player.GenomeManager = gm;
            player.ScreenObj = new GameObject("Screen");
            player.ScreenObj.transform.SetParent(player.transform);
            player.ScreenCam = Add<Camera>("Camera", player.ScreenObj.transform).gameObject;
            ControllerScreen_GV controller = Add<ControllerScreen_GV>("Controller", player.ScreenObj.transform);
            controller.Player = player;
            player.ScreenController = controller.gameObject;
            player.ArObj = new GameObject("AR");
            player.ArObj.transform.SetParent(player.transform);
            player.ArCam = Add<Camera>("Camera", player.ArObj.transform).gameObject;
            ARManager ar = player.ArObj.AddComponent<ARManager>();
            ar.PlaceObjectsOnPlane = Add<PlaceObjectsOnPlane>("Marker", player.ArObj.transform);
            gm.CenterTargetObject = ar.PlaceObjectsOnPlane.gameObject;
            player.ScreenObj.SetActive(false);
            player.ArObj.SetActive(false);
            gm.Interaction = player.InteractionManager = Add<Interaction_GV>("Interaction", root);
            gm.Interaction.GenomeManager = gm;

            gm.Database = Add<Database_GV>("Database", root);
            gm.Database.FileSystem = Add<FileSystem_GV>("FileSystem", root);

            gm.RenderSystem = Add<RenderSystem_GV>("RenderSystem", root);
            ModelVisuals_GV models = gm.ModelVisuals = Add<ModelVisuals_GV>("ModelVisuals", root);
            models.GenomeManager = gm;
            models.RenderSystem = gm.RenderSystem;
            models.Models = new GameObject("Models");
            models.Model_prefab = Prefab("Model", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(GV_ModelRender__Element), typeof(Segment_GV), typeof(Model_GV));
            models.ModelCenter_Obj = new GameObject("ModelCenter");
            models.SplineMaterial = new Material((Shader)null);
            models.ModelConfidence = Add<ModelConfidence_GV>("ModelConfidence", root);
            models.ModelConfidence.GenomeManager = gm;
            gm.ConfidenceScore = Add<ConfidenceScore_GV>("ConfidenceScore", root);
            gm.ConfidenceScore.Score_text = gm.ConfidenceScore.gameObject.AddComponent<Text>();
            gm.GeneVisuals = Add<GeneVisuals_GV>("GeneVisuals", root);
            gm.GeneVisuals.GenomeManager = gm;
            gm.AnnotationVisuals = Add<AnnotationVisuals_GV>("AnnotationVisuals", root);
            gm.AnnotationVisuals.GenomeManager = gm;

            gm.HoverMeshManager = Add<HoverMeshManager_GV>("HoverMeshManager", root);
            gm.HoverMeshManager.GenomeManager = gm;
            gm.HoverMeshManager.HoverMesh_prefab = Prefab("HoverMesh", typeof(MeshFilter), typeof(MeshRenderer), typeof(HoverMesh_GV));
            gm.HoverMeshSelectedManager = Add<HoverMeshSelectedManager_GV>("HoverMeshSelectedManager", root);
            gm.HoverMeshSelectedManager.GenomeManager = gm;
            gm.HoverMeshSelectedManager.SelectedRegions = new List<GameObject>();

            MenuSystem_GV menu = gm.MenuSystem = Add<MenuSystem_GV>("Menu", root);
            menu.gameObject.AddComponent<Canvas>();
            foreach (string section in menu.MenuItems.Keys.ToList())
            {
                menu.MenuItems[section] = new GameObject(section);
                menu.MenuItems[section].transform.SetParent(menu.transform);
                menu.MenuItems[section].SetActive(false);
            }
            menu.LockMovement_Icon = new GameObject("Lock");
            DataPanel_System_GV panels = gm.DataPanel_System = menu.MenuItems["DataPanels"].AddComponent<DataPanel_System_GV>();
            panels.NoDataPanel = new GameObject("NoData");
            panels.Sections = new Dictionary<string, GameObject> { { "DataPanels", new GameObject("List") }, { "DataPanel", new GameObject("Panel") } };
            gm.DataPanelManager = gm.DataPanel_Manager = panels.DataPanelManager = Add<DataPanelManager_GV>("DataPanelManager", root);
            gm.DataPanelManager.GenomeManager = gm;
            gm.DataPanelManager.DataPanel_System = panels;
            gm.DataPanelManager.CheckPointManager = Add<DataPanel_CheckPointManager_GV>("CheckPoints", root);

            gm.GenomeMenu_Overview = Add<GenomeMenu_Overview_GV>("Overview", menu.transform);
            gm.GenomeMenu_Overview.GenomeManager = gm;
            gm.GenomeMenu_Overview.Annotations_text = gm.GenomeMenu_Overview.gameObject.AddComponent<Text>();
            gm.GenomeMenu_Secction_Annotations = Add<GenomeMenu_Secction_Annotations_GV>("AnnotationScores", menu.transform);
            gm.GenomeMenu_Secction_Annotations.GenomeManager = gm;
            gm.TutoriaManager = Add<TutorialManager_GV>("Tutorial", menu.transform);
            gm.TutoriaManager.AutoLoadMessageBox = new GameObject("AutoLoad");

            BookmarkSystem_GV bookmarks = gm.BookmarkSystem = Add<BookmarkSystem_GV>("Bookmarks", root);
            bookmarks.GenomeManager = gm;
            bookmarks.Player = player;
            foreach (string section in bookmarks.Sections.Keys.ToList())
                bookmarks.Sections[section] = new GameObject(section);
            bookmarks.BookmarkTmp = Add<BookmarkSystem_Button>("BookmarkTmp", bookmarks.transform);
            bookmarks.BookmarkTmp.BookmarkSystem = bookmarks;

            gm.Settings = Add<Settings_GV>("Settings", root);
            gm.Settings.GenomeManager = gm;
            gm.Settings.EnableStart = false;
            gm.AudioManager = Add<AudioManager_GV>("Audio", root);
            gm.AudioManager.BackgroundMusicAudioSource = gm.AudioManager.gameObject.AddComponent<AudioSource>();
            return gm;
        }
    }
}
