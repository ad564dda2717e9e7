using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Genome3D.Tests
{
    // The newer viewer's centre: GenomeManager_GV started in the host's viewer scene on the sample database.
    public class GenomeManagerTests : IDisposable
    {
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();
        GenomeManager_GV manager;

        string Models => data.Folder + "/Genome Database/Human/GRCh38/Cells/GM12878/Models/MDS/";

        public GenomeManagerTests() => data.CopySample();

        public void Dispose() => data.Dispose();

        void StartViewer(string experience)
        {
            manager = Viewer.Start(host, experience);
        }

        void WaitForModel() => Viewer.WaitForModel(host, manager);

        [Fact]
        public void StartLoadsTheFirstModelAndNamesItInTheGenomeKeys()
        {
            StartViewer("2D");
            WaitForModel();

            Assert.Equal("Screen", manager.Player.Mode);
            Assert.Equal(Models + "1.csv", manager.ModelVisuals.SourceFile);
            Assert.Equal("Human|GRCh38|GM12878|MDS|1.csv", manager.GetGenomeKey());

            // The minimal key goes into a bookmark line and comes back as BookmarkSystem_GV reads it
            string line = "id|Bookmark|" + manager.GetGenomeKeyMinimal() + "|1,2,3|False||shot.jpg| 5";
            string[] str = line.Split('|');
            Assert.Equal(8, str.Length);
            Assert.Equal(new[] { "Human", "GRCh38", "GM12878", "MDS", "1.csv" }, str[2].Split('/').Skip(1).ToArray());
            Assert.StartsWith("AutoSaveState|Bookmark|" + manager.GetGenomeKeyMinimal() + "|", PlayerPrefs.GetString("AutoSaveState"));
        }

        [Fact]
        public void ANewScaleFromTheSettingsRedrawsTheModelWithTheUserInTheSamePlaceOfIt()
        {
            StartViewer("2D");
            WaitForModel();
            Assert.Equal(5f, manager.GetGenomeScale());
            Vector3 center = manager.ModelVisuals.CurrentModel.GetComponent<Renderer>().bounds.center;
            Assert.True(Vector3.Distance(center, manager.Player.GetPosition()) < 0.01f);

            // The points scale by GenomeScale²: the user, at the model's centre, is at its centre again
            host.Run("click Menu/Bar/Settings");
            host.Run("select Menu/Settings/Genome Settings/GenomeScale/Slider 7");
            Assert.Equal(7f, manager.GetGenomeScale());
            Assert.False(manager.ModelVisuals.ModelGeneratedComplete);
            WaitForModel();
            Assert.Equal(7f, manager.ModelVisuals.GenomeScale);
            Vector3 newCenter = manager.ModelVisuals.CurrentModel.GetComponent<Renderer>().bounds.center;
            Assert.True(Vector3.Distance(center * (49f / 25f), newCenter) < 0.01f);
            Assert.True(Vector3.Distance(newCenter, manager.Player.GetPosition()) < 0.01f);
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
            // Two more chromosomes of the model set
            File.Copy(Models + "2.csv", Models + "10.csv");
            File.Copy(Models + "2.csv", Models + "X.csv");
            StartViewer("2D");
            WaitForModel();
            Database_GV database = manager.Database;
            Dictionary<string, string> settings = manager.GenomeSettings;
            string genomeSet = data.Folder + "/Genome Database/Human/GRCh38";

            Assert.Equal(Models + "1.csv", database.GetModelFile(settings, true));
            Assert.Equal("/Human/GRCh38/Cells/GM12878/Models/MDS/1.csv", database.GetModelFile(settings, false));
            Assert.Equal(genomeSet + "/Genes/hg38_refGene/chr1.bed", database.GetGeneFile(settings, true));
            Assert.True(File.Exists(database.GetGeneFile(settings, true)));
            Assert.Equal(genomeSet + "/Genes/", database.GetGeneFileFolder(settings, true));
            Assert.Equal(genomeSet + "/Cells/GM12878/Annotations/CTCF/chr1.bed", database.GetAnnotationFile(settings, "CTCF", true));

            // Search_Position_GV finds GenomeSettings["Chromosome"] among them and writes the chosen one back
            List<string> chromosomes = database.GetAllChromosomes(settings, true);
            Assert.Equal(new[] { "1.csv", "2.csv", "10.csv", "X.csv" }, chromosomes);
            Assert.Equal(0, chromosomes.IndexOf(settings["Chromosome"]));
            Assert.Equal(new[] { "1", "2", "10", "X" }, database.GetAllChromosomes(settings, false));
        }
    }
}
