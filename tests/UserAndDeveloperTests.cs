/*
 * Each test starts a scene through the host, feeds it keys, mouse moves, touches and clicks as
 * host commands, and reads back transforms, texts, audio states, the clipboard and files. The
 * constructor copies the sample database into the test's data folder before every test, so the
 * older viewer's data choices and the sequence and model files exist. Several tests finish by
 * checking data.Log, the captured Console.Error, for any exception text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Genome3D.Tests
{
    // Moving in each experience, sound, messages (jobs 26 to 28, older side), the sequence files (29), the developer scripts
    // (30) and the scene helpers (31), through the host's scenes.
    public class UserAndDeveloperTests : IDisposable
    {
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();

        public UserAndDeveloperTests() => data.CopySample();

        public void Dispose() => data.Dispose();

        /// <summary>
        /// TestData.Run puts the command before both sides of its assertion, so a non-empty answer
        /// from the host fails and names the command that caused it.
        /// </summary>
        void Run(params string[] commands) => TestData.Run(host, commands);

        Transform Find(string path) => host.Find(path).transform;

        // The older main menu's experience, opening the older viewer
        void Experience(string type)
        {
            // MainMenu is the older main menu; 3.5 seconds after the click, the older viewer scene
            // must be active.
            host.Start("MainMenu");
            Run("click Canvas/MainMenu/Experience/" + type, "wait 3.5");
            Assert.Equal("Development (Scene)_GV", host.Run("scene"));
        }

        [Fact]
        public void OnADesktopTheKeysMoveTheUserAtTheSpeedSetTheMouseTurnsAndTheLockStopsBoth()
        {
            Experience("2D");
            Transform player = Find("Player");
            // Holding W for one second at speed 5 gives z = 5, and holding D at speed 10 gives x =
            // 10, to one decimal; the extra 0.1 s lets the hold finish before the position is
            // read.
            Run("click MainMenu/Menu/Settings", "click MainMenu/Settings/Speed/5", "key W 1", "wait 1.1");
            Assert.Equal(5f, player.position.z, 1);
            Run("click MainMenu/Settings/Speed/10", "key D 1", "wait 1.1");
            Assert.Equal(10f, player.position.x, 1);
            // A 100-pixel horizontal mouse move turns the user to a yaw of 40 degrees.
            Run("mouse 100 0", "wait 0.1");
            Assert.Equal(40f, player.eulerAngles.y, 1);
            // The menu stays with the user
            Assert.Equal(player.position, Find("MainMenu").position);

            // Space locks the user: keys and mouse then leave both the position and the 40-degree
            // yaw as they were.
            Run("key Space");
            Assert.True(host.Find("MainMenu/Locked").activeSelf);
            Vector3 at = player.position;
            Run("key W 1", "wait 1.1", "mouse 300 200", "wait 0.1");
            Assert.Equal(at, player.position);
            Assert.Equal(40f, player.eulerAngles.y, 1);
            // A rotate command for the user (GV_User) turns them on from where they face, by its rate for the frame
            player.GetComponent<GenomeBrowser.GV_User>().Commands.Add(GenomeBrowser.GV_User.CreateRotateCommand(new Vector3(0f, 60f, 0f)));
            // One 1/60 s frame at 60 degrees a second adds 1 degree: 40 + 60 / 60 = 41.
            host.Wait(1f / 60f);
            Assert.Equal(41f, player.eulerAngles.y, 1);
            Assert.DoesNotContain("Exception", data.Log.ToString());
        }

        // Nothing in the menus switches the experience at run time: Player.UpdateModeType leaves only the new one's rig active
        [Fact]
        public void SwitchingTheExperienceLeavesOnlyTheNewRigActive()
        {
            Experience("2D");
            Player player = host.Find("Player").GetComponent<Player>();
            player.UpdateModeType("VR");
            Assert.Equal((false, true), (player.ScreenObj.activeSelf, player.VrObj.activeSelf));
        }

        [Fact]
        public void OnAPhoneOneFingerTurnsTheViewTwoMoveTheUserAndTheLockLeavesTheFingerToThePointer()
        {
            // With the platform set to Android, the menu offers only Mobile and AR, as the tree
            // shows; \r is removed before the comparison.
            Environment.SetEnvironmentVariable("GENOME3D_PLATFORM", "Android");
            host.Start("MainMenu");
            Assert.Equal("Experience\n  Mobile: [button]\n    Text: \"Mobile\"\n  AR: [button]\n    Text: \"AR\"", host.Tree("Canvas/MainMenu/Experience").Replace("\r", ""));
            Run("click Canvas/MainMenu/Experience/Mobile", "wait 2.5");
            Transform player = Find("Player"), camera = Find("Player/Mobile/Camera");

            // A one-finger drag of 100 pixels turns the camera to 50 degrees and shows the
            // cursor's Off state.
            Run("touch 900 500", "touch 1000 500", "wait 0.1", "touch end");
            Assert.Equal(50f, camera.eulerAngles.y, 1);
            Assert.True(host.Find("Player/Mobile/Cursor/Off").activeSelf);
            // After Forward is held for a second, the camera's local position lies 100 to 103
            // units from its parent's origin.
            Run("click Player/Mobile/Controller/Move/Forward down", "wait 1", "click Player/Mobile/Controller/Move/Forward up");
            Assert.InRange(camera.localPosition.magnitude, 100f, 103f);
            // Two fingers drawn up the screen by 100 pixels step the user forward 1 unit a second, wherever the user stands
            Vector3 from = new Vector3(0f, 300f, 0f);
            player.position = from;
            Run("touch 900 500 1000 500", "touch 900 600 1000 600", "touch end");
            // One frame at 1 unit a second is 1/60 ≈ 0.0167 units, checked to four decimals from
            // the raised start (0, 300, 0).
            Assert.Equal(1f / 60f, Vector3.Distance(from, player.position), 4);

            // With the lock on, the same one-finger drag leaves the yaw at 50 degrees, and the
            // controller's Lock toggle reads on.
            Run("select Player/Mobile/Controller/Lock on", "touch 900 500", "touch 1000 500", "wait 0.1", "touch end");
            Assert.Equal(50f, camera.eulerAngles.y, 1);
            Assert.Equal("Controller\n  Interact\n  Lock: toggle on", host.Tree("Player/Mobile/Controller").Replace("\r", ""));
            Assert.DoesNotContain("Exception", data.Log.ToString());
        }

        [Fact]
        public void InArTheViewerStartsOnceATouchHasPlacedTheModelOnTheFloor()
        {
            Environment.SetEnvironmentVariable("GENOME3D_PLATFORM", "Android");
            (int red, int green, int blue) = (40, 60, 120);
            // The stored colour is in steps of 0 to 255. After placement, the camera background is
            // each step divided by 255: for red, 40 / 255 ≈ 0.157.
            PlayerPrefs.SetInt("Red", red);
            PlayerPrefs.SetInt("Green", green);
            PlayerPrefs.SetInt("Blue", blue);
            Experience("AR");
            Camera camera = host.Find("Player/Ar/Camera").GetComponent<Camera>();
            Color before = camera.backgroundColor;
            Run("wait 2");
            Assert.Equal(before, camera.backgroundColor);
            // A touch places the model, and 2.5 seconds later the stored colour is the camera's
            // background.
            Run("touch 960 100", "touch end", "wait 2.5");
            Assert.Equal(new Color(red / 255f, green / 255f, blue / 255f), camera.backgroundColor);
        }

        [Fact]
        public void InVrTheTutorialWindowOpensInFrontOfTheUserAndTheWheelScalesTheModels()
        {
            Experience("VR");
            // In VR, the main menu's VRTK canvas component is enabled, and the tutorial window
            // opens 0.8 units ahead on z.
            Assert.True(host.Find("MainMenu").GetComponent<VRTK.VRTK_UICanvas>().enabled);
            Assert.Equal("VR: the touchpad moves you, the pointer keeps a region.", host.Text("Tutorial (VR)(Clone)/VR"));
            Assert.Equal(new Vector3(0f, 0f, 0.8f), Find("Tutorial (VR)(Clone)").position);
            Assert.Null(GameObject.Find("Cube"));
            // A scroll of 2 sets RenderSystem's scale to 1.2 on each axis.
            Run("mouse 10 10 scroll 2");
            Assert.Equal(Vector3.one * 1.2f, Find("RenderSystem").localScale);
            Run("click Tutorial (VR)(Clone)/Close");
            Assert.Null(GameObject.Find("Tutorial (VR)(Clone)"));
        }

        [Fact]
        public void TheMenuPlaysItsMusicAndVoiceItsButtonsSoundAndTheViewerPlaysItsOwnMusicAtTheVolumeSet()
        {
            host.Start("MainMenu");
            // The show command lists an object's AudioSources. The menu music loops and the first
            // intro voice plays, both at 0.66; 4.6 seconds on, the second intro plays.
            Assert.Contains("AudioSource plays Menu Music (loop) at 0.66", host.Run("show Music"));
            Assert.Contains("AudioSource plays Intro 1 at 0.66", host.Run("show Voice"));
            Run("wait 4.6");
            Assert.Contains("AudioSource plays Intro 2 at 0.66", host.Run("show Voice"));
            Run("hover Canvas/MainMenu/Controls");
            Assert.Contains("AudioSource plays Menu Highlight at 0.46", host.Run("show Canvas/MainMenu"));
            Assert.Equal(new Color(1f, 0.8f, 0f), host.Find("Canvas/MainMenu/Controls/Text").GetComponent<Text>().color);

            Run("click Canvas/MainMenu/Experience/2D", "wait 3.5");
            // In the viewer, the menu's Music object falls silent and SettingsManager plays the
            // viewer music at 0.33; setting Music to 100 raises it to 0.66.
            Assert.Contains("AudioSource silent", host.Run("show Music"));
            Assert.Contains("AudioSource plays Viewer Music (loop) at 0.33", host.Run("show SettingsManager"));
            Run("click MainMenu/Menu/Settings", "click MainMenu/Settings/Music/100");
            Assert.Contains("AudioSource plays Viewer Music (loop) at 0.66", host.Run("show SettingsManager"));
            Run("click MainMenu/Settings/Back", "click MainMenu/Menu/Select Data", "click MainMenu/Status/Species", "click MainMenu/FileSystem/Right (Content)/Species/Enabled/Scroll/Species Item(Clone)");
            // Choosing a species item plays the press sound at 0.46.
            Assert.Contains("AudioSource plays Press at 0.46", host.Run("show MainMenu"));

            // Back in the menu, its music again, from the one manager kept
            Run("click MainMenu/FileSystem/Back", "click MainMenu/Status/Back", "click MainMenu/Menu/Exit", "wait 0.1");
            // The predicate makes the assertion require exactly one Music line in the whole tree,
            // so returning to the menu does not add a second music manager.
            Assert.Single(host.Tree().Split('\n'), line => line.TrimEnd() == "Music");
            Assert.Contains("AudioSource plays Menu Music (loop) at 0.66", host.Run("show Music"));
        }

        [Fact]
        public void TheLogIsCopiedAndClearedTheLoadingPanelShowsProgressAndTheDebugPanelComesWithF1()
        {
            OlderViewer.Start(host);
            // After Clear, the Logs tree is only its own name, with no log lines under it.
            Run("click Log/Menu/Clear");
            Assert.Equal("Logs", host.Tree("Log/Console/Logs"));
            Run("click Screenshot [System]/Buttons/Screenshots", "click Log/Menu/Copy");
            Assert.StartsWith("<b>[Screenshot System]</b>", GUIUtility.systemCopyBuffer);
            // Copy puts the console's whole text, plus a final newline, on the clipboard, starting
            // with the screenshot system's entry.
            Assert.Equal(host.Text("Log/Console/Logs") + "\n", GUIUtility.systemCopyBuffer);

            // In front of the user while the genes load
            OlderViewer.Load(host);
            TestData.Until(host, () => GameObject.Find("Player/Screen/Camera/Container/Percent")?.GetComponent<Text>().text == "100.0%");
            Assert.Equal(new[] { "Loading Genes", "Genes - 4/4" }, new[] { "Heading", "Message" }.Select(part => host.Text("Player/Screen/Camera/Container/" + part)));

            // F1 opens the debug canvas, whose text ends with the Enable Main Menu entry.
            Run("key F1");
            Assert.EndsWith("]  Enable Main Menu", host.Text("DebugManager/DebugCanvas/Text"));
            Run("click DebugManager/DebugCanvas/Copy");
            Assert.Equal(host.Text("DebugManager/DebugCanvas/Text"), GUIUtility.systemCopyBuffer);

            // The model named in its fields drawn in place of the one shown, and read back: a handler's answer is its text's second line
            foreach (string field in new[] { "Species Human", "GenomeSet GRCh38", "CellType GM12878", "ModelSet MDS", "Chromosome 2" })
                Run("type DebugManager/DebugCanvas/SetCurrent" + field);
            // Each field's path and value come from one string, for example "SetCurrentChromosome
            // 2". RenderModel then draws chromosome 2, found by its child named after 2.csv.
            Run("click DebugManager/DebugCanvas/RenderModel");
            TestData.Until(host, () => host.Find("RenderSystem/ModelVisuals").transform.Cast<Transform>().Any(model => model.name.EndsWith("2.csv-Spline")));
            Run("click DebugManager/DebugCanvas/GetCurrentSpecies");
            Assert.Equal("Human", host.Text("DebugManager/DebugCanvas/Text").Split('\n')[1]);
            Run("click DebugManager/DebugCanvas/TotalModelsEnabled");
            Assert.Equal("childCount : 1", host.Text("DebugManager/DebugCanvas/Text").Split('\n')[1]);
            // F1 again hides the canvas; a third press brings it back for the Developer Tests
            // button, which switches scene.
            Run("key F1", "wait 0.1");
            Assert.Null(GameObject.Find("DebugManager/DebugCanvas"));
            Run("key F1", "click DebugManager/DebugCanvas/Developer Tests");
            Assert.Equal("Developer Tests", host.Run("scene"));
        }

        [Fact]
        public void ALinkInTheAboutPageOpensInTheBrowser()
        {
            host.Start("About_GV");
            Run("click Canvas/About");
            // The link click shows up in the captured log as an OpenURL line carrying the site's
            // address.
            Assert.Contains("OpenURL https://3dgv.example/", data.Log.ToString());
        }

        // The sample's chr1.fa: three lines of ten bases, ACGTACGTAC GGGGGTTTTT CCCCCAAAAA; a range across a line boundary
        [Fact]
        public void ABaseRangeIsReadBackFromTheSplitFastaFile()
        {
            host.Start("Development (Scene)_GV");
            // Nothing in the code calls these: the test points the scene's sequence manager at the genome set's FASTA files
            GB_SequenceManager sequences = host.Find("DatabaseManager").GetComponent<GB_SequenceManager>();
            string folder = data.Folder + "/Genome Database/Human/GRCh38/Sequence/";
            sequences.currentDirectory = folder.TrimEnd('/');
            // ManageSequenceDataV2 is a coroutine, so the test runs frames until complete turns
            // true. It splits chr1.fa so that chr1/0.fa holds the lines after the header.
            sequences.StartCoroutine(sequences.ManageSequenceDataV2(new List<string> { "chr1.fa" }));
            TestData.Until(host, () => sequences.complete);
            Assert.Equal(File.ReadAllLines(folder + "chr1.fa").Skip(1), File.ReadAllLines(folder + "chr1/0.fa"));

            // The range 8 to 14 inclusive is seven bases: 8 to 10 (TAC) end the first line, and 11
            // to 14 (GGGG) start the second.
            Assert.Equal("TACGGGG", sequences.GiveSequence(1, 8, 14));
            sequences.StartCoroutine(sequences.GiveSequenceV2(1, 8, 14));
            TestData.Until(host, () => sequences.result != null);
            Assert.Equal("TACGGGG", sequences.result);
        }

        [Fact]
        public void TheDeveloperScriptsRunInTheirScene()
        {
            host.Start("Developer Tests");
            Run("wait 2.1");
            Assert.Equal("AAAA\nBBBB\nDDDD", host.Text("Canvas/Log/Console/Logs"));
            // Write then Read creates newFile.txt in the data folder and appends its text to the
            // console after the three startup lines.
            Run("click Canvas/MelodyTest/Write File", "click Canvas/MelodyTest/Read File");
            Assert.StartsWith("text that is added into the new file", File.ReadAllText(data.Folder + "/newFile.txt"));
            Assert.Equal("AAAA\nBBBB\nDDDD\n" + File.ReadAllText(data.Folder + "/newFile.txt"), host.Text("Canvas/Log/Console/Logs"));
            Run("click Canvas/Centre Marker");
            Assert.Equal(new Vector3(1f, 2f, 3f), Find("Markers/Center").position);

            // The box tracked is behind the camera, on its right: the arrow is at the right edge, pointing right
            Run("click Canvas/Track", "wait 0.1");
            Transform arrow = Find("Canvas/ArrowSystem_Demo/Arrow/Container/Arrow");
            // The arrow sits 50 pixels in from the right edge, at half the screen height, and is
            // turned 90 degrees about z.
            Assert.Equal(new Vector3(Screen.width - 50f, Screen.height / 2f, 0f), arrow.localPosition);
            Assert.Equal(90f, arrow.localRotation.eulerAngles.z, 1);
            Assert.True(host.Find("Canvas/ArrowSystem_Demo/On").activeSelf);
        }

        [Fact]
        public void AnObjectIsDraggedWithTheMouseAndAModelCsvIsDrawnAsALine()
        {
            host.Start("Developer Tests");
            Camera camera = Camera.main;
            // The drag moves (200, 100) pixels from the screen centre, and Draggable's position
            // equals the world offset between those two screen points at depth 10.
            Run("mouse 960 540", "mouse 960 540 down", "mouse 1060 540", "mouse 1160 640", "mouse 1160 640 up");
            Assert.Equal(camera.ScreenToWorldPoint(new Vector3(1160f, 640f, 10f)) - camera.ScreenToWorldPoint(new Vector3(960f, 540f, 10f)), Find("Draggable").position);

            // Drawn again from the same file, its points once, on a machine whose decimal separator is a comma too
            data.Culture("de-DE");
            string model = data.Folder + "/Genome Database/Human/GRCh38/Cells/GM12878/Models/MDS/1.csv";
            Run("type Canvas/Model File " + model, "type Canvas/Model File " + model);
            Assert.Equal(40, host.Find("Model Line").GetComponent<LineRenderer>().positionCount);
            // The points of the CSV's rows index,bp,x,y,z at the model scale, 200
            Assert.Equal(new Vector3(400f, 0f, 0f), host.Find("Model Line").GetComponent<Model_LineRender_GV>().ModelPoints[0]);
        }

        [Fact]
        public void GridsSizeTheirCellsFromTheirPanelsWidth()
        {
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            // The chromosome grid's cells are 150 square. The species grid's three cells, two
            // spacings and horizontal padding add up to 900, to three decimals.
            Assert.Equal(new Vector2(150f, 150f), host.Find("MainMenu/FileSystem/Right (Content)/Chromosome/Enabled/Scroll").GetComponent<GridLayoutGroup>().cellSize);
            // Three species a row fill the width between the padding with the spacing
            Run("click MainMenu/FileSystem/Tabs/Species");
            GridLayoutGroup species = host.Find("MainMenu/FileSystem/Right (Content)/Species/Enabled/Scroll").GetComponent<GridLayoutGroup>();
            Assert.Equal(900f, 3 * species.cellSize.x + 2 * species.spacing.x + species.padding.horizontal, 3);
            Run("click Screenshot [System]/Buttons/Screenshots");
            Assert.Equal(new Vector2(300f, 300f), host.Find("Screenshot [System]/Menu/Gallery/Images").GetComponent<GridLayoutGroup>().cellSize);
        }

        [Fact]
        public void TheSignInGetsATokenFromTheServer()
        {
            // Serve starts the local server on the data folder; signing in then stores logged_in
            // as "true" and a non-empty auth_token.
            data.Serve(data.Folder);
            host.Start("DatabaseTools_GV");
            Run("click Canvas/Sign In");
            TestData.Until(host, () => PlayerPrefs.GetString("logged_in") == "true");
            Assert.NotEmpty(PlayerPrefs.GetString("auth_token"));
        }
    }
}
