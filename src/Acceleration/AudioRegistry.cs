/*
 * Writes Windows multimedia scheduling values and per-adapter Affinity and interrupt values to the
 * registry, and records a marker key in KeyValueStore. ApplyAudioTweaks writes every value through
 * RegistryHelper.WriteValueWithBackup. ResetAudioTweaks removes the marker and calls RestoreValue
 * and RestoreEntry for the same value names, so it relies on Apply having run first.
 * IsAudioConfigured checks the values Apply writes and uses CountUnpinnedAudioAdapters only when
 * the marker is absent. ProfileSettings and MetricsHistory are plain data holders with preset
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using App.Data;

namespace Acceleration
{
    public static class AudioRegistry
    {
        private const string AudioKey = "HKCU\\Software\\Microsoft\\Multimedia\\Audio";
        private const string AudioTaskKey = "HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Multimedia\\SystemProfile\\Tasks\\Audio";
        private const string ProAudioTaskKey = "HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Multimedia\\SystemProfile\\Tasks\\Pro Audio";
        private const string AudioEndpointProperty = "{1da5d803-d492-4edd-8c23-e0c0ffee7f0e},5";
        /// <summary>
        /// AudioKey and the task keys carry a hive prefix because they go to RegistryHelper, while
        /// MediaClassKey has none because it is opened directly under Registry.LocalMachine.
        /// </summary>
        private const string MediaClassKey = "SYSTEM\\CurrentControlSet\\Control\\Class\\{4d36e96c-e325-11ce-bfc1-08002be10318}";

        /// <summary>Counts adapters with NdiVersion 1 whose Parameters key has no Affinity value or a zero one.</summary>
        public static int CountUnpinnedAudioAdapters()
        {
            int count = 0;
            // Adding entries to this array extends the scan to more class keys under HKLM.
            string[] paths = { MediaClassKey };
            foreach (var path in paths)
            {
                // The outer catch swallows failures on the class key itself, so an unreadable or
                // missing key yields 0 rather than throwing.
                try
                {
                    using (var baseKey = Registry.LocalMachine.OpenSubKey(path))
                    {
                        if (baseKey == null) continue;
                        foreach (var name in baseKey.GetSubKeyNames())
                        {
                            // A failing subkey, such as one that denies access or whose NdiVersion
                            // Convert.ToInt32 cannot parse, is skipped and counting continues with
                            // the next one.
                            try
                            {
                                using (var adapterKey = baseKey.OpenSubKey(name))
                                {
                                    if (adapterKey == null) continue;
                                    object ndi = adapterKey.GetValue("NdiVersion");
                                    // Only subkeys whose NdiVersion converts to exactly 1 are
                                    // considered, and a missing value is skipped.
                                    if (ndi == null || Convert.ToInt32(ndi) != 1) continue;
                                    using (var subKey = adapterKey.OpenSubKey("Parameters"))
                                    {
                                        if (subKey == null) continue;
                                        var affinity = subKey.GetValue("Affinity");
                                        // An adapter is counted when Affinity is absent or
                                        // converts to 0, so one holding the 1 that
                                        // ApplyAudioTweaks writes is not counted.
                                        if (affinity == null || Convert.ToInt32(affinity) == 0) count++;
                                    }
                                }
                            }
                            catch { /* skip */ }
                        }
                    }
                }
                catch { /* skip */ }
            }
            return count;
        }

        /// <summary>
        /// Returns false unless SystemResponsiveness is exactly 3, Priority is at least 6 and
        /// Scheduling Category is High in any letter case, all on the Audio task key; Pro Audio is
        /// not checked.
        /// </summary>
        public static bool IsAudioConfigured()
        {
            long? responsiveness = RegistryHelper.ReadLongValue(AudioKey, "SystemResponsiveness");
            long? priority = RegistryHelper.ReadLongValue(AudioTaskKey, "Priority");
            // The ?? "" makes a missing value fail the High comparison instead of throwing on
            // null.
            string scheduling = RegistryHelper.ReadString(AudioTaskKey, "Scheduling Category") ?? "";
            // A missing value reads as null, which is unequal to 3, so its absence fails here.
            if (responsiveness != 3L) return false;
            if (priority == null || priority.Value < 6L) return false;
            if (!scheduling.Equals("High", StringComparison.OrdinalIgnoreCase)) return false;
            // If the marker key exists the adapter scan is skipped; otherwise the values count as
            // configured only when no adapter is still left without a nonzero Affinity.
            bool applied = KeyValueStore.Contains(Resources2.Strings.aSk());
            return applied || CountUnpinnedAudioAdapters() == 0;
        }

        /// <summary>
        /// Returns a tuple of (adapters given Affinity 1, network entries tuned).
        /// </summary>
        public static Tuple<int, int> ApplyAudioTweaks()
        {
            // This write sits outside any try, so if it throws, nothing else is written and the
            // marker is not added.
            RegistryHelper.WriteValueWithBackup(AudioKey, "SystemResponsiveness", 3, RegistryValueKind.DWord);
            int audioPinned = 0;
            string[] mmTargets = { AudioTaskKey, ProAudioTaskKey };
            foreach (var target in mmTargets)
            {
                // Each task key has its own try: a failure skips that key's remaining writes but
                // still lets the other key be written.
                try
                {
                    RegistryHelper.WriteValueWithBackup(target, "Priority", 6, RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(target, "Scheduling Category", "High", RegistryValueKind.String);
                    RegistryHelper.WriteValueWithBackup(target, "SFIO Priority", "High", RegistryValueKind.String);
                    RegistryHelper.WriteValueWithBackup(target, "Background Only", "False", RegistryValueKind.String);
                }
                catch { }
            }
            string[] classPaths = { MediaClassKey };
            foreach (var clsPath in classPaths)
            {
                try
                {
                    using (var clsKey = Registry.LocalMachine.OpenSubKey(clsPath))
                    {
                        if (clsKey == null) continue;
                        foreach (var sub in clsKey.GetSubKeyNames())
                        {
                            try
                            {
                                using (var subKey = clsKey.OpenSubKey(sub))
                                {
                                    if (subKey == null) continue;
                                    object ndi = subKey.GetValue("NdiVersion");
                                    if (ndi == null || Convert.ToInt32(ndi) != 1) continue;
                                    // RegistryHelper gets a path built from the prefix returned by
                                    // Resources2.Strings.akT() plus the HKLM-relative class path,
                                    // while scanning uses OpenSubKey directly.
                                    string parametersKey = Resources2.Strings.akT() + clsPath + "\\" + sub + "\\Parameters";
                                    // Adapters without a Parameters key are left untouched and are
                                    // not counted.
                                    if (!RegistryHelper.KeyExists(parametersKey)) continue;
                                    try
                                    {
                                        RegistryHelper.WriteValueWithBackup(parametersKey, "Affinity", 1, RegistryValueKind.DWord);
                                        // The count rises only after the write returns without
                                        // throwing.
                                        audioPinned++;
                                    }
                                    catch { }
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch { }
            }
            int networkTuned = 0;
            try
            {
                using (var classKey = Registry.LocalMachine.OpenSubKey(Resources2.Strings.amm()))
                {
                    if (classKey != null)
                        foreach (var idx in classKey.GetSubKeyNames())
                        {
                            // Only four-character subkey names that start with a digit pass, so
                            // "0001" is processed while a name of any other length is skipped.
                            if (idx.Length != 4 || !char.IsDigit(idx[0])) continue;
                            string path = Resources2.Strings.amQ() + idx + Resources2.Strings.amN();
                            if (!RegistryHelper.KeyExists(path)) continue;
                            try
                            {
                                // If one of the three writes throws, the later ones are skipped
                                // and the entry is not counted, though the earlier writes stay in
                                // place.
                                RegistryHelper.WriteValueWithBackup(path, "InterruptMask", new byte[] { 255, 255, 255, 255 }, RegistryValueKind.Binary);
                                RegistryHelper.WriteValueWithBackup(path, "TxIntDely", new byte[] { 255, 255, 255, 255 }, RegistryValueKind.Binary);
                                RegistryHelper.WriteValueWithBackup(path, "ITR", new byte[] { 0, 0, 0, 0 }, RegistryValueKind.Binary);
                                networkTuned++;
                            }
                            catch { }
                        }
                }
            }
            catch { }
            // The marker is added after all writes, whatever their individual outcome;
            // AddIfMissing keeps repeated runs from adding it twice.
            KeyValueStore.AddIfMissing(Resources2.Strings.aSk(), Resources2.Strings.Q());
            Logger.Write(Resources2.Strings.aSM() + audioPinned + Resources2.Strings.aSm() + networkTuned + Resources2.Strings.aSN());
            return Tuple.Create(audioPinned, networkTuned);
        }

        public static void ResetAudioTweaks()
        {
            // Once the marker is removed, IsAudioConfigured falls back to the adapter scan.
            KeyValueStore.Remove(Resources2.Strings.aSk());
            RegistryHelper.RestoreValue(AudioKey, "SystemResponsiveness");
            string[] mmPaths = { AudioTaskKey, ProAudioTaskKey };
            foreach (var path in mmPaths)
            {
                // These are the same four value names that Apply writes on both task keys.
                RegistryHelper.RestoreValue(path, "Priority");
                RegistryHelper.RestoreValue(path, "Scheduling Category");
                RegistryHelper.RestoreValue(path, "SFIO Priority");
                RegistryHelper.RestoreValue(path, "Background Only");
            }
            // Adapter and network entries are restored from the keys KeyValueStore finds for these
            // lookups, not by scanning the registry again.
            foreach (var key in KeyValueStore.FindKeys(Resources2.Strings.aSn()))
                RegistryHelper.RestoreEntry(key);
            foreach (var key in KeyValueStore.FindKeys(Resources2.Strings.amp()))
                RegistryHelper.RestoreEntry(key);
        }
    }

    /// <summary>
    /// Every string field starts non-null, so readers can use them without null checks.
    /// </summary>
    public class ProfileSettings
    {
        public string FixKind = "", Title = "";
        public string Severity = "Zenith.exe";
        public string Reason = "", FixLabel = "", Category = "", FixTarget = "";
        public bool IsFixable;
    }

    public class MetricsHistory
    {
        public DateTime Timestamp;
        /// <summary>
        /// Score starts at 100 and Items starts as an empty list, so a new instance is usable at
        /// once.
        /// </summary>
        public int IssueCount, FixableCount, Score = 100;
        public List<ProfileSettings> Items = new List<ProfileSettings>();
    }
}
