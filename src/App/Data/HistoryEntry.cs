/*
 * Keeps a short, most-recent-first history of entries in a single text file, one line per entry.
 * Remember reads the current list through Load, puts the given entry at the front in place of any
 * entry with the same Id, keeps at most 15, and rewrites the whole file. Load parses each line
 * back into a HistoryEntry by field position. JoinIds and ParseIds turn the four integer lists
 * into text and back. Any exception in either path is swallowed, so callers get no error signal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace App.Data
{
    public class HistoryEntry
    {
        public string Id = Resources2.Strings.DefaultText();
        public string Path = Resources2.Strings.DefaultText();
        public string Title = Resources2.Strings.jD();
        public string Author = Resources2.Strings.DefaultText();
        public string Description = Resources2.Strings.DefaultText();
        /// <summary>
        /// The ten numeric fields are written after the five text fields, at positions 5 to 14 of
        /// each line.
        /// </summary>
        public int Hits;
        public double Progress;
        public double Speed;
        public double Distance;
        public double Duration;
        public double Volume;
        public double Rating;
        public int Page;
        public int Zoom;
        public int Rotation;
        /// <summary>
        /// The four lists are stored at positions 15 to 18.
        /// </summary>
        public List<int> Tags = new List<int>();
        public List<int> Bookmarks = new List<int>();
        public List<int> Notes = new List<int>();
        public List<int> Links = new List<int>();
        /// <summary>
        /// This flag is not among the written fields, and Load sets it to false for every entry.
        /// </summary>
        public bool IsFavorite;

        /// <summary>
        /// The path is resolved again on every access, so Remember and Load both use whatever the
        /// resolver returns at that moment.
        /// </summary>
        private static string HistoryFile
        {
            get { return StorageLocation.ResolvePath(Resources2.Strings.jb()); }
        }

        /// <summary>
        /// Null or empty input gives the default text. Otherwise the line separator text used by
        /// Remember is replaced, so a value cannot add extra fields to its line, and the result is
        /// trimmed.
        /// </summary>
        private static string Sanitize(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Resources2.Strings.DefaultText();
            }

            return value.Replace(Resources2.Strings.hS(), Resources2.Strings.aa()).Replace(Resources2.Strings.jC(), Resources2.Strings.go()).Replace(Resources2.Strings.dV(), Resources2.Strings.go()).Trim();
        }

        /// <summary>
        /// A null or empty list gives the default text rather than an empty join. Ids are formatted
        /// with the invariant culture.
        /// </summary>
        internal static string JoinIds(List<int> ids)
        {
            if (ids == null || ids.Count == 0)
            {
                return Resources2.Strings.DefaultText();
            }

            return string.Join(Resources2.Strings.jc(), ids.Select(FormatId).ToArray());
        }

        /// <summary>
        /// Parts that do not parse are dropped. For example, "3, x,7" gives [3, 7], and blank input
        /// gives an empty list.
        /// </summary>
        internal static List<int> ParseIds(string text)
        {
            var ids = new List<int>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return ids;
            }

            foreach (string part in text.Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    ids.Add(id);
                }
            }

            return ids;
        }

        private static string FormatId(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Entries with no Path are ignored. Load would drop them on read anyway.
        /// </summary>
        public static void Remember(HistoryEntry entry)
        {
            if (entry == null || string.IsNullOrWhiteSpace(entry.Path))
            {
                return;
            }

            try
            {
                List<HistoryEntry> entries = Load();
                // Ids match without regard to case, so "A1" replaces "a1".
                entries.RemoveAll(delegate(HistoryEntry existing) { return string.Equals(existing.Id, entry.Id, StringComparison.OrdinalIgnoreCase); });
                entries.Insert(0, entry);
                // If there are already 15 stored entries and a new Id arrives, the count becomes
                // 16, and the oldest one at the end is cut off.
                if (entries.Count > 15)
                {
                    entries = entries.Take(15).ToList();
                }

                CultureInfo culture = CultureInfo.InvariantCulture;
                var lines = new List<string>();
                foreach (HistoryEntry item in entries)
                {
                    // Each line holds 19 fields in a fixed order. Load reads them back by index,
                    // so the order must not change.
                    lines.Add(string.Join(Resources2.Strings.hS(), new[]
                    {
                        Sanitize(item.Id), Sanitize(item.Path), Sanitize(item.Title), Sanitize(item.Author), Sanitize(item.Description),
                        item.Hits.ToString(culture), item.Progress.ToString(Resources2.Strings.Z(), culture), item.Speed.ToString(Resources2.Strings.Z(), culture),
                        item.Distance.ToString(Resources2.Strings.Z(), culture), item.Duration.ToString(Resources2.Strings.Z(), culture),
                        item.Volume.ToString(Resources2.Strings.Z(), culture), item.Rating.ToString(Resources2.Strings.Z(), culture), item.Page.ToString(culture),
                        item.Zoom.ToString(culture), item.Rotation.ToString(culture), JoinIds(item.Tags), JoinIds(item.Bookmarks), JoinIds(item.Notes), JoinIds(item.Links)
                    }));
                }

                // The file is overwritten as a whole, not appended to.
                File.WriteAllLines(HistoryFile, lines.ToArray(), System.Text.Encoding.UTF8);
            }
            catch
            {
            }
        }

        public static List<HistoryEntry> Load()
        {
            var entries = new List<HistoryEntry>();
            CultureInfo culture = CultureInfo.InvariantCulture;

            try
            {
                if (!File.Exists(HistoryFile))
                {
                    return entries;
                }

                foreach (string line in File.ReadAllLines(HistoryFile, System.Text.Encoding.UTF8))
                {
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    string[] fields = line.Split('|');
                    // Lines with fewer than 15 fields are skipped. The first 15 fields are
                    // required.
                    if (fields.Length < 15)
                    {
                        continue;
                    }

                    // An empty title falls back to a value derived from the path.
                    var entry = new HistoryEntry
                    {
                        Id = fields[0],
                        Path = fields[1],
                        Title = string.IsNullOrWhiteSpace(fields[2]) ? InstallLocator.GetProductCategory(fields[1]) : fields[2],
                        Author = fields[3],
                        Description = fields[4],
                        IsFavorite = false
                    };
                    int intValue;
                    double doubleValue;
                    // A field that fails to parse leaves the member at its default, 0.
                    if (int.TryParse(fields[5], NumberStyles.Integer, culture, out intValue)) entry.Hits = intValue;
                    if (double.TryParse(fields[6], NumberStyles.Float, culture, out doubleValue)) entry.Progress = doubleValue;
                    if (double.TryParse(fields[7], NumberStyles.Float, culture, out doubleValue)) entry.Speed = doubleValue;
                    if (double.TryParse(fields[8], NumberStyles.Float, culture, out doubleValue)) entry.Distance = doubleValue;
                    if (double.TryParse(fields[9], NumberStyles.Float, culture, out doubleValue)) entry.Duration = doubleValue;
                    if (double.TryParse(fields[10], NumberStyles.Float, culture, out doubleValue)) entry.Volume = doubleValue;
                    if (double.TryParse(fields[11], NumberStyles.Float, culture, out doubleValue)) entry.Rating = doubleValue;
                    if (int.TryParse(fields[12], NumberStyles.Integer, culture, out intValue)) entry.Page = intValue;
                    if (int.TryParse(fields[13], NumberStyles.Integer, culture, out intValue)) entry.Zoom = intValue;
                    if (int.TryParse(fields[14], NumberStyles.Integer, culture, out intValue)) entry.Rotation = intValue;
                    // Older lines with only 15 to 18 fields keep empty lists.
                    if (fields.Length >= 19)
                    {
                        entry.Tags = ParseIds(fields[15]);
                        entry.Bookmarks = ParseIds(fields[16]);
                        entry.Notes = ParseIds(fields[17]);
                        entry.Links = ParseIds(fields[18]);
                    }

                    if (!string.IsNullOrWhiteSpace(entry.Path))
                    {
                        entries.Add(entry);
                    }
                }
            }
            catch
            {
            }

            // If reading fails partway, the entries parsed so far are still returned.
            return entries;
        }
    }
}
