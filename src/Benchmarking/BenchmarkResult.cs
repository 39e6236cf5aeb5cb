using System;
using System.Collections.Generic;

namespace Benchmarking
{
    public class BenchmarkResult
    {
        public DateTime Timestamp;

        public int DurationSeconds;

        public bool Completed;

        public double CpuUsage;

        public double MemoryUsage;

        public double MedianLatency;

        public double P99Latency;

        public double MaxLatency;

        public int SpikeCount;

        public double AverageCpu;

        public double PeakCpu;

        public double AverageMemory;

        public double AverageGpuLoad;

        public double AverageGpuTemp;

        public int TotalEvents;

        public List<Hotspot> Hotspots = new List<Hotspot>();

        public string Summary = Resources2.Strings.DefaultText();
    }
}
