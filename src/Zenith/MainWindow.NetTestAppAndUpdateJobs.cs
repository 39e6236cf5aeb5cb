/*
 * Small closure classes for MainWindow. Each captures the values that a job method (taking an
 * object state) or a row event handler needs. That lets the network test, tweak batches, app
 * uninstall, update scan and install, benchmark finish and single-tweak runs work as plain methods
 * and then post their results through Owner.Dispatcher.BeginInvoke. Most window state is written
 * by the queued completion objects. They clear the busy flags (isBusy, updateBusy,
 * appUninstallBusy, netTestRunning), refresh lists and the dashboard, play a sound and show a
 * toast. Progress callbacks post one small object per report, which copies the text and percent
 * into the progress controls. The rest are per-row handlers for checkboxes, hover and clicks, plus
 * a search predicate and a row styler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Acceleration;
using App.Data;
using Resources2;

namespace Zenith
{
    public partial class MainWindow : Window
    {
        private sealed partial class NetTestRunner
        {
            /// <summary>
            /// Runs the measurement synchronously with NetTester.Run, passing ShowNetTestStatus as
            /// the status callback, then posts the finished snapshot to the dispatcher. The
            /// window's test fields are written only in CompleteNetTest, not here.
            /// </summary>
            public void RunNetTest(object state)
            {
                // The completion captures this runner so the queued callback can reach Owner
                // through Parent.
                var completion = new NetTestCompletion();
                completion.Parent = this;
                completion.Result = NetTester.Run(Config, NetTestTweaks, ShowNetTestStatus);
                Owner.Dispatcher.BeginInvoke(new Action(completion.CompleteNetTest));
            }

            /// <summary>
            /// Status callback invoked by NetTester.Run. It logs right away on the calling thread,
            /// then queues a NetTestStatusUpdate carrying the text. Each call creates its own
            /// object, so quick successive statuses never share or overwrite one another's captured
            /// text.
            /// </summary>
            private void ShowNetTestStatus(string status)
            {
                Logger.Write(status);
                var update = new NetTestStatusUpdate();
                update.Parent = this;
                update.Status = status;
                Owner.Dispatcher.BeginInvoke(new Action(update.ApplyNetTestStatus));
            }

            /// <summary>
            /// Holds the runner and the snapshot returned by NetTester.Run. CompleteNetTest runs on
            /// the dispatcher and is where a finished test updates the window.
            /// </summary>
            private sealed class NetTestCompletion
            {
                public NetTestRunner Parent;
                public TuningSnapshot Result;

                public void CompleteNetTest()
                {
                    // prevNetTest only advances when the outgoing lastNetTest exists and had no
                    // error, so it holds the most recent earlier run without an error. Example:
                    // runs A ok, B ok, C error, then D. After B, prev is A; after C, prev is B;
                    // after D, prev stays B because C had an error.
                    if (Parent.Owner.lastNetTest != null && string.IsNullOrEmpty(Parent.Owner.lastNetTest.Error))
                    {
                        Parent.Owner.prevNetTest = Parent.Owner.lastNetTest;
                    }
                    // Stored even when Result.Error is set, so a failed run still replaces
                    // lastNetTest and is also passed to SaveNetSnapshot below.
                    Parent.Owner.lastNetTest = Result;
                    // The running flag and the status text are cleared before the list rebuild
                    // below, so the redraw no longer sees the test as in progress.
                    Parent.Owner.netTestRunning = false;
                    Parent.Owner.netTestStatus = Strings.DefaultText();
                    // Adds one history entry per run. It is Success with the
                    // applied-recommendations text when Error is empty, otherwise Failed with the
                    // error text. Save follows immediately so the entry persists.
                    ActivityHistory.Add(new ActivityEntry(CardTexts.Networking + " - " + CardTexts.NetTestTitle, string.IsNullOrEmpty(Result.Error) ? ActivityStatus.Success : ActivityStatus.Failed, string.IsNullOrEmpty(Result.Error) ? CardTexts.NetRecommendationsApplied : Result.Error)); ActivityHistory.Save();
                    Parent.Owner.AddLog("i", CardTexts.NetTestCompletedLog);
                    Parent.Owner.SaveNetSnapshot(Result);
                    // The tweak list is rebuilt only when the network category is the active one.
                    if (Parent.Owner.activeCategory == Strings.NetworkCategory())
                    {
                        Parent.Owner.RebuildTweaksList();
                    }
                    // Success path: success sound, then a toast with latency, jitter and loss
                    // formatted with Strings.DecimalFormat() plus the grade, then a cloud push.
                    // The return keeps the error toast below for failed runs only, and those play
                    // no sound.
                    if (string.IsNullOrEmpty(Result.Error))
                    {
                        SoundPlayer.Play(LogLevel.Success);
                        Parent.Owner.ShowToast(string.Concat(new string[] {
                            Strings.NetLatencyLabel(), Result.Latency.ToString(Strings.DecimalFormat()),
                            Strings.NetJitterLabel(), Result.Jitter.ToString(Strings.DecimalFormat()),
                            Strings.NetLossLabel(), Result.LossPercent.ToString(Strings.DecimalFormat()),
                            Strings.NetGradeLabel(), Result.Grade, Strings.Suffix() }), false);
                        Parent.Owner.PushCloudData(true, null);
                        return;
                    }
                    Parent.Owner.ShowToast(Result.Error, true);
                }
            }

            /// <summary>
            /// Posted once per status message. It stores the text in netTestStatus even when
            /// another category is showing, and redraws the list only when the network category is
            /// active.
            /// </summary>
            private sealed class NetTestStatusUpdate
            {
                public NetTestRunner Parent;
                public string Status;

                public void ApplyNetTestStatus()
                {
                    Parent.Owner.netTestStatus = Status;
                    if (Parent.Owner.activeCategory == Strings.NetworkCategory())
                    {
                        Parent.Owner.RebuildTweaksList();
                    }
                }
            }
        }

        // The end of a batch of network recommendations (ConfirmAndApplyTweaks applies them through the catalogue, with undo):
        // fresh states, the applied tweaks struck off the test's recommendations, the dashboard and a toast.
        private sealed class TweakApplier
        {
            /// <summary>
            /// Number of tweaks applied by the caller. It is only copied into the completion's
            /// toast, never recounted here.
            /// </summary>
            public int AppliedCount;
            public MainWindow Owner;
            /// <summary>
            /// Names set by the caller for this batch; read by IsNamedTweakEnabled.
            /// </summary>
            public List<string> TweakNames;

            /// <summary>
            /// True only for a tweak whose name is in TweakNames and which is detected but not yet
            /// ready. A ready tweak, or one that is not detected, returns false.
            /// </summary>
            public bool IsNamedTweakEnabled(ComponentStatus tweak)
            {
                return TweakNames.Contains(tweak.Name) && tweak.IsDetected && !tweak.IsReady;
            }

            /// <summary>
            /// Drops SystemTweaks' cached state and calls Refresh on every tweak, so the IsReady
            /// values read next come from this refresh. Only then are the network-test
            /// recommendations pruned, and the UI work is posted last.
            /// </summary>
            public void ApplyTweaks(object state)
            {
                var completion = new TweakApplyCompletion();
                completion.Parent = this;
                completion.AppliedCount = AppliedCount;
                // The reset comes before the Refresh loop, the same order RunUpdateScan uses after
                // installing updates.
                SystemTweaks.ResetCachedState();
                foreach (ComponentStatus tweak in Owner.tweaks)
                {
                    tweak.Refresh();
                }
                if (Owner.lastNetTest != null)
                {
                    // RemoveAll drops every recommended name for which some tweak of that name is
                    // now ready. Example: recommendations [A, B, C], where A and C refreshed as
                    // ready, leaves [B].
                    Owner.lastNetTest.RecommendedTweaks.RemoveAll(HasEnabledTweakName);
                    // When nothing is left to recommend, the verdict is replaced with
                    // Strings.NetTargetsHardened(). A non-empty list keeps whatever verdict the
                    // test produced.
                    if (Owner.lastNetTest.RecommendedTweaks.Count == 0)
                    {
                        Owner.lastNetTest.Verdict = Strings.NetTargetsHardened();
                    }
                }
                Owner.Dispatcher.BeginInvoke(new Action(completion.ApplyResult));
            }

            /// <summary>
            /// Predicate for RemoveAll. It builds a matcher for one recommendation name and asks
            /// whether any tweak in Owner.tweaks matches it. With an empty tweak list nothing
            /// matches, so no recommendation is removed.
            /// </summary>
            private bool HasEnabledTweakName(string name)
            {
                var matcher = new TweakNameMatcher();
                matcher.Parent = this;
                matcher.TweakName = name;
                return Owner.tweaks.Any(matcher.MatchesEnabledTweak);
            }

            /// <summary>
            /// Runs on the dispatcher after the refresh. It clears isBusy, fades out the loading
            /// overlay, redraws the dashboard and toasts the count carried over from AppliedCount.
            /// </summary>
            private sealed class TweakApplyCompletion
            {
                public TweakApplier Parent;
                public int AppliedCount;

                public void ApplyResult()
                {
                    Parent.Owner.isBusy = false;
                    Parent.Owner.FadeOutLoading();
                    Parent.Owner.RefreshDashboard(null);
                    SoundPlayer.Play(LogLevel.Success);
                    Parent.Owner.ShowToast(string.Concat(Strings.TweaksAppliedPrefix(), AppliedCount, Strings.TweaksAppliedSuffix()), false);
                }
            }

            private sealed class TweakNameMatcher
            {
                public TweakApplier Parent;
                public string TweakName;

                /// <summary>
                /// Requires exact, case-sensitive name equality plus IsReady. A tweak of that name
                /// that is detected but not ready does not match.
                /// </summary>
                public bool MatchesEnabledTweak(ComponentStatus tweak)
                {
                    return tweak.Name == TweakName && tweak.IsReady;
                }
            }
        }

        /// <summary>
        /// Binds one bloat entry to the checkbox in its row.
        /// </summary>
        private sealed class BloatItemRow
        {
            public ConfigEntry Item;
            public CheckBox Toggle;

            public void OnToggleChanged(object sender, RoutedEventArgs e)
            {
                // Comparing with true maps both an unchecked and an indeterminate (null) box to
                // false, so IsEnabled becomes true only on a definite check.
                Item.IsEnabled = Toggle.IsChecked == true;
            }
        }

        /// <summary>
        /// Predicate for filtering installed apps. It does a case-insensitive ordinal substring
        /// search over Name, then Version, then RemovalRating, and a null field is skipped rather
        /// than compared.
        /// </summary>
        private sealed class AppSearchFilter
        {
            public string SearchText;

            /// <summary>
            /// SearchText must be non-null, because IndexOf throws on a null value. An empty
            /// SearchText matches any app with at least one non-null field, since IndexOf of an
            /// empty string returns 0. Example: "2.1" matches Version "12.1.0" at index 1.
            /// </summary>
            public bool MatchesSearch(ReportInfo app)
            {
                if (app.Name != null && app.Name.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
                if (app.Version != null && app.Version.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
                return app.RemovalRating != null && app.RemovalRating.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        /// <summary>
        /// Recolours one app row from App.IsSelected, then asks the window to update the
        /// deep-uninstall button so it follows every selection change.
        /// </summary>
        private sealed class AppRowStyler
        {
            public ReportInfo App;
            public Border Row;
            public MainWindow Owner;

            public void ApplyRowStyle()
            {
                // Selected rows use the HiddenBorderColor and HiddenBackgroundColor strings,
                // unselected rows the Normal ones. New brushes are created on every call.
                Row.BorderBrush = App.IsSelected ? MainWindow.CreateBrush(Strings.HiddenBorderColor()) : MainWindow.CreateBrush(Strings.NormalBorderColor());
                Row.Background = App.IsSelected ? MainWindow.CreateBrush(Strings.HiddenBackgroundColor()) : MainWindow.CreateBrush(Strings.NormalBackgroundColor());
                Owner.UpdateDeepUninstallButton();
            }
        }

        /// <summary>
        /// Handlers for one app row. A click on the checkbox, or on the rest of the row, sets
        /// App.IsSelected and then invokes Changed.
        /// </summary>
        private sealed class AppCheckBoxHandler
        {
            public AppRowStyler Styler;
            public CheckBox Toggle;
            public Action Changed;

            public void OnCheckChanged(object sender, RoutedEventArgs e)
            {
                // Marking the routed event handled stops it from bubbling further up the element
                // tree.
                e.Handled = true;
                Styler.App.IsSelected = Toggle.IsChecked == true;
                Changed();
            }

            /// <summary>
            /// A click on the row body toggles the selection, but it is ignored entirely while
            /// appUninstallBusy is set.
            /// </summary>
            public void OnRowMouseDown(object sender, MouseButtonEventArgs e)
            {
                if (Styler.Owner.appUninstallBusy)
                {
                    return;
                }
                // Walks up from the element actually clicked. If a CheckBox is among its
                // ancestors, the click belongs to that checkbox and its own handler sets the
                // state, so returning here avoids toggling a second time.
                DependencyObject current = e.OriginalSource as DependencyObject;
                while (current != null)
                {
                    if (current is CheckBox)
                    {
                        return;
                    }
                    // Visual elements are walked with VisualTreeHelper and anything else, such as
                    // text content elements, with LogicalTreeHelper, because
                    // VisualTreeHelper.GetParent accepts only visuals.
                    current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
                }
                // Flips the model first, then mirrors it onto the checkbox and plays the on or off
                // sound matching the new state.
                Styler.App.IsSelected = !Styler.App.IsSelected;
                Toggle.IsChecked = Styler.App.IsSelected;
                SoundPlayer.Play(Styler.App.IsSelected ? LogLevel.ToggleOn : LogLevel.ToggleOff);
                Changed();
            }
        }

        /// <summary>
        /// Posted with a freshly scanned app list. It stores the list, re-enables the rescan button
        /// if it exists, repopulates the view and toasts how many apps are not flagged
        /// NeedsManualReview.
        /// </summary>
        private sealed class AppListRefresher
        {
            public List<ReportInfo> Apps;
            public MainWindow Owner;
            /// <summary>
            /// Created once, on first use, and then shared by every instance, since IsRemovableApp
            /// is static.
            /// </summary>
            private static Func<ReportInfo, bool> removableFilter;

            public void RefreshApps()
            {
                Owner.installedApps = Apps;
                if (Owner.BtnRescanApps != null)
                {
                    Owner.BtnRescanApps.IsEnabled = true;
                }
                Owner.PopulateInstalledApps();
                if (removableFilter == null)
                {
                    removableFilter = IsRemovableApp;
                }
                // Counts over the list just stored, so an empty scan toasts a count of 0.
                Owner.ShowToast(string.Concat(Strings.CountPrefix(), Owner.installedApps.Count(removableFilter), Strings.AppsCountSuffix()), false);
            }

            private static bool IsRemovableApp(ReportInfo app)
            {
                return !app.NeedsManualReview;
            }
        }

        /// <summary>
        /// Captures the apps chosen for removal. RunAppUninstall does the work and posts exactly
        /// one completion.
        /// </summary>
        private sealed class AppUninstallContext
        {
            public List<ReportInfo> Apps;
            public MainWindow Owner;

            /// <summary>
            /// The completion is pre-filled with the window's current lists and an empty
            /// MetricsSnapshot. If a call in the try throws, every field not yet replaced keeps its
            /// earlier value. Fields change one by one in call order: if GetInstalledApps throws,
            /// Result is already the new snapshot but all four lists are still the old ones.
            /// </summary>
            public void RunAppUninstall(object state)
            {
                var completion = new AppUninstallCompletion();
                completion.Parent = this;
                completion.Result = new MetricsSnapshot();
                completion.InstalledApps = Owner.installedApps;
                completion.StartupItems = Owner.startupItems;
                completion.CleanTargets = Owner.cleanTargets;
                completion.BloatItems = Owner.bloatItems;
                completion.ErrorMessage = null;
                try
                {
                    // Progress goes through ReportUninstallProgress, which posts each update
                    // separately.
                    completion.Result = UninstallCleaner.UninstallAll(Apps, ReportUninstallProgress);
                    // After removal, installed apps, startup entries, cleanup targets and bloat
                    // items are each rescanned in turn, so every list the completion writes back
                    // comes from after the uninstall.
                    completion.InstalledApps = UninstallCleaner.GetInstalledApps();
                    completion.StartupItems = StartupScanner.CollectEntries();
                    completion.CleanTargets = StartupScanner.GetCleanupTargets();
                    completion.BloatItems = BloatRemover.LoadItems();
                }
                catch (Exception ex)
                {
                    // Only the message is kept. Its being non-null is what sends the completion
                    // down the error path.
                    completion.ErrorMessage = ex.Message;
                    Logger.Write(string.Concat(Strings.AppsUninstallErrorLog(), ex.Message));
                }
                Owner.Dispatcher.BeginInvoke(new Action(completion.CompleteAppUninstall));
            }

            /// <summary>
            /// Progress callback that posts the text and percent. The target controls are
            /// null-checked when the post runs, not here.
            /// </summary>
            private void ReportUninstallProgress(string text, int percent)
            {
                var progress = new AppUninstallProgress();
                progress.Parent = this;
                progress.Text = text;
                progress.Percent = percent;
                Owner.Dispatcher.BeginInvoke(new Action(progress.ShowUninstallProgress));
            }

            private sealed class AppUninstallCompletion
            {
                public AppUninstallContext Parent;
                public MetricsSnapshot Result;
                public List<ReportInfo> InstalledApps;
                public List<StartupEntry> StartupItems;
                public List<CleanupTarget> CleanTargets;
                public List<ConfigEntry> BloatItems;
                public string ErrorMessage;

                /// <summary>
                /// Clears appUninstallBusy, writes all four lists back, and re-enables the rescan
                /// button and hides the progress panel, each only if that control exists. It then
                /// redraws the dashboard before choosing the toast.
                /// </summary>
                public void CompleteAppUninstall()
                {
                    Parent.Owner.appUninstallBusy = false;
                    Parent.Owner.installedApps = InstalledApps;
                    Parent.Owner.startupItems = StartupItems;
                    Parent.Owner.cleanTargets = CleanTargets;
                    Parent.Owner.bloatItems = BloatItems;
                    if (Parent.Owner.BtnRescanApps != null)
                    {
                        Parent.Owner.BtnRescanApps.IsEnabled = true;
                    }
                    if (Parent.Owner.AppUninstallProgressPanel != null)
                    {
                        Parent.Owner.AppUninstallProgressPanel.Visibility = Visibility.Collapsed;
                    }
                    Parent.Owner.RefreshDashboard(null);
                    // On error the summary is skipped: error sound, then an error toast with the
                    // exception message.
                    if (ErrorMessage != null)
                    {
                        SoundPlayer.Play(LogLevel.Error);
                        Parent.Owner.ShowToast(string.Concat(Strings.AppsUninstallErrorPrefix(), ErrorMessage), true);
                        return;
                    }
                    // The success sound needs at least one removed app. Zero removals play the
                    // error sound even when no exception occurred.
                    SoundPlayer.Play(Result.AppsRemoved > 0 ? LogLevel.Success : LogLevel.Error);
                    // The freed-space and leftover-key fragments appear only when their counts are
                    // positive; otherwise each becomes Strings.DefaultText().
                    string freedText = Result.BytesFreed > 0L ? string.Concat(Strings.AppsFreedPrefix(), StartupScanner.FormatBytes(Result.BytesFreed)) : Strings.DefaultText();
                    string bloatText = Result.LeftoverKeysDeleted > 0 ? string.Concat(Strings.AppsBloatPrefix(), Result.LeftoverKeysDeleted, Strings.AppsBloatSuffix()) : Strings.DefaultText();
                    string message = string.Concat(new object[] {
                        Strings.AppsUninstallDone(), Result.AppsRemoved, Strings.AppsUninstallDoneMid1(), Result.AppsChosen,
                        Strings.AppsUninstallDoneMid2(), Result.AppsFailed, Strings.AppsUninstallDoneMid3(), Result.LeftoverItemsDeleted,
                        Strings.AppsUninstallDoneSuffix(), freedText, Strings.Suffix(), bloatText, Strings.Period() });
                    // The toast is flagged as an error only when no app was removed but leftover
                    // keys were deleted. Zero removals with zero keys gives an unflagged toast.
                    Parent.Owner.ShowToast(message, Result.AppsRemoved == 0 && Result.LeftoverKeysDeleted > 0);
                }
            }

            private sealed class AppUninstallProgress
            {
                public AppUninstallContext Parent;
                public string Text;
                public int Percent;

                public void ShowUninstallProgress()
                {
                    if (Parent.Owner.AppUninstallProgressTxt != null)
                    {
                        Parent.Owner.AppUninstallProgressTxt.Text = Text;
                    }
                    if (Parent.Owner.AppUninstallProgressBar != null)
                    {
                        Parent.Owner.AppUninstallProgressBar.Value = Percent;
                    }
                }
            }
        }

        /// <summary>
        /// Posted after GPU tuning. Item1 is the success flag and Item2 the message, so the toast's
        /// error flag is the negation of Item1.
        /// </summary>
        private sealed class GpuTuningCompletion
        {
            public Tuple<bool, string> Result;
            public MainWindow Owner;

            public void CompleteGpuTuning()
            {
                Owner.isBusy = false;
                if (Owner.BtnSyncGpuTuning != null)
                {
                    Owner.BtnSyncGpuTuning.IsEnabled = true;
                }
                // The GPU status and license panels are refreshed before the sound and toast.
                Owner.RefreshGpuStatus();
                Owner.RefreshLicenseUi();
                SoundPlayer.Play(Result.Item1 ? LogLevel.Success : LogLevel.Error);
                Owner.ShowToast(Result.Item2, !Result.Item1);
            }
        }

        /// <summary>
        /// Applies a driver-install result. It stores the collected SystemProfile, clears
        /// updateBusy, re-enables the install button, hides the progress panel and redraws the
        /// dashboard before the sound and toast.
        /// </summary>
        private sealed class GpuDriverInstallCompletion
        {
            public Tuple<bool, string> Result;
            public SystemProfile SystemInfo;
            public MainWindow Owner;

            public void CompleteGpuDriverInstall()
            {
                Owner.systemInfo = SystemInfo;
                Owner.updateBusy = false;
                // Unlike the app-uninstall completion, these controls are used here without null
                // checks.
                Owner.BtnInstallGpuDriver.IsEnabled = true;
                Owner.UpdateProgressPanel.Visibility = Visibility.Collapsed;
                Owner.RefreshDashboard(null);
                SoundPlayer.Play(Result.Item1 ? LogLevel.Success : LogLevel.Error);
                Owner.ShowToast(Result.Item2, !Result.Item1);
            }
        }

        /// <summary>
        /// One posted progress report for the updates panel. Each report carries its own text and
        /// percent.
        /// </summary>
        private sealed class UpdateProgressReporter
        {
            public string Text;
            public int Percent;
            public MainWindow Owner;

            public void ReportUpdateProgress()
            {
                Owner.UpdateProgressText.Text = Text;
                Owner.UpdateProgressBar.Value = Percent;
            }
        }

        /// <summary>
        /// Settings callback tied to a driver-install completion. It copies
        /// boost.LimitBackgroundHogs into ShowNotifications and sets Enabled. It overwrites
        /// TargetFolder only when Result.Item1 is non-empty, so a null Result or empty Item1 keeps
        /// the stored folder. Only Item1 of Result is read.
        /// </summary>
        private sealed class BoostSettingsApplier
        {
            public GpuDriverInstallCompletion Parent;
            public Tuple<string, string> Result;

            public void ApplyBoostSettings(AppSettings settings)
            {
                settings.ShowNotifications = Parent.Owner.boost.LimitBackgroundHogs;
                settings.Enabled = true;
                if (Result != null && !string.IsNullOrEmpty(Result.Item1))
                {
                    settings.TargetFolder = Result.Item1;
                }
            }
        }

        /// <summary>
        /// Holds the run length in minutes for the finish toast, and routes a benchmark's report to
        /// one of two posted handlers.
        /// </summary>
        private sealed class BenchRunContext
        {
            public int Minutes;
            public MainWindow Owner;

            public void CompleteBenchmark(SessionReport report)
            {
                var completion = new BenchmarkReportCompletion();
                completion.Parent = this;
                completion.Report = report;
                // A null report posts the failure handler instead, and the completion object is
                // not used.
                if (completion.Report == null)
                {
                    Owner.Dispatcher.BeginInvoke(new Action(ShowBenchmarkFailure));
                    return;
                }
                Owner.Dispatcher.BeginInvoke(new Action(completion.FinishBenchmark));
            }

            /// <summary>
            /// Undoes the same UI state as FinishBenchmark (busy flag, starfield pause, badge,
            /// start button). It does not fade out the loading overlay, and it leaves lastReport
            /// unchanged.
            /// </summary>
            private void ShowBenchmarkFailure()
            {
                Owner.isBusy = false;
                if (Owner.ZenithStarfield != null)
                {
                    // The starfield resumes only when starsEnabled is set; otherwise it stays
                    // paused.
                    Owner.ZenithStarfield.SetPaused(!Owner.starsEnabled);
                }
                Owner.BadgeBench.Visibility = Visibility.Collapsed;
                Owner.BtnStart3DBench.IsEnabled = true;
                Owner.ShowToast(Strings.BenchFailed(), false);
            }

            private sealed class BenchmarkReportCompletion
            {
                public BenchRunContext Parent;
                public SessionReport Report;
                /// <summary>
                /// Static delegate, created once on first use and reused by later completions.
                /// </summary>
                private static Action<AppSettings> markReportLoaded;

                public void FinishBenchmark()
                {
                    Parent.Owner.FadeOutLoading();
                    Parent.Owner.isBusy = false;
                    if (Parent.Owner.ZenithStarfield != null)
                    {
                        Parent.Owner.ZenithStarfield.SetPaused(!Parent.Owner.starsEnabled);
                    }
                    Parent.Owner.BadgeBench.Visibility = Visibility.Collapsed;
                    Parent.Owner.BtnStart3DBench.IsEnabled = true;
                    // The report is stored before the settings update and the saves, so
                    // BuildAdvice below reads the new lastReport.
                    Parent.Owner.lastReport = Report;
                    if (markReportLoaded == null)
                    {
                        markReportLoaded = MarkReportLoaded;
                    }
                    // SettingsStore.Update is handed MarkReportLoaded, which sets SkipCheck on the
                    // settings.
                    SettingsStore.Update(markReportLoaded);
                    GpuTuner.SaveCalibration(Report);
                    ActivitySummary.Save(Report);
                    // Advice is built from the new report together with the current system info,
                    // tweaks, boost settings and last network test. This happens before the
                    // report, history and GPU views are refreshed.
                    SessionMonitor.BuildAdvice(Parent.Owner.lastReport, Parent.Owner.systemInfo, Parent.Owner.tweaks, Parent.Owner.boost, Parent.Owner.lastNetTest);
                    Parent.Owner.RefreshReportView();
                    Parent.Owner.RefreshBenchHistory();
                    Parent.Owner.RefreshGpuStatus();
                    // Switches to the bench view and checks its navigation button, then toasts the
                    // minutes and the score.
                    Parent.Owner.ShowBenchView(Strings.BenchViewKey());
                    Parent.Owner.NavBenchmark.IsChecked = true;
                    SoundPlayer.Play(LogLevel.Success);
                    Parent.Owner.ShowToast(string.Concat(new object[] { Parent.Minutes, Strings.BenchDoneMid(), Report.Score, Strings.BenchDoneSuffix() }), false);
                    Parent.Owner.PushCloudData(true, null);
                }

                private static void MarkReportLoaded(AppSettings settings)
                {
                    settings.SkipCheck = true;
                }
            }
        }

        /// <summary>
        /// Mutable box around one ServiceEntry, shared with the toggle handler for that entry's
        /// row.
        /// </summary>
        private sealed class UpdateHolder
        {
            public ServiceEntry Update;
        }

        private sealed class FoundUpdatesToggle
        {
            public UpdateHolder Holder;
            public CheckBox Toggle;
            public MainWindow Owner;
            private static Func<ServiceEntry, bool> installableFilter;

            /// <summary>
            /// Copies the checkbox state into the entry's Enabled flag, then recounts installable
            /// entries across the whole lastUpdateScan so the install button's label and enabled
            /// state match. Example: with three installable entries, unchecking one gives 2 in the
            /// label; unchecking all of them disables the button.
            /// </summary>
            public void OnInstallableToggled(object sender, RoutedEventArgs e)
            {
                Holder.Update.Enabled = Toggle.IsChecked == true;
                if (installableFilter == null)
                {
                    installableFilter = IsInstallable;
                }
                int count = Owner.lastUpdateScan.Entries.Count(installableFilter);
                Owner.BtnInstallFound.Content = string.Concat(Strings.InstallFoundPrefix(), count, Strings.Suffix());
                Owner.BtnInstallFound.IsEnabled = count > 0;
            }

            /// <summary>
            /// An entry is installable when it is enabled, its Status differs from
            /// Strings.HiddenCategory(), and it has either a Payload or a non-empty Command. An
            /// entry with neither is never counted.
            /// </summary>
            internal static bool IsInstallable(ServiceEntry entry)
            {
                return entry.Enabled && entry.Status != Strings.HiddenCategory() && (entry.Payload != null || !string.IsNullOrEmpty(entry.Command));
            }
        }

        /// <summary>
        /// One update run: scan first. When ApplyRequested is set and something was found, it
        /// installs, reapplies ready driver tweaks, refreshes tweak state and posts the install
        /// completion; otherwise it posts the scan-only finish.
        /// </summary>
        private sealed class UpdateScanContext
        {
            public MainWindow Owner;
            public bool ApplyRequested;
            private static Func<ServiceEntry, bool> updateFilter;
            private static Func<ComponentStatus, bool> driverTweakFilter;
            private static Func<ComponentStatus, bool> driverProfileTweakFilter;

            public void RunUpdateScan(object state)
            {
                var scan = new UpdateScanCompletion();
                scan.Parent = this;
                scan.Scan = DriverUpdateManager.ScanForUpdates(ReportScanProgress);
                // The scan result is posted before any install, so the list shows the found
                // entries while installation runs. FoundCount is set afterwards and is read only
                // by FinishScan, which is posted later.
                Owner.Dispatcher.BeginInvoke(new Action(scan.ApplyScanResult));
                if (updateFilter == null)
                {
                    updateFilter = HasUpdateFound;
                }
                // Unlike IsInstallable, HasUpdateFound does not look at Status, so this count can
                // include entries with the hidden status.
                scan.FoundCount = scan.Scan.Entries.Count(updateFilter);
                // Installing needs both the request and at least one found entry. A requested run
                // that finds nothing ends in FinishScan with the no-updates toast.
                if (ApplyRequested && scan.FoundCount > 0)
                {
                    var install = new UpdateInstallCompletion();
                    install.Scan = scan;
                    install.Parent = this;
                    // Every scan entry is passed in, and install progress is posted through
                    // ReportInstallProgress.
                    install.Result = DriverUpdateManager.InstallUpdates(scan.Scan.Entries, ReportInstallProgress);
                    // Collected after installing, so the completion stores a profile taken after
                    // the updates ran.
                    install.SystemInfo = SystemProfile.Collect();
                    // Driver tweaks are reapplied only when at least one update installed and a
                    // main GPU is present in the profile.
                    if (install.Result.Installed > 0 && install.SystemInfo.MainGpu != null)
                    {
                        // Any exception from reapplying the tweaks is caught with nothing done, so
                        // the refresh and the posted completion below still run.
                        try
                        {
                            if (driverTweakFilter == null)
                            {
                                driverTweakFilter = IsDriverTweakEnabled;
                            }
                            bool driverTweak = Owner.tweaks.Any(driverTweakFilter);
                            if (driverProfileTweakFilter == null)
                            {
                                driverProfileTweakFilter = IsDriverProfileTweakEnabled;
                            }
                            bool driverProfileTweak = Owner.tweaks.Any(driverProfileTweakFilter);
                            if (driverTweak)
                            {
                                SystemTweaks.ApplyGpuDriverTweaks(install.SystemInfo);
                            }
                            // The driver-profile settings need the matching tweak to be ready, the
                            // main GPU's IsNvidia flag to be set, and DriverSettings.IsSupported()
                            // to return true.
                            if (driverProfileTweak && install.SystemInfo.MainGpu.IsNvidia && DriverSettings.IsSupported())
                            {
                                DriverSettings.ApplySettings();
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Same reset-then-refresh order as TweakApplier, so the tweak state is re-read
                    // after installation before the completion is posted.
                    SystemTweaks.ResetCachedState();
                    foreach (ComponentStatus tweak in Owner.tweaks)
                    {
                        tweak.Refresh();
                    }
                    Owner.Dispatcher.BeginInvoke(new Action(install.CompleteUpdateInstall));
                    return;
                }
                Owner.Dispatcher.BeginInvoke(new Action(scan.FinishScan));
            }

            private void ReportScanProgress(string text, int percent)
            {
                var progress = new UpdateScanProgress();
                progress.Parent = this;
                progress.Text = text;
                progress.Percent = percent;
                Owner.Dispatcher.BeginInvoke(new Action(progress.ShowScanProgress));
            }

            /// <summary>
            /// An entry counts as found when it is enabled and has a Payload or a non-empty
            /// Command.
            /// </summary>
            private static bool HasUpdateFound(ServiceEntry entry)
            {
                return entry.Enabled && (entry.Payload != null || !string.IsNullOrEmpty(entry.Command));
            }

            private void ReportInstallProgress(string text, int percent)
            {
                var status = new UpdateInstallProgress();
                status.Parent = this;
                status.Text = text;
                status.Percent = percent;
                Owner.Dispatcher.BeginInvoke(new Action(status.ShowInstallProgress));
            }

            /// <summary>
            /// Exact name match against Strings.DriverTweakName(), plus IsReady.
            /// </summary>
            private static bool IsDriverTweakEnabled(ComponentStatus tweak)
            {
                return tweak.Name == Strings.DriverTweakName() && tweak.IsReady;
            }

            private static bool IsDriverProfileTweakEnabled(ComponentStatus tweak)
            {
                return tweak.Name == Strings.DriverProfileTweakName() && tweak.IsReady;
            }

            private sealed class UpdateScanCompletion
            {
                public UpdateScanContext Parent;
                public Acceleration.ScanResult Scan;
                public int FoundCount;

                /// <summary>
                /// Posted mid-run. It stores the scan as lastUpdateScan and redraws the list,
                /// leaving the busy flag and buttons to FinishScan or CompleteUpdateInstall.
                /// </summary>
                public void ApplyScanResult()
                {
                    Parent.Owner.lastUpdateScan = Scan;
                    Parent.Owner.RefreshUpdatesList();
                }

                /// <summary>
                /// Scan-only end: clears updateBusy, re-enables both scan buttons, hides the
                /// progress panel, then toasts the found count or the no-updates text.
                /// </summary>
                public void FinishScan()
                {
                    Parent.Owner.updateBusy = false;
                    Parent.Owner.BtnScanAndUpdate.IsEnabled = true;
                    Parent.Owner.BtnScanOnly.IsEnabled = true;
                    Parent.Owner.UpdateProgressPanel.Visibility = Visibility.Collapsed;
                    Parent.Owner.RefreshUpdatesList();
                    Parent.Owner.ShowToast(FoundCount > 0 ? string.Concat(Strings.CountPrefix(), FoundCount, Strings.UpdatesFoundSuffix()) : Strings.NoUpdatesFound(), false);
                }
            }

            private sealed class UpdateScanProgress
            {
                public UpdateScanContext Parent;
                public string Text;
                public int Percent;

                public void ShowScanProgress()
                {
                    Parent.Owner.UpdateProgressText.Text = Text;
                    Parent.Owner.UpdateProgressBar.Value = Percent;
                }
            }

            private sealed class UpdateInstallCompletion
            {
                public UpdateScanCompletion Scan;
                public UpdateScanContext Parent;
                public Bounds Result;
                public SystemProfile SystemInfo;

                /// <summary>
                /// Install end. rebootNeeded is set when a reboot was reported or anything was
                /// installed, and it is never cleared here, so a flag set earlier still adds the
                /// reboot hint. Example: Installed 2 and Failed 1 gives the installed text with 2,
                /// the failed fragment with 1, and the reboot hint.
                /// </summary>
                public void CompleteUpdateInstall()
                {
                    Parent.Owner.systemInfo = SystemInfo;
                    Parent.Owner.updateBusy = false;
                    Parent.Owner.BtnScanAndUpdate.IsEnabled = true;
                    Parent.Owner.BtnScanOnly.IsEnabled = true;
                    Parent.Owner.UpdateProgressPanel.Visibility = Visibility.Collapsed;
                    if (Result.RebootRequired || Result.Installed > 0)
                    {
                        Parent.Owner.rebootNeeded = true;
                    }
                    Parent.Owner.RefreshDashboard(null);
                    Parent.Owner.ShowToast(string.Concat(new object[] {
                        Strings.UpdatesInstalledPrefix(), Result.Installed, Strings.UpdatesInstalledSuffix(),
                        Result.Failed > 0 ? string.Concat(Strings.UpdatesFailedPrefix(), Result.Failed, Strings.UpdatesFailedSuffix()) : Strings.DefaultText(),
                        Parent.Owner.rebootNeeded ? Strings.RebootRequired() : Strings.DefaultText() }), false);
                }
            }

            private sealed class UpdateInstallProgress
            {
                public UpdateScanContext Parent;
                public string Text;
                public int Percent;

                /// <summary>
                /// Each install report also redraws the updates list, so changes to individual
                /// entries show during installation.
                /// </summary>
                public void ShowInstallProgress()
                {
                    Parent.Owner.UpdateProgressText.Text = Text;
                    Parent.Owner.UpdateProgressBar.Value = Percent;
                    Parent.Owner.RefreshUpdatesList();
                }
            }
        }

        /// <summary>
        /// Install completion for a run that does not come through UpdateScanContext. It makes the
        /// same window updates as CompleteUpdateInstall, but plays the success sound only when at
        /// least one update installed, and no sound otherwise.
        /// </summary>
        private sealed class UpdateInstallWithoutScan
        {
            public Bounds Result;
            public SystemProfile SystemInfo;
            public MainWindow Owner;

            public void CompleteUpdateInstallNoScan()
            {
                Owner.systemInfo = SystemInfo;
                Owner.updateBusy = false;
                Owner.BtnScanAndUpdate.IsEnabled = true;
                Owner.BtnScanOnly.IsEnabled = true;
                Owner.UpdateProgressPanel.Visibility = Visibility.Collapsed;
                if (Result.RebootRequired || Result.Installed > 0)
                {
                    Owner.rebootNeeded = true;
                }
                Owner.RefreshDashboard(null);
                if (Result.Installed > 0)
                {
                    SoundPlayer.Play(LogLevel.Success);
                }
                Owner.ShowToast(string.Concat(new object[] {
                    Strings.UpdatesInstalledPrefix(), Result.Installed, Strings.UpdatesInstalledSuffix(),
                    Result.Failed > 0 ? string.Concat(Strings.UpdatesFailedPrefix(), Result.Failed, Strings.UpdatesFailedSuffix()) : Strings.DefaultText(),
                    Owner.rebootNeeded ? Strings.RebootRequired() : Strings.DefaultText() }), false);
            }
        }

        /// <summary>
        /// Progress poster for such runs, which also redraws the updates list on every report.
        /// </summary>
        private sealed class UpdateStatusReporter
        {
            public string Text;
            public int Percent;
            public MainWindow Owner;

            public void ShowUpdateStatus()
            {
                Owner.UpdateProgressText.Text = Text;
                Owner.UpdateProgressBar.Value = Percent;
                Owner.RefreshUpdatesList();
            }
        }

        /// <summary>
        /// Same settings rule as BoostSettingsApplier, reaching the window through an
        /// UpdateInstallWithoutScan instead.
        /// </summary>
        private sealed class UpdateBoostApplier
        {
            public UpdateInstallWithoutScan Parent;
            public Tuple<string, string> Result;

            public void ApplyUpdateBoost(AppSettings settings)
            {
                settings.ShowNotifications = Parent.Owner.boost.LimitBackgroundHogs;
                settings.Enabled = true;
                if (Result != null && !string.IsNullOrEmpty(Result.Item1))
                {
                    settings.TargetFolder = Result.Item1;
                }
            }
        }

        /// <summary>
        /// Per-row state for the tweak list. It swaps brushes on hover and holds Owner and Tweak,
        /// which the button and checkbox handlers below reach through Hover.
        /// </summary>
        private sealed class TweakRowHoverHandler
        {
            public SolidColorBrush HoverBrush;
            public SolidColorBrush NormalBrush;
            public Border Row;
            public MainWindow Owner;
            public ComponentStatus Tweak;

            public void OnRowMouseEnter(object sender, MouseEventArgs e)
            {
                Row.Background = HoverBrush;
            }

            public void OnRowMouseLeave(object sender, MouseEventArgs e)
            {
                Row.Background = NormalBrush;
            }
        }

        private sealed class ActionButtonContext
        {
            public TweakRowHoverHandler Hover;
            public Button Button;

            /// <summary>
            /// Forwards to the window's HandleActionClick with the row's tweak and the clicked
            /// button.
            /// </summary>
            public void OnButtonClick(object sender, RoutedEventArgs e)
            {
                Hover.Owner.HandleActionClick(Hover.Tweak, Button);
            }
        }

        private sealed class TweakCheckBoxClickHandler
        {
            public TweakRowHoverHandler Hover;
            public CheckBox CheckBox;

            /// <summary>
            /// Forwards to HandleToggleClick with the row's tweak and its checkbox.
            /// </summary>
            public void OnCheckBoxClick(object sender, RoutedEventArgs e)
            {
                Hover.Owner.HandleToggleClick(Hover.Tweak, CheckBox);
            }
        }

        private sealed class ActionClickContext
        {
            public MainWindow Owner;
            public ComponentStatus Tweak;

            /// <summary>
            /// Calls the tweak's onInstall. On success it logs the description and refreshes the
            /// tweak; on failure it logs the name and message and skips Refresh. Either way exactly
            /// one completion is posted.
            /// </summary>
            public void RunTweak(object state)
            {
                var completion = new TweakRunCompletion();
                completion.Parent = this;
                completion.ErrorMessage = null;
                try
                {
                    Tweak.onInstall();
                    Logger.Write(string.Concat(Strings.TweakAppliedLog(), Tweak.Description));
                    Tweak.Refresh();
                }
                catch (Exception ex)
                {
                    completion.ErrorMessage = ex.Message;
                    Logger.Write(string.Concat(Strings.TweakFailedLog(), Tweak.Name, Strings.LogSeparator(), ex.Message));
                }
                Owner.Dispatcher.BeginInvoke(new Action(completion.CompleteTweakRun));
            }

            private sealed class TweakRunCompletion
            {
                public ActionClickContext Parent;
                public string ErrorMessage;

                /// <summary>
                /// Clears isBusy and redraws the summary, counts, tweak list, process panel and
                /// license UI before the sound and toast. A non-null ErrorMessage selects the error
                /// sound and an error-flagged toast.
                /// </summary>
                public void CompleteTweakRun()
                {
                    Parent.Owner.isBusy = false;
                    Parent.Owner.RefreshTweakSummary();
                    Parent.Owner.RefreshTweakCounts();
                    Parent.Owner.RebuildTweaksList();
                    Parent.Owner.PopulateLessProcsPanel();
                    Parent.Owner.RefreshLicenseUi();
                    SoundPlayer.Play(ErrorMessage == null ? LogLevel.Success : LogLevel.Error);
                    Parent.Owner.ShowToast(ErrorMessage != null ? string.Concat(Strings.ErrorPrefix(), ErrorMessage) : string.Concat(Strings.AppliedPrefix(), Parent.Tweak.Description), ErrorMessage != null);
                }
            }
        }

        private sealed class ToggleClickContext
        {
            public bool Enable;
            public MainWindow Owner;
            public ComponentStatus Tweak;

            /// <summary>
            /// Installs or removes the tweak as Enable says, refreshes it and posts the completion.
            /// On the enable path rebootNeeded is set as soon as onInstall returns, whether or not
            /// the tweak then reports ready; removal neither sets nor clears it. An exception is
            /// kept as ErrorMessage and is not logged here.
            /// </summary>
            public void RunToggle(object state)
            {
                var completion = new TweakToggleCompletion();
                completion.Parent = this;
                completion.ErrorMessage = null;
                try
                {
                    if (Enable)
                    {
                        Tweak.onInstall();
                        Logger.Write(string.Concat(Strings.TweakEnabledLog(), Tweak.Description));
                        Owner.rebootNeeded = true;
                    }
                    else
                    {
                        Tweak.onRemove();
                        Logger.Write(string.Concat(Strings.TweakDisabledLog(), Tweak.Description));
                    }
                    // Runs after either path, so the IsReady and NeedsRestart values read
                    // afterwards come from this refresh.
                    Tweak.Refresh();
                    if (Enable && Tweak.IsReady && Tweak.NeedsRestart) SettingsStore.MarkPendingReboot(new[] { Tweak.Name }); // checked after the restart (RefreshRebootVerification), as the catalogue's TweakRunner.Run notes it
                }
                catch (Exception ex)
                {
                    completion.ErrorMessage = ex.Message;
                }
                Owner.Dispatcher.BeginInvoke(new Action(completion.CompleteTweakToggle));
            }

            private sealed class TweakToggleCompletion
            {
                public ToggleClickContext Parent;
                public string ErrorMessage;

                /// <summary>
                /// Picks one toast, checking in this order: an error; an enabled tweak that is
                /// still not ready (not-applicable warning); the DNS tweak with a fastest-route
                /// summary; otherwise enabled or disabled, with the restart hint when enabling a
                /// tweak that NeedsRestart.
                /// </summary>
                public void CompleteTweakToggle()
                {
                    Parent.Owner.isBusy = false;
                    Parent.Owner.RefreshTweakSummary();
                    Parent.Owner.RefreshTweakCounts();
                    Parent.Owner.RebuildTweaksList();
                    Parent.Owner.PopulateLessProcsPanel();
                    Parent.Owner.RefreshLicenseUi();
                    if (ErrorMessage != null)
                    {
                        Parent.Owner.ShowToast(string.Concat(Strings.ErrorPrefix(), ErrorMessage), true);
                        return;
                    }
                    // Refresh already ran in RunToggle, so a tweak that onInstall did not make
                    // ready ends here with an error-flagged toast.
                    if (Parent.Enable && !Parent.Tweak.IsReady)
                    {
                        Parent.Owner.ShowToast(string.Concat(Strings.NotApplicablePrefix(), Parent.Tweak.Description, Strings.NotApplicableSuffix()), true);
                        return;
                    }
                    if (Parent.Enable && Parent.Tweak.Name == Strings.DnsTweakName() && !string.IsNullOrEmpty(SystemTweaks.FastestDnsSummary))
                    {
                        Parent.Owner.ShowToast(string.Concat(Strings.BestRoutePrefix(), SystemTweaks.FastestDnsSummary), false);
                        return;
                    }
                    Parent.Owner.ShowToast(string.Concat(Parent.Enable ? Strings.EnabledPrefix() : Strings.DisabledPrefix(), Parent.Tweak.Description, Parent.Enable && Parent.Tweak.NeedsRestart ? Strings.RestartHint() : Strings.DefaultText()), false);
                }
            }
        }

        private sealed partial class CleanupCardContext
        {
            /// <summary>
            /// Fields for one cleanup card: the target it shows, its button and the window.
            /// </summary>
            public CleanupTarget Item;
            public Button Button;
            public MainWindow Owner;
        }
    }
}
