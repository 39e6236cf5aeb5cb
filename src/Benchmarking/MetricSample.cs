/*
 * Plain field record pairing report and gap counts with rate, gap-time and spread statistics; only
 * Label has an initializer.
 */
namespace Benchmarking
{
    public class MetricSample
    {
        public bool HasEnoughReports;

        public int GapCount;

        public int ReportCount;

        public int StandardRateHz;

        public double ReportsPerSecond;

        public double RateHz;

        public double MedianGapMs;

        public double P99GapMs;

        public double MaxGapMs;

        public double SpreadPercent;

        public string Label = Resources2.Strings.DefaultText();
    }
}
