/*
 * Drives the newer viewer through the host with text commands (keys, mouse, touches, clicks,
 * waits) and checks the results in positions, audio listings, the clipboard and the scene. xUnit
 * makes a new instance for each test, so every test gets its own host and a fresh copy of the
 * sample. Each test opens the viewer with Viewer.Start or through the menu with Viewer.FromMenu.
 * It calls Viewer.WaitForModel before measuring wherever the model may still be building,
 * including after a setting changes.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Genome3D.Tests
{
    // The newer viewer's user (jobs 26 to 28): moving in each experience chosen from MainMenu_GV, its music and sounds, the
    // debug panel and the log console, in the host's GenomeViewer_GV on the sample database.
    public class ViewerUserTests : IDisposable
    {
        /// <summary>
        /// Its Log is searched for "Exception" at the end of the movement tests.
        /// </summary>
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();
        GenomeManager_GV manager;

        public ViewerUserTests() => data.CopySample();

        public void Dispose() => data.Dispose();

        /// <summary>
        /// The commands run in the order given, so a wait placed after a key or touch lets that
        /// input finish first.
        /// </summary>
        void Run(params string[] commands) => TestData.Run(host, commands);

        [Fact]
        public void TheKeysMoveTheUserAtTheSpeedSetTimesTheWorldScaleTheMouseTurnsAndTheLockStopsBoth()
        {
            manager = Viewer.Start(host);
            Transform player = manager.Player.transform;
            // Speed 1 at scale 5: half of 5 a second
            Vector3 at = player.position;
            Run("key W 1", "wait 1.1");
            // The precision of 1 compares to one decimal place, which absorbs frame timing in the
            // extra 0.1 s of the wait.
            Assert.Equal(2.5f, player.position.z - at.z, 1);
            Viewer.Set(host, "User", "UserSpeed", "2");
            Viewer.Set(host, "Genome", "GenomeScale", "7");
            // At speed 2 and scale 7, half of 2 × 7 gives 7 a second, which is the x distance
            // checked below.
            Viewer.WaitForModel(host, manager);
            at = player.position;
            Run("key D 1", "wait 1.1");
            Assert.Equal(7f, player.position.x - at.x, 1);
            Run("mouse 100 0", "wait 0.1");
            // A 100 pixel horizontal mouse move gives a yaw of 40 degrees here.
            Assert.Equal(40f, player.eulerAngles.y, 1);

            Run("key Space");
            Assert.True(host.Find("Menu/Lock").activeSelf);
            at = player.position;
            // Both movement and turning are tried while locked. The position is unchanged and the
            // yaw stays at the 40 reached before the lock.
            Run("key W 1", "wait 1.1", "mouse 300 200", "wait 0.1");
            Assert.Equal(at, player.position);
            Assert.Equal(40f, player.eulerAngles.y, 1);
            Assert.DoesNotContain("Exception", data.Log.ToString());
        }

        [Fact]
        public void OnAPhoneOneFingerTurnsTheViewTwoPinchItNearerAndTheLockStopsThePinch()
        {
            Environment.SetEnvironmentVariable("GENOME3D_PLATFORM", "Android");
            Viewer.Menu(host);
            // Keeps only tree lines marked as buttons and takes the name before the colon. On the
            // Android platform the menu must offer exactly Mobile then AR.
            Assert.Equal(new[] { "Mobile", "AR" }, host.Tree("Canvas/MainMenu/Experience").Split('\n').Where(line => line.EndsWith("[button]")).Select(line => line.Trim().Split(':')[0]));
            manager = Viewer.FromMenu(host, "Mobile");
            Viewer.WaitForModel(host, manager);
            // \r is stripped so the first two tree lines compare the same on any line ending.
            Assert.Equal("Player\n  Mobile", string.Join("\n", host.Tree("Player").Split('\n').Take(2)).Replace("\r", ""));
            Transform camera = manager.Player.MobileCam.transform;

            Run("touch 900 500", "touch 1000 500", "wait 0.1", "touch end");
            // A one-finger drag of 100 pixels turns the camera 50 degrees.
            Assert.Equal(50f, camera.eulerAngles.y, 1);
            // Fingers 200 pixels further apart: 200 × scale 5 × 0.01 × speed 1 along the view
            Vector3 at = camera.position;
            Run("touch 900 500 1000 500", "touch 800 500 1100 500", "touch end");
            Assert.Equal(10f * camera.forward, camera.position - at);

            // The lock is switched on through the controller's toggle. The same pinch then leaves
            // the camera where the first pinch put it.
            Run("select Player/Mobile/Controller/Lock on", "touch 900 500 1000 500", "touch 800 500 1100 500", "touch end");
            Assert.True(host.Find("Menu/Lock").activeSelf);
            Assert.Equal(at + 10f * camera.forward, camera.position);
            Assert.DoesNotContain("Exception", data.Log.ToString());
        }

        [Fact]
        public void InArTheGenomeStandsWhereATouchFindsTheFloorAtTheScaleKeptForAr()
        {
            Environment.SetEnvironmentVariable("GENOME3D_PLATFORM", "Android");
            // The AR scale is read from its own PlayerPrefs key, and the test expects the model to
            // use exactly 0.3.
            PlayerPrefs.SetFloat("GenomeScale_AR", 0.3f);
            Viewer.Menu(host);
            manager = Viewer.FromMenu(host, "AR");
            Transform marker = manager.CenterTargetObject.transform;
            Run("touch 960 900", "touch end", "wait 1");
            // After the first touch and a second of waiting, no model has been generated yet. The
            // later touch is the one that places it.
            Assert.False(manager.ModelVisuals.ModelGeneratedComplete);

            Run("touch 960 100", "touch end");
            Viewer.WaitForModel(host, manager);
            Assert.Equal(0.3f, manager.ModelVisuals.GenomeScale);
            Vector3[] points = manager.ModelVisuals.GetCurrentModel_Model().Points.Select(point => point.Position).ToArray();
            Vector3 min = new Vector3(points.Min(p => p.x), points.Min(p => p.y), points.Min(p => p.z));
            Vector3 max = new Vector3(points.Max(p => p.x), points.Max(p => p.y), points.Max(p => p.z));
            // The marker must lie within 0.001 of the model's bounding-box bottom centre: mid x,
            // mid z, lowest y.
            Assert.True(Vector3.Distance(new Vector3((min.x + max.x) / 2, min.y, (min.z + max.z) / 2), marker.position) < 0.001f);
        }

        [Fact]
        public void TheViewerPlaysItsMusicAtTheVolumeSetAndTheModelSoundsUnderThePointer()
        {
            manager = Viewer.Start(host);
            Assert.Contains("AudioSource plays BackgroundMusic (loop) at 0.5", host.Run("show Audio"));
            Viewer.Set(host, "Sound", "MusicVolume", "20");
            // MusicVolume 20 shows as 0.2, and the default shows as 0.5.
            Assert.Contains("AudioSource plays BackgroundMusic (loop) at 0.2", host.Run("show Audio"));

            // Hovering the model, then a click on it
            Run("key Space");
            Vector3 point = Viewer.ScreenPoint(host, manager, 800000);
            Run("mouse " + (int)point.x + " " + (int)point.y);
            Assert.Contains("AudioSource plays MouseOver at 1", host.Run("show Audio/SoundClip(Clone)"));
            // Waits up to a second for the hover sound's clone to go, so the next check finds the
            // select sound's clone.
            TestData.Until(host, () => GameObject.Find("Audio/SoundClip(Clone)") == null, 1f);
            Run("mouse " + (int)point.x + " " + (int)point.y + " down");
            Assert.Contains("AudioSource plays MouseSelect at 1", host.Run("show Audio/SoundClip(Clone)"));
        }

        [Fact]
        public void TheDebugPanelComesWithF1CopiesItsTextCentresTheUserAndTheDeveloperModeShowsTheLogToCopyAndClear()
        {
            manager = Viewer.Start(host);
            Vector3 center = manager.Player.transform.position;
            Run("key F1", "click DebugManager/DebugCanvas/Test Hover Mesh", "click DebugManager/DebugCanvas/Copy");
            // Test Hover Mesh fills the panel text, and Copy puts all of that text on the system
            // clipboard.
            Assert.Contains("<b>GENERATE MESH</b>", GUIUtility.systemCopyBuffer);
            Assert.Equal(host.Text("DebugManager/DebugCanvas/Text"), GUIUtility.systemCopyBuffer);
            Run("key W 1", "wait 1.1", "click DebugManager/DebugCanvas/Center User");
            // After a second of moving, Center User brings the player back to the start position.
            Assert.Equal(center, manager.Player.transform.position);
            Run("key F1", "wait 0.1");
            Assert.Null(GameObject.Find("DebugManager/DebugCanvas"));

            // The log console exists only once DeveloperMode is on.
            Assert.Null(GameObject.Find("Log/Console"));
            Viewer.Set(host, "User", "DeveloperMode", "On");
            Run("click Log/Menu/Clear");
            // After Clear the logs tree is just its root.
            Assert.Equal("Logs", host.Tree("Log/Console/Logs"));
            Run("key W", "click Log/Menu/Copy");
            Assert.Equal("<b>[ControllerScreen_GV][GetMovementDirection]: </b> Keyboard Input UP\n", GUIUtility.systemCopyBuffer);
            // A single W press logs one line. The copied text ends in a newline that the displayed
            // text lacks.
            Assert.Equal(GUIUtility.systemCopyBuffer, host.Text("Log/Console/Logs") + "\n");
            Run("click DebugManager/DebugCanvas/Main Menu", "wait 0.1");
            Assert.Equal("MainMenu_GV", host.Run("scene"));
        }
    }
}
