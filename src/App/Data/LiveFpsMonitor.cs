using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Benchmarking;

namespace App.Data
{
    /// <summary>Measures the frame rate of one process from the Present calls it makes: a real-time event-tracing session
    /// (named by the caller) of the DXGI and Direct3D 9 runtimes' Present_Start events, as PresentMon does. The time
    /// between two presents of the tracked process is one frame. With keepHistory every frame since Start is kept for
    /// the summaries; without it (the live HUD) only the last seconds.</summary>
    public class LiveFpsMonitor
    {
        private static readonly Guid DxgiProvider = new Guid("CA11C036-0102-4A2D-A6AD-F03CFED5D3C9");
        private static readonly Guid D3D9Provider = new Guid("783ACA0A-790E-4D7F-8451-AA850511C6B9");
        private const ushort DxgiPresentStart = 42;
        private const ushort D3D9PresentStart = 1;
        private const double RecentWindowMs = 10000;

        private readonly string sessionName;
        private readonly bool keepHistory;
        private readonly object syncRoot = new object();
        private readonly List<double> frameTimes = new List<double>();
        private EtwSession session;
        private uint targetPid;
        private uint lastTrackedPid;
        private long lastPresent;
        private double recentMs;

        public LiveFpsMonitor() : this("Zenith Session FPS", true)
        {
        }

        public LiveFpsMonitor(string sessionName, bool keepHistory)
        {
            this.sessionName = sessionName;
            this.keepHistory = keepHistory;
        }

        public bool IsActive
        {
            get { return session != null; }
        }

        public void Start()
        {
            lock (syncRoot)
            {
                if (session != null) return;
                frameTimes.Clear();
                recentMs = 0;
                lastPresent = 0;
            }
            EtwSession started = EtwSession.Start(sessionName, new[] { DxgiProvider, D3D9Provider }, 0, OnEvent);
            lock (syncRoot) session = started;
        }

        public void Stop()
        {
            EtwSession running;
            lock (syncRoot)
            {
                running = session;
                session = null;
                targetPid = 0;
            }
            if (running != null) running.Stop();
        }

        /// <summary>Which process's frames count; 0 pauses the count (tabbed out).</summary>
        public void SetTargetProcess(uint processId)
        {
            lock (syncRoot)
            {
                if (processId == targetPid) return;
                targetPid = processId;
                lastPresent = 0;
                if (processId == 0) return;
                if (!keepHistory && processId != lastTrackedPid)
                {
                    frameTimes.Clear();
                    recentMs = 0;
                }
                lastTrackedPid = processId;
            }
        }

        public FpsReading ReadCurrent()
        {
            lock (syncRoot)
            {
                long now = Stopwatch.GetTimestamp();
                if (frameTimes.Count < 2 || lastPresent == 0 || (now - lastPresent) > Stopwatch.Frequency * 3 / 2)
                {
                    return default(FpsReading);
                }
                double lastSecond = 0;
                int lastSecondFrames = 0;
                List<double> recent = new List<double>();
                double recentSum = 0;
                for (int index = frameTimes.Count - 1; index >= 0 && recentSum < RecentWindowMs; index--)
                {
                    double ms = frameTimes[index];
                    if (lastSecond < 1000)
                    {
                        lastSecond += ms;
                        lastSecondFrames++;
                    }
                    recent.Add(ms);
                    recentSum += ms;
                }
                return new FpsReading
                {
                    HasData = true,
                    Fps = 1000.0 * lastSecondFrames / lastSecond,
                    FrameTimeMs = lastSecond / lastSecondFrames,
                    OnePercentLow = LowFps(recent.OrderBy(ms => ms).ToList(), 0.01),
                    AverageFps = 1000.0 * frameTimes.Count / frameTimes.Sum()
                };
            }
        }

        public FpsSummary GetSummary()
        {
            double averageMs, maxMs;
            lock (syncRoot) return Compute(frameTimes, out averageMs, out maxMs);
        }

        /// <summary>The capture as a proof card: frames, average / 1 % low / 0.1 % low FPS, average and slowest frame time
        /// (ms) and stutters.</summary>
        public ScoreCard Summarize()
        {
            double averageMs, maxMs;
            FpsSummary summary;
            lock (syncRoot) summary = Compute(frameTimes, out averageMs, out maxMs);
            return new ScoreCard
            {
                FrameCount = summary.FrameCount,
                AverageFps = summary.AverageFps,
                OnePercentLowFps = summary.OnePercentLowFps,
                PointOnePercentLowFps = summary.PointOnePercentLowFps,
                AverageFrameMs = averageMs,
                MaxFrameMs = maxMs,
                StutterCount = summary.StutterCount
            };
        }

        private void OnEvent(ref EtwSession.EventRecord record)
        {
            bool present = (record.Header.Id == DxgiPresentStart && record.Header.ProviderId == DxgiProvider)
                || (record.Header.Id == D3D9PresentStart && record.Header.ProviderId == D3D9Provider);
            if (present) OnPresent(record.Header.ProcessId, record.Header.TimeStamp);
        }

        private void OnPresent(uint processId, long timestamp)
        {
            lock (syncRoot)
            {
                if (processId == 0 || processId != targetPid) return;
                long previous = lastPresent;
                lastPresent = timestamp;
                if (previous == 0 || timestamp <= previous) return;
                double ms = (timestamp - previous) * 1000.0 / Stopwatch.Frequency;
                if (ms > 5000) return;
                frameTimes.Add(ms);
                recentMs += ms;
                if (keepHistory) return;
                while (frameTimes.Count > 2 && recentMs - frameTimes[0] >= RecentWindowMs)
                {
                    recentMs -= frameTimes[0];
                    frameTimes.RemoveAt(0);
                }
            }
        }

        private static FpsSummary Compute(List<double> frames, out double averageMs, out double maxMs)
        {
            FpsSummary summary = new FpsSummary { FrameCount = frames.Count };
            averageMs = 0;
            maxMs = 0;
            if (frames.Count < 10) return summary;
            List<double> sorted = frames.OrderBy(ms => ms).ToList();
            double average = frames.Average();
            averageMs = average;
            maxMs = sorted[sorted.Count - 1];
            summary.HasData = true;
            summary.AverageFps = 1000.0 / average;
            summary.MedianFps = 1000.0 / sorted[sorted.Count / 2];
            summary.OnePercentLowFps = LowFps(sorted, 0.01);
            summary.PointOnePercentLowFps = LowFps(sorted, 0.001);
            summary.StabilityPercent = 100.0 * summary.OnePercentLowFps / summary.AverageFps;
            summary.FrameTimeVariance = Math.Sqrt(frames.Sum(ms => (ms - average) * (ms - average)) / frames.Count);
            double stutter = Math.Max(25.0, average * 2.5);
            summary.StutterCount = frames.Count(ms => ms > stutter);
            // the best one-second stretch
            double windowMs = 0;
            int windowFrames = 0;
            for (int start = 0, end = 0; end < frames.Count; end++)
            {
                windowMs += frames[end];
                windowFrames++;
                while (windowMs - frames[start] >= 1000)
                {
                    windowMs -= frames[start];
                    windowFrames--;
                    start++;
                }
                if (windowMs >= 1000) summary.MaxFps = Math.Max(summary.MaxFps, 1000.0 * windowFrames / windowMs);
            }
            if (summary.MaxFps == 0) summary.MaxFps = summary.AverageFps;
            return summary;
        }

        /// <summary>The FPS of the slowest share of the frames (average of their frame times).</summary>
        private static double LowFps(List<double> sorted, double share)
        {
            if (sorted.Count == 0) return 0;
            int count = Math.Max(1, (int)Math.Ceiling(sorted.Count * share));
            double average = sorted.Skip(sorted.Count - count).Average();
            return average > 0 ? 1000.0 / average : 0;
        }
    }
}
