using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace App.Data
{
    /// <summary>Samples Windows' performance counters while a game or a probe runs: DPC and interrupt time, the CPU's
    /// power/thermal limit and core clocks, the CPU used beside the foreground program, and hard page faults. Also
    /// counts the hardware error (WHEA) events of the System log.</summary>
    public class LiveHealthProbe
    {
        private readonly object syncRoot = new object();
        private readonly List<PerformanceCounter> corePerformance = new List<PerformanceCounter>();
        private PerformanceCounter dpcTime;
        private PerformanceCounter interruptTime;
        private PerformanceCounter processorTime;
        private PerformanceCounter performanceLimit;
        private PerformanceCounter nominalFrequency;
        private PerformanceCounter pageReads;
        private bool started;
        private DateTime lastRead;
        private uint foregroundPid;
        private TimeSpan foregroundCpu;

        public void Start()
        {
            lock (syncRoot)
            {
                if (started) return;
                started = true;
                dpcTime = Open("Processor", "% DPC Time", "_Total");
                interruptTime = Open("Processor", "% Interrupt Time", "_Total");
                processorTime = Open("Processor", "% Processor Time", "_Total");
                performanceLimit = Open("Processor Information", "% Performance Limit", "_Total");
                nominalFrequency = Open("Processor Information", "Processor Frequency", "_Total");
                pageReads = Open("Memory", "Page Reads/sec", null);
                try
                {
                    foreach (string instance in new PerformanceCounterCategory("Processor Information").GetInstanceNames())
                    {
                        if (instance.IndexOf("_Total", StringComparison.OrdinalIgnoreCase) >= 0) continue;
                        PerformanceCounter core = Open("Processor Information", "% Processor Performance", instance);
                        if (core != null) corePerformance.Add(core);
                    }
                }
                catch { }
                lastRead = DateTime.UtcNow;
            }
        }

        /// <summary>The values since the previous reading (the first one after Start has no rates yet).</summary>
        public HealthReading Read()
        {
            lock (syncRoot)
            {
                if (!started) Start();
                DateTime now = DateTime.UtcNow;
                double seconds = Math.Max(0.001, (now - lastRead).TotalSeconds);
                lastRead = now;
                HealthReading reading = new HealthReading
                {
                    DpcPercent = Next(dpcTime),
                    InterruptPercent = Next(interruptTime),
                    ThrottlePercent = (int)Math.Round(Next(performanceLimit)),
                    HardFaultRate = Next(pageReads)
                };
                double nominal = Next(nominalFrequency);
                List<double> clocks = corePerformance.Select(core => nominal * Next(core) / 100.0).Where(mhz => mhz > 0).ToList();
                if (clocks.Count > 0)
                {
                    reading.MaxClockMhz = (int)Math.Round(clocks.Max());
                    reading.MinClockMhz = (int)Math.Round(clocks.Min());
                }
                reading.IsThrottling = reading.ThrottlePercent >= 10;
                reading.BackgroundCpuPercent = Math.Max(0, Next(processorTime) - ForegroundCpuPercent(seconds));
                reading.PageFaultCount = (long)Math.Round(reading.HardFaultRate * seconds);
                return reading;
            }
        }

        /// <summary>Hardware error events (WHEA-Logger, System log) since the given time: their number and the newest one's
        /// text.</summary>
        public static Tuple<int, string> CountEventsSince(DateTime sinceUtc)
        {
            try { return ReadHardwareErrors(sinceUtc); }
            catch { return Tuple.Create(0, ""); } // no event log reader (not Windows)
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Tuple<int, string> ReadHardwareErrors(DateTime sinceUtc)
        {
            int count = 0;
            string detail = "";
            string query = "*[System[Provider[@Name='Microsoft-Windows-WHEA-Logger'] and TimeCreated[@SystemTime>='"
                + sinceUtc.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "']]]";
            EventLogQuery logQuery = new EventLogQuery("System", PathType.LogName, query) { ReverseDirection = true };
            using (EventLogReader reader = new EventLogReader(logQuery))
            {
                for (EventRecord record = reader.ReadEvent(); record != null; record = reader.ReadEvent())
                {
                    using (record)
                    {
                        count++;
                        if (count == 1) detail = Describe(record);
                    }
                }
            }
            return Tuple.Create(count, detail);
        }

        private static string Describe(EventRecord record)
        {
            string text = null;
            try { text = record.FormatDescription(); }
            catch { }
            string when = record.TimeCreated.HasValue ? record.TimeCreated.Value.ToString("g", CultureInfo.CurrentCulture) + ": " : "";
            if (string.IsNullOrEmpty(text)) return when + "WHEA hardware error, event " + record.Id;
            return when + text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
        }

        private double ForegroundCpuPercent(double seconds)
        {
            uint pid;
            NativeSystemInfo.GetForegroundProcessName(out pid);
            double percent = 0;
            if (pid != 0)
            {
                try
                {
                    using (Process process = Process.GetProcessById((int)pid))
                    {
                        TimeSpan cpu = process.TotalProcessorTime;
                        if (pid == foregroundPid) percent = 100.0 * (cpu - foregroundCpu).TotalSeconds / seconds / Environment.ProcessorCount;
                        foregroundCpu = cpu;
                    }
                }
                catch { }
            }
            foregroundPid = pid;
            return percent;
        }

        private static PerformanceCounter Open(string category, string counter, string instance)
        {
            try
            {
                PerformanceCounter opened = instance == null ? new PerformanceCounter(category, counter, true) : new PerformanceCounter(category, counter, instance, true);
                opened.NextValue();
                return opened;
            }
            catch
            {
                return null;
            }
        }

        private static double Next(PerformanceCounter counter)
        {
            if (counter == null) return 0;
            try { return counter.NextValue(); }
            catch { return 0; }
        }
    }
}
