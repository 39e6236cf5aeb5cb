using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.Data
{
    /// <summary>Persistent string store (markers and the values Zenith replaced), kept in backup.dat in the data folder.</summary>
    public static class KeyValueStore
    {
        private static readonly object SyncRoot = new object();
        private static Dictionary<string, string> entries;
        private static string loadedFrom;

        public static int Count { get { lock (SyncRoot) return Load().Count; } }

        public static bool Contains(string key)
        {
            lock (SyncRoot) return Load().ContainsKey(key);
        }

        public static string Get(string key)
        {
            lock (SyncRoot) return Load().TryGetValue(key, out string value) ? value : null;
        }

        /// <summary>Keeps the first value stored under a key: a later call never overwrites it.</summary>
        public static void AddIfMissing(string key, string value)
        {
            lock (SyncRoot)
            {
                if (Load().ContainsKey(key)) return;
                entries[key] = value;
                Save();
            }
        }

        public static void Remove(string key)
        {
            lock (SyncRoot)
            {
                if (Load().Remove(key)) Save();
            }
        }

        public static List<string> FindKeys(string prefix)
        {
            lock (SyncRoot) return Load().Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        private static string FilePath { get { return StorageLocation.ResolvePath("backup.dat"); } }

        private static Dictionary<string, string> Load()
        {
            string path = FilePath;
            if (entries != null && loadedFrom == path) return entries;
            entries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            loadedFrom = path;
            try
            {
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) entries[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
            }
            catch { loadedFrom = null; } // unreadable now (held by another program): read again next time
            return entries;
        }

        private static void Save()
        {
            if (loadedFrom == null) return; // never write over a file that could not be read
            try
            {
                File.WriteAllLines(FilePath, entries.Select(e => Escape(e.Key) + "\t" + Escape(e.Value)));
            }
            catch { }
        }

        private static string Escape(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static string Unescape(string text)
        {
            var result = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    result.Append(next == 't' ? '\t' : next == 'r' ? '\r' : next == 'n' ? '\n' : next);
                }
                else result.Append(c);
            }
            return result.ToString();
        }
    }
}
