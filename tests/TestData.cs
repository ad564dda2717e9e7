using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Genome3D.Tests
{
    // A data folder of the test's own, set as GENOME3D_DATA for the run, removed afterwards.
    public sealed class TestData : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "genome3d-test-" + Guid.NewGuid().ToString("N"));

        public TestData()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("GENOME3D_DATA", Folder);
        }

        // The sample database's "Genome Database" folder, as a download leaves it in the data folder
        public void CopySample()
        {
            string sample = Path.Combine(AppContext.BaseDirectory, "Sample", "Genome Database");
            foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Folder, "Genome Database", Path.GetRelativePath(sample, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GENOME3D_DATA", null);
            Directory.Delete(Folder, true);
        }
    }
}
