using System.Linq;
using UnityEngine;

namespace Genome3D.Tests
{
    // The newer viewer (GenomeViewer_GV) as the host starts it, on the sample database in the test's data folder.
    static class Viewer
    {
        public const string Genome = "Menu/Genome/DataSelection/";

        // Started in 2D, with its first model and its genes (when the setting has them on) drawn
        public static GenomeManager_GV Start(Host.Host host)
        {
            // Set before the scene starts, so the viewer opens in 2D.
            PlayerPrefs.SetString("experience", "2D");
            host.Start("GenomeViewer_GV");
            GenomeManager_GV manager = Object.FindObjectOfType<GenomeManager_GV>();
            WaitForModel(host, manager);
            // Waits for exactly one finished gene render, or not at all when genes are off.
            TestData.Until(host, () => !manager.GeneVisuals.GenesEnabled || manager.GeneVisuals.FinishedGeneRenders.Count == 1);
            return manager;
        }

        // The main menu, its privacy policy accepted
        public static void Menu(Host.Host host)
        {
            // Set before the scene starts, so the menu opens with the policy already accepted.
            PlayerPrefs.SetString("PrivacyPolicy", "true");
            host.Start("MainMenu_GV");
        }

        // The experience's button of the main menu, which opens the viewer
        public static GenomeManager_GV FromMenu(Host.Host host, string experience)
        {
            TestData.Run(host, "click Canvas/MainMenu/Experience/" + experience);
            TestData.Until(host, () => host.Run("scene") == "GenomeViewer_GV", 3f);
            return Object.FindObjectOfType<GenomeManager_GV>();
        }

        // The model drawn, the user placed and the state saved
        public static void WaitForModel(Host.Host host, GenomeManager_GV manager)
        {
            TestData.Until(host, () => manager.ModelVisuals.ModelGeneratedComplete);
            // The model being complete is not enough; the half second leaves time for the user to
            // be placed and the state saved.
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

        // An annotation set switched on from its item, and drawn
        public static void EnableAnnotation(Host.Host host, GenomeManager_GV manager, string key)
        {
            host.Run("click Menu/Bar/Genome");
            host.Run("click Menu/Genome/Sections/Annotations");
            // A set that is off shows its Off button, so clicking it switches the set on. State 1
            // means the set has been drawn.
            host.Run("click " + Genome + "Annotations/Items/" + key + "/Off");
            TestData.Until(host, () => manager.AnnotationVisuals.GetAnnotationKeyState(key) == 1);
        }

        // A setting's slider value or On / Off button, in its section of the settings
        public static void Set(Host.Host host, string section, string setting, string value)
        {
            TestData.Run(host, "click Menu/Bar/Settings", "click Menu/Settings/" + section);
            string item = "Menu/Settings/" + section + " Settings/" + setting;
            // A value starting with a digit moves the slider, for example "6". Any other value
            // names a button, so "On" clicks ".../On (Button)". An empty value throws.
            TestData.Run(host, char.IsDigit(value[0]) ? "select " + item + "/Slider " + value : "click " + item + "/" + value + " (Button)");
        }

        // Where a point of the model with this base pair shows on the screen
        public static Vector3 ScreenPoint(Host.Host host, GenomeManager_GV manager, int bp)
        {
            // Throws unless some point of the current model has exactly this base pair.
            DataPoint_GV point = manager.ModelVisuals.GetCurrentModel_Model().Points.First(p => p.Bp_index == bp);
            // The result depends on where the player's camera currently stands.
            return host.Find("Player/Screen/Camera").GetComponent<Camera>().WorldToScreenPoint(point.Position);
        }
    }
}
