using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Data;

namespace Zenith
{
    /// <summary>
    /// A game profile, applied while the game runs: the game's name and whether to apply it automatically, show the HUD,
    /// boost with the timer lock, clean RAM and limit background apps.
    /// </summary>
    public class ReportOptions
    {
        public string GameName;
        public bool AutoApply, ShowHud, Boost, FreeRam, LimitBackgroundApps;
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
                            GameName = parts[0],
                            AutoApply = parts[1] == "1",
                            ShowHud = parts[2] == "1",
                            Boost = parts[3] == "1",
                            FreeRam = parts[4] == "1",
                            LimitBackgroundApps = parts[5] == "1"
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
                if (string.IsNullOrEmpty(game.DisplayName) || entries.Any(e => string.Equals(e.GameName, game.DisplayName, StringComparison.OrdinalIgnoreCase))) continue;
                entries.Add(saved.FirstOrDefault(e => string.Equals(e.GameName, game.DisplayName, StringComparison.OrdinalIgnoreCase))
                    ?? new ReportOptions { GameName = game.DisplayName, ShowHud = true, Boost = true, FreeRam = true });
            }
            entries.AddRange(saved.Where(e => !entries.Any(x => string.Equals(x.GameName, e.GameName, StringComparison.OrdinalIgnoreCase))));
            return entries;
        }

        public static void SaveEntries(List<ReportOptions> profiles)
        {
            try
            {
                File.WriteAllLines(FilePath, (profiles ?? new List<ReportOptions>()).Select(p => string.Join("|",
                    (p.GameName ?? "").Replace("|", "/"), Flag(p.AutoApply), Flag(p.ShowHud), Flag(p.Boost), Flag(p.FreeRam), Flag(p.LimitBackgroundApps))));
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
            return profiles.FirstOrDefault(p => p.AutoApply && string.Equals(p.GameName, gameName, StringComparison.OrdinalIgnoreCase));
        }

        private static string Flag(bool value)
        {
            return value ? "1" : "0";
        }
    }
}
