using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Data
{
    /// <summary>
    /// Lists the preinstalled Store apps (AppX) this PC still has and removes the chosen ones through PowerShell; judges from the
    /// hardware profile which removal the PC should get. A row is a ConfigEntry: Name, Kind,
    /// PackageName = AppX package name, IsEnabled = chosen.
    /// </summary>
    public static class BloatRemover
    {
        private const string Bloatware = "Bloatware";
        private const string Background = "Background app";
        private const string GameBarPackage = "Microsoft.XboxGamingOverlay";

        // Package, shown name, kind. Bloatware is chosen by default; background apps only where the PC is short of cores or RAM.
        private static readonly string[][] Catalog =
        {
            new[] { "Microsoft.BingNews", "Microsoft News", Bloatware },
            new[] { "Microsoft.BingWeather", "Weather", Bloatware },
            new[] { "Microsoft.GetHelp", "Get Help", Bloatware },
            new[] { "Microsoft.Getstarted", "Tips", Bloatware },
            new[] { "Microsoft.MicrosoftSolitaireCollection", "Solitaire Collection", Bloatware },
            new[] { "Microsoft.MicrosoftOfficeHub", "Microsoft 365 (Office)", Bloatware },
            new[] { "Microsoft.People", "People", Bloatware },
            new[] { "Microsoft.WindowsFeedbackHub", "Feedback Hub", Bloatware },
            new[] { "Microsoft.WindowsMaps", "Maps", Bloatware },
            new[] { "Microsoft.ZuneVideo", "Movies & TV", Bloatware },
            new[] { "Microsoft.Todos", "Microsoft To Do", Bloatware },
            new[] { "Microsoft.MixedReality.Portal", "Mixed Reality Portal", Bloatware },
            new[] { "Microsoft.Microsoft3DViewer", "3D Viewer", Bloatware },
            new[] { "Microsoft.PowerAutomateDesktop", "Power Automate", Bloatware },
            new[] { "Microsoft.SkypeApp", "Skype", Bloatware },
            new[] { "Clipchamp.Clipchamp", "Clipchamp", Bloatware },
            new[] { "king.com.CandyCrushSaga", "Candy Crush Saga", Bloatware },
            new[] { "king.com.CandyCrushSodaSaga", "Candy Crush Soda Saga", Bloatware },
            new[] { "Disney.37853FC22B2CE", "Disney+", Bloatware },
            new[] { "BytedancePte.Ltd.TikTok", "TikTok", Bloatware },
            new[] { "Microsoft.YourPhone", "Phone Link", Background },
            new[] { "Microsoft.549981C3F5F10", "Cortana", Background },
            new[] { "MicrosoftTeams", "Microsoft Teams (personal)", Background },
            new[] { "MicrosoftWindows.Client.WebExperience", "Widgets", Background },
            new[] { GameBarPackage, "Xbox Game Bar", Background }
        };

        private static List<ConfigEntry> lastItems;

        /// <summary>A dual-CCD X3D Ryzen (7900X3D, 7950X3D, 9900X3D, 9950X3D): only the first CCD carries the 3D V-Cache.</summary>
        public static bool HasVCache(SystemProfile profile)
        {
            return profile != null && profile.IsAmdCpu && profile.CpuCoreCount > 8
                && profile.CpuName.IndexOf("X3D", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Removal pays most where few cores or little RAM are shared with everything running in the background.</summary>
        public static bool IsRecommended(SystemProfile profile)
        {
            return profile != null && (profile.IsLowCoreCpu || profile.IsLowRam);
        }

        /// <summary>No bloatware is left among the apps last listed.</summary>
        public static bool IsApplied()
        {
            return !(lastItems ?? LoadItems()).Any(item => item.Kind == Bloatware);
        }

        /// <summary>What the recommended removal would take off this PC: Items are the app names, HasAppsToRemove = something to remove.</summary>
        public static TagGroup GetRecommendation(SystemProfile profile, SessionReport report)
        {
            List<ConfigEntry> pending = SelectRecommended(profile, LoadItems());
            string load = report != null && report.SampleCount > 0 ? " (CPU averaged " + report.AverageCpuPercent.ToString("F0") + "% in your last session)" : "";
            return new TagGroup
            {
                HasAppsToRemove = pending.Count > 0,
                IsHidden = !IsRecommended(profile),
                Items = pending.Select(item => item.Name).ToList(),
                Caption = pending.Count == 0 ? "No recommended apps left to remove" : pending.Count + " preinstalled apps recommended for removal" + load
            };
        }

        /// <summary>Removes the apps recommended for this profile; true when none failed.</summary>
        public static bool ApplyRecommended(SystemProfile profile)
        {
            List<ConfigEntry> pending = SelectRecommended(profile, LoadItems());
            pending.ForEach(item => item.IsEnabled = true);
            return RemoveSelected(pending, null).Item2 == 0;
        }

        private static List<ConfigEntry> SelectRecommended(SystemProfile profile, List<ConfigEntry> items)
        {
            bool lowEnd = IsRecommended(profile);
            // AMD's V-Cache driver learns from the Game Bar that a game runs, and only then parks the CCD without the cache.
            bool keepGameBar = HasVCache(profile);
            return items.Where(item => (item.Kind == Bloatware || lowEnd) && !(keepGameBar && item.PackageName == GameBarPackage)).ToList();
        }

        /// <summary>The catalogue's apps that are installed; bloatware comes chosen.</summary>
        public static List<ConfigEntry> LoadItems()
        {
            string output = ProcessRunner.RunProcess("powershell.exe", "-NoProfile -NonInteractive -Command \"Get-AppxPackage -AllUsers | ForEach-Object { $_.Name }\"", 60000);
            var installed = new HashSet<string>(output.Split('\r', '\n').Select(line => line.Trim()), StringComparer.OrdinalIgnoreCase);
            List<ConfigEntry> items = Catalog.Where(app => installed.Contains(app[0]))
                .Select(app => new ConfigEntry { PackageName = app[0], Name = app[1], Kind = app[2], IsEnabled = app[2] == Bloatware })
                .ToList();
            lastItems = items;
            return items;
        }

        /// <summary>Removes the chosen apps for all users and from the image; returns (removed, failed, names of the failed).</summary>
        public static Tuple<int, int, List<string>> RemoveSelected(List<ConfigEntry> items, Action<string, int> progress)
        {
            List<ConfigEntry> chosen = (items ?? new List<ConfigEntry>()).Where(item => item != null && item.IsEnabled && !string.IsNullOrEmpty(item.PackageName)).ToList();
            int removed = 0;
            var failed = new List<string>();
            for (int i = 0; i < chosen.Count; i++)
            {
                ConfigEntry item = chosen[i];
                if (progress != null) progress("Removing " + item.Name + "...", i * 100 / chosen.Count);
                string package = "'" + item.PackageName.Replace("'", "''") + "'";
                string arguments = "-NoProfile -NonInteractive -Command \""
                    + "Get-AppxPackage -AllUsers -Name " + package + " | Remove-AppxPackage -AllUsers -ErrorAction SilentlyContinue; "
                    + "Get-AppxProvisionedPackage -Online | Where-Object DisplayName -eq " + package + " | Remove-AppxProvisionedPackage -Online -ErrorAction SilentlyContinue | Out-Null; "
                    + "if (Get-AppxPackage -AllUsers -Name " + package + ") { 'FAILED' } else { 'REMOVED' }\"";
                Logger.Write("Removing app: powershell.exe " + arguments);
                string output = ProcessRunner.RunProcess("powershell.exe", arguments, 180000);
                if (output.Split('\r', '\n').Any(line => line.Trim() == "REMOVED"))
                {
                    removed++;
                }
                else
                {
                    failed.Add(item.Name);
                    Logger.Write("Could not remove " + item.PackageName);
                }
            }
            if (progress != null) progress("Removed " + removed + " of " + chosen.Count + " apps", 100);
            lastItems = null;
            return Tuple.Create(removed, failed.Count, failed);
        }
    }
}
