using System;
using System.IO;
using Xunit;

namespace Zenith.Tests
{
    /// <summary>Tests that set the data folder, the environment or the registry share this collection: they run one at a time.</summary>
    [CollectionDefinition("Static", DisableParallelization = true)]
    public class StaticCollection { }

    /// <summary>A fresh folder for one test, made the data folder; deleted afterwards.</summary>
    public sealed class TestFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zenith-tests", Guid.NewGuid().ToString("N"));

        public TestFolder()
        {
            Directory.CreateDirectory(Path);
            global::App.Data.StorageLocation.DataFolder = System.IO.Path.Combine(Path, "data");
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch { }
        }
    }
}
