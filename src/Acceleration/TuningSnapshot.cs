/*
 * Holds the results of one timed run as plain public fields: a timestamp, numeric measurements
 * including per-hop latencies, text fields preset from resource strings, and two string lists. The
 * lists start empty rather than null, so results can be appended without a null check.
 */
using System;
using System.Collections.Generic;

namespace Acceleration
{
    public class TuningSnapshot
    {
        public DateTime Timestamp;
        public bool Enabled;
        public double Latency;
        public double Jitter;
        public double LossPercent;
        /// <summary>
        /// Packet counts are stored as double, like the other measurements.
        /// </summary>
        public double PacketsLost;
        public double PacketsSent;
        public double Points;
        public double Score;
        public double FirstHopLatency;
        public double SecondHopLatency;
        public double ThirdHopLatency;
        public string ProfileName = Resources2.Strings.gu();
        public string Title = Resources2.Strings.aNY();
        public string ConnectionType = Resources2.Strings.DefaultText();
        public string Grade = Resources2.Strings.aNy();
        public string AdapterName = Resources2.Strings.Dp();
        public string Host = Resources2.Strings.DQ();
        public string Verdict = Resources2.Strings.DefaultText();
        public string Advice = Resources2.Strings.DefaultText();
        public List<string> RecommendedTweaks = new List<string>();
        public List<string> Findings = new List<string>();
        public string Error = Resources2.Strings.DefaultText();
    }
}
