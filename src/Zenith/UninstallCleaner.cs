using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using App.Data;
using Microsoft.Win32;

namespace Zenith
{
    /// <summary>
    /// An installed program as the Uninstall registry keys list it. LocationLabel = the install folder shown, RemovalRating =
    /// "High" bloat/trialware, "Medium" vendor utility, "Low" ordinary app or "System" driver/runtime, HasUninstaller = the vendor's
    /// uninstaller is registered, NeedsManualReview = left to manual review (system part or no uninstaller), IsSelected = chosen
    /// for removal.
    /// </summary>
    public class ReportInfo
    {
        public string Name, Publisher, Version, LocationLabel, RemovalRating;
        public long SizeBytes;
        public bool HasUninstaller, NeedsManualReview, IsSelected;
        public string RegistryPath, UninstallCommand, QuietUninstallCommand, InstallLocation;
    }

    /// <summary>
    /// What an uninstall run did: AppsRemoved of the AppsChosen, AppsFailed; LeftoverItemsDeleted = leftover files and folders
    /// deleted, LeftoverKeysDeleted = leftover registry keys deleted.
    /// </summary>
    public class MetricsSnapshot
    {
        public int AppsRemoved, AppsChosen, AppsFailed, LeftoverKeysDeleted, LeftoverItemsDeleted;
        public long BytesFreed;
    }

    /// <summary>Lists the programs Windows can uninstall and removes the chosen ones with their vendor uninstaller, then the leftovers.</summary>
    public static class UninstallCleaner
    {
        private static readonly string[] UninstallRoots =
        {
            @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"HKLM\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
            @"HKCU\Software\Microsoft\Windows\CurrentVersion\Uninstall"
        };

        private static readonly Regex SystemPattern = new Regex(
            @"Visual C\+\+|\.NET (Framework|Runtime|Desktop Runtime)|Redistributable|DirectX|WebView2|Microsoft Edge|Windows (SDK|Driver|Software Development)|Update Health|" +
            @"Driver|Chipset|PhysX|Graphics|Realtek|Intel\(R\)|AMD Software|Radeon|NVIDIA|Microsoft Update|Windows PC Health",
            RegexOptions.IgnoreCase);

        private static readonly Regex BloatPattern = new Regex(
            @"McAfee|Norton|Avast|AVG |WildTangent|Candy Crush|Booking\.com|ExpressVPN|Toolbar|Driver Booster|Driver Easy|DriverPack|Advanced SystemCare|" +
            @"Reimage|Restoro|Segurazo|Web Companion|OneLaunch|Wave Browser|Shift Browser|ByteFence|PC App Store|Trial|WinZip|Dropbox Promotion",
            RegexOptions.IgnoreCase);

        private static readonly Regex UtilityPattern = new Regex(
            @"Armoury Crate|MyASUS|ASUS (GPU Tweak|AI Suite)|Dragon Center|MSI Center|Lenovo Vantage|HP (Support|Sure|Wolf|Documentation)|Dell (SupportAssist|Update|Digital Delivery)|" +
            @"Acer (Care|Jumpstart)|Omen Gaming Hub|iCUE|Razer (Synapse|Cortex)|Logitech G HUB|Aura|RGB Fusion|Mystic Light|Game Booster|Cortex|Overwolf",
            RegexOptions.IgnoreCase);

        public static List<ReportInfo> GetInstalledApps()
        {
            var apps = new List<ReportInfo>();
            foreach (string root in UninstallRoots)
            {
                foreach (string sub in RegistryHelper.ListSubKeyNames(root))
                {
                    string path = root + "\\" + sub;
                    string name = (RegistryHelper.ReadString(path, "DisplayName") ?? "").Trim();
                    if (name.Length == 0 || RegistryHelper.ReadLongValue(path, "SystemComponent") == 1
                        || !string.IsNullOrEmpty(RegistryHelper.ReadString(path, "ParentKeyName"))
                        || Regex.IsMatch(RegistryHelper.ReadString(path, "ReleaseType") ?? "", "Update|Hotfix", RegexOptions.IgnoreCase))
                        continue;
                    if (apps.Any(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase))) continue;

                    string version = RegistryHelper.ReadString(path, "DisplayVersion");
                    string location = (RegistryHelper.ReadString(path, "InstallLocation") ?? "").Trim().Trim('"');
                    var app = new ReportInfo
                    {
                        Name = name,
                        Publisher = (RegistryHelper.ReadString(path, "Publisher") ?? "").Trim(),
                        Version = string.IsNullOrEmpty(version) ? "" : "v" + version.Trim(),
                        LocationLabel = location,
                        SizeBytes = (RegistryHelper.ReadLongValue(path, "EstimatedSize") ?? 0L) * 1024L,
                        RegistryPath = path,
                        UninstallCommand = RegistryHelper.ReadString(path, "UninstallString"),
                        QuietUninstallCommand = RegistryHelper.ReadString(path, "QuietUninstallString"),
                        InstallLocation = location
                    };
                    app.HasUninstaller = !string.IsNullOrEmpty(app.UninstallCommand) || !string.IsNullOrEmpty(app.QuietUninstallCommand);
                    bool bloat = BloatPattern.IsMatch(name), system = !bloat && SystemPattern.IsMatch(name);
                    app.NeedsManualReview = system || !app.HasUninstaller;
                    app.RemovalRating = system ? "System" : bloat ? RowKind.High.ToString()
                        : UtilityPattern.IsMatch(name) ? RowKind.Medium.ToString() : RowKind.Low.ToString();
                    apps.Add(app);
                }
            }
            return apps.OrderBy(a => a.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public static MetricsSnapshot UninstallAll(List<ReportInfo> apps, Action<string, int> progress)
        {
            var result = new MetricsSnapshot();
            List<ReportInfo> targets = apps.Where(a => !a.NeedsManualReview && a.HasUninstaller).ToList();
            result.AppsChosen = targets.Count;
            for (int i = 0; i < targets.Count; i++)
            {
                ReportInfo app = targets[i];
                progress?.Invoke("Uninstalling " + app.Name + " (" + (i + 1) + "/" + targets.Count + ")…", 5 + 90 * i / targets.Count);
                if (!RunUninstaller(app))
                {
                    result.AppsFailed++;
                    Logger.Write("Uninstall failed: " + app.Name);
                    continue;
                }
                result.AppsRemoved++;
                Logger.Write("Uninstalled " + app.Name);
                progress?.Invoke("Removing leftovers of " + app.Name + "…", 5 + 90 * (i + 1) / targets.Count);
                CleanLeftovers(app, result);
            }
            progress?.Invoke("Done", 100);
            return result;
        }

        /// <summary>Runs the vendor uninstaller (silent where the program offers it); done when its Uninstall key is gone.</summary>
        private static bool RunUninstaller(ReportInfo app)
        {
            string command = !string.IsNullOrEmpty(app.QuietUninstallCommand) ? app.QuietUninstallCommand : app.UninstallCommand;
            string file, args;
            Match msi = Regex.Match(command, @"msiexec(\.exe)?\s+/[IX]\s*(\{[0-9A-F-]+\})", RegexOptions.IgnoreCase);
            if (msi.Success)
            {
                file = "msiexec.exe";
                args = "/x " + msi.Groups[2].Value + " /qn /norestart";
            }
            else if (command.StartsWith("\""))
            {
                int end = command.IndexOf('"', 1);
                file = end > 0 ? command.Substring(1, end - 1) : command.Trim('"');
                args = end > 0 ? command.Substring(end + 1).Trim() : "";
            }
            else
            {
                int exe = command.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                file = exe > 0 ? command.Substring(0, exe + 4) : command;
                args = exe > 0 ? command.Substring(exe + 4).Trim() : "";
            }
            ProcessRunner.RunProcess(file, args, 900000);
            // Many uninstallers hand over to a copy of themselves and return at once: give them a minute to finish.
            for (int wait = 0; wait < 60 && RegistryHelper.KeyExists(app.RegistryPath); wait++)
                Thread.Sleep(1000);
            return !RegistryHelper.KeyExists(app.RegistryPath);
        }

        private static void CleanLeftovers(ReportInfo app, MetricsSnapshot result)
        {
            var folders = new List<string>();
            List<ReportInfo> installed = GetInstalledApps();
            char slash = Path.DirectorySeparatorChar;
            // Kept when another installed entry lies in it (the same folder, or a vendor folder several programs share).
            if (!string.IsNullOrEmpty(app.InstallLocation) && Path.IsPathRooted(app.InstallLocation) && app.InstallLocation.Length > 3
                && !installed.Any(a => (a.InstallLocation.TrimEnd(slash) + slash).StartsWith(app.InstallLocation.TrimEnd(slash) + slash, StringComparison.OrdinalIgnoreCase)))
                folders.Add(app.InstallLocation);
            string name = Regex.Replace(app.Name, @"\s+v?\d+(\.\d+)+.*$", "").Trim();
            if (installed.Any(a => string.Equals(Regex.Replace(a.Name, @"\s+v?\d+(\.\d+)+.*$", "").Trim(), name, StringComparison.OrdinalIgnoreCase)))
            { name = ""; folders.Clear(); } // another installed version still uses the install folder, the folders and the publisher key of this name
            foreach (Environment.SpecialFolder root in new[] { Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolder.CommonApplicationData })
            {
                string baseDir = Environment.GetFolderPath(root);
                if (!string.IsNullOrEmpty(baseDir) && name.Length > 2) folders.Add(Path.Combine(baseDir, name));
            }
            foreach (string folder in folders.Distinct(StringComparer.OrdinalIgnoreCase))
            {
                if (!Directory.Exists(folder)) continue;
                try
                {
                    var files = new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories);
                    long bytes = files.Sum(f => f.Length);
                    Directory.Delete(folder, true);
                    result.LeftoverItemsDeleted += files.Length + 1;
                    result.BytesFreed += bytes;
                }
                catch (Exception ex)
                {
                    Logger.Write("Leftover folder kept: " + folder + " (" + ex.Message + ")");
                }
            }
            if (string.IsNullOrEmpty(app.Publisher) || name.Length <= 2) return;
            foreach (RegistryKey hive in new[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                string sub = @"Software\" + app.Publisher + @"\" + name;
                try
                {
                    using (RegistryKey key = hive.OpenSubKey(sub))
                        if (key == null) continue;
                    hive.DeleteSubKeyTree(sub, false);
                    result.LeftoverKeysDeleted++;
                }
                catch { }
            }
        }
    }
}
