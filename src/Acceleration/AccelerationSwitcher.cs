/*
 * Detects apps and system components whose hardware acceleration or startup behaviour this class
 * can switch. It turns each one on or off by editing brace-delimited or line-based settings files,
 * registry values, startup entries, module file names or a service start value.
 * GetAccelerationTargets scans the machine into AccelerationTarget records. ApplyTargetChange
 * takes one target key, closes the owning process when needed, calls the matching Set or Write
 * helper, relaunches the app and rescans to confirm the new state. Each disable keeps a way back:
 * edited files get a backup copy, registry writes go through RegistryHelper's backup calls,
 * startup entries are saved in KeyValueStore and renamed module files keep their old name minus a
 * suffix. Confirmed changes are recorded in a lock file of keys, which RestoreLockedApps uses to
 * reapply disables and ResetLockedTargets clears before re-enabling everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Data;
using Strings = Resources2.Strings;

namespace Acceleration
{
    /// <summary>
    /// The class holds no mutable static state. Everything it reads or changes lives on disk, in
    /// the registry or in KeyValueStore, so each call sees the machine's current state rather than
    /// anything cached from an earlier call. Most methods catch every exception and report failure
    /// as false, null or an empty result instead of throwing.
    /// </summary>
    public static class AccelerationSwitcher
    {
        private const string Hwa = "// ZENITH_HWA_OFF_START";
        private const string HwaEnd = "// ZENITH_HWA_OFF_END";
        private const string SteamReg = @"HKCU\Software\Valve\Steam";

        /// <summary>
        /// These three folder paths are looked up again on each access rather than cached. Every
        /// settings path in this class is one of them combined with a relative path taken from
        /// Strings.
        /// </summary>
        private static string AppData { get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData); } }
        private static string LocalAppData { get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData); } }
        private static string UserProfile { get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile); } }

        /// <summary>
        /// This text file holds one target key per line for each change ApplyTargetChange
        /// confirmed. ReadLockedApps, WriteLockedApps and SetLocked are the only members here that
        /// read or write it.
        /// </summary>
        private static string LockedFile { get { return StorageLocation.ResolvePath(Strings.LockedAppsFileName()); } }

        /// <summary>
        /// Returns the names of running processes that match an entry of TargetProcessNames,
        /// ignoring case, with each name listed at most once. The stored name is the process's own
        /// spelling, and the duplicate test is List.Contains with its default ordinal comparison. A
        /// failure on one process only skips that process. A failure while listing processes
        /// returns whatever was collected so far.
        /// </summary>
        public static System.Collections.Generic.List<string> GetRunningTargetProcesses()
        {
            System.Collections.Generic.List<string> running = new System.Collections.Generic.List<string>();
            try
            {
                foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcesses())
                {
                    try
                    {
                        foreach (string name in TargetProcessNames)
                        {
                            if (process.ProcessName.Equals(name, System.StringComparison.OrdinalIgnoreCase) && !running.Contains(process.ProcessName)) running.Add(process.ProcessName);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Dispose runs for every enumerated process, matched or not, and any error
                        // from Dispose itself is ignored.
                        try { process.Dispose(); } catch { }
                    }
                }
            }
            catch
            {
            }
            return running;
        }

        /// <summary>
        /// Asks each process named in TargetProcessNames to close its main window and waits up to
        /// 1200 milliseconds for it to exit. If it is still running after that, the process is
        /// killed. The returned count includes each matching process for which WaitForExit
        /// returned, whether or not the kill that followed worked. A process whose WaitForExit
        /// throws goes to the catch block and is not counted.
        /// </summary>
        public static int CloseTargetProcesses()
        {
            int closed = 0;
            try
            {
                foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcesses())
                {
                    try
                    {
                        bool isTarget = false;
                        foreach (string name in TargetProcessNames)
                        {
                            if (process.ProcessName.Equals(name, System.StringComparison.OrdinalIgnoreCase)) { isTarget = true; break; }
                        }
                        // A continue inside the try still runs the finally block, so processes
                        // that do not match are disposed as well.
                        if (!isTarget) continue;
                        try { process.CloseMainWindow(); } catch { }
                        // WaitForExit returns false on timeout, and only then is Kill attempted. A
                        // process that exits within the 1200 ms is left to finish on its own.
                        if (!process.WaitForExit(1200))
                        {
                            try { process.Kill(); } catch { }
                        }
                        closed = closed + 1;
                    }
                    catch
                    {
                    }
                    finally
                    {
                        try { process.Dispose(); } catch { }
                    }
                }
            }
            catch
            {
            }
            // The log line is written only when at least one process was counted.
            if (closed > 0) Logger.Write(Strings.ClosedProcessesPrefix() + closed + Strings.ClosedProcessesSuffix());
            return closed;
        }

        /// <summary>
        /// Loads the lock file into a set that ignores case. Each line is trimmed and blank lines
        /// are skipped, so "Key" and " key " end up as one entry. A missing or unreadable file
        /// gives an empty set, never null, so callers can check Count without a null test.
        /// </summary>
        private static System.Collections.Generic.HashSet<string> ReadLockedApps()
        {
            System.Collections.Generic.HashSet<string> locked = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            try
            {
                if (System.IO.File.Exists(LockedFile))
                {
                    foreach (string line in System.IO.File.ReadAllLines(LockedFile))
                    {
                        string entry = (line ?? Strings.DefaultText()).Trim();
                        if (!string.IsNullOrEmpty(entry)) locked.Add(entry);
                    }
                }
            }
            catch
            {
            }
            return locked;
        }

        /// <summary>
        /// Saves the set sorted by the key string itself, using IdentityKey as the selector. A null
        /// or empty set deletes the file instead of writing an empty one, so ReadLockedApps treats
        /// an absent file and an empty list the same way. Write errors are swallowed, so callers
        /// cannot tell whether the file changed.
        /// </summary>
        private static void WriteLockedApps(System.Collections.Generic.HashSet<string> locked)
        {
            try
            {
                // Deleting the file when the set is empty keeps the file from lingering after the
                // last locked key is removed.
                if (locked == null || locked.Count == 0) { if (System.IO.File.Exists(LockedFile)) System.IO.File.Delete(LockedFile); return; }
                System.IO.File.WriteAllLines(LockedFile, locked.OrderBy(IdentityKey).ToArray());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the whole lock file, adds the key when locked is true or removes it otherwise, and
        /// writes the file back. Because the set ignores case, adding a key that differs from a
        /// stored one only in case leaves the set unchanged.
        /// </summary>
        private static void SetLocked(string key, bool locked)
        {
            System.Collections.Generic.HashSet<string> entries = ReadLockedApps();
            if (locked) entries.Add(key); else entries.Remove(key);
            WriteLockedApps(entries);
        }

        /// <summary>
        /// Re-disables each detected target whose key is in the lock file but whose acceleration
        /// currently reads as on. Returns how many of those ApplyTargetChange reported as
        /// succeeding. Locked keys with no detected target are skipped and stay in the file.
        /// </summary>
        public static int RestoreLockedApps()
        {
            System.Collections.Generic.HashSet<string> locked = ReadLockedApps();
            // An empty lock file returns 0 before the costlier scan of all targets.
            if (locked.Count == 0) return 0;
            int restored = 0;
            try
            {
                System.Collections.Generic.List<AccelerationTarget> targets = GetAccelerationTargets();
                foreach (AccelerationTarget target in targets)
                {
                    // Targets that are already off are skipped. For example, with three locked
                    // keys of which one is already off, at most two changes are attempted.
                    if (locked.Contains(target.Key) && !target.IsAccelerationOff)
                    {
                        // Passing relaunch as true lets ApplyTargetChange restart any app it
                        // closed for the change, and a success also rewrites the key into the lock
                        // file.
                        System.Tuple<bool, string> result = ApplyTargetChange(target.Key, true, true);
                        if (result.Item1) restored = restored + 1;
                    }
                }
            }
            catch { }
            // Only a nonzero restored count is logged.
            if (restored > 0) Logger.Write(Strings.RestoredAppsPrefix() + restored + Strings.RestoredAppsSuffix());
            return restored;
        }

        /// <summary>
        /// Backup files live in the same storage location as the lock file, one per key, so each
        /// key can hold only one backup at a time. SetGpuModuleFiles passes app +
        /// SettingsBackupSuffix as its key, which keeps its backup apart from the one
        /// ApplyTargetChange takes for the same settings file under the bare key.
        /// </summary>
        private static string BackupPath(string key)
        {
            return StorageLocation.ResolvePath(Strings.BackupFilePrefix() + key + Strings.BackupFileExtension());
        }

        /// <summary>
        /// A null or empty name counts as not running, and so does any error from the process
        /// query. Several methods use a false result to skip closing and relaunching.
        /// </summary>
        private static bool IsProcessRunning(string processName)
        {
            if (string.IsNullOrEmpty(processName)) return false;
            try { return System.Diagnostics.Process.GetProcessesByName(processName).Length > 0; }
            catch { return false; }
        }

        /// <summary>
        /// Closes every process with the given name. Returns the executable path of the first
        /// process whose MainModule could be read, so RelaunchApp can use it later. Null means
        /// either nothing was closed or no path could be read. The keys in the first guard are
        /// never closed here, which is why ReapplyAllTargets lists running ones as needing a
        /// restart instead.
        /// </summary>
        private static string CloseAppProcesses(string key, string processName)
        {
            if (string.IsNullOrEmpty(processName)) return null;
            // These seven keys return null before any process lookup, so callers neither close nor
            // relaunch them.
            if (key == Strings.SuiteApp1() || key == Strings.SuiteApp2Key() || key == Strings.SuiteApp3() || key == Strings.ChromiumApp1Key() || key == Strings.ChromiumApp2() || key == Strings.ChromiumApp3() || key == Strings.Firefox()) return null;
            string exePath = null;
            try
            {
                // The same array is used to capture the path, to send the close request and for
                // the final disposal. The kill pass below queries again, so processes that already
                // exited after CloseMainWindow are not part of it.
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(processName);
                // With no matching process the method returns at once, without the two sleeps
                // below.
                if (processes == null || processes.Length == 0) return null;
                foreach (System.Diagnostics.Process process in processes)
                {
                    // Reading MainModule can throw, for example for processes running with higher
                    // rights. Such a process is skipped and the next one is tried, so the path may
                    // come from any instance of the app.
                    try { if (string.IsNullOrEmpty(exePath) && process.MainModule != null) exePath = process.MainModule.FileName; }
                    catch { }
                }
                foreach (System.Diagnostics.Process process in processes)
                {
                    try { process.CloseMainWindow(); } catch { }
                }
                // This 900 ms pause is the grace period after the close request before anything
                // still running is killed. The later 500 ms pause passes before control returns to
                // the caller, which then edits the app's files.
                System.Threading.Thread.Sleep(900);
                foreach (System.Diagnostics.Process remaining in System.Diagnostics.Process.GetProcessesByName(processName))
                {
                    // If HasExited or Kill throws, that process stays running and the loop moves
                    // on. Each re-queried process is disposed in the finally block.
                    try { if (!remaining.HasExited) remaining.Kill(); }
                    catch { }
                    finally
                    {
                        try { remaining.Dispose(); } catch { }
                    }
                }
                foreach (System.Diagnostics.Process process in processes)
                {
                    try { process.Dispose(); } catch { }
                }
                System.Threading.Thread.Sleep(500);
            }
            catch
            {
            }
            return exePath;
        }

        /// <summary>
        /// Restarts an app that CloseAppProcesses closed. For DiscordKey, DiscordSettingsKey,
        /// GpuModulesKey, DiscordPtbKey and DiscordCanaryKey it prefers an updater executable under
        /// LocalAppData in the folder named after the app. If no such updater exists, or for any
        /// other key, it starts the captured exePath, provided that file still exists. Errors are
        /// swallowed, so a failed relaunch leaves the app closed with no message.
        /// </summary>
        private static void RelaunchApp(string key, string exePath)
        {
            // Without a captured path nothing is started, not even the updater for keys that would
            // use one.
            if (string.IsNullOrEmpty(exePath)) return;
            try
            {
                if (key == Strings.DiscordKey() || key == Strings.DiscordSettingsKey() || key == Strings.GpuModulesKey() || key == Strings.DiscordPtbKey() || key == Strings.DiscordCanaryKey())
                {
                    // The first three keys all map to DiscordAppName, and the other two map to
                    // their own app names. That name chooses both the updater folder and the
                    // executable name passed to the updater.
                    string appName = (key == Strings.DiscordKey() || key == Strings.DiscordSettingsKey() || key == Strings.GpuModulesKey()) ? Strings.DiscordAppName() : (key == Strings.DiscordPtbKey() ? Strings.DiscordPtbAppName() : Strings.DiscordCanaryAppName());
                    string startTarget = appName + Strings.ExeSuffix();
                    string updater = System.IO.Path.Combine(LocalAppData, appName + Strings.UpdaterRelativePath());
                    if (System.IO.File.Exists(updater))
                    {
                        // The updater receives Strings.ProcessStartArgument() followed by the
                        // app's exe name, and it runs from its own folder. Once the updater has
                        // started, the captured exePath is not used.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = updater, Arguments = Strings.ProcessStartArgument() + startTarget, WorkingDirectory = System.IO.Path.GetDirectoryName(updater), UseShellExecute = true });
                        return;
                    }
                }
                if (System.IO.File.Exists(exePath)) System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = exePath, WorkingDirectory = System.IO.Path.GetDirectoryName(exePath), UseShellExecute = true });
            }
            catch { }
        }

        /// <summary>
        /// Maps a target key to the process that must be closed before its settings change. Null
        /// means ApplyTargetChange and ReapplyAllTargets close nothing for that key. Some keys
        /// share a process: DiscordKey, DiscordSettingsKey and GpuModulesKey all map to
        /// DiscordAppName, and RegistryClientOverlayKey maps to RegistryClient. EditorKey, the
        /// browser keys, the system, policy, binary-flag and service keys, and StartupAppDKey have
        /// no entry here.
        /// </summary>
        private static string GetProcessName(string key)
        {
            if (key == Strings.DiscordKey() || key == Strings.DiscordSettingsKey() || key == Strings.GpuModulesKey()) return Strings.DiscordAppName();
            if (key == Strings.DiscordPtbKey()) return Strings.DiscordPtbAppName();
            if (key == Strings.DiscordCanaryKey()) return Strings.DiscordCanaryAppName();
            if (key == Strings.SpotifyKey()) return Strings.SpotifyProcess();
            if (key == Strings.RegistryClient() || key == Strings.RegistryClientOverlayKey()) return Strings.RegistryClient();
            if (key == Strings.BattleNetKey()) return Strings.BattleNetProcess();
            if (key == Strings.JsonSettingsApp()) return Strings.JsonSettingsApp();
            if (key == Strings.StartupAppAKey()) return Strings.StartupAppA();
            if (key == Strings.StartupAppBKey()) return Strings.StartupAppB();
            if (key == Strings.StartupAppCKey()) return Strings.StartupAppC();
            if (key == Strings.StartupAppEKey()) return Strings.StartupAppE();
            if (key == Strings.StartupAppFKey()) return Strings.StartupAppF();
            return null;
        }

        /// <summary>
        /// Copies the file to its key's backup path only when no backup exists yet. Repeated
        /// disables therefore keep the oldest copy, taken before the first change, and never
        /// overwrite it with an already edited file. A missing source file or a copy error is
        /// ignored.
        /// </summary>
        private static void BackupFile(string path, string key)
        {
            try
            {
                string backup = BackupPath(key);
                if (!System.IO.File.Exists(backup) && System.IO.File.Exists(path)) System.IO.File.Copy(path, backup, false);
            }
            catch { }
        }

        /// <summary>
        /// Copies the backup over path, creating the folder first if needed, then deletes the
        /// backup so the next disable takes a fresh copy. Returns true only when a backup existed
        /// and both the copy and the delete finished. The enable paths use a false result to fall
        /// back to editing the value in place.
        /// </summary>
        private static bool RestoreBackup(string path, string key)
        {
            try
            {
                string backup = BackupPath(key);
                if (System.IO.File.Exists(backup))
                {
                    string folder = System.IO.Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder)) System.IO.Directory.CreateDirectory(folder);
                    System.IO.File.Copy(backup, path, true);
                    System.IO.File.Delete(backup);
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// True when the file text matches Strings.GpuDisabledPattern(), ignoring case. A missing
        /// or unreadable file reads as not disabled.
        /// </summary>
        private static bool HasGpuDisabledFlag(string path)
        {
            try
            {
                if (!System.IO.File.Exists(path)) return false;
                string text = System.IO.File.ReadAllText(path, System.Text.Encoding.UTF8);
                return System.Text.RegularExpressions.Regex.IsMatch(text, Strings.GpuDisabledPattern(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            catch { return false; }
        }

        /// <summary>
        /// Sets a setting in a brace-delimited settings file to Strings.FalseText() to disable it
        /// or Strings.TrueText() to enable it. Disabling saves a backup first. Enabling first tries
        /// to restore that backup and stops there if the restore works, so the original file takes
        /// precedence over editing. Returns false when the file is missing, has no usable closing
        /// brace, or any IO step fails.
        /// </summary>
        private static bool WriteGpuFlag(string path, string key, bool disable)
        {
            try
            {
                if (!System.IO.File.Exists(path)) return false;
                if (disable) BackupFile(path, key);
                else if (RestoreBackup(path, key)) return true;
                string text = System.IO.File.ReadAllText(path, System.Text.Encoding.UTF8);
                string value = disable ? Strings.FalseText() : Strings.TrueText();
                if (System.Text.RegularExpressions.Regex.IsMatch(text, Strings.GpuSettingPattern(), System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    // Regex.Replace rewrites every match of GpuSettingReplacePattern, not only the
                    // first, and ignores case just as the detection pattern above does.
                    text = System.Text.RegularExpressions.Regex.Replace(text, Strings.GpuSettingReplacePattern(), Strings.MatchGroupPrefix() + value, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    // With no existing setting, the new entry goes before the last closing brace.
                    // For example, if the last '}' is at index 40, head is the first 40 characters
                    // with trailing whitespace removed. The separator, insert prefix, value and
                    // insert suffix are then appended, and everything from that brace onward is
                    // replaced by the insert suffix.
                    int end = text.LastIndexOf('}');
                    // A value of end <= 0 covers both no brace at all (-1) and a brace at index 0,
                    // where there is nothing in front of it to extend.
                    if (end <= 0) return false;
                    string head = text.Substring(0, end).TrimEnd();
                    // A head ending in Strings.OpenBraceText() gets Strings.DefaultText() as its
                    // separator; any other head gets Strings.CommaText().
                    string separator = head.EndsWith(Strings.OpenBraceText()) ? Strings.DefaultText() : Strings.CommaText();
                    text = head + separator + Strings.GpuSettingInsertPrefix() + value + Strings.GpuSettingInsertSuffix();
                }
                // The file is written as UTF-8 without a byte order mark. ReadAllText drops a
                // leading BOM when reading, so a BOM in the original file is not written back.
                System.IO.File.WriteAllText(path, text, Utf8NoBom);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Tests whether a setting already holds the expected boolean. It builds a regex from the
        /// key prefix, the escaped name, the separator and the true or false text, and matches it
        /// ignoring case. Regex.Escape makes characters in the name match literally. A missing or
        /// unreadable file returns false, so an absent file never reads as matching.
        /// </summary>
        private static bool JsonSettingMatches(string path, string name, bool expected)
        {
            try
            {
                if (!System.IO.File.Exists(path)) return false;
                string text = System.IO.File.ReadAllText(path, Utf8NoBom);
                string pattern = Strings.JsonKeyPatternPrefix() + System.Text.RegularExpressions.Regex.Escape(name) + Strings.JsonKeyPatternSeparator() + (expected ? Strings.TrueText() : Strings.FalseText());
                return System.Text.RegularExpressions.Regex.IsMatch(text, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            catch { return false; }
        }

        /// <summary>
        /// Sets one boolean property in a settings file. A missing file is created holding just
        /// that property, but only when create is true, and no backup is taken in that case. An
        /// existing file is backed up first under backupKey and then rebuilt, edited in place or
        /// given the new property after its first '{'. Returns true once the write succeeds, and
        /// false for a missing file without create or for any IO error.
        /// </summary>
        private static bool WriteJsonSetting(string path, string backupKey, string name, bool value, bool create)
        {
            try
            {
                if (!System.IO.File.Exists(path))
                {
                    if (!create) return false;
                    string folder = System.IO.Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder)) System.IO.Directory.CreateDirectory(folder);
                    System.IO.File.WriteAllText(path, Strings.NewJsonPrefix() + name + Strings.JsonKeyValueSeparator() + (value ? Strings.TrueText() : Strings.FalseText()) + Strings.NewJsonSuffix(), Utf8NoBom);
                    return true;
                }
                BackupFile(path, backupKey);
                string text = System.IO.File.ReadAllText(path, Utf8NoBom);
                string valueText = value ? Strings.TrueText() : Strings.FalseText();
                // The match pattern uses the escaped name, while the text written for a new
                // property uses the raw name.
                string pattern = Strings.JsonKeyReplacePrefix() + System.Text.RegularExpressions.Regex.Escape(name) + Strings.JsonKeyReplaceSuffix();
                // A blank file, or one with no '{', is replaced entirely by a new object holding
                // only this property. Its old content survives only in the backup taken just
                // above.
                if (string.IsNullOrWhiteSpace(text) || text.IndexOf('{') < 0)
                {
                    text = Strings.NewJsonPrefix() + name + Strings.JsonKeyValueSeparator() + valueText + Strings.NewJsonSuffix();
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(text, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    text = System.Text.RegularExpressions.Regex.Replace(text, pattern, Strings.MatchGroupPrefix() + valueText, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    // The property goes right after the first '{'. With that brace at index 0, the
                    // new text is the brace, then the property prefix, name, separator and value.
                    // Strings.CommaText() follows unless the remaining text starts with
                    // Strings.CloseBraceText(). Last come the spacing string and the remaining
                    // text with its leading whitespace trimmed.
                    int open = text.IndexOf('{');
                    string rest = text.Substring(open + 1).TrimStart();
                    string separator = rest.StartsWith(Strings.CloseBraceText()) ? Strings.DefaultText() : Strings.CommaText();
                    text = text.Substring(0, open + 1) + Strings.JsonPropertyPrefix() + name + Strings.JsonKeyValueSeparator() + valueText + separator + Strings.JsonPropertySpacing() + rest;
                }
                System.IO.File.WriteAllText(path, text, Utf8NoBom);
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// This preferences file under the roaming AppData folder is treated one setting per line,
        /// not as structured data.
        /// </summary>
        private static string SpotifyPrefsPath { get { return System.IO.Path.Combine(AppData, Strings.SpotifyPrefsRelativePath()); } }

        /// <summary>
        /// Reads as disabled only when some trimmed line equals Strings.SpotifyDisabledLine(),
        /// ignoring case. No such line, a line with another value, a missing file or a read error
        /// all read as enabled.
        /// </summary>
        private static bool IsSpotifyDisabled()
        {
            try
            {
                if (!System.IO.File.Exists(SpotifyPrefsPath)) return false;
                foreach (string line in System.IO.File.ReadAllLines(SpotifyPrefsPath, System.Text.Encoding.UTF8))
                {
                    string trimmed = (line ?? Strings.DefaultText()).Trim();
                    if (string.Equals(trimmed, Strings.SpotifyDisabledLine(), System.StringComparison.OrdinalIgnoreCase)) return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Uses the same steps as WriteGpuFlag: back up before disabling, and try to restore before
        /// enabling. The first line whose trimmed text starts with
        /// Strings.SpotifyAccelerationPrefix() is replaced by the prefix plus the new value. Later
        /// lines with the same prefix are left as they are. When no such line exists, the setting
        /// is appended at the end.
        /// </summary>
        private static bool SetSpotify(bool disable)
        {
            try
            {
                if (!System.IO.File.Exists(SpotifyPrefsPath)) return false;
                if (disable) BackupFile(SpotifyPrefsPath, Strings.SpotifyKey());
                else if (RestoreBackup(SpotifyPrefsPath, Strings.SpotifyKey())) return true;
                System.Collections.Generic.List<string> lines = System.IO.File.ReadAllLines(SpotifyPrefsPath, System.Text.Encoding.UTF8).ToList();
                string setting = Strings.SpotifyAccelerationPrefix() + (disable ? Strings.FalseText() : Strings.TrueText());
                bool replaced = false;
                for (int index = 0; index < lines.Count; index = index + 1)
                {
                    // The trimmed copy is used only for the test. The replacement line is written
                    // without any leading whitespace the original line had, and the loop stops at
                    // the first hit.
                    if ((lines[index] ?? Strings.DefaultText()).Trim().StartsWith(Strings.SpotifyAccelerationPrefix(), System.StringComparison.OrdinalIgnoreCase)) { lines[index] = setting; replaced = true; break; }
                }
                if (!replaced) lines.Add(setting);
                // The write uses Utf8NoBom while the read used Encoding.UTF8, so a leading byte
                // order mark in the original is not written back.
                System.IO.File.WriteAllLines(SpotifyPrefsPath, lines.ToArray(), Utf8NoBom);
                return true;
            }
            catch { return false; }
        }
        private static string BattleNetConfigPath { get { return System.IO.Path.Combine(AppData, Strings.BattleNetConfigRelativePath()); } }

        /// <summary>
        /// Reads as disabled when the whole config text matches Strings.BattleNetDisabledPattern(),
        /// ignoring case. A missing file or read error reads as enabled.
        /// </summary>
        private static bool IsBattleNetDisabled()
        {
            try
            {
                if (!System.IO.File.Exists(BattleNetConfigPath)) return false;
                string text = System.IO.File.ReadAllText(BattleNetConfigPath, System.Text.Encoding.UTF8);
                return System.Text.RegularExpressions.Regex.IsMatch(text, Strings.BattleNetDisabledPattern(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            catch { return false; }
        }

        /// <summary>
        /// Follows WriteGpuFlag's backup and restore-first steps, with
        /// Strings.BattleNetDisabledValue() and Strings.BattleNetEnabledValue() as the two values.
        /// An absent setting is inserted right after the first match of
        /// Strings.BattleNetSectionPattern(), followed by Strings.CommaText(). If that section is
        /// not found the method returns false without writing, but a disable has already made its
        /// backup by then.
        /// </summary>
        private static bool SetBattleNet(bool disable)
        {
            try
            {
                if (!System.IO.File.Exists(BattleNetConfigPath)) return false;
                if (disable) BackupFile(BattleNetConfigPath, Strings.BattleNetKey());
                else if (RestoreBackup(BattleNetConfigPath, Strings.BattleNetKey())) return true;
                string text = System.IO.File.ReadAllText(BattleNetConfigPath, System.Text.Encoding.UTF8);
                string value = disable ? Strings.BattleNetDisabledValue() : Strings.BattleNetEnabledValue();
                if (System.Text.RegularExpressions.Regex.IsMatch(text, Strings.BattleNetSettingPattern(), System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    text = System.Text.RegularExpressions.Regex.Replace(text, Strings.BattleNetReplacePattern(), Strings.MatchGroupPrefix() + value, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                else
                {
                    // This match does not pass IgnoreCase, unlike the other patterns in this
                    // method.
                    System.Text.RegularExpressions.Match section = System.Text.RegularExpressions.Regex.Match(text, Strings.BattleNetSectionPattern());
                    if (!section.Success) return false;
                    // For example, a section match at index 10 with length 15 gives insertAt 25.
                    // The new setting sits between the matched text and whatever followed it.
                    int insertAt = section.Index + section.Length;
                    text = text.Substring(0, insertAt) + Strings.BattleNetSettingPrefix() + value + Strings.CommaText() + text.Substring(insertAt);
                }
                System.IO.File.WriteAllText(BattleNetConfigPath, text, Utf8NoBom);
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// The folder under roaming AppData whose direct subfolders are searched for profiles.
        /// </summary>
        private static string FirefoxProfilesRoot { get { return System.IO.Path.Combine(AppData, Strings.FirefoxProfilesRelativePath()); } }

        /// <summary>
        /// A profile is any direct subfolder of the profiles root that contains the prefs file;
        /// subfolders without it are ignored. A missing root or an enumeration error gives an empty
        /// list.
        /// </summary>
        private static System.Collections.Generic.List<string> GetFirefoxProfiles()
        {
            System.Collections.Generic.List<string> profiles = new System.Collections.Generic.List<string>();
            try
            {
                if (System.IO.Directory.Exists(FirefoxProfilesRoot))
                {
                    foreach (string folder in System.IO.Directory.GetDirectories(FirefoxProfilesRoot))
                    {
                        if (System.IO.File.Exists(System.IO.Path.Combine(folder, Strings.FirefoxPrefsFileName()))) profiles.Add(folder);
                    }
                }
            }
            catch { }
            return profiles;
        }

        /// <summary>
        /// Reads as disabled only when every profile carries Strings.FirefoxDisabledMarker() in its
        /// user file or, failing that, in its prefs file. A profile without the marker, a read
        /// error, or having no profiles at all gives false. Adding one new profile therefore makes
        /// the whole target read as enabled again.
        /// </summary>
        private static bool IsFirefoxDisabled()
        {
            System.Collections.Generic.List<string> profiles = GetFirefoxProfiles();
            if (profiles.Count == 0) return false;
            foreach (string profile in profiles)
            {
                try
                {
                    string userFile = System.IO.Path.Combine(profile, Strings.FirefoxUserFileName());
                    string prefsFile = System.IO.Path.Combine(profile, Strings.FirefoxPrefsFileName());
                    bool found = false;
                    if (System.IO.File.Exists(userFile) && System.IO.File.ReadAllText(userFile).IndexOf(Strings.FirefoxDisabledMarker(), System.StringComparison.OrdinalIgnoreCase) >= 0) found = true;
                    // The prefs file is read only when the user file is missing or lacks the
                    // marker. The search ignores case in both files.
                    if (!found && System.IO.File.Exists(prefsFile) && System.IO.File.ReadAllText(prefsFile).IndexOf(Strings.FirefoxDisabledMarker(), System.StringComparison.OrdinalIgnoreCase) >= 0) found = true;
                    if (!found) return false;
                }
                catch { return false; }
            }
            return true;
        }

        /// <summary>
        /// Handles each profile's user file on its own, with no backup. Any block written earlier
        /// is removed first, so disabling twice leaves one block rather than two. Disabling then
        /// appends Strings.FirefoxDisabledBlock(). Enabling writes the remaining text back, or
        /// deletes the user file when only whitespace is left. Returns true when at least one
        /// profile was handled, and false with no profiles or when every profile failed.
        /// </summary>
        private static bool SetFirefox(bool disable)
        {
            System.Collections.Generic.List<string> profiles = GetFirefoxProfiles();
            if (profiles.Count == 0) return false;
            bool changed = false;
            foreach (string profile in profiles)
            {
                try
                {
                    string userFile = System.IO.Path.Combine(profile, Strings.FirefoxUserFileName());
                    string text = System.IO.File.Exists(userFile) ? System.IO.File.ReadAllText(userFile, System.Text.Encoding.UTF8) : Strings.DefaultText();
                    // Regex.Escape makes the start and end markers literal, while the body and
                    // trailing patterns are used as regular expressions. Every matching block is
                    // replaced by Strings.DefaultText().
                    text = System.Text.RegularExpressions.Regex.Replace(text, System.Text.RegularExpressions.Regex.Escape(Strings.FirefoxBlockStart()) + Strings.FirefoxBlockBodyPattern() + System.Text.RegularExpressions.Regex.Escape(Strings.FirefoxBlockEnd()) + Strings.FirefoxBlockTrailPattern(), Strings.DefaultText());
                    if (disable)
                    {
                        string block = Strings.FirefoxDisabledBlock();
                        // When the text is not empty, its trailing whitespace is trimmed and
                        // Strings.NewLine() is placed before the block.
                        text = (string.IsNullOrEmpty(text) ? Strings.DefaultText() : text.TrimEnd() + Strings.NewLine()) + block;
                        System.IO.File.WriteAllText(userFile, text, Utf8NoBom);
                    }
                    else if (string.IsNullOrWhiteSpace(text))
                    {
                        // The user file is deleted only when nothing but whitespace remains, so a
                        // file that held nothing except the block goes away on enable.
                        if (System.IO.File.Exists(userFile)) System.IO.File.Delete(userFile);
                    }
                    else System.IO.File.WriteAllText(userFile, text, Utf8NoBom);
                    changed = true;
                }
                catch { }
            }
            return changed;
        }

        /// <summary>
        /// Presence here means only that the subkey under HKEY_CURRENT_USER can be opened. Both
        /// targets that use the RegistryClient process rely on this check, and the using block
        /// disposes the opened key.
        /// </summary>
        private static bool HasRegistryClient()
        {
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Strings.RegistryClientSubKey()))
                {
                    return key != null;
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Reads as off only when both values exist and are 0. A missing value reads as enabled.
        /// </summary>
        private static bool IsRegistryClientDisabled()
        {
            System.Nullable<long> first = RegistryHelper.ReadLongValue(Strings.RegistryClientKeyPath(), Strings.RegistryClientValue1());
            System.Nullable<long> second = RegistryHelper.ReadLongValue(Strings.RegistryClientKeyPath(), Strings.RegistryClientValue2());
            return first.HasValue && first.Value == 0 && second.HasValue && second.Value == 0;
        }

        /// <summary>
        /// Disabling writes 0 to both DWORD values through WriteValueWithBackup, and enabling calls
        /// RestoreValue for the same two. Any exception from the helper becomes false.
        /// </summary>
        private static bool SetRegistryClient(bool disable)
        {
            try
            {
                if (disable)
                {
                    RegistryHelper.WriteValueWithBackup(Strings.RegistryClientKeyPath(), Strings.RegistryClientValue1(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.RegistryClientKeyPath(), Strings.RegistryClientValue2(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                }
                else
                {
                    RegistryHelper.RestoreValue(Strings.RegistryClientKeyPath(), Strings.RegistryClientValue1());
                    RegistryHelper.RestoreValue(Strings.RegistryClientKeyPath(), Strings.RegistryClientValue2());
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Reads a string from the OS version key and tests it against Strings.NewerBuildPattern().
        /// A missing value becomes Strings.DefaultText() before matching. Errors give false, so the
        /// older-build checks are the fallback.
        /// </summary>
        private static bool IsNewerOsBuild()
        {
            try
            {
                string build = RegistryHelper.ReadString(Strings.OsVersionKey(), Strings.OsBuildValueName()) ?? Strings.DefaultText();
                return System.Text.RegularExpressions.Regex.IsMatch(build, Strings.NewerBuildPattern(), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            catch { return false; }
        }

        /// <summary>
        /// On builds matching the newer pattern, only SystemValue1 and SystemValue2 need to be 0.
        /// On other builds, SystemValue3 and SystemValue4 must also be 0. SystemValue5,
        /// SystemValue6 and SystemValue7, which SetSystemAcceleration also writes, are not checked.
        /// </summary>
        private static bool IsSystemAccelerationDisabled()
        {
            System.Nullable<long> first = RegistryHelper.ReadLongValue(Strings.SystemKey1(), Strings.SystemValue1());
            System.Nullable<long> second = RegistryHelper.ReadLongValue(Strings.SystemKey2(), Strings.SystemValue2());
            if (IsNewerOsBuild())
            {
                return first.HasValue && first.Value == 0 && second.HasValue && second.Value == 0;
            }
            System.Nullable<long> third = RegistryHelper.ReadLongValue(Strings.SystemKey3(), Strings.SystemValue3());
            System.Nullable<long> fourth = RegistryHelper.ReadLongValue(Strings.SystemKey4(), Strings.SystemValue4());
            return first.HasValue && first.Value == 0 && third.HasValue && third.Value == 0 && fourth.HasValue && fourth.Value == 0 && second.HasValue && second.Value == 0;
        }

        /// <summary>
        /// Disabling writes 0 to SystemValue1, SystemValue5 and SystemValue6 under SystemKey1 and
        /// to SystemValue2 under SystemKey2, and writes 1 to SystemValue7. On builds that do not
        /// match the newer pattern it also writes 0 to SystemValue3 and SystemValue4. The first
        /// exception from RegistryHelper stops the sequence and returns false, possibly after some
        /// values were already written.
        /// </summary>
        private static bool SetSystemAcceleration(bool disable)
        {
            try
            {
                bool newerBuild = IsNewerOsBuild();
                if (disable)
                {
                    RegistryHelper.WriteValueWithBackup(Strings.SystemKey1(), Strings.SystemValue1(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SystemKey1(), Strings.SystemValue5(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SystemKey1(), Strings.SystemValue6(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SystemKey2(), Strings.SystemValue2(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SystemKey2(), Strings.SystemValue7(), 1, Microsoft.Win32.RegistryValueKind.DWord);
                    if (!newerBuild)
                    {
                        RegistryHelper.WriteValueWithBackup(Strings.SystemKey3(), Strings.SystemValue3(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                        RegistryHelper.WriteValueWithBackup(Strings.SystemKey4(), Strings.SystemValue4(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                }
                else
                {
                    RegistryHelper.RestoreValue(Strings.SystemKey1(), Strings.SystemValue1());
                    RegistryHelper.RestoreValue(Strings.SystemKey1(), Strings.SystemValue5());
                    RegistryHelper.RestoreValue(Strings.SystemKey1(), Strings.SystemValue6());
                    // Enabling restores all seven values on every build, including SystemValue3
                    // and SystemValue4 on builds where the disable never wrote them.
                    RegistryHelper.RestoreValue(Strings.SystemKey3(), Strings.SystemValue3());
                    RegistryHelper.RestoreValue(Strings.SystemKey4(), Strings.SystemValue4());
                    RegistryHelper.RestoreValue(Strings.SystemKey2(), Strings.SystemValue2());
                    RegistryHelper.RestoreValue(Strings.SystemKey2(), Strings.SystemValue7());
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// True when any of five file paths exists: per-user or machine-wide paths for SuiteApp1
        /// and SuiteApp2, and a per-user path for SuiteApp3. The individual suite targets in
        /// GetAccelerationTargets also accept SuiteApp1AltPath and SuiteApp3MachinePath, which this
        /// check does not.
        /// </summary>
        private static bool HasSuiteApps()
        {
            return System.IO.File.Exists(System.IO.Path.Combine(LocalAppData, Strings.SuiteApp1RelativePath())) || System.IO.File.Exists(Strings.SuiteApp1MachinePath()) || System.IO.File.Exists(System.IO.Path.Combine(LocalAppData, Strings.SuiteApp2RelativePath())) || System.IO.File.Exists(Strings.SuiteApp2MachinePath()) || System.IO.File.Exists(System.IO.Path.Combine(LocalAppData, Strings.SuiteApp3RelativePath()));
        }

        /// <summary>
        /// Reads as applied only when four of the values SetSuitePolicy writes hold exactly what it
        /// writes. Those are SuitePolicyValue1 = 1 and SuitePolicyValue2 = 2 under SuitePolicyKey1,
        /// and SuitePolicyValue3 = 1 and SuitePolicyValue2 = 2 under SuitePolicyKey2. The other
        /// seven written values, including every value under SuitePolicyKey3, are not checked.
        /// </summary>
        private static bool IsSuitePolicyApplied()
        {
            System.Nullable<long> first = RegistryHelper.ReadLongValue(Strings.SuitePolicyKey1(), Strings.SuitePolicyValue1());
            System.Nullable<long> second = RegistryHelper.ReadLongValue(Strings.SuitePolicyKey1(), Strings.SuitePolicyValue2());
            System.Nullable<long> third = RegistryHelper.ReadLongValue(Strings.SuitePolicyKey2(), Strings.SuitePolicyValue3());
            System.Nullable<long> fourth = RegistryHelper.ReadLongValue(Strings.SuitePolicyKey2(), Strings.SuitePolicyValue2());
            return first.HasValue && first.Value == 1 && second.HasValue && second.Value == 2 && third.HasValue && third.Value == 1 && fourth.HasValue && fourth.Value == 2;
        }

        /// <summary>
        /// Writes eleven DWORD values across three policy keys with backups, including 300 for
        /// SuitePolicyTimeoutValue. Enabling restores the same eleven in the same order. When
        /// adding a value, keep the write list and the restore list in step, or enabling will leave
        /// the new value behind.
        /// </summary>
        private static bool SetSuitePolicy(bool disable)
        {
            try
            {
                if (disable)
                {
                    RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey1(), Strings.SuitePolicyValue1(), 1, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey1(), Strings.SuitePolicyValue2(), 2, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey1(), Strings.SuitePolicyValue4(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey2(), Strings.SuitePolicyValue3(), 1, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey2(), Strings.SuitePolicyTimeoutValue(), 300, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey2(), Strings.SuitePolicyValue2(), 2, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey2(), Strings.SuitePolicyValue5(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey2(), Strings.SuitePolicyValue4(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey3(), Strings.SuitePolicyValue1(), 1, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey3(), Strings.SuitePolicyValue2(), 2, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey3(), Strings.SuitePolicyValue4(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                }
                else
                {
                    RegistryHelper.RestoreValue(Strings.SuitePolicyKey1(), Strings.SuitePolicyValue1());
                    RegistryHelper.RestoreValue(Strings.SuitePolicyKey1(), Strings.SuitePolicyValue2());
                    RegistryHelper.RestoreValue(Strings.SuitePolicyKey1(), Strings.SuitePolicyValue4());
                    RegistryHelper.RestoreValue(Strings.SuitePolicyKey2(), Strings.SuitePolicyValue3());
                    RegistryHelper.RestoreValue(Strings.SuitePolicyKey2(), Strings.SuitePolicyTimeoutValue());
                    RegistryHelper.RestoreValue(Strings.SuitePolicyKey2(), Strings.SuitePolicyValue2());
                    RegistryHelper.RestoreValue(Strings.SuitePolicyKey2(), Strings.SuitePolicyValue5());
                    RegistryHelper.RestoreValue(Strings.SuitePolicyKey2(), Strings.SuitePolicyValue4());
                    RegistryHelper.RestoreValue(Strings.SuitePolicyKey3(), Strings.SuitePolicyValue1());
                    RegistryHelper.RestoreValue(Strings.SuitePolicyKey3(), Strings.SuitePolicyValue2());
                    RegistryHelper.RestoreValue(Strings.SuitePolicyKey3(), Strings.SuitePolicyValue4());
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Reads as off when both overlay values exist and are 0. RegistryClientValue1 and
        /// RegistryClientValue2, which the disable also writes, are not part of this check.
        /// </summary>
        private static bool IsRegistryClientOverlayDisabled()
        {
            System.Nullable<long> first = RegistryHelper.ReadLongValue(Strings.RegistryClientKeyPath(), Strings.RegistryClientOverlayValue1());
            System.Nullable<long> second = RegistryHelper.ReadLongValue(Strings.RegistryClientKeyPath(), Strings.RegistryClientOverlayValue2());
            return first.HasValue && first.Value == 0 && second.HasValue && second.Value == 0;
        }

        /// <summary>
        /// Disabling also zeroes RegistryClientValue1 and RegistryClientValue2 with backups, so
        /// afterwards the RegistryClient target reads as off too. Enabling restores only the two
        /// overlay values.
        /// </summary>
        private static bool SetRegistryClientOverlay(bool disable)
        {
            try
            {
                if (disable)
                {
                    RegistryHelper.WriteValueWithBackup(Strings.RegistryClientKeyPath(), Strings.RegistryClientOverlayValue1(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.RegistryClientKeyPath(), Strings.RegistryClientOverlayValue2(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.RegistryClientKeyPath(), Strings.RegistryClientValue1(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.RegistryClientKeyPath(), Strings.RegistryClientValue2(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                }
                else
                {
                    RegistryHelper.RestoreValue(Strings.RegistryClientKeyPath(), Strings.RegistryClientOverlayValue1());
                    RegistryHelper.RestoreValue(Strings.RegistryClientKeyPath(), Strings.RegistryClientOverlayValue2());
                }
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// This settings file is used by the DiscordSettingsKey target, and
        /// IsDiscordSettingsDisabled needs both DiscordSettingName1 and DiscordSettingName2 to read
        /// false in it.
        /// </summary>
        private static string DiscordStablePath { get { return System.IO.Path.Combine(AppData, Strings.DiscordSettingsRelativePath()); } }

        private static bool IsDiscordSettingsDisabled()
        {
            return JsonSettingMatches(DiscordStablePath, Strings.DiscordSettingName1(), false) && JsonSettingMatches(DiscordStablePath, Strings.DiscordSettingName2(), false);
        }

        /// <summary>
        /// Collects module files under LocalAppData. For each ModuleRoots folder it looks at each
        /// app subfolder matching Strings.AppFolderPattern(), then that subfolder's modules folder.
        /// Inside, each module folder whose name starts with ModulePrefix1 or ModulePrefix2 is
        /// searched through its whole tree for GpuModulePattern1 or GpuModulePattern2. When
        /// disabled is true, both patterns get Strings.DisabledFileSuffix() appended, so the same
        /// walk finds the renamed files instead. An error inside one root or one module folder
        /// skips only that part.
        /// </summary>
        private static System.Collections.Generic.List<string> FindGpuModuleFiles(bool disabled)
        {
            System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();
            string suffix = disabled ? Strings.DisabledFileSuffix() : Strings.DefaultText();
            string[] patterns = new string[] { Strings.GpuModulePattern1() + suffix, Strings.GpuModulePattern2() + suffix };
            foreach (string root in ModuleRoots)
            {
                string rootPath = System.IO.Path.Combine(LocalAppData, root);
                if (!System.IO.Directory.Exists(rootPath)) continue;
                try
                {
                    foreach (string appFolder in System.IO.Directory.GetDirectories(rootPath, Strings.AppFolderPattern()))
                    {
                        string modulesFolder = System.IO.Path.Combine(appFolder, Strings.ModulesFolderName());
                        if (!System.IO.Directory.Exists(modulesFolder)) continue;
                        foreach (string moduleFolder in System.IO.Directory.GetDirectories(modulesFolder))
                        {
                            string moduleName = System.IO.Path.GetFileName(moduleFolder) ?? Strings.DefaultText();
                            // The two prefix tests ignore case, and folders that match neither
                            // prefix are not searched.
                            if (!moduleName.StartsWith(Strings.ModulePrefix1(), System.StringComparison.OrdinalIgnoreCase) && !moduleName.StartsWith(Strings.ModulePrefix2(), System.StringComparison.OrdinalIgnoreCase)) continue;
                            try
                            {
                                foreach (string pattern in patterns)
                                {
                                    // SearchOption.AllDirectories takes in nested subfolders of
                                    // the module folder. A file matching both patterns is added
                                    // once per pattern.
                                    foreach (string file in System.IO.Directory.GetFiles(moduleFolder, pattern, System.IO.SearchOption.AllDirectories)) files.Add(file);
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch { }
            }
            return files;
        }

        /// <summary>
        /// The target counts as present when either active or renamed files exist, so it stays
        /// listed after every file has been disabled.
        /// </summary>
        private static bool HasGpuModuleFiles()
        {
            return FindGpuModuleFiles(false).Count > 0 || FindGpuModuleFiles(true).Count > 0;
        }

        /// <summary>
        /// Reads as disabled only when no active file remains and at least one renamed file exists.
        /// A mix of both reads as enabled.
        /// </summary>
        private static bool AreGpuModuleFilesDisabled()
        {
            System.Collections.Generic.List<string> active = FindGpuModuleFiles(false);
            System.Collections.Generic.List<string> disabled = FindGpuModuleFiles(true);
            return active.Count == 0 && disabled.Count > 0;
        }

        /// <summary>
        /// Renames module files to or from their disabled names, and sets Strings.GpuSettingName()
        /// to match in each SettingsApps settings file. It kills the updater processes and closes
        /// running DiscordPtbKey and DiscordCanaryKey apps before renaming, and relaunches those
        /// apps afterwards. The result comes from a fresh search, not from the rename count. Files
        /// that could not be renamed therefore make the call fail.
        /// </summary>
        private static bool SetGpuModuleFiles(bool disable)
        {
            try
            {
                // Updater processes are killed outright, with no close request, and are not added
                // to the relaunch list.
                foreach (string updater in new string[] { Strings.UpdaterProcess1(), Strings.UpdaterProcess2() })
                {
                    try
                    {
                        foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcessesByName(updater))
                        {
                            try { if (!process.HasExited) process.Kill(); }
                            catch { }
                            finally
                            {
                                try { process.Dispose(); } catch { }
                            }
                        }
                    }
                    catch { }
                }
                System.Collections.Generic.List<System.Tuple<string, string>> relaunches = new System.Collections.Generic.List<System.Tuple<string, string>>();
                // Only these two keys are closed here. The DiscordAppName process is closed by
                // ApplyTargetChange before this method runs, because GetProcessName maps
                // GpuModulesKey to it.
                foreach (string key in new string[] { Strings.DiscordPtbKey(), Strings.DiscordCanaryKey() })
                {
                    string processName = GetProcessName(key);
                    if (!IsProcessRunning(processName)) continue;
                    string exePath = CloseAppProcesses(key, processName);
                    if (!string.IsNullOrEmpty(exePath)) relaunches.Add(System.Tuple.Create(key, exePath));
                }
                int renamed = 0;
                if (disable)
                {
                    // Any file already at the disabled name is deleted first, because File.Move
                    // does not overwrite an existing file.
                    foreach (string file in FindGpuModuleFiles(false))
                    {
                        string target = file + Strings.DisabledFileSuffix();
                        try
                        {
                            if (System.IO.File.Exists(target)) System.IO.File.Delete(target);
                            System.IO.File.Move(file, target);
                            renamed = renamed + 1;
                        }
                        catch (System.Exception ex)
                        {
                            Logger.Write(Strings.DisableModuleFailedPrefix() + System.IO.Path.GetFileName(file) + Strings.ErrorSeparator() + ex.Message);
                        }
                    }
                    foreach (string app in SettingsApps)
                    {
                        string settingsPath = System.IO.Path.Combine(AppData, app + Strings.SettingsFileSuffix());
                        // Because create is false, a settings file that does not exist is not
                        // created. The backup key is app + SettingsBackupSuffix, separate from the
                        // bare key ApplyTargetChange uses for the same file.
                        if (System.IO.File.Exists(settingsPath)) WriteJsonSetting(settingsPath, app + Strings.SettingsBackupSuffix(), Strings.GpuSettingName(), false, false);
                    }
                }
                else
                {
                    foreach (string file in FindGpuModuleFiles(true))
                    {
                        // Restoring cuts Strings.DisabledFileSuffix().Length characters off the
                        // end. For example, with a suffix of 9 characters, a found name of 30
                        // characters becomes its first 21 characters.
                        string original = file.Substring(0, file.Length - Strings.DisabledFileSuffix().Length);
                        try
                        {
                            if (System.IO.File.Exists(original)) System.IO.File.Delete(original);
                            System.IO.File.Move(file, original);
                            renamed = renamed + 1;
                        }
                        catch (System.Exception ex)
                        {
                            Logger.Write(Strings.RestoreModuleFailedPrefix() + System.IO.Path.GetFileName(file) + Strings.ErrorSeparator() + ex.Message);
                        }
                    }
                    foreach (string app in SettingsApps)
                    {
                        string settingsPath = System.IO.Path.Combine(AppData, app + Strings.SettingsFileSuffix());
                        if (System.IO.File.Exists(settingsPath)) WriteJsonSetting(settingsPath, app + Strings.SettingsBackupSuffix(), Strings.GpuSettingName(), true, false);
                    }
                }
                // Relaunching waits until all renames and settings writes are done.
                foreach (System.Tuple<string, string> relaunch in relaunches)
                {
                    RelaunchApp(relaunch.Item1, relaunch.Item2);
                }
                // Disabling succeeds when no active file remains and at least one renamed file
                // exists. Enabling succeeds when the search for renamed files comes back empty.
                return disable ? AreGpuModuleFilesDisabled() : FindGpuModuleFiles(true).Count == 0 && renamed >= 0;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// The policy target counts as present if either the registry key exists or the folder
        /// under LocalAppData does.
        /// </summary>
        private static bool HasPolicyApp()
        {
            return RegistryHelper.KeyExists(Strings.PolicyAppKey()) || System.IO.Directory.Exists(System.IO.Path.Combine(LocalAppData, Strings.PolicyAppFolder()));
        }

        /// <summary>
        /// A missing PolicyValue1 counts as off, the same as 0. PolicyValue2 and PolicyValue3 must
        /// exist and be 0. PolicyValue4, which the disable sets to 1, is not checked.
        /// </summary>
        private static bool IsPolicyAppDisabled()
        {
            System.Nullable<long> first = RegistryHelper.ReadLongValue(Strings.PolicyKey1(), Strings.PolicyValue1());
            System.Nullable<long> second = RegistryHelper.ReadLongValue(Strings.PolicyKey2(), Strings.PolicyValue2());
            System.Nullable<long> third = RegistryHelper.ReadLongValue(Strings.PolicyKey3(), Strings.PolicyValue3());
            bool firstOff = !first.HasValue || first.Value == 0;
            return firstOff && second.HasValue && second.Value == 0 && third.HasValue && third.Value == 0;
        }

        /// <summary>
        /// Disabling writes 0, 0, 0 and 1 to the four policy values with backups, and enabling
        /// restores the same four. An exception partway through returns false after the earlier
        /// writes.
        /// </summary>
        private static bool SetPolicyApp(bool disable)
        {
            try
            {
                if (disable)
                {
                    RegistryHelper.WriteValueWithBackup(Strings.PolicyKey1(), Strings.PolicyValue1(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.PolicyKey2(), Strings.PolicyValue2(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.PolicyKey3(), Strings.PolicyValue3(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.PolicyKey4(), Strings.PolicyValue4(), 1, Microsoft.Win32.RegistryValueKind.DWord);
                }
                else
                {
                    RegistryHelper.RestoreValue(Strings.PolicyKey1(), Strings.PolicyValue1());
                    RegistryHelper.RestoreValue(Strings.PolicyKey2(), Strings.PolicyValue2());
                    RegistryHelper.RestoreValue(Strings.PolicyKey3(), Strings.PolicyValue3());
                    RegistryHelper.RestoreValue(Strings.PolicyKey4(), Strings.PolicyValue4());
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Present when either of two LocalAppData folders or either of two registry keys exists.
        /// </summary>
        private static bool HasBinaryFlagApp()
        {
            return System.IO.Directory.Exists(System.IO.Path.Combine(LocalAppData, Strings.BinaryFlagAppFolder1())) || System.IO.Directory.Exists(System.IO.Path.Combine(LocalAppData, Strings.BinaryFlagAppFolder2())) || RegistryHelper.KeyExists(Strings.BinaryFlagKey1()) || RegistryHelper.KeyExists(Strings.BinaryFlagKey2());
        }

        /// <summary>
        /// Treats a registry value as zero in two forms. One is binary data of at least four bytes
        /// whose first four bytes are 0, as SetBinaryFlagApp writes it. The other is a value that
        /// ReadLongValue reads as 0. Bytes after the fourth are not examined, and binary data
        /// shorter than four bytes falls through to ReadLongValue.
        /// </summary>
        private static bool IsZeroValue(string key, string name)
        {
            byte[] bytes = RegistryHelper.ReadValue(key, name) as byte[];
            if (bytes != null && bytes.Length >= 4)
            {
                return bytes[0] == 0 && bytes[1] == 0 && bytes[2] == 0 && bytes[3] == 0;
            }
            System.Nullable<long> number = RegistryHelper.ReadLongValue(key, name);
            return number.HasValue && number.Value == 0;
        }

        /// <summary>
        /// Reads as off only when BinaryFlagEnabledValue1 or BinaryFlagEnabledValue2 equals 1 and
        /// BinaryFlagValue1 is zero. BinaryFlagValue2 and BinaryFlagValue3 are not checked.
        /// </summary>
        private static bool IsBinaryFlagAppDisabled()
        {
            System.Nullable<long> first = RegistryHelper.ReadLongValue(Strings.BinaryFlagKey1(), Strings.BinaryFlagEnabledValue1());
            System.Nullable<long> second = RegistryHelper.ReadLongValue(Strings.BinaryFlagKey2(), Strings.BinaryFlagEnabledValue2());
            bool zero = IsZeroValue(Strings.BinaryFlagKey1(), Strings.BinaryFlagValue1());
            // Because && binds tighter than ||, this reads as "first is 1, or second is 1", and
            // the zero test is returned in either case.
            if (first.HasValue && first.Value == 1 || second.HasValue && second.Value == 1) return zero;
            return false;
        }

        /// <summary>
        /// Disabling writes zero byte arrays as binary values, sets the two enabled values to 1 and
        /// sets PolicyValue3 under BinaryFlagKey3 to 0, all with backups. It then kills the three
        /// listed processes outright without asking them to close. Enabling restores the six values
        /// and starts nothing.
        /// </summary>
        private static bool SetBinaryFlagApp(bool disable)
        {
            try
            {
                if (disable)
                {
                    // A new byte[4] holds four zero bytes, and the same array is passed to every
                    // binary write.
                    byte[] zero = new byte[4];
                    RegistryHelper.WriteValueWithBackup(Strings.BinaryFlagKey1(), Strings.BinaryFlagValue1(), zero, Microsoft.Win32.RegistryValueKind.Binary);
                    RegistryHelper.WriteValueWithBackup(Strings.BinaryFlagKey1(), Strings.BinaryFlagValue2(), zero, Microsoft.Win32.RegistryValueKind.Binary);
                    // BinaryFlagValue3 is written only if it already exists, so disabling never
                    // creates it. Enabling still calls RestoreValue for it.
                    if (RegistryHelper.ReadValue(Strings.BinaryFlagKey1(), Strings.BinaryFlagValue3()) != null) RegistryHelper.WriteValueWithBackup(Strings.BinaryFlagKey1(), Strings.BinaryFlagValue3(), zero, Microsoft.Win32.RegistryValueKind.Binary);
                    RegistryHelper.WriteValueWithBackup(Strings.BinaryFlagKey1(), Strings.BinaryFlagEnabledValue1(), 1, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.BinaryFlagKey2(), Strings.BinaryFlagEnabledValue2(), 1, Microsoft.Win32.RegistryValueKind.DWord);
                    RegistryHelper.WriteValueWithBackup(Strings.BinaryFlagKey3(), Strings.PolicyValue3(), 0, Microsoft.Win32.RegistryValueKind.DWord);
                    string[] processNames = new string[] { Strings.BinaryFlagProcess1(), Strings.BinaryFlagProcess2(), Strings.BinaryFlagProcess3() };
                    foreach (string processName in processNames)
                    {
                        try
                        {
                            foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcessesByName(processName))
                            {
                                try { process.Kill(); }
                                catch { }
                                finally
                                {
                                    try { process.Dispose(); } catch { }
                                }
                            }
                        }
                        catch { }
                    }
                }
                else
                {
                    RegistryHelper.RestoreValue(Strings.BinaryFlagKey1(), Strings.BinaryFlagValue1());
                    RegistryHelper.RestoreValue(Strings.BinaryFlagKey1(), Strings.BinaryFlagValue2());
                    RegistryHelper.RestoreValue(Strings.BinaryFlagKey1(), Strings.BinaryFlagValue3());
                    RegistryHelper.RestoreValue(Strings.BinaryFlagKey1(), Strings.BinaryFlagEnabledValue1());
                    RegistryHelper.RestoreValue(Strings.BinaryFlagKey2(), Strings.BinaryFlagEnabledValue2());
                    RegistryHelper.RestoreValue(Strings.BinaryFlagKey3(), Strings.PolicyValue3());
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Both settings share one backup key. BackupFile keeps the first copy, so the backup holds
        /// the file as it was before the first of the two writes. Enabling edits the values in
        /// place rather than restoring that backup. The two WriteJsonSetting results are not
        /// checked; ApplyTargetChange decides the outcome from its rescan.
        /// </summary>
        private static bool SetDiscordSettings(bool disable)
        {
            try
            {
                if (!System.IO.File.Exists(DiscordStablePath)) return false;
                if (disable)
                {
                    WriteJsonSetting(DiscordStablePath, Strings.DiscordSettingsBackupKey(), Strings.DiscordSettingName1(), false, false);
                    WriteJsonSetting(DiscordStablePath, Strings.DiscordSettingsBackupKey(), Strings.DiscordSettingName2(), false, false);
                }
                else
                {
                    WriteJsonSetting(DiscordStablePath, Strings.DiscordSettingsBackupKey(), Strings.DiscordSettingName1(), true, false);
                    WriteJsonSetting(DiscordStablePath, Strings.DiscordSettingsBackupKey(), Strings.DiscordSettingName2(), true, false);
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Scans the machine and returns one AccelerationTarget for each detected item, in a fixed
        /// order. The order is the DiscordKey, DiscordPtbKey and DiscordCanaryKey apps, the three
        /// suite apps, three Chromium-keyed apps and the Firefox profiles, then the remaining apps,
        /// the system target and the policy, module, startup and service targets. Each record holds
        /// its current off state and whether its process was running at scan time.
        /// ApplyTargetChange rescans after every change, and each scan reads many files, registry
        /// values and process lists.
        /// </summary>
        public static System.Collections.Generic.List<AccelerationTarget> GetAccelerationTargets()
        {
            System.Collections.Generic.List<AccelerationTarget> targets = new System.Collections.Generic.List<AccelerationTarget>();
            // The tuple fields are Item1 key, Item2 display name, Item3 group, Item4 process name
            // and Item5 settings file path.
            System.Tuple<string, string, string, string, string>[] discordApps = new System.Tuple<string, string, string, string, string>[]
            {
                System.Tuple.Create(Strings.DiscordKey(), Strings.DiscordAppName(), Strings.AppGroup(), Strings.DiscordAppName(), System.IO.Path.Combine(AppData, Strings.DiscordSettingsRelativePath())),
                System.Tuple.Create(Strings.DiscordPtbKey(), Strings.DiscordPtbDisplayName(), Strings.AppGroup(), Strings.DiscordPtbAppName(), System.IO.Path.Combine(AppData, Strings.DiscordPtbSettingsRelativePath())),
                System.Tuple.Create(Strings.DiscordCanaryKey(), Strings.DiscordCanaryDisplayName(), Strings.AppGroup(), Strings.DiscordCanaryAppName(), System.IO.Path.Combine(AppData, Strings.DiscordCanarySettingsRelativePath()))
            };
            foreach (System.Tuple<string, string, string, string, string> item in discordApps)
            {
                string folder = System.IO.Path.GetDirectoryName(item.Item5);
                // A target is listed when its settings file exists or at least its folder does. An
                // app that has not yet written its settings still appears, and it reads as on.
                if (System.IO.File.Exists(item.Item5) || (!string.IsNullOrEmpty(folder) && System.IO.Directory.Exists(folder)))
                {
                    // Off means DiscordGpuSettingName is false in the settings file, which is the
                    // same name ApplyTargetChange writes for these keys.
                    targets.Add(new AccelerationTarget { Key = item.Item1, DisplayName = item.Item2, Group = item.Item3, ProcessName = item.Item4, Notes = Strings.DiscordNotes(), IsEnabled = true, IsAccelerationOff = JsonSettingMatches(item.Item5, Strings.DiscordGpuSettingName(), false), IsRunning = IsProcessRunning(item.Item4) });
                }
            }
            string suiteApp1Path = System.IO.Path.Combine(LocalAppData, Strings.SuiteApp1RelativePath());
            if (System.IO.File.Exists(suiteApp1Path) || System.IO.File.Exists(Strings.SuiteApp1MachinePath()) || System.IO.File.Exists(Strings.SuiteApp1AltPath()))
            {
                System.Nullable<long> value = RegistryHelper.ReadLongValue(Strings.SuitePolicyKey1(), Strings.SuiteGpuValueName());
                // Either the policy value being 0 or the flag in the per-user file counts as off.
                // These are the two places ApplyTargetChange writes for this key.
                bool disabled = (value.HasValue && value.Value == 0) || HasGpuDisabledFlag(suiteApp1Path);
                targets.Add(new AccelerationTarget { Key = Strings.SuiteApp1(), DisplayName = Strings.SuiteApp1DisplayName(), Group = Strings.BrowserGroup(), ProcessName = Strings.SuiteApp1(), Notes = Strings.SuiteApp1Notes(), IsEnabled = true, IsAccelerationOff = disabled, IsRunning = IsProcessRunning(Strings.SuiteApp1()) });
            }
            string suiteApp2Path = System.IO.Path.Combine(LocalAppData, Strings.SuiteApp2RelativePath());
            if (System.IO.File.Exists(suiteApp2Path) || System.IO.File.Exists(Strings.SuiteApp2MachinePath()))
            {
                System.Nullable<long> value = RegistryHelper.ReadLongValue(Strings.SuitePolicyKey2(), Strings.SuiteGpuValueName());
                bool disabled = (value.HasValue && value.Value == 0) || HasGpuDisabledFlag(suiteApp2Path);
                targets.Add(new AccelerationTarget { Key = Strings.SuiteApp2Key(), DisplayName = Strings.SuiteApp2DisplayName(), Group = Strings.BrowserGroup(), ProcessName = Strings.SuiteApp2(), Notes = Strings.SuiteApp2Notes(), IsEnabled = true, IsAccelerationOff = disabled, IsRunning = IsProcessRunning(Strings.SuiteApp2()) });
            }
            string suiteApp3Path = System.IO.Path.Combine(LocalAppData, Strings.SuiteApp3RelativePath());
            if (System.IO.File.Exists(suiteApp3Path) || System.IO.File.Exists(Strings.SuiteApp3MachinePath()))
            {
                System.Nullable<long> value = RegistryHelper.ReadLongValue(Strings.SuitePolicyKey3(), Strings.SuiteGpuValueName());
                bool disabled = (value.HasValue && value.Value == 0) || HasGpuDisabledFlag(suiteApp3Path);
                targets.Add(new AccelerationTarget { Key = Strings.SuiteApp3(), DisplayName = Strings.SuiteApp3DisplayName(), Group = Strings.BrowserGroup(), ProcessName = Strings.SuiteApp3(), Notes = Strings.SuiteApp3Notes(), IsEnabled = true, IsAccelerationOff = disabled, IsRunning = IsProcessRunning(Strings.SuiteApp3()) });
            }
            string chromiumApp1Path = System.IO.Path.Combine(AppData, Strings.ChromiumApp1RelativePath());
            if (System.IO.File.Exists(chromiumApp1Path))
            {
                // The ChromiumApp1Key target uses ChromiumApp2's process name for its running
                // check.
                targets.Add(new AccelerationTarget { Key = Strings.ChromiumApp1Key(), DisplayName = Strings.ChromiumApp1DisplayName(), Group = Strings.BrowserGroup(), ProcessName = Strings.ChromiumApp2(), Notes = Strings.ChromiumApp1Notes(), IsEnabled = true, IsAccelerationOff = HasGpuDisabledFlag(chromiumApp1Path), IsRunning = IsProcessRunning(Strings.ChromiumApp2()) });
            }
            string chromiumApp2Path = System.IO.Path.Combine(AppData, Strings.ChromiumApp2RelativePath());
            if (System.IO.File.Exists(chromiumApp2Path))
            {
                targets.Add(new AccelerationTarget { Key = Strings.ChromiumApp2(), DisplayName = Strings.ChromiumApp2DisplayName(), Group = Strings.BrowserGroup(), ProcessName = Strings.ChromiumApp2(), Notes = Strings.ChromiumApp2Notes(), IsEnabled = true, IsAccelerationOff = HasGpuDisabledFlag(chromiumApp2Path), IsRunning = IsProcessRunning(Strings.ChromiumApp2()) });
            }
            string chromiumApp3Path = System.IO.Path.Combine(LocalAppData, Strings.ChromiumApp3RelativePath());
            if (System.IO.File.Exists(chromiumApp3Path))
            {
                targets.Add(new AccelerationTarget { Key = Strings.ChromiumApp3(), DisplayName = Strings.ChromiumApp3DisplayName(), Group = Strings.BrowserGroup(), ProcessName = Strings.ChromiumApp3(), Notes = Strings.ChromiumApp3Notes(), IsEnabled = true, IsAccelerationOff = HasGpuDisabledFlag(chromiumApp3Path), IsRunning = IsProcessRunning(Strings.ChromiumApp3()) });
            }
            // The Firefox target appears only while at least one profile folder holds the prefs
            // file.
            if (GetFirefoxProfiles().Count > 0)
            {
                targets.Add(new AccelerationTarget { Key = Strings.Firefox(), DisplayName = Strings.FirefoxDisplayName(), Group = Strings.BrowserGroup(), ProcessName = Strings.Firefox(), Notes = Strings.FirefoxNotes(), IsEnabled = true, IsAccelerationOff = IsFirefoxDisabled(), IsRunning = IsProcessRunning(Strings.Firefox()) });
            }
            if (System.IO.File.Exists(SpotifyPrefsPath))
            {
                targets.Add(new AccelerationTarget { Key = Strings.SpotifyKey(), DisplayName = Strings.SpotifyProcess(), Group = Strings.MediaGroup(), ProcessName = Strings.SpotifyProcess(), Notes = Strings.SpotifyNotes(), IsEnabled = true, IsAccelerationOff = IsSpotifyDisabled(), IsRunning = IsProcessRunning(Strings.SpotifyProcess()) });
            }
            if (HasRegistryClient())
            {
                targets.Add(new AccelerationTarget { Key = Strings.RegistryClient(), DisplayName = Strings.RegistryClientDisplayName(), Group = Strings.LauncherGroup(), ProcessName = Strings.RegistryClient(), Notes = Strings.RegistryClientNotes(), IsEnabled = true, IsAccelerationOff = IsRegistryClientDisabled(), IsRunning = IsProcessRunning(Strings.RegistryClient()) });
            }
            if (System.IO.File.Exists(BattleNetConfigPath))
            {
                targets.Add(new AccelerationTarget { Key = Strings.BattleNetKey(), DisplayName = Strings.BattleNetDisplayName(), Group = Strings.LauncherGroup(), ProcessName = Strings.BattleNetProcess(), Notes = Strings.BattleNetNotes(), IsEnabled = true, IsAccelerationOff = IsBattleNetDisabled(), IsRunning = IsProcessRunning(Strings.BattleNetProcess()) });
            }
            string editorPath = System.IO.Path.Combine(UserProfile, Strings.EditorSettingsRelativePath());
            if (System.IO.File.Exists(editorPath))
            {
                // This target's setting has the opposite sense: off means the setting is true, and
                // ApplyTargetChange writes true to disable it.
                targets.Add(new AccelerationTarget { Key = Strings.EditorKey(), DisplayName = Strings.EditorDisplayName(), Group = Strings.EditorGroup(), ProcessName = Strings.EditorProcess(), Notes = Strings.EditorNotes(), IsEnabled = true, IsAccelerationOff = JsonSettingMatches(editorPath, Strings.EditorSettingName(), true), IsRunning = IsProcessRunning(Strings.EditorProcess()) });
            }
            string jsonAppPath = System.IO.Path.Combine(AppData, Strings.JsonSettingsAppRelativePath());
            if (System.IO.File.Exists(jsonAppPath))
            {
                targets.Add(new AccelerationTarget { Key = Strings.JsonSettingsApp(), DisplayName = Strings.JsonSettingsAppDisplayName(), Group = Strings.AppGroup(), ProcessName = Strings.JsonSettingsApp(), Notes = Strings.JsonSettingsAppNotes(), IsEnabled = true, IsAccelerationOff = JsonSettingMatches(jsonAppPath, Strings.JsonSettingsAppSettingName(), false), IsRunning = IsProcessRunning(Strings.JsonSettingsApp()) });
            }
            // The system target is added unconditionally, so the returned list is never empty.
            targets.Add(new AccelerationTarget { Key = Strings.SystemAccelerationKey(), DisplayName = Strings.SystemAccelerationDisplayName(), Group = Strings.SystemGroup(), ProcessName = Strings.SystemAccelerationProcess(), Notes = Strings.SystemAccelerationNotes(), IsEnabled = true, IsAccelerationOff = IsSystemAccelerationDisabled(), IsRunning = IsProcessRunning(Strings.SystemAccelerationProcess()) });
            if (HasSuiteApps())
            {
                // IsRunning is true when any of the three suite processes is running.
                targets.Add(new AccelerationTarget { Key = Strings.SuitePolicyTargetKey(), DisplayName = Strings.SuitePolicyDisplayName(), Group = Strings.BrowserGroup(), ProcessName = Strings.SuiteApp1(), Notes = Strings.SuitePolicyNotes(), IsEnabled = true, IsAccelerationOff = IsSuitePolicyApplied(), IsRunning = IsProcessRunning(Strings.SuiteApp1()) || IsProcessRunning(Strings.SuiteApp2()) || IsProcessRunning(Strings.SuiteApp3()) });
            }
            if (HasRegistryClient())
            {
                targets.Add(new AccelerationTarget { Key = Strings.RegistryClientOverlayKey(), DisplayName = Strings.RegistryClientOverlayDisplayName(), Group = Strings.SystemGroup(), ProcessName = Strings.RegistryClient(), Notes = Strings.RegistryClientOverlayNotes(), IsEnabled = true, IsAccelerationOff = IsRegistryClientOverlayDisabled(), IsRunning = IsProcessRunning(Strings.RegistryClient()) });
            }
            if (System.IO.File.Exists(DiscordStablePath))
            {
                targets.Add(new AccelerationTarget { Key = Strings.DiscordSettingsKey(), DisplayName = Strings.DiscordSettingsDisplayName(), Group = Strings.AppGroup(), ProcessName = Strings.DiscordAppName(), Notes = Strings.DiscordSettingsNotes(), IsEnabled = true, IsAccelerationOff = IsDiscordSettingsDisabled(), IsRunning = IsProcessRunning(Strings.DiscordAppName()) });
            }
            if (HasGpuModuleFiles())
            {
                // The module target's running check looks at all three app process names.
                targets.Add(new AccelerationTarget { Key = Strings.GpuModulesKey(), DisplayName = Strings.GpuModulesDisplayName(), Group = Strings.SystemGroup(), ProcessName = Strings.DiscordAppName(), Notes = Strings.GpuModulesNotes(), IsEnabled = true, IsAccelerationOff = AreGpuModuleFilesDisabled(), IsRunning = IsProcessRunning(Strings.DiscordAppName()) || IsProcessRunning(Strings.DiscordPtbAppName()) || IsProcessRunning(Strings.DiscordCanaryAppName()) });
            }
            if (HasPolicyApp())
            {
                targets.Add(new AccelerationTarget { Key = Strings.PolicyAppTargetKey(), DisplayName = Strings.PolicyAppDisplayName(), Group = Strings.SystemGroup(), ProcessName = Strings.PolicyAppProcess(), Notes = Strings.PolicyAppNotes(), IsEnabled = true, IsAccelerationOff = IsPolicyAppDisabled(), IsRunning = IsProcessRunning(Strings.PolicyAppProcess()) });
            }
            if (HasBinaryFlagApp())
            {
                targets.Add(new AccelerationTarget { Key = Strings.BinaryFlagAppKey(), DisplayName = Strings.BinaryFlagAppDisplayName(), Group = Strings.SystemGroup(), ProcessName = Strings.BinaryFlagProcess1(), Notes = Strings.BinaryFlagAppNotes(), IsEnabled = true, IsAccelerationOff = IsBinaryFlagAppDisabled(), IsRunning = IsProcessRunning(Strings.BinaryFlagProcess1()) || IsProcessRunning(Strings.BinaryFlagProcess2()) });
            }
            // Startup-backed targets read as off when no startup value mentions their name, as
            // tested by IsAbsentFromStartup.
            if (HasStartupAppA())
            {
                targets.Add(new AccelerationTarget { Key = Strings.StartupAppAKey(), DisplayName = Strings.StartupAppADisplayName(), Group = Strings.SystemGroup(), ProcessName = Strings.StartupAppA(), Notes = Strings.StartupAppANotes(), IsEnabled = true, IsAccelerationOff = IsAbsentFromStartup(Strings.StartupAppA()), IsRunning = IsProcessRunning(Strings.StartupAppA()) || IsProcessRunning(Strings.StartupAppA2()) });
            }
            if (HasStartupAppB())
            {
                targets.Add(new AccelerationTarget { Key = Strings.StartupAppBKey(), DisplayName = Strings.StartupAppBDisplayName(), Group = Strings.SystemGroup(), ProcessName = Strings.StartupAppB(), Notes = Strings.StartupAppBNotes(), IsEnabled = true, IsAccelerationOff = IsAbsentFromStartup(Strings.StartupAppB()), IsRunning = IsProcessRunning(Strings.StartupAppB()) || IsProcessRunning(Strings.StartupAppB2()) });
            }
            if (HasStartupAppC())
            {
                targets.Add(new AccelerationTarget { Key = Strings.StartupAppCKey(), DisplayName = Strings.StartupAppCDisplayName(), Group = Strings.SystemGroup(), ProcessName = Strings.StartupAppC(), Notes = Strings.StartupAppCNotes(), IsEnabled = true, IsAccelerationOff = IsAbsentFromStartup(Strings.StartupAppC()), IsRunning = IsProcessRunning(Strings.StartupAppC()) });
            }
            if (HasStartupAppD())
            {
                targets.Add(new AccelerationTarget { Key = Strings.StartupAppDKey(), DisplayName = Strings.StartupAppDDisplayName(), Group = Strings.SystemGroup(), ProcessName = Strings.StartupAppD(), Notes = Strings.StartupAppDNotes(), IsEnabled = true, IsAccelerationOff = IsAbsentFromStartup(Strings.StartupAppD()), IsRunning = IsProcessRunning(Strings.StartupAppD()) || IsProcessRunning(Strings.StartupAppD2()) });
            }
            if (HasStartupAppE())
            {
                targets.Add(new AccelerationTarget { Key = Strings.StartupAppEKey(), DisplayName = Strings.StartupAppEDisplayName(), Group = Strings.SystemGroup(), ProcessName = Strings.StartupAppE(), Notes = Strings.StartupAppENotes(), IsEnabled = true, IsAccelerationOff = IsAbsentFromStartup(Strings.StartupAppE()), IsRunning = IsProcessRunning(Strings.StartupAppE()) || IsProcessRunning(Strings.StartupAppE2()) });
            }
            // The service target is listed whenever its registry key exists, whatever the value of
            // its start setting.
            if (RegistryHelper.KeyExists(Strings.ServiceKey()))
            {
                targets.Add(new AccelerationTarget { Key = Strings.ServiceTargetKey(), DisplayName = Strings.ServiceDisplayName(), Group = Strings.LauncherGroup(), ProcessName = Strings.ServiceProcess(), Notes = Strings.ServiceNotes(), IsEnabled = true, IsAccelerationOff = IsServiceDisabled(), IsRunning = IsProcessRunning(Strings.ServiceProcess()) });
            }
            if (HasStartupAppF())
            {
                targets.Add(new AccelerationTarget { Key = Strings.StartupAppFKey(), DisplayName = Strings.StartupAppFDisplayName(), Group = Strings.LauncherGroup(), ProcessName = Strings.StartupAppF(), Notes = Strings.StartupAppFNotes(), IsEnabled = true, IsAccelerationOff = IsAbsentFromStartup(Strings.StartupAppF()), IsRunning = IsProcessRunning(Strings.StartupAppF()) || IsProcessRunning(Strings.StartupAppF2()) });
            }
            return targets;
        }

        /// <summary>
        /// Any folder check, or a current startup entry, makes this target appear. Because the last
        /// term is a startup check, a target with none of its folders is listed only while its
        /// startup entry exists.
        /// </summary>
        private static bool HasStartupAppA()
        {
            return System.IO.Directory.Exists(System.IO.Path.Combine(LocalAppData, Strings.StartupAppA())) || System.IO.Directory.Exists(Strings.StartupAppAMachineFolder()) || !IsAbsentFromStartup(Strings.StartupAppA());
        }

        private static bool HasStartupAppB()
        {
            return System.IO.Directory.Exists(System.IO.Path.Combine(LocalAppData, Strings.StartupAppB())) || System.IO.Directory.Exists(System.IO.Path.Combine(AppData, Strings.StartupAppB())) || !IsAbsentFromStartup(Strings.StartupAppB());
        }

        private static bool HasStartupAppC()
        {
            return System.IO.Directory.Exists(System.IO.Path.Combine(LocalAppData, Strings.StartupAppCFolder())) || System.IO.Directory.Exists(System.IO.Path.Combine(AppData, Strings.StartupAppC())) || !IsAbsentFromStartup(Strings.StartupAppC());
        }

        private static bool HasStartupAppD()
        {
            // This check uses an absolute folder and a folder under the machine-wide application
            // data path, rather than the per-user folders.
            return System.IO.Directory.Exists(Strings.StartupAppDFolder()) || System.IO.Directory.Exists(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), Strings.StartupAppDDataFolder())) || !IsAbsentFromStartup(Strings.StartupAppD());
        }

        private static bool HasStartupAppE()
        {
            return System.IO.Directory.Exists(Strings.StartupAppEFolder1()) || System.IO.Directory.Exists(Strings.StartupAppEFolder2()) || !IsAbsentFromStartup(Strings.StartupAppE());
        }

        private static bool HasStartupAppF()
        {
            return System.IO.Directory.Exists(Strings.StartupAppFFolder1()) || System.IO.Directory.Exists(Strings.StartupAppFFolder2()) || !IsAbsentFromStartup(Strings.StartupAppF());
        }

        /// <summary>
        /// Searches every value of the three StartupKeys for the name as a substring, ignoring
        /// case, in both the value name and its string data. Any hit returns false. Because this is
        /// substring matching, a short name also matches longer names that contain it.
        /// </summary>
        private static bool IsAbsentFromStartup(string name)
        {
            foreach (string runKey in StartupKeys)
            {
                foreach (string valueName in RegistryHelper.ListValueNames(runKey))
                {
                    string data = RegistryHelper.ReadString(runKey, valueName) ?? Strings.DefaultText();
                    if (valueName.IndexOf(name, System.StringComparison.OrdinalIgnoreCase) >= 0 || data.IndexOf(name, System.StringComparison.OrdinalIgnoreCase) >= 0) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Disabling saves each matching startup value in KeyValueStore and then deletes it from
        /// the registry. The result comes from rechecking the startup keys. Enabling writes each
        /// saved entry back as a string value and removes the saved record, even when its data was
        /// empty or its location could not be split. The enable path always returns true.
        /// </summary>
        private static bool SetStartupEntries(string key, string name, bool disable)
        {
            // The prefix includes the target key, so different targets' entries stay apart in
            // KeyValueStore, and FindKeys(prefix) returns only this target's records.
            string prefix = Strings.StartupBackupPrefix() + key + Strings.KeySeparator();
            if (disable)
            {
                foreach (string runKey in StartupKeys)
                {
                    foreach (string valueName in RegistryHelper.ListValueNames(runKey))
                    {
                        string data = RegistryHelper.ReadString(runKey, valueName) ?? Strings.DefaultText();
                        if (valueName.IndexOf(name, System.StringComparison.OrdinalIgnoreCase) >= 0 || data.IndexOf(name, System.StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            // AddIfMissing keeps the data saved the first time, so repeating the
                            // disable cannot overwrite it with a later value of the same name.
                            KeyValueStore.AddIfMissing(prefix + runKey + Strings.KeySeparator() + valueName, data);
                            try { RegistryHelper.DeleteValue(runKey, valueName); }
                            catch { }
                        }
                    }
                }
                // This rechecks all the startup keys, so an entry whose delete failed makes the
                // disable report false.
                return IsAbsentFromStartup(name);
            }
            foreach (string entry in KeyValueStore.FindKeys(prefix))
            {
                string location = entry.Substring(prefix.Length);
                // The location is split at its last '|': the part before it is the startup key and
                // the part after it is the value name. For example, with a 30-character location
                // whose last '|' is at index 22, the key is characters 0 to 21 and the value name
                // is characters 23 to 29.
                int split = location.LastIndexOf('|');
                if (split > 0)
                {
                    string runKey = location.Substring(0, split);
                    string valueName = location.Substring(split + 1);
                    // Empty saved data is not written back, but the record is still removed below.
                    string data = KeyValueStore.Get(entry);
                    if (!string.IsNullOrEmpty(data))
                    {
                        // Data is restored as a plain string value, whatever kind of value the
                        // original was.
                        try { RegistryHelper.WriteValue(runKey, valueName, data, Microsoft.Win32.RegistryValueKind.String); }
                        catch { }
                    }
                }
                KeyValueStore.Remove(entry);
            }
            return true;
        }

        /// <summary>
        /// Start values 3 and 4 both count as disabled. A missing value reads as enabled.
        /// </summary>
        private static bool IsServiceDisabled()
        {
            System.Nullable<long> start = RegistryHelper.ReadLongValue(Strings.ServiceKey(), Strings.ServiceStartValue());
            return start.HasValue && (start.Value == 3 || start.Value == 4);
        }

        /// <summary>
        /// Disabling writes 3 with a backup. If that registry write throws, it falls back to
        /// running ServiceControlExe with the disable arguments. Either way it then runs
        /// ServiceControlExe with the stop arguments, and the result is rechecked from the
        /// registry. Enabling writes 2 through ApplyValue rather than restoring the backup, does
        /// not start the service, and returns true.
        /// </summary>
        private static bool SetServiceStart(bool disable)
        {
            if (!RegistryHelper.KeyExists(Strings.ServiceKey())) return false;
            if (disable)
            {
                try { RegistryHelper.WriteValueWithBackup(Strings.ServiceKey(), Strings.ServiceStartValue(), 3, Microsoft.Win32.RegistryValueKind.DWord); }
                catch { ProcessRunner.RunProcess(Strings.ServiceControlExe(), Strings.ServiceDisableArguments(), 3000); }
                ProcessRunner.RunProcess(Strings.ServiceControlExe(), Strings.ServiceStopArguments(), 3000);
                return IsServiceDisabled();
            }
            RegistryHelper.ApplyValue(Strings.ServiceKey(), Strings.ServiceStartValue(), 2, Microsoft.Win32.RegistryValueKind.DWord, false, null);
            return true;
        }

        /// <summary>
        /// Switches one target on or off. It closes the key's process if GetProcessName maps one
        /// and it is running, keeping the path for a relaunch, and then runs the writer for that
        /// key. It then rescans and treats the change as confirmed only when the target is found
        /// and its IsAccelerationOff now equals disable. When relaunch is true and a path was
        /// captured, the app is relaunched whether or not the change worked. Only a change that is
        /// both reported and confirmed updates the lock file, logs, and returns true.
        /// </summary>
        public static System.Tuple<bool, string> ApplyTargetChange(string key, bool disable, bool relaunch = true)
        {
            string relaunchPath = null;
            string processName = GetProcessName(key);
            try
            {
                // Closing comes before any write, so the app is not running while its files are
                // edited. Browser keys get null back from CloseAppProcesses and stay open.
                if (!string.IsNullOrEmpty(processName) && IsProcessRunning(processName)) relaunchPath = CloseAppProcesses(key, processName);
                bool changed = false;
                if (key == Strings.DiscordKey() || key == Strings.DiscordPtbKey() || key == Strings.DiscordCanaryKey())
                {
                    string settingsPath = System.IO.Path.Combine(AppData, key + Strings.SettingsFileSuffix());
                    // Disabling may create the settings file, because create is true. Enabling
                    // first tries to restore the backup, and only when there is none does it write
                    // true in place; the || stops at a successful restore.
                    changed = disable ? WriteJsonSetting(settingsPath, key, Strings.DiscordGpuSettingName(), false, true) : RestoreBackup(settingsPath, key) || WriteJsonSetting(settingsPath, key, Strings.DiscordGpuSettingName(), true, false);
                }
                else if (key == Strings.SuiteApp1())
                {
                    string path = System.IO.Path.Combine(LocalAppData, Strings.SuiteApp1RelativePath());
                    // Both the policy value and the flag in the per-user file are written. changed
                    // is set to true whatever WriteGpuFlag returns, so confirmation rests on the
                    // rescan alone.
                    if (disable) { RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey1(), Strings.SuiteGpuValueName(), 0, Microsoft.Win32.RegistryValueKind.DWord); WriteGpuFlag(path, Strings.SuiteApp1(), true); }
                    else { RegistryHelper.RestoreValue(Strings.SuitePolicyKey1(), Strings.SuiteGpuValueName()); WriteGpuFlag(path, Strings.SuiteApp1(), false); }
                    changed = true;
                }
                else if (key == Strings.SuiteApp2Key())
                {
                    string path = System.IO.Path.Combine(LocalAppData, Strings.SuiteApp2RelativePath());
                    if (disable) { RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey2(), Strings.SuiteGpuValueName(), 0, Microsoft.Win32.RegistryValueKind.DWord); WriteGpuFlag(path, Strings.SuiteApp2Key(), true); }
                    else { RegistryHelper.RestoreValue(Strings.SuitePolicyKey2(), Strings.SuiteGpuValueName()); WriteGpuFlag(path, Strings.SuiteApp2Key(), false); }
                    changed = true;
                }
                else if (key == Strings.SuiteApp3())
                {
                    string path = System.IO.Path.Combine(LocalAppData, Strings.SuiteApp3RelativePath());
                    if (disable) { RegistryHelper.WriteValueWithBackup(Strings.SuitePolicyKey3(), Strings.SuiteGpuValueName(), 0, Microsoft.Win32.RegistryValueKind.DWord); WriteGpuFlag(path, Strings.SuiteApp3(), true); }
                    else { RegistryHelper.RestoreValue(Strings.SuitePolicyKey3(), Strings.SuiteGpuValueName()); WriteGpuFlag(path, Strings.SuiteApp3(), false); }
                    changed = true;
                }
                else if (key == Strings.ChromiumApp1Key()) changed = WriteGpuFlag(System.IO.Path.Combine(AppData, Strings.ChromiumApp1RelativePath()), Strings.ChromiumApp1Key(), disable);
                else if (key == Strings.ChromiumApp2()) changed = WriteGpuFlag(System.IO.Path.Combine(AppData, Strings.ChromiumApp2RelativePath()), Strings.ChromiumApp2(), disable);
                else if (key == Strings.ChromiumApp3()) changed = WriteGpuFlag(System.IO.Path.Combine(LocalAppData, Strings.ChromiumApp3RelativePath()), Strings.ChromiumApp3(), disable);
                else if (key == Strings.Firefox()) changed = SetFirefox(disable);
                else if (key == Strings.SpotifyKey()) changed = SetSpotify(disable);
                else if (key == Strings.RegistryClient()) changed = SetRegistryClient(disable);
                else if (key == Strings.BattleNetKey()) changed = SetBattleNet(disable);
                else if (key == Strings.EditorKey())
                {
                    string editorPath = System.IO.Path.Combine(UserProfile, Strings.EditorSettingsRelativePath());
                    // Disabling writes true here, matching this target's opposite sense. Enabling
                    // restores the backup first and falls back to writing false.
                    changed = disable ? WriteJsonSetting(editorPath, Strings.EditorKey(), Strings.EditorSettingName(), true, false) : RestoreBackup(editorPath, Strings.EditorKey()) || WriteJsonSetting(editorPath, Strings.EditorKey(), Strings.EditorSettingName(), false, false);
                }
                else if (key == Strings.JsonSettingsApp())
                {
                    string jsonAppPath = System.IO.Path.Combine(AppData, Strings.JsonSettingsAppRelativePath());
                    changed = disable ? WriteJsonSetting(jsonAppPath, Strings.JsonSettingsApp(), Strings.JsonSettingsAppSettingName(), false, false) : RestoreBackup(jsonAppPath, Strings.JsonSettingsApp()) || WriteJsonSetting(jsonAppPath, Strings.JsonSettingsApp(), Strings.JsonSettingsAppSettingName(), true, false);
                }
                else if (key == Strings.SystemAccelerationKey())
                {
                    changed = SetSystemAcceleration(disable);
                }
                else if (key == Strings.SuitePolicyTargetKey())
                {
                    changed = SetSuitePolicy(disable);
                }
                else if (key == Strings.RegistryClientOverlayKey())
                {
                    changed = SetRegistryClientOverlay(disable);
                }
                else if (key == Strings.DiscordSettingsKey())
                {
                    changed = SetDiscordSettings(disable);
                }
                else if (key == Strings.GpuModulesKey())
                {
                    changed = SetGpuModuleFiles(disable);
                }
                else if (key == Strings.PolicyAppTargetKey())
                {
                    changed = SetPolicyApp(disable);
                }
                else if (key == Strings.BinaryFlagAppKey())
                {
                    changed = SetBinaryFlagApp(disable);
                }
                else if (key == Strings.StartupAppAKey()) changed = SetStartupEntries(Strings.StartupAppAKey(), Strings.StartupAppA(), disable);
                else if (key == Strings.StartupAppBKey()) changed = SetStartupEntries(Strings.StartupAppBKey(), Strings.StartupAppB(), disable);
                else if (key == Strings.StartupAppCKey()) changed = SetStartupEntries(Strings.StartupAppCKey(), Strings.StartupAppC(), disable);
                else if (key == Strings.StartupAppDKey()) changed = SetStartupEntries(Strings.StartupAppDKey(), Strings.StartupAppD(), disable);
                else if (key == Strings.StartupAppEKey()) changed = SetStartupEntries(Strings.StartupAppEKey(), Strings.StartupAppE(), disable);
                else if (key == Strings.ServiceTargetKey()) changed = SetServiceStart(disable);
                else if (key == Strings.StartupAppFKey()) changed = SetStartupEntries(Strings.StartupAppFKey(), Strings.StartupAppF(), disable);
                // The rescan runs before the relaunch, so IsRunning reflects the state while the
                // app is still closed. An unknown key leaves changed false, and it fails below
                // even if a target with that key exists.
                AccelerationTarget target = GetAccelerationTargets().FirstOrDefault(item => item.Key == key);
                bool confirmed = target != null && target.IsAccelerationOff == disable;
                if (relaunch && !string.IsNullOrEmpty(relaunchPath)) RelaunchApp(key, relaunchPath);
                if (changed)
                {
                    if (confirmed)
                    {
                        // The lock file records the key on a confirmed disable and drops it on a
                        // confirmed enable. This is what RestoreLockedApps later reapplies.
                        SetLocked(key, disable);
                        // RelaunchedText is chosen when this call captured a path for relaunching.
                        // A restart hint naming the target is used when the target is still
                        // running, as with browser targets that were left open. Otherwise
                        // Strings.DefaultText() is used.
                        string hint = !string.IsNullOrEmpty(relaunchPath) ? Strings.RelaunchedText() : (target != null && target.IsRunning ? Strings.RestartHintPrefix() + target.DisplayName + Strings.RestartHintSuffix() : Strings.DefaultText());
                        Logger.Write((disable ? Strings.DisabledText() : Strings.EnabledText()) + Strings.LogTargetPrefix() + (target != null ? target.DisplayName : key) + Strings.LogTargetSuffix());
                        return System.Tuple.Create(true, (disable ? Strings.DisabledText() : Strings.EnabledText()) + Strings.ResultSeparator() + (target != null ? target.DisplayName : key) + hint);
                    }
                }
                // This is reached when the writer reported no change or the rescan did not confirm
                // it; the lock file is left as it was.
                return System.Tuple.Create(false, Strings.ApplyFailedPrefix() + key + Strings.ApplyFailedSuffix());
            }
            catch (System.Exception ex)
            {
                // An exception still relaunches any app closed earlier, then returns the error
                // text with the exception message.
                if (relaunch && !string.IsNullOrEmpty(relaunchPath)) RelaunchApp(key, relaunchPath);
                return System.Tuple.Create(false, Strings.ApplyErrorPrefix() + key + Strings.ApplyErrorSeparator() + ex.Message);
            }
        }
        /// <summary>
        /// Disables every detected target that is still on. It returns the number newly disabled,
        /// the number already off, and the display names of browser targets that were running and
        /// so need a manual restart. Processes are closed up front, once per process name. Apps are
        /// relaunched only after every target has been handled, so an app shared by several targets
        /// is restarted once.
        /// </summary>
        public static System.Tuple<int, int, System.Collections.Generic.List<string>> ReapplyAllTargets()
        {
            System.Collections.Generic.List<AccelerationTarget> targets = GetAccelerationTargets();
            int applied = 0;
            int alreadyDisabled = 0;
            System.Collections.Generic.List<string> restartNeeded = new System.Collections.Generic.List<string>();
            // Keyed by process name, ignoring case. Each value is the target key and exe path
            // joined with Strings.KeySeparator(), and it is split again at the first '|' before
            // relaunching.
            System.Collections.Generic.Dictionary<string, string> relaunches = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
            foreach (AccelerationTarget target in targets)
            {
                // Targets that are already off are added to the lock file so RestoreLockedApps
                // will reapply them later. They are counted without being changed.
                if (target.IsAccelerationOff) { SetLocked(target.Key, true); alreadyDisabled = alreadyDisabled + 1; continue; }
                string processName = GetProcessName(target.Key);
                // ContainsKey skips the close when an earlier target with the same process name
                // has already been closed and saved for relaunch.
                if (!string.IsNullOrEmpty(processName) && IsProcessRunning(processName) && !relaunches.ContainsKey(processName))
                {
                    string exePath = CloseAppProcesses(target.Key, processName);
                    if (!string.IsNullOrEmpty(exePath)) relaunches[processName] = target.Key + Strings.KeySeparator() + exePath;
                }
                // Relaunch is false here. Since the process was already closed above,
                // ApplyTargetChange finds it not running and captures no path of its own.
                System.Tuple<bool, string> result = ApplyTargetChange(target.Key, true, false);
                if (!result.Item1) continue;
                applied = applied + 1;
                // These are the keys CloseAppProcesses never closes. The restart list is based on
                // IsRunning as it was at the initial scan.
                if (target.IsRunning && (target.Key == Strings.SuiteApp1() || target.Key == Strings.SuiteApp2Key() || target.Key == Strings.SuiteApp3() || target.Key == Strings.ChromiumApp1Key() || target.Key == Strings.ChromiumApp2() || target.Key == Strings.ChromiumApp3() || target.Key == Strings.Firefox()))
                {
                    restartNeeded.Add(target.DisplayName);
                }
            }
            foreach (System.Collections.Generic.KeyValuePair<string, string> relaunch in relaunches)
            {
                // The split limit of 2 keeps any '|' after the first one inside the exe path part.
                // Apps are relaunched even when their target's change failed.
                string[] parts = relaunch.Value.Split(new[] { '|' }, 2);
                if (parts.Length == 2) RelaunchApp(parts[0], parts[1]);
            }
            return System.Tuple.Create(applied, alreadyDisabled, restartNeeded);
        }

        /// <summary>
        /// Empties the lock file first, then enables every target that currently reads as off,
        /// relaunching any app closed for it. Each successful enable calls SetLocked with false,
        /// which keeps the file empty. The loop goes by current state, not by the lock file, so
        /// targets that were already off before this class touched them are enabled too. An
        /// exception from the scan ends the call silently.
        /// </summary>
        public static void ResetLockedTargets()
        {
            try
            {
                WriteLockedApps(new System.Collections.Generic.HashSet<string>());
                foreach (AccelerationTarget target in GetAccelerationTargets())
                {
                    if (target.IsAccelerationOff) ApplyTargetChange(target.Key, false, true);
                }
            }
            catch { }
        }

        /// <summary>
        /// Key selector for OrderBy in WriteLockedApps, so the lines are sorted by the key string
        /// itself.
        /// </summary>
        private static string IdentityKey(string value) { return value; }

        /// <summary>
        /// UTF-8 without a byte order mark. Every file write in this class that passes an encoding
        /// uses it, and JsonSettingMatches reads with it as well.
        /// </summary>
        private static readonly System.Text.Encoding Utf8NoBom = new System.Text.UTF8Encoding(false);
        /// <summary>
        /// Process names that CloseTargetProcesses closes and GetRunningTargetProcesses reports,
        /// matched ignoring case. Besides dedicated entries, the list includes several of the
        /// startup app process names.
        /// </summary>
        private static readonly string[] TargetProcessNames = new string[]
        {
            Strings.TargetProcess1(), Strings.TargetProcess2(), Strings.TargetProcess3(), Strings.TargetProcess4(), Strings.TargetProcess5(), Strings.TargetProcess6(), Strings.StartupAppE2(), Strings.TargetProcess7(), Strings.TargetProcess8(), Strings.TargetProcess9(), Strings.StartupAppB(), Strings.StartupAppB2(), Strings.StartupAppA(), Strings.StartupAppA2(), Strings.StartupAppC(), Strings.TargetProcess10()
        };
        /// <summary>
        /// Folder names under LocalAppData that FindGpuModuleFiles searches. The same three names
        /// serve elsewhere as process names and as updater folder names.
        /// </summary>
        private static readonly string[] ModuleRoots = new string[]
        {
            Strings.DiscordAppName(), Strings.DiscordPtbAppName(), Strings.DiscordCanaryAppName()
        };
        /// <summary>
        /// AppData + name + SettingsFileSuffix gives the settings file that SetGpuModuleFiles
        /// updates for each key. It is the same path ApplyTargetChange builds for these keys.
        /// </summary>
        private static readonly string[] SettingsApps = new string[]
        {
            Strings.DiscordKey(), Strings.DiscordPtbKey(), Strings.DiscordCanaryKey()
        };
        /// <summary>
        /// The three registry keys that IsAbsentFromStartup scans and SetStartupEntries edits and
        /// restores. Their names also form part of the KeyValueStore record keys.
        /// </summary>
        private static readonly string[] StartupKeys = new string[]
        {
            Strings.StartupRunKey1(), Strings.StartupRunKey2(), Strings.StartupRunKey3()
        };
    }
}
