using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Genome3D.Tests
{
    // A data folder of the test's own, set as GENOME3D_DATA for the run, removed afterwards; what the code logs
    // (Console.Error) kept in Log; the genome servers the test starts, and the settings pointing at them, gone afterwards.
    public sealed class TestData : IDisposable
    {
        /// <summary>
        /// Tests run one at a time (parallelization is off for the assembly), since each sets
        /// process-wide environment variables, culture and Console.Error. The Guid makes the folder
        /// unique to each instance.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "genome3d-test-" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter Log = new StringWriter();
        /// <summary>
        /// Kept so Dispose can restore them.
        /// </summary>
        readonly TextWriter console = Console.Error;
        readonly CultureInfo culture = CultureInfo.CurrentCulture;
        readonly List<WebApplication> servers = new List<WebApplication>();

        public TestData()
        {
            Directory.CreateDirectory(Folder);
            // Test classes declare this field before the host, so the variable is set before the
            // host is built.
            Environment.SetEnvironmentVariable("GENOME3D_DATA", Folder);
            Console.SetError(Log);
        }

        // The sample database's "Genome Database" folder, as a download leaves it in the data folder
        public void CopySample()
        {
            string sample = Path.Combine(AppContext.BaseDirectory, "Sample", "Genome Database");
            foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Folder, "Genome Database", Path.GetRelativePath(sample, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // File.Copy throws on an existing target, so CopySample runs at most once for a
                // data folder.
                File.Copy(file, target);
            }
        }

        // The genome server stand-in on a free loopback port, serving the folder, with every server name of the code pointed at it
        public void Serve(string folder)
        {
            // Port 0 has the system pick a free port; the address actually bound is read back from
            // Urls.
            servers.Add(GenomeServer.Server.Start(0, folder));
            string address = new Uri(servers.Last().Urls.First()).Authority;
            // One "name=address" pair per server name, comma-separated.
            Environment.SetEnvironmentVariable("GENOME3D_HOSTS", string.Join(",",
                new[] { "genome-server.example", "argv.example", "3dgv.example", "genome-viewer.example", "api.example", "localhost:5000" }.Select(name => name + "=" + address)));
        }

        // Host commands that must each be carried out (the host answers one it can't carry out)
        public static void Run(Host.Host host, params string[] commands)
        {
            foreach (string command in commands)
                Assert.Equal(command + ": ", command + ": " + host.Run(command));
        }

        // Runs frames until the condition holds (at most the given seconds)
        public static void Until(Host.Host host, Func<bool> condition, float seconds = 30f)
        {
            // 60 frames a second: 30 seconds is at most 1800 frames, stopping early once the
            // condition holds.
            for (int i = 0; i < seconds * 60 && !condition(); i++)
                host.Wait(1f / 60f);
            // Checked again so that running out of time fails the test.
            Assert.True(condition());
        }

        // The machine's culture (its number format) for the rest of the test, background work included
        public void Culture(string name)
        {
            // DefaultThreadCurrentCulture reaches threads started afterwards; Dispose resets it to
            // null.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(name);
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = null;
            // Servers are stopped and awaited before the folder they serve is deleted.
            servers.ForEach(server => server.DisposeAsync().AsTask().Wait());
            foreach (string setting in new[] { "GENOME3D_DATA", "GENOME3D_HOSTS", "GENOME3D_PLATFORM" })
                Environment.SetEnvironmentVariable(setting, null);
            Console.SetError(console);
            Directory.Delete(Folder, true);
        }
    }
}
