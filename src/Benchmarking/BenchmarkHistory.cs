/*
 * Runs a timer-latency benchmark, summarizes it, and keeps the most recent result in a key=value
 * text file. RunBenchmark samples sleep overshoot and, every half second, a LiveHealthProbe
 * reading, while a DriverLatencyTracer collects per-driver events. It then reduces the samples to
 * percentiles and averages and has BuildSummary pick a single verdict string. SaveHistory writes
 * only completed results, and LoadHistory reads them back, rebuilding the summary from the stored
 * numbers. Both persistence methods catch every exception, so callers get null or a log entry
 * instead of a throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using App.Data;

namespace Benchmarking
{
    public static class BenchmarkHistory
    {
        /// <summary>
        /// Resolved through StorageLocation.ResolvePath on every access rather than cached.
        /// </summary>
        private static string HistoryFile { get { return StorageLocation.ResolvePath(Resources2.Strings.Bby()); } }

        /// <summary>
        /// Returns null when the file is absent, when the Resources2.Strings.BbZ() key is missing,
        /// or when any step throws; otherwise returns a result marked Completed.
        /// </summary>
        public static BenchmarkResult LoadHistory()
        {
            try
            {
                if (!File.Exists(HistoryFile))
                {
                    return null;
                }
                // Keys are compared ignoring case, and a key that appears again later in the file
                // replaces the earlier value.
                Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string[] lines = File.ReadAllLines(HistoryFile, Encoding.UTF8);
                for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
                {
                    string line = lines[lineIndex];
                    int separator = line.IndexOf('=');
                    // A separator at index 0 means an empty key, and -1 means there is no '=' at
                    // all; both lines are skipped. For "a=b=c" the key is "a" and the value is
                    // "b=c".
                    if (separator <= 0)
                    {
                        continue;
                    }
                    values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
                if (!values.ContainsKey(Resources2.Strings.BbZ()))
                {
                    return null;
                }
                BenchmarkResult result = new BenchmarkResult
                {
                    Completed = true
                };
                // A missing or unparsable duration falls back to 15 seconds, and every other
                // metric falls back to 0.
                result.DurationSeconds = (int)ReadDouble(values, Resources2.Strings.Bbz(), 15.0);
                result.TimerMs = ReadDouble(values, Resources2.Strings.BCA(), 0.0);
                result.TimerMinMs = ReadDouble(values, Resources2.Strings.BCa(), 0.0);
                result.MedianLatency = ReadDouble(values, Resources2.Strings.BCB(), 0.0);
                result.P99Latency = ReadDouble(values, Resources2.Strings.BbZ(), 0.0);
                result.MaxLatency = ReadDouble(values, Resources2.Strings.BCb(), 0.0);
                result.SpikeCount = (int)ReadDouble(values, Resources2.Strings.BCC(), 0.0);
                result.DpcPercent = ReadDouble(values, Resources2.Strings.BCc(), 0.0);
                result.PeakDpcPercent = ReadDouble(values, Resources2.Strings.BCD(), 0.0);
                result.InterruptPercent = ReadDouble(values, Resources2.Strings.BCd(), 0.0);
                result.BackgroundCpuPercent = ReadDouble(values, Resources2.Strings.BCE(), 0.0);
                result.ThrottlePercent = ReadDouble(values, Resources2.Strings.BCe(), 0.0);
                DateTime timestamp;
                // Timestamp is kept only when it parses under the invariant culture with
                // round-trip kind; otherwise it stays at the DateTime default.
                if (values.ContainsKey(Resources2.Strings.BCF()) && DateTime.TryParse(values[Resources2.Strings.BCF()], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out timestamp))
                {
                    result.Timestamp = timestamp;
                }
                // Hotspots are never stored, so the field keeps its empty initial list and
                // BuildSummary goes straight to its metric-based branches.
                result.Summary = BuildSummary(result);
                return result;
            }
            catch
            {
                return null;
            }
        }

        public static void SaveHistory(BenchmarkResult result)
        {
            // Cancelled or unfinished runs are not persisted, so the last completed result on disk
            // survives.
            if (result == null || !result.Completed)
            {
                return;
            }
            try
            {
                // Each entry is a resource prefix followed by the value. Numbers are formatted
                // with the invariant culture so that ReadDouble's invariant parse reads them back
                // on any locale.
                string[] lines = new string[]
                {
                    Resources2.Strings.BCf() + result.Timestamp.ToString(Resources2.Strings.abL(), CultureInfo.InvariantCulture),
                    Resources2.Strings.BCG() + result.DurationSeconds,
                    Resources2.Strings.BCg() + result.TimerMs.ToString(Resources2.Strings.BCH(), CultureInfo.InvariantCulture),
                    Resources2.Strings.BCh() + result.TimerMinMs.ToString(Resources2.Strings.BCH(), CultureInfo.InvariantCulture),
                    Resources2.Strings.BCI() + result.MedianLatency.ToString(Resources2.Strings.FF(), CultureInfo.InvariantCulture),
                    Resources2.Strings.BCi() + result.P99Latency.ToString(Resources2.Strings.FF(), CultureInfo.InvariantCulture),
                    Resources2.Strings.BCJ() + result.MaxLatency.ToString(Resources2.Strings.FF(), CultureInfo.InvariantCulture),
                    Resources2.Strings.BCj() + result.SpikeCount,
                    Resources2.Strings.BCK() + result.DpcPercent.ToString(Resources2.Strings.iI(), CultureInfo.InvariantCulture),
                    Resources2.Strings.BCk() + result.PeakDpcPercent.ToString(Resources2.Strings.iI(), CultureInfo.InvariantCulture),
                    Resources2.Strings.BCL() + result.InterruptPercent.ToString(Resources2.Strings.iI(), CultureInfo.InvariantCulture),
                    Resources2.Strings.BCl() + result.BackgroundCpuPercent.ToString(Resources2.Strings.FF(), CultureInfo.InvariantCulture),
                    Resources2.Strings.BCM() + result.ThrottlePercent.ToString(Resources2.Strings.Z(), CultureInfo.InvariantCulture)
                };
                // Overwrites the whole file, so only one result is kept, and writes UTF-8 without
                // a byte order mark.
                File.WriteAllLines(HistoryFile, lines, new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a failed save never interrupts the caller.
                Logger.Write(Resources2.Strings.BCm() + ex.Message);
            }
        }

        /// <summary>
        /// Blocks the calling thread for the full duration. shouldCancel and progress may be null,
        /// and progress receives a percentage from 0 to 100 plus a status text.
        /// </summary>
        public static BenchmarkResult RunBenchmark(int seconds, Func<bool> shouldCancel, Action<int, string> progress)
        {
            // Clamps the duration to 3–60 seconds; for example, 90 becomes 60 and 1 becomes 3.
            seconds = Math.Max(3, Math.Min(60, seconds));
            BenchmarkResult result = new BenchmarkResult();
            result.Timestamp = DateTime.Now;
            result.DurationSeconds = seconds;
            result.TimerMs = NativeSystemInfo.GetTimerResolutionMs();
            result.TimerMinMs = NativeSystemInfo.GetMinimumTimerResolutionMs();
            LiveHealthProbe probe = new LiveHealthProbe();
            probe.Start();
            DriverLatencyTracer tracer = new DriverLatencyTracer();
            tracer.Start();
            List<double> latencies = new List<double>();
            List<double> dpcLoads = new List<double>();
            List<double> interruptLoads = new List<double>();
            List<double> backgroundCpuLoads = new List<double>();
            List<double> throttleLoads = new List<double>();
            // Converts Stopwatch ticks to microseconds. With a 10,000,000 Hz frequency, each tick
            // is 0.1 µs.
            double ticksToMicroseconds = 1000000.0 / Stopwatch.Frequency;
            Stopwatch total = Stopwatch.StartNew();
            Stopwatch sampleTimer = Stopwatch.StartNew();
            int lastPercent = -1;
            try
            {
                // Declared outside the loop so the progress text reports the most recent overshoot
                // sample.
                double excess;
                while (total.Elapsed.TotalSeconds < seconds)
                {
                    // Cancelling returns the partial result with Completed still false. The
                    // finally block still stops the tracer, and SaveHistory will ignore the
                    // result.
                    if (shouldCancel != null && shouldCancel())
                    {
                        return result;
                    }
                    long before = Stopwatch.GetTimestamp();
                    // Each sample measures how far a 1 ms sleep overshoots. For example, 1,350 µs
                    // elapsed gives 350 µs excess, and anything under 1,000 µs counts as 0.
                    Thread.Sleep(1);
                    long after = Stopwatch.GetTimestamp();
                    double elapsed = (after - before) * ticksToMicroseconds;
                    excess = Math.Max(0.0, elapsed - 1000.0);
                    latencies.Add(excess);
                    // Restarting the timer spaces probe reads about 500 ms apart, giving roughly
                    // two readings per second regardless of how many sleep samples ran.
                    if (sampleTimer.ElapsedMilliseconds >= 500)
                    {
                        sampleTimer.Restart();
                        HealthReading reading = probe.Read();
                        dpcLoads.Add(reading.DpcPercent);
                        interruptLoads.Add(reading.InterruptPercent);
                        backgroundCpuLoads.Add(reading.BackgroundCpuPercent);
                        throttleLoads.Add(reading.ThrottlePercent);
                        // Capped at 99 so that 100 is reported only by the completion call after
                        // the results are computed. For example, 7.4 s of a 10 s run gives 74.
                        int percent = Math.Min(99, (int)Math.Round(100.0 * total.Elapsed.TotalSeconds / seconds));
                        // Progress fires only when the rounded percentage changes, which limits
                        // callbacks to at most one per distinct value.
                        if (percent != lastPercent && progress != null)
                        {
                            lastPercent = percent;
                            int remaining = Math.Max(0, seconds - (int)total.Elapsed.TotalSeconds);
                            progress(percent, Resources2.Strings.BCN() + remaining + Resources2.Strings.BCn() + reading.DpcPercent.ToString(Resources2.Strings.FF()) + Resources2.Strings.BCO() + excess.ToString(Resources2.Strings.aB()) + Resources2.Strings.BCo());
                        }
                    }
                }
            }
            finally
            {
                // Runs on normal exit, cancellation or exception, so the tracer is always stopped
                // and its event count and top drivers are copied into the result.
                tracer.Stop();
                result.TotalEvents = tracer.TotalEvents;
                result.Hotspots = tracer.TopDrivers(8);
            }
            if (latencies.Count > 0)
            {
                // Sorted ascending so that Percentile can index directly and the last element is
                // the maximum.
                latencies.Sort();
                result.MedianLatency = Percentile(latencies, 0.5);
                result.P99Latency = Percentile(latencies, 0.99);
                result.MaxLatency = latencies[latencies.Count - 1];
                result.SpikeCount = latencies.Count(IsSpike);
            }
            // The four probe lists grow together, so checking dpcLoads is enough to know all of
            // them have entries.
            if (dpcLoads.Count > 0)
            {
                result.DpcPercent = dpcLoads.Average();
                result.PeakDpcPercent = dpcLoads.Max();
                result.InterruptPercent = interruptLoads.Average();
                result.BackgroundCpuPercent = backgroundCpuLoads.Average();
                result.ThrottlePercent = throttleLoads.Average();
            }
            // Timer resolution is read again after the run, replacing the value captured at the
            // start.
            result.TimerMs = NativeSystemInfo.GetTimerResolutionMs();
            result.Completed = true;
            result.Summary = BuildSummary(result);
            if (progress != null)
            {
                progress(100, Resources2.Strings.BCP());
            }
            Logger.Write(Resources2.Strings.BCp() + seconds + Resources2.Strings.BCQ() + result.TimerMs.ToString(Resources2.Strings.FF()) + Resources2.Strings.BCq() + result.MedianLatency.ToString(Resources2.Strings.aB()) + Resources2.Strings.BCR() + result.P99Latency.ToString(Resources2.Strings.aB()) + Resources2.Strings.BCr() + result.DpcPercent.ToString(Resources2.Strings.FF()) + Resources2.Strings.BCS() + result.PeakDpcPercent.ToString(Resources2.Strings.FF()) + Resources2.Strings.BCs());
            return result;
        }

        /// <summary>
        /// Checks are ordered by priority and the first match wins. Hotspots[0] is taken as the
        /// worst driver. For example, with P99 2,500 µs, peak DPC 3%, timer 1.0 ms and average DPC
        /// 2%, no earlier check matches and the background-CPU text is returned.
        /// </summary>
        private static string BuildSummary(BenchmarkResult result)
        {
            Hotspot top = ((result.Hotspots != null && result.Hotspots.Count > 0) ? result.Hotspots[0] : null);
            // A top driver whose longest event reaches 1,000 µs overrides every metric-based
            // verdict.
            if (top != null && top.LongestUs >= 1000.0)
            {
                return Resources2.Strings.BCT() + top.DriverName + Resources2.Strings.cP() + top.DriverPath + Resources2.Strings.BCt() + top.LongestUs.ToString(Resources2.Strings.aB()) + Resources2.Strings.BCU();
            }
            if (result.PeakDpcPercent >= 5.0 || result.P99Latency >= 3000.0)
            {
                return Resources2.Strings.BCu();
            }
            if (result.TimerMs > 1.2)
            {
                return Resources2.Strings.BCV() + result.TimerMs.ToString(Resources2.Strings.FF()) + Resources2.Strings.BCv();
            }
            // The good-result text names the top driver only as a detail, because a driver at
            // 1,000 µs or more would already have returned above.
            if (result.DpcPercent <= 1.0 && result.P99Latency < 1200.0)
            {
                return Resources2.Strings.BCW() + ((top != null) ? (Resources2.Strings.BCX() + top.DriverName + Resources2.Strings.BCx() + top.LongestUs.ToString(Resources2.Strings.aB()) + Resources2.Strings.BCY()) : Resources2.Strings.BCw());
            }
            return Resources2.Strings.BCy() + result.BackgroundCpuPercent.ToString(Resources2.Strings.aB()) + Resources2.Strings.BCZ();
        }

        /// <summary>
        /// Uses nearest rank on an already sorted list. For 200 samples at 0.99, ceil(198) − 1
        /// gives index 197; for 5 samples at 0.5, ceil(2.5) − 1 gives index 2. The index is
        /// clamped, so a fraction of 0 still returns the first element.
        /// </summary>
        private static double Percentile(List<double> sorted, double fraction)
        {
            if (sorted.Count == 0)
            {
                return 0.0;
            }
            int index = (int)Math.Ceiling(fraction * sorted.Count) - 1;
            index = Math.Max(0, Math.Min(sorted.Count - 1, index));
            return sorted[index];
        }

        private static double ReadDouble(Dictionary<string, string> values, string key, double fallback)
        {
            string text;
            double value;
            // NumberStyles.Any with the invariant culture accepts signs, thousands separators and
            // exponents; a missing key or failed parse returns the fallback.
            if (!values.TryGetValue(key, out text) || !double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                return fallback;
            }
            return value;
        }

        /// <summary>
        /// An excess of 1,500 µs or more counts as a spike, meaning the 1 ms sleep took at least
        /// 2.5 ms.
        /// </summary>
        private static bool IsSpike(double latency)
        {
            return latency >= 1500.0;
        }
    }
}
