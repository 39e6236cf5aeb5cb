namespace App.Data
{
    /// <summary>One sample of the system's health while a game or a probe runs (see LiveHealthProbe.Read).</summary>
    public struct HealthReading
    {
        /// <summary>How much of the time the CPU ran below its nominal clock because of a power or thermal limit, in %.</summary>
        public int ThrottlePercent;

        /// <summary>Fastest and slowest core clock right now, in MHz.</summary>
        public int MaxClockMhz;

        public int MinClockMhz;

        public bool IsThrottling;

        /// <summary>CPU time spent in deferred procedure calls and in interrupt routines, in % of all CPU time.</summary>
        public double DpcPercent;

        public double InterruptPercent;

        /// <summary>CPU used by everything but the foreground program, in % of all CPU time.</summary>
        public double BackgroundCpuPercent;

        /// <summary>Hard page faults (pages read back from disk) per second, and their number since the last reading.</summary>
        public double HardFaultRate;

        public long PageFaultCount;
    }
}
