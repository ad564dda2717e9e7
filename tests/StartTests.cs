using System;
using System.IO;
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
        Host.Host host = new Host.Host();

        public void Dispose() => data.Dispose();

        void WaitForScene(string scene, float seconds)
        {
            for (int i = 0; i < seconds * 60 && host.Run("scene") != scene; i++)
                host.Wait(1f / 60f);
            Assert.Equal(scene, host.Run("scene"));
        }

        [Fact]
        public void AFirstLaunchCopiesTheDiseaseFilesWithProgressAndALaterOneGoesStraightOn()
        {
            host.Start("DownloadDiseaseSearchFiles_GV");
            host.Wait(1f);
            Assert.Matches(@"^\[\d+ of 7235\] ", host.Text("Canvas/ProgressBar/Fraction"));
            WaitForScene("Root_GV", 10f);
            string folder = data.Folder + "/DiseaseGenesDB_JSON/";
            Assert.Equal(7235, Directory.GetFiles(folder).Length);
            Assert.Equal(File.ReadAllText(Path.Combine(Resources.Root, "DiseaseGenesDB_JSON/7235.json")), File.ReadAllText(folder + "7235.json"));
            Assert.Equal("v2.3.0", host.Text("Canvas/Version"));
            WaitForScene("MainMenu_GV", 3f);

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

            PlayerPrefs.SetString("PrivacyPolicy", "false");
            host = new Host.Host();
            host.Start("MainMenu_GV");
            host.Run("click Canvas/PrivacyPolicy/PrivacyPolicyPanel/Decline");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void TheRootOpensTheCacheManagerWhenAutoReloadIsOnAndTheOlderRootTheDefaultDownloadOnAFirstRun()
        {
            PlayerPrefs.SetString("cache_auto_reload_all", "true");
            host.Start("Root_GV");
            WaitForScene("CacheManager (Demo)_GV", 3f);
            Assert.NotNull(GameObject.Find("Canvas/Progress"));
            Assert.Null(GameObject.Find("Canvas/Data"));

            PlayerPrefs.SetString("cache_auto_reload_all", "false");
            host = new Host.Host();
            host.Start("Root");
            WaitForScene("Database (Scene)", 3f);
            Assert.Equal("True", PlayerPrefs.GetString("DownloadDefaultDB"));
        }

        [Fact]
        public void AnExperienceButtonKeepsTheExperienceAndOpensTheViewer()
        {
            PlayerPrefs.SetString("PrivacyPolicy", "true");
            host.Start("MainMenu_GV");
            Assert.Null(GameObject.Find("Canvas/MainMenu/Experience/Mobile"));
            host.Run("click Canvas/MainMenu/Experience/2D");
            Assert.Equal("2D", PlayerPrefs.GetString("experience"));
            WaitForScene("GenomeViewer_GV", 1f);

            host = new Host.Host();
            host.Start("MainMenu");
            host.Run("click Canvas/MainMenu/Experience/VR");
            Assert.Equal("VR", PlayerPrefs.GetString("experience"));
            WaitForScene("Development (Scene)_GV", 2f);
        }

        [Fact]
        public void AControlsTabShowsItsPageAndNoOther()
        {
            host.Start("Controls_GV");
            host.Run("click Canvas/Controls/Buttons/VR");
            Assert.NotNull(GameObject.Find("Canvas/Controls/Panels/VR"));
            Assert.Null(GameObject.Find("Canvas/Controls/Panels/2D"));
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
