/*
 * Plain data for one hardware reading and for a saved thermal check, with two derived flags.
 */
namespace App.Data
{
    public class ScanSummary
    {
        public bool HasData;
        public int CoreClock;
        public int MemoryClock;
        public int Temperature;
        public int HotspotTemperature;
        public int FanRpm;
        public int FanPercent;
        public int GpuLoad;
        public int MemoryLoad;
        public int Voltage;
        public int PowerWatts;
        public string Vendor = Resources2.Strings.DefaultText();
    }

    public class ThermalStatus
    {
        public bool HasData;
        public int PeakClock;
        public int LowestClock;
        public int PeakTemperature;
        public int WheaErrorCount;

        /// <summary>
        /// True once any error is counted; a count of zero or below gives false.
        /// </summary>
        public bool BlockedByWhea
        {
            get { return WheaErrorCount > 0; }
        }

        /// <summary>
        /// The threshold is fixed at 92, so a peak of 92 gives true and 91 gives false.
        /// </summary>
        public bool HotGuard
        {
            get { return PeakTemperature >= 92; }
        }

        public string Label = Resources2.Strings.DefaultText();
        public string SavedAt = Resources2.Strings.DefaultText();
    }
}
