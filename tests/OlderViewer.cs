namespace Genome3D.Tests
{
    // The older viewer (Development (Scene)_GV) as the host starts it, on the sample database in the test's data folder.
    static class OlderViewer
    {
        /// <summary>
        /// Ends in "/" so a tab name and the rest of an item's path append directly.
        /// </summary>
        public const string Panels = "MainMenu/FileSystem/Right (Content)/";

        // Started, with its catalogue read
        public static void Start(Host.Host host)
        {
            host.Start("Development (Scene)_GV");
            // A fixed wait, since no condition is polled for the catalogue's read.
            host.Wait(2.5f);
        }

        // Human / GRCh38 / GM12878 / MDS / the chromosome, through the status panel and the file system's tabs
        public static void Load(Host.Host host, int chromosome = 1)
        {
            TestData.Run(host, "click MainMenu/Menu/Select Data", "click MainMenu/Status/Species");
            foreach (string step in new[] { "Species", "Genome Set", "Cell Type", "Model Set" })
                TestData.Run(host, "click MainMenu/FileSystem/Tabs/" + step, "click " + Panels + step + "/Enabled/Scroll/" + step + " Item(Clone)");
            TestData.Run(host, "click MainMenu/FileSystem/Tabs/Chromosome", "click " + Panels + "Chromosome/Enabled/Scroll/Chromosome Item(Clone)#" + chromosome);
            // Drawn, then its genes shown (background tasks read the files)
            GV_GeneVisuals genes = host.Find("RenderSystem/GeneVisuals").GetComponent<GV_GeneVisuals>();
            // Polled rather than waited for, as the files are read in the background; "== true"
            // covers a null source before any is set.
            TestData.Until(host, () => genes.currentGeneSource?.EndsWith("chr" + chromosome + ".bed") == true);
        }
    }
}
