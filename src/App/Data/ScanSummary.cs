namespace App.Data
{
    public class ScanSummary
    {
        public bool IsFlagged;
        public int TotalCount;
        public int ErrorCount;
        public int WarningCount;
        public int InfoCount;
        public int Severity;
        public int Priority;
        public int Weight;
        public int Threshold;
        public int Limit;
        public int ListStore;
        public string Summary = Resources2.Strings.DefaultText();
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
