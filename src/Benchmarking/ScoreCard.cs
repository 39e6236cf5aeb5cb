using System;

namespace Benchmarking
{
    public class ScoreCard
    {
        public DateTime Recorded;

        public int Attempts;

        public int SampleCount;

        public double Throughput;

        public double Stability;

        public double Responsiveness;

        public double Efficiency;

        public double Reliability;

        public int Rank;

        public bool IsValid { get { return SampleCount >= 20 && Throughput > 0; } }

        public string Headline = Resources2.Strings.iW();

        public string Details = Resources2.Strings.DefaultText();
    }
}
