namespace App.Data
{
    public class UsageThresholds
    {
        public string Manufacturer;
        public string Model;
        public string Product;
        public string Version;
        public int CurrentValue;
        public int PeakValue;
        public int AverageValue;
        public int MinimumValue;
        public int Percent;
        public bool IsWarning;
        public bool IsCritical;
        public bool IsExceeded;
        public string Label;
        public int[] WarningLevels = new int[] { 30, 50, 65, 78, 86 };
        public int[] CriticalLevels = new int[] { 30, 50, 70, 90, 100 };
    }
}
