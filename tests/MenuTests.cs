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
    // The newer viewer's data-selection menu (GenomeMenu_DataSelection_GV, its sections and items) on GenomeManager_GV,
    // in a viewer scene on a small database of the test's own.
    public class MenuTests : IDisposable
    {
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();
        GenomeManager_GV manager;
        GenomeMenu_DataSelection_GV selection;

        const string Menu = "GenomeManager/Menu/Genome/DataSelection/";

        public void Dispose() => data.Dispose();

        // Human/GRCh38/CellA/MDS with chromosomes 1, 2 and the annotation set H3K27ac; Mouse/mm10/CellB/MDS with chromosome 1
        void WriteDatabase()
        {
            string db = data.Folder + "/Genome Database";
            foreach (string model in new[] { "Human/GRCh38/Cells/CellA/Models/MDS/1", "Human/GRCh38/Cells/CellA/Models/MDS/2", "Mouse/mm10/Cells/CellB/Models/MDS/1" })
                ViewerScene.WriteModel(db + "/" + model + ".csv");
            Directory.CreateDirectory(db + "/Human/GRCh38/Cells/CellA/Annotations/H3K27ac");
            File.WriteAllText(db + "/Human/GRCh38/Cells/CellA/Annotations/H3K27ac/chr2.bed", "chr2\t1000\t3000\tpeak\t5\n");
        }

        static T Add<T>(string name, Transform parent = null) where T : Component => ViewerScene.Add<T>(name, parent);

        // The viewer scene and its genome menu
        void BuildViewer()
        {
            GenomeManager_GV gm = manager = ViewerScene.Build();
            MenuSystem_GV menu = gm.MenuSystem;

            // The genome menu: a section per choice, each moving on to the next; the items press SelectItem
            selection = Add<GenomeMenu_DataSelection_GV>("DataSelection", menu.MenuItems["Genome"].transform);
            selection.GenomeManager = gm;
            GameObject item = ViewerScene.Prefab("Item", typeof(Button), typeof(GenomeMenu_Item_GV));
            GenomeMenu_Item_GV itemScript = item.GetComponent<GenomeMenu_Item_GV>();
            itemScript.Value_text = item.AddComponent<Text>();
            itemScript.ToggleOn_bt = new GameObject("On");
            itemScript.ToggleOff_btn = new GameObject("Off");
            itemScript.ToggleOn_bt.transform.SetParent(item.transform);
            itemScript.ToggleOff_btn.transform.SetParent(item.transform);
            item.GetComponent<Button>().onClick.AddPersistentListener(itemScript, "SelectItem");
            List<string> keys = selection.Section.Keys.ToList();
            foreach (string key in keys)
            {
                GenomeMenu_Section_GV section = Add<GenomeMenu_Section_GV>(key, selection.transform);
                section.GenomeMenu_DataSelection = selection;
                section.SectionKey = key;
                section.AutoNext = keys.IndexOf(key) < keys.IndexOf("Annotations");
                section.NextSection = section.AutoNext ? keys[keys.IndexOf(key) + 1] : "";
                section.MultiSelect = key == "Annotations";
                section.Item_Prefab = item;
                section.Container = section.gameObject;
                section.gameObject.SetActive(false);
                selection.Section[key] = section.gameObject;
            }
        }

        void WaitForModel() => ViewerScene.WaitForModel(host, manager);

        string[] Items(string section) => selection.Section[section].GetComponent<GenomeMenu_Section_GV>().Items.Select(item => item.name).ToArray();

        [Fact]
        public void EachChoiceListsTheNextFoldersAndTheLastOneLoadsTheChosenGenome()
        {
            WriteDatabase();
            PlayerPrefs.SetString("experience", "2D");
            Engine.RegisterScene("GenomeViewer_GV", BuildViewer);
            host.Start("GenomeViewer_GV");
            WaitForModel();
            Assert.Equal("Human|GRCh38|CellA|MDS|1.csv", manager.GetGenomeKey());

            // The menu opens on the loaded genome
            manager.MenuSystem.LoadSection("Genome");
            selection.LoadSection("Species");
            Assert.Equal(new[] { "Human", "Mouse" }, Items("Species"));
            Assert.False(host.Find(Menu + "Species/Human").GetComponent<Button>().interactable);

            // Another species clears the later choices and loads nothing until a chromosome is chosen
            host.Run("click " + Menu + "Species/Mouse");
            Assert.Equal("", selection.GenomeSelection["CellType"]);
            Assert.Equal(new[] { "mm10" }, Items("GenomeSet"));
            host.Run("click " + Menu + "GenomeSet/mm10");
            host.Run("click " + Menu + "CellType/CellB");
            host.Run("click " + Menu + "ModelSet/MDS");
            Assert.Equal(new[] { "1.csv" }, Items("Chromosome"));
            Assert.Equal("Human|GRCh38|CellA|MDS|1.csv", manager.GetGenomeKey());

            host.Run("click " + Menu + "Chromosome/1.csv");
            Assert.Equal("Mouse|mm10|CellB|MDS|1.csv", manager.GetGenomeKey());
            WaitForModel();
            Assert.Equal(data.Folder + "/Genome Database/Mouse/mm10/Cells/CellB/Models/MDS/1.csv", manager.ModelVisuals.SourceFile);
        }

        [Fact]
        public void AnAnnotationIsTheSelectedItemOfItsSectionAndStaysOnWhenTheChromosomeChanges()
        {
            WriteDatabase();
            PlayerPrefs.SetString("experience", "2D");
            Engine.RegisterScene("GenomeViewer_GV", BuildViewer);
            host.Start("GenomeViewer_GV");
            WaitForModel();
            manager.MenuSystem.LoadSection("Genome");
            selection.LoadSection("Chromosome");
            Assert.Equal(new[] { "1.csv", "2.csv" }, Items("Chromosome"));
            host.Run("click " + Menu + "Chromosome/2.csv");
            WaitForModel();

            // Choosing an annotation records it in its section (for AnnotationItem_GV / AnnotationVisuals_UI_GV) and loads nothing
            host.Run("click " + Menu + "Annotations/H3K27ac");
            GenomeMenu_Section_GV annotations = selection.Section["Annotations"].GetComponent<GenomeMenu_Section_GV>();
            Assert.Equal("H3K27ac", annotations.MultiSelect_SelectedItemKey);
            Assert.Same(host.Find(Menu + "Annotations/H3K27ac"), annotations.MultiSelect_SelectedItemBtn);
            Assert.True(manager.ModelVisuals.ModelGeneratedComplete);
            GenomeMenu_Item_GV item = annotations.MultiSelect_SelectedItemBtn.GetComponent<GenomeMenu_Item_GV>();
            item.EnableItem_MultiSelect(true);
            Assert.True(item.ToggleOn_bt.activeSelf && !item.ToggleOff_btn.activeSelf);

            // Enabled annotations stay on while the cell type stays, and go with it
            manager.GenomeSettings["Annotations"] = "H3K27ac";
            selection.LoadSection("Chromosome");
            host.Run("click " + Menu + "Chromosome/1.csv");
            Assert.Equal("1.csv", manager.GenomeSettings["Chromosome"]);
            Assert.Equal("H3K27ac", manager.GenomeSettings["Annotations"]);
            selection.LoadSection("Species");
            foreach (string choice in new[] { "Species/Mouse", "GenomeSet/mm10", "CellType/CellB", "ModelSet/MDS", "Chromosome/1.csv" })
                host.Run("click " + Menu + choice);
            Assert.Equal("Mouse|mm10|CellB|MDS|1.csv", manager.GetGenomeKey());
            Assert.Equal("", manager.GenomeSettings["Annotations"]);
        }
    }
}
