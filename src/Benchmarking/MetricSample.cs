namespace Benchmarking
{
    public class MetricSample
    {
        public bool IsThrottled;

        public int Samples;

        public int Cores;

        public int Threads;

        public double MinMs;

        public double MaxMs;

        public double AvgMs;

        public double Jitter;

        public double Variance;

        public double Ratio;

        public string Label = Resources2.Strings.DefaultText();
    }
}
