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
    // The newer viewer's centre: GenomeManager_GV started in a viewer scene on a small database of the test's own.
    public class GenomeManagerTests : IDisposable
    {
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();
        GenomeManager_GV manager;

        string Db => data.Folder + "/Genome Database";

        public void Dispose() => data.Dispose();

        // Human/GRCh38: cell type CellA with model set MDS (chromosomes 1, 2, 10, X) and the gene set refGene, split per chromosome
        void WriteDatabase()
        {
            foreach (string chromosome in new[] { "X", "10", "2", "1" })
                ViewerScene.WriteModel(Db + "/Human/GRCh38/Cells/CellA/Models/MDS/" + chromosome + ".csv");
            Directory.CreateDirectory(Db + "/Human/GRCh38/Genes/refGene");
            File.WriteAllText(Db + "/Human/GRCh38/Genes/refGene.bed", "chr1\t1000\t3000\tGENE1\t0\t+\n");
            File.WriteAllText(Db + "/Human/GRCh38/Genes/refGene/chr1.bed", "chr1\t1000\t3000\tGENE1\t0\t+\n");
        }

        void BuildViewer() => manager = ViewerScene.Build();

        void StartViewer(string experience)
        {
            WriteDatabase();
            PlayerPrefs.SetString("experience", experience);
            PlayerPrefs.SetString("SETTING__AutoEnableGenes", "Off");
            Engine.RegisterScene("GenomeViewer_GV", BuildViewer);
            host.Start("GenomeViewer_GV");
        }

        void WaitForModel() => ViewerScene.WaitForModel(host, manager);

        [Fact]
        public void StartLoadsTheFirstModelAndNamesItInTheGenomeKeys()
        {
            StartViewer("2D");
            WaitForModel();

            Assert.Equal("Screen", manager.Player.Mode);
            Assert.Equal(Db + "/Human/GRCh38/Cells/CellA/Models/MDS/1.csv", manager.ModelVisuals.SourceFile);
            Assert.Equal("Human|GRCh38|CellA|MDS|1.csv", manager.GetGenomeKey());

            // The minimal key goes into a bookmark line and comes back as BookmarkSystem_GV reads it
            string line = "id|Bookmark|" + manager.GetGenomeKeyMinimal() + "|1,2,3|False||shot.jpg| 5";
            string[] str = line.Split('|');
            Assert.Equal(8, str.Length);
            Assert.Equal(new[] { "Human", "GRCh38", "CellA", "MDS", "1.csv" }, str[2].Split('/').Skip(1).ToArray());
            Assert.StartsWith("AutoSaveState|Bookmark|" + manager.GetGenomeKeyMinimal() + "|", PlayerPrefs.GetString("AutoSaveState"));
        }

        [Fact]
        public void OutsideArTheScaleIsTheGenomeScaleAndANewOneRedrawsTheModel()
        {
            StartViewer("2D");
            WaitForModel();
            Assert.Equal(5f, manager.GetGenomeScale());

            // A new scale redraws the genome at that size
            manager.SetGenomeScale(7f);
            Assert.Equal(7f, manager.GetGenomeScale());
            Assert.False(manager.ModelVisuals.ModelGeneratedComplete);
            WaitForModel();
            Assert.Equal(7f, manager.ModelVisuals.GenomeScale);
        }

        [Fact]
        public void InArTheScaleComesFromPlayerPrefsAndTheModelWaitsForTheMarker()
        {
            PlayerPrefs.SetFloat("GenomeScale_AR", 0.3f);
            StartViewer("AR");
            Assert.Equal("Ar", manager.Player.Mode);
            Assert.Equal(0.3f, manager.GetGenomeScale());
            manager.SetGenomeScale(7f);
            Assert.Equal(7f, manager.GenomeScale);
            Assert.Equal(0.3f, manager.GetGenomeScale());

            host.Wait(1);
            Assert.False(manager.ModelVisuals.ModelGeneratedComplete);
            manager.Player.ArObj.GetComponent<ARManager>().PlaceObjectsOnPlane.markerPlaced = true;
            WaitForModel();
            Assert.Equal(0.3f, manager.ModelVisuals.GenomeScale);
        }

        [Fact]
        public void TheDatabaseResolvesThePathsOfTheGenomeSettings()
        {
            StartViewer("2D");
            WaitForModel();
            Database_GV database = manager.Database;
            Dictionary<string, string> settings = manager.GenomeSettings;

            Assert.Equal(Db + "/Human/GRCh38/Cells/CellA/Models/MDS/1.csv", database.GetModelFile(settings, true));
            Assert.Equal("/Human/GRCh38/Cells/CellA/Models/MDS/1.csv", database.GetModelFile(settings, false));
            Assert.Equal(Db + "/Human/GRCh38/Genes/refGene/chr1.bed", database.GetGeneFile(settings, true));
            Assert.True(File.Exists(database.GetGeneFile(settings, true)));
            Assert.Equal(Db + "/Human/GRCh38/Genes/refGene/", database.GetGeneFileFolder(settings, true));
            Assert.Equal(Db + "/Human/GRCh38/Genes/refGene/chr1.bed.txt", database.GetGeneDiseaseSetFile(settings, true));

            // Search_Position_GV finds GenomeSettings["Chromosome"] among them and writes the chosen one back
            List<string> chromosomes = database.GetAllChromosomes(settings, true);
            Assert.Equal(new[] { "1.csv", "2.csv", "10.csv", "X.csv" }, chromosomes);
            Assert.Equal(0, chromosomes.IndexOf(settings["Chromosome"]));
            Assert.Equal(new[] { "1", "2", "10", "X" }, database.GetAllChromosomes(settings, false));
        }
    }
}
