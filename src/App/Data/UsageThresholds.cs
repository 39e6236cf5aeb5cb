/*
 * Plain settings record for one device preset, including default fan curve points.
 */
namespace App.Data
{
    public class UsageThresholds
    {
        public string Manufacturer;
        public string Model;
        public string Preset;
        public string Note;
        public int CurrentValue;
        public int PeakValue;
        public int Voltage;
        public int MemoryClock;
        public int PowerLimit;
        public bool ZeroRpmFan;
        public bool CustomFanCurve;
        public bool CanDirectTune;
        public string FanCurveText;
        /// <summary>
        /// Five default temperature points, the same count as the five FanSpeeds defaults below.
        /// </summary>
        public int[] FanTemperatures = new int[] { 30, 50, 65, 78, 86 };
        public int[] FanSpeeds = new int[] { 30, 50, 70, 90, 100 };
    }
}
