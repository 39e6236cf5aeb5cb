using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using App.Data;

namespace Zenith
{
    /// <summary>The log of what Zenith did (tests run, tweaks applied), newest first, kept in activity.log in the data
    /// folder: one line per entry, time, status, title and detail separated by tabs.</summary>
    public static class ActivityHistory
    {
        private const int MaxEntries = 200;
        private static readonly object Sync = new object();
        private static List<ActivityEntry> entries;
        private static string loadedFrom;

        private static string FilePath { get { return StorageLocation.ResolvePath("activity.log"); } }

        public static void Add(ActivityEntry entry)
        {
            lock (Sync)
            {
                Load().Insert(0, entry);
                if (entries.Count > MaxEntries)
                    entries.RemoveRange(MaxEntries, entries.Count - MaxEntries);
            }
        }

        public static void Save()
        {
            lock (Sync)
            {
                if (loadedFrom == null)
                    return; // the log could not be read: writing now would replace it
                try
                {
                    File.WriteAllLines(FilePath, Load().Select(e => string.Join("\t", e.Time.ToString("o", CultureInfo.InvariantCulture), e.Status.ToString(), Clean(e.Title), Clean(e.Detail))));
                }
                catch (Exception ex)
                {
                    Logger.Write("Activity history not saved: " + ex.Message);
                }
            }
        }

        private static List<ActivityEntry> Load()
        {
            if (entries != null && loadedFrom == FilePath)
                return entries;
            entries = new List<ActivityEntry>();
            loadedFrom = FilePath;
            try
            {
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] parts = line.Split('\t');
                        DateTime time;
                        ActivityStatus status;
                        if (parts.Length == 4 && DateTime.TryParse(parts[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time) && Enum.TryParse(parts[1], out status))
                            entries.Add(new ActivityEntry(parts[2], status, parts[3]) { Time = time });
                    }
            }
            catch (Exception ex) { loadedFrom = null; Logger.Write("Activity history not read: " + ex.Message); }
            return entries;
        }

        private static string Clean(string text)
        {
            return (text ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }
    }
}
