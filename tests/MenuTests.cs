using System;
using System.IO;
using System.Linq;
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

        /// <summary>
        /// Prefix of the genome menu's item paths; a section and item name are appended, as in Menu
        /// + "Species/Mouse".
        /// </summary>
        const string Menu = Viewer.Genome;

        public void Dispose() => data.Dispose();

        [Fact]
        public void EachChoiceListsTheNextFoldersAndTheLastOneLoadsTheChosenGenomeWithoutTheAnnotationsOfTheCellTypeLeft()
        {
            // The sample's Human/GRCh38/GM12878/MDS (chromosomes 1 and 2, annotation sets CTCF and H3K27ac) and Mouse/mm10/CellB/MDS with chromosome 1
            data.CopySample();
            string db = data.Folder + "/Genome Database/";
            // The second species is made by copying the human chromosome 1 model, so
            // Mouse/mm10/CellB/MDS holds exactly one chromosome, "1.csv".
            Directory.CreateDirectory(db + "Mouse/mm10/Cells/CellB/Models/MDS");
            File.Copy(db + "Human/GRCh38/Cells/GM12878/Models/MDS/1.csv", db + "Mouse/mm10/Cells/CellB/Models/MDS/1.csv");
            GenomeManager_GV manager = Viewer.Start(host);
            Assert.Equal("Human|GRCh38|GM12878|MDS|1.csv", manager.GetGenomeKey());
            // Enabled before switching, so the empty setting at the end shows the switch cleared
            // it.
            Viewer.EnableAnnotation(host, manager, "H3K27ac");
            Assert.Equal("H3K27ac", manager.GenomeSettings["Annotations"]);

            // The menu opens on the loaded genome
            host.Run("click Menu/Bar/Genome");
            host.Run("click Menu/Genome/Sections/Species");
            GenomeMenu_DataSelection_GV selection = manager.MenuSystem.MenuItems["Genome"].GetComponentInChildren<GenomeMenu_DataSelection_GV>();
            // Names of a section's items, in the order the section holds them.
            string[] Items(string section) => selection.Section[section].GetComponent<GenomeMenu_Section_GV>().Items.Select(item => item.name).ToArray();
            Assert.Equal(new[] { "Human", "Mouse" }, Items("Species"));
            // The species already loaded can't be chosen again.
            Assert.False(host.Find(Menu + "Species/Human").GetComponent<Button>().interactable);

            // Another species clears the later choices and loads nothing until a chromosome is chosen
            host.Run("click " + Menu + "Species/Mouse");
            Assert.Equal("", selection.GenomeSelection["CellType"]);
            Assert.Equal(new[] { "mm10" }, Items("GenomeSet"));
            host.Run("click " + Menu + "GenomeSet/mm10");
            host.Run("click " + Menu + "CellType/CellB");
            host.Run("click " + Menu + "ModelSet/MDS");
            Assert.Equal(new[] { "1.csv" }, Items("Chromosome"));
            // Choosing species, genome set, cell type and model set alone leaves the loaded genome
            // in place.
            Assert.Equal("Human|GRCh38|GM12878|MDS|1.csv", manager.GetGenomeKey());

            host.Run("click " + Menu + "Chromosome/1.csv");
            Assert.Equal("Mouse|mm10|CellB|MDS|1.csv", manager.GetGenomeKey());
            Viewer.WaitForModel(host, manager);
            // The model's source is the full path under the test's data folder.
            Assert.Equal(data.Folder + "/Genome Database/Mouse/mm10/Cells/CellB/Models/MDS/1.csv", manager.ModelVisuals.SourceFile);
            // Enabled annotations go with the cell type
            Assert.Equal("", manager.GenomeSettings["Annotations"]);
        }
    }
}
