/*
 * Holds one latency benchmark run: latencies are stored in microseconds and loads in percent, and
 * Completed stays false for cancelled runs.
 */
using System;
using System.Collections.Generic;

namespace Benchmarking
{
    public class BenchmarkResult
    {
        public DateTime Timestamp;

        public int DurationSeconds;

        public bool Completed;

        public double TimerMs;

        public double TimerMinMs;

        public double MedianLatency;

        public double P99Latency;

        public double MaxLatency;

        public int SpikeCount;

        public double DpcPercent;

        public double PeakDpcPercent;

        public double InterruptPercent;

        public double BackgroundCpuPercent;

        public double ThrottlePercent;

        public int TotalEvents;

        /// <summary>
        /// Starts empty, so a result loaded from history has no hotspots.
        /// </summary>
        public List<Hotspot> Hotspots = new List<Hotspot>();

        public string Summary = Resources2.Strings.DefaultText();
    }
}
