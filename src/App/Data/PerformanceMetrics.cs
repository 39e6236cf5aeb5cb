using System;

namespace App.Data
{
	public class PerformanceMetrics
	{
		public DateTime StartTime;

		public double AverageLatency;

		public double MinLatency;

		public double MaxLatency;

		public ulong TotalBytesIn;

		public ulong TotalBytesOut;

		public int RequestCount;

		public double LatencyVariance;

		public string HostName;

		public bool IsSecure;

		public bool IsCached;

		public string RegionName;

		public bool IsActive;

		public double P50Latency;

		public double P90Latency;

		public double P99Latency;

		public bool IsComplete;

		public int ErrorCount;

		public int RetryCount;

		public int TimeoutCount;

		public int SuccessCount;

		public int RedirectCount;

		public int ThrottleCount;

		public int WarningCount;

		public int SkippedCount;

		public int PendingCount;

		public int QueuedCount;

		public bool HasErrors;

		public double ThroughputMean;

		public double ThroughputMax;

		public double ThroughputMin;

		public int BatchSize;
	}
}
