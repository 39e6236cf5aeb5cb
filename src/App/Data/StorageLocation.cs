using System;
using System.IO;

namespace App.Data
{
    /// <summary>The folder where Zenith keeps its settings, backups, logs and reports.</summary>
    public static class StorageLocation
    {
        public static string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenith");

        public static string ResolvePath(string name)
        {
            Directory.CreateDirectory(DataFolder);
            return Path.Combine(DataFolder, name);
        }
    }
}
