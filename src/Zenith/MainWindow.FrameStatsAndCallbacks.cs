/*
 * Holds MainWindow's small delegate targets, its background-work callbacks and the FrameStats
 * accumulator that turns per-sample FPS and GPU readings into a saved history entry. The static
 * predicates and readers are passed as filters or value selectors, and some are cached in delegate
 * fields on first use. Each callback takes an unused state object, does its blocking work on the
 * calling thread, then fills a small context object and posts that object's method to the window's
 * Dispatcher with BeginInvoke, so UI changes run on the dispatcher thread. The nested handler
 * classes pair an owner window with the data a posted action or button click needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Acceleration;
using App.Data;
using Benchmarking;

namespace Zenith
{
    public partial class MainWindow
    {
        /// <summary>
        /// A sample counts as active only when it carries an FPS value; other fields are not
        /// checked.
        /// </summary>
        private static bool IsMetricsActive(SessionSample metrics)
        {
            return metrics.HasFps;
        }

        /// <summary>
        /// Returns the sample's one-percent-low FPS field as the value for this reader.
        /// </summary>
        private static double ReadP90Latency(SessionSample metrics)
        {
            return metrics.OnePercentLowFps;
        }

        /// <summary>
        /// Returns the sample's timer overshoot in microseconds as the value for this reader.
        /// </summary>
        private static double ReadAverageLatency(SessionSample metrics)
        {
            return metrics.TimerOvershootUs;
        }

        /// <summary>
        /// Falls back to CPU percent when the sample has no GPU data, so a CPU-only sample still
        /// yields a number instead of an empty GPU load.
        /// </summary>
        private static double ReadMaxLatencyOrThrottleCount(SessionSample metrics)
        {
            if (!metrics.HasGpuData)
            {
                return metrics.CpuPercent;
            }
            return metrics.GpuLoad;
        }

        /// <summary>
        /// Implicit int-to-double widening, exact for every int, exposed as a method so it can be
        /// used as a delegate.
        /// </summary>
        private static double ToDouble(int value)
        {
            return value;
        }

        /// <summary>
        /// Matches only when Fix equals this resource value exactly.
        /// </summary>
        private static bool IsGpuOcRecommendation(Recommendation recommendation)
        {
            return recommendation.Fix == Resources2.Strings.Jo();
        }

        private static string GetProcessName(BackgroundProcess process)
        {
            return process.Name;
        }

        /// <summary>
        /// Keeps every recommendation whose Fix differs from this resource value.
        /// </summary>
        private static bool IsNotManualRecommendation(Recommendation recommendation)
        {
            return recommendation.Fix != Resources2.Strings.CD();
        }

        /// <summary>
        /// The four verdict predicates each test Verdict for equality with a different resource
        /// value; an entry whose verdict matches none of them passes none of these filters.
        /// </summary>
        private static bool IsApplyVerdict(TweakAuditEntry auditEntry)
        {
            return auditEntry.Verdict == Resources2.Strings.Gt();
        }

        private static bool IsKeepVerdict(TweakAuditEntry auditEntry)
        {
            return auditEntry.Verdict == Resources2.Strings.GU();
        }

        private static bool IsWatchVerdict(TweakAuditEntry auditEntry)
        {
            return auditEntry.Verdict == Resources2.Strings.JP();
        }

        private static bool IsRevertVerdict(TweakAuditEntry auditEntry)
        {
            return auditEntry.Verdict == Resources2.Strings.Gu();
        }

        private static bool IsGpuOcRecommendationForBench(Recommendation recommendation)
        {
            return recommendation.Fix == Resources2.Strings.Jo();
        }

        /// <summary>
        /// The state argument is ignored; the installer is always given null.
        /// </summary>
        private static void ResetLibraryState(object state)
        {
            Installer.ReportInstallation(null);
        }

        /// <summary>
        /// Null-tolerant: a null entry counts as not selected rather than throwing.
        /// </summary>
        private static bool IsBloatEntrySelected(ConfigEntry entry)
        {
            return entry != null && entry.IsEnabled;
        }

        private static bool IsTemporaryTarget(CleanupTarget target)
        {
            return target.IsTemporary;
        }

        private static bool IsTweakFlagged(ComponentStatus tweak)
        {
            return tweak.IsFlagged;
        }

        /// <summary>
        /// Cleans every target flagged as temporary, adds up the bytes each clean returns, purges
        /// standby memory, rescans targets and posts the combined result to the UI thread. A target
        /// whose clean throws is skipped and adds nothing. For example, with temporary targets A
        /// (returns 100) and B (throws) and a non-temporary target C, FreedBytes ends at 100 and C
        /// is never touched.
        /// </summary>
        private void CleanJunkAndFreeRam(object state)
        {
            MemoryPurgeResult result = new MemoryPurgeResult();
            result.Window = this;
            result.FreedBytes = 0L;
            IEnumerable<CleanupTarget> targets = cleanTargets;
            // The filter delegate is built on the first call and reused on later calls.
            if (temporaryTargetFilter == null)
            {
                temporaryTargetFilter = new System.Func<CleanupTarget, bool>(MainWindow.IsTemporaryTarget);
            }
            IEnumerable<CleanupTarget> flagged = System.Linq.Enumerable.Where<CleanupTarget>(targets, temporaryTargetFilter);
            // ToList runs the temporary-target filter over cleanTargets before any cleaning
            // starts, so the loop walks a fixed snapshot.
            IEnumerator<CleanupTarget> enumerator = System.Linq.Enumerable.ToList<CleanupTarget>(flagged).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    CleanupTarget target = enumerator.Current;
                    try
                    {
                        // The empty catch keeps one failing target from stopping the rest.
                        result.FreedBytes = result.FreedBytes + StartupScanner.CleanTarget(target);
                    }
                    catch
                    {
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                    enumerator.Dispose();
            }
            // Standby-purge bytes are stored apart from FreedBytes, so the two totals stay
            // separate in the result.
            result.ReclaimedBytes = boost.PurgeStandby(false);
            // Targets are read again after cleaning, so the result reflects the state after the
            // purge.
            result.Targets = StartupScanner.GetCleanupTargets();
            // BeginInvoke queues ShowResult and returns at once; this method does not wait for the
            // UI update.
            this.Dispatcher.BeginInvoke(new Action(result.ShowResult));
        }

        /// <summary>
        /// Reverts all changes through BenchmarkStore and keeps the returned count. It then
        /// refreshes each tweak so its status matches the reverted system, reloads startup entries,
        /// bloat items and game profiles, and posts ApplyLoadedConfig with all of them. The refresh
        /// and reloads come after the revert, so they read post-revert state.
        /// </summary>
        private void RevertAllChanges(object state)
        {
            ConfigLoadApplier applier = new ConfigLoadApplier();
            applier.Window = this;
            applier.ItemCount = BenchmarkStore.RevertAll(tweaks, systemInfo);
            IEnumerator<ComponentStatus> enumerator = tweaks.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ComponentStatus tweak = enumerator.Current;
                    tweak.Refresh();
                }
            }
            finally
            {
                if (enumerator != null)
                    enumerator.Dispose();
            }
            applier.StartupItems = StartupScanner.CollectEntries();
            applier.BloatItems = BloatRemover.LoadItems();
            applier.GameConfigs = ProfileConfigurator.GetAllProfiles(systemInfo);
            this.Dispatcher.BeginInvoke(new Action(applier.ApplyLoadedConfig));
        }

        /// <summary>
        /// Copies three boost flags into settings fields as written: LimitBackgroundHogs to
        /// ShowNotifications, PinGameCores to AllowPrerelease, GameLaunchCleaner to Verbose.
        /// </summary>
        private void ApplyBoostSettings(AppSettings settings)
        {
            settings.ShowNotifications = boost.LimitBackgroundHogs;
            settings.AllowPrerelease = boost.PinGameCores;
            settings.Verbose = boost.GameLaunchCleaner;
        }

        /// <summary>
        /// Only purges standby memory, with no file cleanup, and posts the byte count to the UI
        /// thread.
        /// </summary>
        private void FreeRamAsync(object state)
        {
            MemoryPurgeNotice notice = new MemoryPurgeNotice();
            notice.Window = this;
            notice.Bytes = boost.PurgeStandby(false);
            this.Dispatcher.BeginInvoke(new Action(notice.ShowNotice));
        }

        /// <summary>
        /// The command's returned text is stored in logger.Path and shown by LogResult on the UI
        /// thread.
        /// </summary>
        private void CreateRestorePoint(object state)
        {
            ScanLogger logger = new ScanLogger();
            logger.Window = this;
            logger.Path = NativeSystemInfo.RunCommand(Resources2.Strings.Jp());
            this.Dispatcher.BeginInvoke(new Action(logger.LogResult));
        }

        /// <summary>
        /// BiosAutoFix.Run reports progress through ReportBiosFixProgress while it works. After it
        /// returns, a fresh SystemProfile and its warnings are collected. Progress updates are
        /// posted before Apply at the same default priority, so the dispatcher runs them first.
        /// </summary>
        private void RunBiosAutoFix(object state)
        {
            BiosFixCompletion context = new BiosFixCompletion();
            context.Window = this;
            context.Options = Acceleration.BiosAutoFix.Run(systemInfo, games, new Action<string, int>(this.ReportBiosFixProgress));
            context.Profile = SystemProfile.Collect();
            context.Items = context.Profile.GetWarnings();
            this.Dispatcher.BeginInvoke(new Action(context.Apply));
        }
        /// <summary>
        /// Each progress call gets its own update object, so queued updates keep their own message
        /// and percent instead of sharing one mutable instance.
        /// </summary>
        private void ReportBiosFixProgress(string message, int percent)
        {
            BiosProgressUpdate update = new BiosProgressUpdate();
            update.msg = message;
            update.pct = percent;
            update.window = this;
            this.Dispatcher.BeginInvoke(new Action(update.Apply));
        }

        /// <summary>
        /// Case-insensitive ordinal match against the current starsColor; value must not be null,
        /// since Equals is called on it.
        /// </summary>
        private bool IsStarColorMatch(string value)
        {
            return value.Equals(starsColor, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same comparison rule as IsStarColorMatch, against starsSpeed.
        /// </summary>
        private bool IsStarSpeedMatch(string value)
        {
            return value.Equals(starsSpeed, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Pings NetworkAdapter.TargetHost with a 900 ms timeout. Only a successful reply updates
        /// lastHudPingMs, so timeouts and errors keep the previous reading. Exceptions are
        /// swallowed, and hudPinging is cleared in finally on every exit path so a later ping can
        /// start.
        /// </summary>
        private void PingHudAsync(object state)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    PingReply reply = ping.Send(NetworkAdapter.TargetHost, 900);
                    if (reply != null && reply.Status == IPStatus.Success)
                    {
                        // RoundtripTime is a long in milliseconds; the cast to int keeps the value
                        // for any round trip that fits within the timeout.
                        lastHudPingMs = (int)reply.RoundtripTime;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                hudPinging = false;
            }
        }
        /// <summary>
        /// Collapses the loading overlay and resets it for the next show.
        /// </summary>
        private void HideLoadingOverlay(object sender, EventArgs e)
        {
            LoadingOverlay.Visibility = Visibility.Collapsed;
            // Passing null removes the running opacity animation; without this, the animated value
            // would keep overriding the local Opacity set on the next line.
            LoadingOverlay.BeginAnimation(UIElement.OpacityProperty, null);
            LoadingOverlay.Opacity = 1.0;
        }
        /// <summary>
        /// Hides the banner only when no toast timer is running, so a toast whose timer is still
        /// enabled stays visible.
        /// </summary>
        private void HideToastBanner(object sender, EventArgs e)
        {
            if (toastTimer == null || !toastTimer.IsEnabled)
            {
                ToastBanner.Visibility = Visibility.Collapsed;
            }
        }
    }

    public partial class MainWindow
    {
        /* Navigation */
        private void SelectOverviewNav()
        {
            NavOverview.IsChecked = true;
        }
        /// <summary>
        /// Selecting the Tweaks page switches it to simple mode; the optional mode button is
        /// null-checked, but NavTweaks is not.
        /// </summary>
        private void SelectTweaksNav()
        {
            NavTweaks.IsChecked = true;
            if (ModeSimpleBtn != null)
            {
                ModeSimpleBtn.IsChecked = true;
            }
        }
        /// <summary>
        /// The tab helpers check the page first, then advanced mode, then the tab, so the tab is
        /// chosen with advanced mode already on.
        /// </summary>
        private void SelectTweaksCpuTab()
        {
            NavTweaks.IsChecked = true;
            if (ModeAdvancedBtn != null)
            {
                ModeAdvancedBtn.IsChecked = true;
            }
            TabCpu.IsChecked = true;
        }
        private void SelectTweaksGpuTab()
        {
            NavTweaks.IsChecked = true;
            if (ModeAdvancedBtn != null)
            {
                ModeAdvancedBtn.IsChecked = true;
            }
            TabGpu.IsChecked = true;
        }

        private void SelectTweaksDebloatTab()
        {
            NavTweaks.IsChecked = true;
            if (ModeAdvancedBtn != null)
            {
                ModeAdvancedBtn.IsChecked = true;
            }
            TabAppsDebloat.IsChecked = true;
        }
        /// <summary>
        /// The benchmark and BIOS helpers check the page, then the sub-tab only when that tab
        /// button exists.
        /// </summary>
        private void SelectBenchmark3DTab()
        {
            NavBenchmark.IsChecked = true;
            if (BenchTab3D != null)
            {
                BenchTab3D.IsChecked = true;
            }
        }
        private void SelectBenchmarkLatencyTab()
        {
            NavBenchmark.IsChecked = true;
            if (BenchTabLatency != null)
            {
                BenchTabLatency.IsChecked = true;
            }
        }
        private void SelectBiosAuditTab()
        {
            NavBios.IsChecked = true;
            if (BiosTabAudit != null)
            {
                BiosTabAudit.IsChecked = true;
            }
        }
        private void SelectBiosOcTab()
        {
            NavBios.IsChecked = true;
            if (BiosTabOc != null)
            {
                BiosTabOc.IsChecked = true;
            }
        }

        private void SelectSafetyNav()
        {
            NavSafety.IsChecked = true;
        }

        /// <summary>
        /// Throws on null text; trims leading and trailing whitespace only.
        /// </summary>
        private static string TrimText2(string text)
        {
            return text.Trim();
        }

        /// <summary>
        /// Only message and percent are posted; the FpsReading argument is not used here.
        /// </summary>
        private void OnProofCaptureProgress(string message, int percent, FpsReading reading)
        {
            ProofCaptureProgress entry = new ProofCaptureProgress();
            entry.msg = message;
            entry.pct = percent;
            entry.window = this;
            this.Dispatcher.BeginInvoke(new Action(entry.Apply));
        }

        /// <summary>
        /// Hands the finished score card to the UI thread through a completion object.
        /// </summary>
        private void OnProofCaptureCompleted(ScoreCard card)
        {
            ProofCaptureCompletion view = new ProofCaptureCompletion();
            view.snapshot = card;
            view.window = this;
            this.Dispatcher.BeginInvoke(new Action(view.Apply));
        }

        /// <summary>
        /// A finding is critical only when its Severity equals this resource value exactly.
        /// </summary>
        private static bool IsCriticalFinding(Finding finding)
        {
            return finding.Severity == Resources2.Strings.BJ();
        }

        private void ApplyVrrCap(AppSettings settings)
        {
            settings.ApplyVrrCapInConfigs = applyVrrCapInConfigs;
        }

        /// <summary>
        /// Runs the DPC benchmark with a cancel check and a progress reporter, then posts the
        /// result. Any exception from the run is posted as a failure instead, so the UI receives
        /// exactly one of completion or failure.
        /// </summary>
        private void RunDpcProbe(object state)
        {
            try
            {
                DpcProbeCompletion probe = new DpcProbeCompletion();
                probe.window = this;
                probe.probeResult = BenchmarkHistory.RunBenchmark(15, new Func<bool>(IsProbeCancelled), new Action<int, string>(ReportProbeStatus));
                this.Dispatcher.BeginInvoke(new Action(probe.Apply));
            }
            catch (Exception ex)
            {
                DpcProbeFailure failure = new DpcProbeFailure();
                failure.ex = ex;
                failure.window = this;
                this.Dispatcher.BeginInvoke(new Action(failure.Apply));
            }
        }

        /// <summary>
        /// The probe stops when it is cancelled or when the window is truly exiting.
        /// </summary>
        private bool IsProbeCancelled()
        {
            return dpcProbeCancel || realExit;
        }

        /// <summary>
        /// Each status report uses a new object, so queued updates keep their own values.
        /// </summary>
        private void ReportProbeStatus(int percent, string message)
        {
            DpcProbeProgress status = new DpcProbeProgress();
            status.pct = percent;
            status.msg = message;
            status.window = this;
            this.Dispatcher.BeginInvoke(new Action(status.Apply));
        }

        /// <summary>
        /// Applies a mode through ConfigExporter, refreshes every tweak's status, reads the active
        /// power plan and posts the result. An exception at any step, including a tweak refresh,
        /// posts a failure and no completion. ApplyQuietMode follows the same order with a
        /// different mode value and result types.
        /// </summary>
        private void ApplyGamingMode(object state)
        {
            try
            {
                DriverUpdateCompletion result = new DriverUpdateCompletion();
                result.window = this;
                result.message = ConfigExporter.ApplyMode(Resources2.Strings.JQ(), systemInfo, boost);
                foreach (ComponentStatus tweak in tweaks)
                {
                    tweak.Refresh();
                }
                result.summary = BenchmarkStore.GetActivePowerPlan();
                this.Dispatcher.BeginInvoke(new Action(result.Apply));
            }
            catch (Exception ex)
            {
                DriverUpdateFailure failure = new DriverUpdateFailure();
                failure.ex = ex;
                failure.window = this;
                this.Dispatcher.BeginInvoke(new Action(failure.Apply));
            }
        }

        /// <summary>
        /// Same order as ApplyGamingMode: apply the mode, refresh tweaks, read the power plan, then
        /// post completion or failure.
        /// </summary>
        private void ApplyQuietMode(object state)
        {
            try
            {
                GpuDriverUpdateCompletion result = new GpuDriverUpdateCompletion();
                result.window = this;
                result.message = ConfigExporter.ApplyMode(Resources2.Strings.iz(), systemInfo, boost);
                foreach (ComponentStatus tweak in tweaks)
                {
                    tweak.Refresh();
                }
                result.summary = BenchmarkStore.GetActivePowerPlan();
                this.Dispatcher.BeginInvoke(new Action(result.Apply));
            }
            catch (Exception ex)
            {
                GpuDriverUpdateFailure failure = new GpuDriverUpdateFailure();
                failure.ex = ex;
                failure.window = this;
                this.Dispatcher.BeginInvoke(new Action(failure.Apply));
            }
        }
    }

    public partial class MainWindow
    {
        /// <summary>
        /// StarColors and StarColorHex each hold four resource values, and StarSpeeds holds three;
        /// all are built once when the type initializes.
        /// </summary>
        private static readonly string[] StarColors = { Resources2.Strings.N(), Resources2.Strings.Jq(), Resources2.Strings.JR(), Resources2.Strings.Jr() };
        private static readonly string[] StarColorHex = { Resources2.Strings.Cb(), Resources2.Strings.JS(), Resources2.Strings.Js(), Resources2.Strings.bQ() };
        private static readonly string[] StarSpeeds = { Resources2.Strings.JT(), Resources2.Strings.n(), Resources2.Strings.Jt() };

        /// <summary>
        /// Gathers one capture session in two tracks. The all track takes every FPS reading between
        /// 5 and 5000. The kept track leaves out readings where GPU load was under 15 and FPS was
        /// at or below 31.5. Averages and the summary use the kept track whenever it has at least
        /// one frame, and fall back to the all track otherwise.
        /// </summary>
        private class FrameStats
        {
            public string ReportName;
            public string SourceName;
            public string GameSlug;
            public System.DateTime StartedUtc;
            /// <summary>
            /// Cached char filter for slug building, created on first use and shared by all
            /// instances.
            /// </summary>
            private static System.Func<char, bool> IsLetterOrDigitFilter;
            /// <summary>
            /// Every series is filled through AddDownsampled, so each one stays below 72 entries.
            /// </summary>
            public readonly List<int> FpsSeries = new List<int>();
            public readonly List<int> LowFpsSeries = new List<int>();
            public readonly List<int> KeptFpsSeries = new List<int>();
            public readonly List<int> KeptLowFpsSeries = new List<int>();
            public readonly List<int> CpuLoadSeries = new List<int>();
            public readonly List<int> RamLoadSeries = new List<int>();
            /// <summary>
            /// SampleCount counts included calls, AllFrameCount and KeptFrameCount count accepted
            /// FPS readings, and SummaryCount counts summaries that had data.
            /// </summary>
            public int SampleCount;
            public int AllFrameCount;
            public int KeptFrameCount;
            public int SummaryCount;
            public double AllFpsSum;
            public double AllFpsMax;
            public double AllLowFpsSum;
            public double AllFrameTimeSum;
            public double InputSum;
            public double WeightSum;
            public double KeptFpsSum;
            public double KeptFpsMax;
            public double KeptLowFpsSum;
            public double KeptFrameTimeSum;
            public double LastFps;
            public double LastLowFps;
            public double LastFrameTimeMs;
            /// <summary>
            /// MaxInfoCount holds the highest HotspotTemperature, MaxListStore the highest
            /// PowerWatts, and TotalCountSum the running sum of CoreClock.
            /// </summary>
            public int MaxInfoCount;
            public long TotalCountSum;
            public int MaxListStore;
            /// <summary>
            /// Divides the kept sum by KeptFrameCount when kept frames exist, otherwise the all sum
            /// by AllFrameCount, and returns 0 when both are empty. For example, with no kept
            /// frames, AllFrameCount 4 and AllFpsSum 240, the result is 60. Readings without a
            /// positive one-percent low add nothing to the low sum but still count in the divisor,
            /// so lows of 50 and 0 average to 25.
            /// </summary>
            private double Mean(double keptSum, double allSum)
            {
                int count = KeptFrameCount > 0 ? KeptFrameCount : AllFrameCount;
                return count > 0 ? (KeptFrameCount > 0 ? keptSum : allSum) / count : 0.0;
            }
            public double AverageFps { get { return Mean(KeptFpsSum, AllFpsSum); } }
            public double LowFps { get { return Mean(KeptLowFpsSum, AllLowFpsSum); } }
            public double FrameTimeMs { get { return Mean(KeptFrameTimeSum, AllFrameTimeSum); } }
            /// <summary>
            /// name must be non-null. The slug is the lowercased name reduced to letters and
            /// digits, cut to 18 characters; for example, "Half-Life 2" gives "halflife2".
            /// ReportName joins the UTC start time, a separator and the slug, or a fallback
            /// resource value when the slug is empty.
            /// </summary>
            public static FrameStats CreateFromName(string name)
            {
                FrameStats stats = new FrameStats();
                DateTime now = System.DateTime.UtcNow;
                if (IsLetterOrDigitFilter == null)
                {
                    IsLetterOrDigitFilter = new System.Func<char, bool>(IsLetterOrDigit);
                }
                string slug = new string(System.Linq.Enumerable.Take(System.Linq.Enumerable.Where(name.ToLowerInvariant(), IsLetterOrDigitFilter), 18).ToArray<char>());
                stats.ReportName = now.ToString(Resources2.Strings.BdZ(), System.Globalization.CultureInfo.InvariantCulture) + Resources2.Strings.Fv() + (string.IsNullOrEmpty(slug) ? Resources2.Strings.Bdz() : slug);
                stats.SourceName = name;
                // GameSlug is filled from GetProductCategory, not from the slug computed above.
                stats.GameSlug = InstallLocator.GetProductCategory(name);
                stats.StartedUtc = now;
                return stats;
            }
            /// <summary>
            /// Appends the value. When the list reaches 72 entries, it keeps only the even indices
            /// (0, 2, ... 70), which leaves 36. Once the list has filled the first time, its length
            /// stays between 36 and 71, and each halving thins old and new points equally.
            /// </summary>
            private static void AddDownsampled(List<int> series, int value)
            {
                series.Add(value);
                if (series.Count >= 72)
                {
                    List<int> tmp = new List<int>(36);
                    for (int i = 0; i < series.Count; i += 2)
                        tmp.Add(series[i]);
                    series.Clear();
                    series.AddRange(tmp);
                }
            }
            /// <summary>
            /// Ignores the call entirely when include is false. Otherwise it records input, then
            /// GPU summary data, then the FPS reading. A low-GPU-load flag from the summary decides
            /// whether a slow reading joins the kept track. For example, GPU load 10 with 30 FPS
            /// counts only in the all track, while GPU load 20 with 30 FPS counts in both.
            /// </summary>
            public void AddSample(double input, ScanSummary summary, FpsReading reading, bool include)
            {
                if (!include)
                {
                    return;
                }
                SampleCount++;
                InputSum = InputSum + input;
                bool lowWeight = false;
                if (summary != null && summary.HasData)
                {
                    SummaryCount++;
                    WeightSum = WeightSum + summary.GpuLoad;
                    TotalCountSum = TotalCountSum + (long)summary.CoreClock;
                    // The maxima start at 0, so only positive values are ever stored.
                    if (summary.HotspotTemperature > MaxInfoCount)
                    {
                        MaxInfoCount = summary.HotspotTemperature;
                    }
                    if (summary.PowerWatts > MaxListStore)
                    {
                        MaxListStore = summary.PowerWatts;
                    }
                    // The load series take a temperature (the hotspot value when positive,
                    // otherwise the base temperature) and the core clock.
                    AddDownsampled(CpuLoadSeries, (summary.HotspotTemperature > 0) ? summary.HotspotTemperature : summary.Temperature);
                    AddDownsampled(RamLoadSeries, summary.CoreClock);
                    // Without a summary that has data, lowWeight stays false and every in-range
                    // reading is kept.
                    lowWeight = summary.GpuLoad < 15;
                }
                // Readings outside 5 to 5000 FPS, or without data, change no FPS statistic.
                if (reading.HasData && reading.Fps >= 5.0 && reading.Fps <= 5000.0)
                {
                    bool skipKept = lowWeight && reading.Fps <= 31.5;
                    AllFrameCount++;
                    AllFpsSum = AllFpsSum + reading.Fps;
                    if (reading.Fps > AllFpsMax)
                    {
                        AllFpsMax = reading.Fps;
                    }
                    if (reading.OnePercentLow > 0.0)
                    {
                        AllLowFpsSum = AllLowFpsSum + reading.OnePercentLow;
                    }
                    AllFrameTimeSum = AllFrameTimeSum + reading.FrameTimeMs;
                    AddDownsampled(FpsSeries, (int)System.Math.Round(reading.Fps));
                    // When the one-percent low is missing, the reading's FPS goes into the low
                    // series so it stays the same length as the FPS series.
                    AddDownsampled(LowFpsSeries, (int)System.Math.Round((reading.OnePercentLow > 0.0) ? reading.OnePercentLow : reading.Fps));
                    if (!skipKept)
                    {
                        KeptFrameCount++;
                        KeptFpsSum = KeptFpsSum + reading.Fps;
                        if (reading.Fps > KeptFpsMax)
                        {
                            KeptFpsMax = reading.Fps;
                        }
                        if (reading.OnePercentLow > 0.0)
                        {
                            KeptLowFpsSum = KeptLowFpsSum + reading.OnePercentLow;
                        }
                        KeptFrameTimeSum = KeptFrameTimeSum + reading.FrameTimeMs;
                        AddDownsampled(KeptFpsSeries, (int)System.Math.Round(reading.Fps));
                        AddDownsampled(KeptLowFpsSeries, (int)System.Math.Round((reading.OnePercentLow > 0.0) ? reading.OnePercentLow : reading.Fps));
                        LastFps = reading.Fps;
                        LastLowFps = reading.OnePercentLow;
                        LastFrameTimeMs = reading.FrameTimeMs;
                    }
                    else if (KeptFrameCount == 0)
                    {
                        LastFps = reading.Fps;
                        LastLowFps = reading.OnePercentLow;
                        LastFrameTimeMs = reading.FrameTimeMs;
                    }
                }
            }
            /// <summary>
            /// Returns a copy when there are 36 entries or fewer. Otherwise it picks 36 evenly
            /// spaced indices that include the first and last entries. For a count of 71, i=1 gives
            /// round(70/35)=2 and i=35 gives index 70.
            /// </summary>
            private static System.Collections.Generic.List<int> DownsampleTo36(System.Collections.Generic.List<int> series)
            {
                if (series.Count <= 36)
                {
                    return new System.Collections.Generic.List<int>(series);
                }
                System.Collections.Generic.List<int> result = new System.Collections.Generic.List<int>(36);
                for (int i = 0; i < 36; i++)
                {
                    int index = (int)System.Math.Round(i * (series.Count - 1) / 35.0);
                    result.Add(series[index]);
                }
                return result;
            }
            /// <summary>
            /// Builds the history record from the kept track when it has frames, otherwise from the
            /// all track. Duration is at least one second. Averages are rounded to one decimal and
            /// are 0 when their count is zero. Input is averaged over SampleCount and GPU load over
            /// SummaryCount. For example, 3 kept frames summing 180 FPS give Progress 60.0.
            /// </summary>
            public HistoryEntry BuildSummary(bool isFavorite)
            {
                System.DateTime now = System.DateTime.UtcNow;
                int seconds = System.Math.Max(1, (int)System.Math.Round((now - StartedUtc).TotalSeconds));
                bool useKept = KeptFrameCount > 0;
                int count = useKept ? KeptFrameCount : AllFrameCount;
                double frameSum = useKept ? KeptFpsSum : AllFpsSum;
                double frameMax = useKept ? KeptFpsMax : AllFpsMax;
                double lowSum = useKept ? KeptLowFpsSum : AllLowFpsSum;
                double extraSum = useKept ? KeptFrameTimeSum : AllFrameTimeSum;
                System.Collections.Generic.List<int> frames = useKept ? KeptFpsSeries : FpsSeries;
                System.Collections.Generic.List<int> lowFrames = useKept ? KeptLowFpsSeries : LowFpsSeries;
                HistoryEntry entry = new HistoryEntry();
                entry.Id = ReportName;
                entry.Path = this.SourceName;
                entry.Title = this.GameSlug;
                // Author and Description hold the formatted start and end UTC times.
                entry.Author = StartedUtc.ToString(Resources2.Strings.BEA(), System.Globalization.CultureInfo.InvariantCulture);
                entry.Description = now.ToString(Resources2.Strings.BEA(), System.Globalization.CultureInfo.InvariantCulture);
                entry.Hits = seconds;
                entry.Progress = (count > 0) ? System.Math.Round(frameSum / count, 1) : 0.0;
                entry.Speed = System.Math.Round(frameMax, 1);
                entry.Distance = (count > 0) ? System.Math.Round(lowSum / count, 1) : 0.0;
                entry.Duration = (count > 0) ? System.Math.Round(extraSum / count, 1) : 0.0;
                entry.Volume = (SampleCount > 0) ? System.Math.Round(InputSum / SampleCount, 1) : 0.0;
                entry.Rating = (SummaryCount > 0) ? System.Math.Round(WeightSum / SummaryCount, 1) : 0.0;
                // Integer division truncates; a core-clock sum of 4501 over 2 summaries gives
                // 2250.
                entry.Page = (SummaryCount > 0) ? (int)(TotalCountSum / SummaryCount) : 0;
                entry.Zoom = MaxInfoCount;
                entry.Rotation = MaxListStore;
                entry.Tags = DownsampleTo36(frames);
                entry.Bookmarks = DownsampleTo36(lowFrames);
                entry.Notes = DownsampleTo36(CpuLoadSeries);
                entry.Links = DownsampleTo36(RamLoadSeries);
                entry.IsFavorite = isFavorite;
                return entry;
            }
            /// <summary>
            /// Uses Unicode rules, so non-ASCII letters and digits also stay in the slug.
            /// </summary>
            private static bool IsLetterOrDigit(char value)
            {
                return char.IsLetterOrDigit(value);
            }
        }
        /// <summary>
        /// Touches LogTextBox, so AppendLog must run on the window's dispatcher thread; each call
        /// adds one line and scrolls to the end.
        /// </summary>
        private sealed class LogAppender
        {
            public string LogText;
            public MainWindow OwnerWindow;
            public void AppendLog()
            {
                OwnerWindow.LogTextBox.AppendText(LogText + System.Environment.NewLine);
                OwnerWindow.LogTextBox.ScrollToEnd();
            }
        }
        /// <summary>
        /// Shows the running-benchmark badge and title, switches the benchmark view and shows a
        /// toast that names the game.
        /// </summary>
        private sealed class BenchBadgeUpdater
        {
            public string GameName;
            public MainWindow OwnerWindow;
            public void ShowBenchBadge()
            {
                OwnerWindow.BadgeBench.Visibility = Visibility.Visible;
                OwnerWindow.BadgeBenchTxt.Text = Resources2.Strings.ca();
                OwnerWindow.BenchGameTitle.Text = Resources2.Strings.es() + " " + this.GameName;
                OwnerWindow.ShowBenchView(Resources2.Strings.eo());
                OwnerWindow.ShowToast(Resources2.Strings.aU() + " " + this.GameName + Resources2.Strings.BEa(), false);
            }
        }
        /// <summary>
        /// Forwards one live sample to the window's benchmark view update.
        /// </summary>
        private sealed class BenchSampleHandler
        {
            public SessionSample Sample;
            public MainWindow OwnerWindow;
            public void ShowBenchSample()
            {
                OwnerWindow.UpdateBenchLiveView(Sample);
            }
        }
        /// <summary>
        /// Always hides the badge first. A report with zero samples only switches the view,
        /// refreshes history and shows a toast, and lastReport is left unchanged. Otherwise the
        /// report is stored as lastReport and saved before the report, history and GPU views
        /// refresh, then the benchmark page is selected and the data is pushed.
        /// </summary>
        private sealed class BenchFinisher
        {
            public SessionReport Result;
            public MainWindow OwnerWindow;
            public void FinishBench()
            {
                OwnerWindow.BadgeBench.Visibility = Visibility.Collapsed;
                if (Result.SampleCount == 0)
                {
                    OwnerWindow.ShowBenchView(Resources2.Strings.en());
                    OwnerWindow.RefreshBenchHistory();
                    OwnerWindow.ShowToast(Resources2.Strings.BEB(), false);
                    return;
                }
                OwnerWindow.lastReport = Result;
                GpuTuner.SaveCalibration(Result);
                ActivitySummary.Save(Result);
                SessionMonitor.BuildAdvice(OwnerWindow.lastReport, OwnerWindow.systemInfo, OwnerWindow.tweaks, OwnerWindow.boost, null);
                OwnerWindow.RefreshReportView();
                OwnerWindow.RefreshBenchHistory();
                OwnerWindow.RefreshGpuStatus();
                OwnerWindow.ShowBenchView(Resources2.Strings.eP());
                OwnerWindow.NavBenchmark.IsChecked = true;
                SoundPlayer.Play(LogLevel.Success);
                OwnerWindow.ShowToast(Resources2.Strings.BEb(), false);
                OwnerWindow.PushCloudData(true, null);
            }
        }
        /// <summary>
        /// Enabled is captured when the handler is built; SetAutoStart writes it into settings and
        /// ShowAutoStartStatus picks the toast text from it.
        /// </summary>
        private sealed class AutoStartToggleHandler
        {
            public bool Enabled;
            public MainWindow OwnerWindow;
            public void SetAutoStart(AppSettings settings)
            {
                settings.Enabled = this.Enabled;
            }
            public void ShowAutoStartStatus()
            {
                OwnerWindow.ShowToast(Enabled ? Resources2.Strings.BEc() : Resources2.Strings.BEC(), false);
            }
        }
        /// <summary>
        /// Carries everything a load produced. ApplyState copies it onto the window, then refreshes
        /// the UI in a fixed order. Games, SystemInfo (with MainGpu), HardwareAlerts and LoadStatus
        /// must be non-null, because ApplyState reads from each of them.
        /// </summary>
        private sealed class ApplyLoadedState
        {
            public SystemProfile SystemInfo;
            public List<global::App.Data.ScanResult> Games;
            public SystemTweaks.ApplyResult RestoreResult;
            public List<ComponentStatus> Tweaks;
            public List<StartupEntry> StartupItems;
            public List<CleanupTarget> CleanTargets;
            public List<HardwareAlert> HardwareAlerts;
            public List<ConfigEntry> BloatItems;
            public List<ReportInfo> InstalledApps;
            public List<UpdateOptions> ProGameConfigs;
            public List<ReportOptions> GameProfiles;
            public List<AccelerationTarget> HwaApps;
            public List<ProcessEntry> CpuPriorityItems;
            public BackupInfo LatestDriverBackup;
            public ReportSummary HardwareAudit;
            public ComponentReport OcGuideReport;
            public Tuple<string, string> LoadStatus;
            public MainWindow OwnerWindow;
            private static System.Func<global::App.Data.ScanResult, bool> PreferredGameFilter;
            public void ApplyState()
            {
                OwnerWindow.systemInfo = SystemInfo;
                // The boost object gets the same SystemInfo reference as the window.
                OwnerWindow.boost.CachedSysInfo = SystemInfo;
                OwnerWindow.games = Games;
                OwnerWindow.tweaks = Tweaks;
                OwnerWindow.startupItems = StartupItems;
                OwnerWindow.cleanTargets = CleanTargets;
                OwnerWindow.hwAlerts = HardwareAlerts;
                OwnerWindow.hwAudit = HardwareAudit;
                OwnerWindow.ocGuideReport = OcGuideReport;
                OwnerWindow.bloatItems = BloatItems;
                OwnerWindow.installedApps = InstalledApps;
                OwnerWindow.proGameConfigs = ProGameConfigs;
                OwnerWindow.gameProfiles = GameProfiles;
                OwnerWindow.hwaApps = HwaApps;
                OwnerWindow.cpuPrioItems = CpuPriorityItems;
                OwnerWindow.latestDriverBackup = LatestDriverBackup;
                // A benchmark game is picked only when none is selected yet. The first game whose
                // DisplayName contains the preferred resource text, ignoring case, wins; otherwise
                // the first game is used.
                if (OwnerWindow.selectedBenchGame == null && OwnerWindow.games.Count > 0)
                {
                    if (PreferredGameFilter == null)
                    {
                        PreferredGameFilter = new System.Func<global::App.Data.ScanResult, bool>(MainWindow.ApplyLoadedState.IsGameMatch);
                    }
                    OwnerWindow.selectedBenchGame = (System.Linq.Enumerable.FirstOrDefault<global::App.Data.ScanResult>(OwnerWindow.games, PreferredGameFilter) ?? OwnerWindow.games[0]);
                }
                if (RestoreResult != null && RestoreResult.Messages.Count > 0)
                {
                    // rebootNeeded is only ever set here, never cleared, so an earlier reboot
                    // requirement survives a later load.
                    if (RestoreResult.RebootRequired)
                    {
                        OwnerWindow.rebootNeeded = true;
                    }
                    OwnerWindow.ShowToast(Resources2.Strings.BED() + RestoreResult.Messages.Count + Resources2.Strings.BEd() + OwnerWindow.systemInfo.HardwareProfileTag + (RestoreResult.RebootRequired ? Resources2.Strings.BEE() : Resources2.Strings.Gj()), false);
                }
                // The dashboard refresh, reboot check and loading fade-out run before isBusy is
                // cleared. The telemetry and poll ticks then run once immediately, with the poll
                // tick skipped in capture mode.
                OwnerWindow.RefreshDashboard(LoadStatus.Item2);
                OwnerWindow.RefreshRebootVerification();
                OwnerWindow.FadeOutLoading();
                OwnerWindow.isBusy = false;
                Logger.Write(Resources2.Strings.BEe() + OwnerWindow.systemInfo.CpuName + Resources2.Strings.Nb() + OwnerWindow.systemInfo.MainGpu.Name + Resources2.Strings.Nb() + OwnerWindow.games.Count + Resources2.Strings.BEF() + OwnerWindow.hwAlerts.Count + Resources2.Strings.BEf());
                OwnerWindow.RefreshTelemetryTick(null, null);
                if (!OwnerWindow.isCaptureMode)
                {
                    OwnerWindow.OnPollTick(null, null);
                }
                OwnerWindow.InitStartupTasks();
            }
            private static bool IsGameMatch(global::App.Data.ScanResult game)
            {
                return game.DisplayName.IndexOf(Resources2.Strings.BO(), StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
        /// <summary>
        /// Ends the loading state the same way as a successful load, then logs the error message
        /// and shows it in a toast with true as the second argument, as the other failure toasts
        /// do.
        /// </summary>
        private sealed class LoadFailureHandler
        {
            public System.Exception Error;
            public MainWindow OwnerWindow;
            public void ShowFailure()
            {
                OwnerWindow.FadeOutLoading();
                OwnerWindow.isBusy = false;
                Logger.Write(Resources2.Strings.BEG() + this.Error.Message);
                OwnerWindow.ShowToast(Resources2.Strings.BEG() + this.Error.Message, true);
            }
        }
        /// <summary>
        /// Animates the displayed score from StartScore to TargetScore over DurationMs using cubic
        /// ease-out. At progress 0.5 the eased value is 1 - 0.5^3 = 0.875, so going from 40 to 80
        /// shows 75.
        /// </summary>
        private sealed class ScoreAnimator
        {
            public int StartScore;
            public DateTime StartTime;
            public double DurationMs;
            public MainWindow OwnerWindow;
            public int TargetScore;
            public void TickScoreAnimation(object sender, EventArgs e)
            {
                double progress = (DateTime.UtcNow - this.StartTime).TotalMilliseconds / this.DurationMs;
                // On the final tick the timer is stopped and cleared, and the exact target is
                // shown through UpdateScoreRing instead of the fractional draw.
                if (progress >= 1.0)
                {
                    this.OwnerWindow.scoreAnimTimer.Stop();
                    this.OwnerWindow.scoreAnimTimer = null;
                    this.OwnerWindow.ScoreNumText.Text = this.TargetScore.ToString();
                    this.OwnerWindow.UpdateScoreRing(this.TargetScore);
                    return;
                }
                double eased = 1.0 - Math.Pow(1.0 - progress, 3.0);
                double current = this.StartScore + (this.TargetScore - this.StartScore) * eased;
                this.OwnerWindow.ScoreNumText.Text = ((int)Math.Round(current)).ToString();
                this.OwnerWindow.DrawScoreRing(current);
            }
        }
        /// <summary>
        /// Binds one profile entry to a click, so each row's button fixes only its own entry.
        /// </summary>
        private sealed class StutterFixClickHandler
        {
            public ProfileSettings Entry;
            public MainWindow OwnerWindow;
            public void OnFixClicked(object sender, System.Windows.RoutedEventArgs e)
            {
                this.OwnerWindow.RunSingleStutterFix(this.Entry);
            }
        }
    }

    public partial class MainWindow
    {
        /// <summary>
        /// Holds one game's profile config for its row buttons. After restoring or optimizing, the
        /// full config list is reloaded, so the counts and summary reflect the new state. The
        /// toast's error flag is the inverse of the success flag.
        /// </summary>
        private sealed class GameRowContext
        {
            public UpdateOptions ProfileConfig;
            public MainWindow OwnerWindow;
            public void OnRestoreConfigClicked(object sender, System.Windows.RoutedEventArgs e)
            {
                System.Tuple<bool, string> result = ProfileConfigurator.RestoreProfile(this.ProfileConfig);
                this.OwnerWindow.proGameConfigs = ProfileConfigurator.GetAllProfiles(this.OwnerWindow.systemInfo);
                this.OwnerWindow.RefreshTweakCounts();
                this.OwnerWindow.RefreshTweakSummary();
                this.OwnerWindow.RefreshLicenseUi();
                SoundPlayer.Play(result.Item1 ? LogLevel.ToggleOff : LogLevel.Error);
                this.OwnerWindow.ShowToast(result.Item2, !result.Item1);
            }
            public void OnOptimizeConfigClicked(object sender, System.Windows.RoutedEventArgs e)
            {
                // Optimizing requires a pro license; when the check fails, nothing is changed or
                // refreshed.
                if (!this.OwnerWindow.RequireProLicense(this.ProfileConfig.Game + Resources2.Strings.BEg()))
                {
                    return;
                }
                System.Tuple<bool, string> result = ProfileConfigurator.ApplyProfileSettings(this.ProfileConfig, this.OwnerWindow.systemInfo, this.OwnerWindow.applyVrrCapInConfigs);
                this.OwnerWindow.proGameConfigs = ProfileConfigurator.GetAllProfiles(this.OwnerWindow.systemInfo);
                this.OwnerWindow.RefreshTweakCounts();
                this.OwnerWindow.RefreshTweakSummary();
                this.OwnerWindow.RefreshLicenseUi();
                SoundPlayer.Play(result.Item1 ? LogLevel.Success : LogLevel.Error);
                this.OwnerWindow.ShowToast(result.Item2, !result.Item1);
            }
        }
        /// <summary>
        /// Always enables the setting and copies the boost flag. TargetFolder is replaced only when
        /// a preset with a non-empty first value exists, otherwise the previous folder stays.
        /// </summary>
        private sealed class ConfigPresetHandler
        {
            public Tuple<string, string> Preset;
            public MainWindow OwnerWindow;
            public void ApplyPreset(AppSettings settings)
            {
                settings.ShowNotifications = this.OwnerWindow.boost.LimitBackgroundHogs;
                settings.Enabled = true;
                if (this.Preset != null && !string.IsNullOrEmpty(this.Preset.Item1))
                {
                    settings.TargetFolder = this.Preset.Item1;
                }
            }
        }
    }

    public partial class MainWindow
    {
        private sealed partial class OptimizeAllJob
        {
            /// <summary>
            /// Holds the pending tweak list and the process count and score before the job, with
            /// the owner window.
            /// </summary>
            public List<ComponentStatus> PendingTweaks;
            public int ProcessesBefore;
            public int ScoreBefore;
            public MainWindow Owner;
        }
    }
}
