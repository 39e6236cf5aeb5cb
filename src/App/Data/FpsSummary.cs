namespace App.Data
{
    /// <summary>Frame statistics of a whole capture (see LiveFpsMonitor.GetSummary).</summary>
    public class FpsSummary
    {
        public bool HasData;

        public int FrameCount;

        public double AverageFps;

        public double MedianFps;

        public double OnePercentLowFps;

        public double PointOnePercentLowFps;

        public double MaxFps;

        /// <summary>1 % low as a share of the average, in %.</summary>
        public double StabilityPercent;

        /// <summary>Standard deviation of the frame times, in ms.</summary>
        public double FrameTimeVariance;

        /// <summary>Frames slower than 2.5x the average frame time (and 25 ms).</summary>
        public int StutterCount;
    }
}
