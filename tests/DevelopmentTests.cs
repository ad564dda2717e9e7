/*
 * Drives the older viewer through its menus and checks what it draws and shows: models, genes,
 * annotations, hover windows, search, measuring, screenshots and settings. The constructor gives
 * every test a copy of the sample database with its annotation sets split per chromosome, plus the
 * 2D experience. Commands reach the host as text: click, hover and type take GameObject paths,
 * where #n is the form Tabs builds from a sibling index plus one; key and mouse move the player
 * and the pointer; wait lets time pass. OlderViewer.Start opens the viewer and OlderViewer.Load
 * draws a chromosome. The helpers build on those: Point and Keep aim at a model point taken from
 * its CSV through the player's camera, Drawn waits for annotations, and Open and Pad walk the
 * menus.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GenomeBrowser;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Genome3D.Tests
{
    // The older viewer, Development (Scene)_GV, as the host builds it, on the sample database (jobs 11 to 20, 23 and 25, older side).
    public class DevelopmentTests : IDisposable
    {
        readonly TestData data = new TestData();
        readonly Host.Host host = new Host.Host();

        /// <summary>
        /// Annotation is the enabled page of the Annotation tab under the panels root.
        /// </summary>
        const string Panels = OlderViewer.Panels;
        const string Annotation = Panels + "Annotation/Enabled/";
        /// <summary>
        /// The first data panel; later ones are reached as "#2" and so on.
        /// </summary>
        const string Panel = "DataPanels/DataPanel(Clone)";

        public DevelopmentTests()
        {
            // The sample has to be copied first, because the split below reads from the working
            // folder.
            data.CopySample();
            // The annotation sets split per chromosome, as the cache manager leaves them (GB_BEDManager)
            foreach (string set in new[] { "H3K27ac.bed", "CTCF.bed" })
                new GB_BEDManager { currentDirectory = data.Folder + "/Genome Database/Human/GRCh38/Cells/GM12878/Annotations" }.ManageAnnotationData(set);
            // Set before any host starts; the AR test overwrites it with "AR".
            PlayerPrefs.SetString("experience", "2D");
        }

        public void Dispose() => data.Dispose();

        /// <summary>
        /// Sends each command string to the host through TestData.Run.
        /// </summary>
        void Run(params string[] commands) => TestData.Run(host, commands);

        // Once the annotation set enabled last is drawn
        Transform Drawn()
        {
            GV_AnnotationVIsuals annotations = host.Find("RenderSystem/AnnotationVisuals").GetComponent<GV_AnnotationVIsuals>();
            // Waits until at least one set is staged, the last of StagedProps.Values is enabled
            // and no set is still loading, then allows a further 0.1 s.
            TestData.Until(host, () => annotations.StagedProps.Count > 0 && annotations.StagedProps.Values.Last().Enabled && annotations.annotationsBeingLoaded == 0);
            host.Wait(0.1f);
            return annotations.StagedProps.Values.Last().Container.transform;
        }

        // Back from the model, the view locked (Space), the pointer on a point of the model (rows index,bp,x,y,z of its CSV)
        string Point(int index, int chromosome = 1)
        {
            // Only the first call steps back: S held for 1 s, then Space locks the view, after
            // which the player stays beyond z = -5.
            if (host.Find("Player").transform.position.z > -5f)
                Run("key S 1", "wait 1.2", "key Space");
            // index picks a line of the CSV directly; columns 2 to 4 hold x, y and z and are
            // parsed with the invariant culture, so a decimal-comma culture does not change them.
            string[] row = File.ReadAllLines(data.Folder + "/Genome Database/Human/GRCh38/Cells/GM12878/Models/MDS/" + chromosome + ".csv")[index].Split(',');
            Vector3 point = new Vector3(float.Parse(row[2], CultureInfo.InvariantCulture), float.Parse(row[3], CultureInfo.InvariantCulture), float.Parse(row[4], CultureInfo.InvariantCulture));
            // Projects the model point through the player's camera to screen pixels, written as "x
            // y" in the invariant culture for the mouse command.
            Vector3 screen = host.Find("Player/Screen/Camera").GetComponent<Camera>().WorldToScreenPoint(point);
            string at = screen.x.ToString(CultureInfo.InvariantCulture) + " " + screen.y.ToString(CultureInfo.InvariantCulture);
            Run("mouse " + at, "wait 0.1");
            return at;
        }

        // A click on the point keeps its window, with a data panel
        void Keep(int index, int chromosome = 1)
        {
            string at = Point(index, chromosome);
            // Press and release at the same pixel make a click on the point.
            Run("mouse " + at + " down", "mouse " + at + " up", "wait 0.1");
        }

        // The annotation set H3K27ac enabled from the file system's Annotation tab
        void EnableH3K27ac() => Run("click MainMenu/FileSystem/Tabs/Annotation", "click " + Annotation + "Scroll/H3K27ac", "click " + Annotation + "Advanced/Enable");

        /// <summary>
        /// The colour shown on the annotation page's Color button.
        /// </summary>
        Color Swatch() => host.Find(Annotation + "Advanced/Color").GetComponent<Image>().color;

        /// <summary>
        /// Rebuilds the colour from r, g and b only, which sets alpha to 1, so a material colour
        /// compares equal to Color.blue or Color.yellow.
        /// </summary>
        static Color Rgb(Color c) => new Color(c.r, c.g, c.b);

        [Fact]
        public void EachStepListsTheChoicesOfTheNextAndTheStatusShowsTheChoices()
        {
            // Folders the catalogue passes over: the database tool's export, a cell type with annotations and no models
            Directory.CreateDirectory(data.Folder + "/Genome Database/ExportJSON/Database");
            Directory.CreateDirectory(data.Folder + "/Genome Database/Human/GRCh38/Cells/K562/Annotations/CTCF");
            host.Start("MainMenu");
            Run("click Canvas/MainMenu/Experience/2D", "wait 1.5");
            // The "scene" command returns the active scene's name.
            Assert.Equal("Development (Scene)_GV", host.Run("scene"));
            host.Wait(2f);

            Run("click MainMenu/Menu/Select Data");
            Assert.Equal("Select a species", host.Text("MainMenu/Status/Species/Value"));
            Run("click MainMenu/Status/Genome Set");
            // The Genome Set panel shows its disabled message until a species is chosen.
            Assert.Equal("No species has been selected", host.Text(Panels + "Genome Set/Disabled"));
            Run("click MainMenu/FileSystem/Tabs/Species");
            Assert.Equal("1 Species available", host.Text("MainMenu/FileSystem/Info"));
            Run("click " + Panels + "Species/Enabled/Scroll/Species Item(Clone)", "click MainMenu/FileSystem/Tabs/Genome Set");
            Assert.Equal("GRCh38", host.Text(Panels + "Genome Set/Enabled/Scroll/Genome Set Item(Clone)"));
            Run("click " + Panels + "Genome Set/Enabled/Scroll/Genome Set Item(Clone)", "click MainMenu/FileSystem/Tabs/Cell Type");

            // A record's info, from the button shown over it
            Run("hover " + Panels + "Cell Type/Enabled/Scroll/Cell Type Item(Clone)", "click " + Panels + "Cell Type/Enabled/Scroll/Cell Type Item(Clone)/Info");
            // The info counts and names each kind of data for the cell type, with annotations in
            // alphabetical order.
            Assert.Equal("Species: Human\nGenome Set: GRCh38\nModel Sets (1): MDS\nAnnotations (2): CTCF, H3K27ac", host.Text(Panels + "Cell Type/Enabled/InfoPanel/Info"));
            Run("click " + Panels + "Cell Type/Enabled/Scroll/Cell Type Item(Clone)", "click MainMenu/FileSystem/Tabs/Model Set");
            Run("click " + Panels + "Model Set/Enabled/Scroll/Model Set Item(Clone)", "click MainMenu/FileSystem/Tabs/Chromosome");
            Assert.Equal("2 Chromosomes available", host.Text("MainMenu/FileSystem/Info"));
            // The second chromosome item carries the label "2".
            Assert.Equal("2", host.Text(Panels + "Chromosome/Enabled/Scroll/Chromosome Item(Clone)#2"));

            Run("click " + Panels + "Chromosome/Enabled/Scroll/Chromosome Item(Clone)#2", "click MainMenu/FileSystem/Back");
            // After Back, the status lists every step chosen.
            Assert.Equal(new[] { "Human", "GRCh38", "GM12878", "MDS", "2" },
                new[] { "Species", "Genome Set", "Cell Type", "Model Set", "Chromosome" }.Select(step => host.Text("MainMenu/Status/" + step + "/Value")));
        }

        [Fact]
        public void AModelChosenInTheFileBrowserIsAddedDrawnAndCanBeRemoved()
        {
            // The model sits outside Genome Database, in a folder next to it, so the browser has
            // to go up one level.
            string model = data.Folder + "/Imports/chr7.csv";
            Directory.CreateDirectory(Path.GetDirectoryName(model));
            File.Copy(data.Folder + "/Genome Database/Human/GRCh38/Cells/GM12878/Models/MDS/2.csv", model);
            OlderViewer.Start(host);

            // The browser opens on the database; up one folder to the file
            const string Content = "FileBrowser(Clone)/Canvas/Panel/ScrollView/Viewport/Content/";
            Run("click MainMenu/Menu/Add Data", "wait 0.2", "click MainMenu/Add Data/AddModel/Browse");
            Assert.Equal("Genome Database", host.Text("FileBrowser(Clone)/Canvas/Panel/Title"));
            Run("click FileBrowser(Clone)/Canvas/Panel/Up", "click " + Content + "Imports", "click " + Content + "chr7.csv");
            // Picking the file closes the browser.
            Assert.Null(GameObject.Find("FileBrowser(Clone)"));
            // Each "type" command gives a field path followed by the text entered.
            foreach (string field in new[] { "Species Human", "Genome Set GRCh38", "Cell Type GM12878", "Model Set Imported", "Chromosome 7" })
                Run("type MainMenu/Add Data/AddModel/" + field);
            Run("click MainMenu/Add Data/AddModel/Add", "click MainMenu/Add Data/Back");

            // Listed with the models of its cell type, and drawn when chosen
            Run("click MainMenu/Menu/Select Data", "click MainMenu/Status/Species");
            foreach (string step in new[] { "Species", "Genome Set", "Cell Type" })
                Run("click MainMenu/FileSystem/Tabs/" + step, "click " + Panels + step + "/Enabled/Scroll/" + step + " Item(Clone)");
            // The imported model is listed under the model set and chromosome typed for it.
            Run("click MainMenu/FileSystem/Tabs/Model Set", "click " + Panels + "Model Set/Enabled/Scroll/Imported");
            Run("click MainMenu/FileSystem/Tabs/Chromosome", "click " + Panels + "Chromosome/Enabled/Scroll/7");
            // A drawn model is named after its file path with "-Spline" appended.
            TestData.Until(host, () => host.Find("RenderSystem/ModelVisuals").transform.Cast<Transform>().Any(drawn => drawn.name == model + "-Spline"));

            // Nothing in the menus removes a model: the manager's RemoveModel takes it out of the database
            GB_ManageModelData manager = host.Find("FileSystemData").GetComponent<GB_ManageModelData>();
            manager.RemoveModel(manager.modelDatabase.GetModel("Human", "GRCh38", "GM12878", "Imported", "7"));
            Assert.Null(manager.modelDatabase.GetModel("Human", "GRCh38", "GM12878", "Imported", "7"));
            // Removal also rewrites ModelsDatabase.json so that chr7 no longer appears in it.
            Assert.DoesNotContain("chr7", File.ReadAllText(data.Folder + "/Genome Database/ModelsDatabase.json"));
        }

        [Fact]
        public void TheChosenChromosomeIsDrawnAsATubeAndTheUserStandsAtItsCentre()
        {
            // A machine whose numbers take a decimal comma reads the model's dotted coordinates as written
            data.Culture("de-DE");
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            Transform models = host.Find("RenderSystem/ModelVisuals").transform;
            Assert.Equal(1, models.childCount);
            // Points[1] is the CSV's second row scaled by GenomeScale; matching it shows the
            // dotted numbers survived the de-DE culture.
            Assert.Equal(new Vector3(1.755f, 0.25f, 0.959f) * GenomeManager.Instance.GenomeScale, GenomeManager.Instance.enabledModelClass.Points[1].Position);
            // More than 200 vertices are expected for the tube's mesh.
            Assert.True(models.GetChild(0).GetComponent<MeshFilter>().sharedMesh.vertices.Length > 40 * 5);
            // The player is placed at the centre of the tube's renderer bounds.
            Assert.Equal(models.GetChild(0).GetComponent<Renderer>().bounds.center, host.Find("Player").transform.position);

            // Another chromosome takes the place of the first
            Run("click MainMenu/FileSystem/Back", "click MainMenu/Status/Back");
            OlderViewer.Load(host, 2);
            // Still a single child, so the new model replaced the old one.
            Assert.Equal(1, models.childCount);
            Assert.EndsWith("2.csv-Spline", models.GetChild(0).name);
            Assert.Equal(models.GetChild(0).GetComponent<Renderer>().bounds.center, host.Find("Player").transform.position);
            Assert.DoesNotContain("Exception", data.Log.ToString());
        }

        // A model file that fails to read is read again when chosen again, once mended
        [Fact]
        public void AModelThatFailsToReadIsReadAgainWhenChosenAgain()
        {
            string model = data.Folder + "/Genome Database/Human/GRCh38/Cells/GM12878/Models/MDS/2.csv";
            string[] rows = File.ReadAllLines(model);
            // Row 3 loses its x value, so reading this file fails.
            File.WriteAllLines(model, rows.Select((row, i) => i == 3 ? "3,150000,,0.75,2.2" : row));
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            // Three seconds after choosing the broken file, chromosome 1's model is still the one
            // drawn.
            Run("click " + Panels + "Chromosome/Enabled/Scroll/Chromosome Item(Clone)#2", "wait 3");
            Transform models = host.Find("RenderSystem/ModelVisuals").transform;
            Assert.EndsWith("1.csv-Spline", models.GetChild(0).name);

            // The file is restored, and choosing chromosome 2 again has to read it anew.
            File.WriteAllLines(model, rows);
            Run("click " + Panels + "Chromosome/Enabled/Scroll/Chromosome Item(Clone)#2");
            TestData.Until(host, () => models.childCount == 1 && models.GetChild(0).name.EndsWith("2.csv-Spline"));
        }

        // A model of many points: its tube takes more vertices than 16-bit indices reach, and is drawn whole
        [Fact]
        public void AModelOfManyPointsIsDrawnWhole()
        {
            string model = data.Folder + "/Genome Database/Human/GRCh38/Cells/GM12878/Models/MDS/3.csv";
            // 8000 rows in a 40-wide grid: x is (i mod 40) × 0.25 and y is (i / 40, integer
            // division) × 0.1; for example i = 41 gives "41,4100,0.25,0.1,0".
            File.WriteAllLines(model, Enumerable.Range(0, 8000).Select(i => i + "," + i * 100 + "," + (i % 40 * 0.25f).ToString(CultureInfo.InvariantCulture) + "," + (i / 40 * 0.1f).ToString(CultureInfo.InvariantCulture) + ",0"));
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            Run("click " + Panels + "Chromosome/Enabled/Scroll/Chromosome Item(Clone)#3");
            Transform models = host.Find("RenderSystem/ModelVisuals").transform;
            TestData.Until(host, () => models.childCount == 1 && models.GetChild(0).name.EndsWith("3.csv-Spline"));
            Mesh mesh = models.GetChild(0).GetComponent<MeshFilter>().sharedMesh;
            // 65535 is the highest index 16 bits hold; the largest triangle index equal to the
            // last vertex shows the far end of the tube is drawn.
            Assert.True(mesh.vertices.Length > 65535);
            Assert.Equal(mesh.vertices.Length - 1, mesh.triangles.Max());
        }

        [Fact]
        public void GenesComeOnWithTheModelAndTheGeneButtonsTurnThemOffAndOn()
        {
            // The viewer splits the gene file itself, a blank line between rows of one chromosome and all
            string genes = data.Folder + "/Genome Database/Human/GRCh38/Genes/hg38_refGene";
            // Removing the split folder leaves only hg38_refGene.bed, which the viewer then has to
            // split.
            Directory.Delete(genes, true);
            File.WriteAllText(genes + ".bed", File.ReadAllText(genes + ".bed").Replace("\nchr1\t400000", "\n\nchr1\t400000"));
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            Transform set = host.Find("RenderSystem/GeneVisuals").transform.GetChild(0);
            // Four genes on chromosome 1, all shown, in this order.
            Assert.Equal(4, set.Cast<Transform>().Count(gene => gene.gameObject.activeSelf));
            Assert.Equal(new[] { "SAMD11", "NOC2L", "HES4", "ISG15" }, set.Cast<Transform>().Select(gene => gene.GetComponent<GV_GenePrefab>().Name));
            // By strand: + and - take the two materials
            Assert.NotEqual(set.GetChild(0).GetComponent<Renderer>().sharedMaterial.color, set.GetChild(1).GetComponent<Renderer>().sharedMaterial.color);
            Run("click MainMenu/FileSystem/Tabs/Gene");
            // The Gene tab's toggle reads On while genes are shown.
            Assert.Equal("On", host.Text(Panels + "Gene/Enabled/Genes/State"));

            // One click turns the genes off and hides every gene object.
            Run("click " + Panels + "Gene/Enabled/Genes", "wait 0.5");
            Assert.Equal("Off", host.Text(Panels + "Gene/Enabled/Genes/State"));
            Assert.DoesNotContain(set.Cast<Transform>(), gene => gene.gameObject.activeSelf);
            // The main menu's Genes button turns them back on.
            Run("click MainMenu/FileSystem/Back", "click MainMenu/Status/Back", "click MainMenu/Menu/Genes", "wait 0.5");
            Assert.Equal("On", host.Text("MainMenu/Menu/Genes/State"));
            Assert.Equal(4, set.Cast<Transform>().Count(gene => gene.gameObject.activeSelf));
        }

        // A gene file that fails to load leaves nothing half loaded: once mended, the gene buttons load it
        [Fact]
        public void AGeneFileThatFailsToLoadIsLoadedWhenTheGenesAreTurnedOnAgain()
        {
            string genes = data.Folder + "/Genome Database/Human/GRCh38/Genes/hg38_refGene/chr2.bed";
            string rows = File.ReadAllText(genes);
            // A header line in front of chr2's rows makes loading that file fail, which the log
            // reports.
            File.WriteAllText(genes, "chrom\tchromStart\tchromEnd\tname\tscore\tstrand\n" + rows);
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            Run("click " + Panels + "Chromosome/Enabled/Scroll/Chromosome Item(Clone)#2");
            TestData.Until(host, () => data.Log.ToString().Contains("chr2.bed failed during loading"));

            File.WriteAllText(genes, rows);
            // Clicking twice turns the genes off and then on again, which loads the mended file.
            Run("click MainMenu/FileSystem/Tabs/Gene", "click " + Panels + "Gene/Enabled/Genes", "click " + Panels + "Gene/Enabled/Genes");
            GV_GeneVisuals visuals = host.Find("RenderSystem/GeneVisuals").GetComponent<GV_GeneVisuals>();
            // currentGeneSource may be null before a file loads, hence the null-conditional.
            TestData.Until(host, () => visuals.currentGeneSource?.EndsWith("chr2.bed") == true);
            host.Wait(0.5f);
            // Only chromosome 2's genes are present after the reload.
            Assert.Equal(new[] { "TPO", "SOX11" }, host.Find("RenderSystem/GeneVisuals").GetComponentsInChildren<GV_GenePrefab>().Select(gene => gene.Name));
        }

        [Fact]
        public void AnAnnotationIsEnabledInTheColourChosenDisabledReenabledAndRecoloured()
        {
            // The set's file opens with a header line, and the machine's numbers take a decimal comma
            string set = data.Folder + "/Genome Database/Human/GRCh38/Cells/GM12878/Annotations/H3K27ac/chr1.bed";
            // A header line in front of chr1's peaks.
            File.WriteAllText(set, "chrom\tchromStart\tchromEnd\tname\tscore\n" + File.ReadAllText(set));
            data.Culture("de-DE");
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            Run("click MainMenu/FileSystem/Tabs/Annotation", "click " + Annotation + "Scroll/H3K27ac");
            // A set never enabled shows its button as Enable.
            Assert.Equal("Enable", host.Text(Annotation + "Advanced/Enable"));

            // A colour chosen before the set is enabled is the one it is drawn in
            Run("click " + Annotation + "Advanced/Color", "click " + Annotation + "Advanced/ColorMenu/Colors/Swatch(Clone)#3");
            Assert.Equal(Color.blue, Swatch());
            Run("click " + Annotation + "Advanced/ColorMenu/Save And Enable");
            Transform drawn = Drawn();
            // Three peaks on chr1; the first score reads 12.5 under the de-DE culture.
            Assert.Equal(3, drawn.Cast<Transform>().Count(peak => peak.gameObject.activeSelf));
            Assert.Equal(12.5f, drawn.GetChild(0).GetComponent<GV_Annotation__Element>().Score);
            Assert.Equal(Color.blue, Rgb(drawn.GetChild(0).GetComponent<Renderer>().sharedMaterial.color));
            // The set's lamp in the list takes the colour too.
            Assert.Equal(Color.blue, host.Find(Annotation + "Scroll/H3K27ac/Item/Lamp").GetComponent<Image>().color);

            // Disable hides every peak of the set.
            Run("click " + Annotation + "Advanced/Disable", "wait 0.5");
            Assert.DoesNotContain(drawn.Cast<Transform>(), peak => peak.gameObject.activeSelf);
            // A colour tried on another set leaves this one's as it was drawn
            Run("click " + Annotation + "Scroll/CTCF", "click " + Annotation + "Advanced/Color", "click " + Annotation + "Advanced/ColorMenu/Colors/Swatch(Clone)#2");
            Run("click " + Annotation + "Advanced/ColorMenu/Cancel", "click " + Annotation + "Scroll/H3K27ac");
            // Once disabled, the button reads Re-enable.
            Assert.Equal("Re-enable", host.Text(Annotation + "Advanced/Re-enable"));
            Assert.Equal(Color.blue, Swatch());
            Run("click " + Annotation + "Advanced/Re-enable", "wait 0.5");
            Assert.Equal(3, drawn.Cast<Transform>().Count(peak => peak.gameObject.activeSelf));

            // Swatch 4 is yellow; Save recolours the set already drawn.
            Run("click " + Annotation + "Advanced/Color", "click " + Annotation + "Advanced/ColorMenu/Colors/Swatch(Clone)#4", "click " + Annotation + "Advanced/ColorMenu/Save");
            Assert.Equal(Color.yellow, Rgb(drawn.GetChild(0).GetComponent<Renderer>().sharedMaterial.color));
            Assert.Equal("H3K27ac", host.Text("MainMenu/FileSystem/Right (Content)/Annotation/Enabled/Scroll/H3K27ac"));

            // The only set enabled, disabled while it is still being drawn, is drawn all the same and shown when enabled again
            GV_AnnotationVIsuals annotations = host.Find("RenderSystem/AnnotationVisuals").GetComponent<GV_AnnotationVIsuals>();
            // H3K27ac off, CTCF enabled, then disabled half a second later while it may still be
            // loading; two seconds are then given to finish.
            Run("click " + Annotation + "Advanced/Disable", "click " + Annotation + "Scroll/CTCF", "click " + Annotation + "Advanced/Enable", "wait 0.5", "click " + Annotation + "Advanced/Disable", "wait 2");
            // The loading count is back to zero.
            Assert.Equal(0, annotations.annotationsBeingLoaded);
            Run("click " + Annotation + "Advanced/Re-enable");
            Transform ctcf = Drawn();
            // Two peaks, matching CTCF's two chr1 rows.
            Assert.Equal(2, ctcf.Cast<Transform>().Count(peak => peak.gameObject.activeSelf));

            // All sets disabled at once
            annotations.disableAll();
            host.Wait(0.5f);
            Assert.Empty(annotations.enabledAnnotations);
            Assert.DoesNotContain(drawn.Cast<Transform>().Concat(ctcf.Cast<Transform>()), peak => peak.gameObject.activeSelf);
            Assert.DoesNotContain("Exception", data.Log.ToString());
        }

        [Fact]
        public void HoveringTheModelHighlightsAWindowWithTheGenesUnderItAndAClickKeepsIt()
        {
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            // Row 3 of chromosome 1 lies at 150,000 bp.
            Point(3);
            // Each gene under the window is listed as its strand and name followed by a newline.
            Assert.Equal("+  SAMD11\n", host.Text("DisplayGenes"));
            Mesh hover = host.Find("HoverVisuals/MouseHover").GetComponent<MeshFilter>().sharedMesh;
            Assert.True(hover.vertices.Length > 0);

            Keep(3);
            // The kept window's mesh has the same vertices as the hover mesh.
            Assert.Equal(hover.vertices, host.Find("HoverVisuals/saved").GetComponent<MeshFilter>().sharedMesh.vertices);
            GV_DataPanel panel = host.Find(Panel).GetComponent<GV_DataPanel>();
            // The window of the setting "Sequence Selection" (50 × 2,000 bp) around the point at 150,000 bp
            Assert.Equal(100000, panel.bp_end - panel.bp_start);
            // Half of 100,000 on either side of 150,000 gives 100,000; a leeway of 5,000 is
            // allowed.
            Assert.InRange(panel.bp_start, 95000, 105000);
            // The Bases label formats both ends with thousands separators.
            Assert.Equal(panel.bp_start.ToString("#,##0") + " - " + panel.bp_end.ToString("#,##0"), host.Text(Panel + "/Bases"));
            // Clicked again, the window kept stays the one kept
            Keep(3);
            // Exactly one saved window and one panel remain.
            Assert.Equal(1, host.Find("HoverVisuals").transform.Cast<Transform>().Count(h => h.name == "saved"));
            Assert.Equal(1, host.Find("DataPanels").transform.childCount);
            Assert.DoesNotContain("Exception", data.Log.ToString());

            // Moving the pointer to a corner away from the model clears the gene list and the
            // hover mesh.
            Run("mouse 5 5", "wait 0.1");
            Assert.Equal("", host.Text("DisplayGenes"));
            Assert.Null(host.Find("HoverVisuals/MouseHover").GetComponent<MeshFilter>().sharedMesh);

            // A width chosen in the settings (10 × 2,000 bp) is the window of the next hover
            Open("Settings");
            Run("click MainMenu/Settings/Sequence Selection/10");
            Keep(3);
            // The new region opens a second panel.
            panel = host.Find(Panel + "#2").GetComponent<GV_DataPanel>();
            // 10 × 2,000 bp gives 20,000.
            Assert.Equal(20000, panel.bp_end - panel.bp_start);
        }

        // Tabs of the kept region's panel, as shown
        string[] Tabs() => host.Find(Panel + "/Buttons").transform.Cast<Transform>().Select(tab => host.Text(Panel + "/Buttons/Tab(Clone)#" + (tab.GetSiblingIndex() + 1))).ToArray();

        [Fact]
        public void AKeptRegionsPanelShowsItsGenesAndAnnotationsAsTabsWithAGraph()
        {
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            EnableH3K27ac();
            // Waits for the set to be drawn before keeping the region, so the panel gets its tab.
            Drawn();
            Keep(3);
            Assert.Equal(new[] { "Genes", "H3K27ac", "Graph" }, Tabs());
            // The Genes tab lists strand, name and the gene's range.
            Assert.Equal("+  SAMD11  100,000 - 180,000", host.Text(Panel + "/Tabs"));
            // No NoData object appears anywhere in the panel's tree.
            Assert.DoesNotContain("NoData", host.Tree(Panel));

            Run("click " + Panel + "/Buttons/Tab(Clone)#2");
            Assert.Equal("peak1  120,000 - 160,000  12.5", host.Text(Panel + "/Tabs"));
            Run("click " + Panel + "/Buttons/Tab(Clone)#3");
            Assert.Equal("Graph(Clone)", host.Tree(Panel + "/Tabs").Split('\n')[1].Trim());

            // Remove deletes the panel and its saved window, leaving only the hover mesh.
            Run("click " + Panel + "/Remove", "wait 0.1");
            Assert.Equal("DataPanels", host.Tree("DataPanels"));
            // Carriage returns are removed so the expected newline matches on any line ending.
            Assert.Equal("HoverVisuals\n  MouseHover", host.Tree("HoverVisuals").Replace("\r", ""));

            // Another chromosome drawn: the set is off there, enabled again it is drawn on it, and a region kept there shows it
            Run("click MainMenu/FileSystem/Back", "click MainMenu/Status/Back");
            OlderViewer.Load(host, 2);
            EnableH3K27ac();
            // On chromosome 2 the set draws one peak.
            Assert.Equal(1, Drawn().Cast<Transform>().Count(peak => peak.gameObject.activeSelf));
            // The view unlocked to step back from the new model
            Run("key Space");
            // Row 6 of chromosome 2's model.
            Keep(6, 2);
            Assert.Equal(new[] { "Genes", "H3K27ac", "Graph" }, Tabs());
            Run("click " + Panel + "/Buttons/Tab(Clone)#2");
            Assert.Equal("peak4  250,000 - 350,000  6", host.Text(Panel + "/Tabs"));
        }

        [Fact]
        public void TheDistanceBetweenTwoKeptPointsIsMeasuredListedAndDeleted()
        {
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            Run("click MainMenu/FileSystem/Back", "click MainMenu/Status/Back", "click MainMenu/Menu/Measure", "click MainMenu/Measurements/List/Add");
            Keep(3);
            Run("click " + Panel + "/Measure");
            Keep(13);
            Run("click " + Panel + "#2/Measure");
            Vector3[] points = host.Find("HoverVisuals").transform.Cast<Transform>().Where(h => h.name == "saved").Select(h => h.GetComponent<HoverElement>().hitPosition).ToArray();
            string distance = Vector3.Distance(points[0], points[1]).ToString();
            Assert.Equal(distance, host.Text("MainMenu/Measurements/Measure/Distance"));
            Assert.Equal(2, host.Find("MeasurementLines/Measurement(Clone)/Line").GetComponent<LineRenderer>().positionCount);

            Run("click MainMenu/Measurements/Measure/Done");
            Assert.Equal(distance, host.Text("MainMenu/Measurements/List/Measurements/Items/Measurement 1 (Button)/Distance"));
            Run("click MainMenu/Measurements/List/Measurements/Items/Measurement 1 (Button)", "click MainMenu/Measurements/List/Delete", "wait 0.1");
            Assert.Equal("No measurements", host.Text("MainMenu/Measurements/List/Empty"));
            Assert.Equal("DataPanels", host.Tree("DataPanels"));
            Assert.Equal("MeasurementLines", host.Tree("MeasurementLines"));
        }

        [Fact]
        public void TheArrowPointsAtTheModelFromTheScreensEdgeWhileItIsOutOfView()
        {
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            Transform arrow = host.Find("Arrows/ArrowElement/Chromosome").transform;
            // While the model is in view, the arrow is shrunk to 0.01.
            Assert.Equal(0.01f, arrow.localScale.x);

            // Backed away and turned 210 degrees: the model is behind, to the right
            Run("key S 1", "wait 1.2", "mouse 525 0", "wait 0.1");
            // The arrow is scaled to the screen's aspect ratio, to 3 decimals.
            Assert.Equal(Screen.width / (float)Screen.height, arrow.localScale.x, 3);
            // It sits 50 px in from the right edge.
            Assert.Equal(Screen.width - 50f, arrow.localPosition.x, 1);
            // It is rotated 90 degrees, pointing right.
            Assert.Equal(90f, arrow.localRotation.eulerAngles.z, 0);

            // With the pointer back at 0 0, the model is in view and the arrow shrinks again.
            Run("mouse 0 0", "wait 0.1");
            Assert.Equal(0.01f, arrow.localScale.x);
        }

        // The state GenomeManager_GV keeps under the same key does not reach the older viewer, which starts cleanly with it;
        // the newer main menu's Development button opens it too
        [Fact]
        public void TheViewerStartsCleanlyWithTheNewerViewersSavedState()
        {
            // A bookmark in the form the newer viewer saves, which must be left unchanged.
            const string state = "AutoSaveState|Bookmark|/Human/GRCh38/GM12878/MDS/2.csv|0,3.6,0|True|H3K27ac";
            PlayerPrefs.SetString("AutoSaveState", state);
            host.Start("MainMenu_GV");
            Run("click Canvas/MainMenu/Development", "wait 3");
            Assert.Equal("Development (Scene)_GV", host.Run("scene"));
            Assert.True(host.Find("MainMenu/Menu").activeSelf);
            // RenderSystem holds only its three empty containers, so nothing was drawn from the
            // saved state.
            Assert.Equal("RenderSystem\n  ModelVisuals\n  GeneVisuals\n  AnnotationVisuals", host.Tree("RenderSystem").Replace("\r", ""));
            OlderViewer.Load(host, 2);
            // Loading a chromosome does not overwrite the saved state.
            Assert.Equal(state, PlayerPrefs.GetString("AutoSaveState"));
            Assert.DoesNotContain("Exception", data.Log.ToString());
        }

        const string Search = "MainMenu/Search/";
        const string Shots = "Screenshot [System]/Menu/";

        // Back from the file system to the menu, then into one of its sections
        void Open(string section) => Run("click MainMenu/FileSystem/Back", "click MainMenu/Status/Back", "click MainMenu/Menu/" + section);

        // A number typed on the pad that the field opens
        void Pad(string field, string number)
        {
            // The field's pad is cleared first, then each digit is clicked as its own key.
            Run("click " + Search + "Position/" + field, "click " + Search + field + " Pad/Clear");
            foreach (char key in number)
                Run("click " + Search + field + " Pad/" + key);
        }

        /// <summary>
        /// The Search button is interactable only for an accepted range.
        /// </summary>
        bool SearchAllowed() => host.Find(Search + "Position/Search").GetComponent<Button>().interactable;

        // The user flies from where they stood to just short of the highlighted region (Player.MovePlayer)
        void AssertFlownTo(Vector3 from)
        {
            Vector3 centre = host.Find("HoverMesh(Clone)").GetComponent<Renderer>().bounds.center;
            // For example, from the origin with the centre at (10, 0, 0): 0.97 × (9.8, -0.2, -0.2)
            // gives (9.506, -0.194, -0.194).
            Assert.Equal(from + 0.97f * (centre - from - new Vector3(0.2f, 0.2f, 0.2f)), host.Find("Player").transform.position);
        }

        [Fact]
        public void AGeneChosenFromTheListTypedAheadIsHighlightedAndTheUserFlownThere()
        {
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            Open("Search");
            // Typing "noc" lists a single result, NOC2L.
            Run("click " + Search + "Pages/Gene", "type " + Search + "Gene/Name noc", "wait 0.1");
            Assert.Equal("NOC2L", host.Text(Search + "Gene/Results"));
            Run("type " + Search + "Gene/Name so", "wait 0.1");
            // With "so", the results list has no children.
            Assert.Equal("Results", host.Tree(Search + "Gene/Results"));

            // A gene of the other chromosome: that one is drawn, the gene highlighted, and its panel opened
            Run("type " + Search + "Gene/Name sox", "wait 0.1");
            // Each result shows the gene's range with no separators.
            Assert.Equal("800000 - 900000", host.Text(Search + "Gene/Results/SOX11 (Button)/Position"));
            Run("click " + Search + "Gene/Results/SOX11 (Button)");
            // The button stays disabled while the gene's panel is open.
            Assert.False(host.Find(Search + "Gene/Results/SOX11 (Button)").GetComponent<Button>().interactable);
            TestData.Until(host, () => GameObject.Find("DataPanels/DataPanel(Clone)") != null);
            Assert.EndsWith("2.csv-Spline", host.Find("RenderSystem/ModelVisuals").transform.GetChild(0).name);
            Assert.Equal("Chromosome 2", host.Text(Panel + "/Chromosome"));
            Assert.Equal("-  SOX11  800,000 - 900,000", host.Text(Panel + "/Tabs"));
            // From the centre of the model drawn
            AssertFlownTo(host.Find("RenderSystem/ModelVisuals").transform.GetChild(0).GetComponent<Renderer>().bounds.center);

            // Its panel removed, the gene can be chosen again
            Run("click " + Panel + "/Remove", "wait 0.1");
            // Removing the panel makes the button interactable again.
            Assert.True(host.Find(Search + "Gene/Results/SOX11 (Button)").GetComponent<Button>().interactable);
            Assert.DoesNotContain("Exception", data.Log.ToString());
        }

        [Fact]
        public void ARangeTypedOnTheNumberPadsIsHighlightedAndTheUserFlownThere()
        {
            OlderViewer.Start(host);
            Run("click MainMenu/Menu/Search");
            // Before a chromosome is loaded, the search shows this message instead.
            Assert.Equal("Choose a chromosome to search in", host.Text(Search + "No Chromosome"));
            Run("click " + Search + "Back");
            OlderViewer.Load(host);
            Open("Search");
            // The position fields are filled from the loaded model, chromosome 1.
            Assert.Equal(new[] { "Human", "GRCh38", "MDS", "1", "1" }, new[] { "Species", "Genome Set", "Model Set", "Chromosome", "Chromosome List" }.Select(field => host.Text(Search + "Position/" + field)));
            Pad("Start", "500000");
            Pad("End", "700000");
            // The position before the search, which the flight starts from.
            Vector3 from = host.Find("Player").transform.position;
            Run("click " + Search + "Position/Search");
            TestData.Until(host, () => GameObject.Find("DataPanels/DataPanel(Clone)") != null);
            // The panel covers exactly the range typed.
            Assert.Equal("500,000 - 700,000", host.Text(Panel + "/Bases"));
            // NOC2L overlaps the start of the range and is listed.
            Assert.Equal("-  NOC2L  400,000 - 520,000", host.Text(Panel + "/Tabs"));
            Assert.True(host.Find("HoverMesh(Clone)").GetComponent<MeshFilter>().sharedMesh.vertices.Length > 0);
            AssertFlownTo(from);
            Assert.DoesNotContain("Exception", data.Log.ToString());
        }

        // The search is offered for a start from 0 before an end within the drawn model (1,950,000 bp)
        [Fact]
        public void TheRangeSearchedMustEndAfterItsStartAndWithinTheModel()
        {
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            Open("Search");
            Pad("Start", "500000");
            Pad("End", "100000");
            // An end before the start is refused.
            Assert.False(SearchAllowed());
            Pad("End", "500000");
            // An end equal to the start is refused.
            Assert.False(SearchAllowed());
            Pad("End", "2000000");
            // An end beyond the model's 1,950,000 bp is refused.
            Assert.False(SearchAllowed());
            Pad("End", "1950000");
            // An end exactly at the model's last base is accepted.
            Assert.True(SearchAllowed());
        }

        [Fact]
        public void AScreenshotIsTakenListedShownSharedAndDeleted()
        {
            // The working folder is served so the share form has somewhere to send; the mail lands
            // under Emails/1.
            data.Serve(data.Folder);
            OlderViewer.Start(host);
            Run("click Screenshot [System]/Buttons/Take");
            // Right after Take, the screenshot object shows no children in its tree.
            Assert.Equal("Screenshot [System]", host.Tree("Screenshot [System]"));
            host.Wait(0.5f);
            // Half a second later, exactly one file has been written.
            string[] files = Directory.GetFiles(data.Folder + "/Screenshots");
            Assert.Single(files);

            Run("click Screenshot [System]/Buttons/Screenshots");
            Assert.Equal(Path.GetFileName(files[0]), host.Text(Shots + "Gallery/Images/Screenshot 1"));
            Run("click " + Shots + "Gallery/Images/Screenshot 1");
            Assert.Equal(Path.GetFileName(files[0]), host.Text(Shots + "View/File"));
            // What the screen showed: the world's colour
            Texture2D shown = host.Find(Shots + "View/Image").GetComponent<Image>().sprite.texture;
            // The pixel at (10, 10) has the camera's background colour, compared as bytes.
            Assert.Equal((Color32)host.Find("Player/Screen/Camera").GetComponent<Camera>().backgroundColor, (Color32)shown.GetPixel(10, 10));
            // The picture shown is released when the next is shown, the gallery's when the gallery loads again
            Texture2D thumbnail = host.Find(Shots + "Gallery/Images/Screenshot 1/Image").GetComponent<Image>().sprite.texture;
            Run("click " + Shots + "Gallery/Images/Screenshot 1", "click Screenshot [System]/Buttons/Screenshots", "click Screenshot [System]/Buttons/Screenshots", "wait 0.1");
            // Both textures compare equal to null once released.
            Assert.True(shown == null && thumbnail == null);
            Assert.True(host.Find(Shots + "View/Image").GetComponent<Image>().sprite.texture != null);

            // The folder opens in the system's file browser, which this machine has not
            Run("click " + Shots + "View/Open Folder", "click " + Shots + "View/Share", "type " + Shots + "Share/Form/Email someone@example.org");
            // The share form holds the screenshot's full path.
            Assert.Equal(Path.GetFullPath(files[0]), Path.GetFullPath(host.Text(Shots + "Share/Form/File")));
            Run("click " + Shots + "Share/Form/Send");
            TestData.Until(host, () => data.Log.ToString().Contains("Form upload complete!"));
            // The attachment is byte for byte the screenshot file.
            Assert.Equal(File.ReadAllBytes(files[0]), File.ReadAllBytes(data.Folder + "/Emails/1/Screenshot.jpg"));
            Assert.Contains("email: someone@example.org", File.ReadAllLines(data.Folder + "/Emails/1/message.txt"));

            Run("click " + Shots + "Gallery/Delete All", "wait 0.1");
            // Delete All empties both the folder and the gallery.
            Assert.Empty(Directory.GetFiles(data.Folder + "/Screenshots"));
            Assert.Equal("Images", host.Tree(Shots + "Gallery/Images"));
        }

        // A screenshot taken at another window size (1280 x 720; the screen is 1920 x 1080) is shown whole, in the gallery and large
        [Fact]
        public void AScreenshotTakenAtAnotherWindowSizeIsShownWhole()
        {
            OlderViewer.Start(host);
            // A 1280 × 720 image written in place of an earlier screenshot, bigger or smaller than
            // nothing on screen: its size differs from the screen's.
            File.WriteAllBytes(data.Folder + "/Screenshots/earlier.jpg", new Texture2D(1280, 720).EncodeToPNG());
            Run("click Screenshot [System]/Buttons/Screenshots");
            // The sprite covers the whole image rather than the screen's size.
            Assert.Equal(new Rect(0f, 0f, 1280f, 720f), host.Find(Shots + "Gallery/Images/Screenshot 1/Image").GetComponent<Image>().sprite.rect);
            Run("click " + Shots + "Gallery/Images/Screenshot 1");
            Assert.Equal(new Rect(0f, 0f, 1280f, 720f), host.Find(Shots + "View/Image").GetComponent<Image>().sprite.rect);
        }

        // In AR the screen is captured while the AR camera is off; it is on again afterwards
        [Fact]
        public void InArTheScreenshotIsCapturedWithTheArCameraOff()
        {
            // Set before the start, so the viewer opens in AR.
            PlayerPrefs.SetString("experience", "AR");
            OlderViewer.Start(host);
            ARManager ar = host.Find("Player/Ar").GetComponent<ARManager>();
            Run("click Screenshot [System]/Buttons/Take");
            TestData.Until(host, () => Directory.GetFiles(data.Folder + "/Screenshots").Length == 1);
            // The AR camera is still off when the file appears.
            Assert.False(ar.ArCameraEnabled);
            host.Wait(0.1f);
            // After 0.1 s the camera is back on.
            Assert.True(ar.ArCameraEnabled);
            Assert.True(host.Find("Screenshot [System]/Buttons").activeSelf);
        }

        [Fact]
        public void SettingsApplyAtOnceAndAgainOnTheNextStart()
        {
            void AssertApplied()
            {
                // The Blue world colour is (40, 60, 120).
                Assert.Equal(new Color(40 / 255f, 60 / 255f, 120 / 255f), host.Find("Player/Screen/Camera").GetComponent<Camera>().backgroundColor);
                // A Music choice of 0 sets the volume to 0.
                Assert.Equal(0f, host.Find("SettingsManager").GetComponent<AudioSource>().volume);
                // A Model Scale of 2 doubles RenderSystem.
                Assert.Equal(Vector3.one * 2, host.Find("RenderSystem").transform.localScale);
                Vector3 from = host.Find("Player").transform.position;
                Run("key W 1", "wait 1.1");
                // At speed 20, W held for 1 s moves the player 20 along z.
                Assert.Equal(20f, (host.Find("Player").transform.position - from).z, 1);
            }
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            Open("Settings");
            foreach (string choice in new[] { "Speed/20", "Model Scale/2", "Music/0", "World Colour/Blue" })
                Run("click MainMenu/Settings/" + choice);
            AssertApplied();

            // A second start reads the choices back, so they were kept.
            OlderViewer.Start(host);
            OlderViewer.Load(host);
            AssertApplied();
            // Annotations are drawn double-sided: each triangle again, turned the other way
            EnableH3K27ac();
            int[] triangles = Drawn().GetChild(0).GetComponent<MeshFilter>().sharedMesh.triangles;
            int half = triangles.Length / 2;
            // Each triangle (a, b, c) of the first half reappears as (a, c, b) in the second; for
            // example (0, 1, 2) becomes (0, 2, 1).
            Assert.Equal(triangles.Take(half).Select((vertex, i) => triangles[i - i % 3 + (3 - i % 3) % 3]), triangles.Skip(half));
        }
    }
}
