using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using App.Data;
using Microsoft.Win32;

namespace Acceleration
{
    // GPU driver tweaks on the display adapter keys, temp and shader cache cleaning, and their re-apply after a driver update.
    public static class SystemTweaks
    {
        public sealed class ApplyResult
        {
            public List<string> Messages = new List<string>();
            public bool RebootRequired;
        }

        private const string DisplayClassKey = "HKLM\\SYSTEM\\CurrentControlSet\\Control\\Class\\{4d36e968-e325-11ce-bfc1-08002be10318}";
        private const string GpuPreferenceKey = "HKCU\\Software\\Microsoft\\DirectX\\UserGpuPreferences";

        // Vendor (GpuInfo flag), value name on the adapter's class key, DWORD value.
        private static readonly Tuple<string, string, int>[] DriverTweaks =
        {
            Tuple.Create("NVIDIA", "PowerMizerEnable", 1),
            Tuple.Create("NVIDIA", "PowerMizerLevel", 1),
            Tuple.Create("NVIDIA", "PowerMizerLevelAC", 1),
            Tuple.Create("NVIDIA", "PerfLevelSrc", 0x2222),
            Tuple.Create("AMD", "PP_SclkDeepSleepDisable", 1),
            Tuple.Create("AMD", "StutterMode", 0)
        };

        private static readonly object SyncRoot = new object();
        private static List<string> instanceKeys;

        // Set by the DNS tweak: the fastest resolver it found, shown in its toast.
        public static string FastestDnsSummary;

        // Forgets what was read from the registry, so the next look-up sees a new or updated driver.
        public static void ResetCachedState()
        {
            lock (SyncRoot)
                instanceKeys = null;
        }

        // The display adapter keys (…\Class\{display}\0000, 0001 …): only those with a driver description when
        // withDriverOnly, Microsoft's basic and remote display adapters too when includeSoftware, and only those whose
        // description matches descriptionPattern when it is not empty.
        public static List<string> FindGpuInstanceKeys(bool withDriverOnly, bool includeSoftware, string descriptionPattern)
        {
            List<string> keys;
            lock (SyncRoot)
            {
                if (instanceKeys == null)
                    instanceKeys = RegistryHelper.ListSubKeyNames(DisplayClassKey).Where(name => Regex.IsMatch(name, "^\\d{4}$")).OrderBy(name => name).Select(name => DisplayClassKey + "\\" + name).ToList();
                keys = instanceKeys.ToList();
            }
            var found = new List<string>();
            foreach (string key in keys)
            {
                string description = RegistryHelper.ReadString(key, "DriverDesc") ?? "";
                if (withDriverOnly && description.Length == 0)
                    continue;
                if (!includeSoftware && Regex.IsMatch(description, "Microsoft Basic Display|Microsoft Remote Display|Hyper-V", RegexOptions.IgnoreCase))
                    continue;
                if (!string.IsNullOrEmpty(descriptionPattern) && !Regex.IsMatch(description, descriptionPattern, RegexOptions.IgnoreCase))
                    continue;
                found.Add(key);
            }
            return found;
        }

        // Writes the driver tweaks of each GPU's vendor on its class key, and turns on MSI interrupts where the
        // device offers them. The replaced values are kept, so a revert puts them back.
        public static void ApplyGpuDriverTweaks(SystemProfile profile)
        {
            if (profile == null)
                return;
            foreach (GpuInfo gpu in profile.Gpus)
            {
                foreach (Tuple<string, string, object, string> tweak in TweaksFor(gpu))
                {
                    try
                    {
                        RegistryHelper.WriteValueWithBackup(tweak.Item1, tweak.Item2, tweak.Item3, RegistryValueKind.DWord);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write("GPU driver tweak " + tweak.Item2 + " failed on " + gpu.Name + ": " + ex.Message);
                    }
                }
            }
            Logger.Write("GPU driver tweaks applied");
        }

        // At start: a driver update resets the adapter's key, so the GPU tweaks the user applied before (those whose
        // original value Zenith keeps) are written again; on a PC with two GPUs each detected game then gets the fast GPU.
        public static ApplyResult ApplyOptimizations(SystemProfile profile, List<global::App.Data.ScanResult> games)
        {
            var result = new ApplyResult();
            if (profile == null)
                return result;
            bool applied = false;
            foreach (GpuInfo gpu in profile.Gpus)
            {
                foreach (Tuple<string, string, object, string> tweak in TweaksFor(gpu))
                {
                    if (!KeyValueStore.Contains("reg|" + tweak.Item1 + "|" + tweak.Item2))
                        continue;
                    applied = true;
                    if (Equals(RegistryHelper.ReadLongValue(tweak.Item1, tweak.Item2), Convert.ToInt64(tweak.Item3)))
                        continue;
                    try
                    {
                        RegistryHelper.WriteValueWithBackup(tweak.Item1, tweak.Item2, tweak.Item3, RegistryValueKind.DWord);
                        result.Messages.Add(tweak.Item4);
                        result.RebootRequired = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.Write("GPU driver tweak " + tweak.Item2 + " failed on " + gpu.Name + ": " + ex.Message);
                    }
                }
            }
            if (applied && profile.HasHybridGpu && games != null)
            {
                foreach (global::App.Data.ScanResult game in games)
                {
                    if (string.IsNullOrEmpty(game.FilePath) || RegistryHelper.ReadValue(GpuPreferenceKey, game.FilePath) != null)
                        continue;
                    try
                    {
                        RegistryHelper.WriteValueWithBackup(GpuPreferenceKey, game.FilePath, "GpuPreference=2;", RegistryValueKind.String);
                        result.Messages.Add(game.DisplayName + ": high-performance GPU");
                    }
                    catch { }
                }
            }
            foreach (string message in result.Messages)
                Logger.Write("Re-applied: " + message);
            return result;
        }

        // Empties the temp folders and the shader caches, and notes when, for TryFindUpdatedGame.
        public static void CleanTempFiles()
        {
            foreach (CleanupTarget target in StartupScanner.GetCleanupTargets())
                StartupScanner.CleanTarget(target);
            try { File.WriteAllText(CacheStampFile, DateTime.UtcNow.ToString("o")); } catch { }
        }

        // A game updated in the last week and since the shader caches were last emptied still has shaders
        // compiled for its old version: label names it, for the banner offering to clear the caches.
        public static bool TryFindUpdatedGame(List<global::App.Data.ScanResult> games, out string label)
        {
            label = null;
            if (games == null)
                return false;
            DateTime since = DateTime.UtcNow.AddDays(-7);
            try
            {
                DateTime cleaned;
                if (File.Exists(CacheStampFile) && DateTime.TryParse(File.ReadAllText(CacheStampFile), null, System.Globalization.DateTimeStyles.RoundtripKind, out cleaned) && cleaned > since)
                    since = cleaned;
            }
            catch { }
            foreach (global::App.Data.ScanResult game in games)
            {
                try
                {
                    if (!string.IsNullOrEmpty(game.FilePath) && File.Exists(game.FilePath) && File.GetLastWriteTimeUtc(game.FilePath) > since)
                    {
                        label = game.DisplayName;
                        return true;
                    }
                }
                catch { }
            }
            return false;
        }

        private static string CacheStampFile
        {
            get { return StorageLocation.ResolvePath("shader-cache.cleaned"); }
        }

        // Key, value name, value and a label of each tweak that fits the GPU.
        private static List<Tuple<string, string, object, string>> TweaksFor(GpuInfo gpu)
        {
            var tweaks = new List<Tuple<string, string, object, string>>();
            if (!string.IsNullOrEmpty(gpu.Driver) && RegistryHelper.KeyExists(gpu.Driver))
            {
                foreach (Tuple<string, string, int> tweak in DriverTweaks)
                {
                    if ((tweak.Item1 == "NVIDIA" && gpu.IsNvidia) || (tweak.Item1 == "AMD" && gpu.IsAmd))
                        tweaks.Add(Tuple.Create(gpu.Driver, tweak.Item2, (object)tweak.Item3, gpu.Name + ": " + tweak.Item2 + " = " + tweak.Item3));
                }
            }
            if (!string.IsNullOrEmpty(gpu.PnpDeviceId))
            {
                string msiKey = "HKLM\\SYSTEM\\CurrentControlSet\\Enum\\" + gpu.PnpDeviceId + "\\Device Parameters\\Interrupt Management\\MessageSignaledInterruptProperties";
                if (RegistryHelper.KeyExists(msiKey))
                    tweaks.Add(Tuple.Create(msiKey, "MSISupported", (object)1, gpu.Name + ": MSI interrupts"));
            }
            return tweaks;
        }
    }
}
