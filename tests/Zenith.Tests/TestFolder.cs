using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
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

    /// <summary>Registry keys (HKCU\… or HKLM\…) a test writes under Windows' own paths: afterwards the part of each path
    /// that did not exist before is deleted again, so Mono's registry is left as the test found it.</summary>
    public sealed class CreatedKeys : IDisposable
    {
        private readonly List<string> created = new List<string>();

        public CreatedKeys(params string[] paths)
        {
            foreach (string path in paths)
            {
                string top = null;
                for (string key = path; key.IndexOf('\\') > 0 && !global::App.Data.RegistryHelper.KeyExists(key); key = key.Substring(0, key.LastIndexOf('\\')))
                    top = key;
                if (top != null) created.Add(top);
            }
        }

        public void Dispose()
        {
            foreach (string key in created)
                try { (key.StartsWith("HKLM") ? Registry.LocalMachine : Registry.CurrentUser).DeleteSubKeyTree(key.Substring(5), false); } catch { }
        }
    }
}
