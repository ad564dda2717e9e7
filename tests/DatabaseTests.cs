/*
 * Drives the host's database scenes from start to finish against sample data that TestData serves
 * on a loopback port, then checks the files written, the scene reached and the text shown. Each
 * test gets its own TestData folder, which Dispose removes, and a Host.Host that starts on a named
 * scene. The host is driven by clicks on GameObject paths and polled through TestData.Until until
 * a condition holds. Downloaded files are compared with the sample's after trimming trailing
 * whitespace, so a closing newline does not count. Tests that browse sets rather than take the
 * default one set DownloadDefaultDB to False before starting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Genome3D.Tests
{
    // The databases through the host's scenes, with the genome server stand-in on a free loopback port: downloads
    // (jobs 6, 7), the cache (job 8), the database tools (job 9) and the file browser (job 10).
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// The sample database next to the test assembly, used both as what the server hands out
        /// and as the reference the downloaded files are compared with.
        /// </summary>
        static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "Sample");
        /// <summary>
        /// The seven files of the default set, as paths under Genome Database; the newer
        /// downloader's "7 / 7" and the older one's list of 1 + Files.Length rows both count from
        /// this array.
        /// </summary>
        static readonly string[] Files =
        {
            "Human/GRCh38/Cells/GM12878/GM12878.json", "Human/GRCh38/Cells/GM12878/Models/MDS/1.csv", "Human/GRCh38/Cells/GM12878/Models/MDS/2.csv",
            "Human/GRCh38/Genes/hg38_refGene.bed", "Human/GRCh38/Cells/GM12878/Annotations/H3K27ac.bed", "Human/GRCh38/Cells/GM12878/Annotations/CTCF.bed",
            "Human/GRCh38/Genes/GeneInfo_DiseaseGeneSearch.json"
        };

        readonly TestData data = new TestData();
        /// <summary>
        /// Not readonly, because two tests replace it with a fresh host for a second run inside the
        /// same test.
        /// </summary>
        Host.Host host = new Host.Host();

        public void Dispose() => data.Dispose();

        /// <summary>
        /// Looks the object up by its full hierarchy path through GameObject.Find.
        /// </summary>
        static bool Shown(string path) => GameObject.Find(path) != null;

        /// <summary>
        /// Where a file of the database lands inside this test's working folder.
        /// </summary>
        string Database(string file) => Path.Combine(data.Folder, "Genome Database", file);

        /// <summary>
        /// Trimmed at the end so the comparison ignores a trailing newline on either side.
        /// </summary>
        static string SampleText(string file) => File.ReadAllText(Path.Combine(Sample, "Genome Database", file)).TrimEnd();

        // Each file of the sample, where the viewers read it, with the sample's content
        void AssertDownloaded(string folder, IEnumerable<string> files)
        {
            // Each file must exist under folder, or ReadAllText throws and the test fails with
            // that exception rather than an assertion.
            foreach (string file in files)
                Assert.Equal(SampleText(file), File.ReadAllText(Path.Combine(folder, "Genome Database", file)).TrimEnd());
        }

        [Fact]
        public void OnAFirstRunTheDefaultDatabaseDownloadsItselfAndTheMenuOpens()
        {
            // Nothing sets DownloadDefaultDB beforehand, so the start behaves as a first run.
            data.Serve(Sample);
            host.Start("Root");
            // The root scene first hands over to the downloader, and the downloader then hands
            // over to the menu once the set is in; waiting for both checks that order.
            TestData.Until(host, () => SceneManager.GetActiveScene().name == "Database (Scene)");
            TestData.Until(host, () => SceneManager.GetActiveScene().name == "MainMenu");
            AssertDownloaded(data.Folder, Files);
            // The downloader writes the setting once the default set is in.
            Assert.Equal("False", PlayerPrefs.GetString("DownloadDefaultDB"));

            // The downloader opened straight on a first run, before the setting is kept, does the same
            using TestData other = new TestData();
            // A new host for a run that starts on the downloader scene itself.
            host = new Host.Host();
            host.Start("Database (Scene)");
            TestData.Until(host, () => SceneManager.GetActiveScene().name == "MainMenu");
            AssertDownloaded(other.Folder, Files);
            Assert.Equal("False", PlayerPrefs.GetString("DownloadDefaultDB"));
        }

        [Fact]
        public void TheOlderDownloaderShowsTheFilesAndPartsOfASetAndDownloadsOnlyTheChosenPart()
        {
            // With the setting at False, the downloader lists the sets for a choice instead of
            // fetching the default.
            PlayerPrefs.SetString("DownloadDefaultDB", "False");
            data.Serve(Sample);
            host.Start("Database (Scene)");
            TestData.Until(host, () => Shown("Canvas/DatabaseSet/Sets/Default"));
            host.Run("click Canvas/DatabaseSet/Sets/Default");
            host.Run("click Canvas/DatabaseSet/Details");
            // Details fills the set list with one row per file of the set plus one more child, so
            // 1 + 7 = 8.
            TestData.Until(host, () => host.Find("Canvas/DatabaseSet/Sets").transform.childCount == 1 + Files.Length);

            DatabaseDownloader downloader = host.Find("DatabaseDownloader").GetComponent<DatabaseDownloader>();
            host.Run("click Canvas/DatabaseSet/View More");
            // The part names begin with a space, and the paths keep it.
            TestData.Until(host, () => Shown("Canvas/DatabaseSubset/Subsets/ GM12878 Annotations"));
            Assert.True(Shown("Canvas/DatabaseSubset/Subsets/ GM12878 Models MDS"));
            // The list of sets is cleared as it is left
            Assert.Equal(0, downloader.DB_DownloadButtons_container.transform.childCount);
            host.Run("click Canvas/DatabaseSubset/Subsets/ GM12878 Annotations");
            host.Run("click Canvas/DatabaseSubset/Download Part");
            // Only the two annotation files of the chosen part are fetched, hence "2 / 2".
            TestData.Until(host, () => Shown("Canvas/DownloadProgress/Completed"));
            Assert.Equal("2 / 2", host.Text("Canvas/DownloadProgress/ProgressBar/Fraction"));
            AssertDownloaded(data.Folder, Files.Where(file => file.Contains("Annotations")));
            // The genes folder and the models folder are never created, so nothing outside the
            // part was written.
            Assert.False(Directory.Exists(Database("Human/GRCh38/Genes")) || Directory.Exists(Database("Human/GRCh38/Cells/GM12878/Models")));
        }

        [Fact]
        public void TheNewerDownloaderDownloadsTheChosenSetAndGoesBackToTheMenu()
        {
            data.Serve(Sample);
            // The _GV scene is the newer downloader.
            host.Start("Database (Scene)_GV");
            TestData.Until(host, () => Shown("Canvas/DownloadList/Databases/Default"));
            host.Run("click Canvas/DownloadList/Databases/Default");
            host.Run("click Canvas/Download");
            TestData.Until(host, () => Shown("Canvas/Done"));
            Assert.Equal("7 / 7", host.Text("Canvas/DownloadProgress/ProgressBar/Fraction"));
            AssertDownloaded(data.Folder, Files);
            host.Run("click Canvas/Done");
            // Checked right after the click with no wait, so Done switches to the newer menu
            // within that command.
            Assert.Equal("MainMenu_GV", SceneManager.GetActiveScene().name);
        }

        // The index that DatabaseToJson_GV writes of a database, served with that database, is what the downloader reads;
        // the parts' indexes come first, with a file beside the species and a file name that holds quotes
        [Fact]
        public void TheIndexTheToolWritesLetsTheDownloaderFetchTheWholeDatabase()
        {
            // Copies the sample database into the working folder for the tool to index.
            data.CopySample();
            // A plain file at the database's top level, beside the species folder.
            File.WriteAllText(Database("Notes.txt"), "notes");
            // The quotes in this name have to be escaped when the index is written as JSON.
            string quoted = "Human/GRCh38/Cells/GM12878/Annotations/The \"CTCF\" peaks.bed";
            File.Copy(Database("Human/GRCh38/Cells/GM12878/Annotations/CTCF.bed"), Database(quoted));
            host.Start("DatabaseTools_GV");
            host.Run("click Canvas/Generate Datasubsets");
            // Each part's index is named after the part's path with slashes turned to underscores.
            string part = Database("ExportJSON/Databases/_Human_GRCh38_Cells_GM12878_Models_MDS.json");
            // The third argument, 60f, gives the tool a longer allowance to write the part
            // indexes.
            TestData.Until(host, () => File.Exists(part), 60f);
            // Under Annotations, each set maps to an array of file records, and the quoted file's
            // local_path starts with a slash.
            Assert.Contains("/" + quoted, JsonDocument.Parse(File.ReadAllText(part)).RootElement.GetProperty("Annotations").EnumerateObject()
                .SelectMany(set => set.Value.EnumerateArray()).Select(file => file.GetProperty("local_path").GetString()));
            // Written again, the index replaces the one before
            host.Run("click Canvas/Generate Dataset");
            // The second click writes the set index again over the first; the file is named after
            // the version, 1.0.1.
            host.Run("click Canvas/Generate Dataset");
            Assert.True(File.Exists(Database("ExportJSON/Database/1.0.1.json")));
            Directory.CreateDirectory(Path.Combine(data.Folder, "api/databases"));
            // The set list names one set, version 1.0.1, whose index is the file the tool just
            // wrote under the served Genome Database.
            File.WriteAllText(Path.Combine(data.Folder, "api/databases/Databases.json"),
                "{\"DatabaseSets\": [{\"name\": \"Tool\", \"version\": \"1.0.1\", \"path\": \"\", \"json\": \"http://3dgv.example/Genome Database/ExportJSON/Database/1.0.1.json\"}]}");
            // The working folder itself is now what the server hands out, tool output included.
            data.Serve(data.Folder);

            using TestData other = new TestData();
            // A fresh host downloads into the second folder, so only what the index lists can
            // appear there.
            host = new Host.Host();
            PlayerPrefs.SetString("DownloadDefaultDB", "False");
            host.Start("Database (Scene)");
            TestData.Until(host, () => Shown("Canvas/DatabaseSet/Sets/1.0.1"));
            host.Run("click Canvas/DatabaseSet/Sets/1.0.1");
            host.Run("click Canvas/DatabaseSet/Download");
            TestData.Until(host, () => Shown("Canvas/DownloadProgress/Completed"));
            // The quoted file arrives with CTCF.bed's content, so its escaped name round-tripped
            // through the index.
            AssertDownloaded(other.Folder, Files);
            Assert.Equal(SampleText("Human/GRCh38/Cells/GM12878/Annotations/CTCF.bed"), File.ReadAllText(Path.Combine(other.Folder, "Genome Database", quoted)).TrimEnd());
        }

        // The newer downloader asks a host that is refused (not pointed at this machine); the older one a server without the index
        [Fact]
        public void ARefusedHostOrAMissingIndexIsReportedInTheLog()
        {
            // Serve is not called before this start.
            host.Start("Database (Scene)_GV");
            TestData.Until(host, () => host.Text("Canvas/Log").Contains("Network Error : Cannot resolve destination host"));

            PlayerPrefs.SetString("DownloadDefaultDB", "False");
            string empty = Path.Combine(data.Folder, "Empty");
            Directory.CreateDirectory(empty);
            // The served folder holds nothing, so the older downloader's request for the set list
            // gets a 404.
            data.Serve(empty);
            host.Start("Database (Scene)");
            TestData.Until(host, () => host.Text("Canvas/Log").Contains("Network Error : HTTP/1.1 404 Not Found"));
        }

        // A set whose index the server lacks, and a set listing a file the server has (its local path relative) and one it
        // lacks: the missing index is reported, the file lands in the database and no error page is saved in place of the other
        [Fact]
        public void WhatTheServerLacksIsReportedAndNotSavedAsAFile()
        {
            // set is the address prefix that both index records and the set list build on.
            string served = Path.Combine(data.Folder, "Served"), set = "http://genome-server.example/api/databases/Broken/";
            Directory.CreateDirectory(Path.Combine(served, "api/databases/Broken/Human"));
            // Only a.csv is on the server; the index also lists b.csv.
            File.WriteAllText(Path.Combine(served, "api/databases/Broken/Human/a.csv"), "0,100,1,2,3");
            // a.csv's local path is relative and b.csv's starts with a slash; Info gives the set's
            // base path.
            File.WriteAllText(Path.Combine(served, "api/databases/Broken/Database.json"), "{\"Info\": [{\"database_path\": \"" + set + "\"}], \"Database\": [" +
                "{\"full_path\": \"" + set + "Human/a.csv\", \"local_path\": \"Human/a.csv\"}, {\"full_path\": \"" + set + "Human/b.csv\", \"local_path\": \"/Human/b.csv\"}]}");
            // Gone's index is absent from the server; Databases, the list the newer downloader
            // reads, holds Broken only.
            File.WriteAllText(Path.Combine(served, "api/databases/Databases.json"), "{\"DatabaseSets\": [" +
                "{\"name\": \"Gone\", \"version\": \"Gone\", \"path\": \"\", \"json\": \"http://genome-server.example/api/databases/Gone/Database.json\"}, " +
                "{\"name\": \"Broken\", \"version\": \"Broken\", \"path\": \"\", \"json\": \"" + set + "Database.json\"}], " +
                "\"Databases\": [{\"version\": \"Broken\", \"path\": \"\", \"json\": \"" + set + "Database.json\"}]}");
            data.Serve(served);

            PlayerPrefs.SetString("DownloadDefaultDB", "False");
            host.Start("Database (Scene)");
            TestData.Until(host, () => Shown("Canvas/DatabaseSet/Sets/Gone"));
            host.Run("click Canvas/DatabaseSet/Sets/Gone");
            host.Run("click Canvas/DatabaseSet/Details");
            // Details on Gone asks for its index and logs the 404.
            TestData.Until(host, () => host.Text("Canvas/Log").Contains("Network Error : HTTP/1.1 404 Not Found"));
            host.Run("click Canvas/DatabaseSet/Sets/Broken");
            host.Run("click Canvas/DatabaseSet/Download");
            TestData.Until(host, () => Shown("Canvas/DownloadProgress/Completed"));
            Assert.Equal("0,100,1,2,3", File.ReadAllText(Database("Human/a.csv")).TrimEnd());
            // The 404 answer for b.csv is not written to disk as a file.
            Assert.False(File.Exists(Database("Human/b.csv")));

            // Removes what the older downloader wrote, so the newer downloader's result below is
            // judged on its own.
            Directory.Delete(Database("Human"), true);
            host = new Host.Host();
            host.Start("Database (Scene)_GV");
            TestData.Until(host, () => Shown("Canvas/DownloadList/Databases/Broken"));
            host.Run("click Canvas/DownloadList/Databases/Broken");
            host.Run("click Canvas/Download");
            TestData.Until(host, () => Shown("Canvas/Done"));
            Assert.Equal("0,100,1,2,3", File.ReadAllText(Database("Human/a.csv")).TrimEnd());
            Assert.False(File.Exists(Database("Human/b.csv")));
        }

        [Fact]
        public void TheCacheSplitsTheBedFilesByChromosomeAndClearRemovesTheSplitFiles()
        {
            data.CopySample();
            string genes = Database("Human/GRCh38/Genes/hg38_refGene");
            string annotations = Database("Human/GRCh38/Cells/GM12878/Annotations/");
            // A blank line between rows of one chromosome
            File.WriteAllText(genes + ".bed", SampleText("Human/GRCh38/Genes/hg38_refGene.bed").Replace("\nchr1\t400000", "\n\nchr1\t400000"));
            File.WriteAllText(annotations + "CTCF.bed", SampleText("Human/GRCh38/Cells/GM12878/Annotations/CTCF.bed").Replace("\nchr1\t1000000", "\n\nchr1\t1000000"));
            // A second cell type of the genome set
            Directory.CreateDirectory(Database("Human/GRCh38/Cells/K562/Models/MDS"));
            // K562 shares the genome set and so shares the one gene file.
            File.Copy(Database("Human/GRCh38/Cells/GM12878/Models/MDS/1.csv"), Database("Human/GRCh38/Cells/K562/Models/MDS/1.csv"));

            // The rebuild that RootManager_GV asks for: the end stage comes once genes and annotations are split
            PlayerPrefs.SetString("cache_reload_all", "true");
            host.Start("CacheManager (Demo)_GV");
            TestData.Until(host, () => Shown("Canvas/End"));
            // The genome set's one gene file is split once, whatever its cell types
            Assert.Equal(1, host.Find("CacheManager").GetComponent<CacheDatabase>().sequenceManager.file_count);
            // Each chromosome file holds exactly the sample's rows for that chromosome, in order,
            // with the blank line dropped.
            foreach (string chromosome in new[] { "chr1", "chr2" })
                Assert.Equal(SampleText("Human/GRCh38/Genes/hg38_refGene.bed").Split('\n').Where(line => line.StartsWith(chromosome + "\t")), File.ReadAllLines(genes + "/" + chromosome + ".bed"));
            // CTCF's two chr1 rows, still joined across the inserted blank line; the second row
            // keeps its fourth column.
            Assert.Equal(new[] { "chr1\t300000\t320000", "chr1\t1000000\t1010000\t7" }, File.ReadAllLines(annotations + "CTCF/chr1.bed"));
            Assert.True(File.Exists(genes + "/chr1.bed") && File.Exists(annotations + "H3K27ac/chr2.bed"));

            // From the older menu, All Data, Clear: the end stage comes once the genes are cleared too
            host.Start("MainMenu");
            host.Run("click Canvas/MainMenu/Cache Manager");
            host.Run("click Canvas/Data/All Data");
            host.Run("click Canvas/Action/Clear");
            TestData.Until(host, () => Shown("Canvas/End"));
            // Clear removes the split folders of genes and annotations.
            Assert.False(Directory.Exists(genes) || Directory.Exists(annotations + "CTCF") || Directory.Exists(annotations + "H3K27ac"));
            // The whole .bed files stay where they were.
            Assert.True(File.Exists(genes + ".bed") && File.Exists(annotations + "CTCF.bed"));
        }

        [Fact]
        public void TheToolsListTheDiseasesOfEachGeneFileAndExportWhatTheApiAnswers()
        {
            data.CopySample();
            string genes = Database("Human/GRCh38/Genes/");
            // Splits the gene file by chromosome in the test, as the cache would have left it.
            Directory.CreateDirectory(genes + "hg38_refGene");
            foreach (string chromosome in new[] { "chr1", "chr2" })
                File.WriteAllLines(genes + "hg38_refGene/" + chromosome + ".bed", File.ReadAllLines(genes + "hg38_refGene.bed").Where(line => line.StartsWith(chromosome + "\t")));
            // The sample is served so the gene API buttons get answers.
            data.Serve(Sample);
            host.Start("DatabaseTools_GV");

            // The diseases bundled in Resources whose genes lie on each chromosome
            host.Run("click Canvas/Build Disease Lists");
            // Each split gene file gets a .txt of disease names written next to it.
            TestData.Until(host, () => File.Exists(genes + "hg38_refGene/chr1.bed.txt") && File.Exists(genes + "hg38_refGene/chr2.bed.txt"));
            Assert.Equal(new[] { "Immunodeficiency 38" }, File.ReadAllLines(genes + "hg38_refGene/chr1.bed.txt"));
            Assert.Equal(new[] { "Thyroid dyshormonogenesis 2A", "Hypothyroidism, congenital, due to thyroid dyshormonogenesis", "Coffin-Siris syndrome 9" }, File.ReadAllLines(genes + "hg38_refGene/chr2.bed.txt"));

            // One gene asked at a time: done when no request has been in progress for two frames
            ServerAPI_GV api = host.Find("ServerAPI").GetComponent<ServerAPI_GV>();
            host.Run("click Canvas/Get All Genes");
            host.Run("click Canvas/Get Gene Diseases");
            int idle = 0;
            // idle goes back to 0 whenever a request is in progress and otherwise grows by one per
            // check; for example busy, free, free, free gives 0, 1, 2, 3, and 3 > 2 ends the wait.
            TestData.Until(host, () => (idle = api.RequestInProgress ? 0 : idle + 1) > 2);
            host.Run("click Canvas/Export");
            host.Run("click Canvas/Export");
            // Compared as maps from disease to gene arrays, so key order in the files does not
            // matter.
            Assert.Equal(DiseaseGenes(Path.Combine(Sample, "GeneDiseases.json")), DiseaseGenes(genes + "ExportDiseaseGeneJSON.json"));
        }

        /// <summary>
        /// Reads the top-level object and takes its DiseaseGenes entry; a file without that key
        /// throws KeyNotFoundException.
        /// </summary>
        static Dictionary<string, string[]> DiseaseGenes(string file) =>
            JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string[]>>>(File.ReadAllText(file))["DiseaseGenes"];
    }
}
