/*
 * Holds one session's results as public, mutable fields with no behaviour of its own, so whatever
 * fills it sets every value and nothing here checks ranges or agreement between fields. Strings
 * and lists start non-null, so an unfilled report reads as default text and empty series.
 */
using System;
using System.Collections.Generic;

namespace App.Data
{
	public class SessionReport
	{
		public DateTime Started;

		public DateTime Ended;

		/// <summary>
		/// Stored on its own; nothing in this class derives it from Started and Ended or keeps the
		/// three in agreement.
		/// </summary>
		public TimeSpan Duration;

		public string Label;

		public int SampleCount;

		public int LoadedSeconds;

		public int IdleSeconds;

		public int TabbedOutSeconds;

		/// <summary>
		/// Only a flag; this class does not clear or guard the FPS figures that follow when it is
		/// false.
		/// </summary>
		public bool HasFps;

		public int FrameCount;

		public double AverageFps;

		public double MedianFps;

		public double OnePercentLowFps;

		public double MaxFps;

		public double StabilityPercent;

		public double PointOnePercentLowFps;

		public double FrameTimeVariance;

		public double SlowFramePercent;

		public double ConsistencyPercent;

		public int CpuScore;

		public double MemoryBandwidth;

		public int StutterCount;

		/// <summary>
		/// Also just a flag; the GPU figures stay at zero unless something assigns them.
		/// </summary>
		public bool HasGpuData;

		public int MaxGpuClockMhz;

		public int MinGpuClockMhz;

		public int MaxGpuTemperature;

		public int MaxGpuHotspot;

		public int MaxGpuFanRpm;

		public int MaxGpuPowerWatts;

		public double AverageGpuLoad;

		public bool GpuClockDropped;

		public bool GpuTooHot;

		public int ThrottlePercent;

		public int ThrottledMaxClockMhz;

		public int ThrottledMinClockMhz;

		public bool CpuThrottled;

		public double TimerMs;

		public double AverageOvershootUs;

		public double P99OvershootUs;

		public double MaxOvershootUs;

		public int OvershootSpikeCount;

		public double AverageDpcInterruptPercent;

		public double PeakDpcInterruptPercent;

		public double BackgroundCpuPercent;

		public double HardFaultRate;

		/// <summary>
		/// A long, unlike the int counters around it, so a larger total fits.
		/// </summary>
		public long HardFaultCount;

		public int HardwareErrorCount;

		public int RecentHardwareErrorCount;

		public double MaxSliceFps;

		public double FramesUnder4MsPercent;

		public double Frames4To8MsPercent;

		public double Frames8To16MsPercent;

		public double FramesOver16MsPercent;

		public double AverageCpuPercent;

		public double PeakCpuPercent;

		public double CpuSaturatedPercent;

		/// <summary>
		/// These RAM figures are unsigned, so they cannot hold a negative value.
		/// </summary>
		public ulong AverageRamUsedMb;

		public ulong PeakRamUsedMb;

		public ulong MinRamAvailableMb;

		public int PeakRamLoadPercent;

		public double AveragePingMs;

		public double PingJitterMs;

		public double MaxPingMs;

		public double PacketLossPercent;

		public int PingCount;

		public int PingFailures;

		public int Score;

		/// <summary>
		/// Field initializers run on every construction, so each new report calls DefaultText again
		/// for these three strings.
		/// </summary>
		public string Caption = Resources2.Strings.DefaultText();

		public string Summary = Resources2.Strings.DefaultText();

		public string HardwareErrorDetail = Resources2.Strings.DefaultText();

		/// <summary>
		/// Each list starts empty rather than null, but the field is public and can still be
		/// reassigned, even to null.
		/// </summary>
		public List<double> FpsSeries = new List<double>();

		public List<double> OnePercentLowSeries = new List<double>();

		public List<double> FrameTimeSeries = new List<double>();

		public List<int> GpuClockSeries = new List<int>();

		public List<int> GpuHotspotSeries = new List<int>();

		public List<int> GpuTemperatureSeries = new List<int>();

		public List<double> OvershootSeries = new List<double>();

		public List<double> DpcInterruptSeries = new List<double>();

		public List<double> CpuSeries = new List<double>();

		public List<BackgroundProcess> BackgroundProcesses = new List<BackgroundProcess>();

		public List<Recommendation> Recommendations = new List<Recommendation>();

		public List<TweakAuditEntry> TweakAudit = new List<TweakAuditEntry>();
	}
}
