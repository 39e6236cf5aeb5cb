/*
 * Holds the small state-carrying helper classes that MainWindow uses for cleanup, startup-entry
 * toggles, fix-all, bloat removal, quick optimize, tweak batches, reports and license checks. For
 * the background jobs, a UI handler fills a helper's fields and queues one of its methods on the
 * thread pool. That method does the slow work, stores its results in a second helper object, and
 * posts that object's method through Window.Dispatcher.BeginInvoke, so the result toasts and
 * control updates run on the UI thread. Window fields such as isBusy, rebootNeeded, the item lists
 * and the boost settings are shared between these jobs. Both license paths end the same way: a
 * response that is not valid stops the timers, turns boost off, runs a session call on a worker,
 * then shows a message box and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Acceleration;
using App.Data;
using Strings = Resources2.Strings;

namespace Zenith
{
    public partial class MainWindow : Window
    {
        private sealed partial class CleanupCardContext
        {
            /// <summary>
            /// Runs on the UI thread. A non-temporary item first asks a Yes/No question, and any
            /// answer other than Yes returns with nothing changed; a temporary item is cleaned
            /// without asking.
            /// </summary>
            public void OnCleanupClick(object sender, RoutedEventArgs e)
            {
                if (!Item.IsTemporary)
                {
                    MessageBoxResult res = MessageBox.Show(Strings.Beb(), Strings.el(), MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (res != MessageBoxResult.Yes) return;
                }
                // The button is disabled before the work is queued, so a second click cannot start
                // another cleanup of the same item while the first is running. Nothing in this
                // method turns it back on.
                Button.IsEnabled = false;
                ThreadPool.QueueUserWorkItem(RunCleanup);
            }

            /// <summary>
            /// Runs on a thread-pool thread. CleanTarget returns the freed byte count, and the
            /// target list is scanned again afterwards so the list reflects the state after
            /// cleaning. Both results travel in a CleanupFinisher posted to the UI thread instead
            /// of touching the window from here.
            /// </summary>
            public void RunCleanup(object state)
            {
                CleanupFinisher finisher = new CleanupFinisher();
                finisher.Owner = this;
                finisher.FreedBytes = StartupScanner.CleanTarget(Item);
                finisher.Targets = StartupScanner.GetCleanupTargets();
                Owner.Dispatcher.BeginInvoke(new Action(finisher.ShowCleanupResult));
            }

            /// <summary>
            /// Result carrier built on the worker thread and run on the UI thread. It swaps the
            /// window's cleanTargets for the fresh scan, redraws it, plays the success sound and
            /// shows a toast with the item's description and the formatted freed size.
            /// </summary>
            private sealed class CleanupFinisher
            {
                public CleanupCardContext Owner;
                public long FreedBytes;
                public List<CleanupTarget> Targets;

                public void ShowCleanupResult()
                {
                    // Owner.Owner is the MainWindow that holds this card context.
                    MainWindow window = Owner.Owner;
                    window.cleanTargets = Targets;
                    window.RefreshCleanTargets();
                    SoundPlayer.Play(LogLevel.Success);
                    window.ShowToast(Strings.aah() + Owner.Item.Description + Strings.cP() + StartupScanner.FormatBytes(FreedBytes) + Strings.BGK(), false);
                }
            }
        }

        private sealed class StartupEntryContext
        {
            public StartupEntry Entry;
            public CheckBox Toggle;
            public MainWindow Window;

            /// <summary>
            /// IsChecked is read as the requested new state, so a checked box means enable and
            /// anything else, including null, means disable.
            /// </summary>
            public void OnToggleClick(object sender, RoutedEventArgs e)
            {
                bool enable = Toggle.IsChecked == true;
                // Only disabling goes through RequireProLicense; enabling skips it. When the check
                // fails, the box is set back to the entry's current IsEnabled value so the UI does
                // not show a change that was never made.
                if (!enable && !Window.RequireProLicense(Strings.BeC()))
                {
                    Toggle.IsChecked = Entry.IsEnabled;
                    return;
                }
                // Disabling a high-risk entry needs a second confirmation. Declining sets the box
                // back to checked, which matches the entry staying enabled, since only a disable
                // reaches this branch.
                if (!enable && Entry.IsHighRisk)
                {
                    MessageBoxResult res = MessageBox.Show(Entry.Name + Strings.Bec(), Strings.BeD(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    if (res != MessageBoxResult.Yes)
                    {
                        Toggle.IsChecked = true;
                        return;
                    }
                }
                string error;
                bool ok = StartupScanner.SetEntryEnabled(Entry, enable, out error);
                // Both refreshes run whether or not SetEntryEnabled succeeded, so the lists and
                // license UI also show the real state after a failed attempt.
                Window.RefreshCleanTargets();
                Window.RefreshLicenseUi();
                if (ok)
                {
                    Window.ShowToast((enable ? Strings.uf() : Strings.ZK()) + Strings.aAf() + Entry.Name, false);
                    return;
                }
                // Because ?? binds more loosely than +, this reads as error ?? (Strings.Bed() +
                // Entry.Name). A non-null error from SetEntryEnabled is shown on its own, without
                // the entry name; only a null error gets the generic text plus the name.
                Window.ShowToast(error ?? Strings.Bed() + Entry.Name, true);
            }
        }

        /// <summary>
        /// Maps an integer linearly onto the range from StartValue to EndValue.
        /// </summary>
        private sealed class ProgressInterpolator
        {
            public double EndValue;
            public double StartValue;

            public double Interpolate(int value)
            {
                // t is clamped to 0..1, so inputs up to 30 return StartValue and inputs of 110 and
                // above return EndValue. For example, 70 gives t = (70 - 30) / 80 = 0.5, halfway
                // between the two values.
                double t = Math.Max(0.0, Math.Min(1.0, (value - 30.0) / 80.0));
                return StartValue + t * (EndValue - StartValue);
            }
        }

        /// <summary>
        /// IncludeGpu gates the GPU branch of the fix loop. Window supplies the report, tweak list,
        /// boost settings and system profile the fixes read and change.
        /// </summary>
        private sealed class FixesRequest
        {
            public bool IncludeGpu;
            public MainWindow Window;

            /// <summary>
            /// Runs on a thread-pool thread. Each recommendation in Window.lastReport is matched by
            /// its Fix string to at most one action. Actions that change something add one to
            /// AppliedCount; a recommendation whose Fix matches no branch, or whose extra
            /// conditions fail, is skipped without counting.
            /// </summary>
            public void RunTweaks(object state)
            {
                TweakRunContext context = new TweakRunContext();
                context.Runner = this;
                context.AppliedCount = 0;
                context.StatusText = Strings.DefaultText();

                foreach (Recommendation recommendation in Window.lastReport.Recommendations)
                {
                    // A new matcher for each recommendation lets the FirstOrDefault predicates
                    // below compare against this recommendation's TweakName.
                    ReportItemMatcher matcher = new ReportItemMatcher();
                    matcher.Context = context;
                    matcher.Runner = this;
                    matcher.Entry = recommendation;
                    // The try sits inside the loop, so an exception from one fix is logged with
                    // that recommendation's title and the loop moves on to the next one.
                    try
                    {
                        // Fix is compared with == against resource-string keys, and the first
                        // branch whose key and conditions match is the only one run.
                        if (recommendation.Fix == Strings.agt())
                        {
                            BloatRemover.ApplyRecommended(Window.systemInfo);
                            context.AppliedCount++;
                        }
                        else if (recommendation.Fix == Strings.aSw() && !string.IsNullOrEmpty(recommendation.TweakName))
                        {
                            // Installs only a tweak that is detected and not yet ready; a missing,
                            // undetected or already ready tweak leaves AppliedCount unchanged. A
                            // tweak that needs a restart also sets rebootNeeded and records its
                            // name as a pending reboot.
                            ComponentStatus tweak = Window.tweaks.FirstOrDefault(matcher.MatchesByName);
                            if (tweak != null && tweak.IsDetected && !tweak.IsReady)
                            {
                                tweak.onInstall();
                                if (tweak.NeedsRestart)
                                {
                                    Window.rebootNeeded = true;
                                    SettingsStore.MarkPendingReboot(new string[] { tweak.Name });
                                }
                                context.AppliedCount++;
                            }
                        }
                        else if (recommendation.Fix == Strings.GQ() && !string.IsNullOrEmpty(recommendation.TweakName))
                        {
                            // The reverse case: removal runs only on a tweak that is detected and
                            // currently ready.
                            ComponentStatus tweak = Window.tweaks.FirstOrDefault(matcher.MatchesByNameForTweak);
                            if (tweak != null && tweak.IsDetected && tweak.IsReady)
                            {
                                tweak.onRemove();
                                context.AppliedCount++;
                            }
                        }
                        else if (recommendation.Fix == Strings.agX())
                        {
                            Window.boost.AutoBoostOnGame = true;
                            Window.boost.LockTimer = true;
                            context.AppliedCount++;
                        }
                        else if (recommendation.Fix == Strings.aHH())
                        {
                            Window.boost.AutoPurgeStandby = true;
                            // Besides turning on the automatic purge, one purge is run right away
                            // with false as its argument.
                            Window.boost.PurgeStandby(false);
                            context.AppliedCount++;
                        }
                        else if (recommendation.Fix == Strings.aHj())
                        {
                            Window.boost.LimitBackgroundHogs = true;
                            context.AppliedCount++;
                        }
                        else if (recommendation.Fix == Strings.aHv())
                        {
                            // These two calls together count as a single applied fix.
                            AccelerationSwitcher.ReapplyAllTargets();
                            PriorityManager.ApplyDefaultPriorities(Window.systemInfo, Window.games);
                            context.AppliedCount++;
                        }
                        else if (recommendation.Fix == Strings.Jo() && IncludeGpu && Window.systemInfo != null && Window.systemInfo.MainGpu != null)
                        {
                            // The preset depends on the report's peak GPU hotspot: 82 or higher
                            // picks Strings.JL(), lower values pick Strings.Jk(), so 85 takes JL
                            // and 81 takes Jk. The preset, the peak clock and the hotspot build
                            // the profile that both vendor branches use.
                            string preset = Window.lastReport.MaxGpuHotspot >= 82 ? Strings.JL() : Strings.Jk();
                            UsageThresholds profile = GpuTuner.BuildTuningProfile(Window.systemInfo.MainGpu, preset, Window.lastReport.MaxGpuClockMhz, Window.lastReport.MaxGpuHotspot);
                            // On AMD with direct tuning available, the profile is saved and
                            // counted only when ApplyAmdDirectTune reports success in Item1. A
                            // failed attempt leaves AppliedCount and StatusText unchanged.
                            if (Window.systemInfo.MainGpu.IsAmd && GpuTuner.CanDirectTuneAmd)
                            {
                                Tuple<bool, string> result = GpuTuner.ApplyAmdDirectTune(profile, true);
                                if (result.Item1)
                                {
                                    GpuTuner.SaveOcProfile(profile);
                                    context.StatusText = Strings.BeE();
                                    context.AppliedCount++;
                                }
                            }
                            else if (Window.systemInfo.MainGpu.IsNvidia)
                            {
                                // This branch always applies the driver tweaks, saves the profile
                                // and counts one fix. Direct tuning is tried only when
                                // CanDirectTuneNvidia is true, and its outcome only chooses which
                                // status text is set.
                                SystemTweaks.ApplyGpuDriverTweaks(Window.systemInfo);
                                bool tuned = GpuTuner.CanDirectTuneNvidia && GpuTuner.ApplyNvidiaDirectTune(profile).Item1;
                                GpuTuner.SaveOcProfile(profile);
                                context.StatusText = tuned ? Strings.Bee() : Strings.BeF();
                                context.AppliedCount++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(Strings.Bef() + recommendation.Title + Strings.wH() + ex.Message);
                    }
                }

                // Runs once after all fixes, before the settings update and the refreshes below.
                SystemTweaks.ResetCachedState();
                // The settings update sits in an empty catch, so a failure here neither stops the
                // refreshes below nor reaches the UI.
                try
                {
                    SettingsApplier applier = new SettingsApplier();
                    applier.Context = context;
                    applier.Runner = this;
                    applier.Config = BenchmarkStore.GetActivePowerPlan();
                    SettingsStore.Update(applier.ApplySettings);
                }
                catch { }

                // The acceleration targets, priority entries and every tweak's state are read
                // again, so the UI-side refresh shows the results of the fixes just applied.
                Window.hwaApps = AccelerationSwitcher.GetAccelerationTargets();
                Window.cpuPrioItems = PriorityManager.GetProcessEntries(Window.games);
                foreach (ComponentStatus tweak in Window.tweaks)
                {
                    tweak.Refresh();
                }
                SessionMonitor.BuildAdvice(Window.lastReport, Window.systemInfo, Window.tweaks, Window.boost, Window.lastNetTest);
                // After initialization, only the GPU branches reassign StatusText. When it is
                // non-empty, every recommendation whose Fix is the GPU key is removed from
                // lastReport after the advice is rebuilt, so the report view stops listing it.
                if (!string.IsNullOrEmpty(context.StatusText))
                {
                    Window.lastReport.Recommendations.RemoveAll(IsGpuItem);
                }
                // The power plan is read after all changes; ReportTweakResults passes its Item2 to
                // the dashboard.
                context.Summary = BenchmarkStore.GetActivePowerPlan();
                Window.Dispatcher.BeginInvoke(new Action(context.ReportTweakResults));
            }

            /// <summary>
            /// RemoveAll predicate. It is true when the recommendation's Fix equals the same GPU
            /// key that the loop's GPU branch tests.
            /// </summary>
            private static bool IsGpuItem(Recommendation item)
            {
                return item.Fix == Strings.Jo();
            }

            /// <summary>
            /// Carries the fix job's count, status text and power-plan tuple from the worker thread
            /// to ReportTweakResults on the UI thread.
            /// </summary>
            private sealed class TweakRunContext
            {
                public FixesRequest Runner;
                public int AppliedCount;
                public string StatusText;
                public Tuple<string, string> Summary;

                /// <summary>
                /// Any applied fix marks a reboot as needed, even if no single tweak asked for one.
                /// isBusy is cleared and the overlay faded before the views are redrawn. The toast
                /// appends the reboot text whenever rebootNeeded is set, including when an earlier
                /// job set it.
                /// </summary>
                public void ReportTweakResults()
                {
                    MainWindow window = Runner.Window;
                    if (AppliedCount > 0) window.rebootNeeded = true;
                    window.isBusy = false;
                    window.FadeOutLoading();
                    window.RefreshDashboard(Summary.Item2);
                    window.RefreshReportView();
                    window.RefreshTelemetryTick(null, null);
                    window.PushCloudData(true, null);
                    Logger.Write(Strings.arS() + AppliedCount + Strings.BGk() + StatusText);
                    if (AppliedCount > 0) SoundPlayer.Play(LogLevel.Success);
                    window.ShowToast(Strings.arS() + AppliedCount + Strings.BGL() + StatusText + (window.rebootNeeded ? Strings.BEZ() : Strings.DefaultText()), false);
                }
            }

            /// <summary>
            /// Supplies the FirstOrDefault predicates for the install and remove branches. Both
            /// compare the tweak's Name with Entry.TweakName using string ==, which is ordinal and
            /// case-sensitive.
            /// </summary>
            private sealed class ReportItemMatcher
            {
                public TweakRunContext Context;
                public FixesRequest Runner;
                public Recommendation Entry;

                public bool MatchesByName(ComponentStatus tweak)
                {
                    return tweak.Name == Entry.TweakName;
                }

                public bool MatchesByNameForTweak(ComponentStatus tweak)
                {
                    return tweak.Name == Entry.TweakName;
                }
            }

            /// <summary>
            /// Callback passed to SettingsStore.Update, which hands it the AppSettings object to
            /// change.
            /// </summary>
            private sealed class SettingsApplier
            {
                public TweakRunContext Context;
                public FixesRequest Runner;
                public Tuple<string, string> Config;

                public void ApplySettings(AppSettings settings)
                {
                    // ShowNotifications copies boost.LimitBackgroundHogs as it stands after the
                    // fixes, and Enabled is set to true on every run.
                    settings.ShowNotifications = Runner.Window.boost.LimitBackgroundHogs;
                    settings.Enabled = true;
                    // TargetFolder is replaced only when the power-plan tuple exists and its Item1
                    // is non-empty; otherwise the stored value is kept.
                    if (Config != null && !string.IsNullOrEmpty(Config.Item1))
                    {
                        settings.TargetFolder = Config.Item1;
                    }
                }
            }
        }

        private sealed class AlertRequest
        {
            public HardwareAlert Item;
            public MainWindow Window;

            /// <summary>
            /// Click handler for one hardware alert. It opens the alert's Url through
            /// Window.OpenUrl with a fixed second argument.
            /// </summary>
            public void OnDetailsClick(object sender, RoutedEventArgs e)
            {
                Window.OpenUrl(Item.Url, Strings.BeG());
            }
        }

        private sealed class BloatRemovalWorker
        {
            public List<ConfigEntry> Items;
            public MainWindow Window;

            /// <summary>
            /// Runs on a thread-pool thread and always posts ShowBloatResult at the end, whether
            /// removal succeeded or threw.
            /// </summary>
            public void RunBloatRemoval(object state)
            {
                BloatRemovalResult result = new BloatRemovalResult();
                result.Worker = this;
                result.RemovedCount = 0;
                result.SkippedCount = 0;
                result.ErrorMessage = null;
                // RemainingItems starts as the window's current list, so if removal throws,
                // ShowBloatResult puts back the same list rather than null.
                result.RemainingItems = Window.bloatItems;
                try
                {
                    // RemoveSelected calls ReportProgress as it works; Item1 and Item2 of its
                    // result are used as the removed and skipped counts.
                    Tuple<int, int, List<string>> outcome = BloatRemover.RemoveSelected(Items, ReportProgress);
                    result.RemovedCount = outcome.Item1;
                    result.SkippedCount = outcome.Item2;
                    foreach (ComponentStatus tweak in Window.tweaks)
                    {
                        // Each refresh has its own empty catch, so one failing tweak neither skips
                        // the rest nor turns a finished removal into an error.
                        try { tweak.Refresh(); } catch { }
                    }
                    // The item list is loaded again only on this success path, so the list shown
                    // afterwards reflects the removal.
                    result.RemainingItems = BloatRemover.LoadItems();
                }
                catch (Exception ex)
                {
                    result.ErrorMessage = ex.Message;
                    Logger.Write(Strings.Beg() + ex.Message);
                }
                Window.Dispatcher.BeginInvoke(new Action(result.ShowBloatResult));
            }

            /// <summary>
            /// Called on the worker thread. Each call gets its own BloatProgressUpdate, so later
            /// calls cannot overwrite the text and percent of an update still waiting on the
            /// dispatcher.
            /// </summary>
            private void ReportProgress(string text, int percent)
            {
                BloatProgressUpdate update = new BloatProgressUpdate();
                update.Worker = this;
                update.Text = text;
                update.Percent = percent;
                Window.Dispatcher.BeginInvoke(new Action(update.ApplyProgress));
            }

            private sealed class BloatRemovalResult
            {
                public BloatRemovalWorker Worker;
                public int RemovedCount;
                public int SkippedCount;
                public string ErrorMessage;
                public List<ConfigEntry> RemainingItems;

                /// <summary>
                /// Runs on the UI thread. The busy flag, progress panel and lists are restored
                /// first on both paths. An error message then takes priority: the error sound and a
                /// flagged toast are shown and the counts are not reported.
                /// </summary>
                public void ShowBloatResult()
                {
                    MainWindow window = Worker.Window;
                    if (RemovedCount > 0) window.rebootNeeded = true;
                    window.bloatItems = RemainingItems;
                    window.isBusy = false;
                    if (window.BloatProgressPanel != null)
                    {
                        window.BloatProgressPanel.Visibility = Visibility.Collapsed;
                    }
                    window.RefreshTweakSummary();
                    window.PopulateLessProcsPanel();
                    window.PopulateBloatList();
                    window.RefreshLicenseUi();
                    if (ErrorMessage != null)
                    {
                        SoundPlayer.Play(LogLevel.Error);
                        window.ShowToast(Strings.BGl() + ErrorMessage, true);
                        return;
                    }
                    // With no error, the success sound plays only if something was removed. The
                    // toast is flagged (second argument true, as on the error paths) only when
                    // nothing was removed and at least one item was skipped, for example 0 removed
                    // and 2 skipped.
                    SoundPlayer.Play(RemovedCount > 0 ? LogLevel.Success : LogLevel.Select);
                    string skipped = SkippedCount > 0 ? Strings.aF() + SkippedCount + Strings.BGM() : Strings.DefaultText();
                    window.ShowToast(Strings.BGm() + RemovedCount + Strings.BGN() + skipped + Strings.Gj(), RemovedCount == 0 && SkippedCount > 0);
                }
            }

            private sealed class BloatProgressUpdate
            {
                public BloatRemovalWorker Worker;
                public string Text;
                public int Percent;

                /// <summary>
                /// Each control is checked for null before use, so an update that arrives when a
                /// control is absent is simply dropped for that control.
                /// </summary>
                public void ApplyProgress()
                {
                    if (Worker.Window.BloatProgressTxt != null)
                    {
                        Worker.Window.BloatProgressTxt.Text = Text;
                    }
                    if (Worker.Window.BloatProgressBar != null)
                    {
                        Worker.Window.BloatProgressBar.Value = Percent;
                    }
                }
            }
        }

        private sealed class QuickOptimizeWorker
        {
            public int FailedCount;
            public MainWindow Window;

            /// <summary>
            /// Runs on a thread-pool thread. The process count is taken only after the services
            /// cleanup, the boost changes and the tweak refreshes have run.
            /// </summary>
            public void RunQuickOptimize(object state)
            {
                QuickOptimizeResult result = new QuickOptimizeResult();
                result.Worker = this;
                // CleanUpServices returns two counts; the toast shows both, and either being above
                // zero marks a reboot as needed.
                result.Counts = ServiceManager.CleanUpServices();
                Window.boost.LimitBackgroundHogs = true;
                SettingsStore.Update(Window.ApplyBoostSettings); // kept at restart, as the check box keeps it
                Window.boost.AutoPurgeStandby = true;
                foreach (ComponentStatus tweak in Window.tweaks)
                {
                    tweak.Refresh();
                }
                result.ProcessesLowered = ServiceManager.CountProcesses();
                Window.Dispatcher.BeginInvoke(new Action(result.ShowQuickOptimizeResult));
            }

            private sealed class QuickOptimizeResult
            {
                public QuickOptimizeWorker Worker;
                public Tuple<int, int> Counts;
                public int ProcessesLowered;

                /// <summary>
                /// Runs on the UI thread. It re-enables the quick-optimize button when present,
                /// rebuilds the tweak and process panels, and shows both service counts, the
                /// process count and FailedCount in one toast.
                /// </summary>
                public void ShowQuickOptimizeResult()
                {
                    MainWindow window = Worker.Window;
                    if (Counts.Item1 > 0 || Counts.Item2 > 0) window.rebootNeeded = true;
                    window.isBusy = false;
                    if (window.BtnQuickLowerProcs != null)
                    {
                        window.BtnQuickLowerProcs.IsEnabled = true;
                    }
                    window.RefreshTweakSummary();
                    window.RebuildTweaksList();
                    window.PopulateLessProcsPanel();
                    window.RefreshLicenseUi();
                    window.RefreshTelemetryTick(null, null);
                    SoundPlayer.Play(LogLevel.Success);
                    window.ShowToast(Strings.BGn() + Counts.Item1 + Strings.BGO() + Counts.Item2 + Strings.BGo() + ProcessesLowered + Strings.BGP() + Worker.FailedCount + Strings.kX(), false);
                }
            }
        }

        /// <summary>
        /// Result carrier for a memory purge, posted to the UI thread. It replaces cleanTargets,
        /// clears isBusy and refreshes the targets and telemetry before showing the toast.
        /// </summary>
        private sealed class MemoryPurgeResult
        {
            public long FreedBytes;
            public long ReclaimedBytes;
            public List<CleanupTarget> Targets;
            public MainWindow Window;

            public void ShowResult()
            {
                Window.cleanTargets = Targets;
                Window.isBusy = false;
                Window.RefreshCleanTargets();
                Window.RefreshTelemetryTick(null, null);
                SoundPlayer.Play(LogLevel.Success);
                // A negative ReclaimedBytes drops the reclaimed part from the message: -1 yields
                // only the freed size. Zero or more is formatted with Strings.fi() between two
                // fixed texts.
                string reclaimed = ReclaimedBytes >= 0 ? Strings.BeH() + ReclaimedBytes.ToString(Strings.fi()) + Strings.Beh() : Strings.DefaultText();
                Window.ShowToast(Strings.aah() + StartupScanner.FormatBytes(FreedBytes) + Strings.BeI() + reclaimed + Strings.Hu(), false);
            }
        }

        private sealed class TweakBatchRunner
        {
            public string Category;
            public List<ComponentStatus> Tweaks;
            public MainWindow Window;

            /// <summary>
            /// Predicate that accepts tweaks which are detected, in Category, visible and not yet
            /// ready; a tweak already ready is never accepted.
            /// </summary>
            public bool MatchesCategory(ComponentStatus tweak)
            {
                return tweak.IsDetected && tweak.Category == Category && tweak.IsVisible && !tweak.IsReady;
            }

            /// <summary>
            /// Runs on a thread-pool thread over the Tweaks list as given, each tweak in its own
            /// try. A throwing tweak is counted as failed and the loop continues.
            /// </summary>
            public void RunBatch(object state)
            {
                TweakBatchResult result = new TweakBatchResult();
                result.Runner = this;
                result.SuccessCount = 0;
                result.FailCount = 0;
                foreach (ComponentStatus tweak in Tweaks)
                {
                    try
                    {
                        // Success is judged after Refresh, not by onInstall returning. A tweak
                        // counts as applied only if it reports IsReady afterwards; otherwise it
                        // counts as failed even without an exception.
                        tweak.onInstall();
                        tweak.Refresh();
                        if (tweak.IsReady)
                        {
                            result.SuccessCount++;
                            // A tweak that needs a restart sets rebootNeeded from the worker
                            // thread and records its name as a pending reboot at once, one name
                            // per call.
                            if (tweak.NeedsRestart)
                            {
                                Window.rebootNeeded = true;
                                SettingsStore.MarkPendingReboot(new string[] { tweak.Name });
                            }
                            Logger.Write(Strings.Bei() + Category + Strings.BeJ() + tweak.Description);
                        }
                        else
                        {
                            result.FailCount++;
                            Logger.Write(Strings.Bei() + Category + Strings.Bej() + tweak.Description);
                        }
                    }
                    catch (Exception ex)
                    {
                        result.FailCount++;
                        Logger.Write(Strings.aPB() + tweak.Description + Strings.aAS() + ex.Message);
                    }
                }
                // For the category equal to Strings.ss(), the batch also turns on three boost
                // options after the loop, whatever the tweaks' results.
                if (Category == Strings.ss())
                {
                    Window.boost.AutoBoostOnGame = true;
                    Window.boost.LockTimer = true;
                    Window.boost.AutoPurgeStandby = true;
                }
                result.Summary = BenchmarkStore.GetActivePowerPlan();
                Window.Dispatcher.BeginInvoke(new Action(result.ShowBatchResult));
            }

            private sealed class TweakBatchResult
            {
                public TweakBatchRunner Runner;
                public int SuccessCount;
                public int FailCount;
                public Tuple<string, string> Summary;

                /// <summary>
                /// Any success marks a reboot as needed. The failed-count part appears only when
                /// FailCount is above zero, and the toast is flagged only when every tweak failed,
                /// for example 0 successes and 3 failures.
                /// </summary>
                public void ShowBatchResult()
                {
                    MainWindow window = Runner.Window;
                    if (SuccessCount > 0) window.rebootNeeded = true;
                    window.isBusy = false;
                    window.RefreshDashboard(Summary.Item2);
                    window.RefreshTelemetryTick(null, null);
                    if (SuccessCount > 0) SoundPlayer.Play(LogLevel.Success);
                    string failed = FailCount > 0 ? Strings.cP() + FailCount + Strings.BGp() : Strings.DefaultText();
                    window.ShowToast(Strings.arS() + SuccessCount + Strings.go() + Runner.Category + Strings.BGQ() + failed + (window.rebootNeeded ? Strings.BEZ() : Strings.DefaultText()), FailCount > 0 && SuccessCount == 0);
                }
            }
        }

        private sealed class ConfigLoadApplier
        {
            public int ItemCount;
            public List<StartupEntry> StartupItems;
            public List<ConfigEntry> BloatItems;
            public List<UpdateOptions> GameConfigs;
            public MainWindow Window;

            /// <summary>
            /// Runs on the UI thread after loading. It swaps in the new startup, bloat and
            /// game-config lists and refreshes the dashboard with a null summary.
            /// </summary>
            public void ApplyLoadedConfig()
            {
                Window.startupItems = StartupItems;
                Window.bloatItems = BloatItems;
                Window.proGameConfigs = GameConfigs;
                // A load resets rebootNeeded to false, clearing any flag set by earlier jobs in
                // this session.
                Window.rebootNeeded = false;
                Window.isBusy = false;
                Window.FadeOutLoading();
                Window.RefreshDashboard(null);
                Logger.Write(Strings.BeK() + ItemCount + Strings.Bek());
                SoundPlayer.Play(LogLevel.Success);
                Window.ShowToast(Strings.BeL(), false);
            }
        }

        private sealed class ReportWriter
        {
            public string FilePath;
            public SystemProfile Info;
            public List<ComponentStatus> Tweaks;
            public string Notes;
            public bool IncludeDetails;
            public double MinValue;
            public double MaxValue;
            public double Scale;
            public TuningSnapshot Theme;
            public MainWindow Window;
            public Reading Settings;
            public string Label;

            /// <summary>
            /// Runs on a worker thread and queues the payload and snapshot under FilePath. Any
            /// exception is swallowed, and the finally block clears Window.localLiveWriting on
            /// every path, so the flag is never left set after this job.
            /// </summary>
            public void WriteReport(object state)
            {
                try
                {
                    CloudPayloadBuilder payload = CloudPayloadBuilder.Build(Info, Tweaks, Notes);
                    ActivationFilter snapshot = Window.BuildSnapshot(Settings, Label, IncludeDetails, MinValue, MaxValue, Scale, Theme);
                    LicenseManager.QueueReport(FilePath, payload, snapshot);
                }
                catch { }
                finally
                {
                    Window.localLiveWriting = false;
                }
            }
        }

        private sealed class ReportPublisher
        {
            public string FilePath;
            public CloudPayloadBuilder Summary;
            public Reading Settings;
            public string Label;
            public SessionReport Filter;
            public bool IncludeDetails;
            public double MinValue;
            public double MaxValue;
            public double Scale;
            public TuningSnapshot Theme;
            public HistoryEntry Exclusions;
            public bool IncludeExclusions;
            public MainWindow Window;

            /// <summary>
            /// Runs on a worker thread and queues the report before the license request. Activity
            /// comes from Filter when set and is loaded otherwise. History is loaded only when
            /// IncludeExclusions is true and passed as null otherwise. The final false differs from
            /// the true that CheckLicense passes.
            /// </summary>
            public void PublishReport(object state)
            {
                RevocationHandler handler = new RevocationHandler();
                handler.Publisher = this;
                ActivationFilter snapshot = Window.BuildSnapshot(Settings, Label, IncludeDetails, MinValue, MaxValue, Scale, Theme);
                LicenseManager.QueueReport(FilePath, Summary, snapshot);
                ActivitySummary activity = Filter != null ? ActivitySummary.FromActivity(Filter) : ActivitySummary.Load();
                List<HistoryEntry> history = IncludeExclusions ? HistoryEntry.Load() : null;
                handler.LicenseResult = LicenseManager.RequestLicense(FilePath, Summary, snapshot, activity, Exclusions, history, false);

                // A response with a non-empty Note shows a broadcast on the UI thread, with
                // Reference as the message, Note as the title and Detail as the detail. This does
                // not depend on validity, so an invalid response can both show the broadcast and
                // start revocation.
                if (handler.LicenseResult.Responded && !string.IsNullOrEmpty(handler.LicenseResult.Note))
                {
                    StatusNotifier notifier = new StatusNotifier();
                    notifier.Handler = handler;
                    notifier.Publisher = this;
                    notifier.Message = handler.LicenseResult.Reference;
                    notifier.Title = handler.LicenseResult.Note;
                    notifier.Detail = handler.LicenseResult.Detail;
                    Window.Dispatcher.BeginInvoke(new Action(notifier.NotifyStatus));
                }
                // No response leaves everything as it is. Only a response that is not Valid posts
                // BeginRevocation, for example Responded true with Valid false.
                if (!handler.LicenseResult.Responded || handler.LicenseResult.Valid) return;
                Window.Dispatcher.BeginInvoke(new Action(handler.BeginRevocation));
            }

            private sealed class RevocationHandler
            {
                public ReportPublisher Publisher;
                public global::App.Data.LicenseCheckResult LicenseResult;

                /// <summary>
                /// Runs on the UI thread. revocationInProgress makes the sequence run once, so a
                /// second invalid response returns at once. The heartbeat and membership-sync
                /// timers are stopped when present. Boost is switched off and saved inside an empty
                /// catch, so a failure there does not stop the rest.
                /// </summary>
                public void BeginRevocation()
                {
                    RevocationWorker worker = new RevocationWorker();
                    worker.Handler = this;
                    worker.Publisher = Publisher;
                    MainWindow window = Publisher.Window;
                    if (window.revocationInProgress) return;
                    window.revocationInProgress = true;
                    if (window.licenseHeartbeatTimer != null) window.licenseHeartbeatTimer.Stop();
                    if (window.membershipSyncTimer != null) window.membershipSyncTimer.Stop();
                    try
                    {
                        window.boost.ManualBoost = false;
                        window.boost.AutoBoostOnGame = false;
                        window.boost.SetActive(false);
                        window.boost.Save();
                    }
                    catch { }
                    // The window is marked busy and the loading overlay shows a status text before
                    // the session call is queued with the current system profile.
                    window.isBusy = true;
                    window.LoadingOverlay.Visibility = Visibility.Visible;
                    window.LoadingSubText.Text = Strings.BGq();
                    worker.Info = window.systemInfo;
                    ThreadPool.QueueUserWorkItem(worker.RunRevocationWork);
                }

                private sealed class RevocationWorker
                {
                    public RevocationHandler Handler;
                    public ReportPublisher Publisher;
                    public SystemProfile Info;

                    /// <summary>
                    /// Runs on a worker thread. It passes the license result's Message, the tweak
                    /// list and the profile to StartSession, and the returned integer is later
                    /// shown as an error code.
                    /// </summary>
                    public void RunRevocationWork(object state)
                    {
                        RevocationMessage message = new RevocationMessage();
                        message.Worker = this;
                        message.Handler = Handler;
                        message.Publisher = Publisher;
                        message.ErrorCode = LicenseManager.StartSession(Handler.LicenseResult.Message, Publisher.Window.tweaks, Info);
                        Publisher.Window.Dispatcher.BeginInvoke(new Action(message.ShowRevocationError));
                    }

                    private sealed class RevocationMessage
                    {
                        public RevocationWorker Worker;
                        public RevocationHandler Handler;
                        public ReportPublisher Publisher;
                        public int ErrorCode;

                        /// <summary>
                        /// Runs on the UI thread. It fades the overlay, plays the error sound and
                        /// shows a blocking message box whose reason is the license Message, or
                        /// Strings.f() when that is empty, followed by the code. The window is
                        /// closed after the box is dismissed.
                        /// </summary>
                        public void ShowRevocationError()
                        {
                            MainWindow window = Publisher.Window;
                            window.FadeOutLoading();
                            SoundPlayer.Play(LogLevel.Error);
                            string reason = string.IsNullOrEmpty(Handler.LicenseResult.Message) ? Strings.f() : Handler.LicenseResult.Message;
                            MessageBox.Show(reason + Strings.i() + ErrorCode + Strings.J(), Strings.j(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            window.Close();
                        }
                    }
                }
            }

            /// <summary>
            /// Carries the three broadcast texts to the UI thread, where NotifyStatus passes them
            /// unchanged to ShowBroadcast.
            /// </summary>
            private sealed class StatusNotifier
            {
                public RevocationHandler Handler;
                public ReportPublisher Publisher;
                public string Message;
                public string Title;
                public string Detail;

                public void NotifyStatus()
                {
                    Publisher.Window.ShowBroadcast(Message, Title, Detail);
                }
            }
        }

        private sealed class LicenseRevocationHandler
        {
            public string LicenseKey;
            public MainWindow Window;

            /// <summary>
            /// Runs on a worker thread. It requests a license for LicenseKey with no payload,
            /// snapshot, activity, exclusions or history, and passes true as the last argument.
            /// </summary>
            public void CheckLicense(object state)
            {
                LicenseCheck check = new LicenseCheck();
                check.Handler = this;
                check.LicenseResult = LicenseManager.RequestLicense(LicenseKey, null, null, null, null, null, true);
                // A request with no response is ignored, so an unreachable check never revokes;
                // only Responded with Valid false continues.
                if (!check.LicenseResult.Responded || check.LicenseResult.Valid) return;
                Window.Dispatcher.BeginInvoke(new Action(check.BeginRevocation));
            }

            private sealed class LicenseCheck
            {
                public LicenseRevocationHandler Handler;
                public global::App.Data.LicenseCheckResult LicenseResult;

                /// <summary>
                /// Same sequence as the publisher's revocation: it is guarded by
                /// revocationInProgress, the timers are stopped, boost is switched off and saved,
                /// the overlay is shown, and the session call is queued.
                /// </summary>
                public void BeginRevocation()
                {
                    LicenseRevocationWorker worker = new LicenseRevocationWorker();
                    worker.Check = this;
                    worker.Handler = Handler;
                    MainWindow window = Handler.Window;
                    if (window.revocationInProgress) return;
                    window.revocationInProgress = true;
                    if (window.licenseHeartbeatTimer != null) window.licenseHeartbeatTimer.Stop();
                    if (window.membershipSyncTimer != null) window.membershipSyncTimer.Stop();
                    try
                    {
                        window.boost.ManualBoost = false;
                        window.boost.AutoBoostOnGame = false;
                        window.boost.SetActive(false);
                        window.boost.Save();
                    }
                    catch { }
                    window.isBusy = true;
                    window.LoadingOverlay.Visibility = Visibility.Visible;
                    window.LoadingSubText.Text = Strings.BGq();
                    worker.Info = window.systemInfo;
                    ThreadPool.QueueUserWorkItem(worker.RunRevocationWork);
                }

                private sealed class LicenseRevocationWorker
                {
                    public LicenseCheck Check;
                    public LicenseRevocationHandler Handler;
                    public SystemProfile Info;

                    /// <summary>
                    /// Same as the publisher path, but it uses this check's Message; the code it
                    /// returns is shown before the window closes.
                    /// </summary>
                    public void RunRevocationWork(object state)
                    {
                        LicenseRevocationMessage message = new LicenseRevocationMessage();
                        message.Worker = this;
                        message.Check = Check;
                        message.Handler = Handler;
                        message.ErrorCode = LicenseManager.StartSession(Check.LicenseResult.Message, Handler.Window.tweaks, Info);
                        Handler.Window.Dispatcher.BeginInvoke(new Action(message.ShowRevocationError));
                    }

                    private sealed class LicenseRevocationMessage
                    {
                        public LicenseRevocationWorker Worker;
                        public LicenseCheck Check;
                        public LicenseRevocationHandler Handler;
                        public int ErrorCode;

                        /// <summary>
                        /// The reason falls back to Strings.f() when Message is empty. Closing the
                        /// window after the box is dismissed ends this window, as on the publisher
                        /// path.
                        /// </summary>
                        public void ShowRevocationError()
                        {
                            MainWindow window = Handler.Window;
                            window.FadeOutLoading();
                            SoundPlayer.Play(LogLevel.Error);
                            string reason = string.IsNullOrEmpty(Check.LicenseResult.Message) ? Strings.f() : Check.LicenseResult.Message;
                            MessageBox.Show(reason + Strings.i() + ErrorCode + Strings.J(), Strings.j(), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            window.Close();
                        }
                    }
                }
            }
        }

        private sealed class EnabledSetter
        {
            public bool Enabled;

            /// <summary>
            /// Settings callback that copies Enabled into RunAtStartup of the AppSettings it is
            /// given.
            /// </summary>
            public void ApplyEnabled(AppSettings settings)
            {
                settings.RunAtStartup = Enabled;
            }
        }

        private sealed class MemoryPurgeNotice
        {
            public long Bytes;
            public MainWindow Window;

            /// <summary>
            /// Refreshes telemetry, then reports Bytes. Zero or more gives a normal toast with the
            /// number formatted by Strings.fi(); a negative value gives the flagged message with no
            /// number.
            /// </summary>
            public void ShowNotice()
            {
                Window.RefreshTelemetryTick(null, null);
                if (Bytes >= 0)
                {
                    Window.ShowToast(Strings.Bel() + Bytes.ToString(Strings.fi()) + Strings.BeM(), false);
                    return;
                }
                Window.ShowToast(Strings.Bem(), true);
            }
        }

        private sealed class FileMatcher
        {
            public OpenFileDialog Dialog;

            public bool MatchesSelectedFile(global::App.Data.ScanResult result)
            {
                // Predicate over scan results. It matches the entry whose FilePath equals the
                // dialog's FileName with ordinal comparison ignoring case, so paths that differ
                // only in letter case still match.
                return string.Equals(result.FilePath, Dialog.FileName, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class ScanLogger
        {
            public string Path;
            public MainWindow Window;

            public void LogResult()
            {
                // matched needs both tests, each ignoring case: Path contains Strings.acZ() and
                // does not contain Strings.BeN(), so a path holding both is not matched. The path
                // is logged either way, and only the toast text depends on matched.
                bool matched = Path.IndexOf(Strings.acZ(), StringComparison.OrdinalIgnoreCase) >= 0 && Path.IndexOf(Strings.BeN(), StringComparison.OrdinalIgnoreCase) < 0;
                Logger.Write(Strings.Ben() + Path);
                Window.ShowToast(matched ? Strings.Beo() : Strings.BeO(), false);
            }
        }

        private sealed partial class BiosFixCompletion
        {
            public BiosFixResult Options;
            public SystemProfile Profile;
            public List<HardwareAlert> Items;
            public MainWindow Window;
        }
    }
}
