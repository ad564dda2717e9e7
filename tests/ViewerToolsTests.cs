/*
 * Drives the viewer's search, bookmark, screenshot, email and settings features through text
 * commands to a Host ("click", "type", "select", "key", "mouse"), then checks the resulting
 * objects, files and settings. Each instance copies the sample database in its constructor and
 * removes it in Dispose, so every test starts from a fresh folder. Each test calls Viewer.Start
 * first to set manager, because most helpers read it. The search helpers wait until the Search
 * menu closes. The bookmark and screenshot helpers wait until a view or file appears. Two tests
 * replace host with a new Host and start again on the same folder, so they read what the first run
 * wrote.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Genome3D.Tests
{
    // The newer viewer's search, bookmarks, screenshots, email and settings (jobs 19 to 25) as the user does them in the
    // host's GenomeViewer_GV, on the sample database.
    public class ViewerToolsTests : IDisposable
    {
        /// <summary>
        /// Owns the copied database folder, under which bookmarks, screenshots and mailed files are
        /// also read. It is also used to switch the culture and to start the mail server.
        /// </summary>
        readonly TestData data = new TestData();
        /// <summary>
        /// Not readonly because a test can assign a new Host and start the viewer again on the same
        /// data folder, as a second run.
        /// </summary>
        Host.Host host = new Host.Host();
        /// <summary>
        /// Set by each test from Viewer.Start. Every helper that reads it throws
        /// NullReferenceException if called first.
        /// </summary>
        GenomeManager_GV manager;

        /// <summary>
        /// Path prefixes for the host's commands. Genes extends Gene, so the disease genes list
        /// lives inside the gene search.
        /// </summary>
        const string Gene = "Menu/Search/SearchGene/";
        const string Genes = Gene + "DiseaseGenes/DiseaseSearch/";
        const string Position = "Menu/Search/SearchPosition/";
        const string Diseases = "Menu/Search/SearchDisaese/";
        const string Bookmarks = "Menu/Bookmarks/";
        const string Shots = "Screenshots/Menu/";

        /// <summary>
        /// Each saved bookmark is one line of this file, with fields separated by '|' and its ID in
        /// field 0.
        /// </summary>
        string Bookmark => data.Folder + "/Bookmarks/BookmarksGV.txt";

        public ViewerToolsTests() => data.CopySample();

        public void Dispose() => data.Dispose();

        /// <summary>
        /// Opens the bar's Search menu before its section. Clicking the section first would find no
        /// active button.
        /// </summary>
        void OpenSearch(string section)
        {
            host.Run("click Menu/Bar/Search");
            host.Run("click Menu/Search/SearchMenu/" + section);
        }

        // The search closes once the user has been flown to the region and it is kept
        void WaitForSearch() => TestData.Until(host, () => !manager.MenuSystem.MenuItems["Search"].activeSelf);

        /// <summary>
        /// Reads each child's text by name plus its 1-based place among the children. For example,
        /// a second child named ISG15 is read as path/ISG15#2, so rows with equal names stay apart.
        /// </summary>
        string[] Rows(string path) => host.Find(path).transform.Cast<Transform>().Select((row, i) => host.Text(path + "/" + row.name + "#" + (i + 1))).ToArray();

        /// <summary>
        /// Indexes by the panel's string ID ("1", "2", ...). It throws KeyNotFoundException when no
        /// region with that ID has been kept.
        /// </summary>
        DataPanelData_GV Kept(string id) => manager.DataPanelManager.DataPanelsDatabase[id];

        // From the user to the nearest point of the model in the region
        float DistanceTo(int start, int end) => manager.ModelVisuals.GetCurrentModel_Model().Points.Where(p => p.Bp_index >= start && p.Bp_index <= end)
            .Min(p => Vector3.Distance(manager.Player.GetPosition(), p.Position));

        [Fact]
        public void AGeneIsFoundByNameAsItIsTypedAndFromTheDiseaseGenesAndChoosingOneFliesTheUserToItsRegionWhichIsKept()
        {
            manager = Viewer.Start(host);
            OpenSearch("Gene");

            // Keystrokes a frame apart: the results of the last one only, from three letters on
            foreach (string typed in new[] { "S", "SA", "SAM", "SAMD" })
                host.Run("type " + Gene + "Gene " + typed);
            // The wait lets the last keystroke's search finish. "S" and "SA" are under three
            // letters. The results of "SAM" give way to those of "SAMD", which leave SAMD11 alone.
            host.Wait(0.2f);
            Assert.Equal(new[] { "SAMD11 (Button)" }, host.Find(Gene + "Results").transform.Cast<Transform>().Select(row => row.name));
            host.Run("type " + Gene + "Gene ISG");
            host.Wait(0.2f);
            // Rows compares shown texts, whereas the line above compares object names, which carry
            // the " (Button)" suffix.
            Assert.Equal(new[] { "ISG15" }, Rows(Gene + "Results"));
            // Measured before the click, so the flight is shown to move the user: more than 20
            // units away before, under 5 after.
            float before = DistanceTo(1500000, 1600000);
            // Taken before the click so that its active state can be checked while the flight runs
            // and again once it ends.
            GameObject controller = host.Find("Player/Screen/Controller");
            host.Run("click " + Gene + "Results/ISG15 (Button)");
            // The keys and mouse don't move the user while the flight does
            TestData.Until(host, () => manager.Player.MovingPlayer);
            Assert.False(controller.activeSelf);
            WaitForSearch();
            Assert.True(controller.activeSelf);
            // A region found by gene name is kept with the type "SearchPosition", the same as one
            // typed as a position.
            Assert.Equal(("SearchPosition", 1500000, 1600000), (Kept("1").Type, Kept("1").BasePair_Start, Kept("1").BasePair_End));
            Assert.True(before > 20f && DistanceTo(1500000, 1600000) < 5f);

            // The genes of the genome's diseases, filtered as typed; the chosen one is flown to with its Enable button, on a
            // chromosome loaded with genes off too
            Viewer.Set(host, "Genome", "AutoEnableGenes", "Off");
            // After this load the kept region below is again "1", since the new chromosome starts
            // its panel IDs afresh.
            Viewer.Chromosome(host, manager, "2.csv");
            OpenSearch("Gene");
            host.Run("type " + Genes + "Search S");
            // "S" keeps the genes whose names contain it. TPO has no S and appears only once All
            // is clicked.
            Assert.Equal(new[] { "ISG15", "SOX11" }, Rows(Genes + "Rows"));
            host.Run("click " + Genes + "All");
            Assert.Equal(new[] { "ISG15", "TPO", "SOX11" }, Rows(Genes + "Rows"));
            host.Run("click " + Genes + "Rows/TPO");
            host.Run("click " + Genes + "Enable");
            WaitForSearch();
            Assert.Equal(("SearchPosition", 200000, 300000), (Kept("1").Type, Kept("1").BasePair_Start, Kept("1").BasePair_End));
            Assert.True(DistanceTo(200000, 300000) < 5f);
        }

        [Fact]
        public void APositionOnAnotherChromosomeIsTypedOnTheNumberPadAndAnEndBeforeTheStartIsNotTaken()
        {
            // A chromosome 10: the chromosomes are offered in number order
            string models = data.Folder + "/Genome Database/Human/GRCh38/Cells/GM12878/Models/MDS/";
            // With "10.csv" present, an ordinal string sort would put it before "2.csv". The
            // expected order shows the names sorted by number.
            File.Copy(models + "2.csv", models + "10.csv");
            manager = Viewer.Start(host);
            OpenSearch("Position");
            Assert.Equal(new[] { "1.csv", "2.csv", "10.csv" }, host.Find(Position + "Chromosome").GetComponent<Dropdown>().options.Select(option => option.text));
            // Chromosome 1 is the preselected choice when the section opens.
            Assert.Equal("1.csv", host.Text(Position + "Chromosome"));
            host.Run("select " + Position + "Chromosome 2.csv");
            foreach (char digit in "500000")
                host.Run("click " + Position + "StartPad/" + digit);
            // An end past chromosome 2's last base pair (1450000), though not past chromosome 1's, is not taken either
            host.Run("type " + Position + "End 1500000");
            Assert.False(host.Find(Position + "Search").GetComponent<Button>().interactable);
            // 300000 lies before the start of 500000, so Search stays disabled.
            host.Run("type " + Position + "End 300000");
            Assert.False(host.Find(Position + "Search").GetComponent<Button>().interactable);

            // Delete drops the last digit: 500000 becomes 50000.
            host.Run("click " + Position + "StartPad/Delete");
            Assert.Equal("50000", host.Text(Position + "Start"));
            // Clear empties the field, so the start becomes 200000, before the end of 300000, and
            // Search is taken.
            host.Run("click " + Position + "StartPad/Clear");
            foreach (char digit in "200000")
                host.Run("click " + Position + "StartPad/" + digit);
            host.Run("click " + Position + "Search");
            WaitForSearch();
            // A position search on another chromosome loads that chromosome and writes it into the
            // genome settings.
            Assert.Equal("2.csv", manager.GenomeSettings["Chromosome"]);
            Assert.Equal(("SearchPosition", 200000, 300000, "2.csv"), (Kept("1").Type, Kept("1").BasePair_Start, Kept("1").BasePair_End, Kept("1").Chromosome));
            // The search leaves exactly one selected region on the model.
            Assert.Single(manager.HoverMeshSelectedManager.SelectedRegions);
            Assert.True(DistanceTo(200000, 300000) < 5f);

            // The searched region is the one kept: Delete All takes it
            host.Run("click Menu/Bar/DataPanels");
            host.Run("click Menu/DataPanels/Delete All");
            // The tree no longer names the region once every kept region is deleted, so the
            // searched region had no copy kept elsewhere.
            Assert.DoesNotContain("Search Position", host.Tree());
        }

        [Fact]
        public void ADiseaseShowsItsGenesOnTheModelInAPanelOfTheirOwnAndOneWhoseGenesAreOnAnotherChromosomeNothing()
        {
            // A second genome set (the sample's chromosome 1 and genes) with diseases of its own
            string genomeSet = data.Folder + "/Genome Database/Human/GRCh38/", other = data.Folder + "/Genome Database/Human/hg19/";
            // Gives hg19 a model, gene index and chromosome 1 genes from GRCh38, enough for it to
            // load as a genome set.
            foreach (string file in new[] { "Cells/GM12878/Models/MDS/1.csv", "Genes/hg38_refGene.bed", "Genes/hg38_refGene/chr1.bed" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(other + file));
                File.Copy(genomeSet + file, other + file);
            }
            // hg19's own disease file, with one disease whose genes both lie on chromosome 1.
            File.WriteAllText(other + "Genes/GeneInfo_DiseaseGeneSearch.json", "{\"DiseaseGenes\":{\"Disease B\":[\"SAMD11\",\"HES4\"]}}");
            manager = Viewer.Start(host);
            // includeInactive is true because the Search menu is still closed here. Its highlight
            // material is compared below.
            SearchDiseaseGeneSystem_GV diseases = manager.MenuSystem.MenuItems["Search"].GetComponentInChildren<SearchDiseaseGeneSystem_GV>(true);
            OpenSearch("Disease");
            // These are GRCh38's diseases, listed in the order its file gives them.
            Assert.Equal(new[] { "Immunodeficiency 38", "Thyroid dyshormonogenesis 2A", "Hypothyroidism, congenital, due to thyroid dyshormonogenesis", "Coffin-Siris syndrome 9" },
                Rows(Diseases + "DiseaseSearch/Rows"));

            // SOX11 is drawn with chromosome 2 only: on chromosome 1 there is nothing to show, and the search closes
            host.Run("click " + Diseases + "DiseaseSearch/Rows/Coffin-Siris syndrome 9");
            Assert.Equal(new[] { "SOX11" }, Rows(Diseases + "DiseaseGenesSet/Rows"));
            host.Run("click " + Diseases + "DiseaseGenesSet/Show");
            Assert.False(manager.MenuSystem.MenuItems["Search"].activeSelf);
            host.Wait(0.5f);
            // The wait gives a late region time to appear. None is kept for a gene off the loaded
            // chromosome.
            Assert.Empty(manager.DataPanelManager.DataPanelsDatabase);

            // ISG15: marked on the model, with a checkpoint line to it and a panel with its tab
            OpenSearch("Disease");
            host.Run("click " + Diseases + "DiseaseSearch/Rows/Immunodeficiency 38");
            host.Run("click " + Diseases + "DiseaseGenesSet/Show");
            // The region is kept after the menu closes, so the check waits for it.
            TestData.Until(host, () => manager.DataPanelManager.DataPanelsDatabase.Count == 1);
            Assert.Equal(diseases.GeneMaterialHighlighted.color, manager.GeneVisuals.GenesCurrentDict["ISG15"].GetComponent<MeshRenderer>().material.color);
            // One hover line, matching the disease's single gene.
            Assert.Single(manager.DataPanelManager.CheckPointManager.CheckpointsDatabase["1"].GetComponent<DataPanel_CheckPoint_GV>().HoverLines);
            host.Run("click Menu/Bar/DataPanels");
            host.Run("click Menu/DataPanels/List/Items/DataPanelItem(Clone)");
            string panel = "Menu/DataPanels/Panel/DataPanel(Clone)/";
            Assert.Equal("1500000 - 1600000", host.Text(panel + "BasePairs"));
            // This region's panel has only the disease gene's tab, with no Genes or annotation
            // tabs.
            Assert.Equal(new[] { "ISG15" }, host.Find(panel + "Tabs").GetComponent<Dropdown>().options.Select(option => option.text));

            // Another genome set loaded: its diseases only
            host.Run("click Menu/Bar/Genome");
            host.Run("click Menu/Genome/Sections/GenomeSet");
            // The set, cell type, model set and chromosome are chosen in this order before the
            // model loads.
            foreach (string choice in new[] { "GenomeSet/hg19", "CellType/GM12878", "ModelSet/MDS", "Chromosome/1.csv" })
                host.Run("click " + Viewer.Genome + choice);
            Viewer.WaitForModel(host, manager);
            OpenSearch("Disease");
            // The disease list is rebuilt from hg19's file.
            Assert.Equal(new[] { "Disease B" }, Rows(Diseases + "DiseaseSearch/Rows"));
        }

        /// <summary>
        /// Unity's GameObject.Find returns only active objects, so this waits until the saved view
        /// is shown.
        /// </summary>
        void SaveBookmark()
        {
            host.Run("click Menu/Bar/Bookmarks");
            host.Run("click " + Bookmarks + "MainMenu/Save");
            TestData.Until(host, () => GameObject.Find(Bookmarks + "SavedBookmark") != null);
        }

        [Fact]
        public void TheViewIsSavedWithItsPictureListedPreviewedLoadedAndDeletedAndTheLastStateLoadsOnStart()
        {
            manager = Viewer.Start(host);
            Viewer.EnableAnnotation(host, manager, "CTCF");
            // The user steps back first, so the saved place differs from the start position.
            host.Run("key S 1");
            host.Wait(1.2f);
            Vector3 position = manager.Player.GetPosition();
            SaveBookmark();
            host.Wait(1.2f);
            Assert.Equal(("1.csv", "CTCF", "True"), (host.Text(Bookmarks + "SavedBookmark/Chromosome_text"), host.Text(Bookmarks + "SavedBookmark/Annotations_text"), host.Text(Bookmarks + "SavedBookmark/GenesEnabled_text")));
            Assert.NotNull(host.Find(Bookmarks + "SavedBookmark/Picture").GetComponent<Image>().sprite);
            // Its line: the genome key, genes, annotations and scale that its readers parse back below
            string saved = File.ReadAllLines(Bookmark).Single();
            string[] line = saved.Split('|');
            // Field 2 holds the genome key, 4 whether genes are on, 5 the annotations, and 7 the
            // scale, written with its leading space.
            Assert.Equal(("/Human/GRCh38/GM12878/MDS/1.csv", "True", "CTCF", " 5"), (line[2], line[4], line[5], line[7]));

            // Elsewhere (a second bookmark kept there), the first listed with its picture brings back its model, place, genes and annotations
            Viewer.Chromosome(host, manager, "2.csv");
            host.Run("click Menu/Bar/Bookmarks");
            host.Run("click " + Bookmarks + "SavedBookmark/Back");
            SaveBookmark();
            host.Run("click " + Bookmarks + "SavedBookmark/Back");
            host.Run("click " + Bookmarks + "MainMenu/View All");
            Assert.Equal("1.csv", host.Text(Bookmarks + "ViewBookmarks/Items/Bookmark(Clone)/Chromosome_text"));
            Assert.NotNull(host.Find(Bookmarks + "ViewBookmarks/Items/Bookmark(Clone)/Picture").GetComponent<Image>().sprite);
            host.Run("click " + Bookmarks + "ViewBookmarks/Items/Bookmark(Clone)/Load");
            Viewer.WaitForModel(host, manager);
            TestData.Until(host, () => manager.AnnotationVisuals.GetAnnotationKeyState("CTCF") == 1 && manager.GeneVisuals.GenesEnabled);
            Assert.Equal("1.csv", manager.GenomeSettings["Chromosome"]);
            // Loading restores the saved player position to within 0.01.
            Assert.True(Vector3.Distance(position, manager.Player.GetPosition()) < 0.01f);

            // The last state loads on start
            host = new Host.Host();
            manager = Viewer.Start(host);
            TestData.Until(host, () => manager.AnnotationVisuals.GetAnnotationKeyState("CTCF") == 1);
            Assert.Equal("1.csv", manager.GenomeSettings["Chromosome"]);
            Assert.True(Vector3.Distance(position, manager.Player.GetPosition()) < 0.01f);

            // The main list's rows show the bookmarks' IDs; the row chosen there is the one deleted
            string[] ids = File.ReadAllLines(Bookmark).Select(row => row.Split('|')[0]).ToArray();
            host.Run("click Menu/Bar/Bookmarks");
            host.Run("click " + Bookmarks + "MainMenu/List");
            Assert.Equal(ids, ids.Select((id, row) => host.Text(Bookmarks + "MainMenu/Rows/Bookmark " + row + " (Button)")));
            // Row 1 is the chromosome 2 bookmark, so only the first saved line is left.
            host.Run("click " + Bookmarks + "MainMenu/Rows/Bookmark 1 (Button)");
            host.Run("click " + Bookmarks + "MainMenu/Delete");
            Assert.Equal(new[] { saved }, File.ReadAllLines(Bookmark));
            Assert.True(host.Find(Bookmarks + "MainMenu/Deleted").activeSelf);

            // Previewed, then deleted from the preview
            host.Run("click " + Bookmarks + "MainMenu/View All");
            host.Run("click " + Bookmarks + "ViewBookmarks/Items/Bookmark(Clone)/Preview");
            host.Wait(1.2f);
            Assert.Equal(("1.csv", "CTCF"), (host.Text(Bookmarks + "PreviewBookmark/Chromosome_text"), host.Text(Bookmarks + "PreviewBookmark/Annotations_text")));
            Assert.NotNull(host.Find(Bookmarks + "PreviewBookmark/Picture").GetComponent<Image>().sprite);
            host.Run("click " + Bookmarks + "PreviewBookmark/Delete");
            // Deleting from the preview removes the file's last line and leaves it empty.
            Assert.Empty(File.ReadAllLines(Bookmark));
            host.Run("click " + Bookmarks + "MainMenu/View All");
            Assert.True(host.Find(Bookmarks + "ViewBookmarks/NoData").activeSelf);

            // Two saved since the list was read: the row chosen is deleted, the other kept
            host.Run("click " + Bookmarks + "ViewBookmarks/Back");
            SaveBookmark();
            host.Run("click " + Bookmarks + "SavedBookmark/Back");
            SaveBookmark();
            host.Run("click " + Bookmarks + "SavedBookmark/Back");
            // Read after both saves, so lines[1] is the later of the two, the one row 0's deletion
            // must leave.
            string[] lines = File.ReadAllLines(Bookmark);
            host.Run("click " + Bookmarks + "MainMenu/List");
            host.Run("click " + Bookmarks + "MainMenu/Rows/Bookmark 0 (Button)");
            host.Run("click " + Bookmarks + "MainMenu/Delete");
            Assert.Equal(new[] { lines[1] }, File.ReadAllLines(Bookmark));

            // Saved where numbers take a decimal comma, a bookmark brings the user back to the same place
            data.Culture("de-DE");
            SaveBookmark();
            host.Run("click " + Bookmarks + "SavedBookmark/Back");
            host.Run("click " + Bookmarks + "MainMenu/View All");
            // #2 picks the second listed item, the bookmark saved just now after the one kept
            // above.
            host.Run("click " + Bookmarks + "ViewBookmarks/Items/Bookmark(Clone)#2/Load");
            Viewer.WaitForModel(host, manager);
            Assert.True(Vector3.Distance(position, manager.Player.GetPosition()) < 0.01f);
        }

        /// <summary>
        /// Full paths of the folder's files. The screenshot checks expect the folder to hold
        /// exactly one after each take.
        /// </summary>
        string[] Screenshots() => Directory.GetFiles(data.Folder + "/Screenshots");

        /// <summary>
        /// Waits for exactly one file, so it is only called when the folder is empty.
        /// </summary>
        void TakeScreenshot(string how)
        {
            host.Run(how);
            TestData.Until(host, () => Screenshots().Length == 1);
        }

        /// <summary>
        /// The short wait lets the gallery build its thumbnails before "Screenshot 1" is clicked.
        /// </summary>
        void ViewScreenshot()
        {
            host.Run("click Screenshots/Gallery");
            host.Run("click " + Shots + "MainMenu/View All");
            host.Wait(0.2f);
            host.Run("click " + Shots + "ViewScreenshots/Images/Screenshot 1");
        }

        [Fact]
        public void AScreenshotIsTakenWithTheButtonOrF2ViewedInTheGalleryAndDeletedOneOrAll()
        {
            manager = Viewer.Start(host);
            TakeScreenshot("click Screenshots/Screenshot");
            ViewScreenshot();
            Assert.Equal(Path.GetFileName(Screenshots()[0]), host.Text(Shots + "ViewThumbnail/Name"));

            // The picture is the screen: the camera's background, nothing drawing over it here
            Texture2D picture = host.Find(Shots + "ViewThumbnail/Picture").GetComponent<Image>().sprite.texture;
            // Saved at the full screen size.
            Assert.Equal((Screen.width, Screen.height), (picture.width, picture.height));
            Color32 background = Camera.main.backgroundColor, pixel = picture.GetPixel(Screen.width / 2, Screen.height / 2);
            // Only red, green and blue are compared, at the centre pixel, against the camera's
            // background.
            Assert.Equal((background.r, background.g, background.b), (pixel.r, pixel.g, pixel.b));

            // Deleted from its view, the gallery is empty; F2 takes one from anywhere, Delete All removes them
            host.Run("click " + Shots + "ViewThumbnail/Delete");
            Assert.Empty(Screenshots());
            host.Wait(0.2f);
            // The gallery's thumbnail list is rebuilt empty after the wait.
            Assert.Empty(host.Find(Shots + "ViewScreenshots/Images").transform.Cast<Transform>());
            host.Run("click " + Shots + "ViewScreenshots/Back");
            TakeScreenshot("key F2");

            // The gallery opened again makes its thumbnails anew: the pictures of those it clears go with them
            host.Run("click " + Shots + "MainMenu/View All");
            host.Wait(0.2f);
            Texture2D thumbnail = host.Find(Shots + "ViewScreenshots/Images/Screenshot 1/Picture").GetComponent<Image>().sprite.texture;
            host.Run("click " + Shots + "ViewScreenshots/Back");
            host.Run("click " + Shots + "MainMenu/View All");
            host.Wait(0.2f);
            // Unity's == null is true for a destroyed object, so this shows that reopening the
            // gallery destroyed the old thumbnail's texture.
            Assert.True(thumbnail == null);
            host.Run("click " + Shots + "ViewScreenshots/Back");
            host.Run("click " + Shots + "MainMenu/Delete All");
            Assert.Empty(Screenshots());
        }

        [Fact]
        public void AScreenshotIsMailedThroughTheServerWhichKeepsItAndABadAddressIsRefused()
        {
            // Serves the data folder, under which each mail is written as its own numbered folder,
            // read below.
            data.Serve(data.Folder);
            manager = Viewer.Start(host);
            TakeScreenshot("click Screenshots/Screenshot");
            ViewScreenshot();
            host.Run("click " + Shots + "ViewThumbnail/Share");
            Assert.Equal(Screenshots()[0], host.Text(Shots + "ShareScreenshot/Form/File"));

            string send = Shots + "ShareScreenshot/Form/Send";
            host.Run("type " + Shots + "ShareScreenshot/Form/Email someone@lab");
            // An address whose domain has no dot leaves Send disabled.
            Assert.False(host.Find(send).GetComponent<Button>().interactable);
            host.Run("type " + Shots + "ShareScreenshot/Form/Email someone@lab.example.org");
            host.Run("click " + send);
            Assert.True(host.Find(Shots + "ShareScreenshot/Message").activeSelf);
            string email = data.Folder + "/Emails/1/";
            // The file may not exist yet or may still be written. FileNotFoundException and
            // DirectoryNotFoundException both derive from IOException, so these cases count as not
            // received, and the wait retries.
            bool Received()
            {
                try
                {
                    return File.ReadAllBytes(email + "Screenshot.jpg").SequenceEqual(File.ReadAllBytes(Screenshots()[0]));
                }
                catch (IOException)
                {
                    return false;
                }
            }
            TestData.Until(host, Received);
            // The message file holds the address line and the fixed content line, in that order.
            Assert.Equal(new[] { "email: someone@lab.example.org", "content: Screenshot of 3DGV" }, File.ReadAllLines(email + "message.txt"));

            // The address is offered for the next share
            host.Run("click " + Shots + "ShareScreenshot/Back");
            host.Run("click " + Shots + "ViewThumbnail/Share");
            // The last address used is filled in when the share form opens again.
            Assert.Equal("someone@lab.example.org", host.Text(Shots + "ShareScreenshot/Form/Email"));
        }

        // Every setting away from its default
        void ChangeEverySetting()
        {
            Viewer.Set(host, "User", "UserSpeed", "3");
            Viewer.Set(host, "User", "DeveloperMode", "On");
            Viewer.Set(host, "User", "TutorialAutoMode", "Off");
            Viewer.Set(host, "Sound", "MusicVolume", "20");
            Viewer.Set(host, "Genome", "AutoEnableGenes", "Off");
            Viewer.Set(host, "Genome", "AnnotationConfidenceMode", "On");
            Viewer.Set(host, "Genome", "HoverSelectionWidth", "80");
            Viewer.Set(host, "Genome", "GenomeScale", "6");
            // The scale change redraws the model, so this waits for it before anything is read.
            Viewer.WaitForModel(host, manager);
        }

        // What each setting names, as the managers hold it
        (float, float, float, bool, string, int, bool, bool) Applied() => (host.Find("Player/Screen/Controller").GetComponent<ControllerScreen_GV>().SpeedMain,
            manager.AudioManager.BackgroundMusicAudioSource.volume, manager.ModelVisuals.GenomeScale, manager.GeneVisuals.GenesEnabled,
            manager.AnnotationConfidenceMode, manager.HoverMeshManager.HoverSelectionWidth, GameObject.Find("Log/Console") != null, manager.TutoriaManager.AutoLoadTutorial);

        [Fact]
        public void EachSettingChangesWhatItNamesAndResetBringsBackTheDefaults()
        {
            manager = Viewer.Start(host);
            // Same order as Applied: speed 1, music volume 0.5, scale 5, genes on, confidence
            // "Off", width 50, no console, tutorial auto-loaded.
            var defaults = (1f, 0.5f, 5f, true, "Off", 50, false, true);
            Assert.Equal(defaults, Applied());
            ChangeEverySetting();
            // A volume of 20 becomes 0.2, the setting divided by 100. Developer mode shows
            // Log/Console.
            Assert.Equal((3f, 0.2f, 6f, false, "On", 80, true, false), Applied());
            // Redrawn at the new scale with the user at the same place of it: its centre
            Assert.True(Vector3.Distance(manager.ModelVisuals.CurrentModel.GetComponent<Renderer>().bounds.center, manager.Player.GetPosition()) < 0.01f);
            // With the tutorial's auto mode off, its prompt stays hidden.
            Assert.False(manager.TutoriaManager.AutoLoadMessageBox.activeSelf);

            // Reset redraws at scale 5 and turns genes back on, so the waits cover both before the
            // defaults are compared.
            host.Run("click Menu/Settings/Reset");
            Viewer.WaitForModel(host, manager);
            TestData.Until(host, () => manager.GeneVisuals.GenesEnabled);
            Assert.Equal(defaults, Applied());
            host.Run("click Menu/Settings/Genome");
            Assert.Equal(("5", "50"), (host.Text("Menu/Settings/Genome Settings/GenomeScale/Value"), host.Text("Menu/Settings/Genome Settings/HoverSelectionWidth/Value")));
            // The current choice's button is not interactable, so genes are back on.
            Assert.False(host.Find("Menu/Settings/Genome Settings/AutoEnableGenes/On (Button)").GetComponent<Button>().interactable);
        }

        [Fact]
        public void EachSettingIsReadOnTheNextStartUnderTheKeyItIsWrittenUnderAndTheTutorialOpensAsItSays()
        {
            manager = Viewer.Start(host);
            // On a first run with default settings, the tutorial's auto-load prompt is shown.
            Assert.True(GameObject.Find("Menu/Tutorial/AutoLoad") != null);
            ChangeEverySetting();

            // The confidence mode goes back to Off on every start, as Settings_GV.Setup says
            host = new Host.Host();
            // The new run reads every setting written by the first.
            manager = Viewer.Start(host);
            Assert.Equal((3f, 0.2f, 6f, false, "Off", 80, true, false), Applied());
            // With TutorialAutoMode off, the tutorial menu stays closed at start.
            Assert.False(manager.MenuSystem.MenuItems["Tutorial"].activeSelf);
            host.Run("click Menu/Bar/Settings");
            host.Run("click Menu/Settings/User");
            Assert.Equal("3", host.Text("Menu/Settings/User Settings/UserSpeed/Value"));
            // Off is the current choice, so its button is disabled.
            Assert.False(host.Find("Menu/Settings/User Settings/TutorialAutoMode/Off (Button)").GetComponent<Button>().interactable);
            host.Run("click Menu/Settings/Sound");
            Assert.Equal("20", host.Text("Menu/Settings/Sound Settings/MusicVolume/Value"));
        }
    }
}
