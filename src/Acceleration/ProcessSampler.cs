/*
 * Samples running processes and returns the ten heaviest, grouped by process name, with CPU
 * percent, a share percent, working-set memory, I/O rate and priority class. GetTopProcesses holds
 * a lock while it compares each PID's CPU seconds and I/O byte totals with the previous call's
 * values kept in static dictionaries, so every reading is a rate over the time since the last
 * call. A first call, or one more than 600 seconds after the last, takes a fresh baseline with
 * TakeSnapshot and waits before measuring. ReadGpuUsage reads per-PID counters twice around a
 * short sleep. When those give almost nothing and the caller passes a nonzero load, the load is
 * split among names by fixed weights.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Acceleration
{
    public static class ProcessSampler
    {
        /// <summary>
        /// Guards the baseline dictionaries and LastSample so that one GetTopProcesses call reads
        /// and replaces them as a unit.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// CPU seconds per PID from the previous sample. The dictionary is replaced as a whole
        /// after each sample, so PIDs that have exited drop out.
        /// </summary>
        private static Dictionary<int, double> LastCpuTimes = new Dictionary<int, double>();
        /// <summary>
        /// Read plus write byte totals per PID from the previous sample, used like LastCpuTimes to
        /// turn totals into a rate.
        /// </summary>
        private static Dictionary<int, ulong> LastIoBytes = new Dictionary<int, ulong>();
        /// <summary>
        /// UTC time of the previous sample. MinValue means no baseline has been taken yet.
        /// </summary>
        private static DateTime LastSample = DateTime.MinValue;
        /// <summary>
        /// ReadGpuUsage parses a PID from group 1 of a match on a counter instance name.
        /// </summary>
        private static readonly Regex PidPattern = new Regex(Resources2.Strings.aKg(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Processes with these names are skipped entirely during aggregation, in any letter case.
        /// </summary>
        private static readonly HashSet<string> ExcludedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { Resources2.Strings.aIj(), Resources2.Strings.aIK(), Resources2.Strings.aIk(), Resources2.Strings.aIL(), Resources2.Strings.aKH() };

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetProcessIoCounters(IntPtr process, out IoCounters counters);

        /// <summary>
        /// Sequential layout keeps the six 64-bit fields in the order GetProcessIoCounters fills
        /// them. Only ReadBytes and WriteBytes are used.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct IoCounters { public ulong ReadOperations, WriteOperations, OtherOperations, ReadBytes, WriteBytes, OtherBytes; }

        /// <summary>
        /// Running totals for every instance that shares one process name.
        /// </summary>
        private sealed class ProcessAccumulator
        {
            public string Name;
            public double CpuPercent;
            public double SharePercent;
            public long WorkingSet;
            public double IoRate;
            public int Instances;
            /// <summary>
            /// Default priority text, kept when PriorityClass cannot be read.
            /// </summary>
            public string Priority = Resources2.Strings.n();
        }

        /// <summary>
        /// Once a probe has failed, gpuAvailable stays false and every later ReadGpuUsage call
        /// returns an empty map at once.
        /// </summary>
        private static bool gpuProbed;
        private static bool gpuAvailable;

        /// <summary>
        /// Returns share percent per PID, leaving out values of 0.05 or below. The result is empty
        /// when the category is missing, has no instances, or any setup step throws.
        /// </summary>
        private static Dictionary<int, double> ReadGpuUsage()
        {
            var usage = new Dictionary<int, double>();
            if (gpuProbed && !gpuAvailable) return usage;
            try
            {
                if (!gpuProbed)
                {
                    gpuProbed = true;
                    gpuAvailable = PerformanceCounterCategory.Exists(Resources2.Strings.aKB());
                    if (!gpuAvailable) return usage;
                }
                var category = new PerformanceCounterCategory(Resources2.Strings.aKB());
                var names = category.GetInstanceNames();
                // An empty instance list also disables probing for every later call.
                if (names == null || names.Length == 0) { gpuAvailable = false; return usage; }

                var counters = new List<Tuple<int, PerformanceCounter>>();
                foreach (var name in names)
                {
                    // Only instance names that contain one of four substrings are read.
                    if (name.IndexOf(Resources2.Strings.aKb(), StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf(Resources2.Strings.aKC(), StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf(Resources2.Strings.aKc(), StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf(Resources2.Strings.aKD(), StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        var m = PidPattern.Match(name);
                        // PIDs of 4 or below are ignored here, as they are in the CPU sampling.
                        if (m.Success && int.TryParse(m.Groups[1].Value, out int pid) && pid > 4)
                        {
                            PerformanceCounter c = null;
                            // The first NextValue only primes the counter. The value that counts
                            // comes from the second read after the sleep. At most 90 counters are
                            // opened, and a counter whose setup fails is disposed at once.
                            try { c = new PerformanceCounter(Resources2.Strings.aKB(), Resources2.Strings.aKd(), name, true); c.NextValue(); counters.Add(Tuple.Create(pid, c)); if (counters.Count >= 90) break; } catch { c?.Dispose(); }
                        }
                    }
                }
                if (counters.Count == 0) return usage;
                // Gives every primed counter a 160 ms interval before it is read again.
                System.Threading.Thread.Sleep(160);
                foreach (var item in counters)
                {
                    // Several instances can map to one PID. Their values are summed and capped at
                    // 100, so readings of 60 and 55 store 100. Each counter is disposed after its
                    // read, whether or not the read succeeded.
                    try { var val = item.Item2.NextValue(); if (val > 0.05) { usage.TryGetValue(item.Item1, out double existing); usage[item.Item1] = Math.Min(100.0, existing + val); } }
                    catch { }
                    finally { try { item.Item2.Dispose(); } catch { } }
                }
            }
            catch { gpuProbed = true; gpuAvailable = false; }
            return usage;
        }

        /// <summary>
        /// Records the baseline CPU seconds and I/O byte totals for every PID above 4. A process
        /// that throws is left out, and each Process object is disposed.
        /// </summary>
        private static void TakeSnapshot(out Dictionary<int, double> cpuTimes, out Dictionary<int, ulong> ioBytes)
        {
            cpuTimes = new Dictionary<int, double>();
            ioBytes = new Dictionary<int, ulong>();
            foreach (var p in Process.GetProcesses())
            {
                try
                {
                    int pid = p.Id;
                    if (pid <= 4) continue;
                    cpuTimes[pid] = p.TotalProcessorTime.TotalSeconds;
                    // A byte total is stored only when the native call succeeds. If getting the
                    // Handle throws, the catch drops the rest of that process, but its CPU time
                    // has already been stored.
                    if (GetProcessIoCounters(p.Handle, out var counters)) ioBytes[pid] = counters.ReadBytes + counters.WriteBytes;
                }
                catch { }
                finally { try { p.Dispose(); } catch { } }
            }
        }

        /// <summary>
        /// Returns up to ten rows, ranked by a weighted score. gpuLoad is used only in the fallback
        /// split. focusName matches any name that contains it, and foregroundName must match a name
        /// exactly. Calls run one at a time under SyncRoot.
        /// </summary>
        public static List<ProcessUsage> GetTopProcesses(int gpuLoad, string focusName = "", string foregroundName = "")
        {
            lock (SyncRoot)
            {
                var utcNow = DateTime.UtcNow;
                // elapsed is the time since the previous sample in seconds, or 0 when there is
                // none.
                double elapsed = LastSample == DateTime.MinValue ? 0 : (utcNow - LastSample).TotalSeconds;
                // With no usable baseline, this takes one, waits 320 ms and measures against it.
                // Calls less than 0.25 s apart wait 260 ms instead. In both cases elapsed is at
                // least 0.25 s, so a rate is never divided by a tiny interval.
                if (LastSample == DateTime.MinValue || elapsed > 600) { TakeSnapshot(out LastCpuTimes, out LastIoBytes); LastSample = DateTime.UtcNow; System.Threading.Thread.Sleep(320); utcNow = DateTime.UtcNow; elapsed = Math.Max(0.25, (utcNow - LastSample).TotalSeconds); }
                else if (elapsed < 0.25) { System.Threading.Thread.Sleep(260); utcNow = DateTime.UtcNow; elapsed = Math.Max(0.25, (utcNow - LastSample).TotalSeconds); }

                var gpuPerPid = ReadGpuUsage();
                var tempCpu = new Dictionary<int, double>();
                var tempIo = new Dictionary<int, ulong>();
                var agg = new Dictionary<string, ProcessAccumulator>(StringComparer.OrdinalIgnoreCase);
                // CPU percent is scaled to all logical cores, so one fully busy thread on 8 cores
                // reads as 12.5.
                int cores = Math.Max(1, Environment.ProcessorCount);

                foreach (var p in Process.GetProcesses())
                {
                    try
                    {
                        int pid = p.Id;
                        string name = p.ProcessName;
                        if (pid <= 4 || string.IsNullOrEmpty(name) || ExcludedNames.Contains(name)) continue;
                        // Unreadable CPU time becomes 0 and is still stored as the new baseline.
                        double cpuTime = 0; try { cpuTime = p.TotalProcessorTime.TotalSeconds; } catch { }
                        tempCpu[pid] = cpuTime;
                        double cpu = 0;
                        // Example: with 2 cores and elapsed of 0.5 s, 0.4 CPU seconds used gives
                        // 0.4 / (0.5 × 2) × 100 = 40. A new PID, or a total lower than before,
                        // gives 0.
                        if (LastCpuTimes.TryGetValue(pid, out double prev) && cpuTime >= prev) cpu = Math.Min(100.0, ((cpuTime - prev) / (elapsed * cores)) * 100.0);
                        ulong ioBytes = 0;
                        try { if (GetProcessIoCounters(p.Handle, out var counters)) ioBytes = counters.ReadBytes + counters.WriteBytes; } catch { }
                        tempIo[pid] = ioBytes;
                        double ioRate = 0;
                        // Gives KB per second. Example: 1,048,576 bytes over 2 s gives 512. The
                        // check that the total has not dropped also keeps the unsigned subtraction
                        // from wrapping.
                        if (LastIoBytes.TryGetValue(pid, out ulong previousIo) && ioBytes >= previousIo) ioRate = (ioBytes - previousIo) / (elapsed * 1024.0);
                        long work = 0; try { work = p.WorkingSet64; } catch { }
                        string pri = Resources2.Strings.n(); try { pri = p.PriorityClass.ToString(); } catch { }
                        double gpu = 0; gpuPerPid.TryGetValue(pid, out gpu);
                        // Instances are grouped by name in any letter case. A new group starts
                        // with the priority of its first instance.
                        if (!agg.TryGetValue(name, out var item)) { item = new ProcessAccumulator { Name = name, Priority = pri }; agg[name] = item; }
                        item.CpuPercent += cpu; item.SharePercent += gpu; item.WorkingSet += work; item.IoRate += ioRate; item.Instances += 1;
                        // An instance whose priority equals one of three strings overrides the
                        // group's priority, and the last such instance wins.
                        if (pri == Resources2.Strings.CX() || pri == Resources2.Strings.aKE() || pri == Resources2.Strings.aKe()) item.Priority = pri;
                    }
                    catch { }
                    finally { try { p.Dispose(); } catch { } }
                }

                // Commits this pass as the next baseline. LastSample is set after enumeration, so
                // the next interval starts here.
                LastCpuTimes = tempCpu; LastIoBytes = tempIo; LastSample = DateTime.UtcNow;
                double gpuTotal = agg.Values.Sum(x => x.SharePercent);
                // The fallback split runs only when the measured shares add up to less than 0.5
                // and the caller reports a nonzero load.
                if (gpuTotal < 0.5 && gpuLoad > 0)
                {
                    var weights = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                    foreach (var kv in agg)
                    {
                        string name = kv.Key; double w = 0;
                        // Each name takes the first rule that matches: focus 12, foreground 5
                        // (unless it equals one excluded name), then pattern 10, pattern 2.2,
                        // exact name 1.6, or a last pattern at 1.2 plus 0.15 per CPU percent,
                        // capped at 2 extra.
                        if (!string.IsNullOrEmpty(focusName) && name.IndexOf(focusName, StringComparison.OrdinalIgnoreCase) >= 0) w = 12;
                        else if (!string.IsNullOrEmpty(foregroundName) && string.Equals(name, foregroundName, StringComparison.OrdinalIgnoreCase) && !string.Equals(name, Resources2.Strings.pB(), StringComparison.OrdinalIgnoreCase)) w = 5;
                        else if (Regex.IsMatch(name, Resources2.Strings.aKF(), RegexOptions.IgnoreCase)) w = 10;
                        else if (Regex.IsMatch(name, Resources2.Strings.aKf(), RegexOptions.IgnoreCase)) w = 2.2;
                        else if (string.Equals(name, Resources2.Strings.aIo(), StringComparison.OrdinalIgnoreCase)) w = 1.6;
                        else if (Regex.IsMatch(name, Resources2.Strings.aKG(), RegexOptions.IgnoreCase)) w = 1.2 + Math.Min(2, kv.Value.CpuPercent * 0.15);
                        // A name with weight zero keeps its measured share.
                        if (w > 0) weights[name] = w;
                    }
                    double sum = weights.Values.Sum();
                    if (sum > 0)
                    {
                        // Example: gpuLoad 60 with weights 12 and 3 gives a sum of 15, so the
                        // names get 48.0 and 12.0. This replaces the measured value for weighted
                        // names.
                        foreach (var kv in weights) agg[kv.Key].SharePercent = Math.Round(gpuLoad * (kv.Value / sum), 1);
                    }
                }

                // Score is CPU × 3.5, plus share × 2.8, plus working set in units of 180 MB, plus
                // I/O KB/s ÷ 512 capped at 15. Rows are then clamped to 100, rounded and given an
                // instance count in the name when there is more than one instance.
                var top = agg.Values
                    .OrderByDescending(x => x.CpuPercent * 3.5 + x.SharePercent * 2.8 + (x.WorkingSet / (1024.0 * 1024.0 * 180.0)) + Math.Min(15, x.IoRate / 512.0))
                    .Take(10)
                    .Select(x => new ProcessUsage
                    {
                        Name = x.Instances > 1 ? x.Name + Resources2.Strings.cP() + x.Instances + Resources2.Strings.aY() : x.Name,
                        CpuPercent = Math.Round(Math.Min(100, x.CpuPercent), 1),
                        SharePercent = Math.Round(Math.Min(100, x.SharePercent), 1),
                        MemoryMb = (int)Math.Round(x.WorkingSet / (1024.0 * 1024.0)),
                        IoRate = Math.Round(x.IoRate, 1),
                        Priority = x.Priority,
                        InstanceCount = x.Instances
                    })
                    .ToList();
                return top;
            }
        }
    }

    /// <summary>
    /// One returned row. CpuPercent and SharePercent are at most 100 and have one decimal. MemoryMb
    /// is in whole MiB, and IoRate is in KB per second.
    /// </summary>
    public class ProcessUsage
    {
        public string Name = Resources2.Strings.DefaultText();
        public double CpuPercent;
        public double SharePercent;
        public int MemoryMb;
        public double IoRate;
        public string Priority = Resources2.Strings.n();
        public int InstanceCount = 1;
    }
}
