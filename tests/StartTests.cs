/*
 * Each test starts a scene by name in Host.Host, drives it with host commands and checks where it
 * leads: the active scene, files in the test's data folder, PlayerPrefs and the object tree. A
 * test that needs a second launch replaces the host with a new one while the data folder and
 * PlayerPrefs stay, so the second launch sees what the first left behind.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Genome3D.Tests
{
    // The start, the roots and the menus, as the host builds their scenes (jobs 1 to 5).
    public class StartTests : IDisposable
    {
        readonly TestData data = new TestData();
        /// <summary>
        /// Not readonly, so a test can assign a fresh host and launch again.
        /// </summary>
        Host.Host host = new Host.Host();

        public void Dispose() => data.Dispose();

        /// <summary>
        /// TestData.Until checks the condition once per 1/60 s frame, so 10 seconds allow at most
        /// 600 frames before the assertion fails.
        /// </summary>
        void WaitForScene(string scene, float seconds) => TestData.Until(host, () => host.Run("scene") == scene, seconds);

        [Fact]
        public void AFirstLaunchCopiesTheDiseaseFilesWithProgressAndALaterOneGoesStraightOn()
        {
            host.Start("DownloadDiseaseSearchFiles_GV");
            host.Wait(1f);
            // One second in, the label starts with the running count out of the 7235 files, so
            // copying is still under way.
            Assert.Matches(@"^\[\d+ of 7235\] ", host.Text("Canvas/ProgressBar/Fraction"));
            WaitForScene("Root_GV", 10f);
            string folder = data.Folder + "/DiseaseGenesDB_JSON/";
            Assert.Equal(7235, Directory.GetFiles(folder).Length);
            Assert.Equal(File.ReadAllText(Path.Combine(Resources.Root, "DiseaseGenesDB_JSON/7235.json")), File.ReadAllText(folder + "7235.json"));
            Assert.Equal("v2.3.0", host.Text("Canvas/Version"));
            WaitForScene("MainMenu_GV", 3f);

            // With one file removed, the second launch is already in Root_GV, and a second later
            // the file is still missing, so a partial folder is not copied again.
            File.Delete(folder + "1.json");
            host = new Host.Host();
            host.Start("DownloadDiseaseSearchFiles_GV");
            Assert.Equal("Root_GV", host.Run("scene"));
            host.Wait(1f);
            Assert.False(File.Exists(folder + "1.json"));
        }

        [Fact]
        public void ThePrivacyPolicyIsAskedUntilAcceptedAndDecliningQuits()
        {
            host.Start("MainMenu_GV");
            host.Run("click Canvas/PrivacyPolicy/PrivacyPolicyPanel/Accept");
            Assert.Null(GameObject.Find("Canvas/PrivacyPolicy/PrivacyPolicyPanel"));
            host = new Host.Host();
            host.Start("MainMenu_GV");
            Assert.Null(GameObject.Find("Canvas/PrivacyPolicy/PrivacyPolicyPanel"));

            // Setting the stored answer back to "false" brings the panel back, and Decline sets
            // Engine.QuitRequested.
            PlayerPrefs.SetString("PrivacyPolicy", "false");
            host = new Host.Host();
            host.Start("MainMenu_GV");
            host.Run("click Canvas/PrivacyPolicy/PrivacyPolicyPanel/Decline");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void TheRootOpensTheCacheManagerWhenAutoReloadIsOn()
        {
            // With auto reload on, Root hands over to the cache manager, which shows its progress
            // view and not its data view.
            PlayerPrefs.SetString("cache_auto_reload_all", "true");
            host.Start("Root_GV");
            WaitForScene("CacheManager (Demo)_GV", 3f);
            Assert.NotNull(GameObject.Find("Canvas/Progress"));
            Assert.Null(GameObject.Find("Canvas/Data"));
        }

        [Fact]
        public void AnExperienceButtonKeepsTheExperienceAndOpensTheViewerInItsRig()
        {
            data.CopySample();
            // Viewer.Menu stores the policy as accepted first. With GENOME3D_PLATFORM unset, the
            // menu has no Mobile button.
            Viewer.Menu(host);
            Assert.Null(GameObject.Find("Canvas/MainMenu/Experience/Mobile"));
            GenomeManager_GV manager = Viewer.FromMenu(host, "VR");
            Assert.Equal("VR", PlayerPrefs.GetString("experience"));
            Viewer.WaitForModel(host, manager);
            // The tree indents children by two spaces, so its first two lines show that Player's
            // first child is the Vr rig. Removing \r keeps line endings out of the comparison.
            Assert.Equal("Player\n  Vr", string.Join("\n", host.Tree("Player").Split('\n').Take(2)).Replace("\r", ""));
        }

        [Fact]
        public void AControlsTabShowsItsPageAndNoOther()
        {
            host.Start("Controls_GV");
            host.Run("click Canvas/Controls/Buttons/VR");
            Assert.NotNull(GameObject.Find("Canvas/Controls/Panels/VR"));
            Assert.Null(GameObject.Find("Canvas/Controls/Panels/2D"));
            // The chosen tab's own button is made non-interactable while its page shows.
            Assert.False(host.Find("Canvas/Controls/Buttons/VR").GetComponent<Button>().interactable);
            host.Run("click Canvas/Back");
            Assert.Equal("MainMenu_GV", host.Run("scene"));

            host.Start("MainMenu");
            host.Run("click Canvas/MainMenu/Controls");
            host.Run("click Canvas/Controls/Buttons/AR");
            Assert.NotNull(GameObject.Find("Canvas/Controls/Panels/AR"));
            Assert.Null(GameObject.Find("Canvas/Controls/Panels/2D"));
        }
    }
}
