/*
 * Builds one list of startup items from registry key sets, the per-user and common startup
 * folders, packaged-app startup tasks, scheduled tasks read from a shell query, and services from
 * a management query, then turns single items on or off and later undoes recorded task and service
 * changes. Every scanner appends to a shared list and a shared case-insensitive seen set, and each
 * new entry goes through Classify, which sets its category, recommendation and high-risk flag.
 * SetEntryEnabled dispatches on the entry's Kind; for tasks and services it stores markers in
 * KeyValueStore before acting, and RestoreDisabledEntries and ScanServices read those markers
 * back. A separate group of methods measures and empties folder groups and formats byte counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace App.Data
{
    /// <summary>
    /// One startup item from any source. Id is what SetEntryEnabled acts on: a registry value name,
    /// a file name with extension, a packaged-task key path, a task path or a service name,
    /// depending on Kind. KeyPath is set only by the registry, folder and packaged-app scanners,
    /// and Origin only by the registry and folder scanners.
    /// </summary>
    public class StartupEntry
    {
        public string Name;
        public string Location;
        public string Source;
        public string Origin;
        public string KeyPath;
        public string Id;
        public StartupSource Kind;
        public bool IsEnabled;
        public bool IsHighRisk;
        public string Category;
        public string Recommendation;
    }

    public enum StartupSource { Registry, StartupFolder, Task, Service, PackagedApp }

    public static class StartupScanner
    {
        /// <summary>
        /// CollectEntries reads each tuple as the key to list values from, the key holding each
        /// value's enable-state bytes, and the source label for the entry; the array order sets the
        /// scan order.
        /// </summary>
        private static readonly Tuple<string, string, string>[] RunKeys = new Tuple<string, string, string>[]
        {
            Tuple.Create(Resources2.Strings.wS(), Resources2.Strings.aaK(), Resources2.Strings.aak()),
            Tuple.Create(Resources2.Strings.aaL(), Resources2.Strings.aal(), Resources2.Strings.aaM()),
            Tuple.Create(Resources2.Strings.aam(), Resources2.Strings.aaN(), Resources2.Strings.aan()),
            Tuple.Create(Resources2.Strings.aaO(), Resources2.Strings.aao(), Resources2.Strings.aaP())
        };

        /// <summary>
        /// Case-insensitive pattern tested against service names in ScanServices; a match drops the
        /// service before its start mode is even looked at.
        /// </summary>
        private static readonly Regex ExcludedServicePattern = new Regex(Resources2.Strings.aap(), RegexOptions.IgnoreCase);

        /// <summary>
        /// Runs every scanner against the same list and seen set: registry keys first, then both
        /// startup folders, packaged apps, scheduled tasks and services. The scanners called below
        /// catch their own errors, so a failing source stops early without affecting the others.
        /// </summary>
        public static List<StartupEntry> CollectEntries()
        {
            var entries = new List<StartupEntry>();
            // Keys are built from a per-source prefix, a location and a name, and compared
            // ignoring case, so a repeat differing only in letter case is also skipped.
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var runKey in RunKeys)
            {
                string keyPath = runKey.Item1;
                string approvedPath = runKey.Item2;
                string source = runKey.Item3;
                foreach (string valueName in RegistryHelper.ListValueNames(keyPath))
                {
                    if (string.IsNullOrEmpty(valueName)) continue;
                    // A null read falls back to the default text so IsExcluded and Classify always
                    // receive a string.
                    string command = RegistryHelper.ReadString(keyPath, valueName) ?? Resources2.Strings.DefaultText();
                    if (IsExcluded(valueName, command)) continue;
                    string seenKey = Resources2.Strings.yz() + keyPath + Resources2.Strings.hS() + valueName;
                    if (!seen.Add(seenKey)) continue;
                    // Only the first byte of the approval value matters: no value or an empty one
                    // counts as enabled, otherwise an even first byte means enabled.
                    // SetEntryEnabled writes 2 for on and 3 for off, so 2 % 2 == 0 reads as
                    // enabled and 3 % 2 == 1 as disabled.
                    byte[] approved = RegistryHelper.ReadBytes(approvedPath, valueName);
                    bool enabled = approved == null || approved.Length == 0 || approved[0] % 2 == 0;
                    var entry = new StartupEntry
                    {
                        Kind = StartupSource.Registry,
                        Name = valueName,
                        Id = valueName,
                        Location = command,
                        Source = source,
                        Origin = keyPath,
                        KeyPath = approvedPath,
                        IsEnabled = enabled
                    };
                    // Classify reads Name, Location and Id, so it must run after the entry is
                    // filled in.
                    Classify(entry);
                    entries.Add(entry);
                }
            }
            // Each startup folder is scanned with its own approval key and source label, the
            // per-user folder before the common one.
            ScanStartupFolder(Environment.GetFolderPath(Environment.SpecialFolder.Startup), Resources2.Strings.ZA(), Resources2.Strings.Za(), entries, seen);
            ScanStartupFolder(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup), Resources2.Strings.ZB(), Resources2.Strings.Zb(), entries, seen);
            ScanPackagedApps(entries, seen);
            ScanScheduledTasks(entries, seen);
            ScanServices(entries, seen);
            // Enabled entries come first because true ranks above false in a descending order;
            // within each group entries that are not high-risk (false) precede high-risk ones, and
            // names ascend last. Example: a disabled item sorts after every enabled item whatever
            // its name.
            return entries.OrderByDescending(x => x.IsEnabled).ThenBy(x => x.IsHighRisk).ThenBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Joins name and path with a separator, lower-cases the result and returns true if it
        /// contains any of five fixed substrings. Null arguments are replaced by default text
        /// first, so either may be null.
        /// </summary>
        private static bool IsExcluded(string name, string path)
        {
            string text = ((name ?? Resources2.Strings.DefaultText()) + Resources2.Strings.go() + (path ?? Resources2.Strings.DefaultText())).ToLowerInvariant();
            return text.Contains(Resources2.Strings.pa()) || text.Contains(Resources2.Strings.ZC()) || text.Contains(Resources2.Strings.Zc())
                || text.Contains(Resources2.Strings.ZD()) || text.Contains(Resources2.Strings.Zd());
        }

        /// <summary>
        /// Lists only the folder's top-level files, not its subfolders. The enable state is read
        /// from approvedPath under the file name with its extension, which also becomes the Id that
        /// SetEntryEnabled writes to, while the shown Name drops the extension. An exception ends
        /// this folder's scan but keeps entries already added.
        /// </summary>
        private static void ScanStartupFolder(string folder, string approvedPath, string source, List<StartupEntry> entries, HashSet<string> seen)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return;
            try
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    string fileName = Path.GetFileName(file);
                    // One fixed file name is always skipped, compared ignoring case.
                    if (string.IsNullOrEmpty(fileName) || fileName.Equals(Resources2.Strings.ZE(), StringComparison.OrdinalIgnoreCase) || IsExcluded(fileName, file)) continue;
                    string seenKey = Resources2.Strings.Ze() + approvedPath + Resources2.Strings.hS() + fileName;
                    if (!seen.Add(seenKey)) continue;
                    byte[] approved = RegistryHelper.ReadBytes(approvedPath, fileName);
                    bool enabled = approved == null || approved.Length == 0 || approved[0] % 2 == 0;
                    var entry = new StartupEntry
                    {
                        Kind = StartupSource.StartupFolder,
                        Name = Path.GetFileNameWithoutExtension(fileName),
                        Id = fileName,
                        Location = file,
                        Source = source,
                        Origin = folder,
                        KeyPath = approvedPath,
                        IsEnabled = enabled
                    };
                    Classify(entry);
                    entries.Add(entry);
                }
            }
            catch { }
        }

        /// <summary>
        /// Walks a per-user registry tree of package keys, each holding one subkey per startup task
        /// with a state value. The nested try blocks mean one unreadable package or task is skipped
        /// without stopping the rest.
        /// </summary>
        private static void ScanPackagedApps(List<StartupEntry> entries, HashSet<string> seen)
        {
            try
            {
                // A missing root key ends the scan with no packaged entries.
                using (RegistryKey root = Registry.CurrentUser.OpenSubKey(Resources2.Strings.ZF()))
                {
                    if (root == null) return;
                    foreach (string packageName in root.GetSubKeyNames())
                    {
                        try
                        {
                            using (RegistryKey packageKey = root.OpenSubKey(packageName))
                            {
                                if (packageKey == null) continue;
                                foreach (string taskId in packageKey.GetSubKeyNames())
                                {
                                    try
                                    {
                                        using (RegistryKey taskKey = packageKey.OpenSubKey(taskId))
                                        {
                                            if (taskKey == null) continue;
                                            object stateValue = taskKey.GetValue(Resources2.Strings.Zf());
                                            // Only state values 1 and 2 are listed, with 2 meaning
                                            // enabled and 1 disabled, matching what
                                            // SetEntryEnabled writes; a missing value, any other
                                            // number, or a value that cannot be converted (caught
                                            // below) hides the task.
                                            if (stateValue == null) continue;
                                            int state = Convert.ToInt32(stateValue);
                                            if (state != 1 && state != 2) continue;
                                            // The family is the package name up to its first
                                            // underscore, e.g. Abc.Notes_1.0_x64 gives Abc.Notes.
                                            string family = packageName.Split('_')[0];
                                            // Families starting with one fixed prefix are skipped
                                            // unless they also match a second pattern, both tests
                                            // ignoring case.
                                            if (family.StartsWith(Resources2.Strings.ZG(), StringComparison.OrdinalIgnoreCase)
                                                && !Regex.IsMatch(family, Resources2.Strings.Zg(), RegexOptions.IgnoreCase)) continue;
                                            if (IsExcluded(family, taskId)) continue;
                                            // The full key path becomes both Id and KeyPath, so
                                            // SetEntryEnabled can write the state value straight
                                            // to it.
                                            string keyPath = Resources2.Strings.ZH() + packageName + Resources2.Strings.LB() + taskId;
                                            if (!seen.Add(Resources2.Strings.Zh() + keyPath)) continue;
                                            string displayName = family;
                                            // The part after the first dot is shown only if that
                                            // dot is neither the first nor the last character:
                                            // Abc.Notes shows Notes, while .Notes or Abc. stays
                                            // whole.
                                            int dot = family.IndexOf('.');
                                            if (dot > 0 && dot < family.Length - 1) displayName = family.Substring(dot + 1);
                                            var entry = new StartupEntry
                                            {
                                                Kind = StartupSource.PackagedApp,
                                                Name = displayName + Resources2.Strings.ZI(),
                                                Id = keyPath,
                                                Location = packageName + Resources2.Strings.et() + taskId,
                                                Source = Resources2.Strings.Zi(),
                                                KeyPath = keyPath,
                                                IsEnabled = state == 2
                                            };
                                            Classify(entry);
                                            entries.Add(entry);
                                        }
                                    }
                                    catch { }
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs one shell command and expects one task per line as state|path|action. The split
        /// stops at three parts, so any further bars stay inside the action, and lines with fewer
        /// than three parts are ignored.
        /// </summary>
        private static void ScanScheduledTasks(List<StartupEntry> entries, HashSet<string> seen)
        {
            try
            {
                string command = Resources2.Strings.ZJ();
                string output = ProcessRunner.RunShellCommand(command, 12000);
                foreach (string line in output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] parts = line.Split(new[] { '|' }, 3);
                    if (parts.Length < 3) continue;
                    string state = parts[0].Trim();
                    string taskPath = parts[1].Trim();
                    string action = parts[2].Trim();
                    // Tasks with an empty path or excluded text are skipped before seen.Add runs,
                    // so skipped tasks are never recorded as seen.
                    if (string.IsNullOrEmpty(taskPath) || IsExcluded(taskPath, action) || !seen.Add(Resources2.Strings.Zj() + taskPath)) continue;
                    // A task counts as enabled unless its state equals one fixed word, ignoring
                    // case; that word is also what SetEntryEnabled logs for a disable.
                    bool enabled = !state.Equals(Resources2.Strings.ZK(), StringComparison.OrdinalIgnoreCase);
                    // Takes the text after the last backslash; with no backslash LastIndexOf gives
                    // -1, so the whole path is used.
                    string taskName = taskPath.Substring(taskPath.LastIndexOf('\\') + 1);
                    string displayName = GetTaskDisplayName(taskName, action);
                    var entry = new StartupEntry
                    {
                        Kind = StartupSource.Task,
                        Name = displayName,
                        Id = taskPath,
                        Location = action,
                        Source = Resources2.Strings.Zk(),
                        IsEnabled = enabled
                    };
                    Classify(entry);
                    entries.Add(entry);
                }
            }
            catch { }
        }

        /// <summary>
        /// Checks run in order and the first hit wins: a keyword test on the lower-cased name plus
        /// action, then four exact task-name matches ignoring case, then more keyword tests.
        /// Without a hit, matches of one pattern are removed from the task name and dashes,
        /// underscores and spaces trimmed from both ends; if nothing is left, the raw task name is
        /// returned.
        /// </summary>
        private static string GetTaskDisplayName(string taskName, string action)
        {
            string text = (taskName + Resources2.Strings.go() + action).ToLowerInvariant();
            if (text.Contains(Resources2.Strings.ZL())) return Resources2.Strings.Zl();
            if (taskName.Equals(Resources2.Strings.ZM(), StringComparison.OrdinalIgnoreCase)) return Resources2.Strings.Zm();
            if (taskName.Equals(Resources2.Strings.ZN(), StringComparison.OrdinalIgnoreCase)) return Resources2.Strings.Zn();
            if (taskName.Equals(Resources2.Strings.ZO(), StringComparison.OrdinalIgnoreCase)) return Resources2.Strings.Zo();
            if (taskName.Equals(Resources2.Strings.ZP(), StringComparison.OrdinalIgnoreCase)) return Resources2.Strings.Zp();
            if (text.Contains(Resources2.Strings.ZQ())) return Resources2.Strings.Zq();
            if (text.Contains(Resources2.Strings.ZR())) return Resources2.Strings.Zr();
            if (text.Contains(Resources2.Strings.ZS()) || text.Contains(Resources2.Strings.Zs())) return Resources2.Strings.ZT();
            string cleaned = Regex.Replace(taskName, Resources2.Strings.Zt(), Resources2.Strings.DefaultText()).Trim('-', '_', ' ');
            return !string.IsNullOrEmpty(cleaned) ? cleaned : taskName;
        }

        /// <summary>
        /// Keeps a service only if it starts automatically or the app changed it before, and of
        /// those only the ones whose path passes the third-party test, unless the app changed them.
        /// So a service the app set away from automatic stays listed, shows as disabled and can be
        /// turned back on.
        /// </summary>
        private static void ScanServices(List<StartupEntry> entries, HashSet<string> seen)
        {
            try
            {
                // SetEntryEnabled stores keys under this prefix when it disables a service and
                // removes them on a successful enable; the first 12 characters are cut off each
                // key and the rest is compared with service names ignoring case.
                List<string> savedKeys = KeyValueStore.FindKeys(Resources2.Strings.ZU());
                var changedByApp = new HashSet<string>(savedKeys.Select(k => k.Substring(12)), StringComparer.OrdinalIgnoreCase);
                using (var searcher = new ManagementObjectSearcher(Resources2.Strings.Zu()))
                using (ManagementObjectCollection services = searcher.Get())
                {
                    // Each management object is disposed once its properties have been read.
                    foreach (ManagementObject service in services) using (service)
                    {
                        // Missing properties fall back to default text, or to the service name for
                        // the display name, so Trim never runs on null.
                        string name = (service[Resources2.Strings.kN()] ?? Resources2.Strings.DefaultText()).ToString().Trim();
                        string displayName = (service[Resources2.Strings.os()] ?? name).ToString().Trim();
                        string startMode = (service[Resources2.Strings.ZV()] ?? Resources2.Strings.DefaultText()).ToString().Trim();
                        string path = (service[Resources2.Strings.Zv()] ?? Resources2.Strings.DefaultText()).ToString().Trim();
                        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(path) || IsExcluded(name, path) || ExcludedServicePattern.IsMatch(name)) continue;
                        // Only one fixed start-mode text counts as automatic, and that flag
                        // becomes the entry's IsEnabled.
                        bool isAuto = startMode.Equals(Resources2.Strings.ZW(), StringComparison.OrdinalIgnoreCase);
                        bool changed = changedByApp.Contains(name);
                        if (!isAuto && !changed) continue;
                        // Third-party means the path matches the first pattern and not the second,
                        // both ignoring case.
                        bool thirdParty = Regex.IsMatch(path, Resources2.Strings.Zw(), RegexOptions.IgnoreCase)
                            && !Regex.IsMatch(path, Resources2.Strings.ZX(), RegexOptions.IgnoreCase);
                        if (!thirdParty && !changed) continue;
                        if (!seen.Add(Resources2.Strings.Zx() + name)) continue;
                        var entry = new StartupEntry
                        {
                            Kind = StartupSource.Service,
                            Name = GetServiceDisplayName(name, displayName, path),
                            Id = name,
                            Location = path,
                            Source = Resources2.Strings.ZY(),
                            IsEnabled = isAuto
                        };
                        Classify(entry);
                        entries.Add(entry);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Three service names get fixed labels. Otherwise the display name, or the service name if
        /// that is empty, has every match of one pattern removed and is trimmed; an empty result
        /// falls back to the unmodified base name.
        /// </summary>
        private static string GetServiceDisplayName(string name, string displayName, string path)
        {
            if (name.Equals(Resources2.Strings.Zy(), StringComparison.OrdinalIgnoreCase)) return Resources2.Strings.ZZ();
            if (name.Equals(Resources2.Strings.Zz(), StringComparison.OrdinalIgnoreCase)) return Resources2.Strings.zA();
            if (name.Equals(Resources2.Strings.za(), StringComparison.OrdinalIgnoreCase)) return Resources2.Strings.zB();
            string baseName = string.IsNullOrEmpty(displayName) ? name : displayName;
            string cleaned = Regex.Replace(baseName, Resources2.Strings.zb(), Resources2.Strings.DefaultText()).Trim();
            return !string.IsNullOrEmpty(cleaned) ? cleaned : baseName;
        }

        /// <summary>
        /// The test is ordinal and case-sensitive, so Classify's keywords match its lower-cased
        /// text only as written; a keyword containing upper-case letters would never match.
        /// </summary>
        private static bool ContainsAny(string text, params string[] words)
        {
            foreach (string word in words)
            {
                if (text.Contains(word)) return true;
            }
            return false;
        }

        /// <summary>
        /// Tests keyword groups in a fixed order against the lower-cased name, location and Id; the
        /// first group that hits sets Category and Recommendation and returns. Only the first group
        /// marks the entry high-risk, so moving another group above it changes which entries get
        /// flagged. With no hit, the fallback category is used and the recommendation depends on
        /// Kind, with one text for services, one for tasks and one for every other kind.
        /// </summary>
        private static void Classify(StartupEntry entry)
        {
            string text = (entry.Name + Resources2.Strings.go() + entry.Location + Resources2.Strings.go() + (entry.Id ?? Resources2.Strings.DefaultText())).ToLowerInvariant();
            if (ContainsAny(text, Resources2.Strings.zC(), Resources2.Strings.yq(), Resources2.Strings.Rg(), Resources2.Strings.zc(), Resources2.Strings.zD()))
            {
                entry.IsHighRisk = true;
                entry.Category = Resources2.Strings.zd();
                entry.Recommendation = Resources2.Strings.zE();
                return;
            }
            // Uses the same two keywords that GetTaskDisplayName checks last.
            if (ContainsAny(text, Resources2.Strings.ZS(), Resources2.Strings.Zs()))
            {
                entry.Category = Resources2.Strings.ze();
                entry.Recommendation = Resources2.Strings.zF();
                return;
            }
            // Its first keyword is the one GetTaskDisplayName tests first.
            if (ContainsAny(text, Resources2.Strings.ZL(), Resources2.Strings.zf(), Resources2.Strings.zG(), Resources2.Strings.zg(), Resources2.Strings.zH()))
            {
                entry.Category = Resources2.Strings.zh();
                entry.Recommendation = Resources2.Strings.zI();
                return;
            }
            if (ContainsAny(text, Resources2.Strings.zi(), Resources2.Strings.zJ(), Resources2.Strings.zj()))
            {
                entry.Category = Resources2.Strings.Hv();
                entry.Recommendation = Resources2.Strings.zK();
                return;
            }
            if (ContainsAny(text, Resources2.Strings.zk(), Resources2.Strings.zL(), Resources2.Strings.zl(), Resources2.Strings.zM(), Resources2.Strings.zm()))
            {
                entry.Category = Resources2.Strings.Hw();
                entry.Recommendation = Resources2.Strings.zN();
                return;
            }
            // Hits on any of three keywords, or on two further keywords that must both be present.
            if (ContainsAny(text, Resources2.Strings.ZQ(), Resources2.Strings.zn(), Resources2.Strings.zO())
                || (text.Contains(Resources2.Strings.zo()) && text.Contains(Resources2.Strings.zP())))
            {
                entry.Category = Resources2.Strings.HX();
                entry.Recommendation = Resources2.Strings.zp();
                return;
            }
            if (ContainsAny(text, Resources2.Strings.zQ(), Resources2.Strings.PR(), Resources2.Strings.PU(), Resources2.Strings.zq(), Resources2.Strings.pr(), Resources2.Strings.zR(), Resources2.Strings.zr()))
            {
                entry.Category = Resources2.Strings.HW();
                entry.Recommendation = Resources2.Strings.zS();
                return;
            }
            if (ContainsAny(text, Resources2.Strings.zs(), Resources2.Strings.Px()))
            {
                entry.Category = Resources2.Strings.zT();
                entry.Recommendation = Resources2.Strings.zt();
                return;
            }
            if (ContainsAny(text, Resources2.Strings.zU(), Resources2.Strings.zu(), Resources2.Strings.zV(), Resources2.Strings.zv()))
            {
                entry.Category = Resources2.Strings.zW();
                entry.Recommendation = Resources2.Strings.zw();
                return;
            }
            if (ContainsAny(text, Resources2.Strings.zX(), Resources2.Strings.zx(), Resources2.Strings.zY(), Resources2.Strings.zy(), Resources2.Strings.zZ(), Resources2.Strings.zz(), Resources2.Strings.aAA()))
            {
                entry.Category = Resources2.Strings.aAa();
                entry.Recommendation = Resources2.Strings.aAB();
                return;
            }
            if (ContainsAny(text, Resources2.Strings.aAb(), Resources2.Strings.aAC(), Resources2.Strings.wK()))
            {
                entry.Category = Resources2.Strings.aAc();
                entry.Recommendation = Resources2.Strings.aAD();
                return;
            }
            entry.Category = Resources2.Strings.aAd();
            entry.Recommendation = entry.Kind == StartupSource.Service ? Resources2.Strings.aAF()
                : entry.Kind == StartupSource.Task ? Resources2.Strings.aAe()
                : Resources2.Strings.aAE();
        }

        /// <summary>
        /// Returns true when the change is applied or, for registry and folder entries, written.
        /// IsEnabled changes only on success; error is set on failed packaged, task and service
        /// changes and stays null on success, on a null entry and on an unknown Kind.
        /// </summary>
        public static bool SetEntryEnabled(StartupEntry entry, bool enable, out string error)
        {
            error = null;
            if (entry == null) return false;

            if (entry.Kind == StartupSource.Registry || entry.Kind == StartupSource.StartupFolder)
            {
                // Writes a 12-byte value whose first byte is 2 for on or 3 for off and the rest
                // zero; the scanners read it back by the parity of that first byte. The write is
                // not read back, so this branch always reports success.
                byte[] state = new byte[12];
                state[0] = (byte)(enable ? 2 : 3);
                // Id holds the value or file name found while scanning; Name is used only when Id
                // is null.
                RegistryHelper.WriteValueWithBackup(entry.KeyPath, entry.Id ?? entry.Name, state, RegistryValueKind.Binary);
                entry.IsEnabled = enable;
                Logger.Write((enable ? Resources2.Strings.uf() : Resources2.Strings.ZK()) + Resources2.Strings.aAf() + entry.Name);
                return true;
            }

            if (entry.Kind == StartupSource.PackagedApp)
            {
                // 2 enables and 1 disables, the two states ScanPackagedApps lists.
                int state = enable ? 2 : 1;
                RegistryHelper.WriteValueWithBackup(entry.Id, Resources2.Strings.Zf(), state, RegistryValueKind.DWord);
                // Success requires the value read back to equal the one written; e.g. writing 1
                // but reading 2 leaves IsEnabled unchanged and sets error.
                long? current = RegistryHelper.ReadLongValue(entry.Id, Resources2.Strings.Zf());
                bool ok = current.HasValue && current.Value == state;
                if (ok) entry.IsEnabled = enable;
                else error = Resources2.Strings.aAG() + entry.Name + Resources2.Strings.Gj();
                Logger.Write((ok ? (enable ? Resources2.Strings.uf() : Resources2.Strings.ZK()) : Resources2.Strings.aAg()) + Resources2.Strings.aAH() + entry.Name);
                return ok;
            }

            if (entry.Kind == StartupSource.Task)
            {
                string taskPath = entry.Id;
                // Splits the path at its last backslash into a folder keeping the trailing
                // backslash and a task name, e.g. \A\B\T gives folder \A\B\ and name T; both get
                // the same text substitution before going into the command. A path without a
                // backslash uses a fixed folder and the whole path as the name.
                int slash = taskPath.LastIndexOf('\\');
                string folder = slash >= 0 ? taskPath.Substring(0, slash + 1).Replace(Resources2.Strings.mk(), Resources2.Strings.mL()) : Resources2.Strings.LB();
                string taskName = slash >= 0 ? taskPath.Substring(slash + 1).Replace(Resources2.Strings.mk(), Resources2.Strings.mL()) : taskPath.Replace(Resources2.Strings.mk(), Resources2.Strings.mL());
                string verb = enable ? Resources2.Strings.aAI() : Resources2.Strings.aAh();
                // Before a disable, a marker for this task path is stored if none exists, so
                // RestoreDisabledEntries can re-enable it later; an enable removes the marker
                // before running anything.
                if (!enable) KeyValueStore.AddIfMissing(Resources2.Strings.aAi() + taskPath, Resources2.Strings.uf());
                else KeyValueStore.Remove(Resources2.Strings.aAi() + taskPath);
                string output = ProcessRunner.RunShellCommand(Resources2.Strings.aAJ() + verb + Resources2.Strings.aAj() + folder + Resources2.Strings.aAK() + taskName
                    + Resources2.Strings.aAk() + folder + Resources2.Strings.aAK() + taskName + Resources2.Strings.aAL(), 10000).Trim();
                // Success is judged only from the command output: an enable needs either of two
                // texts to appear, a disable one text, each found ignoring case.
                bool ok = enable
                    ? output.IndexOf(Resources2.Strings.aAM(), StringComparison.OrdinalIgnoreCase) >= 0 || output.IndexOf(Resources2.Strings.aAm(), StringComparison.OrdinalIgnoreCase) >= 0
                    : output.IndexOf(Resources2.Strings.aAl(), StringComparison.OrdinalIgnoreCase) >= 0;
                // When the output does not show success, a second program runs with the task path
                // and an on or off argument, and success then rests on one text in its output.
                if (!ok)
                {
                    string fallback = ProcessRunner.RunProcess(Resources2.Strings.aAN(), Resources2.Strings.aAn() + taskPath + Resources2.Strings.aAO() + (enable ? Resources2.Strings.aAP() : Resources2.Strings.aAo()), 5000);
                    ok = fallback.IndexOf(Resources2.Strings.aAp(), StringComparison.OrdinalIgnoreCase) >= 0;
                }
                if (ok)
                {
                    entry.IsEnabled = enable;
                    Logger.Write((enable ? Resources2.Strings.uf() : Resources2.Strings.ZK()) + Resources2.Strings.aAQ() + entry.Name + Resources2.Strings.cP() + taskPath + Resources2.Strings.aY());
                    return true;
                }
                // A failed disable drops the marker again so RestoreDisabledEntries will not touch
                // a task this call did not change.
                if (!enable) KeyValueStore.Remove(Resources2.Strings.aAi() + taskPath);
                error = Resources2.Strings.aAq() + entry.Name + Resources2.Strings.aAR();
                // Logs the trimmed output of the first command, not that of the fallback.
                Logger.Write(Resources2.Strings.aAr() + taskPath + Resources2.Strings.aAS() + output);
                return false;
            }

            if (entry.Kind == StartupSource.Service)
            {
                string serviceName = entry.Id;
                string keyPath = Resources2.Strings.aAs() + serviceName;
                // Start value 2 for enable and 3 for disable; success is decided by comparing this
                // with the value read back from keyPath.
                int startValue = enable ? 2 : 3;
                string startMode = enable ? Resources2.Strings.aAt() : Resources2.Strings.aAT();
                // Before a disable, the current value is saved under a marker key, or a fixed text
                // when it cannot be read. AddIfMissing keeps the first saved value, so disabling
                // twice still restores the value from before the first disable.
                if (!enable)
                {
                    long? previous = RegistryHelper.ReadLongValue(keyPath, Resources2.Strings.vs());
                    KeyValueStore.AddIfMissing(Resources2.Strings.ZU() + serviceName, previous.HasValue ? previous.Value.ToString() : Resources2.Strings.WT());
                }
                // The change is first attempted by an external program whose output is not
                // checked; only the registry value read afterwards counts.
                ProcessRunner.RunProcess(Resources2.Strings.uR(), Resources2.Strings.aAU() + serviceName + Resources2.Strings.aAu() + startMode, 5000);
                long? current = RegistryHelper.ReadLongValue(keyPath, Resources2.Strings.vs());
                // If the value still differs, it is written directly; a failed write is ignored
                // and the value is read again to decide the result.
                if (!current.HasValue || current.Value != startValue)
                {
                    try { RegistryHelper.WriteValueWithBackup(keyPath, Resources2.Strings.vs(), startValue, RegistryValueKind.DWord); }
                    catch { }
                    current = RegistryHelper.ReadLongValue(keyPath, Resources2.Strings.vs());
                }
                if (current.HasValue && current.Value == startValue)
                {
                    // A successful enable clears the saved marker, which also stops ScanServices
                    // treating the service as changed by the app.
                    if (enable) KeyValueStore.Remove(Resources2.Strings.ZU() + serviceName);
                    entry.IsEnabled = enable;
                    Logger.Write((enable ? Resources2.Strings.aAv() : Resources2.Strings.aAV()) + entry.Name + Resources2.Strings.cP() + serviceName + Resources2.Strings.aY());
                    return true;
                }
                // A failed disable removes the marker it just stored, so the failed attempt leaves
                // nothing for RestoreDisabledEntries or ScanServices.
                if (!enable) KeyValueStore.Remove(Resources2.Strings.ZU() + serviceName);
                // One service name gets its own error text; the same name also has a fixed label
                // in GetServiceDisplayName.
                error = serviceName.Equals(Resources2.Strings.Zy(), StringComparison.OrdinalIgnoreCase)
                    ? Resources2.Strings.aAW()
                    : entry.Name + Resources2.Strings.aAw();
                Logger.Write(Resources2.Strings.aAX() + serviceName);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Same as the three-argument form but discards both the result and the error text.
        /// </summary>
        public static void SetEntryEnabled(StartupEntry entry, bool enable)
        {
            string error;
            SetEntryEnabled(entry, enable, out error);
        }

        /// <summary>
        /// Undoes the task and service changes recorded by SetEntryEnabled. Keys are copied with
        /// ToList first because each pass removes its key from the store. Each task gets both the
        /// shell command and the second program, with results ignored, and its marker is removed
        /// either way.
        /// </summary>
        public static void RestoreDisabledEntries()
        {
            foreach (string key in KeyValueStore.FindKeys(Resources2.Strings.aAi()).ToList())
            {
                // Cuts the first 13 characters off the stored key and uses the rest as the task
                // path.
                string taskPath = key.Substring(13);
                int slash = taskPath.LastIndexOf('\\');
                string folder = slash >= 0 ? taskPath.Substring(0, slash + 1).Replace(Resources2.Strings.mk(), Resources2.Strings.mL()) : Resources2.Strings.LB();
                string taskName = slash >= 0 ? taskPath.Substring(slash + 1).Replace(Resources2.Strings.mk(), Resources2.Strings.mL()) : taskPath.Replace(Resources2.Strings.mk(), Resources2.Strings.mL());
                ProcessRunner.RunShellCommand(Resources2.Strings.aAx() + folder + Resources2.Strings.aAK() + taskName + Resources2.Strings.aAY(), 6000);
                ProcessRunner.RunProcess(Resources2.Strings.aAN(), Resources2.Strings.aAn() + taskPath + Resources2.Strings.aAy(), 4000);
                KeyValueStore.Remove(key);
            }
            foreach (string key in KeyValueStore.FindKeys(Resources2.Strings.ZU()).ToList())
            {
                string serviceName = key.Substring(12);
                string saved = KeyValueStore.Get(key) ?? Resources2.Strings.WT();
                // The saved text picks the start mode: the fixed text stored when no value could
                // be read, or a missing stored value, maps to the mode an enable uses; one other
                // saved value maps to its own mode; anything else maps to the mode used for
                // disabling.
                string startMode = saved == Resources2.Strings.WT() ? Resources2.Strings.aAt()
                    : saved == Resources2.Strings.aAZ() ? Resources2.Strings.aAz()
                    : Resources2.Strings.aAT();
                ProcessRunner.RunProcess(Resources2.Strings.uR(), Resources2.Strings.aAU() + serviceName + Resources2.Strings.aAu() + startMode, 4000);
                KeyValueStore.Remove(key);
            }
        }

        /// <summary>
        /// Builds two fixed groups, the first flagged temporary and starting with the user's temp
        /// path, the second a set of folders under local app data, the user profile and common app
        /// data, and measures each group's size before returning it.
        /// </summary>
        public static List<CleanupTarget> GetCleanupTargets()
        {
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var targets = new List<CleanupTarget>
            {
                new CleanupTarget
                {
                    Label = Resources2.Strings.aaA(),
                    Description = Resources2.Strings.aaa(),
                    Group = Resources2.Strings.aaB(),
                    IsTemporary = true,
                    Paths = new[] { Path.GetTempPath(), Resources2.Strings.aab() }
                },
                new CleanupTarget
                {
                    Label = Resources2.Strings.aaC(),
                    Description = Resources2.Strings.aac(),
                    Group = Resources2.Strings.aaD(),
                    IsTemporary = false,
                    Paths = new[]
                    {
                        Path.Combine(localAppData, Resources2.Strings.aad()),
                        Path.Combine(localAppData, Resources2.Strings.aaE()),
                        Path.Combine(localAppData, Resources2.Strings.aae()),
                        Path.Combine(localAppData, Resources2.Strings.aaF()),
                        Path.Combine(localAppData, Resources2.Strings.aaf()),
                        Path.Combine(localAppData, Resources2.Strings.aaG()),
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), Resources2.Strings.aag()),
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Resources2.Strings.aaH())
                    }
                }
            };
            foreach (var target in targets)
            {
                target.SizeBytes = MeasurePaths(target.Paths);
            }
            return targets;
        }

        /// <summary>
        /// Sums MeasureFolder over paths that exist; null, empty and missing paths add zero.
        /// </summary>
        private static long MeasurePaths(string[] paths)
        {
            long total = 0L;
            foreach (string path in paths)
            {
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path)) total += MeasureFolder(path);
            }
            return total;
        }

        /// <summary>
        /// Recursively adds file lengths. A file that cannot be read is skipped, and an error
        /// listing a folder stops that folder while keeping what was summed before it.
        /// </summary>
        private static long MeasureFolder(string folder)
        {
            long total = 0L;
            try
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    try { total += new FileInfo(file).Length; }
                    catch { }
                }
                foreach (string sub in Directory.GetDirectories(folder))
                {
                    total += MeasureFolder(sub);
                }
            }
            catch { }
            return total;
        }

        /// <summary>
        /// Empties each existing path of the group and returns the bytes of files actually deleted,
        /// then re-measures so SizeBytes shows what is left; e.g. a 10,000-byte group with 500
        /// bytes of undeletable files returns 9,500 and, with nothing else changing, leaves a size
        /// of 500.
        /// </summary>
        public static long CleanTarget(CleanupTarget target)
        {
            long freed = 0L;
            foreach (string path in target.Paths)
            {
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path)) freed += DeleteFolderContents(path);
            }
            target.SizeBytes = MeasurePaths(target.Paths);
            Logger.Write(Resources2.Strings.aah() + target.Description + Resources2.Strings.aaI() + FormatBytes(freed));
            return freed;
        }

        /// <summary>
        /// Deletes files first, then subfolders bottom-up, and keeps the given folder itself.
        /// Attributes are reset to normal before each delete so read-only files can be removed, and
        /// a file's size counts only after its delete succeeded.
        /// </summary>
        private static long DeleteFolderContents(string folder)
        {
            long freed = 0L;
            try
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    try
                    {
                        long size = new FileInfo(file).Length;
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                        freed += size;
                    }
                    catch { }
                }
                foreach (string sub in Directory.GetDirectories(folder))
                {
                    // Reparse-point folders are not recursed into, so content reached through a
                    // link is not deleted; the non-recursive delete removes an ordinary folder
                    // only once it is empty, and failures are ignored.
                    if ((File.GetAttributes(sub) & FileAttributes.ReparsePoint) == 0) freed += DeleteFolderContents(sub);
                    try { Directory.Delete(sub, false); }
                    catch { }
                }
            }
            catch { }
            return freed;
        }

        /// <summary>
        /// Picks the largest binary unit the value reaches, with thresholds 1024, 1048576 and
        /// 1073741824, and formats the quotient with that unit's format string. Example: 1572864 is
        /// at least 1048576 but below 1073741824, so it shows 1572864 / 1048576 = 1.5 with the
        /// second unit; 1023 stays a plain number.
        /// </summary>
        public static string FormatBytes(long bytes)
        {
            if (bytes >= 1073741824L) return (bytes / 1073741824.0).ToString(Resources2.Strings.FF()) + Resources2.Strings.Fk();
            if (bytes >= 1048576L) return (bytes / 1048576.0).ToString(Resources2.Strings.Z()) + Resources2.Strings.aai();
            if (bytes >= 1024L) return (bytes / 1024d).ToString(Resources2.Strings.aB()) + Resources2.Strings.aaJ();
            return bytes + Resources2.Strings.aaj();
        }
    }
}
