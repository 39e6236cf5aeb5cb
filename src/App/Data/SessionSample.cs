using System;

namespace App.Data
{
	public class SessionSample
	{
		public DateTime Time;

		public double TimerOvershootUs;

		public double TimerMs;

		public double CpuPercent;

		public ulong RamUsedMb;

		public ulong RamAvailableMb;

		public int RamLoadPercent;

		public double PingMs;

		public string GameTitle;

		public bool IsUnderLoad;

		public bool IsTabbedOut;

		public string ForegroundProcess;

		public bool HasFps;

		public double Fps;

		public double OnePercentLowFps;

		public double FrameTimeMs;

		public bool HasGpuData;

		public int GpuClockMhz;

		public int GpuMemoryClockMhz;

		public int GpuTemperature;

		public int GpuHotspot;

		public int GpuFanRpm;

		public int GpuLoad;

		public int GpuPowerWatts;

		public int ThrottlePercent;

		public int MaxClockMhz;

		public int MinClockMhz;

		public bool IsThrottling;

		public double DpcInterruptPercent;

		public double BackgroundCpuPercent;

		public double HardFaultRate;

		public int HardwareErrorCount;
	}
}
