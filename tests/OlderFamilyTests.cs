using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GenomeBrowser;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Genome3D.Tests
{
    // The older family's cache manager (CacheSystem, CacheDatabase, ProgressBarElement) and data panels (GV_DataPanelManager).
    public class OlderFamilyTests : IDisposable
    {
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();

        string GenomeSet => Path.Combine(data.Folder, "Genome Database", "Human", "hg19");

        public void Dispose() => data.Dispose();

        static T Ui<T>(string name, Transform parent) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        // ---- Cache manager ----

        CacheSystem cache;
        ProgressBarElement bar;

        void BuildCacheScene()
        {
            Directory.CreateDirectory(Path.Combine(GenomeSet, "Cells", "GM12878", "Models", "Set1"));
            File.WriteAllText(Path.Combine(GenomeSet, "Cells", "GM12878", "Models", "Set1", "1.csv"), "0,0,0,0,0\n");
            Directory.CreateDirectory(Path.Combine(GenomeSet, "Genes", "old"));
            File.WriteAllText(Path.Combine(GenomeSet, "Genes", "old", "chr9.bed"), "chr9\t1\t2\tX\t0\t+\n");
            File.WriteAllText(Path.Combine(GenomeSet, "Genes", "genes.bed"), "chr1\t100\t200\tA\t0\t+\nchr1\t300\t400\tB\t0\t-\nchr2\t100\t200\tC\t0\t+\n");
            Directory.CreateDirectory(Path.Combine(GenomeSet, "Cells", "GM12878", "Annotations"));
            File.WriteAllText(Path.Combine(GenomeSet, "Cells", "GM12878", "Annotations", "CTCF.bed"), "chr1\t10\t20\tp\t5\nchr3\t10\t20\tq\t7\n");

            Engine.RegisterScene("Cache", () =>
            {
                new GameObject("DatabaseManager").AddComponent<DatabaseManager>();

                Transform canvas = new GameObject("Canvas").transform;
                LogSystem log = new GameObject("LogSystem").AddComponent<LogSystem>();
                log.container = new GameObject("Logs");
                log.log_prefab = Engine.MakePrefab(new GameObject("Log", typeof(Text)));
                log.log = Ui<Text>("Log", canvas);
                log.logLine = Ui<Text>("LogLine", canvas);
                log.scrollRect = Ui<ScrollRect>("Scroll", canvas);

                GameObject managers = new GameObject("Managers");
                GB_SequenceManager genes = managers.AddComponent<GB_SequenceManager>();
                GB_BEDManager beds = managers.AddComponent<GB_BEDManager>();
                beds.LogSystem = log;
                GB_ModelDatabase models = managers.AddComponent<GB_ModelDatabase>();

                bar = Ui<ProgressBarElement>("ProgressBar", canvas);
                bar.Heading = Ui<Text>("Heading", bar.transform);
                bar.Detail = Ui<Text>("Detail", bar.transform);
                bar.Fraction = Ui<Text>("Fraction", bar.transform);
                bar.Percentage = Ui<Text>("Percentage", bar.transform);
                bar.Guage = Ui<Image>("Guage", bar.transform);

                cache = new GameObject("CacheSystem").AddComponent<CacheSystem>();
                cache.Stages = new[] { Ui<Image>("Data", canvas).gameObject, Ui<Image>("Action", canvas).gameObject, Ui<Image>("Progress", canvas).gameObject, Ui<Image>("End", canvas).gameObject };

                CacheDatabase db = new GameObject("CacheDatabase").AddComponent<CacheDatabase>();
                db.CacheSystem = cache;
                db.ProgressBarElement = bar;
                db.bedManager = beds;
                db.sequenceManager = genes;
                db.modelDB = models;
                db.LogSystem = log;
                cache.CacheDatabase = db;
            });
            host.Start("Cache");
        }

        string ShownStage() => string.Join(",", cache.Stages.Where(s => s.activeSelf).Select(s => s.name));

        void WaitFor(Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds * 60 && !done(); i++)
                host.Wait(1f / 60f);
            Assert.True(done(), "timed out");
        }

        [Fact]
        public void ClearAndLoadShowsEachStepOnTheBarAndTheEndStageOnlyAfterTheWholeJob()
        {
            BuildCacheScene();
            Assert.Equal("Data", ShownStage());
            cache.SelectAction(1);
            Assert.Equal("Action", ShownStage());
            cache.SelectAction(3);
            Assert.Equal(new[] { 1, 3 }, cache.phaseSelectedActions);
            Assert.Equal("Progress", ShownStage());

            WaitFor(() => bar.Heading.text == "Clearing Genes Complete!", 3);
            Assert.Equal("2 / 2", bar.Fraction.text);
            Assert.Equal("100.0%", bar.Percentage.text);
            Assert.Equal(1f, bar.Guage.fillAmount);
            Assert.False(Directory.Exists(Path.Combine(GenomeSet, "Genes", "old")));
            host.Wait(0.5f);
            Assert.Equal("Progress", ShownStage());

            WaitFor(() => cache.Stages[3].activeSelf, 10);
            Assert.Equal("End", ShownStage());
            Assert.Equal("Loading Genes Complete!", bar.Heading.text);
            long size = new FileInfo(Path.Combine(GenomeSet, "Genes", "genes.bed")).Length;
            Assert.Equal("[1 of 1] " + size + " / " + size, bar.Fraction.text);
            Assert.Equal("100.0%", bar.Percentage.text);
            Assert.Equal(2, File.ReadAllLines(Path.Combine(GenomeSet, "Genes", "genes", "chr1.bed")).Length);
            Assert.True(File.Exists(Path.Combine(GenomeSet, "Genes", "genes", "chr2.bed")));
        }

        [Fact]
        public void SingleStepJobEndsAsSoonAsItsStepCompletes()
        {
            BuildCacheScene();
            cache.SelectAction(1);
            cache.SelectAction(1);
            Assert.Equal("-", bar.Heading.text);
            Assert.Equal("0.0%", bar.Percentage.text);

            WaitFor(() => cache.Stages[3].activeSelf, 1);
            Assert.Equal("Clearing Genes Complete!", bar.Heading.text);
            Assert.Equal("End", ShownStage());
        }

        [Fact]
        public void ReloadAllSettingRebuildsTheWholeCacheAtStart()
        {
            PlayerPrefs.SetString("cache_reload_all", "true");
            BuildCacheScene();
            Assert.Equal("false", PlayerPrefs.GetString("cache_reload_all"));

            WaitFor(() => cache.Stages[3].activeSelf, 15);
            Assert.Equal(new[] { 3, 3 }, cache.phaseSelectedActions);
            Assert.Equal("Loading Annotations Complete!", bar.Heading.text);
            Assert.True(File.Exists(Path.Combine(GenomeSet, "Genes", "genes", "chr2.bed")));
            Assert.True(File.Exists(Path.Combine(GenomeSet, "Cells", "GM12878", "Annotations", "CTCF", "chr3.bed")));
            Assert.False(Directory.Exists(Path.Combine(GenomeSet, "Genes", "old")));
        }

        // ---- Data panels ----

        [Fact]
        public void GeneratedPanelKeepsItsRangeAndRemoveDeletesItsSavedHover()
        {
            // GenomeManager.Instance is set once per player run; a previous test's manager would still hold it here.
            typeof(GenomeManager).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            GV_PlayerPointer pointer = null;
            GV_DataPanelManager panels = null;
            GB_ManageModelData modelData = null;
            Engine.RegisterScene("Panels", () =>
            {
                GenomeManager manager = new GameObject("GenomeManager").AddComponent<GenomeManager>();
                Player player = new GameObject("Player").AddComponent<Player>();
                player.ScreenObj = new GameObject("Screen");
                player.ScreenObj.transform.SetParent(player.transform);
                player.ScreenCam = new GameObject("Camera", typeof(Camera));
                player.ScreenCam.transform.SetParent(player.ScreenObj.transform);
                player.ScreenInteraction = new GameObject("Interaction");
                player.ScreenInteraction.transform.SetParent(player.ScreenObj.transform);
                pointer = player.ScreenInteraction.AddComponent<GV_PlayerPointer>();
                pointer.Player = player.gameObject;
                pointer.enabled = false;

                modelData = new GameObject("ModelData").AddComponent<GB_ManageModelData>();
                modelData.enableAddMode = true;

                panels = new GameObject("DataPanels").AddComponent<GV_DataPanelManager>();
                panels.DataPanelContainer = panels.transform;
                pointer.panelMan = panels.gameObject;
                GV_DataPanel prefab = new GameObject("DataPanel").AddComponent<GV_DataPanel>();
                prefab.NoDataPanel = new GameObject("NoData");
                prefab.NoDataPanel.transform.SetParent(prefab.transform);
                prefab.border = Ui<Image>("Border", prefab.transform);
                prefab.bases = Ui<Text>("Bases", prefab.transform);
                prefab.chromosome = Ui<Text>("Chromosome", prefab.transform);
                panels.DataPanelPrefab = Engine.MakePrefab(prefab.gameObject);

                manager.Player = player;
                manager.GB_ManageModelData = modelData;
                manager.GV_DataPanelManager = panels;
            });
            host.Start("Panels");
            modelData.currentChromosome = "7";

            GameObject pointerHover = GameObject.CreatePrimitive(PrimitiveType.Cube);
            pointerHover.transform.position = new Vector3(1, 2, 3);
            pointer.generateDataPanelAndHover(pointerHover, 1000, 2000);
            GameObject searchHover = GameObject.CreatePrimitive(PrimitiveType.Cube);
            pointer.generateDataPanelAndHover_GeneSearch(searchHover, 5, 9, "BRCA1");
            host.Wait(1f / 60f);

            Assert.Equal(2, panels.DataPanelContainer.childCount);
            GV_DataPanel first = panels.DataPanelContainer.GetChild(0).GetComponent<GV_DataPanel>();
            Assert.Equal((1000, 2000, "Pointer", ""), (first.bp_start, first.bp_end, first.type, first.key));
            Assert.Same(pointerHover, first.hoverMesh);
            Assert.Equal("1,000 - 2,000", first.bases.text);
            Assert.Equal("Chromosome 7", first.chromosome.text);
            Assert.Equal(new Vector3(1, 2, 3), first.transform.position);
            GV_DataPanel second = panels.DataPanelContainer.GetChild(1).GetComponent<GV_DataPanel>();
            Assert.Equal((5, 9, "GeneSearch", "BRCA1"), (second.bp_start, second.bp_end, second.type, second.key));
            Assert.Equal(Color.green, second.border.color);

            first.Remove();
            host.Wait(1f / 60f);
            Assert.True(pointerHover == null);
            Assert.True(first == null);
            Assert.False(pointer.savedHovers.ContainsKey("1000-2000"));
            Assert.Same(searchHover, pointer.savedHovers["5-9"]);
        }
    }
}
