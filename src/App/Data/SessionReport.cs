using System;
using System.Collections.Generic;

namespace App.Data
{
	public class SessionReport
	{
		public DateTime Started;

		public DateTime Ended;

		public TimeSpan Duration;

		public string Label;

		public int EventCount;

		public int ChunkCount;

		public int Width;

		public int Height;

		public bool IsReplay;

		public int Frames;

		public double MeanFps;

		public double MedianFps;

		public double MinFps;

		public double MaxFps;

		public double FpsDeviation;

		public double WarmupTime;

		public double CooldownTime;

		public double IdleTime;

		public double BusyTime;

		public int Dropped;

		public double Jitter;

		public int Resyncs;

		public bool Stable;

		public int Stalls;

		public int Skips;

		public int Reconnects;

		public int Gaps;

		public int Bursts;

		public int Overflows;

		public double Bandwidth;

		public bool Encrypted;

		public bool Compressed;

		public int Checkpoints;

		public int Rollbacks;

		public int Retries;

		public bool Verified;

		public double RttMean;

		public double RttMin;

		public double RttMax;

		public double RttDeviation;

		public int Hops;

		public double LoadAverage;

		public double CpuPeak;

		public double MemoryPeak;

		public double DiskWait;

		public long Payload;

		public int Slots;

		public int Lanes;

		public double Buffer;

		public double Backlog;

		public double Drift;

		public double Skew;

		public double Lag;

		public double Headroom;

		public double Margin;

		public double Spread;

		public ulong BytesRead;

		public ulong BytesWritten;

		public ulong BytesSent;

		public int Sessions;

		public double Weight;

		public double Score;

		public double Rank;

		public double Quality;

		public int Level;

		public int Priority;

		public int Tier;

		public string Caption = Resources2.Strings.DefaultText();

		public string Summary = Resources2.Strings.DefaultText();

		public string Notes = Resources2.Strings.DefaultText();

		public List<double> Samples = new List<double>();

		public List<double> Timings = new List<double>();

		public List<double> Factors = new List<double>();

		public List<int> Indices = new List<int>();

		public List<int> Offsets = new List<int>();

		public List<int> Markers = new List<int>();

		public List<double> Deltas = new List<double>();

		public List<double> Rates = new List<double>();

		public List<double> Ratios = new List<double>();

		public List<BackgroundProcess> BackgroundProcesses = new List<BackgroundProcess>();

		public List<Recommendation> Recommendations = new List<Recommendation>();

		public List<TweakAuditEntry> TweakAudit = new List<TweakAuditEntry>();
	}
}
