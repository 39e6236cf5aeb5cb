using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using Acceleration;

namespace App.Data
{
    public class SessionMonitor
    {
        private readonly object syncRoot = new object();
        private readonly List<PerformanceMetrics> samples = new List<PerformanceMetrics>();
        private readonly Dictionary<string, double> baselineCpuSeconds = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Trade> backgroundProcesses = new Dictionary<string, Trade>(StringComparer.OrdinalIgnoreCase);
        private readonly List<double> pingSamples = new List<double>();
        private readonly Dictionary<string, int> titleSampleCounts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly LiveFpsMonitor fpsMonitor = new LiveFpsMonitor();
        private readonly LiveHealthProbe healthProbe = new LiveHealthProbe();
        private readonly static HashSet<string> IgnoredProcesses = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            Resources2.Strings.aIj(),
            Resources2.Strings.aIK(),
            Resources2.Strings.aIk(),
            Resources2.Strings.aIL(),
            Resources2.Strings.aIl(),
            Resources2.Strings.aIM(),
            Resources2.Strings.aIm(),
            Resources2.Strings.aIN(),
            Resources2.Strings.aIn(),
            Resources2.Strings.aIO(),
            Resources2.Strings.aIo(),
            Resources2.Strings.pB(),
            Resources2.Strings.F(),
            Resources2.Strings.aIP(),
            Resources2.Strings.aIp(),
            Resources2.Strings.aIQ(),
            Resources2.Strings.aIq(),
            Resources2.Strings.aIR(),
            Resources2.Strings.aIr(),
            Resources2.Strings.aIS(),
            Resources2.Strings.aIs(),
            Resources2.Strings.yQ(),
            Resources2.Strings.yq(),
            Resources2.Strings.aIT(),
            Resources2.Strings.yR(),
            Resources2.Strings.yr(),
            Resources2.Strings.yS()
        };
        private Thread worker;
        private volatile bool running;
        private volatile bool waitingForGame;
        private volatile bool tabbedOut;
        private DateTime startedLocal;
        private DateTime startedUtc;
        private TimeSpan targetDuration;
        private double activeSeconds;
        private double tabbedOutTotal;
        private long accumulatedFaults;
        private int healthEventCount;
        private string lastHealthEventDetail = Resources2.Strings.DefaultText();
        private int pingAttempts;
        private int pingFailures;
        private double lastPingMs = -1;
        private ScanResult targetGame;
        private List<ScanResult> libraryGames = new List<ScanResult>();

        public bool IsRunning
        {
            get { return running; }
        }

        public bool IsWaitingForGame
        {
            get { return waitingForGame; }
        }

        public bool IsTabbedOut
        {
            get { return tabbedOut; }
        }

        public ScanResult TargetGame
        {
            get { return targetGame; }
        }

        public TimeSpan Elapsed
        {
            get { return running && !waitingForGame ? TimeSpan.FromSeconds(activeSeconds) : TimeSpan.Zero; }
        }

        public TimeSpan TargetDuration
        {
            get { return targetDuration; }
        }

        public int TabbedOutSeconds
        {
            get { return (int)Math.Round(tabbedOutTotal); }
        }

        public int SampleCount
        {
            get { lock (syncRoot) { return samples.Count; } }
        }

        public event Action<string> TargetGameFound;

        public event Action<PerformanceMetrics> SampleAdded;

        public event Action<SessionReport> Completed;

        public void Start(TimeSpan duration, List<ScanResult> games, ScanResult target, bool waitForGame)
        {
            if (running)
            {
                return;
            }

            worker?.Join();
            lock (syncRoot)
            {
                samples.Clear();
                baselineCpuSeconds.Clear();
                backgroundProcesses.Clear();
                pingSamples.Clear();
                titleSampleCounts.Clear();
                pingAttempts = 0;
                pingFailures = 0;
                lastPingMs = -1;
            }

            libraryGames = games != null ? new List<ScanResult>(games) : new List<ScanResult>();
            targetGame = target;
            targetDuration = duration;
            activeSeconds = 0;
            tabbedOutTotal = 0;
            accumulatedFaults = 0;
            healthEventCount = 0;
            lastHealthEventDetail = Resources2.Strings.DefaultText();
            startedUtc = DateTime.UtcNow;
            tabbedOut = false;
            running = true;
            waitingForGame = waitForGame && target != null;
            if (waitingForGame)
            {
                Logger.Write(Resources2.Strings.aGy() + target.DisplayName + Resources2.Strings.eQ());
            }
            else
            {
                startedLocal = DateTime.Now;
                CaptureBaselineCpu();
                Logger.Write(Resources2.Strings.aGZ() + Math.Round(duration.TotalMinutes, 1) + Resources2.Strings.aGz());
            }

            worker = new Thread(MonitorLoop) { IsBackground = true, Name = Resources2.Strings.agA() };
            worker.Start();
        }

        public void Stop()
        {
            if (!running)
            {
                return;
            }

            waitingForGame = false;
            running = false;
            Logger.Write(Resources2.Strings.aga());
        }

        public void Interrupt()
        {
            if (!running)
            {
                return;
            }

            Logger.Write(Resources2.Strings.agB());
            running = false;
        }

        public List<PerformanceMetrics> GetRecentSamples(int count)
        {
            lock (syncRoot)
            {
                var skip = Math.Max(0, samples.Count - count);
                return samples.Skip(skip).ToList();
            }
        }

        private void CaptureBaselineCpu()
        {
            var targetNames = GetTargetProcessNames();
            foreach (var process in Process.GetProcesses())
            {
                try
                {
                    if (IgnoredProcesses.Contains(process.ProcessName) || targetNames.Contains(process.ProcessName))
                    {
                        continue;
                    }

                    var cpuSeconds = process.TotalProcessorTime.TotalSeconds;
                    double previous;
                    baselineCpuSeconds.TryGetValue(process.ProcessName, out previous);
                    baselineCpuSeconds[process.ProcessName] = previous + cpuSeconds;
                }
                catch
                {
                }
                finally
                {
                    process.Dispose();
                }
            }
        }

        private HashSet<string> GetTargetProcessNames()
        {
            var names = new HashSet<string>(libraryGames.Select(game => Path.GetFileNameWithoutExtension(game.FilePath)), StringComparer.OrdinalIgnoreCase);
            if (targetGame != null)
            {
                names.Add(Path.GetFileNameWithoutExtension(targetGame.FilePath));
            }

            return names;
        }

        private bool IsTargetRunning()
        {
            if (targetGame == null)
            {
                return true;
            }

            var exeName = Path.GetFileNameWithoutExtension(targetGame.FilePath);
            foreach (var process in Process.GetProcesses())
            {
                try
                {
                    if (string.Equals(process.ProcessName, exeName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }

                    if (targetGame.DisplayName.IndexOf(Resources2.Strings.BO(), StringComparison.OrdinalIgnoreCase) >= 0
                        && process.ProcessName.IndexOf(Resources2.Strings.agb(), StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return true;
                    }
                }
                catch
                {
                }
            }

            return false;
        }

        private bool TryGetForegroundTarget(out string processName, out uint processId)
        {
            processName = NativeSystemInfo.GetForegroundProcessName(out processId);
            if (string.IsNullOrEmpty(processName) || processId == 0)
            {
                return false;
            }

            if (string.Equals(processName, Resources2.Strings.F(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(processName, Resources2.Strings.r(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(processName, Resources2.Strings.agC(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(processName, Resources2.Strings.pB(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (targetGame != null)
            {
                var exeName = Path.GetFileNameWithoutExtension(targetGame.FilePath);
                if (string.Equals(processName, exeName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (targetGame.DisplayName.IndexOf(Resources2.Strings.BO(), StringComparison.OrdinalIgnoreCase) >= 0
                    && processName.IndexOf(Resources2.Strings.agb(), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }

                if (targetGame.DisplayName.IndexOf(Resources2.Strings.agc(), StringComparison.OrdinalIgnoreCase) >= 0
                    && processName.IndexOf(Resources2.Strings.oP(), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }

                if (targetGame.DisplayName.IndexOf(Resources2.Strings.PD(), StringComparison.OrdinalIgnoreCase) >= 0
                    && processName.IndexOf(Resources2.Strings.PD(), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }

            var targetNames = GetTargetProcessNames();
            if (targetNames.Contains(processName))
            {
                return true;
            }

            if (processName.IndexOf(Resources2.Strings.agb(), StringComparison.OrdinalIgnoreCase) >= 0
                || processName.IndexOf(Resources2.Strings.agD(), StringComparison.OrdinalIgnoreCase) >= 0
                || processName.IndexOf(Resources2.Strings.agd(), StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            return false;
        }

        private void MonitorLoop()
        {
            while (running && waitingForGame)
            {
                if (IsTargetRunning())
                {
                    waitingForGame = false;
                    startedLocal = DateTime.Now;
                    startedUtc = DateTime.UtcNow;
                    CaptureBaselineCpu();
                    Logger.Write(Resources2.Strings.agE() + targetGame.DisplayName + Resources2.Strings.age() + Math.Round(targetDuration.TotalMinutes, 1) + Resources2.Strings.agF());
                    var foundHandler = TargetGameFound;
                    if (foundHandler != null)
                    {
                        foundHandler(targetGame.DisplayName);
                    }

                    break;
                }

                Thread.Sleep(500);
            }

            if (!running)
            {
                return;
            }

            fpsMonitor.Start();
            healthProbe.Start();
            var stopwatch = new Stopwatch();
            var activeTicks = 0;
            var lastTick = DateTime.Now;
            NativeSystemInfo.GetCpuUsage();
            try
            {
                while (running && activeSeconds < targetDuration.TotalSeconds)
                {
                    var now = DateTime.Now;
                    var delta = (now - lastTick).TotalSeconds;
                    lastTick = now;
                    if (delta < 0.05 || delta > 2.5)
                    {
                        delta = 0.5;
                    }

                    string foregroundName;
                    uint foregroundPid;
                    var inGame = TryGetForegroundTarget(out foregroundName, out foregroundPid);
                    if (!inGame)
                    {
                        tabbedOut = true;
                        fpsMonitor.SetTargetProcess(0);
                        tabbedOutTotal += delta;
                        var idleGpu = GpuTuner.ReadGpuTelemetry();
                        var idleMemory = NativeSystemInfo.GetMemoryInfo();
                        var idleHealth = healthProbe.Read();
                        var idleSample = new PerformanceMetrics
                        {
                            StartTime = now,
                            IsCached = true,
                            RegionName = string.IsNullOrEmpty(foregroundName) ? Resources2.Strings.mR() : foregroundName,
                            HostName = targetGame != null ? targetGame.DisplayName : Resources2.Strings.DefaultText(),
                            IsSecure = false,
                            MaxLatency = NativeSystemInfo.GetCpuUsage(),
                            MinLatency = NativeSystemInfo.GetUserCpuSeconds(),
                            TotalBytesIn = idleMemory.UsedMb,
                            TotalBytesOut = idleMemory.AvailableMb,
                            RequestCount = idleMemory.LoadPercent,
                            LatencyVariance = lastPingMs,
                            IsComplete = idleGpu.HasData,
                            ErrorCount = idleGpu.CoreClock,
                            RetryCount = idleGpu.MemoryClock,
                            TimeoutCount = idleGpu.Temperature,
                            SuccessCount = idleGpu.HotspotTemperature,
                            RedirectCount = idleGpu.FanRpm,
                            ThrottleCount = idleGpu.GpuLoad,
                            WarningCount = idleGpu.PowerWatts,
                            SkippedCount = idleHealth.ThrottlePercent,
                            PendingCount = idleHealth.MaxClockMhz,
                            QueuedCount = idleHealth.MinClockMhz,
                            HasErrors = idleHealth.IsThrottling,
                            ThroughputMean = idleHealth.DpcPercent + idleHealth.InterruptPercent,
                            ThroughputMax = idleHealth.BackgroundCpuPercent,
                            ThroughputMin = idleHealth.HardFaultRate,
                            BatchSize = healthEventCount
                        };
                        var idleHandler = SampleAdded;
                        if (idleHandler != null)
                        {
                            idleHandler(idleSample);
                        }

                        var idleWait = 450;
                        while (idleWait > 0 && running)
                        {
                            var slice = Math.Min(100, idleWait);
                            Thread.Sleep(slice);
                            idleWait -= slice;
                        }

                        continue;
                    }

                    tabbedOut = false;
                    fpsMonitor.SetTargetProcess(foregroundPid);
                    activeSeconds += delta;
                    activeTicks++;
                    var timerMs = NativeSystemInfo.GetUserCpuSeconds();
                    var expectedSleepMs = 1 + Math.Max(0.5, timerMs > 0 ? timerMs : 1);
                    var worstLatency = 0.0;
                    for (var probe = 0; probe < 4 && running; probe++)
                    {
                        stopwatch.Restart();
                        Thread.Sleep(1);
                        stopwatch.Stop();
                        var overshoot = Math.Max(0, (stopwatch.Elapsed.TotalMilliseconds - expectedSleepMs) * 1000);
                        if (overshoot > worstLatency)
                        {
                            worstLatency = overshoot;
                        }

                        if (probe < 3)
                        {
                            Thread.Sleep(40);
                        }
                    }

                    var cpuUsage = NativeSystemInfo.GetCpuUsage();
                    var memoryInfo = NativeSystemInfo.GetMemoryInfo();
                    var userCpu = NativeSystemInfo.GetUserCpuSeconds();
                    var gpuTelemetry = GpuTuner.ReadGpuTelemetry();
                    var healthReading = healthProbe.Read();
                    var fpsReading = fpsMonitor.ReadCurrent();
                    accumulatedFaults += healthReading.PageFaultCount;
                    var title = targetGame != null && IsTargetRunning() ? targetGame.DisplayName : FindRunningLibraryGame() ?? foregroundName;
                    var underLoad = !string.IsNullOrEmpty(title)
                        && ((gpuTelemetry.HasData && gpuTelemetry.GpuLoad >= 28) || cpuUsage >= 24 || (fpsReading.HasData && fpsReading.Fps >= 35));
                    if (activeTicks % 4 == 1)
                    {
                        MeasurePing();
                        SampleBackgroundProcesses();
                    }

                    if (activeTicks % 16 == 1)
                    {
                        var healthEvents = LiveHealthProbe.CountEventsSince(startedUtc);
                        healthEventCount = healthEvents.Item1;
                        if (!string.IsNullOrEmpty(healthEvents.Item2))
                        {
                            lastHealthEventDetail = healthEvents.Item2;
                        }
                    }

                    var sample = new PerformanceMetrics
                    {
                        StartTime = DateTime.Now,
                        AverageLatency = worstLatency,
                        MinLatency = userCpu,
                        MaxLatency = cpuUsage,
                        TotalBytesIn = memoryInfo.UsedMb,
                        TotalBytesOut = memoryInfo.AvailableMb,
                        RequestCount = memoryInfo.LoadPercent,
                        LatencyVariance = lastPingMs,
                        HostName = title,
                        IsSecure = underLoad,
                        IsCached = false,
                        RegionName = foregroundName,
                        IsActive = fpsReading.HasData,
                        P50Latency = fpsReading.Fps,
                        P90Latency = fpsReading.OnePercentLow,
                        P99Latency = fpsReading.FrameTimeMs,
                        IsComplete = gpuTelemetry.HasData,
                        ErrorCount = gpuTelemetry.CoreClock,
                        RetryCount = gpuTelemetry.MemoryClock,
                        TimeoutCount = gpuTelemetry.Temperature,
                        SuccessCount = gpuTelemetry.HotspotTemperature,
                        RedirectCount = gpuTelemetry.FanRpm,
                        ThrottleCount = gpuTelemetry.GpuLoad,
                        WarningCount = gpuTelemetry.PowerWatts,
                        SkippedCount = healthReading.ThrottlePercent,
                        PendingCount = healthReading.MaxClockMhz,
                        QueuedCount = healthReading.MinClockMhz,
                        HasErrors = healthReading.IsThrottling,
                        ThroughputMean = healthReading.DpcPercent + healthReading.InterruptPercent,
                        ThroughputMax = healthReading.BackgroundCpuPercent,
                        ThroughputMin = healthReading.HardFaultRate,
                        BatchSize = healthEventCount
                    };
                    lock (syncRoot)
                    {
                        samples.Add(sample);
                        if (!string.IsNullOrEmpty(title))
                        {
                            int titleCount;
                            titleSampleCounts.TryGetValue(title, out titleCount);
                            titleSampleCounts[title] = titleCount + 1;
                        }
                    }

                    var sampleHandler = SampleAdded;
                    if (sampleHandler != null)
                    {
                        sampleHandler(sample);
                    }

                    var wait = 340;
                    while (wait > 0 && running && activeSeconds < targetDuration.TotalSeconds)
                    {
                        var slice = Math.Min(100, wait);
                        Thread.Sleep(slice);
                        wait -= slice;
                    }
                }
            }
            finally
            {
                fpsMonitor.Stop();
            }

            running = false;
            tabbedOut = false;
            var report = BuildReport();
            if (report.EventCount > 0)
            {
                AppendToLog(report);
            }

            var completedHandler = Completed;
            if (completedHandler != null)
            {
                completedHandler(report);
            }
        }

        private string FindRunningLibraryGame()
        {
            if (libraryGames.Count == 0)
            {
                return null;
            }

            var gamesByExe = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var game in libraryGames)
            {
                var exeName = Path.GetFileNameWithoutExtension(game.FilePath);
                if (!string.IsNullOrEmpty(exeName) && !gamesByExe.ContainsKey(exeName))
                {
                    gamesByExe[exeName] = game.DisplayName;
                }
            }

            foreach (var process in Process.GetProcesses())
            {
                string displayName;
                if (gamesByExe.TryGetValue(process.ProcessName, out displayName))
                {
                    return displayName;
                }
            }

            return null;
        }

        private void MeasurePing()
        {
            try
            {
                using (var ping = new Ping())
                {
                    pingAttempts++;
                    var reply = ping.Send(NetworkAdapter.TargetHost, 800);
                    if (reply != null && reply.Status == IPStatus.Success)
                    {
                        lastPingMs = reply.RoundtripTime;
                        lock (syncRoot)
                        {
                            pingSamples.Add(lastPingMs);
                        }
                    }
                    else
                    {
                        pingFailures++;
                        lastPingMs = -1;
                    }
                }
            }
            catch
            {
                pingFailures++;
                lastPingMs = -1;
            }
        }

        private void SampleBackgroundProcesses()
        {
            var targetNames = GetTargetProcessNames();
            var cpuByName = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            var memoryByName = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            foreach (var process in Process.GetProcesses())
            {
                try
                {
                    var name = process.ProcessName;
                    if (IgnoredProcesses.Contains(name) || targetNames.Contains(name))
                    {
                        continue;
                    }

                    double cpuSeconds;
                    cpuByName.TryGetValue(name, out cpuSeconds);
                    cpuByName[name] = cpuSeconds + process.TotalProcessorTime.TotalSeconds;
                    long memoryMb;
                    memoryByName.TryGetValue(name, out memoryMb);
                    memoryByName[name] = memoryMb + (process.WorkingSet64 / 1048576);
                }
                catch
                {
                }
                finally
                {
                    process.Dispose();
                }
            }

            lock (syncRoot)
            {
                foreach (var entry in cpuByName)
                {
                    double baseline;
                    baselineCpuSeconds.TryGetValue(entry.Key, out baseline);
                    var cpuUsed = Math.Max(0, entry.Value - baseline);
                    long memoryMb;
                    memoryByName.TryGetValue(entry.Key, out memoryMb);
                    Trade stats;
                    if (!backgroundProcesses.TryGetValue(entry.Key, out stats))
                    {
                        stats = new Trade { Symbol = entry.Key };
                        backgroundProcesses[entry.Key] = stats;
                    }

                    if (cpuUsed > stats.Price)
                    {
                        stats.Price = cpuUsed;
                    }

                    if (memoryMb > stats.Volume)
                    {
                        stats.Volume = memoryMb;
                    }

                    stats.Quantity++;
                }
            }
        }

        private SessionReport BuildReport()
        {
            var report = new SessionReport
            {
                Started = startedLocal,
                Ended = DateTime.Now,
                Duration = TimeSpan.FromSeconds(Math.Round(activeSeconds)),
                Height = (int)Math.Round(tabbedOutTotal)
            };
            List<PerformanceMetrics> snapshot;
            List<double> pings;
            lock (syncRoot)
            {
                snapshot = new List<PerformanceMetrics>(samples);
                pings = new List<double>(pingSamples);
                report.Trades = backgroundProcesses.Values.Where(process => process.Price >= 0.4 || process.Volume >= 220)
                    .OrderByDescending(process => process.Price * 40 + process.Volume * 0.25).Take(5).ToList();
                var topTitle = titleSampleCounts.OrderByDescending(pair => pair.Value).FirstOrDefault();
                report.Label = !string.IsNullOrEmpty(topTitle.Key) ? topTitle.Key : targetGame != null ? targetGame.DisplayName : Resources2.Strings.agf();
            }

            report.EventCount = snapshot.Count;
            if (snapshot.Count == 0)
            {
                return report;
            }

            report.ChunkCount = (int)Math.Round(snapshot.Count(sample => sample.IsSecure) * 0.5);
            report.Width = Math.Max(0, (int)report.Duration.TotalSeconds - report.ChunkCount);
            var fps = fpsMonitor.GetSummary();
            report.IsReplay = fps.HasData;
            report.Frames = fps.FrameCount;
            report.MeanFps = fps.AverageFps;
            report.MedianFps = fps.MedianFps;
            report.MinFps = fps.OnePercentLowFps;
            report.MaxFps = fps.MaxFps;
            report.FpsDeviation = fps.StabilityPercent;
            report.WarmupTime = fps.PointOnePercentLowFps;
            report.CooldownTime = fps.FrameTimeVariance;
            report.Resyncs = fps.StutterCount;
            var latencies = snapshot.Select(sample => sample.AverageLatency).OrderBy(value => value).ToList();
            report.RttMean = snapshot.Average(sample => sample.MinLatency);
            report.RttMin = latencies.Average();
            report.RttMax = latencies[Math.Min(latencies.Count - 1, (int)(latencies.Count * 0.99))];
            report.RttDeviation = latencies[latencies.Count - 1];
            report.Hops = snapshot.Count(sample => sample.AverageLatency > 1000);
            report.LoadAverage = snapshot.Average(sample => sample.ThroughputMean);
            report.CpuPeak = snapshot.Max(sample => sample.ThroughputMean);
            report.MemoryPeak = snapshot.Average(sample => sample.ThroughputMax);
            report.DiskWait = snapshot.Average(sample => sample.ThroughputMin);
            report.Payload = accumulatedFaults;
            report.Headroom = snapshot.Average(sample => sample.MaxLatency);
            report.Margin = snapshot.Max(sample => sample.MaxLatency);
            report.Spread = 100.0 * snapshot.Count(sample => sample.MaxLatency >= 82) / snapshot.Count;
            var throttled = snapshot.Where(sample => sample.SkippedCount > 0).ToList();
            if (throttled.Count > 0)
            {
                report.Checkpoints = (int)Math.Round(throttled.Average(sample => (double)sample.SkippedCount));
                report.Rollbacks = throttled.Max(sample => sample.PendingCount);
                report.Retries = throttled.Min(sample => sample.QueuedCount);
                report.Verified = throttled.Any(sample => sample.HasErrors);
            }

            var gpuSamples = snapshot.Where(sample => sample.IsComplete).ToList();
            if (gpuSamples.Count > 0)
            {
                report.Stable = true;
                report.Stalls = gpuSamples.Max(sample => sample.ErrorCount);
                report.Reconnects = gpuSamples.Max(sample => sample.TimeoutCount);
                report.Gaps = gpuSamples.Max(sample => sample.SuccessCount);
                report.Bursts = gpuSamples.Max(sample => sample.RedirectCount);
                report.Overflows = gpuSamples.Max(sample => sample.WarningCount);
                report.Bandwidth = gpuSamples.Average(sample => (double)sample.ThrottleCount);
                report.Compressed = report.Gaps >= 95;
                var loadedGpuSamples = gpuSamples.Where(sample => sample.IsSecure && sample.ErrorCount > 0).ToList();
                if (loadedGpuSamples.Count > 4)
                {
                    report.Skips = loadedGpuSamples.Min(sample => sample.ErrorCount);
                    report.Encrypted = report.Stalls - report.Skips >= 450;
                }
            }

            var sessionEvents = LiveHealthProbe.CountEventsSince(startedUtc);
            report.Slots = Math.Max(healthEventCount, sessionEvents.Item1);
            var recentEvents = LiveHealthProbe.CountEventsSince(DateTime.UtcNow.AddHours(-24));
            report.Lanes = recentEvents.Item1;
            report.Notes = !string.IsNullOrEmpty(sessionEvents.Item2) ? sessionEvents.Item2 : !string.IsNullOrEmpty(lastHealthEventDetail) ? lastHealthEventDetail : recentEvents.Item2;
            report.BytesRead = (ulong)snapshot.Average(sample => (double)sample.TotalBytesIn);
            report.BytesWritten = snapshot.Max(sample => sample.TotalBytesIn);
            report.BytesSent = snapshot.Min(sample => sample.TotalBytesOut);
            report.Sessions = snapshot.Max(sample => sample.RequestCount);
            report.Level = pingAttempts;
            report.Priority = pingFailures;
            report.Quality = pingAttempts > 0 ? 100.0 * pingFailures / pingAttempts : 0;
            if (pings.Count > 0)
            {
                report.Weight = pings.Average();
                report.Rank = pings.Max();
                if (pings.Count >= 2)
                {
                    var jitterSum = 0.0;
                    for (var index = 1; index < pings.Count; index++)
                    {
                        jitterSum += Math.Abs(pings[index] - pings[index - 1]);
                    }

                    report.Score = jitterSum / (pings.Count - 1);
                }
            }

            if (report.Stable)
            {
                if (report.Bandwidth >= 90)
                {
                    report.Caption = Resources2.Strings.agG() + report.Bandwidth.ToString(Resources2.Strings.aB()) + Resources2.Strings.agg();
                }
                else if (report.Bandwidth > 0 && report.Bandwidth <= 75 && report.Headroom >= 45)
                {
                    report.Caption = Resources2.Strings.agH() + report.Bandwidth.ToString(Resources2.Strings.aB()) + Resources2.Strings.agh();
                }
                else
                {
                    report.Caption = Resources2.Strings.Jk();
                }
            }

            var score = 100.0;
            if (report.IsReplay)
            {
                if (report.FpsDeviation < 55)
                {
                    score -= 18;
                }
                else if (report.FpsDeviation < 68)
                {
                    score -= 10;
                }

                if (report.Resyncs >= 15)
                {
                    score -= 10;
                }
                else if (report.Resyncs >= 5)
                {
                    score -= 5;
                }
            }

            if (report.Compressed)
            {
                score -= 12;
            }
            else if (report.Gaps >= 90)
            {
                score -= 6;
            }

            if (report.Verified)
            {
                score -= 10;
            }

            if (report.Encrypted)
            {
                score -= 8;
            }

            if (report.RttMean > 1.25)
            {
                score -= 6;
            }

            if (report.RttMax > 2500)
            {
                score -= 14;
            }
            else if (report.RttMax > 1200)
            {
                score -= 7;
            }

            if (report.LoadAverage >= 6)
            {
                score -= 8;
            }

            if (report.MemoryPeak >= 45)
            {
                score -= 6;
            }

            if (report.DiskWait >= 25)
            {
                score -= 8;
            }

            if (report.BytesSent > 0 && report.BytesSent < 768 && report.BytesWritten >= 4096)
            {
                score -= 7;
            }

            if (report.Trades.Sum(process => process.Price) > Math.Max(4, report.Duration.TotalSeconds * 0.15))
            {
                score -= 7;
            }

            if (report.Slots > 0)
            {
                score -= 25;
            }
            else if (report.Lanes > 0)
            {
                score -= 10;
            }

            report.Tier = Math.Max(10, Math.Min(100, (int)Math.Round(score)));
            report.Summary = CompareToBaseline(report);
            return report;
        }

        public static string CompareToBaseline(SessionReport report)
        {
            try
            {
                var baseline = ActivitySummary.Load();
                if (baseline == null || !report.IsReplay || baseline.Distance < 10 || report.MeanFps < 10)
                {
                    return Resources2.Strings.DefaultText();
                }

                if (!string.Equals(baseline.Name ?? Resources2.Strings.DefaultText(), report.Label ?? Resources2.Strings.DefaultText(), StringComparison.OrdinalIgnoreCase))
                {
                    return Resources2.Strings.DefaultText();
                }

                var fpsChange = (report.MeanFps - baseline.Distance) / baseline.Distance * 100;
                var lowChange = baseline.ElevationGain > 5 ? (report.MinFps - baseline.ElevationGain) / baseline.ElevationGain * 100 : 0;
                var parts = new List<string>
                {
                    (fpsChange >= 0 ? Resources2.Strings.Dm() : Resources2.Strings.DefaultText()) + fpsChange.ToString(Resources2.Strings.Z()) + Resources2.Strings.agI()
                };
                if (baseline.ElevationGain > 5)
                {
                    parts.Add((lowChange >= 0 ? Resources2.Strings.Dm() : Resources2.Strings.DefaultText()) + lowChange.ToString(Resources2.Strings.Z()) + Resources2.Strings.agi());
                }

                if (baseline.Effort > 0 && report.Gaps > 0)
                {
                    var gpuDelta = report.Gaps - baseline.Effort;
                    if (gpuDelta != 0)
                    {
                        parts.Add((gpuDelta > 0 ? Resources2.Strings.Dm() : Resources2.Strings.DefaultText()) + gpuDelta + Resources2.Strings.agJ());
                    }
                }

                return Resources2.Strings.agj() + string.Join(Resources2.Strings.aF(), parts.ToArray());
            }
            catch
            {
                return Resources2.Strings.DefaultText();
            }
        }

        public static void BuildAdvice(SessionReport report, SystemProfile profile, List<ComponentStatus> components, BoostController boost, TuningSnapshot tuningSnapshot = null)
        {
            profile = profile ?? new SystemProfile();
            report.Orders.Clear();
            report.Annotations.Clear();
            Func<string, ComponentStatus> findComponent = name =>
                components.FirstOrDefault(candidate => candidate.Name == name && candidate.IsDetected && !candidate.IsReady);
            Action<ComponentStatus, string, RowKind> addComponentAdvice = (target, text, kind) =>
            {
                if (target == null || report.Orders.Any(existing => existing.Category == target.Name))
                {
                    return;
                }

                report.Orders.Add(new Order
                {
                    Name = target.Description,
                    Alias = target.Target,
                    Title = text,
                    Subtitle = target.Location,
                    Category = target.Name,
                    Tag = Resources2.Strings.aSw(),
                    Details = kind
                });
            };
            if (report.Slots > 0 || report.Lanes > 0)
            {
                report.Orders.Add(new Order
                {
                    Name = Resources2.Strings.agK() + (report.Slots > 0 ? report.Slots + Resources2.Strings.agL() : report.Lanes + Resources2.Strings.agk()),
                    Alias = Resources2.Strings.agl(),
                    Title = string.IsNullOrEmpty(report.Notes) ? Resources2.Strings.agM() : report.Notes,
                    Subtitle = Resources2.Strings.agm(),
                    Tag = Resources2.Strings.CD(),
                    Details = RowKind.Medium
                });
            }

            if (report.MemoryPeak >= 35)
            {
                addComponentAdvice(findComponent(Resources2.Strings.TU()), Resources2.Strings.agN() + report.MemoryPeak.ToString(Resources2.Strings.aB()) + Resources2.Strings.agn(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.sS()), Resources2.Strings.agN() + report.MemoryPeak.ToString(Resources2.Strings.aB()) + Resources2.Strings.agO(), RowKind.Medium);
            }

            if (report.DiskWait >= 15)
            {
                if (profile != null && profile.RamGB >= 24)
                {
                    addComponentAdvice(
                        findComponent(Resources2.Strings.Tw()),
                        Resources2.Strings.ar() + report.DiskWait.ToString(Resources2.Strings.Z()) + Resources2.Strings.ago() + report.Payload.ToString(Resources2.Strings.fi())
                            + Resources2.Strings.agP(),
                        RowKind.Medium);
                }

                addComponentAdvice(findComponent(Resources2.Strings.sz()), Resources2.Strings.agp(), RowKind.Medium);
            }

            if (!BloatRemover.IsApplied())
            {
                report.Orders.Add(new Order
                {
                    Name = Resources2.Strings.agQ(),
                    Alias = BloatRemover.IsRecommended(profile) ? Resources2.Strings.agR() : Resources2.Strings.agq(),
                    Title = report.EventCount > 0
                        ? Resources2.Strings.agS() + report.Headroom.ToString(Resources2.Strings.aB()) + Resources2.Strings.ags() + report.Margin.ToString(Resources2.Strings.aB())
                          + Resources2.Strings.agh()
                        : Resources2.Strings.agr(),
                    Subtitle = Resources2.Strings.agT(),
                    Tag = Resources2.Strings.agt(),
                    Details = RowKind.Medium
                });
            }

            if (report.RttMean > 0.75 || report.RttMax > 900 || report.LoadAverage >= 4)
            {
                if (!boost.AutoBoostOnGame || !boost.LockTimer || !boost.IsTimerLocked)
                {
                    report.Orders.Add(new Order
                    {
                        Name = Resources2.Strings.agU(),
                        Alias = Resources2.Strings.agu(),
                        Title = report.EventCount > 0
                              ? Resources2.Strings.agv() + report.RttMean.ToString(Resources2.Strings.iI()) + Resources2.Strings.agW() + report.RttMax.ToString(Resources2.Strings.aB())
                                + Resources2.Strings.fB() + report.LoadAverage.ToString(Resources2.Strings.Z()) + Resources2.Strings.FH()
                              : Resources2.Strings.agV() + report.RttMean.ToString(Resources2.Strings.iI()) + Resources2.Strings.Dh(),
                        Subtitle = Resources2.Strings.agw(),
                        Tag = Resources2.Strings.agX(),
                        Details = RowKind.Medium
                    });
                }

                addComponentAdvice(findComponent(Resources2.Strings.TZ()), Resources2.Strings.agx(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.ta()), Resources2.Strings.agY(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.Tp()), Resources2.Strings.agy(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.SC()), Resources2.Strings.agZ(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.sS()), Resources2.Strings.agz(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.TR()), Resources2.Strings.aHA(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.TO()), Resources2.Strings.aHa(), RowKind.High);
            }

            if (report.MeanFps > 30 && report.MinFps < report.MeanFps * 0.72 || report.IdleTime >= 2 || report.Resyncs >= 5)
            {
                addComponentAdvice(
                    findComponent(Resources2.Strings.JM()),
                    Resources2.Strings.aHB() + report.MinFps.ToString(Resources2.Strings.aB()) + Resources2.Strings.aHb() + report.MeanFps.ToString(Resources2.Strings.aB())
                    + Resources2.Strings.aHC(),
                    RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.Tj()), Resources2.Strings.aHc(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.Td()), Resources2.Strings.aHD(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.Ji()), Resources2.Strings.aHd(), RowKind.Medium);
            }

            if (report.BytesSent > 0 && report.BytesSent < 1024 && report.BytesWritten >= 2500 || report.Sessions >= 82)
            {
                report.Orders.Add(new Order
                {
                    Name = Resources2.Strings.aHE(),
                    Alias = Resources2.Strings.aHe(),
                    Title = Resources2.Strings.aHF() + report.BytesSent + Resources2.Strings.aHf() + (report.BytesWritten / 1024.0).ToString(Resources2.Strings.Z())
                        + Resources2.Strings.aHG() + report.Sessions + Resources2.Strings.agh(),
                    Subtitle = Resources2.Strings.aHg(),
                    Tag = Resources2.Strings.aHH(),
                    Details = report.BytesWritten >= 6000 ? RowKind.High : RowKind.Medium
                });
            }

            if (report.Trades.Count > 0)
            {
                var topProcesses = string.Join(
                    Resources2.Strings.aQ(),
                    report.Trades.Take(3).Select(process => process.Symbol + Resources2.Strings.cP() + process.Volume + Resources2.Strings.gN()).ToArray());
                report.Orders.Add(new Order
                {
                    Name = Resources2.Strings.aHh(),
                    Alias = Resources2.Strings.aHI(),
                    Title = Resources2.Strings.aHi() + topProcesses,
                    Subtitle = Resources2.Strings.aHJ(),
                    Tag = Resources2.Strings.aHj(),
                    Details = RowKind.Medium
                });
            }

            addComponentAdvice(findComponent(Resources2.Strings.rC()), Resources2.Strings.aHK(), RowKind.Medium);
            addComponentAdvice(findComponent(Resources2.Strings.rA()), Resources2.Strings.aHk() + profile.MainGpu.Name + Resources2.Strings.aHL(), RowKind.Medium);
            var gpuClockText = report.Encrypted
                ? Resources2.Strings.aHm() + report.Skips + Resources2.Strings.aHN() + report.Stalls + Resources2.Strings.aHn()
                : Resources2.Strings.aHl() + profile.MainGpu.Name + Resources2.Strings.aHM();
            addComponentAdvice(findComponent(Resources2.Strings.Jm()), Resources2.Strings.aHO(), RowKind.Medium);
            addComponentAdvice(findComponent(Resources2.Strings.JM()), gpuClockText, RowKind.Medium);
            if (!profile.HasNvidiaTools)
            {
                addComponentAdvice(findComponent(Resources2.Strings.RX()), Resources2.Strings.aHo(), RowKind.Medium);
            }

            addComponentAdvice(findComponent(Resources2.Strings.RT()), Resources2.Strings.aHP(), RowKind.Medium);
            addComponentAdvice(findComponent(Resources2.Strings.tF()), Resources2.Strings.aHp(), RowKind.Medium);
            addComponentAdvice(findComponent(Resources2.Strings.TO()), Resources2.Strings.aHQ(), RowKind.Medium);
            addComponentAdvice(findComponent(Resources2.Strings.tj()), Resources2.Strings.aHq(), RowKind.Medium);
            if (profile.IsAmdCpu && !profile.HasAmdTools)
            {
                report.Orders.Add(new Order
                {
                    Name = Resources2.Strings.aHR(),
                    Alias = Resources2.Strings.aHr(),
                    Title = Resources2.Strings.aHS() + profile.CpuName,
                    Subtitle = Resources2.Strings.aHs(),
                    Tag = Resources2.Strings.CD(),
                    Details = RowKind.Medium
                });
            }

            var accelerationTargets = AccelerationSwitcher.GetAccelerationTargets();
            var pendingTargets = accelerationTargets.Count(entry => !entry.IsDefault);
            if (pendingTargets > 0)
            {
                report.Orders.Add(new Order
                {
                    Name = Resources2.Strings.aHT() + pendingTargets + Resources2.Strings.aHt(),
                    Alias = Resources2.Strings.aHU(),
                    Title = pendingTargets + Resources2.Strings.aHu(),
                    Subtitle = Resources2.Strings.aHV(),
                    Tag = Resources2.Strings.aHv(),
                    Details = RowKind.Medium
                });
            }

            if (profile.RamBelowRated)
            {
                var ramAdvice = profile.IsAmdCpu ? Resources2.Strings.aHw() : Resources2.Strings.aHW();
                report.Orders.Add(new Order
                {
                    Name = Resources2.Strings.aHX() + (profile.IsAmdCpu ? Resources2.Strings.aHY() : Resources2.Strings.aHx()) + Resources2.Strings.aHy() + profile.RamConfiguredMhz
                        + Resources2.Strings.nv() + profile.RamRatedMhz + Resources2.Strings.nW(),
                    Alias = ramAdvice,
                    Title = Resources2.Strings.IT() + profile.RamDescription + Resources2.Strings.aHZ() + profile.RamConfiguredMhz + Resources2.Strings.aHz() + profile.RamRatedMhz + Resources2.Strings.ahA(),
                    Subtitle = Resources2.Strings.aha(),
                    Tag = Resources2.Strings.CD(),
                    Details = RowKind.Medium
                });
            }

            if (profile.ReBarMissing)
            {
                var reBarName = profile.MainGpu.IsAmd && profile.IsAmdCpu ? Resources2.Strings.nz() : Resources2.Strings.nZ();
                report.Orders.Add(new Order
                {
                    Name = profile.MainGpu.IsIntelArc ? Resources2.Strings.ahB() : Resources2.Strings.aHX() + reBarName,
                    Alias = profile.MainGpu.IsIntelArc
                        ? Resources2.Strings.ahc()
                        : Resources2.Strings.ahb() + SystemProfile.FormatGb(profile.MainGpu.ReBarSizeBytes, 0) + Resources2.Strings.ahC(),
                    Title = Resources2.Strings.ahD(),
                    Subtitle = Resources2.Strings.aha(),
                    Tag = Resources2.Strings.CD(),
                    Details = RowKind.Medium
                });
            }

            if (report.Verified)
            {
                report.Orders.Add(new Order
                {
                    Name = profile.IsAmdCpu
                        ? Resources2.Strings.ahe()
                        : profile.IsIntelHybridCpu
                            ? Resources2.Strings.ahE()
                            : Resources2.Strings.ahd(),
                    Alias = profile.IsAmdCpu
                        ? Resources2.Strings.ahG()
                        : profile.IsIntelHybridCpu
                            ? Resources2.Strings.ahf()
                            : Resources2.Strings.ahF(),
                    Title = Resources2.Strings.ahg() + report.Retries + Resources2.Strings.ahH() + report.Rollbacks + Resources2.Strings.ahh(),
                    Subtitle = Resources2.Strings.ahI(),
                    Tag = Resources2.Strings.CD(),
                    Details = RowKind.Medium
                });
            }

            if (profile != null && profile.MainGpu != null && !profile.MainGpu.IsIntegrated)
            {
                if (profile.MainGpu.IsAmd || profile.MainGpu.IsNvidia)
                {
                    if (report.Slots == 0 && report.Lanes == 0 && report.Gaps < 90)
                    {
                        var tuningLevel = report.Gaps >= 82 ? Resources2.Strings.JL() : Resources2.Strings.Jk();
                        var thresholds = GpuTuner.BuildTuningProfile(profile.MainGpu, tuningLevel, report.Stalls, report.Gaps);
                        var tuningText = profile.MainGpu.IsAmd
                            ? Resources2.Strings.ahj() + thresholds.CurrentValue + Resources2.Strings.ahK() + thresholds.PeakValue + Resources2.Strings.ahk() + thresholds.MemoryClock + Resources2.Strings.ahL()
                              + thresholds.Voltage + Resources2.Strings.ahl() + thresholds.PowerLimit + Resources2.Strings.ahM()
                            : Resources2.Strings.Dm() + thresholds.CurrentValue + Resources2.Strings.ahi() + thresholds.PeakValue + Resources2.Strings.ahJ();
                        report.Orders.Add(new Order
                        {
                            Name = Resources2.Strings.ahm() + (profile.MainGpu.IsAmd ? Resources2.Strings.ahN() : Resources2.Strings.wG()) + Resources2.Strings.ahn() + tuningLevel
                                + Resources2.Strings.aY(),
                            Alias = tuningText + Resources2.Strings.ahO() + report.Stalls + Resources2.Strings.aho() + report.Gaps + Resources2.Strings.ahP(),
                            Title = Resources2.Strings.ahp(),
                            Subtitle = Resources2.Strings.ahQ(),
                            Tag = Resources2.Strings.Jo(),
                            Details = RowKind.Medium
                        });
                    }
                }
            }

            if (tuningSnapshot != null && string.IsNullOrEmpty(tuningSnapshot.Error) && tuningSnapshot.RecommendedTweaks != null)
            {
                foreach (var tag in tuningSnapshot.RecommendedTweaks)
                {
                    var tagged = findComponent(tag);
                    if (tagged != null)
                    {
                        addComponentAdvice(
                            tagged,
                            Resources2.Strings.ahq() + tuningSnapshot.Latency.ToString(Resources2.Strings.aB()) + Resources2.Strings.ahR() + tuningSnapshot.Jitter.ToString(Resources2.Strings.aB())
                            + Resources2.Strings.ahr() + tuningSnapshot.LossPercent.ToString(Resources2.Strings.aB()) + Resources2.Strings.ahS() + tuningSnapshot.Grade + Resources2.Strings.aY(),
                            RowKind.Medium);
                    }
                }
            }

            var bloatRecommended = BloatRemover.IsRecommended(profile);
            var portable = profile != null && profile.IsPortable;
            var hasHealthEvents = report.Slots > 0 || report.Lanes > 0;
            var inactiveReasons = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { Resources2.Strings.TL(), Resources2.Strings.ahs() },
                { Resources2.Strings.sV(), Resources2.Strings.ahT() },
                { Resources2.Strings.sQ(), Resources2.Strings.aht() },
                { Resources2.Strings.ahU(), Resources2.Strings.ahu() },
                { Resources2.Strings.sn(), Resources2.Strings.ahV() },
                { Resources2.Strings.rF(), Resources2.Strings.ahv() },
                { Resources2.Strings.tg(), Resources2.Strings.ahW() },
                { Resources2.Strings.tI(), Resources2.Strings.ahw() },
                { Resources2.Strings.ahX(), Resources2.Strings.ahx() },
                { Resources2.Strings.tC(), Resources2.Strings.ahY() },
                { Resources2.Strings.ahy(), Resources2.Strings.ahZ() },
                { Resources2.Strings.RX(), Resources2.Strings.ahz() },
                { Resources2.Strings.Tw(), Resources2.Strings.aIA() },
                { Resources2.Strings.Sa(), portable ? Resources2.Strings.aIB() : Resources2.Strings.aIa() }
            };
            foreach (var component in components.Where(item => item != null && item.IsDetected))
            {
                var notApplicable = false;
                var reason = Resources2.Strings.DefaultText();
                if (component.Name == Resources2.Strings.aIb() && bloatRecommended)
                {
                    notApplicable = true;
                    reason = Resources2.Strings.aIC();
                }
                else if (component.Name == Resources2.Strings.Sa() && portable)
                {
                    notApplicable = true;
                    reason = Resources2.Strings.aIc();
                }
                else if (!component.IsVisible)
                {
                    notApplicable = true;
                    if (!inactiveReasons.TryGetValue(component.Name, out reason))
                    {
                        reason = Resources2.Strings.aID();
                    }
                }

                if (notApplicable)
                {
                    if (component.IsReady)
                    {
                        var shouldRevert = (component.Name == Resources2.Strings.aIb() && bloatRecommended) || (component.Name == Resources2.Strings.Sa() && portable)
                                 || (hasHealthEvents && component.Name == Resources2.Strings.sQ());
                        report.Annotations.Add(new Annotation
                        {
                            Author = component.Name,
                            Source = component.Description,
                            Note = component.Location,
                            Reference = shouldRevert ? Resources2.Strings.Gu() : Resources2.Strings.JP(),
                            Comment = reason,
                            Verified = true
                        });
                        if (shouldRevert && !report.Orders.Any(existing => existing.Category == component.Name))
                        {
                            report.Orders.Add(new Order
                            {
                                Name = Resources2.Strings.aId() + component.Description,
                                Alias = reason,
                                Title = Resources2.Strings.aIE(),
                                Subtitle = component.Location,
                                Category = component.Name,
                                Tag = Resources2.Strings.GQ(),
                                Details = RowKind.Medium
                            });
                        }
                    }
                    else
                    {
                        report.Annotations.Add(new Annotation
                        {
                            Author = component.Name,
                            Source = component.Description,
                            Note = component.Location,
                            Reference = Resources2.Strings.JP(),
                            Comment = reason,
                            Verified = false
                        });
                    }

                    continue;
                }

                if (component.IsReady)
                {
                    var appliedText = component.IsRequired ? Resources2.Strings.aIF() : Resources2.Strings.aIe();
                    report.Annotations.Add(new Annotation
                    {
                        Author = component.Name,
                        Source = component.Description,
                        Note = component.Location,
                        Reference = Resources2.Strings.GU(),
                        Comment = appliedText,
                        Verified = true
                    });
                    continue;
                }

                var adviceText = Resources2.Strings.aIf()
                         + (profile != null && profile.MainGpu != null ? profile.MainGpu.Name : Resources2.Strings.mS()) + Resources2.Strings.cP() + component.Location
                         + Resources2.Strings.aY();
                addComponentAdvice(component, adviceText, component.Parent);
                report.Annotations.Add(new Annotation
                {
                    Author = component.Name,
                    Source = component.Description,
                    Note = component.Location,
                    Reference = Resources2.Strings.Gt(),
                    Comment = component.Target,
                    Verified = false
                });
            }

            report.Annotations = report.Annotations.OrderBy(note => note.Reference == Resources2.Strings.Gu() ? 0 : note.Reference == Resources2.Strings.Gt() ? 1 : note.Reference == Resources2.Strings.JP() ? 2 : 3)
                           .ThenBy(note => note.Note).ToList();
            report.Orders = report.Orders.OrderByDescending(order => (int)order.Details).ToList();
        }

        public static void AppendToLog(SessionReport report)
        {
            try
            {
                var fpsText = report.IsReplay
                    ? string.Format(Resources2.Strings.aIg(), report.MeanFps, report.MinFps, report.MaxFps)
                    : string.Format(Resources2.Strings.aIG(), report.Stalls, report.Gaps);
                var extraText = report.BusyTime > 0
                    ? string.Format(Resources2.Strings.aII(), report.BusyTime)
                    : report.Level > 0 ? string.Format(Resources2.Strings.aIh(), report.Weight) : string.Format(Resources2.Strings.aIH(), report.Jitter);
                var line = string.Format(
                    Resources2.Strings.aIi(),
                    report.Ended.ToString(Resources2.Strings.je()),
                    (report.Label ?? Resources2.Strings.aIJ()).Replace(Resources2.Strings.hS(), Resources2.Strings.DefaultText()),
                    (int)report.Duration.TotalSeconds,
                    report.Tier,
                    fpsText,
                    report.RttMax,
                    report.LoadAverage,
                    report.Slots,
                    extraText);
                File.AppendAllText(StorageLocation.ResolvePath(Resources2.Strings.kD()), line + Environment.NewLine, Encoding.UTF8);
            }
            catch
            {
            }
        }

        public static List<string> ReadRecentLog()
        {
            try
            {
                var logPath = StorageLocation.ResolvePath(Resources2.Strings.kD());
                if (!File.Exists(logPath))
                {
                    return new List<string>();
                }

                return File.ReadAllLines(logPath, Encoding.UTF8).Reverse().Take(6).ToList();
            }
            catch
            {
                return new List<string>();
            }
        }
    }
}
