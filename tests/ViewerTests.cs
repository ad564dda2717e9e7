using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Genome3D.Tests
{
    // The newer viewer's jobs (11 to 16) as the user does them in the host's GenomeViewer_GV, on the sample database.
    public class ViewerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test works on its own copy of the
        /// sample, which Dispose removes.
        /// </summary>
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();
        GenomeManager_GV manager;

        const string Menu = Viewer.Genome;
        const string Panel = "Menu/DataPanels/Panel/DataPanel(Clone)";

        string GenomeSet => data.Folder + "/Genome Database/Human/GRCh38/";
        string Models => GenomeSet + "Cells/GM12878/Models/MDS/";

        public ViewerTests() => data.CopySample();

        public void Dispose() => data.Dispose();

        void OpenAnnotations()
        {
            host.Run("click Menu/Bar/Genome");
            host.Run("click Menu/Genome/Sections/Annotations");
            host.Wait(0.2f);
        }

        /// <summary>
        /// Throws while no set with this key has been drawn, because Find then returns null.
        /// </summary>
        GameObject[] Segments(string key) => manager.AnnotationVisuals.transform.Find(key).Cast<Transform>().Select(t => t.gameObject).ToArray();

        /// <summary>
        /// Sorted by name, so the result does not depend on the dictionary's order.
        /// </summary>
        string[] Genes(bool shown) => manager.GeneVisuals.GenesCurrentDict.Where(gene => gene.Value.activeInHierarchy == shown).Select(gene => gene.Key).OrderBy(name => name).ToArray();

        void SearchPosition(string start, string end)
        {
            host.Run("click Menu/Bar/Search");
            host.Run("click Menu/Search/SearchMenu/Position");
            host.Run("type Menu/Search/SearchPosition/Start " + start);
            host.Run("type Menu/Search/SearchPosition/End " + end);
            host.Run("click Menu/Search/SearchPosition/Search");
            // The search has finished once its menu has closed.
            TestData.Until(host, () => !manager.MenuSystem.MenuItems["Search"].activeSelf);
        }

        // The texts of a row of the open panel's tab
        string[] Row(int row) => host.Find(Panel + "/Tab/Tab(Clone)/Table/Body").transform.GetChild(row).Cast<Transform>().Select(cell => cell.GetChild(0).GetComponent<Text>().text).ToArray();

        /// <summary>
        /// Fractions of a pixel are cut off.
        /// </summary>
        void Mouse(Vector3 point, string button = "") => host.Run("mouse " + (int)point.x + " " + (int)point.y + " " + button);

        [Fact]
        public void TheModelIsATubeThroughItsCsvPointsWithTheUserAtItsCentreAndItsConfidenceScore()
        {
            // On a machine whose decimal separator is a comma, the CSV's points all the same (row 1,50000,1.755,0.250,0.959)
            data.Culture("de-DE");
            manager = Viewer.Start(host);
            int points = File.ReadAllLines(Models + "1.csv").Length;
            GameObject model = manager.ModelVisuals.CurrentModel;
            Assert.Equal(points, model.GetComponent<Model_GV>().PointsCount);
            // A CSV point is drawn at its coordinates times the genome scale squared. With scale
            // 2, row 1 would be at (7.02, 1.0, 3.836).
            float scale = manager.GetGenomeScale() * manager.GetGenomeScale();
            Assert.True(Vector3.Distance(new Vector3(1.755f, 0.25f, 0.959f) * scale, model.GetComponent<Model_GV>().Points[1].Position) < 0.01f);

            // Rings of 5 vertices: one at each end, 10 along each inner stretch of the spline, one at its last point
            Mesh mesh = model.GetComponent<MeshFilter>().sharedMesh;
            // With 10 points this is 5 × (2 + 7 × 10 + 1) = 365 vertices.
            Assert.Equal(5 * (2 + (points - 3) * 10 + 1), mesh.vertices.Length);
            // The collider uses the very mesh that is drawn, so hovers and clicks hit the shape as
            // it is shown.
            Assert.Same(mesh, model.GetComponent<MeshCollider>().sharedMesh);
            Assert.True(Vector3.Distance(model.GetComponent<Renderer>().bounds.center, manager.Player.GetPosition()) < 0.01f);
            Assert.Equal("0.87", host.Text("Menu/ConfidenceScore"));
        }

        [Fact]
        public void GenesShowByStrandAndTheGenesSectionSwitchesThem()
        {
            manager = Viewer.Start(host);
            TestData.Until(host, () => Genes(true).Length == 4);
            GeneVisuals_GV genes = manager.GeneVisuals;
            Color Strand(string gene) => genes.GenesCurrentDict[gene].GetComponent<MeshRenderer>().sharedMaterial.color;
            // SAMD11 and HES4 take the negative-strand colour and NOC2L the positive one. ISG15
            // only has to differ from SAMD11.
            Assert.Equal(genes.negDirectionMaterial.color, Strand("SAMD11"));
            Assert.Equal(genes.negDirectionMaterial.color, Strand("HES4"));
            Assert.Equal(genes.posDirectionMaterial.color, Strand("NOC2L"));
            Assert.NotEqual(Strand("SAMD11"), Strand("ISG15"));

            // The Genes section switches the genes, and loads nothing
            GameObject model = manager.ModelVisuals.CurrentModel;
            host.Run("click Menu/Bar/Genome");
            host.Run("click Menu/Genome/Sections/Genes");
            host.Run("click " + Menu + "Genes/Off");
            TestData.Until(host, () => Genes(false).Length == 4);
            // The same model object is kept: switching genes does not reload the model.
            Assert.Same(model, manager.ModelVisuals.CurrentModel);
            host.Run("click " + Menu + "Genes/On");
            TestData.Until(host, () => Genes(true).Length == 4);
        }

        [Fact]
        public void AnnotationSetsAreSwitchedAndRecolouredFromTheirItemsAndASetWithoutTheChromosomeIsOnAllTheSame()
        {
            // A set that the cache's split left with rows on chromosome 1 only
            string extra = GenomeSet + "Cells/GM12878/Annotations/Extra/";
            Directory.CreateDirectory(extra);
            // Written before the viewer starts, so the set is listed when the viewer opens.
            File.WriteAllText(extra + "chr1.bed", "chr1\t100000\t200000\tx\t1\n");
            manager = Viewer.Start(host);
            Viewer.EnableAnnotation(host, manager, "H3K27ac");
            // Switching a set on closes the Genome menu.
            Assert.False(manager.MenuSystem.MenuItems["Genome"].activeSelf);
            Assert.Equal(3, Segments("H3K27ac").Count(segment => segment.activeInHierarchy));
            Assert.Equal("1", manager.GenomeMenu_Overview.Annotations_text.text);

            // The item's colour opens the swatches; a swatch recolours the set, its transparency kept
            float[] alphas = Segments("H3K27ac").Select(segment => segment.GetComponent<MeshRenderer>().material.color.a).ToArray();
            OpenAnnotations();
            host.Run("click " + Menu + "Annotations/Items/H3K27ac/Color");
            // Swatch 9 is expected to be #DDDFFF.
            host.Run("click " + Menu + "Annotations/ColorSwatchSelector/9");
            ColorUtility.TryParseHtmlString("#DDDFFF", out Color color);
            Assert.Equal(alphas.Select(alpha => new Color(color.r, color.g, color.b, alpha)), Segments("H3K27ac").Select(segment => segment.GetComponent<MeshRenderer>().material.color));
            // The item's colour image updates a little later than the segments.
            host.Wait(0.2f);
            Assert.Equal(color, host.Find(Menu + "Annotations/Items/H3K27ac/Color").GetComponent<Image>().color);

            // Off: the set hides, and the section offers to enable it
            host.Run("click " + Menu + "Annotations/Items/H3K27ac/On");
            TestData.Until(host, () => Segments("H3K27ac").All(segment => !segment.activeInHierarchy));
            Assert.True(host.Find(Menu + "Annotations/Enable").GetComponent<Button>().interactable);
            // GameObject.Find returns null for inactive objects too, so this only shows that
            // Disable is not active.
            Assert.Null(GameObject.Find(Menu + "Annotations/Disable"));
            Assert.Equal("0", manager.GenomeMenu_Overview.Annotations_text.text);

            // On a chromosome without rows the set is on with nothing to draw, and drawn on the next one that has them
            Viewer.Chromosome(host, manager, "2.csv");
            host.Run("click Menu/Genome/Sections/Annotations");
            host.Wait(0.2f);
            host.Run("click " + Menu + "Annotations/Items/Extra/Off");
            Assert.False(manager.MenuSystem.MenuItems["Genome"].activeSelf);
            // The count includes a set that is on even when it has nothing to draw on this
            // chromosome.
            Assert.Equal("1", manager.GenomeMenu_Overview.Annotations_text.text);
            Viewer.Chromosome(host, manager, "1.csv");
            TestData.Until(host, () => manager.AnnotationVisuals.GetAnnotationKeyState("Extra") == 1);
            Assert.Single(Segments("Extra"));
        }

        [Fact]
        public void BedRowsOfThreeFourAndFiveColumnsGiveTheSegmentsTheirNamesAndScores()
        {
            // A set of 4 columns whose fourth is a name
            string named = GenomeSet + "Cells/GM12878/Annotations/Named/";
            Directory.CreateDirectory(named);
            // The fourth column is not a number, so it is read as a name and the score stays 1.
            File.WriteAllText(named + "chr1.bed", "chr1\t20000\t80000\tpeakA\n");
            manager = Viewer.Start(host);
            (string, float)[] Rows(string key = "CTCF") => Segments(key).Select(segment => segment.GetComponent<AnnotationVisuals_Element_GV>())
                .OrderBy(row => row.Start).Select(row => (row.Name, row.Score)).ToArray();

            // chr1: a row of 3 columns (no name, score 1) and one of 4 (the fourth is the score)
            Viewer.EnableAnnotation(host, manager, "CTCF");
            // A row without a name shows as "---".
            Assert.Equal(new[] { ("---", 1f), ("7", 7f) }, Rows());

            // A row of 4 whose fourth is a name (score 1), from the model's first stretch (bp 0-50000) into its second: rings of
            // 5 vertices, at its start, at each tenth of the second stretch up to its end (0.6), and at its end
            Viewer.EnableAnnotation(host, manager, "Named");
            Assert.Equal(new[] { ("peakA", 1f) }, Rows("Named"));
            // The end, 80000, lies at (80000 − 50000) / 50000 = 0.6 of the second stretch. The
            // tenths 0.0 to 0.6 give 7 rings, and 1 + 7 + 1 = 9 rings make 45 vertices.
            Assert.Equal(5 * (1 + 7 + 1), Segments("Named").Single().GetComponent<MeshFilter>().sharedMesh.vertices.Length);

            // chr2: a row of 5 columns
            Viewer.Chromosome(host, manager, "2.csv");
            // Annotations are redrawn after the model, so waiting for the model alone is not
            // enough.
            TestData.Until(host, () => manager.AnnotationVisuals.GetAnnotationKeyState("CTCF") == 1);
            Assert.Equal(new[] { ("site3", 3f) }, Rows());
        }

        [Fact]
        public void ALoadChosenWhileTheLastOneDrawsItsGenesAndAnnotationsWinsAndLaterLoadsDrawNormally()
        {
            manager = Viewer.Start(host);
            Viewer.EnableAnnotation(host, manager, "H3K27ac");
            Viewer.EnableAnnotation(host, manager, "CTCF");
            // Ordinal sort puts gene names before "[" and orders the segments by their digits as
            // text, so "[1000000" comes before "[120000".
            string[] Drawn() => manager.GeneVisuals.transform.Cast<Transform>().Concat(manager.AnnotationVisuals.transform.Cast<Transform>())
                .SelectMany(set => set.Cast<Transform>()).Where(item => item.gameObject.activeInHierarchy).Select(item => item.name).OrderBy(name => name, StringComparer.Ordinal).ToArray();
            // Loaded means one gene render finished, both sets enabled and the loading manager
            // idle.
            bool Loaded() => manager.GeneVisuals.FinishedGeneRenders.Count == 1 && manager.AnnotationVisuals.GetAnnotationsEnabledCount() == 2 && !manager.LoadingManager.IsLoading();

            string[] One = { "HES4", "ISG15", "NOC2L", "SAMD11", "[1000000, 1010000] CTCF", "[120000, 160000] H3K27ac", "[1200000, 1250000] H3K27ac", "[300000, 320000] CTCF", "[600000, 700000] H3K27ac" };
            string[] Two = { "SOX11", "TPO", "[250000, 350000] H3K27ac", "[500000, 520000] CTCF" };

            // Chromosome 2, then 1 before 2's genes are drawn; 2, then 1, then 2 while 1's annotations are drawn
            Viewer.Chromosome(host, manager, "2.csv");
            host.Wait(0.3f);
            Viewer.Chromosome(host, manager, "1.csv");
            TestData.Until(host, Loaded);
            // Leaves time for leftovers of the superseded load to appear before the check.
            host.Wait(1f);
            Assert.Equal(One, Drawn());
            Viewer.Chromosome(host, manager, "2.csv");
            TestData.Until(host, Loaded);
            Assert.Equal(Two, Drawn());
            Viewer.Chromosome(host, manager, "1.csv");
            // The next choice is made only once this load is in progress, so it interrupts it.
            TestData.Until(host, manager.LoadingManager.IsLoading);
            Viewer.Chromosome(host, manager, "2.csv");
            TestData.Until(host, Loaded);
            Assert.Equal(Two, Drawn());

            // Two steps of the scale within a second
            Viewer.Set(host, "Genome", "GenomeScale", "6");
            host.Wait(0.5f);
            // The second step lands while the first one's reload may still be running.
            Viewer.Set(host, "Genome", "GenomeScale", "7");
            TestData.Until(host, Loaded);
            Assert.Equal(Two, Drawn());
            // An exception from an interrupted load would only show up in the log.
            Assert.DoesNotContain("Exception", data.Log.ToString());
        }

        [Fact]
        public void AGeneOrAnnotationFileThatFailsToLoadDrawsNothingAndLoadsOnceMendedAndTwoSetsOfOneFileBothDraw()
        {
            // A header row the numbers can't be read from
            string genes = GenomeSet + "Genes/hg38_refGene/chr1.bed";
            string rows = File.ReadAllText(genes);
            // The header row makes the whole gene file unreadable, so genes end up switched off.
            File.WriteAllText(genes, "#chrom\tstart\tend\tname\tscore\tstrand\n" + rows);
            string bad = GenomeSet + "Cells/GM12878/Annotations/Bad/";
            Directory.CreateDirectory(bad);
            File.WriteAllText(bad + "chr1.bed", "#chrom\tstart\tend\nchr1\t100000\t200000\n");
            manager = Viewer.Start(host);
            Assert.False(manager.GeneVisuals.GenesEnabled);
            OpenAnnotations();
            host.Run("click " + Menu + "Annotations/Items/Bad/Off");
            host.Wait(2f);
            // -1 marks a set whose file failed to load. Waiting for 1 here would never end.
            Assert.Equal(-1, manager.AnnotationVisuals.GetAnnotationKeyState("Bad"));

            // A region kept shows no genes
            host.Run("key Space");
            Mouse(Viewer.ScreenPoint(host, manager, 800000), "down");
            // The button is released away from the model.
            host.Run("mouse 0 0 up");
            // The region is kept even though its panel has no genes to list.
            Assert.Equal(new[] { "1" }, manager.DataPanelManager.DataPanelsDatabase.Keys);
            Assert.DoesNotContain("Exception", data.Log.ToString());

            // Mended, both are drawn with the next load
            File.WriteAllText(genes, rows);
            File.WriteAllText(bad + "chr1.bed", "chr1\t100000\t200000\n");
            Viewer.Chromosome(host, manager, "2.csv");
            // Switching away and back forces chromosome 1's files to be read again.
            Viewer.Chromosome(host, manager, "1.csv");
            TestData.Until(host, () => Genes(true).Length == 4 && manager.AnnotationVisuals.GetAnnotationKeyState("Bad") == 1);
            Assert.Single(Segments("Bad"));

            // Two sets enabled at once from one file
            string file = GenomeSet + "Cells/GM12878/Annotations/H3K27ac/chr1.bed";
            manager.AnnotationVisuals.EnableAnnotation("One", file);
            // Both keys read the same file at once, and each must get its own segments.
            manager.AnnotationVisuals.EnableAnnotation("Other", file);
            TestData.Until(host, () => manager.AnnotationVisuals.GetAnnotationKeyState("Other") == 1);
            Assert.Equal(3, Segments("One").Length);
            Assert.Equal(3, Segments("Other").Length);
            Assert.DoesNotContain("Exception", data.Log.ToString());
        }

        [Fact]
        public void HoveringTheModelHighlightsAWindowAroundThePointAndAClickKeepsIt()
        {
            manager = Viewer.Start(host);
            host.Run("key Space");
            Vector3 point = Viewer.ScreenPoint(host, manager, 800000);

            // A click in the frame the pointer first reaches the model keeps the whole window
            Mouse(point, "down");
            host.Run("mouse 0 0 up");
            Assert.True(manager.MenuSystem.MenuItems["DataPanels"].activeSelf);
            // The text reads "start - end".
            int[] window = host.Text(Panel + "/BasePairs").Split(" - ").Select(int.Parse).ToArray();
            Assert.Equal(100000, window[1] - window[0]);
            // The window is 100000 bp wide, with its centre within 25000 of the hovered bp 800000.
            Assert.InRange((window[0] + window[1]) / 2, 775000, 825000);
            DataPanelData_GV record = manager.DataPanelManager.DataPanelsDatabase["1"];
            Assert.Equal(("Hover", window[0], window[1]), (record.Type, record.BasePair_Start, record.BasePair_End));
            DataPanel_CheckPoint_GV checkPoint = manager.DataPanelManager.CheckPointManager.CheckpointsDatabase["1"].GetComponent<DataPanel_CheckPoint_GV>();
            // The record and its checkpoint share one hover mesh object.
            Assert.Same(record.HoverMesh, checkPoint.HoverMesh);

            // Hovering highlights the window around the point; off the model the highlight goes
            HoverMesh_GV hover = manager.HoverMeshManager.HoverMeshObj.GetComponent<HoverMesh_GV>();
            Mouse(point);
            Assert.True(hover.GetComponent<MeshFilter>().sharedMesh.vertices.Length > 0);
            Assert.Equal((window[0], window[1]), (hover.BasePair_StartPosition, hover.BasePair_EndPosition));
            Assert.True(manager.Interaction.HoverObj.activeSelf);
            host.Run("mouse 0 0");
            Assert.Null(hover.GetComponent<MeshFilter>().sharedMesh);
            Assert.False(manager.Interaction.HoverObj.activeSelf);

            // Each frame's hover mesh goes with the next one, and the last as the pointer leaves; the kept region keeps its own
            Mouse(point);
            Mesh first = hover.GetComponent<MeshFilter>().sharedMesh;
            host.Wait(0.05f);
            Mesh last = hover.GetComponent<MeshFilter>().sharedMesh;
            host.Run("mouse 0 0");
            host.Wait(0.05f);
            // Unity's == returns true for destroyed objects, so both meshes have been destroyed.
            Assert.True(first == null && last == null);
            Mesh kept = record.HoverMesh.GetComponent<MeshFilter>().sharedMesh;
            // The kept region's mesh survives the hover meshes being destroyed.
            Assert.True(kept != null && kept.vertices.Length > 0);

            // Another click while the panel shows keeps that region too
            Mouse(point, "down");
            host.Run("mouse 0 0 up");
            Assert.Equal(new[] { "1", "2" }, manager.DataPanelManager.DataPanelsDatabase.Keys);
            Assert.Equal("2", host.Text(Panel + "/ID"));
            Assert.Equal(2, manager.DataPanelManager.CheckPointManager.CheckpointsDatabase.Count);
        }

        [Fact]
        public void KeptRegionsOpenPanelsWithGeneAndAnnotationTabsThatAreListedOpenedAndDeleted()
        {
            manager = Viewer.Start(host);
            Viewer.EnableAnnotation(host, manager, "H3K27ac");
            Viewer.EnableAnnotation(host, manager, "CTCF");
            SearchPosition("120000", "320000");

            // Its checkpoint, where the user stood: a step back, hovering it shows its line, leaving hides it
            DataPanel_CheckPoint_GV checkPoint = manager.DataPanelManager.CheckPointManager.CheckpointsDatabase["1"].GetComponent<DataPanel_CheckPoint_GV>();
            // The checkpoint stands exactly where the player stood when the region was kept.
            Assert.Equal(manager.Player.GetPosition(), checkPoint.transform.position);
            host.Run("key S 2");
            host.Wait(2f);
            host.Run("key Space");
            Vector3 point = host.Find("Player/Screen/Camera").GetComponent<Camera>().WorldToScreenPoint(checkPoint.transform.position);
            Mouse(point);
            Assert.True(checkPoint.HoverLines[0].activeSelf);
            host.Run("mouse 0 0");
            Assert.False(checkPoint.HoverLines[0].activeSelf);

            // Its click opens its panel
            Mouse(point, "down");
            host.Run("mouse 0 0 up");
            Assert.Equal("1", host.Text(Panel + "/ID"));
            host.Run("click Menu/DataPanels/Close");
            SearchPosition("900000", "1010000");

            // Listed
            host.Run("click Menu/Bar/DataPanels");
            Assert.Equal(new[] { "120000 - 320000", "900000 - 1010000" },
                host.Find("Menu/DataPanels/List/Items").transform.Cast<Transform>().Select(item => item.GetComponent<DataPanel_List_Item_GV>().BasePairs_text.text));

            // Opened: a tab per gene set and annotation set, its rows from their files
            host.Run("click Menu/DataPanels/List/Items/DataPanelItem(Clone)");
            Assert.Equal("120000 - 320000", host.Text(Panel + "/BasePairs"));
            // Genes come first, then the sets in the order they were enabled.
            Assert.Equal(new[] { "Genes", "H3K27ac", "CTCF" }, host.Find(Panel + "/Tabs").GetComponent<Dropdown>().options.Select(option => option.text));
            Assert.Equal(new[] { "chr1", "SAMD11", "100000", "180000", "+" }, Row(0));
            host.Run("select " + Panel + "/Tabs H3K27ac");
            Assert.Equal(new[] { "chr1", "120000", "160000", "12.5" }, Row(0));
            // (the panel named as the first of the clones of its template)
            host.Run("select " + Panel + "#1/Tabs CTCF");
            Assert.Equal(new[] { "chr1", "300000", "320000", "1" }, Row(0));

            // Deleted while open: the list shows the other one, the checkpoint goes with its line
            host.Run("click " + Panel + "/Delete");
            // Deleting the open panel removes only its record.
            Assert.Equal(new[] { "2" }, manager.DataPanelManager.DataPanelsDatabase.Keys);
            Assert.Single(host.Find("Menu/DataPanels/List/Items").transform.Cast<Transform>());
            Assert.Single(host.Find("GenomeManager/CheckPoints").transform.Cast<Transform>());

            // All deleted; then a load takes the checkpoints and their lines with it
            host.Run("click Menu/DataPanels/Delete All");
            Assert.Empty(manager.DataPanelManager.DataPanelsDatabase);
            Assert.Empty(host.Find("GenomeManager/CheckPoints").transform.Cast<Transform>());
            SearchPosition("120000", "320000");
            // Keeping the region again after Delete All creates a fresh checkpoint.
            Assert.Equal(2, host.Find("GenomeManager/CheckPoints").transform.Cast<Transform>().Single().childCount);
            Viewer.Chromosome(host, manager, "2.csv");
            // Loading another chromosome removes all checkpoints, even though the records were not
            // deleted.
            Assert.Empty(host.Find("GenomeManager/CheckPoints").transform.Cast<Transform>());
        }
    }
}
