using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Genome3D.Tests
{
    // The newer viewer's data-selection menu (GenomeMenu_DataSelection_GV, its sections and items) on GenomeManager_GV,
    // in the host's viewer scene on the sample database and a second species of the test's own.
    public class MenuTests : IDisposable
    {
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();
        GenomeManager_GV manager;
        GenomeMenu_DataSelection_GV selection;

        const string Menu = Viewer.Genome;

        public void Dispose() => data.Dispose();

        // The sample's Human/GRCh38/GM12878/MDS (chromosomes 1 and 2, annotation sets CTCF and H3K27ac) and Mouse/mm10/CellB/MDS with chromosome 1
        void WriteDatabase()
        {
            data.CopySample();
            string db = data.Folder + "/Genome Database/";
            Directory.CreateDirectory(db + "Mouse/mm10/Cells/CellB/Models/MDS");
            File.Copy(db + "Human/GRCh38/Cells/GM12878/Models/MDS/1.csv", db + "Mouse/mm10/Cells/CellB/Models/MDS/1.csv");
        }

        void StartViewer()
        {
            WriteDatabase();
            manager = Viewer.Start(host);
            selection = manager.MenuSystem.MenuItems["Genome"].GetComponentInChildren<GenomeMenu_DataSelection_GV>(true);
            WaitForModel();
        }

        void WaitForModel() => Viewer.WaitForModel(host, manager);

        string[] Items(string section) => selection.Section[section].GetComponent<GenomeMenu_Section_GV>().Items.Select(item => item.name).ToArray();

        [Fact]
        public void FromTheMainMenuEachChoiceListsTheNextFoldersAndTheLastOneLoadsTheChosenGenome()
        {
            WriteDatabase();
            PlayerPrefs.SetString("PrivacyPolicy", "true");
            host.Start("MainMenu_GV");
            host.Run("click Canvas/MainMenu/Experience/2D");
            Viewer.Until(host, () => host.Run("scene") == "GenomeViewer_GV", 3f);
            manager = UnityEngine.Object.FindObjectOfType<GenomeManager_GV>();
            WaitForModel();
            Assert.Equal("Screen", manager.Player.Mode);
            Assert.Equal("Human|GRCh38|GM12878|MDS|1.csv", manager.GetGenomeKey());

            // The menu opens on the loaded genome
            host.Run("click Menu/Bar/Genome");
            host.Run("click Menu/Genome/Sections/Species");
            selection = manager.MenuSystem.MenuItems["Genome"].GetComponentInChildren<GenomeMenu_DataSelection_GV>();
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
            Assert.Equal("Human|GRCh38|GM12878|MDS|1.csv", manager.GetGenomeKey());

            host.Run("click " + Menu + "Chromosome/1.csv");
            Assert.Equal("Mouse|mm10|CellB|MDS|1.csv", manager.GetGenomeKey());
            WaitForModel();
            Assert.Equal(data.Folder + "/Genome Database/Mouse/mm10/Cells/CellB/Models/MDS/1.csv", manager.ModelVisuals.SourceFile);
        }

        [Fact]
        public void AnAnnotationIsTheSelectedItemOfItsSectionAndStaysOnWhenTheChromosomeChanges()
        {
            StartViewer();
            Viewer.Chromosome(host, manager, "2.csv");
            Assert.Equal("2.csv", manager.GenomeSettings["Chromosome"]);

            // Choosing an annotation records it in its section (for AnnotationItem_GV / AnnotationVisuals_UI_GV) and loads nothing
            host.Run("click Menu/Genome/Sections/Annotations");
            Assert.Equal(new[] { "CTCF", "H3K27ac" }, Items("Annotations"));
            host.Run("click " + Menu + "Annotations/Items/H3K27ac");
            GenomeMenu_Section_GV annotations = selection.Section["Annotations"].GetComponent<GenomeMenu_Section_GV>();
            Assert.Equal("H3K27ac", annotations.MultiSelect_SelectedItemKey);
            Assert.Same(host.Find(Menu + "Annotations/Items/H3K27ac"), annotations.MultiSelect_SelectedItemBtn);
            Assert.True(manager.ModelVisuals.ModelGeneratedComplete);

            // Enabled annotations stay on while the cell type stays, and go with it
            host.Run("click " + Menu + "Annotations/Items/H3K27ac/Off");
            Assert.Equal("H3K27ac", manager.GenomeSettings["Annotations"]);
            Viewer.Chromosome(host, manager, "1.csv");
            Assert.Equal("1.csv", manager.GenomeSettings["Chromosome"]);
            Assert.Equal("H3K27ac", manager.GenomeSettings["Annotations"]);
            Viewer.Until(host, () => manager.AnnotationVisuals.GetAnnotationKeyState("H3K27ac") == 1);
            host.Run("click Menu/Genome/Sections/Species");
            foreach (string choice in new[] { "Species/Mouse", "GenomeSet/mm10", "CellType/CellB", "ModelSet/MDS", "Chromosome/1.csv" })
                host.Run("click " + Menu + choice);
            Assert.Equal("Mouse|mm10|CellB|MDS|1.csv", manager.GetGenomeKey());
            Assert.Equal("", manager.GenomeSettings["Annotations"]);
        }
    }
}
