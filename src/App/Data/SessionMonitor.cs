/*
 * Watches a game session on a background thread and turns the readings into a scored report with
 * advice. Start resets all counters and launches MonitorLoop. If a target game is given with
 * waitForGame, the loop first polls until that game runs. It then samples timer overshoot, CPU,
 * RAM, GPU, health, FPS and ping about twice a second, counting only the time the game holds the
 * foreground. When time runs out or the run is stopped, BuildReport gathers the samples under
 * syncRoot, scores them and raises Completed. Callers can then use the static BuildAdvice,
 * AppendToLog and ReadRecentLog on that report.
 */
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
    /// <summary>
    /// One instance runs one session at a time. Public members are called from the caller's thread
    /// while MonitorLoop runs on the worker, so shared collections are locked on syncRoot and the
    /// flags are volatile. TargetGameFound, SampleAdded and Completed are raised on the worker
    /// thread, not on the thread that called Start.
    /// </summary>
    public class SessionMonitor
    {
        /// <summary>
        /// Guards samples, pingSamples, titleSampleCounts and backgroundProcesses, which the worker
        /// writes while callers read through SampleCount, GetRecentSamples and BuildReport.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Holds only foreground (in-game) samples. Tabbed-out samples go to SampleAdded
        /// subscribers but are never stored here, so the report ignores them.
        /// </summary>
        private readonly List<SessionSample> samples = new List<SessionSample>();
        /// <summary>
        /// Total processor seconds per process name, taken when the session becomes active.
        /// SampleBackgroundProcesses subtracts these totals so each process is charged only for CPU
        /// used during the session.
        /// </summary>
        private readonly Dictionary<string, double> baselineCpuSeconds = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Per-name peak CPU seconds and peak working set seen during the session, keyed
        /// case-insensitively like the other name maps.
        /// </summary>
        private readonly Dictionary<string, BackgroundProcess> backgroundProcesses = new Dictionary<string, BackgroundProcess>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Round-trip times of successful pings only, kept in order, because BuildReport computes
        /// jitter from consecutive entries.
        /// </summary>
        private readonly List<double> pingSamples = new List<double>();
        /// <summary>
        /// Counts active samples per game title. BuildReport labels the report with the most
        /// frequent title.
        /// </summary>
        private readonly Dictionary<string, int> titleSampleCounts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly LiveFpsMonitor fpsMonitor = new LiveFpsMonitor();
        private readonly LiveHealthProbe healthProbe = new LiveHealthProbe();
        /// <summary>
        /// Process names left out of both the baseline and the background-process sampling. The set
        /// is built once for all instances and compared case-insensitively.
        /// </summary>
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
        /// <summary>
        /// Cleared by Stop, Interrupt or the end of the loop. The worker checks it between sleeps,
        /// so a stop takes effect within about one 100 ms slice, or one probe pass.
        /// </summary>
        private volatile bool running;
        /// <summary>
        /// True while the worker polls for the target game before any timing starts. Elapsed
        /// reports zero during this phase.
        /// </summary>
        private volatile bool waitingForGame;
        private volatile bool tabbedOut;
        /// <summary>
        /// Reset once the game is found, so the report's Started time excludes the waiting period.
        /// </summary>
        private DateTime startedLocal;
        /// <summary>
        /// Also the cut-off for counting health events. It is reset when the game is found so that
        /// events from the waiting period are not counted.
        /// </summary>
        private DateTime startedUtc;
        private TimeSpan targetDuration;
        /// <summary>
        /// Accumulates only the clamped seconds of ticks in which the game held the foreground. The
        /// session ends when this reaches targetDuration.
        /// </summary>
        private double activeSeconds;
        private double tabbedOutTotal;
        /// <summary>
        /// Running sum of the page-fault counts read on each active tick. It is reported as
        /// HardFaultCount.
        /// </summary>
        private long accumulatedFaults;
        /// <summary>
        /// Last count of health events since startedUtc, refreshed every 16th active tick and
        /// stamped onto each sample.
        /// </summary>
        private int healthEventCount;
        private string lastHealthEventDetail = Resources2.Strings.DefaultText();
        private int pingAttempts;
        private int pingFailures;
        /// <summary>
        /// -1 means the last ping failed or none has been sent yet. Samples copy this value as
        /// their PingMs.
        /// </summary>
        private double lastPingMs = -1;
        private ScanResult targetGame;
        /// <summary>
        /// A private copy of the caller's list, so later changes to the caller's list do not affect
        /// matching.
        /// </summary>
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
            // Returns zero both before the game is found and after the run ends, so callers see a
            // duration only while timing is in progress.
            get { return running && !waitingForGame ? TimeSpan.FromSeconds(activeSeconds) : TimeSpan.Zero; }
        }

        public TimeSpan TargetDuration
        {
            get { return targetDuration; }
        }

        public int TabbedOutSeconds
        {
            // Rounded seconds spent with something other than the game in front. Example: 12.6
            // accumulated seconds reads as 13.
            get { return (int)Math.Round(tabbedOutTotal); }
        }

        public int SampleCount
        {
            get { lock (syncRoot) { return samples.Count; } }
        }

        public event Action<string> TargetGameFound;

        public event Action<SessionSample> SampleAdded;

        public event Action<SessionReport> Completed;

        /// <summary>
        /// Does nothing if a session is already running. Otherwise it clears all state and starts a
        /// new worker. waitForGame only applies when target is non-null; with no target the session
        /// starts timing at once.
        /// </summary>
        public void Start(TimeSpan duration, List<ScanResult> games, ScanResult target, bool waitForGame)
        {
            if (running)
            {
                return;
            }

            // Waits for any previous worker, which may still be building its report after a Stop.
            // This keeps two loops from ever sharing the fields reset below.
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
            // With no target there is nothing to wait for, so the flag is forced false and the
            // baseline is captured now instead of in MonitorLoop.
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

        /// <summary>
        /// Unlike Interrupt, this also clears waitingForGame. Either way, a stop during the waiting
        /// phase ends the worker with no report and no Completed event. A stop during timing still
        /// builds and publishes a report.
        /// </summary>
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

        /// <summary>
        /// Only clears running, so the worker leaves its loop at the next check. If timing had
        /// begun, the partial session is still reported.
        /// </summary>
        public void Interrupt()
        {
            if (!running)
            {
                return;
            }

            Logger.Write(Resources2.Strings.agB());
            running = false;
        }

        /// <summary>
        /// Returns a copy of up to count of the newest stored samples, oldest first. Example: with
        /// 10 samples and count 4, samples 7 to 10 are returned. A count of zero or less gives an
        /// empty list.
        /// </summary>
        public List<SessionSample> GetRecentSamples(int count)
        {
            lock (syncRoot)
            {
                var skip = Math.Max(0, samples.Count - count);
                return samples.Skip(skip).ToList();
            }
        }

        /// <summary>
        /// Adds up processor time for every process of the same name, so several instances of one
        /// program share one baseline entry. Any process that throws, for example one that has
        /// exited or denies access, is skipped. Each process is disposed.
        /// </summary>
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

        /// <summary>
        /// Collects the exe names, without extension, of all library games plus the target. These
        /// are excluded from background accounting and accepted as in-game foreground processes.
        /// </summary>
        private HashSet<string> GetTargetProcessNames()
        {
            var names = new HashSet<string>(libraryGames.Select(game => Path.GetFileNameWithoutExtension(game.FilePath)), StringComparer.OrdinalIgnoreCase);
            if (targetGame != null)
            {
                names.Add(Path.GetFileNameWithoutExtension(targetGame.FilePath));
            }

            return names;
        }

        /// <summary>
        /// With no target any game counts, so this returns true and waiting ends on the first poll.
        /// Otherwise it matches the target's exe name, or a display-name and process-name substring
        /// pair, against running processes. Errors on a single process are ignored.
        /// </summary>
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

        /// <summary>
        /// Decides whether the foreground window belongs to a game. It rejects an empty name,
        /// process id 0 and four specific process names. It then accepts the target's exe, special
        /// display-name and process-name substring pairs, any library exe, and three general name
        /// fragments, in that order. The first match wins.
        /// </summary>
        private bool TryGetForegroundTarget(out string processName, out uint processId)
        {
            processName = NativeSystemInfo.GetForegroundProcessName(out processId);
            if (string.IsNullOrEmpty(processName) || processId == 0)
            {
                return false;
            }

            // These names are refused before any game matching, so they count as tabbed out even
            // if a later rule would have matched them.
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

            // Checked even without a target, so any library game in front counts as playing.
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

        /// <summary>
        /// Runs on the worker thread in three phases: optional polling for the target, the timed
        /// sampling loop, and report building. Completed fires only if the second phase was
        /// reached.
        /// </summary>
        private void MonitorLoop()
        {
            while (running && waitingForGame)
            {
                // Polls every 500 ms. The CPU baseline and start times are taken only once the
                // game appears, so launcher and loading time before that are excluded.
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

            // Reached after a stop during waiting. The method returns before starting the monitors
            // and without a report.
            if (!running)
            {
                return;
            }

            fpsMonitor.Start();
            healthProbe.Start();
            var stopwatch = new Stopwatch();
            var activeTicks = 0;
            var lastTick = DateTime.Now;
            // This reading is discarded. The first in-loop sample is therefore not the first call
            // to GetCpuUsage in this session.
            NativeSystemInfo.GetCpuUsage();
            try
            {
                while (running && activeSeconds < targetDuration.TotalSeconds)
                {
                    var now = DateTime.Now;
                    // Wall-clock seconds since the previous pass. Unrealistic gaps are replaced by
                    // 0.5: under 0.05 s, or over 2.5 s such as after a system sleep. Example: a 30
                    // s gap adds only 0.5 s to the totals.
                    var delta = (now - lastTick).TotalSeconds;
                    lastTick = now;
                    if (delta < 0.05 || delta > 2.5)
                    {
                        delta = 0.5;
                    }

                    string foregroundName;
                    uint foregroundPid;
                    var inGame = TryGetForegroundTarget(out foregroundName, out foregroundPid);
                    // Tabbed-out pass. The FPS monitor is pointed at process 0, time goes to
                    // tabbedOutTotal instead of activeSeconds, and a lighter sample is published
                    // without being stored or counted.
                    if (!inGame)
                    {
                        tabbedOut = true;
                        fpsMonitor.SetTargetProcess(0);
                        tabbedOutTotal += delta;
                        var idleGpu = GpuTuner.ReadGpuTelemetry();
                        var idleMemory = NativeSystemInfo.GetMemoryInfo();
                        var idleHealth = healthProbe.Read();
                        var idleSample = new SessionSample
                        {
                            Time = now,
                            IsTabbedOut = true,
                            ForegroundProcess = string.IsNullOrEmpty(foregroundName) ? Resources2.Strings.mR() : foregroundName,
                            GameTitle = targetGame != null ? targetGame.DisplayName : Resources2.Strings.DefaultText(),
                            IsUnderLoad = false,
                            CpuPercent = NativeSystemInfo.GetCpuUsage(),
                            TimerMs = NativeSystemInfo.GetTimerResolutionMs(),
                            RamUsedMb = idleMemory.UsedMb,
                            RamAvailableMb = idleMemory.AvailableMb,
                            RamLoadPercent = idleMemory.LoadPercent,
                            PingMs = lastPingMs,
                            HasGpuData = idleGpu.HasData,
                            GpuClockMhz = idleGpu.CoreClock,
                            GpuMemoryClockMhz = idleGpu.MemoryClock,
                            GpuTemperature = idleGpu.Temperature,
                            GpuHotspot = idleGpu.HotspotTemperature,
                            GpuFanRpm = idleGpu.FanRpm,
                            GpuLoad = idleGpu.GpuLoad,
                            GpuPowerWatts = idleGpu.PowerWatts,
                            ThrottlePercent = idleHealth.ThrottlePercent,
                            MaxClockMhz = idleHealth.MaxClockMhz,
                            MinClockMhz = idleHealth.MinClockMhz,
                            IsThrottling = idleHealth.IsThrottling,
                            DpcInterruptPercent = idleHealth.DpcPercent + idleHealth.InterruptPercent,
                            BackgroundCpuPercent = idleHealth.BackgroundCpuPercent,
                            HardFaultRate = idleHealth.HardFaultRate,
                            HardwareErrorCount = healthEventCount
                        };
                        var idleHandler = SampleAdded;
                        if (idleHandler != null)
                        {
                            idleHandler(idleSample);
                        }

                        // Sleeps 450 ms in slices of up to 100 ms so a stop is noticed quickly.
                        // This pass does not run the timer probes, so its length is set by this
                        // wait alone.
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
                    // Points FPS capture at the process actually in front, which may be a library
                    // game other than the target.
                    fpsMonitor.SetTargetProcess(foregroundPid);
                    activeSeconds += delta;
                    activeTicks++;
                    var timerMs = NativeSystemInfo.GetTimerResolutionMs();
                    // Expected duration of Thread.Sleep(1): 1 ms plus the timer resolution, at
                    // least 0.5 ms, or 1 ms when resolution reads as zero or less. Example: 15.6
                    // ms gives 16.6 ms; 0.5 ms gives 1.5 ms.
                    var expectedSleepMs = 1 + Math.Max(0.5, timerMs > 0 ? timerMs : 1);
                    var worstLatency = 0.0;
                    // Four 1 ms sleeps spaced 40 ms apart. Only the worst overshoot is kept, in
                    // microseconds. Example: an elapsed 2.3 ms against an expected 1.5 ms is 800
                    // µs. A sleep shorter than expected counts as zero.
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
                    var currentTimerMs = NativeSystemInfo.GetTimerResolutionMs();
                    var gpuTelemetry = GpuTuner.ReadGpuTelemetry();
                    var healthReading = healthProbe.Read();
                    var fpsReading = fpsMonitor.ReadCurrent();
                    accumulatedFaults += healthReading.PageFaultCount;
                    // Title choice: the target when it is running, else the first library game
                    // found running, else the foreground process name. The ?? is applied before
                    // the conditional, so it only covers the non-target branch.
                    var title = targetGame != null && IsTargetRunning() ? targetGame.DisplayName : FindRunningLibraryGame() ?? foregroundName;
                    // A sample counts as under load only with a title and at least one of GPU load
                    // 28 or more, CPU 24% or more, or 35 FPS or more. Example: CPU 20% and GPU 30%
                    // counts as loaded.
                    var underLoad = !string.IsNullOrEmpty(title)
                        && ((gpuTelemetry.HasData && gpuTelemetry.GpuLoad >= 28) || cpuUsage >= 24 || (fpsReading.HasData && fpsReading.Fps >= 35));
                    // Runs on active ticks 1, 5, 9 and so on, so ping and the process scan happen
                    // on every fourth active sample, starting with the first.
                    if (activeTicks % 4 == 1)
                    {
                        MeasurePing();
                        SampleBackgroundProcesses();
                    }

                    // Runs on active ticks 1, 17, 33 and so on. A non-empty detail replaces the
                    // stored one, but an empty detail keeps the previous one.
                    if (activeTicks % 16 == 1)
                    {
                        var healthEvents = LiveHealthProbe.CountEventsSince(startedUtc);
                        healthEventCount = healthEvents.Item1;
                        if (!string.IsNullOrEmpty(healthEvents.Item2))
                        {
                            lastHealthEventDetail = healthEvents.Item2;
                        }
                    }

                    var sample = new SessionSample
                    {
                        Time = DateTime.Now,
                        TimerOvershootUs = worstLatency,
                        TimerMs = currentTimerMs,
                        CpuPercent = cpuUsage,
                        RamUsedMb = memoryInfo.UsedMb,
                        RamAvailableMb = memoryInfo.AvailableMb,
                        RamLoadPercent = memoryInfo.LoadPercent,
                        PingMs = lastPingMs,
                        GameTitle = title,
                        IsUnderLoad = underLoad,
                        IsTabbedOut = false,
                        ForegroundProcess = foregroundName,
                        HasFps = fpsReading.HasData,
                        Fps = fpsReading.Fps,
                        OnePercentLowFps = fpsReading.OnePercentLow,
                        FrameTimeMs = fpsReading.FrameTimeMs,
                        HasGpuData = gpuTelemetry.HasData,
                        GpuClockMhz = gpuTelemetry.CoreClock,
                        GpuMemoryClockMhz = gpuTelemetry.MemoryClock,
                        GpuTemperature = gpuTelemetry.Temperature,
                        GpuHotspot = gpuTelemetry.HotspotTemperature,
                        GpuFanRpm = gpuTelemetry.FanRpm,
                        GpuLoad = gpuTelemetry.GpuLoad,
                        GpuPowerWatts = gpuTelemetry.PowerWatts,
                        ThrottlePercent = healthReading.ThrottlePercent,
                        MaxClockMhz = healthReading.MaxClockMhz,
                        MinClockMhz = healthReading.MinClockMhz,
                        IsThrottling = healthReading.IsThrottling,
                        DpcInterruptPercent = healthReading.DpcPercent + healthReading.InterruptPercent,
                        BackgroundCpuPercent = healthReading.BackgroundCpuPercent,
                        HardFaultRate = healthReading.HardFaultRate,
                        HardwareErrorCount = healthEventCount
                    };
                    // Sample and title count are updated under one lock, so BuildReport never sees
                    // a sample without its title counted.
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

                    // With the four probes taking roughly 120 ms, this 340 ms wait keeps the
                    // active pass near half a second. It also exits early once the target duration
                    // is reached.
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
                // Runs even if sampling throws, so FPS capture is always released before the
                // report is built or the exception leaves the thread.
                fpsMonitor.Stop();
            }

            running = false;
            tabbedOut = false;
            var report = BuildReport();
            // An empty session is not logged, but Completed still receives its report.
            if (report.SampleCount > 0)
            {
                AppendToLog(report);
            }

            var completedHandler = Completed;
            if (completedHandler != null)
            {
                completedHandler(report);
            }
        }

        /// <summary>
        /// Maps exe names to display names, keeping the first game for a duplicated exe. It then
        /// returns the display name of the first running process that matches, or null if the
        /// library is empty or nothing matches.
        /// </summary>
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

        /// <summary>
        /// A reply other than Success, or any exception, counts as a failure and resets lastPingMs
        /// to -1. Only successful round-trip times go into pingSamples. The timeout is 800 ms.
        /// </summary>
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

        /// <summary>
        /// Sums CPU seconds and working set per name across instances, skipping ignored and game
        /// processes. Working set is converted to whole MB per process before summing, so 1.5 GiB
        /// adds 1536.
        /// </summary>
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
                    // Session CPU is the current total minus the baseline, floored at zero, for
                    // example when instances exit and the total drops. A process that started
                    // after the baseline has a baseline of zero, so all of its time counts.
                    var cpuUsed = Math.Max(0, entry.Value - baseline);
                    long memoryMb;
                    memoryByName.TryGetValue(entry.Key, out memoryMb);
                    BackgroundProcess stats;
                    if (!backgroundProcesses.TryGetValue(entry.Key, out stats))
                    {
                        stats = new BackgroundProcess { Name = entry.Key };
                        backgroundProcesses[entry.Key] = stats;
                    }

                    // Only peaks are kept across scans, so a process that later exits keeps its
                    // highest CPU and memory figures in the report.
                    if (cpuUsed > stats.CpuSeconds)
                    {
                        stats.CpuSeconds = cpuUsed;
                    }

                    if (memoryMb > stats.MemoryMb)
                    {
                        stats.MemoryMb = memoryMb;
                    }

                    stats.SampleCount++;
                }
            }
        }

        /// <summary>
        /// Builds the report from a locked snapshot of all stored samples. It adds FPS, latency,
        /// health, GPU, RAM and ping statistics, then a score. Most statistics are skipped when
        /// there are no samples, which leaves those fields at their defaults.
        /// </summary>
        private SessionReport BuildReport()
        {
            var report = new SessionReport
            {
                Started = startedLocal,
                Ended = DateTime.Now,
                Duration = TimeSpan.FromSeconds(Math.Round(activeSeconds)),
                TabbedOutSeconds = (int)Math.Round(tabbedOutTotal)
            };
            List<SessionSample> snapshot;
            List<double> pings;
            lock (syncRoot)
            {
                snapshot = new List<SessionSample>(samples);
                pings = new List<double>(pingSamples);
                // Keeps processes with at least 0.4 CPU seconds or 220 MB, ranked by CPU×40 +
                // MB×0.25, top five. Example: 2 s and 300 MB scores 80 + 75 = 155, above 0.5 s and
                // 500 MB at 20 + 125 = 145.
                report.BackgroundProcesses = backgroundProcesses.Values.Where(process => process.CpuSeconds >= 0.4 || process.MemoryMb >= 220)
                    .OrderByDescending(process => process.CpuSeconds * 40 + process.MemoryMb * 0.25).Take(5).ToList();
                var topTitle = titleSampleCounts.OrderByDescending(pair => pair.Value).FirstOrDefault();
                // With no counted titles, FirstOrDefault returns a pair whose key is null, so the
                // label falls back to the target name and then to a fixed string.
                report.Label = !string.IsNullOrEmpty(topTitle.Key) ? topTitle.Key : targetGame != null ? targetGame.DisplayName : Resources2.Strings.agf();
            }

            report.SampleCount = snapshot.Count;
            if (snapshot.Count == 0)
            {
                return report;
            }

            // Each loaded sample counts as half a second. Example: 37 loaded samples give 18.5,
            // which Math.Round rounds to even, so 18. IdleSeconds is the rest of the active
            // duration, never below zero.
            report.LoadedSeconds = (int)Math.Round(snapshot.Count(sample => sample.IsUnderLoad) * 0.5);
            report.IdleSeconds = Math.Max(0, (int)report.Duration.TotalSeconds - report.LoadedSeconds);
            var fps = fpsMonitor.GetSummary();
            report.HasFps = fps.HasData;
            report.FrameCount = fps.FrameCount;
            report.AverageFps = fps.AverageFps;
            report.MedianFps = fps.MedianFps;
            report.OnePercentLowFps = fps.OnePercentLowFps;
            report.MaxFps = fps.MaxFps;
            report.StabilityPercent = fps.StabilityPercent;
            report.PointOnePercentLowFps = fps.PointOnePercentLowFps;
            report.FrameTimeVariance = fps.FrameTimeVariance;
            report.StutterCount = fps.StutterCount;
            var latencies = snapshot.Select(sample => sample.TimerOvershootUs).OrderBy(value => value).ToList();
            report.TimerMs = snapshot.Average(sample => sample.TimerMs);
            report.AverageOvershootUs = latencies.Average();
            // The 99th-percentile index is capped at the last element. Example: 100 samples give
            // index 99, the maximum; 250 samples give index 247.
            report.P99OvershootUs = latencies[Math.Min(latencies.Count - 1, (int)(latencies.Count * 0.99))];
            report.MaxOvershootUs = latencies[latencies.Count - 1];
            report.OvershootSpikeCount = snapshot.Count(sample => sample.TimerOvershootUs > 1000);
            report.AverageDpcInterruptPercent = snapshot.Average(sample => sample.DpcInterruptPercent);
            report.PeakDpcInterruptPercent = snapshot.Max(sample => sample.DpcInterruptPercent);
            report.BackgroundCpuPercent = snapshot.Average(sample => sample.BackgroundCpuPercent);
            report.HardFaultRate = snapshot.Average(sample => sample.HardFaultRate);
            report.HardFaultCount = accumulatedFaults;
            report.AverageCpuPercent = snapshot.Average(sample => sample.CpuPercent);
            report.PeakCpuPercent = snapshot.Max(sample => sample.CpuPercent);
            // Share of samples at 82% CPU or more. Example: 30 of 200 samples give 15.
            report.CpuSaturatedPercent = 100.0 * snapshot.Count(sample => sample.CpuPercent >= 82) / snapshot.Count;
            // Throttle figures come only from samples that reported some throttling, so
            // unthrottled samples do not dilute the average.
            var throttled = snapshot.Where(sample => sample.ThrottlePercent > 0).ToList();
            if (throttled.Count > 0)
            {
                report.ThrottlePercent = (int)Math.Round(throttled.Average(sample => (double)sample.ThrottlePercent));
                report.ThrottledMaxClockMhz = throttled.Max(sample => sample.MaxClockMhz);
                report.ThrottledMinClockMhz = throttled.Min(sample => sample.MinClockMhz);
                report.CpuThrottled = throttled.Any(sample => sample.IsThrottling);
            }

            var gpuSamples = snapshot.Where(sample => sample.HasGpuData).ToList();
            if (gpuSamples.Count > 0)
            {
                report.HasGpuData = true;
                report.MaxGpuClockMhz = gpuSamples.Max(sample => sample.GpuClockMhz);
                report.MaxGpuTemperature = gpuSamples.Max(sample => sample.GpuTemperature);
                report.MaxGpuHotspot = gpuSamples.Max(sample => sample.GpuHotspot);
                report.MaxGpuFanRpm = gpuSamples.Max(sample => sample.GpuFanRpm);
                report.MaxGpuPowerWatts = gpuSamples.Max(sample => sample.GpuPowerWatts);
                report.AverageGpuLoad = gpuSamples.Average(sample => (double)sample.GpuLoad);
                report.GpuTooHot = report.MaxGpuHotspot >= 95;
                // A clock drop is judged only with more than four loaded samples that have a clock
                // reading. It compares the overall maximum with the minimum under load. Example:
                // 1950 against 1480 MHz is 470, which counts as dropped.
                var loadedGpuSamples = gpuSamples.Where(sample => sample.IsUnderLoad && sample.GpuClockMhz > 0).ToList();
                if (loadedGpuSamples.Count > 4)
                {
                    report.MinGpuClockMhz = loadedGpuSamples.Min(sample => sample.GpuClockMhz);
                    report.GpuClockDropped = report.MaxGpuClockMhz - report.MinGpuClockMhz >= 450;
                }
            }

            var sessionEvents = LiveHealthProbe.CountEventsSince(startedUtc);
            // Takes the larger of the last in-loop count and a fresh count for the whole session,
            // so events after the last 16-tick refresh are still counted.
            report.HardwareErrorCount = Math.Max(healthEventCount, sessionEvents.Item1);
            var recentEvents = LiveHealthProbe.CountEventsSince(DateTime.UtcNow.AddHours(-24));
            report.RecentHardwareErrorCount = recentEvents.Item1;
            // Detail prefers the fresh session text, then the last stored one, then the text from
            // the last 24 hours.
            report.HardwareErrorDetail = !string.IsNullOrEmpty(sessionEvents.Item2) ? sessionEvents.Item2 : !string.IsNullOrEmpty(lastHealthEventDetail) ? lastHealthEventDetail : recentEvents.Item2;
            report.AverageRamUsedMb = (ulong)snapshot.Average(sample => (double)sample.RamUsedMb);
            report.PeakRamUsedMb = snapshot.Max(sample => sample.RamUsedMb);
            report.MinRamAvailableMb = snapshot.Min(sample => sample.RamAvailableMb);
            report.PeakRamLoadPercent = snapshot.Max(sample => sample.RamLoadPercent);
            report.PingCount = pingAttempts;
            report.PingFailures = pingFailures;
            // Example: 3 failures in 40 attempts gives 7.5. With no attempts, loss is 0 instead of
            // dividing by zero.
            report.PacketLossPercent = pingAttempts > 0 ? 100.0 * pingFailures / pingAttempts : 0;
            if (pings.Count > 0)
            {
                report.AveragePingMs = pings.Average();
                report.MaxPingMs = pings.Max();
                if (pings.Count >= 2)
                {
                    // Jitter is the mean absolute change between consecutive successful pings.
                    // Example: 20, 30, 25 ms gives (10 + 5) / 2 = 7.5.
                    var jitterSum = 0.0;
                    for (var index = 1; index < pings.Count; index++)
                    {
                        jitterSum += Math.Abs(pings[index] - pings[index - 1]);
                    }

                    report.PingJitterMs = jitterSum / (pings.Count - 1);
                }
            }

            // Caption is set only when GPU data exists: one text at 90% average GPU load or more,
            // another at 75% or less with CPU at 45% or more, otherwise a default text.
            if (report.HasGpuData)
            {
                if (report.AverageGpuLoad >= 90)
                {
                    report.Caption = Resources2.Strings.agG() + report.AverageGpuLoad.ToString(Resources2.Strings.aB()) + Resources2.Strings.agg();
                }
                else if (report.AverageGpuLoad > 0 && report.AverageGpuLoad <= 75 && report.AverageCpuPercent >= 45)
                {
                    report.Caption = Resources2.Strings.agH() + report.AverageGpuLoad.ToString(Resources2.Strings.aB()) + Resources2.Strings.agh();
                }
                else
                {
                    report.Caption = Resources2.Strings.Jk();
                }
            }

            // Starts at 100, subtracts fixed penalties per finding, then clamps to 10..100.
            // Example: stability 60 (−10), timer 15.6 ms (−6) and P99 1500 µs (−7) give 77. Once
            // the session yields samples, the FPS penalties still apply only when HasFps is set.
            var score = 100.0;
            if (report.HasFps)
            {
                if (report.StabilityPercent < 55)
                {
                    score -= 18;
                }
                else if (report.StabilityPercent < 68)
                {
                    score -= 10;
                }

                if (report.StutterCount >= 15)
                {
                    score -= 10;
                }
                else if (report.StutterCount >= 5)
                {
                    score -= 5;
                }
            }

            if (report.GpuTooHot)
            {
                score -= 12;
            }
            else if (report.MaxGpuHotspot >= 90)
            {
                score -= 6;
            }

            if (report.CpuThrottled)
            {
                score -= 10;
            }

            if (report.GpuClockDropped)
            {
                score -= 8;
            }

            if (report.TimerMs > 1.25)
            {
                score -= 6;
            }

            if (report.P99OvershootUs > 2500)
            {
                score -= 14;
            }
            else if (report.P99OvershootUs > 1200)
            {
                score -= 7;
            }

            if (report.AverageDpcInterruptPercent >= 6)
            {
                score -= 8;
            }

            if (report.BackgroundCpuPercent >= 45)
            {
                score -= 6;
            }

            if (report.HardFaultRate >= 25)
            {
                score -= 8;
            }

            if (report.MinRamAvailableMb > 0 && report.MinRamAvailableMb < 768 && report.PeakRamUsedMb >= 4096)
            {
                score -= 7;
            }

            // The threshold grows with session length. Example: a 600 s session allows 90 CPU
            // seconds from the listed processes; short sessions use a floor of 4.
            if (report.BackgroundProcesses.Sum(process => process.CpuSeconds) > Math.Max(4, report.Duration.TotalSeconds * 0.15))
            {
                score -= 7;
            }

            // Errors during the session cost 25. Errors only in the last 24 hours cost 10, and the
            // two penalties never both apply.
            if (report.HardwareErrorCount > 0)
            {
                score -= 25;
            }
            else if (report.RecentHardwareErrorCount > 0)
            {
                score -= 10;
            }

            report.Score = Math.Max(10, Math.Min(100, (int)Math.Round(score)));
            report.Summary = CompareToBaseline(report);
            return report;
        }

        /// <summary>
        /// Compares the report with a stored ActivitySummary. It returns a default text unless the
        /// report has FPS, the averages are at least 10, and the summary's Name matches the report
        /// label, ignoring case. Any exception also gives the default text.
        /// </summary>
        public static string CompareToBaseline(SessionReport report)
        {
            try
            {
                var baseline = ActivitySummary.Load();
                if (baseline == null || !report.HasFps || baseline.Distance < 10 || report.AverageFps < 10)
                {
                    return Resources2.Strings.DefaultText();
                }

                if (!string.Equals(baseline.Name ?? Resources2.Strings.DefaultText(), report.Label ?? Resources2.Strings.DefaultText(), StringComparison.OrdinalIgnoreCase))
                {
                    return Resources2.Strings.DefaultText();
                }

                // Percent change of AverageFps against the summary's Distance field. Example: 66
                // against 60 gives +10.
                var fpsChange = (report.AverageFps - baseline.Distance) / baseline.Distance * 100;
                // The low-FPS change is computed and added only when ElevationGain is above 5.
                // Otherwise it is left out rather than shown as zero.
                var lowChange = baseline.ElevationGain > 5 ? (report.OnePercentLowFps - baseline.ElevationGain) / baseline.ElevationGain * 100 : 0;
                var parts = new List<string>
                {
                    (fpsChange >= 0 ? Resources2.Strings.Dm() : Resources2.Strings.DefaultText()) + fpsChange.ToString(Resources2.Strings.Z()) + Resources2.Strings.agI()
                };
                if (baseline.ElevationGain > 5)
                {
                    parts.Add((lowChange >= 0 ? Resources2.Strings.Dm() : Resources2.Strings.DefaultText()) + lowChange.ToString(Resources2.Strings.Z()) + Resources2.Strings.agi());
                }

                // The hotspot difference against Effort is an absolute value, not a percentage,
                // and is left out when it is zero.
                if (baseline.Effort > 0 && report.MaxGpuHotspot > 0)
                {
                    var gpuDelta = report.MaxGpuHotspot - baseline.Effort;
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

        /// <summary>
        /// Rebuilds Recommendations and TweakAudit from the report, system profile, component list
        /// and boost settings. Checks run in a fixed order, and adding a component skips any
        /// TweakName already present. So the first check to name a component decides its reason
        /// text and priority. Both lists are sorted at the end.
        /// </summary>
        public static void BuildAdvice(SessionReport report, SystemProfile profile, List<ComponentStatus> components, BoostController boost, TuningSnapshot tuningSnapshot = null)
        {
            // A null profile is replaced by a default one, so later profile reads never see null.
            // Members of the default profile, such as MainGpu, are whatever its constructor
            // leaves.
            profile = profile ?? new SystemProfile();
            report.Recommendations.Clear();
            report.TweakAudit.Clear();
            // Only detected components that are not yet applied, with an exact name match, are
            // eligible. A null result makes addComponentAdvice do nothing.
            Func<string, ComponentStatus> findComponent = name =>
                components.FirstOrDefault(candidate => candidate.Name == name && candidate.IsDetected && !candidate.IsReady);
            Action<ComponentStatus, string, RowKind> addComponentAdvice = (target, text, kind) =>
            {
                if (target == null || report.Recommendations.Any(existing => existing.TweakName == target.Name))
                {
                    return;
                }

                report.Recommendations.Add(new Recommendation
                {
                    Title = target.Description,
                    Advice = target.Explanation,
                    Reason = text,
                    Area = target.Category,
                    TweakName = target.Name,
                    Fix = Resources2.Strings.aSw(),
                    Priority = kind
                });
            };
            if (report.HardwareErrorCount > 0 || report.RecentHardwareErrorCount > 0)
            {
                report.Recommendations.Add(new Recommendation
                {
                    Title = Resources2.Strings.agK() + (report.HardwareErrorCount > 0 ? report.HardwareErrorCount + Resources2.Strings.agL() : report.RecentHardwareErrorCount + Resources2.Strings.agk()),
                    Advice = Resources2.Strings.agl(),
                    Reason = string.IsNullOrEmpty(report.HardwareErrorDetail) ? Resources2.Strings.agM() : report.HardwareErrorDetail,
                    Area = Resources2.Strings.agm(),
                    Fix = Resources2.Strings.CD(),
                    Priority = RowKind.Medium
                });
            }

            // Both components share the same load figure but get different endings. The second
            // component may receive a different reason later, in the timer block, if this check
            // does not fire.
            if (report.BackgroundCpuPercent >= 35)
            {
                addComponentAdvice(findComponent(Resources2.Strings.TU()), Resources2.Strings.agN() + report.BackgroundCpuPercent.ToString(Resources2.Strings.aB()) + Resources2.Strings.agn(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.sS()), Resources2.Strings.agN() + report.BackgroundCpuPercent.ToString(Resources2.Strings.aB()) + Resources2.Strings.agO(), RowKind.Medium);
            }

            // Memory-related advice with fault figures is offered only with 24 GB or more of RAM.
            // The second component is suggested at any RAM size.
            if (report.HardFaultRate >= 15)
            {
                if (profile != null && profile.RamGB >= 24)
                {
                    addComponentAdvice(
                        findComponent(Resources2.Strings.Tw()),
                        Resources2.Strings.ar() + report.HardFaultRate.ToString(Resources2.Strings.Z()) + Resources2.Strings.ago() + report.HardFaultCount.ToString(Resources2.Strings.fi())
                            + Resources2.Strings.agP(),
                        RowKind.Medium);
                }

                addComponentAdvice(findComponent(Resources2.Strings.sz()), Resources2.Strings.agp(), RowKind.Medium);
            }

            // Offered whenever BloatRemover reports it has not been applied. The advice wording
            // depends on IsRecommended, and the reason uses CPU figures only if samples exist.
            if (!BloatRemover.IsApplied())
            {
                report.Recommendations.Add(new Recommendation
                {
                    Title = Resources2.Strings.agQ(),
                    Advice = BloatRemover.IsRecommended(profile) ? Resources2.Strings.agR() : Resources2.Strings.agq(),
                    Reason = report.SampleCount > 0
                        ? Resources2.Strings.agS() + report.AverageCpuPercent.ToString(Resources2.Strings.aB()) + Resources2.Strings.ags() + report.PeakCpuPercent.ToString(Resources2.Strings.aB())
                          + Resources2.Strings.agh()
                        : Resources2.Strings.agr(),
                    Area = Resources2.Strings.agT(),
                    Fix = Resources2.Strings.agt(),
                    Priority = RowKind.Medium
                });
            }

            // Fires on a timer above 0.75 ms, P99 overshoot above 900 µs, or DPC and interrupt
            // time at 4% or more. The generic recommendation is skipped only when auto-boost, the
            // timer lock option and the actual lock are all on.
            if (report.TimerMs > 0.75 || report.P99OvershootUs > 900 || report.AverageDpcInterruptPercent >= 4)
            {
                if (!boost.AutoBoostOnGame || !boost.LockTimer || !boost.IsTimerLocked)
                {
                    report.Recommendations.Add(new Recommendation
                    {
                        Title = Resources2.Strings.agU(),
                        Advice = Resources2.Strings.agu(),
                        Reason = report.SampleCount > 0
                              ? Resources2.Strings.agv() + report.TimerMs.ToString(Resources2.Strings.iI()) + Resources2.Strings.agW() + report.P99OvershootUs.ToString(Resources2.Strings.aB())
                                + Resources2.Strings.fB() + report.AverageDpcInterruptPercent.ToString(Resources2.Strings.Z()) + Resources2.Strings.FH()
                              : Resources2.Strings.agV() + report.TimerMs.ToString(Resources2.Strings.iI()) + Resources2.Strings.Dh(),
                        Area = Resources2.Strings.agw(),
                        Fix = Resources2.Strings.agX(),
                        Priority = RowKind.Medium
                    });
                }

                addComponentAdvice(findComponent(Resources2.Strings.TZ()), Resources2.Strings.agx(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.ta()), Resources2.Strings.agY(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.Tp()), Resources2.Strings.agy(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.SC()), Resources2.Strings.agZ(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.sS()), Resources2.Strings.agz(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.TR()), Resources2.Strings.aHA(), RowKind.Medium);
                // This is the only High priority in the block. Because it comes before the later
                // Medium call for the same component, the High entry is the one kept.
                addComponentAdvice(findComponent(Resources2.Strings.TO()), Resources2.Strings.aHa(), RowKind.High);
            }

            // && binds tighter than ||. The condition is: average above 30 with 1% lows under 72%
            // of it, or slow frames at 2% or more, or 5 or more stutters. Example: 100 average
            // with 65 lows qualifies.
            if (report.AverageFps > 30 && report.OnePercentLowFps < report.AverageFps * 0.72 || report.SlowFramePercent >= 2 || report.StutterCount >= 5)
            {
                addComponentAdvice(
                    findComponent(Resources2.Strings.JM()),
                    Resources2.Strings.aHB() + report.OnePercentLowFps.ToString(Resources2.Strings.aB()) + Resources2.Strings.aHb() + report.AverageFps.ToString(Resources2.Strings.aB())
                    + Resources2.Strings.aHC(),
                    RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.Tj()), Resources2.Strings.aHc(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.Td()), Resources2.Strings.aHD(), RowKind.Medium);
                addComponentAdvice(findComponent(Resources2.Strings.Ji()), Resources2.Strings.aHd(), RowKind.Medium);
            }

            // Fires when free RAM fell below 1 GB with a peak use of at least 2500 MB, or when
            // peak load reached 82%. A peak of 6000 MB or more raises the priority to High.
            if (report.MinRamAvailableMb > 0 && report.MinRamAvailableMb < 1024 && report.PeakRamUsedMb >= 2500 || report.PeakRamLoadPercent >= 82)
            {
                report.Recommendations.Add(new Recommendation
                {
                    Title = Resources2.Strings.aHE(),
                    Advice = Resources2.Strings.aHe(),
                    Reason = Resources2.Strings.aHF() + report.MinRamAvailableMb + Resources2.Strings.aHf() + (report.PeakRamUsedMb / 1024.0).ToString(Resources2.Strings.Z())
                        + Resources2.Strings.aHG() + report.PeakRamLoadPercent + Resources2.Strings.agh(),
                    Area = Resources2.Strings.aHg(),
                    Fix = Resources2.Strings.aHH(),
                    Priority = report.PeakRamUsedMb >= 6000 ? RowKind.High : RowKind.Medium
                });
            }

            if (report.BackgroundProcesses.Count > 0)
            {
                // Lists the top three processes from the report's ranked five, with their peak
                // memory.
                var topProcesses = string.Join(
                    Resources2.Strings.aQ(),
                    report.BackgroundProcesses.Take(3).Select(process => process.Name + Resources2.Strings.cP() + process.MemoryMb + Resources2.Strings.gN()).ToArray());
                report.Recommendations.Add(new Recommendation
                {
                    Title = Resources2.Strings.aHh(),
                    Advice = Resources2.Strings.aHI(),
                    Reason = Resources2.Strings.aHi() + topProcesses,
                    Area = Resources2.Strings.aHJ(),
                    Fix = Resources2.Strings.aHj(),
                    Priority = RowKind.Medium
                });
            }

            addComponentAdvice(findComponent(Resources2.Strings.rC()), Resources2.Strings.aHK(), RowKind.Medium);
            addComponentAdvice(findComponent(Resources2.Strings.rA()), Resources2.Strings.aHk() + profile.MainGpu.Name + Resources2.Strings.aHL(), RowKind.Medium);
            // The text depends on whether a clock drop was found. It is only used if the
            // frame-pacing check above did not already add this component.
            var gpuClockText = report.GpuClockDropped
                ? Resources2.Strings.aHm() + report.MinGpuClockMhz + Resources2.Strings.aHN() + report.MaxGpuClockMhz + Resources2.Strings.aHn()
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
                report.Recommendations.Add(new Recommendation
                {
                    Title = Resources2.Strings.aHR(),
                    Advice = Resources2.Strings.aHr(),
                    Reason = Resources2.Strings.aHS() + profile.CpuName,
                    Area = Resources2.Strings.aHs(),
                    Fix = Resources2.Strings.CD(),
                    Priority = RowKind.Medium
                });
            }

            // Counts targets whose IsAccelerationOff is false. A recommendation is added only when
            // at least one remains.
            var accelerationTargets = AccelerationSwitcher.GetAccelerationTargets();
            var pendingTargets = accelerationTargets.Count(entry => !entry.IsAccelerationOff);
            if (pendingTargets > 0)
            {
                report.Recommendations.Add(new Recommendation
                {
                    Title = Resources2.Strings.aHT() + pendingTargets + Resources2.Strings.aHt(),
                    Advice = Resources2.Strings.aHU(),
                    Reason = pendingTargets + Resources2.Strings.aHu(),
                    Area = Resources2.Strings.aHV(),
                    Fix = Resources2.Strings.aHv(),
                    Priority = RowKind.Medium
                });
            }

            if (profile.RamBelowRated)
            {
                var ramAdvice = profile.IsAmdCpu ? Resources2.Strings.aHw() : Resources2.Strings.aHW();
                report.Recommendations.Add(new Recommendation
                {
                    Title = Resources2.Strings.aHX() + (profile.IsAmdCpu ? Resources2.Strings.aHY() : Resources2.Strings.aHx()) + Resources2.Strings.aHy() + profile.RamConfiguredMhz
                        + Resources2.Strings.nv() + profile.RamRatedMhz + Resources2.Strings.nW(),
                    Advice = ramAdvice,
                    Reason = Resources2.Strings.IT() + profile.RamDescription + Resources2.Strings.aHZ() + profile.RamConfiguredMhz + Resources2.Strings.aHz() + profile.RamRatedMhz + Resources2.Strings.ahA(),
                    Area = Resources2.Strings.aha(),
                    Fix = Resources2.Strings.CD(),
                    Priority = RowKind.Medium
                });
            }

            if (profile.ReBarMissing)
            {
                var reBarName = profile.MainGpu.IsAmd && profile.IsAmdCpu ? Resources2.Strings.nz() : Resources2.Strings.nZ();
                report.Recommendations.Add(new Recommendation
                {
                    Title = profile.MainGpu.IsIntelArc ? Resources2.Strings.ahB() : Resources2.Strings.aHX() + reBarName,
                    Advice = profile.MainGpu.IsIntelArc
                        ? Resources2.Strings.ahc()
                        : Resources2.Strings.ahb() + SystemProfile.FormatGb(profile.MainGpu.VramBytes, 0) + Resources2.Strings.ahC(),
                    Reason = Resources2.Strings.ahD(),
                    Area = Resources2.Strings.aha(),
                    Fix = Resources2.Strings.CD(),
                    Priority = RowKind.Medium
                });
            }

            if (report.CpuThrottled)
            {
                report.Recommendations.Add(new Recommendation
                {
                    Title = profile.IsAmdCpu
                        ? Resources2.Strings.ahe()
                        : profile.IsIntelHybridCpu
                            ? Resources2.Strings.ahE()
                            : Resources2.Strings.ahd(),
                    Advice = profile.IsAmdCpu
                        ? Resources2.Strings.ahG()
                        : profile.IsIntelHybridCpu
                            ? Resources2.Strings.ahf()
                            : Resources2.Strings.ahF(),
                    Reason = Resources2.Strings.ahg() + report.ThrottledMinClockMhz + Resources2.Strings.ahH() + report.ThrottledMaxClockMhz + Resources2.Strings.ahh(),
                    Area = Resources2.Strings.ahI(),
                    Fix = Resources2.Strings.CD(),
                    Priority = RowKind.Medium
                });
            }

            // GPU tuning is suggested only for a discrete AMD or NVIDIA card, with no hardware
            // errors in the session or the last 24 hours, and a hotspot below 90. A hotspot of 82
            // to 89 picks the JL level instead of Jk.
            if (profile != null && profile.MainGpu != null && !profile.MainGpu.IsIntegrated)
            {
                if (profile.MainGpu.IsAmd || profile.MainGpu.IsNvidia)
                {
                    if (report.HardwareErrorCount == 0 && report.RecentHardwareErrorCount == 0 && report.MaxGpuHotspot < 90)
                    {
                        var tuningLevel = report.MaxGpuHotspot >= 82 ? Resources2.Strings.JL() : Resources2.Strings.Jk();
                        var thresholds = GpuTuner.BuildTuningProfile(profile.MainGpu, tuningLevel, report.MaxGpuClockMhz, report.MaxGpuHotspot);
                        var tuningText = profile.MainGpu.IsAmd
                            ? Resources2.Strings.ahj() + thresholds.CurrentValue + Resources2.Strings.ahK() + thresholds.PeakValue + Resources2.Strings.ahk() + thresholds.MemoryClock + Resources2.Strings.ahL()
                              + thresholds.Voltage + Resources2.Strings.ahl() + thresholds.PowerLimit + Resources2.Strings.ahM()
                            : Resources2.Strings.Dm() + thresholds.CurrentValue + Resources2.Strings.ahi() + thresholds.PeakValue + Resources2.Strings.ahJ();
                        // This recommendation has no TweakName, so duplicate checks never skip it.
                        report.Recommendations.Add(new Recommendation
                        {
                            Title = Resources2.Strings.ahm() + (profile.MainGpu.IsAmd ? Resources2.Strings.ahN() : Resources2.Strings.wG()) + Resources2.Strings.ahn() + tuningLevel
                                + Resources2.Strings.aY(),
                            Advice = tuningText + Resources2.Strings.ahO() + report.MaxGpuClockMhz + Resources2.Strings.aho() + report.MaxGpuHotspot + Resources2.Strings.ahP(),
                            Reason = Resources2.Strings.ahp(),
                            Area = Resources2.Strings.ahQ(),
                            Fix = Resources2.Strings.Jo(),
                            Priority = RowKind.Medium
                        });
                    }
                }
            }

            // Only used when the snapshot exists, reports no error and lists tweaks. Each listed
            // tag becomes component advice if that component is eligible.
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
            var hasHealthEvents = report.HardwareErrorCount > 0 || report.RecentHardwareErrorCount > 0;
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
            // Every detected component gets exactly one audit entry. It is not applicable when
            // bloat removal is recommended, when the profile is portable, or when the component is
            // hidden. Otherwise it is either applied or recommended.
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
                        // An applied tweak that is not applicable is marked for revert only in
                        // three cases: the aIb tweak when bloat removal is recommended, Sa on a
                        // portable system, or sQ after hardware errors. Other cases get the
                        // neutral JP verdict.
                        var shouldRevert = (component.Name == Resources2.Strings.aIb() && bloatRecommended) || (component.Name == Resources2.Strings.Sa() && portable)
                                 || (hasHealthEvents && component.Name == Resources2.Strings.sQ());
                        report.TweakAudit.Add(new TweakAuditEntry
                        {
                            TweakName = component.Name,
                            Description = component.Description,
                            Area = component.Category,
                            Verdict = shouldRevert ? Resources2.Strings.Gu() : Resources2.Strings.JP(),
                            Reason = reason,
                            IsApplied = true
                        });
                        // The revert recommendation is added here directly, not through
                        // addComponentAdvice, because findComponent rejects components that are
                        // already applied.
                        if (shouldRevert && !report.Recommendations.Any(existing => existing.TweakName == component.Name))
                        {
                            report.Recommendations.Add(new Recommendation
                            {
                                Title = Resources2.Strings.aId() + component.Description,
                                Advice = reason,
                                Reason = Resources2.Strings.aIE(),
                                Area = component.Category,
                                TweakName = component.Name,
                                Fix = Resources2.Strings.GQ(),
                                Priority = RowKind.Medium
                            });
                        }
                    }
                    else
                    {
                        report.TweakAudit.Add(new TweakAuditEntry
                        {
                            TweakName = component.Name,
                            Description = component.Description,
                            Area = component.Category,
                            Verdict = Resources2.Strings.JP(),
                            Reason = reason,
                            IsApplied = false
                        });
                    }

                    continue;
                }

                if (component.IsReady)
                {
                    var appliedText = component.IsRecommended ? Resources2.Strings.aIF() : Resources2.Strings.aIe();
                    report.TweakAudit.Add(new TweakAuditEntry
                    {
                        TweakName = component.Name,
                        Description = component.Description,
                        Area = component.Category,
                        Verdict = Resources2.Strings.GU(),
                        Reason = appliedText,
                        IsApplied = true
                    });
                    continue;
                }

                var adviceText = Resources2.Strings.aIf()
                         + (profile != null && profile.MainGpu != null ? profile.MainGpu.Name : Resources2.Strings.mS()) + Resources2.Strings.cP() + component.Category
                         + Resources2.Strings.aY();
                // Priority comes from the component's own Risk. If an earlier check already added
                // this TweakName, that earlier reason is kept and this text is dropped.
                addComponentAdvice(component, adviceText, component.Risk);
                report.TweakAudit.Add(new TweakAuditEntry
                {
                    TweakName = component.Name,
                    Description = component.Description,
                    Area = component.Category,
                    Verdict = Resources2.Strings.Gt(),
                    Reason = component.Explanation,
                    IsApplied = false
                });
            }

            // Audit order ranks Gu first, Gt second, JP third, then any other verdict, including
            // GU. Within each group, entries are ordered by Area.
            report.TweakAudit = report.TweakAudit.OrderBy(entry => entry.Verdict == Resources2.Strings.Gu() ? 0 : entry.Verdict == Resources2.Strings.Gt() ? 1 : entry.Verdict == Resources2.Strings.JP() ? 2 : 3)
                           .ThenBy(entry => entry.Area).ToList();
            // OrderByDescending is stable, so recommendations with the same priority keep the
            // order in which the checks added them.
            report.Recommendations = report.Recommendations.OrderByDescending(recommendation => recommendation.Priority).ToList();
        }

        /// <summary>
        /// Writes one formatted line per session. The middle column is FPS figures when present,
        /// otherwise GPU clock and hotspot. The last column is consistency if positive, else
        /// average ping if pings were sent, else memory bandwidth. Any failure is silently dropped.
        /// </summary>
        public static void AppendToLog(SessionReport report)
        {
            try
            {
                var fpsText = report.HasFps
                    ? string.Format(Resources2.Strings.aIg(), report.AverageFps, report.OnePercentLowFps, report.MaxFps)
                    : string.Format(Resources2.Strings.aIG(), report.MaxGpuClockMhz, report.MaxGpuHotspot);
                var extraText = report.ConsistencyPercent > 0
                    ? string.Format(Resources2.Strings.aII(), report.ConsistencyPercent)
                    : report.PingCount > 0 ? string.Format(Resources2.Strings.aIh(), report.AveragePingMs) : string.Format(Resources2.Strings.aIH(), report.MemoryBandwidth);
                var line = string.Format(
                    Resources2.Strings.aIi(),
                    report.Ended.ToString(Resources2.Strings.je()),
                    (report.Label ?? Resources2.Strings.aIJ()).Replace(Resources2.Strings.hS(), Resources2.Strings.DefaultText()),
                    (int)report.Duration.TotalSeconds,
                    report.Score,
                    fpsText,
                    report.P99OvershootUs,
                    report.AverageDpcInterruptPercent,
                    report.HardwareErrorCount,
                    extraText);
                File.AppendAllText(StorageLocation.ResolvePath(Resources2.Strings.kD()), line + Environment.NewLine, Encoding.UTF8);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the last six lines of the session log, newest first. A missing file or a read
        /// error gives an empty list.
        /// </summary>
        public static List<string> ReadRecentLog()
        {
            try
            {
                var logPath = StorageLocation.ResolvePath(Resources2.Strings.kD());
                if (!File.Exists(logPath))
                {
                    return new List<string>();
                }

                // ReadAllLines loads the whole file, so the cost grows with the log's length even
                // though only six lines are returned.
                return File.ReadAllLines(logPath, Encoding.UTF8).Reverse().Take(6).ToList();
            }
            catch
            {
                return new List<string>();
            }
        }
    }
}
