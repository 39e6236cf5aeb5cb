/*
 * Runs the window's long optimisation and fix jobs on background threads, and holds the per-row
 * state behind its list controls' event handlers. Each job's Run method has a signature that fits
 * a thread-pool WaitCallback. It does the slow work, fills a summary or finish object, and queues
 * that object's method on the window's Dispatcher. That queued method writes window fields such as
 * isBusy, rebootNeeded and lastStutterScan, rebuilds lists, plays a sound and shows a toast.
 * Several jobs also replace window lists such as hwaApps and cpuPrioItems directly from the worker
 * thread before queuing. Small context classes keep one row's entry, control or category, so each
 * button, checkbox or header acts on its own item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using App.Data;
using Acceleration;

namespace Zenith
{
    public partial class MainWindow : System.Windows.Window
    {

        private sealed partial class OptimizeAllJob
        {
            /// <summary>
            /// Applies each pending tweak in turn, then reapplies priorities, acceleration targets
            /// and boost settings, reloads the window's derived lists and queues a summary for the
            /// dispatcher. Nothing here touches controls directly: every UI change goes through
            /// Owner.Dispatcher.BeginInvoke, so the method can run off the UI thread. The summary
            /// object is filled in place and handed to the dispatcher only after its last write.
            /// </summary>
            public void Run(object state)
            {
                int stepCount;
                int step;
                Zenith.MainWindow.OptimizeAllJob.OptimizeAllProgress progress;
                long freedMb;
                Zenith.MainWindow.OptimizeAllJob.OptimizeAllSummary summary = new Zenith.MainWindow.OptimizeAllJob.OptimizeAllSummary();
                summary.Job = this;
                summary.SuccessCount = 0;
                summary.FreedMb = 0L;
                // Three extra steps are counted beyond the tweaks so the per-tweak progress stays
                // short of the finishing stages. Max keeps the divisor at least 1.
                stepCount = System.Math.Max(1, PendingTweaks.Count + 3);
                step = 0;
                foreach (ComponentStatus tweak in PendingTweaks)
                {
                    // A new progress object is created for each tweak because BeginInvoke is
                    // asynchronous. Each queued update keeps its own StepName and Percent even if
                    // the loop has moved on before it runs.
                    progress = new Zenith.MainWindow.OptimizeAllJob.OptimizeAllProgress();
                    progress.Summary = summary;
                    progress.Job = this;
                    step = step + 1;
                    progress.StepName = tweak.Description;
                    // Maps the tweak steps into the range 5 to 84. With 7 pending tweaks stepCount
                    // is 10, so step 1 gives (int)8.0 + 5 = 13 and step 7 gives 56 + 5 = 61.
                    // Because step never exceeds PendingTweaks.Count, step/stepCount stays below
                    // 1, and the value stays under the 88 set by ShowFinishingStep.
                    progress.Percent = System.Math.Min(85, (int)(step * 80.0 / stepCount) + 5);
                    Owner.Dispatcher.BeginInvoke(new System.Action(progress.UpdateProgress));
                    try
                    {
                        // A tweak counts as a success only if Refresh reports IsReady after the
                        // install. An install that returns without an exception but leaves the
                        // tweak not ready is neither counted nor logged.
                        tweak.onInstall();
                        tweak.Refresh();
                        if (tweak.IsReady)
                        {
                            summary.SuccessCount = summary.SuccessCount + 1;
                            // Tweaks flagged NeedsRestart are recorded by name in the settings
                            // store as well as on the window.
                            if (tweak.NeedsRestart)
                            {
                                Owner.rebootNeeded = true;
                                SettingsStore.MarkPendingReboot(new[] { tweak.Name });
                            }
                            Logger.Write(Resources2.Strings.BEH() + tweak.Description);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Exceptions are caught per tweak, so one failure is logged with its
                        // message and the loop moves on to the next tweak.
                        Logger.Write(Resources2.Strings.BEh() + tweak.Description + Resources2.Strings.aAS() + ex.Message);
                    }
                }
                Owner.Dispatcher.BeginInvoke(new System.Action(ShowFinishingStep));
                // Each finishing step has its own empty catch. A failure in one skips only that
                // step, and the later steps still run.
                try
                {
                    PriorityManager.ApplyDefaultPriorities(Owner.systemInfo, Owner.games);
                }
                catch
                {
                }
                try
                {
                    AccelerationSwitcher.ReapplyAllTargets();
                }
                catch
                {
                }
                // These four boost options are switched on whatever the tweak results were.
                Owner.boost.AutoBoostOnGame = true;
                Owner.boost.LockTimer = true;
                Owner.boost.LimitBackgroundHogs = true;
                Owner.boost.AutoPurgeStandby = true;
                try
                {
                    // The purge result is kept only when it is positive. Otherwise FreedMb stays 0
                    // and the summary leaves out the freed-memory part.
                    freedMb = Owner.boost.PurgeStandby(false);
                    if (freedMb > 0L)
                        summary.FreedMb = freedMb;
                }
                catch
                {
                }
                // The cached tweak state is reset before the hardware profile, acceleration
                // targets and process entries are reloaded and every tweak is refreshed.
                // ScoreAfter below is therefore computed from the refreshed tweaks.
                SystemTweaks.ResetCachedState();
                Owner.LoadHardwareProfile();
                Owner.hwaApps = AccelerationSwitcher.GetAccelerationTargets();
                Owner.cpuPrioItems = PriorityManager.GetProcessEntries(Owner.games);
                foreach (ComponentStatus tweak in Owner.tweaks)
                    tweak.Refresh();
                // Item2 of this pair is passed to RefreshDashboard when the summary is shown.
                summary.Result = BenchmarkStore.GetActivePowerPlan();
                summary.ProcessesAfter = ServiceManager.CountProcesses();
                summary.ScoreAfter = BenchmarkStore.Score(Owner.tweaks);
                summary.TimerResolutionMs = NativeSystemInfo.GetTimerResolutionMs();
                // Queued last, after every summary field has been set on this thread.
                Owner.Dispatcher.BeginInvoke(new System.Action(summary.ShowSummary));
            }

            /// <summary>
            /// Runs on the dispatcher between the tweak loop and the finishing steps. The value 88
            /// is above any per-tweak percentage, which tops out at 84.
            /// </summary>
            private void ShowFinishingStep()
            {
                if (Owner.HomeProgressTxt != null)
                    Owner.HomeProgressTxt.Text = Resources2.Strings.BEI();
                if (Owner.HomeProgressBar != null)
                    Owner.HomeProgressBar.Value = 88;
            }

            /// <summary>
            /// Collects results on the worker thread and presents them on the dispatcher through
            /// ShowSummary. Job links back to the job's Owner and to its ScoreBefore and
            /// ProcessesBefore values.
            /// </summary>
            private sealed class OptimizeAllSummary
            {
                public Zenith.MainWindow.OptimizeAllJob Job;
                public int SuccessCount;
                public long FreedMb;
                public System.Tuple<string, string> Result;
                public int ProcessesAfter;
                public int ScoreAfter;
                public double TimerResolutionMs;

                public OptimizeAllSummary()
                {
                }

                /// <summary>
                /// Clears the busy state and re-enables the button before building the banner. Each
                /// control is null-checked, so a missing element is skipped. Any successful tweak
                /// sets rebootNeeded, not only the ones flagged NeedsRestart.
                /// </summary>
                public void ShowSummary()
                {
                    if (SuccessCount > 0)
                        Job.Owner.rebootNeeded = true;
                    Job.Owner.isBusy = false;
                    if (Job.Owner.BtnOptimizeAll != null)
                        Job.Owner.BtnOptimizeAll.IsEnabled = true;
                    if (Job.Owner.HomeProgressPanel != null)
                        Job.Owner.HomeProgressPanel.Visibility = System.Windows.Visibility.Collapsed;
                    if (Job.Owner.HomeProofBanner != null && Job.Owner.HomeProofTxt != null)
                    {
                        // The banner always has the score, timer-resolution and process-count
                        // parts. The tweak-count and freed-memory parts appear only when their
                        // values are above zero. For example, ScoreBefore 40 and ScoreAfter 72
                        // produce a first part with both numbers joined by the il text.
                        System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
                        parts.Add(Resources2.Strings.Bfo() + Job.ScoreBefore + Resources2.Strings.il() + this.ScoreAfter + Resources2.Strings.bq());
                        // A SuccessCount of exactly 1 picks the DefaultText ending; any other
                        // count picks al.
                        if (SuccessCount > 0)
                            parts.Add(Resources2.Strings.arS() + SuccessCount + Resources2.Strings.BfP() + (SuccessCount == 1 ? Resources2.Strings.DefaultText() : Resources2.Strings.al()));
                        parts.Add(Resources2.Strings.Bfp() + TimerResolutionMs.ToString(Resources2.Strings.FF()) + Resources2.Strings.Dh());
                        parts.Add(Resources2.Strings.BfQ() + Job.ProcessesBefore + Resources2.Strings.il() + this.ProcessesAfter);
                        if (FreedMb > 0L)
                            parts.Add(Resources2.Strings.Bfq() + FreedMb + Resources2.Strings.Beh());
                        Job.Owner.HomeProofTxt.Text = Resources2.Strings.BfR() + string.Join(Resources2.Strings.Nb(), parts.ToArray());
                        Job.Owner.HomeProofBanner.Visibility = System.Windows.Visibility.Visible;
                    }
                    Job.Owner.RefreshDashboard(Result.Item2);
                    Job.Owner.RefreshTelemetryTick(null, null);
                    Job.Owner.PushCloudData(true, null);
                    SoundPlayer.Play(LogLevel.Success);
                    // The toast text depends only on whether SuccessCount is above zero, and it is
                    // never marked as an error.
                    Job.Owner.ShowToast(SuccessCount > 0 ? Resources2.Strings.BfS() + SuccessCount + Resources2.Strings.Bfs() : Resources2.Strings.Bfr(), false);
                }
            }

            /// <summary>
            /// A snapshot of one progress step, applied to the home progress text and bar on the
            /// dispatcher.
            /// </summary>
            private sealed class OptimizeAllProgress
            {
                public Zenith.MainWindow.OptimizeAllJob.OptimizeAllSummary Summary;
                public Zenith.MainWindow.OptimizeAllJob Job;
                public string StepName;
                public int Percent;

                public OptimizeAllProgress()
                {
                }

                /// <summary>
                /// Prefixes the step name with the acn text and sets the bar to the stored Percent.
                /// Each control is null-checked and skipped if missing.
                /// </summary>
                public void UpdateProgress()
                {
                    if (Job.Owner.HomeProgressTxt != null)
                        Job.Owner.HomeProgressTxt.Text = Resources2.Strings.acn() + StepName;
                    if (Job.Owner.HomeProgressBar != null)
                        Job.Owner.HomeProgressBar.Value = Percent;
                }
            }
        }

        /// <summary>
        /// Applies a given list of tweaks and then, depending on three flags, extra system, boost
        /// and cleanup steps. It then reloads the window's lists and queues a toast summary. Label
        /// names the job in log lines and in the toast.
        /// </summary>
        private sealed class QuickOptimizeJob
        {
            public System.Collections.Generic.List<ComponentStatus> Tweaks;
            public Zenith.MainWindow Owner;
            public string Label;
            public System.Func<ComponentStatus, bool> TweakFilter;
            public bool TuneSystem;
            public bool TuneBoost;
            public bool CleanBloat;

            /// <summary>
            /// A tweak is runnable only when it is detected, visible, not yet ready, and accepted
            /// by TweakFilter. TweakFilter must be set before this is called.
            /// </summary>
            public bool IsRunnable(ComponentStatus tweak)
            {
                return tweak.IsDetected && tweak.IsVisible && !tweak.IsReady && TweakFilter(tweak);
            }

            /// <summary>
            /// Uses the same per-tweak loop as the full optimisation, but with no progress updates
            /// and no success logging. Failures are logged together with Label, so the log shows
            /// which quick job ran.
            /// </summary>
            public void Run(object state)
            {
                string error;
                Zenith.MainWindow.QuickOptimizeJob.QuickOptimizeSummary summary = new Zenith.MainWindow.QuickOptimizeJob.QuickOptimizeSummary();
                summary.Job = this;
                summary.SuccessCount = 0;
                foreach (ComponentStatus tweak in Tweaks)
                {
                    try
                    {
                        tweak.onInstall();
                        tweak.Refresh();
                        if (tweak.IsReady)
                        {
                            summary.SuccessCount = summary.SuccessCount + 1;
                            if (tweak.NeedsRestart)
                            {
                                Owner.rebootNeeded = true;
                                SettingsStore.MarkPendingReboot(new[] { tweak.Name });
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Logger.Write(Resources2.Strings.BEi() + Label + Resources2.Strings.BEJ() + tweak.Description + Resources2.Strings.aAS() + ex.Message);
                    }
                }
                // TuneSystem only reapplies default priorities, and any exception there is
                // swallowed.
                if (TuneSystem)
                {
                    try
                    {
                        PriorityManager.ApplyDefaultPriorities(Owner.systemInfo, Owner.games);
                    }
                    catch
                    {
                    }
                }
                // TuneBoost turns on three boost options. LimitBackgroundHogs is set only in the
                // CleanBloat branch.
                if (TuneBoost)
                {
                    Owner.boost.AutoBoostOnGame = true;
                    Owner.boost.LockTimer = true;
                    Owner.boost.AutoPurgeStandby = true;
                }
                if (CleanBloat)
                {
                    try
                    {
                        AccelerationSwitcher.ReapplyAllTargets();
                    }
                    catch
                    {
                    }
                    try
                    {
                        // Removal runs only when the bloat list exists and at least one item in it
                        // is enabled.
                        if (Owner.bloatItems != null && System.Linq.Enumerable.Any<ConfigEntry>(Owner.bloatItems, item => item.IsEnabled))
                            BloatRemover.RemoveSelected(Owner.bloatItems, null);
                    }
                    catch
                    {
                    }
                    try
                    {
                        // A startup entry is disabled only when it is enabled, not high-risk, and
                        // its Category equals one of four resource strings. The error text
                        // returned through error is not checked.
                        foreach (StartupEntry entry in Owner.startupItems)
                        {
                            if (entry.IsEnabled && !entry.IsHighRisk)
                            {
                                if (entry.Category == Resources2.Strings.Hv() || entry.Category == Resources2.Strings.HW() || entry.Category == Resources2.Strings.Hw() || entry.Category == Resources2.Strings.HX())
                                    StartupScanner.SetEntryEnabled(entry, false, out error);
                            }
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        // ToList takes a snapshot of the temporary targets before any of them is
                        // cleaned, so cleaning does not run while the window's list is being
                        // enumerated.
                        foreach (CleanupTarget target in System.Linq.Enumerable.ToList<CleanupTarget>(System.Linq.Enumerable.Where<CleanupTarget>(Owner.cleanTargets, item => item.IsTemporary)))
                            StartupScanner.CleanTarget(target);
                    }
                    catch
                    {
                    }
                    Owner.boost.LimitBackgroundHogs = true;
                    try
                    {
                        Owner.boost.PurgeStandby(false);
                    }
                    catch
                    {
                    }
                }
                // Besides the lists the full optimisation reloads, this also reloads the bloat,
                // startup and cleanup lists that the CleanBloat steps act on.
                SystemTweaks.ResetCachedState();
                Owner.LoadHardwareProfile();
                Owner.hwaApps = AccelerationSwitcher.GetAccelerationTargets();
                Owner.cpuPrioItems = PriorityManager.GetProcessEntries(Owner.games);
                Owner.bloatItems = BloatRemover.LoadItems();
                Owner.startupItems = StartupScanner.CollectEntries();
                Owner.cleanTargets = StartupScanner.GetCleanupTargets();
                foreach (ComponentStatus tweak in Owner.tweaks)
                    tweak.Refresh();
                summary.Result = BenchmarkStore.GetActivePowerPlan();
                Owner.Dispatcher.BeginInvoke(new System.Action(summary.ShowSummary));
            }

            /// <summary>
            /// Presents the quick job's result on the dispatcher.
            /// </summary>
            private sealed class QuickOptimizeSummary
            {
                public Zenith.MainWindow.QuickOptimizeJob Job;
                public int SuccessCount;
                public System.Tuple<string, string> Result;

                public QuickOptimizeSummary()
                {
                }

                /// <summary>
                /// Any success sets rebootNeeded. The toast starts with the job's Label and shows
                /// the count only when it is above zero.
                /// </summary>
                public void ShowSummary()
                {
                    if (SuccessCount > 0)
                        Job.Owner.rebootNeeded = true;
                    Job.Owner.isBusy = false;
                    Job.Owner.RefreshDashboard(Result.Item2);
                    Job.Owner.RefreshTelemetryTick(null, null);
                    SoundPlayer.Play(LogLevel.Success);
                    Job.Owner.ShowToast(Job.Label + Resources2.Strings.BfT() + (SuccessCount > 0 ? Resources2.Strings.cP() + SuccessCount + Resources2.Strings.Bft() : Resources2.Strings.Gj()), false);
                }
            }
        }

        /// <summary>
        /// Its Matches signature fits a Func&lt;ComponentStatus, bool&gt; such as
        /// QuickOptimizeJob.TweakFilter. It accepts detected tweaks whose Category equals this one
        /// exactly, using case-sensitive ordinal string equality.
        /// </summary>
        private sealed class SectionFilterState
        {
            public string Category;

            public SectionFilterState()
            {
            }

            public bool Matches(ComponentStatus tweak)
            {
                return tweak.IsDetected && tweak.Category == Category;
            }
        }
        /// <summary>
        /// Shared by one category header's handlers. It gives them the window and the category
        /// name, which is the key they use in expandedOptionalCats.
        /// </summary>
        private sealed class CategoryGroupContext
        {
            public Zenith.MainWindow Window;
            public string CategoryName;

            public CategoryGroupContext()
            {
            }
        }

        /// <summary>
        /// Handlers for one category header: hovering changes the border background, and a click
        /// toggles the category's panel.
        /// </summary>
        private sealed class CategoryHeaderState
        {
            public Zenith.MainWindow.CategoryGroupContext State;
            public System.Windows.Controls.Border Border;
            public System.Windows.Controls.TextBlock Label;
            public System.Windows.Controls.StackPanel Panel;

            public void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
            {
                Border.Background = Zenith.MainWindow.CreateBrush(Resources2.Strings.BEj());
            }

            public void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
            {
                Border.Background = System.Windows.Media.Brushes.Transparent;
            }

            /// <summary>
            /// Each click moves the category into or out of expandedOptionalCats and sets the panel
            /// visibility and label text to match. Membership shows the panel and the bm text;
            /// removal collapses it and shows bM.
            /// </summary>
            public void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                SoundPlayer.Play(LogLevel.Click);
                if (State.Window.expandedOptionalCats.Contains(State.CategoryName))
                {
                    State.Window.expandedOptionalCats.Remove(State.CategoryName);
                    Panel.Visibility = System.Windows.Visibility.Collapsed;
                    Label.Text = Resources2.Strings.bM();
                }
                else
                {
                    State.Window.expandedOptionalCats.Add(State.CategoryName);
                    Panel.Visibility = System.Windows.Visibility.Visible;
                    Label.Text = Resources2.Strings.bm();
                }
            }
        }

        /// <summary>
        /// Dispatcher callback for a finished stutter scan. It stores the result and clears the
        /// scanning flag, then refreshes the counts before rebuilding the list.
        /// </summary>
        private sealed class StutterScanFinish
        {
            public MetricsHistory Result;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.lastStutterScan = Result;
                Owner.stutterScanning = false;
                Owner.RefreshTweakCounts();
                Owner.RebuildTweaksList();
                // Zero issues plays the success sound and shows one fixed message. Otherwise the
                // toast shows IssueCount and FixableCount.
                SoundPlayer.Play((Result.IssueCount == 0) ? LogLevel.Success : LogLevel.Click);
                Owner.ShowToast((Result.IssueCount == 0) 
                    ? Resources2.Strings.BEL() 
                    : Resources2.Strings.BF() + Result.IssueCount + Resources2.Strings.BEK() + Result.FixableCount + Resources2.Strings.BEk(), false);
            }
        }

        /// <summary>
        /// Applies one stutter fix off the UI thread, updates the stored settings, reloads the
        /// window's lists, and builds a new stutter report for the summary.
        /// </summary>
        private sealed class StutterFixJob
        {
            public Zenith.MainWindow Owner;
            public ProfileSettings Profile;

            public void Run(object state)
            {
                Zenith.MainWindow.StutterFixJob.StutterFixSettings settings;
                Zenith.MainWindow.StutterFixJob.StutterFixSummary summary = new Zenith.MainWindow.StutterFixJob.StutterFixSummary();
                summary.Job = this;
                // TryApplyFix returns whether the fix for this Profile was applied. That flag
                // later decides the reboot flag, the sound and the toast.
                summary.Fixed = ReportBuilder.TryApplyFix(Profile, Owner.systemInfo, Owner.tweaks, Owner.boost);
                SystemTweaks.ResetCachedState();
                // Settings are changed through SettingsStore.Update with the Apply delegate. Any
                // exception there is swallowed, so the report is still built.
                try
                {
                    settings = new Zenith.MainWindow.StutterFixJob.StutterFixSettings();
                    settings.Summary = summary;
                    settings.Job = this;
                    settings.Result = BenchmarkStore.GetActivePowerPlan();
                    SettingsStore.Update(settings.Apply);
                }
                catch
                {
                }
                Owner.hwaApps = AccelerationSwitcher.GetAccelerationTargets();
                Owner.cpuPrioItems = PriorityManager.GetProcessEntries(Owner.games);
                foreach (ComponentStatus tweak in Owner.tweaks)
                    tweak.Refresh();
                // The report is built after every tweak is refreshed, so it reflects the state
                // left by the fix.
                summary.Result = ReportBuilder.BuildReport(Owner.systemInfo, Owner.tweaks, Owner.boost);
                Owner.Dispatcher.BeginInvoke(new System.Action(summary.ShowSummary));
            }

            /// <summary>
            /// Carries the fix result and the new report to the dispatcher.
            /// </summary>
            private sealed class StutterFixSummary
            {
                public Zenith.MainWindow.StutterFixJob Job;
                public bool Fixed;
                public MetricsHistory Result;

                public StutterFixSummary()
                {
                }

                /// <summary>
                /// The new report replaces lastStutterScan. The toast is marked as an error and the
                /// error sound plays when the fix was not applied.
                /// </summary>
                public void ShowSummary()
                {
                    if (Fixed)
                        Job.Owner.rebootNeeded = true;
                    Job.Owner.lastStutterScan = Result;
                    Job.Owner.isBusy = false;
                    Job.Owner.RefreshDashboard(null);
                    SoundPlayer.Play(Fixed ? LogLevel.Success : LogLevel.Error);
                    Job.Owner.ShowToast(Fixed ? Resources2.Strings.Bfu() + Job.Profile.Title + Resources2.Strings.Hu() : Resources2.Strings.BfU() + Job.Profile.Title, !Fixed);
                }
            }

            /// <summary>
            /// Holds the power-plan pair so that its Apply method can be passed as the callback to
            /// SettingsStore.Update.
            /// </summary>
            private sealed class StutterFixSettings
            {
                public Zenith.MainWindow.StutterFixJob.StutterFixSummary Summary;
                public Zenith.MainWindow.StutterFixJob Job;
                public System.Tuple<string, string> Result;

                public StutterFixSettings()
                {
                }

                /// <summary>
                /// ShowNotifications mirrors the window's LimitBackgroundHogs value, and Enabled is
                /// always set. TargetFolder is replaced only when Item1 is non-empty; otherwise the
                /// stored value is kept.
                /// </summary>
                public void Apply(AppSettings settings)
                {
                    settings.ShowNotifications = Job.Owner.boost.LimitBackgroundHogs;
                    settings.Enabled = true;
                    if (Result != null && !string.IsNullOrEmpty(Result.Item1))
                        settings.TargetFolder = Result.Item1;
                }
            }
        }

        /// <summary>
        /// Applies the fix for every item in Items and counts the successes. It then follows the
        /// same settings, reload and report steps as the single fix.
        /// </summary>
        private sealed class StutterFixAllJob
        {
            public System.Collections.Generic.List<ProfileSettings> Items;
            public Zenith.MainWindow Owner;

            public void Run(object state)
            {
                Zenith.MainWindow.StutterFixAllJob.StutterFixAllSettings settings;
                Zenith.MainWindow.StutterFixAllJob.StutterFixAllSummary summary = new Zenith.MainWindow.StutterFixAllJob.StutterFixAllSummary();
                summary.Job = this;
                summary.FixedCount = 0;
                // Every fix is attempted even when earlier ones returned false; only true results
                // raise FixedCount.
                foreach (ProfileSettings finding in Items)
                {
                    if (ReportBuilder.TryApplyFix(finding, Owner.systemInfo, Owner.tweaks, Owner.boost))
                        summary.FixedCount = summary.FixedCount + 1;
                }
                SystemTweaks.ResetCachedState();
                try
                {
                    settings = new Zenith.MainWindow.StutterFixAllJob.StutterFixAllSettings();
                    settings.Summary = summary;
                    settings.Job = this;
                    settings.Result = BenchmarkStore.GetActivePowerPlan();
                    SettingsStore.Update(settings.Apply);
                }
                catch
                {
                }
                Owner.hwaApps = AccelerationSwitcher.GetAccelerationTargets();
                Owner.cpuPrioItems = PriorityManager.GetProcessEntries(Owner.games);
                foreach (ComponentStatus tweak in Owner.tweaks)
                    tweak.Refresh();
                summary.Result = ReportBuilder.BuildReport(Owner.systemInfo, Owner.tweaks, Owner.boost);
                Owner.Dispatcher.BeginInvoke(new System.Action(summary.ShowSummary));
            }

            /// <summary>
            /// Presents the fix-all count and the resulting report.
            /// </summary>
            private sealed class StutterFixAllSummary
            {
                public Zenith.MainWindow.StutterFixAllJob Job;
                public int FixedCount;
                public MetricsHistory Result;

                public StutterFixAllSummary()
                {
                }

                /// <summary>
                /// Sets rebootNeeded when any fix applied, fades out the loading overlay, and shows
                /// FixedCount with the new report's Score. The success sound plays even when
                /// FixedCount is 0.
                /// </summary>
                public void ShowSummary()
                {
                    if (FixedCount > 0)
                        Job.Owner.rebootNeeded = true;
                    Job.Owner.lastStutterScan = Result;
                    Job.Owner.isBusy = false;
                    Job.Owner.FadeOutLoading();
                    Job.Owner.RefreshDashboard(null);
                    SoundPlayer.Play(LogLevel.Success);
                    Job.Owner.ShowToast(Resources2.Strings.BfV() + FixedCount + Resources2.Strings.Bfv() + Result.Score + Resources2.Strings.BfW(), false);
                }
            }

            /// <summary>
            /// The same settings callback as StutterFixSettings, used by the fix-all job.
            /// </summary>
            private sealed class StutterFixAllSettings
            {
                public Zenith.MainWindow.StutterFixAllJob.StutterFixAllSummary Summary;
                public Zenith.MainWindow.StutterFixAllJob Job;
                public System.Tuple<string, string> Result;

                public StutterFixAllSettings()
                {
                }

                public void Apply(AppSettings settings)
                {
                    settings.ShowNotifications = Job.Owner.boost.LimitBackgroundHogs;
                    settings.Enabled = true;
                    if (Result != null && !string.IsNullOrEmpty(Result.Item1))
                        settings.TargetFolder = Result.Item1;
                }
            }
        }

        /// <summary>
        /// Dispatcher callback after acceleration apps were closed. It re-renders the list and
        /// reports Count in the toast.
        /// </summary>
        private sealed class HwaAppsClosedFinish
        {
            public int Count;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.RenderHwaApps();
                SoundPlayer.Play(LogLevel.Success);
                Owner.ShowToast(Resources2.Strings.atz() + Count + Resources2.Strings.BEl(), false);
            }
        }

        /// <summary>
        /// Per-row click handler for one acceleration target.
        /// </summary>
        private sealed class HwaAppContext
        {
            public AccelerationTarget Entry;
            public Zenith.MainWindow Owner;

            /// <summary>
            /// The click toggles the entry: Disable is true when IsAccelerationOff is false. Only
            /// disabling goes through RequireProLicense, and a refused check returns before any
            /// work is queued. Turning acceleration back on always proceeds.
            /// </summary>
            public void OnClick(object sender, System.Windows.RoutedEventArgs e)
            {
                Zenith.MainWindow.HwaAppContext.HwaChangeWorker worker = new Zenith.MainWindow.HwaAppContext.HwaChangeWorker();
                worker.Handler = this;
                worker.Disable = !Entry.IsAccelerationOff;
                if (worker.Disable && !Owner.RequireProLicense(Resources2.Strings.BEM() + Entry.DisplayName + Resources2.Strings.BEm()))
                    return;
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(worker.Run));
            }

            private sealed class HwaChangeWorker
            {
                public Zenith.MainWindow.HwaAppContext Handler;
                public bool Disable;

                public HwaChangeWorker()
                {
                }

                /// <summary>
                /// The target list is re-read on the worker after the change, so the dispatcher
                /// only has to swap in the new list.
                /// </summary>
                public void Run(object state)
                {
                    Zenith.MainWindow.HwaAppContext.HwaChangeWorker.HwaChangeFinish finish = new Zenith.MainWindow.HwaAppContext.HwaChangeWorker.HwaChangeFinish();
                    finish.Worker = this;
                    finish.Handler = Handler;
                    // Result.Item1 later decides the sound and the error flag, and Item2 becomes
                    // the toast text.
                    finish.Result = AccelerationSwitcher.ApplyTargetChange(Handler.Entry.Key, Disable, true);
                    finish.Apps = AccelerationSwitcher.GetAccelerationTargets();
                    Handler.Owner.Dispatcher.BeginInvoke(new System.Action(finish.Apply));
                }

                /// <summary>
                /// Runs on the dispatcher. It replaces hwaApps, re-renders the list, and refreshes
                /// the counts and summary before reporting.
                /// </summary>
                private sealed class HwaChangeFinish
                {
                    public Zenith.MainWindow.HwaAppContext.HwaChangeWorker Worker;
                    public Zenith.MainWindow.HwaAppContext Handler;
                    public System.Tuple<bool, string> Result;
                    public System.Collections.Generic.List<AccelerationTarget> Apps;

                    public void Apply()
                    {
                        Handler.Owner.hwaApps = Apps;
                        Handler.Owner.RenderHwaApps();
                        Handler.Owner.RefreshTweakCounts();
                        Handler.Owner.RefreshTweakSummary();
                        SoundPlayer.Play(Result.Item1 ? LogLevel.Success : LogLevel.Error);
                        Handler.Owner.ShowToast(Result.Item2, !Result.Item1);
                    }
                }
            }
        }

        /// <summary>
        /// Dispatcher callback after the targets were loaded. The toast count is read from hwaApps
        /// after the assignment, so it matches the rendered list.
        /// </summary>
        private sealed class HwaAppsLoadedFinish
        {
            public System.Collections.Generic.List<AccelerationTarget> Apps;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.hwaApps = Apps;
                Owner.RenderHwaApps();
                SoundPlayer.Play(LogLevel.Click);
                Owner.ShowToast(Resources2.Strings.BEN() + Owner.hwaApps.Count + Resources2.Strings.BEn(), false);
            }
        }

        /// <summary>
        /// Dispatcher callback after a bulk change of acceleration targets. The toast shows
        /// Counts.Item1 and Counts.Item2.
        /// </summary>
        private sealed class HwaDisableAllFinish
        {
            public System.Tuple<int, int, System.Collections.Generic.List<string>> Counts;
            public System.Collections.Generic.List<AccelerationTarget> Apps;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.hwaApps = Apps;
                Owner.RenderHwaApps();
                SoundPlayer.Play(LogLevel.Success);
                // When Item3 names any apps, they are joined with the aQ separator between the BEO
                // and BEo texts; otherwise DefaultText is used. For example, two names in Item3
                // give one note with the aQ text between them.
                string restartNote = Counts.Item3.Count > 0 ? Resources2.Strings.BEO() + string.Join(Resources2.Strings.aQ(), Counts.Item3.ToArray()) + Resources2.Strings.BEo() : Resources2.Strings.DefaultText();
                Owner.ShowToast(Resources2.Strings.BEP() + Counts.Item1 + Resources2.Strings.BEp() + Counts.Item2 + Resources2.Strings.BEQ() + restartNote, false);
            }
        }

        /// <summary>
        /// Holds one process row's entry and is shared by that row's level buttons.
        /// </summary>
        private sealed class CpuItemContext
        {
            public ProcessEntry Entry;
        }

        /// <summary>
        /// One priority-level button for a process row. The click queues ApplyLevel on the thread
        /// pool, so the UI thread does not wait for the change.
        /// </summary>
        private sealed class CpuLevelButtonContext
        {
            public Zenith.MainWindow.CpuItemContext Holder;
            public CpuPriorityLevel Level;
            public Zenith.MainWindow Owner;

            public void OnClick(object sender, System.Windows.RoutedEventArgs e)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.ApplyLevel));
            }

            /// <summary>
            /// Applies Level to the entry's file name, re-reads all process entries on the worker,
            /// and queues the finish on the dispatcher.
            /// </summary>
            public void ApplyLevel(object state)
            {
                Zenith.MainWindow.CpuLevelButtonContext.CpuPriorityApplyFinish finish = new Zenith.MainWindow.CpuLevelButtonContext.CpuPriorityApplyFinish();
                finish.Worker = this;
                finish.Holder = Holder;
                finish.Success = PriorityManager.ApplyPriority(Holder.Entry.FileName, Level, true);
                finish.Items = PriorityManager.GetProcessEntries(Owner.games);
                Owner.Dispatcher.BeginInvoke(new System.Action(finish.Apply));
            }

            /// <summary>
            /// Replaces cpuPrioItems, rebuilds the list and reports the result. On success the
            /// toast names the entry and the label for Worker.Level.
            /// </summary>
            private sealed class CpuPriorityApplyFinish
            {
                public Zenith.MainWindow.CpuLevelButtonContext Worker;
                public Zenith.MainWindow.CpuItemContext Holder;
                public bool Success;
                public System.Collections.Generic.List<ProcessEntry> Items;

                public void Apply()
                {
                    Worker.Owner.cpuPrioItems = Items;
                    Worker.Owner.RebuildCpuPriorityList();
                    SoundPlayer.Play(Success ? LogLevel.Click : LogLevel.Error);
                    Worker.Owner.ShowToast(Success ? Holder.Entry.DisplayName + Resources2.Strings.BfX() + PriorityManager.GetPriorityLabel(Worker.Level) + Resources2.Strings.Gj() : Resources2.Strings.Bfw(), !Success);
                }
            }
        }

        /// <summary>
        /// Dispatcher callback after default priorities were applied to Count processes.
        /// </summary>
        private sealed class CpuDefaultPrioritiesFinish
        {
            public int Count;
            public System.Collections.Generic.List<ProcessEntry> Items;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.cpuPrioItems = Items;
                Owner.RebuildCpuPriorityList();
                SoundPlayer.Play(LogLevel.Success);
                // A null systemInfo is treated as not low-core, which gives the CX text; only a
                // low-core CPU gives aMr.
                string gamePriority = Owner.systemInfo != null && Owner.systemInfo.IsLowCoreCpu ? Resources2.Strings.aMr() : Resources2.Strings.CX();
                Owner.ShowToast(Resources2.Strings.BEq() + Count + Resources2.Strings.BER() + gamePriority + Resources2.Strings.BEr(), false);
            }
        }

        /// <summary>
        /// Dispatcher callback after priority rules were cleared. Count appears in the toast.
        /// </summary>
        private sealed class CpuPriorityRulesClearedFinish
        {
            public int Count;
            public System.Collections.Generic.List<ProcessEntry> Items;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.cpuPrioItems = Items;
                Owner.RebuildCpuPriorityList();
                SoundPlayer.Play(LogLevel.Click);
                Owner.ShowToast(Resources2.Strings.aWk() + Count + Resources2.Strings.BES(), false);
            }
        }

        /// <summary>
        /// Adds the application at Path with High priority from a worker thread.
        /// </summary>
        private sealed class CpuPriorityAddAppHandler
        {
            public string Path;
            public Zenith.MainWindow Owner;

            public void AddApp(object state)
            {
                Zenith.MainWindow.CpuPriorityAddAppHandler.CpuPriorityAddAppFinish finish = new Zenith.MainWindow.CpuPriorityAddAppHandler.CpuPriorityAddAppFinish();
                finish.Worker = this;
                // The finish plays the success sound and names Path whatever ApplyPriority
                // returns.
                PriorityManager.ApplyPriority(Path, CpuPriorityLevel.High, true);
                finish.Items = PriorityManager.GetProcessEntries(Owner.games);
                Owner.Dispatcher.BeginInvoke(new System.Action(finish.Apply));
            }

            private sealed class CpuPriorityAddAppFinish
            {
                public Zenith.MainWindow.CpuPriorityAddAppHandler Worker;
                public System.Collections.Generic.List<ProcessEntry> Items;

                public void Apply()
                {
                    Worker.Owner.cpuPrioItems = Items;
                    Worker.Owner.RebuildCpuPriorityList();
                    SoundPlayer.Play(LogLevel.Success);
                    Worker.Owner.ShowToast(Resources2.Strings.Bfx() + Worker.Path + Resources2.Strings.BfY(), false);
                }
            }
        }

        /// <summary>
        /// Per-card state for one game profile. Its setters fit Action&lt;bool&gt; callbacks such
        /// as CheckBoxHandler.Callback, and each writes one option field.
        /// </summary>
        private sealed class GameProfileCardContext
        {
            public ReportOptions Option;
            public System.Windows.Controls.CheckBox CheckBox;
            public Zenith.MainWindow Owner;

            public void SetShowHud(bool value)
            {
                Option.ShowHud = value;
            }

            public void SetBoost(bool value)
            {
                Option.Boost = value;
            }

            public void SetFreeRam(bool value)
            {
                Option.FreeRam = value;
            }

            public void SetLimitBackgroundApps(bool value)
            {
                Option.LimitBackgroundApps = value;
            }

            /// <summary>
            /// IsChecked == true maps both false and null to false. The method saves all of
            /// gameProfiles, rebuilds the list, and shows a toast that names the game with a text
            /// chosen by AutoApply.
            /// </summary>
            public void OnCheckChanged(object sender, System.Windows.RoutedEventArgs e)
            {
                Option.AutoApply = CheckBox.IsChecked == true;
                EntryStore.SaveEntries(Owner.gameProfiles);
                Owner.RebuildGameProfileList();
                Owner.ShowToast((Option.AutoApply ? Resources2.Strings.BET() : Resources2.Strings.BEs()) + Option.GameName, false);
            }
        }

        /// <summary>
        /// A general checkbox click handler: it passes the checked state to Callback, then saves
        /// all game profiles.
        /// </summary>
        private sealed class CheckBoxHandler
        {
            public System.Windows.Controls.CheckBox CheckBox;
            public System.Action<bool> Callback;
            public Zenith.MainWindow Owner;

            public void OnClick(object sender, System.Windows.RoutedEventArgs e)
            {
                // Callback runs before the save so the saved profiles include the new value. A
                // null IsChecked is passed as false.
                Callback(CheckBox.IsChecked == true);
                EntryStore.SaveEntries(Owner.gameProfiles);
            }
        }

        /// <summary>
        /// Dispatcher callback after a driver backup. It clears updateBusy, re-enables the button
        /// if it exists, and hides the progress panel.
        /// </summary>
        private sealed class DriverBackupFinish
        {
            public System.Tuple<bool, string, BackupInfo> Result;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.updateBusy = false;
                if (Owner.BtnBackupDrivers != null)
                    Owner.BtnBackupDrivers.IsEnabled = true;
                Owner.UpdateProgressPanel.Visibility = System.Windows.Visibility.Collapsed;
                // latestDriverBackup is replaced only when a backup record comes back; otherwise
                // the previous record stays.
                if (Result.Item3 != null)
                    Owner.latestDriverBackup = Result.Item3;
                Owner.RefreshDriverBackupStatus();
                SoundPlayer.Play(Result.Item1 ? LogLevel.Success : LogLevel.Error);
                Owner.ShowToast(Result.Item2, !Result.Item1);
            }
        }

        /// <summary>
        /// A progress snapshot for the driver backup, applied to the shared update progress text
        /// and bar.
        /// </summary>
        private sealed class DriverProgressUpdate
        {
            public string Text;
            public int Percent;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.UpdateProgressText.Text = Text;
                Owner.UpdateProgressBar.Value = Percent;
            }
        }

        /// <summary>
        /// Dispatcher callback after a driver restore. Success sets rebootNeeded before the tweak
        /// summary is refreshed.
        /// </summary>
        private sealed class DriverRestoreFinish
        {
            public System.Tuple<bool, string> Result;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.updateBusy = false;
                if (Owner.BtnRestoreDrivers != null)
                    Owner.BtnRestoreDrivers.IsEnabled = true;
                Owner.UpdateProgressPanel.Visibility = System.Windows.Visibility.Collapsed;
                if (Result.Item1)
                    Owner.rebootNeeded = true;
                Owner.RefreshTweakSummary();
                SoundPlayer.Play(Result.Item1 ? LogLevel.Success : LogLevel.Error);
                Owner.ShowToast(Result.Item2, !Result.Item1);
            }
        }

        /// <summary>
        /// A progress snapshot for the restore, applied to the same progress text and bar that the
        /// backup uses.
        /// </summary>
        private sealed class DriverRestoreProgress
        {
            public string Text;
            public int Percent;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.UpdateProgressText.Text = Text;
                Owner.UpdateProgressBar.Value = Percent;
            }
        }

        /// <summary>
        /// Holds the game configs used by the apply-all button.
        /// </summary>
        private sealed class ProGameConfigHandler
        {
            public System.Collections.Generic.List<UpdateOptions> Configs;
            public Zenith.MainWindow Owner;

            /// <summary>
            /// Runs on the UI thread. After the licence check, only configs not yet applied are
            /// tried, copied first with ToList. applied counts those whose result Item1 is true,
            /// then the configs are reloaded from ProfileConfigurator. For example, 3 unapplied
            /// configs with 2 successes show 2; with 0 successes no sound plays and the toast is
            /// marked as an error.
            /// </summary>
            public void OnApplyAllClick(object sender, System.Windows.RoutedEventArgs e)
            {
                if (!Owner.RequireProLicense(Resources2.Strings.BW()))
                    return;
                int applied = 0;
                foreach (UpdateOptions config in System.Linq.Enumerable.ToList<UpdateOptions>(System.Linq.Enumerable.Where<UpdateOptions>(Configs, item => !item.IsApplied)))
                {
                    if (ProfileConfigurator.ApplyProfileSettings(config, Owner.systemInfo, false).Item1)
                        applied = applied + 1;
                }
                Owner.proGameConfigs = ProfileConfigurator.GetAllProfiles(Owner.systemInfo);
                Owner.RebuildTweaksList();
                Owner.RefreshLicenseUi();
                if (applied > 0)
                    SoundPlayer.Play(LogLevel.Success);
                Owner.ShowToast(Resources2.Strings.BEt() + applied + Resources2.Strings.BEU(), applied == 0);
            }
        }

        /// <summary>
        /// Restore and apply handlers for one config card. Parent supplies the window.
        /// </summary>
        private sealed class ProConfigCardContext
        {
            public Zenith.MainWindow.ProGameConfigHandler Parent;
            public UpdateOptions Config;

            /// <summary>
            /// Restoring needs no licence check. Success plays the ToggleOff sound, and the configs
            /// are reloaded either way.
            /// </summary>
            public void OnRestoreClick(object sender, System.Windows.RoutedEventArgs e)
            {
                System.Tuple<bool, string> result = ProfileConfigurator.RestoreProfile(Config);
                Parent.Owner.proGameConfigs = ProfileConfigurator.GetAllProfiles(Parent.Owner.systemInfo);
                Parent.Owner.RebuildTweaksList();
                Parent.Owner.RefreshLicenseUi();
                SoundPlayer.Play(result.Item1 ? LogLevel.ToggleOff : LogLevel.Error);
                Parent.Owner.ShowToast(result.Item2, !result.Item1);
            }

            /// <summary>
            /// Applying needs a licence, checked with a message that starts with the game name.
            /// After the call the configs are reloaded so the card state matches.
            /// </summary>
            public void OnApplyClick(object sender, System.Windows.RoutedEventArgs e)
            {
                if (!Parent.Owner.RequireProLicense(Config.Game + Resources2.Strings.BEg()))
                    return;
                System.Tuple<bool, string> result = ProfileConfigurator.ApplyProfileSettings(Config, Parent.Owner.systemInfo, false);
                Parent.Owner.proGameConfigs = ProfileConfigurator.GetAllProfiles(Parent.Owner.systemInfo);
                Parent.Owner.RebuildTweaksList();
                Parent.Owner.RefreshLicenseUi();
                SoundPlayer.Play(result.Item1 ? LogLevel.Success : LogLevel.Error);
                Parent.Owner.ShowToast(result.Item2, !result.Item1);
            }
        }

        /// <summary>
        /// Its Matches fits a Func&lt;ComponentStatus, bool&gt;. It accepts a tweak with exactly
        /// this Name that is detected and not yet ready.
        /// </summary>
        private sealed class NameMatchFilter
        {
            public string Name;

            public bool Matches(ComponentStatus tweak)
            {
                return tweak.Name == Name && tweak.IsDetected && !tweak.IsReady;
            }
        }
        /// <summary>
        /// On click, passes the stored tweak names to ConfirmAndApplyTweaks.
        /// </summary>
        private sealed class ListClickHandler
        {
            public System.Collections.Generic.List<string> Items;
            public Zenith.MainWindow Owner;

            public void OnClick(object sender, System.Windows.RoutedEventArgs e)
            {
                Owner.ConfirmAndApplyTweaks(Items);
            }
        }

        /// <summary>
        /// Adds latency result badges for one snapshot group to a wrap panel.
        /// </summary>
        private sealed class NetTestDetailsView
        {
            public TuningSnapshot Group;
            public System.Windows.Controls.WrapPanel Panel;

            /// <summary>
            /// The badge whose address equals Group.Host, ignoring case, is marked current and gets
            /// the Cb and ce styles; the others get cW and bk. A time of 900 ms or more shows the
            /// RQ text instead of a number. For example, 23.4 is formatted with aB plus the Dh
            /// suffix, while 950 shows RQ.
            /// </summary>
            public void AddResultBadge(string label, string address, double ms)
            {
                bool isCurrent = System.String.Equals(Group.Host, address, System.StringComparison.OrdinalIgnoreCase);
                string msText = ms >= 900.0 ? Resources2.Strings.RQ() : ms.ToString(Resources2.Strings.aB()) + Resources2.Strings.Dh();
                Panel.Children.Add(Zenith.MainWindow.CreateBadge(label + Resources2.Strings.cP() + address + Resources2.Strings.wH() + msText + (isCurrent ? Resources2.Strings.BEu() : Resources2.Strings.DefaultText()), isCurrent ? Resources2.Strings.Cb() : Resources2.Strings.cW(), isCurrent ? Resources2.Strings.ce() : Resources2.Strings.bk(), 6.0));
            }
        }

        private sealed partial class NetTestRunner
        {
            /// <summary>
            /// The adapter configuration, the tweaks tied to the network test, and the owning
            /// window that this runner uses.
            /// </summary>
            public NetworkAdapter Config;
            public System.Collections.Generic.List<ComponentStatus> NetTestTweaks;
            public Zenith.MainWindow Owner;

        }

    }

}
