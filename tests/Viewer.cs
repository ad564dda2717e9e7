using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Genome3D.Tests
{
    // The newer viewer (GenomeViewer_GV) as the host starts it, on the sample database in the test's data folder.
    static class Viewer
    {
        public const string Genome = "Menu/Genome/DataSelection/";

        public static GenomeManager_GV Start(Host.Host host, string experience = "2D")
        {
            PlayerPrefs.SetString("experience", experience);
            host.Start("GenomeViewer_GV");
            return UnityEngine.Object.FindObjectOfType<GenomeManager_GV>();
        }

        // Runs frames until the condition holds (at most the given seconds)
        public static void Until(Host.Host host, Func<bool> condition, float seconds = 10f)
        {
            for (int i = 0; i < seconds * 60 && !condition(); i++)
                host.Wait(1f / 60f);
            Assert.True(condition());
        }

        // The model drawn, the user placed and the state saved
        public static void WaitForModel(Host.Host host, GenomeManager_GV manager)
        {
            Until(host, () => manager.ModelVisuals.ModelGeneratedComplete, 30f);
            host.Wait(0.5f);
        }

        // Chooses a chromosome of the loaded model set in the genome menu, and waits for its model
        public static void Chromosome(Host.Host host, GenomeManager_GV manager, string chromosome)
        {
            host.Run("click Menu/Bar/Genome");
            host.Run("click Menu/Genome/Sections/Chromosome");
            host.Run("click " + Genome + "Chromosome/" + chromosome);
            WaitForModel(host, manager);
        }

        // Where a point of the model with this base pair shows on the screen
        public static Vector3 ScreenPoint(Host.Host host, GenomeManager_GV manager, int bp)
        {
            DataPoint_GV point = manager.ModelVisuals.GetCurrentModel_Model().Points.First(p => p.Bp_index == bp);
            return host.Find("Player/Screen/Camera").GetComponent<Camera>().WorldToScreenPoint(point.Position);
        }
    }
}
