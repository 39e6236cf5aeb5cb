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
        public bool IsThrottled;
        public int Temperature;
        public int MaxTemperature;
        public int HotThreshold;
        public int WheaErrorCount;

        public bool BlockedByWhea
        {
            get { return WheaErrorCount > 0; }
        }

        public bool HotGuard
        {
            get { return HotThreshold >= 92; }
        }

        public string Reason = Resources2.Strings.DefaultText();
        public string Source = Resources2.Strings.DefaultText();
    }
}
