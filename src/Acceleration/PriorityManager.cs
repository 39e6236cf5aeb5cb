/*
 * Manages per-program CPU and I/O priority rules and reports which programs can be tuned.
 * ApplyPriority is the single write path: it writes two numeric registry values under a key built
 * from the program's file name, retunes running copies at once, and records the choice in a
 * line-based rules file. ReadSavedPriority and LoadRules read those two stores back, with the
 * registry taking precedence. GetProcessEntries merges scan results, a built-in application table,
 * saved rules and windowed processes into one ranked list. ApplyDefaultPriorities, ClearAllRules
 * and RestorePriorities are bulk operations that loop over ApplyPriority.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using App.Data;

namespace Acceleration
{
    /// <summary>
    /// One row of the tuning list; Source records which input produced the row and decides whether
    /// SortRank puts it first.
    /// </summary>
    public class ProcessEntry
    {
        public bool IsRunning = false;
        public CpuPriorityLevel Priority = CpuPriorityLevel.NoInfluence;
        public string FileName = Resources2.Strings.DefaultText();
        public string DisplayName = Resources2.Strings.DefaultText();
        public string Source = Resources2.Strings.zT();
    }

    /// <summary>
    /// All state lives in static fields, so every caller shares one rule set and one lock.
    /// </summary>
    public static class PriorityManager
    {
        /// <summary>
        /// Serializes reads and writes of the rules file within this process so LoadRules never
        /// sees a half-written file from SaveRules.
        /// </summary>
        private static readonly object RuleLock = new object();
        /// <summary>
        /// UTF-8 without a byte-order mark, so the first rule's key does not begin with a hidden
        /// BOM character when read back.
        /// </summary>
        private static readonly Encoding RuleEnc = new UTF8Encoding(false);

        /// <summary>
        /// Case-insensitive set of file names that every public entry point refuses to list or
        /// change, through IsExcluded.
        /// </summary>
        private static readonly HashSet<string> SensExes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            Resources2.Strings.aWl(), Resources2.Strings.aWM(), Resources2.Strings.aWm(), Resources2.Strings.aWN(), Resources2.Strings.aWn(), Resources2.Strings.aWO(), Resources2.Strings.aWo(), Resources2.Strings.aWP(), Resources2.Strings.aWp(), Resources2.Strings.aWQ(),
            Resources2.Strings.aWq(), Resources2.Strings.hk(), Resources2.Strings.aWR(), Resources2.Strings.aWr(), Resources2.Strings.aWS(), Resources2.Strings.aWs(), Resources2.Strings.aWT(), Resources2.Strings.aWt(), Resources2.Strings.aWU(), Resources2.Strings.aWu(),
            Resources2.Strings.aWV(), Resources2.Strings.aWv(), Resources2.Strings.aWW(), Resources2.Strings.aWw(), Resources2.Strings.aWX(), Resources2.Strings.aWx(), Resources2.Strings.aWY(), Resources2.Strings.aWy(), Resources2.Strings.aWZ(), Resources2.Strings.aWz(),
            Resources2.Strings.awA(), Resources2.Strings.awa(), Resources2.Strings.awB(), Resources2.Strings.awb(), Resources2.Strings.awC(), Resources2.Strings.ZC(), Resources2.Strings.awc(), Resources2.Strings.awD(), Resources2.Strings.awd(), Resources2.Strings.awE()
        };

        /// <summary>
        /// Built-in application table of (file name, display name, category); the category decides
        /// whether a row is always listed and which default level it receives.
        /// </summary>
        private static readonly Tuple<string, string, string>[] KnownApps =
        {
            Tuple.Create(Resources2.Strings.awe(), Resources2.Strings.aVF(), Resources2.Strings.aWg()),Tuple.Create(Resources2.Strings.awF(), Resources2.Strings.aVg(), Resources2.Strings.aWg()),
            Tuple.Create(Resources2.Strings.awf(), Resources2.Strings.aVI(), Resources2.Strings.aWg()),Tuple.Create(Resources2.Strings.awG(), Resources2.Strings.awg(), Resources2.Strings.aWg()),
            Tuple.Create(Resources2.Strings.awH(), Resources2.Strings.aVn(), Resources2.Strings.aWg()),Tuple.Create(Resources2.Strings.awh(), Resources2.Strings.aUg(), Resources2.Strings.aWH()),
            Tuple.Create(Resources2.Strings.awI(), Resources2.Strings.XB(), Resources2.Strings.aWh()),Tuple.Create(Resources2.Strings.awi(), Resources2.Strings.awJ(), Resources2.Strings.HW()),
            Tuple.Create(Resources2.Strings.awj(), Resources2.Strings.awK(), Resources2.Strings.HW()),Tuple.Create(Resources2.Strings.awk(), Resources2.Strings.awL(), Resources2.Strings.HW()),
            Tuple.Create(Resources2.Strings.awl(), Resources2.Strings.aVR(), Resources2.Strings.HW()),Tuple.Create(Resources2.Strings.awM(), Resources2.Strings.awm(), Resources2.Strings.HW()),
            Tuple.Create(Resources2.Strings.awN(), Resources2.Strings.awn(), Resources2.Strings.awO()),Tuple.Create(Resources2.Strings.awo(), Resources2.Strings.awP(), Resources2.Strings.awO()),
            Tuple.Create(Resources2.Strings.awp(), Resources2.Strings.RP(), Resources2.Strings.awO()),Tuple.Create(Resources2.Strings.awQ(), Resources2.Strings.Xc(), Resources2.Strings.awq()),
            Tuple.Create(Resources2.Strings.awR(), Resources2.Strings.RM(), Resources2.Strings.awr()),Tuple.Create(Resources2.Strings.awS(), Resources2.Strings.aws(), Resources2.Strings.awr()),
            Tuple.Create(Resources2.Strings.awT(), Resources2.Strings.awt(), Resources2.Strings.awr()),Tuple.Create(Resources2.Strings.awU(), Resources2.Strings.awu(), Resources2.Strings.awr()),
            Tuple.Create(Resources2.Strings.awV(), Resources2.Strings.awv(), Resources2.Strings.awr()),Tuple.Create(Resources2.Strings.awW(), Resources2.Strings.aww(), Resources2.Strings.awr()),
            Tuple.Create(Resources2.Strings.awX(), Resources2.Strings.awx(), Resources2.Strings.awr())
        };

        /// <summary>
        /// Resolved on every access, so a change in StorageLocation takes effect without a restart.
        /// </summary>
        private static string RulesFile
        {
            get { return StorageLocation.ResolvePath(Resources2.Strings.aWd()); }
        }
        private const string IfeoPathEo = "HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Image File Execution Options\\";

        /// <summary>
        /// Returns true for anything that must not be touched, including null, blank or path-only
        /// input whose file name part is empty.
        /// </summary>
        public static bool IsExcluded(string exe)
        {
            if (string.IsNullOrEmpty(exe)) return true;
            string file = Path.GetFileName(exe.Trim());
            if (string.IsNullOrEmpty(file)) return true;
            // Exact, case-insensitive match against the protected set.
            if (SensExes.Contains(file)) return true;
            // Substring and prefix checks run on a lower-cased copy, so they catch variants the
            // exact set would miss.
            string lower = file.ToLowerInvariant();
            if (lower.Contains(Resources2.Strings.aWE()) || lower.Contains(Resources2.Strings.RH()) || lower.StartsWith(Resources2.Strings.yQ())) return true;
            return false;
        }

        /// <summary>
        /// Human-readable label for logs and the UI; NoInfluence and any unmapped value fall
        /// through to the default label.
        /// </summary>
        public static string GetPriorityLabel(CpuPriorityLevel level)
        {
            switch (level)
            {
                case CpuPriorityLevel.Low: return Resources2.Strings.aWe();
                case CpuPriorityLevel.BelowNormal: return Resources2.Strings.aWF();
                case CpuPriorityLevel.Normal: return Resources2.Strings.n();
                case CpuPriorityLevel.AboveNormal: return Resources2.Strings.aWf();
                case CpuPriorityLevel.High: return Resources2.Strings.aWG();
                default: return Resources2.Strings.Cu();
            }
        }

        /// <summary>
        /// Reads the CPU value stored in the registry for this file name; a missing value or any
        /// number outside 1, 2, 3, 5 and 6 means NoInfluence.
        /// </summary>
        public static CpuPriorityLevel ReadSavedPriority(string exe)
        {
            if (string.IsNullOrEmpty(exe)) return CpuPriorityLevel.NoInfluence;
            long? value = RegistryHelper.ReadLongValue(Resources2.Strings.Wh() + exe + Resources2.Strings.WI(), Resources2.Strings.uk());
            if (!value.HasValue) return CpuPriorityLevel.NoInfluence;
            // These are the same five numbers that LoadRules accepts and casts straight to
            // CpuPriorityLevel, and that ApplyPriority writes as (int)state, so all three paths
            // agree.
            switch ((int)value.Value)
            {
                case 1: return CpuPriorityLevel.Low;
                case 5: return CpuPriorityLevel.BelowNormal;
                case 2: return CpuPriorityLevel.Normal;
                case 6: return CpuPriorityLevel.AboveNormal;
                case 3: return CpuPriorityLevel.High;
                default: return CpuPriorityLevel.NoInfluence;
            }
        }

        /// <summary>
        /// Parses the rules file into a case-insensitive map; a missing file gives an empty map,
        /// and a read error returns whatever was parsed before it.
        /// </summary>
        public static Dictionary<string, CpuPriorityLevel> LoadRules()
        {
            Dictionary<string, CpuPriorityLevel> dict = new Dictionary<string, CpuPriorityLevel>(StringComparer.OrdinalIgnoreCase);
            lock (RuleLock)
            {
                try
                {
                    if (!File.Exists(RulesFile)) return dict;
                    string[] lines = File.ReadAllLines(RulesFile, RuleEnc);
                    foreach (string line in lines)
                    {
                        if (string.IsNullOrEmpty(line)) continue;
                        int eq = line.IndexOf('=');
                        // eq of 0 means a line such as "=3" with no key, and -1 means no
                        // separator; both lines are skipped.
                        if (eq <= 0) continue;
                        // For example, "game.exe = 3" gives key "game.exe" and value 3, because
                        // both sides are trimmed.
                        string k = line.Substring(0, eq).Trim();
                        if (string.IsNullOrEmpty(k)) continue;
                        int v;
                        if (!int.TryParse(line.Substring(eq + 1).Trim(), out v)) continue;
                        // Unknown numbers are dropped, and a repeated key keeps the value from its
                        // last line.
                        if (v == 1 || v == 2 || v == 3 || v == 5 || v == 6) dict[k] = (CpuPriorityLevel)v;
                    }
                }
                catch { }
            }
            return dict;
        }

        /// <summary>
        /// Writes the map sorted by name, one key and number per line, and skips NoInfluence
        /// entries so cleared rules disappear from the file.
        /// </summary>
        private static void SaveRules(Dictionary<string, CpuPriorityLevel> dict)
        {
            lock (RuleLock)
            {
                try
                {
                    List<string> lines = new List<string>();
                    foreach (var kv in dict.OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase))
                    {
                        if (kv.Value == CpuPriorityLevel.NoInfluence) continue;
                        lines.Add(kv.Key + Resources2.Strings.kQ() + ((int)kv.Value).ToString());
                    }
                    // Writing to a temporary file first means a failed write leaves the existing
                    // rules file intact.
                    string tmp = RulesFile + Resources2.Strings.lT();
                    File.WriteAllLines(tmp, lines.ToArray(), RuleEnc);
                    // File.Move throws if the target already exists, so the old file is deleted
                    // just before the rename.
                    if (File.Exists(RulesFile)) File.Delete(RulesFile);
                    File.Move(tmp, RulesFile);
                }
                catch { }
            }
        }

        /// <summary>
        /// Builds a case-insensitive set of running program names with the file suffix appended, in
        /// the same form the rest of this class compares against.
        /// </summary>
        private static HashSet<string> GetRunningExeNames()
        {
            HashSet<string> set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                Process[] list = Process.GetProcesses();
                foreach (Process p in list)
                {
                    try
                    {
                        string name = p.ProcessName;
                        if (!string.IsNullOrEmpty(name))
                            set.Add(name.EndsWith(Resources2.Strings.aot(), StringComparison.OrdinalIgnoreCase) ? name : name + Resources2.Strings.aot());
                    }
                    catch { }
                    finally { try { p.Dispose(); } catch { } }
                }
            }
            catch { }
            return set;
        }

        /// <summary>
        /// Merges four sources in a fixed order; because seen is checked first, an earlier source
        /// wins when a name appears again.
        /// </summary>
        public static List<ProcessEntry> GetProcessEntries(List<App.Data.ScanResult> scanResults)
        {
            List<ProcessEntry> list = new List<ProcessEntry>();
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            HashSet<string> running = GetRunningExeNames();
            Dictionary<string, CpuPriorityLevel> rules = LoadRules();

            if (scanResults != null)
            {
                foreach (App.Data.ScanResult pr in scanResults)
                {
                    if (string.IsNullOrEmpty(pr.FilePath)) continue;
                    string exe = Path.GetFileName(pr.FilePath);
                    if (string.IsNullOrEmpty(exe)) continue;
                    if (IsExcluded(exe)) continue;
                    if (!seen.Add(exe)) continue;
                    // The registry value wins; the rules file is consulted only when the registry
                    // says NoInfluence.
                    CpuPriorityLevel st = ReadSavedPriority(exe);
                    if (st == CpuPriorityLevel.NoInfluence && rules.ContainsKey(exe)) st = rules[exe];
                    list.Add(new ProcessEntry
                    {
                        FileName = exe,
                        DisplayName = pr.DisplayName,
                        Source = Resources2.Strings.cA(),
                        IsRunning = running.Contains(exe),
                        Priority = st
                    });
                }
            }

            // Built-in applications are skipped unless running, already tuned, or in one of the
            // four always-listed categories.
            foreach (var spec in KnownApps)
            {
                string exe = spec.Item1;
                if (IsExcluded(exe)) continue;
                if (!seen.Add(exe)) continue;
                bool isRunning = running.Contains(exe);
                CpuPriorityLevel st = ReadSavedPriority(exe);
                if (st == CpuPriorityLevel.NoInfluence && rules.ContainsKey(exe)) st = rules[exe];
                bool alwaysListed = spec.Item3 == Resources2.Strings.aWg() || spec.Item3 == Resources2.Strings.aWH() || spec.Item3 == Resources2.Strings.aWh() || spec.Item3 == Resources2.Strings.HW();
                if (!isRunning && st == CpuPriorityLevel.NoInfluence && !alwaysListed) continue;
                list.Add(new ProcessEntry { FileName = exe, DisplayName = spec.Item2, Source = spec.Item3, IsRunning = isRunning, Priority = st });
            }

            // Saved rules for programs not yet listed, such as a rule for a program that is no
            // longer installed, still appear so they can be cleared.
            foreach (var kv in rules)
            {
                string exe = kv.Key;
                if (IsExcluded(exe)) continue;

                if (!seen.Add(exe)) continue;
                CpuPriorityLevel st = ReadSavedPriority(exe);
                if (st == CpuPriorityLevel.NoInfluence) st = kv.Value;
                list.Add(new ProcessEntry
                {
                    FileName = exe,
                    DisplayName = Path.GetFileNameWithoutExtension(exe),
                    Source = Resources2.Strings.aWI(),
                    IsRunning = running.Contains(exe),
                    Priority = st
                });
            }

            // Last, any process with a visible main window; rule names are already in seen by now,
            // so reading only the registry here loses no saved rule.
            try
            {
                Process[] all = Process.GetProcesses();
                foreach (Process p in all)
                {
                    try
                    {
                        if (p.MainWindowHandle == IntPtr.Zero) continue;
                        string exe = p.ProcessName + Resources2.Strings.aot();
                        if (IsExcluded(exe)) continue;
                        if (!seen.Add(exe)) continue;
                        string title = (p.MainWindowTitle ?? Resources2.Strings.DefaultText()).Trim();
                        // A window title of 1 to 32 characters becomes the display name; an empty
                        // or longer title falls back to the process name.
                        string name = (!string.IsNullOrEmpty(title) && title.Length <= 32) ? title : p.ProcessName;
                        list.Add(new ProcessEntry
                        {
                            FileName = exe,
                            DisplayName = name,
                            Source = Resources2.Strings.aWi(),
                            IsRunning = true,
                            Priority = ReadSavedPriority(exe)
                        });
                    }
                    catch { }
                    finally { try { p.Dispose(); } catch { } }
                }
            }
            catch { }

            // Sorts by rank from high to low, then alphabetically by display name.
            return list.OrderByDescending(x => SortRank(x)).ThenBy(x => SortName(x), StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Scan-result rows rank 3; other rows rank 2 if running, 1 if they carry a level, and 0
        /// otherwise. For example, a stopped built-in application set to Low sorts above an
        /// untouched one.
        /// </summary>
        private static int SortRank(ProcessEntry t)
        {
            if (t.Source == Resources2.Strings.cA()) return 3;
            if (t.IsRunning) return 2;
            return t.Priority == CpuPriorityLevel.NoInfluence ? 0 : 1;
        }
        private static string SortName(ProcessEntry t) { return t.DisplayName; }

        /// <summary>
        /// Normalizes the name to a bare file name with the suffix, so "C:\\x\\game" and "game.exe"
        /// reach the same key, then updates registry, live processes and, when persist is set, the
        /// rules file.
        /// </summary>
        public static bool ApplyPriority(string exe, CpuPriorityLevel state, bool persist = true)
        {
            if (string.IsNullOrEmpty(exe)) return false;
            string file = Path.GetFileName(exe.Trim());
            if (!file.EndsWith(Resources2.Strings.aot(), StringComparison.OrdinalIgnoreCase)) file = file + Resources2.Strings.aot();

            // Returns false and touches nothing for protected names; otherwise it returns true
            // unless a called helper throws.
            if (IsExcluded(file)) return false;

            string ifeoKey = Resources2.Strings.Wh() + file + Resources2.Strings.WI();

            // NoInfluence hands both values back to RegistryHelper.RestoreValue instead of writing
            // a number.
            if (state == CpuPriorityLevel.NoInfluence)
            {
                RegistryHelper.RestoreValue(ifeoKey, Resources2.Strings.uk());
                RegistryHelper.RestoreValue(ifeoKey, Resources2.Strings.uL());
            }
            else
            {
                // The enum's numeric value is written directly as the CPU value, matching
                // ReadSavedPriority's mapping.
                int cpuVal = (int)state;
                int ioVal;
                // The I/O value follows the CPU level: Low gives 0, BelowNormal 1, High 3, and
                // Normal or AboveNormal 2.
                if (state == CpuPriorityLevel.Low) ioVal = 0;
                else if (state == CpuPriorityLevel.BelowNormal) ioVal = 1;
                else if (state == CpuPriorityLevel.High) ioVal = 3;
                else ioVal = 2;

                RegistryHelper.WriteValueWithBackup(ifeoKey, Resources2.Strings.uk(), cpuVal, RegistryValueKind.DWord);
                RegistryHelper.WriteValueWithBackup(ifeoKey, Resources2.Strings.uL(), ioVal, RegistryValueKind.DWord);
            }

            // Registry values take effect on later launches; this call also retunes copies that
            // are already running.
            ApplyLive(file, state);

            if (persist)
            {
                // Rereads the file before changing one entry, so rules for other programs are
                // preserved.
                var map = LoadRules();
                if (state == CpuPriorityLevel.NoInfluence) map.Remove(file);
                else map[file] = state;
                SaveRules(map);
            }

            Logger.Write(Resources2.Strings.aWJ() + file + Resources2.Strings.il() + GetPriorityLabel(state));
            return true;
        }

        /// <summary>
        /// Sets the priority class of every running process with this name; NoInfluence and Normal
        /// both map to Normal, so clearing a rule also resets running copies.
        /// </summary>
        private static void ApplyLive(string exe, CpuPriorityLevel state)
        {
            // GetProcessesByName expects the name without its extension.
            string name = Path.GetFileNameWithoutExtension(exe);
            if (string.IsNullOrEmpty(name)) return;

            ProcessPriorityClass pri = ProcessPriorityClass.Normal;
            if (state == CpuPriorityLevel.Low) pri = ProcessPriorityClass.Idle;
            else if (state == CpuPriorityLevel.BelowNormal) pri = ProcessPriorityClass.BelowNormal;
            else if (state == CpuPriorityLevel.AboveNormal) pri = ProcessPriorityClass.AboveNormal;
            else if (state == CpuPriorityLevel.High) pri = ProcessPriorityClass.High;

            try
            {
                Process[] list = Process.GetProcessesByName(name);
                foreach (Process p in list)
                {
                    // Processes that have exited or deny access are skipped silently, so one
                    // failure does not stop the rest.
                    try { if (!p.HasExited) p.PriorityClass = pri; } catch { }
                    finally { try { p.Dispose(); } catch { } }
                }
            }
            catch { }
        }

        /// <summary>
        /// Gives scanned programs High, or AboveNormal on a low-core CPU, and demotes built-in
        /// applications; returns how many ApplyPriority calls succeeded.
        /// </summary>
        public static int ApplyDefaultPriorities(SystemProfile profile, List<App.Data.ScanResult> scanResults)
        {
            int n = 0;
            CpuPriorityLevel state = (profile != null && profile.IsLowCoreCpu) ? CpuPriorityLevel.AboveNormal : CpuPriorityLevel.High;

            if (scanResults != null)
            {
                foreach (App.Data.ScanResult pr in scanResults)
                {
                    if (string.IsNullOrEmpty(pr.FilePath)) continue;
                    string exe = Path.GetFileName(pr.FilePath);
                    if (IsExcluded(exe)) continue;
                    // Each call persists, so the rules file is reread and rewritten once per
                    // program.
                    if (ApplyPriority(exe, state)) n++;
                }
            }

            // Runs after the scan loop, so a program in both lists ends with the built-in level
            // and is counted twice.
            foreach (var spec in KnownApps)
            {
                string exe = spec.Item1;
                string src = spec.Item3;
                if (IsExcluded(exe)) continue;
                // Two categories get BelowNormal; every other category gets Low.
                CpuPriorityLevel st = (src == Resources2.Strings.aWH() || src == Resources2.Strings.aWh()) ? CpuPriorityLevel.BelowNormal : CpuPriorityLevel.Low;
                if (ApplyPriority(exe, st)) n++;
            }
            Logger.Write(Resources2.Strings.aWj() + n + Resources2.Strings.aWK() + GetPriorityLabel(state) + Resources2.Strings.kX());
            return n;
        }

        /// <summary>
        /// Clears every name in the rules file from the registry and live processes, then writes an
        /// empty rules file once; returns the count cleared.
        /// </summary>
        public static int ClearAllRules()
        {
            Dictionary<string, CpuPriorityLevel> map = LoadRules();
            int n = 0;
            // Iterates over a copy of the keys, and passes persist false to avoid rewriting the
            // file on every entry.
            foreach (string exe in map.Keys.ToList())
            {
                if (ApplyPriority(exe, CpuPriorityLevel.NoInfluence, persist: false)) n++;
            }
            SaveRules(new Dictionary<string, CpuPriorityLevel>(StringComparer.OrdinalIgnoreCase));
            Logger.Write(Resources2.Strings.aWk() + n + Resources2.Strings.aWL());
            return n;
        }

        /// <summary>
        /// Reapplies every saved rule, for example after the registry was reset, without rewriting
        /// the rules file; an empty file does nothing.
        /// </summary>
        public static void RestorePriorities()
        {
            Dictionary<string, CpuPriorityLevel> map = LoadRules();
            if (map.Count == 0) return;
            foreach (var kv in map)
            {
                // Each rule is wrapped on its own, so one failing entry does not stop the
                // remaining ones.
                try { ApplyPriority(kv.Key, kv.Value, persist: false); } catch { }
            }
        }
    }
}
