using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Data;

namespace Zenith
{
    /// <summary>
    /// A game profile, applied while the game runs: Headline = the game's name, ScanMemory = apply automatically,
    /// ScanStorage = show the HUD, ScanGpu = boost with the timer lock, ScanNetwork = clean RAM, ScanSecurity = limit background apps.
    /// </summary>
    public class ReportOptions
    {
        public string Headline;
        public bool ScanMemory, ScanStorage, ScanGpu, ScanNetwork, ScanSecurity;
    }

    /// <summary>Keeps the game profiles in game_profiles.txt in the data folder, one line per game.</summary>
    public static class EntryStore
    {
        private static string FilePath { get { return StorageLocation.ResolvePath("game_profiles.txt"); } }

        /// <summary>The saved profiles, with a profile (HUD, boost and RAM clean, not automatic yet) for each detected game that has none.</summary>
        public static List<ReportOptions> LoadEntries(List<ScanResult> games)
        {
            var saved = new List<ReportOptions>();
            try
            {
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] parts = line.Split('|');
                        if (parts.Length < 6 || parts[0].Trim().Length == 0) continue;
                        saved.Add(new ReportOptions
                        {
                            Headline = parts[0],
                            ScanMemory = parts[1] == "1",
                            ScanStorage = parts[2] == "1",
                            ScanGpu = parts[3] == "1",
                            ScanNetwork = parts[4] == "1",
                            ScanSecurity = parts[5] == "1"
                        });
                    }
            }
            catch (Exception ex)
            {
                Logger.Write("Game profiles not read: " + ex.Message);
            }
            var entries = new List<ReportOptions>();
            foreach (ScanResult game in games ?? new List<ScanResult>())
            {
                if (string.IsNullOrEmpty(game.DisplayName) || entries.Any(e => string.Equals(e.Headline, game.DisplayName, StringComparison.OrdinalIgnoreCase))) continue;
                entries.Add(saved.FirstOrDefault(e => string.Equals(e.Headline, game.DisplayName, StringComparison.OrdinalIgnoreCase))
                    ?? new ReportOptions { Headline = game.DisplayName, ScanStorage = true, ScanGpu = true, ScanNetwork = true });
            }
            entries.AddRange(saved.Where(e => !entries.Any(x => string.Equals(x.Headline, e.Headline, StringComparison.OrdinalIgnoreCase))));
            return entries;
        }

        public static void SaveEntries(List<ReportOptions> profiles)
        {
            try
            {
                File.WriteAllLines(FilePath, (profiles ?? new List<ReportOptions>()).Select(p => string.Join("|",
                    (p.Headline ?? "").Replace("|", "/"), Flag(p.ScanMemory), Flag(p.ScanStorage), Flag(p.ScanGpu), Flag(p.ScanNetwork), Flag(p.ScanSecurity))));
            }
            catch (Exception ex)
            {
                Logger.Write("Game profiles not saved: " + ex.Message);
            }
        }

        /// <summary>The profile to apply for the running game: its own, when set to apply automatically.</summary>
        public static ReportOptions FindEntry(List<ReportOptions> profiles, string gameName)
        {
            if (profiles == null || string.IsNullOrEmpty(gameName)) return null;
            return profiles.FirstOrDefault(p => p.ScanMemory && string.Equals(p.Headline, gameName, StringComparison.OrdinalIgnoreCase));
        }

        private static string Flag(bool value)
        {
            return value ? "1" : "0";
        }
    }
}
