/*
 * Gives the main window its licence gating, its cloud telemetry and reports, and the click
 * handlers for the Overview, Tweaks, Benchmark, BIOS and Safety pages. Pro-only actions first call
 * RequireProLicense, which can open the activation dialog and refresh the licence UI before
 * returning. Long actions set the shared isBusy flag only after all early exits, then queue a
 * worker object or method on the ThreadPool so the UI thread is not blocked. BuildSnapshot gathers
 * live system, GPU, game and network metrics, while PushCloudData throttles uploads and hands
 * licence and session data to a background ReportPublisher. Page switching collapses every page
 * and then shows the one whose navigation button is checked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Acceleration;
using App.Data;
using Resources2;

namespace Zenith
{
    public partial class MainWindow
    {
        /// <summary>
        /// Appends one bordered row to FullSpecList, with a fixed 180-pixel label column and a
        /// star-sized value column that wraps. Rows appear in call order, and isLast drops the
        /// bottom border so the last row has no trailing divider line.
        /// </summary>
        private void AddSpecRow(string label, string value, bool isLast = false)
        {
            Border row = new Border
            {
                BorderBrush = CreateBrush(Strings.BN()),
                BorderThickness = new Thickness(0.0, 0.0, 0.0, isLast ? 0 : 1),
                Padding = new Thickness(16.0, 10.0, 16.0, 10.0)
            };
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(180.0, GridUnitType.Pixel)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });
            grid.Children.Add(new TextBlock
            {
                Text = label,
                FontSize = 12.0,
                FontWeight = FontWeights.Medium,
                Foreground = CreateBrush(Strings.bN()),
                VerticalAlignment = VerticalAlignment.Center
            });
            TextBlock valueText = new TextBlock
            {
                Text = value,
                FontFamily = new FontFamily(Strings.bL()),
                FontSize = 12.0,
                Foreground = CreateBrush(Strings.ag()),
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center
            };
            // The label TextBlock stays in the default column 0, so only the value needs an
            // explicit column.
            Grid.SetColumn(valueText, 1);
            grid.Children.Add(valueText);
            row.Child = grid;
            FullSpecList.Children.Add(row);
        }

        /// <summary>
        /// True only when an active licence exists and is pinned; a licence that is present but not
        /// pinned counts as not Pro.
        /// </summary>
        private bool IsProLicensed
        {
            get
            {
                Badge bc = LicenseManager.ActiveLicense;
                return bc != null && bc.IsPinned;
            }
        }

        /// <summary>
        /// Gate for Pro features that returns true at once for a pinned licence. Otherwise it opens
        /// a modal LicenseWindow whose message wraps the feature text ba, and returns true only
        /// when the dialog result is true and ActivatedOk is set. Callers stop their action on
        /// false, so closing the dialog cancels the feature.
        /// </summary>
        private bool RequireProLicense(string ba)
        {
            if (IsProLicensed)
                return true;
            LicenseWindow bb = new LicenseWindow(Strings.gv() + ba + Strings.Gj())
            {
                Owner = (Window)this
            };
            // ShowDialog blocks here until the licence window closes, and Owner keeps that window
            // tied to this one.
            bool? bc = bb.ShowDialog();
            Badge bd;
            if (bc.GetValueOrDefault() && bc == true && bb.ActivatedOk)
            {
                // ResetLibraryState runs on a pool thread; the two refreshes below run right away
                // on the UI thread and do not wait for it.
                ThreadPool.QueueUserWorkItem(new WaitCallback(ResetLibraryState));
                RefreshTweakSummary();
                RefreshLicenseUi();
                bd = LicenseManager.ActiveLicense;
                // The licence is read again after activation; if it is null, the fallback text is
                // shown in place of the badge.
                ShowToast(Strings.gW() + ((bd != null) ? bd.BadgeText : Strings.gw()) + Strings.Gj(), false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The return value is ignored because RequireProLicense already refreshes the UI and shows
        /// the toast on success.
        /// </summary>
        private void OnLicenseActivateClick(object sender, RoutedEventArgs e) => RequireProLicense(Strings.gX());

        /// <summary>
        /// Syncs the licence badge, the details line, the activate and deactivate buttons, and the
        /// backup status with the current licence and the KeyValueStore. Exactly one of the two
        /// licence buttons is visible, and which one depends on the pinned state.
        /// </summary>
        private void RefreshLicenseUi()
        {
            Badge bc = LicenseManager.ActiveLicense;
            bool bd = bc != null && bc.IsPinned;
            if (bd)
            {
                LicBadgeTxt.Text = bc.BadgeText;
                // The hint segment is added only when Hint is non-empty; otherwise DefaultText()
                // takes its place.
                LicDetailsTxt.Text = Strings.gx() + bc.Subtitle + (string.IsNullOrEmpty(bc.Hint) ? Strings.DefaultText() : (Strings.gY() + bc.Hint));
            }
            else
            {
                LicBadgeTxt.Text = Strings.aT();
                // Without a pinned licence, the details line shows the computed machine ID in
                // place of the licence subtitle.
                LicDetailsTxt.Text = Strings.gx() + LicenseManager.ComputeMachineId() + Strings.gy();
            }
            // Each button is checked for null before its visibility is set.
            if (BtnSafetyActivate != null)
                BtnSafetyActivate.Visibility = bd ? Visibility.Collapsed : Visibility.Visible;
            if (BtnSafetyDeactivate != null)
                BtnSafetyDeactivate.Visibility = bd ? Visibility.Visible : Visibility.Collapsed;
            int count = KeyValueStore.Count;
            // The stored entry count goes into the status text. With 3 entries it is 3, gz(),
            // al(), HA(); with 1 entry DefaultText() replaces al(); with 0 entries the text is
            // gZ() alone.
            BackupStatusTxt.Text = (count > 0) ? (string.Concat(new object[]
            {
                count,
                Strings.gz(),
                (count == 1) ? Strings.DefaultText() : Strings.al(),
                Strings.HA()
            })) : Strings.gZ();
            // Revert stays enabled when no entries are stored as long as the file at the resolved
            // path exists.
            BtnSafetyRevert.IsEnabled = (count > 0 || File.Exists(StorageLocation.ResolvePath(Strings.av())));
        }

        /// <summary>
        /// Copies the machine ID to the clipboard and shows it in a toast. Any exception is
        /// swallowed, so a failed copy shows no toast at all.
        /// </summary>
        private void OnCopyHardwareIdClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string bc = LicenseManager.ComputeMachineId();
                Clipboard.SetText(bc);
                ShowToast(Strings.Ha() + bc, false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// After a Yes confirmation, drops the licence, switches boost off, persists that, and then
        /// refreshes the UI.
        /// </summary>
        private void OnDeactivateLicenseClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult bc = MessageBox.Show(Strings.HB(), Strings.Hb(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (bc == MessageBoxResult.Yes)
            {
                // Deactivation comes first so that RefreshTweakSummary and RefreshLicenseUi below
                // already see no pinned licence.
                LicenseManager.DeactivateLicense();
                boost.SetActive(false); // as a revocation: the boost and its Pro options off, and off at the next start
                boost.Save();
                RefreshTweakSummary();
                RefreshLicenseUi();
                ShowToast(Strings.HC(), false);
            }
        }

        /// <summary>
        /// Starts background bloat removal for the entries chosen by IsBloatEntrySelected. It
        /// returns quietly when busy or when the list is empty, and gates on Pro before it reads
        /// the selection.
        /// </summary>
        private void OnRemoveBloatClick(object sender, RoutedEventArgs e)
        {
            BloatRemovalWorker worker = new BloatRemovalWorker();
            worker.Window = this;
            if (isBusy || bloatItems.Count == 0)
                return;
            if (!RequireProLicense(Strings.Hc()))
                return;
            // ToList copies the selection, so the worker gets a fixed list that does not follow
            // later changes to bloatItems.
            worker.Items = bloatItems.Where(new Func<ConfigEntry, bool>(IsBloatEntrySelected)).ToList<ConfigEntry>();
            // With nothing selected, only a toast appears and isBusy stays false.
            if (worker.Items.Count == 0)
            {
                ShowToast(Strings.HD(), false);
                return;
            }
            // Busy state and the UI changes come only after every early return, so a click that
            // exits early never leaves the window busy.
            isBusy = true;
            BtnRemoveBloat.IsEnabled = false;
            if (BloatProgressPanel != null)
                BloatProgressPanel.Visibility = Visibility.Visible;
            // The progress bar starts at 4, and the text shows the number of queued items before
            // the worker begins.
            if (BloatProgressBar != null)
                BloatProgressBar.Value = 4.0;
            if (BloatProgressTxt != null)
                BloatProgressTxt.Text = Strings.Hd() + worker.Items.Count + Strings.HE();
            ThreadPool.QueueUserWorkItem(new WaitCallback(worker.RunBloatRemoval));
        }

        /// <summary>
        /// Pro-gated quick optimisation that runs worker.RunQuickOptimize on a pool thread, with
        /// the button disabled while it runs.
        /// </summary>
        private void OnQuickLowerProcsClick(object sender, RoutedEventArgs e)
        {
            QuickOptimizeWorker worker = new QuickOptimizeWorker();
            worker.Window = this;
            if (isBusy)
                return;
            if (!RequireProLicense(Strings.He()))
                return;
            isBusy = true;
            if (BtnQuickLowerProcs != null)
                BtnQuickLowerProcs.IsEnabled = false;
            // FailedCount is seeded with the process count from ServiceManager.CountProcesses on
            // the UI thread before the worker is queued.
            worker.FailedCount = ServiceManager.CountProcesses();
            ThreadPool.QueueUserWorkItem(new WaitCallback(worker.RunQuickOptimize));
        }

        /// <summary>
        /// Not Pro-gated: it sets isBusy, shows a start toast, and runs CleanJunkAndFreeRam in the
        /// background.
        /// </summary>
        private void OnCleanJunkClick(object sender, RoutedEventArgs e)
        {
            if (isBusy)
                return;
            isBusy = true;
            ShowToast(Strings.HF(), false);
            ThreadPool.QueueUserWorkItem(new WaitCallback(CleanJunkAndFreeRam));
        }

        /// <summary>
        /// Asks for confirmation, then logs and runs the configured command synchronously on the UI
        /// thread with 60000 as the wait argument. The toast shows only after RunProcess returns.
        /// </summary>
        private void OnRestartNowClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult answer = MessageBox.Show(Strings.Hf(), Strings.HG(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (answer == MessageBoxResult.Yes)
            {
                Logger.Write(Strings.Hg());
                ProcessRunner.RunProcess(Strings.HH(), Strings.Hh(), 60000);
                ShowToast(Strings.HI(), false);
            }
        }

        private void OnOpenReadmeClick(object sender, RoutedEventArgs e) => OpenUrl(Strings.Hi(), Strings.HJ());

        /// <summary>
        /// Removes the recommended apps synchronously on the UI thread. It needs systemInfo and
        /// Pro, and it shows a toast without changing anything when the recommendation has no apps
        /// to remove.
        /// </summary>
        private void OnRemoveRecommendedAppsClick(object sender, RoutedEventArgs e)
        {
            if (isBusy || systemInfo == null)
                return;
            if (!RequireProLicense(Strings.Hj()))
                return;
            TagGroup recommended = BloatRemover.GetRecommendation(systemInfo, null);
            if (!recommended.HasAppsToRemove)
            {
                ShowToast(Strings.HK(), false);
                return;
            }
            bool removed = BloatRemover.ApplyRecommended(systemInfo);
            bloatItems = BloatRemover.LoadItems(); PopulateBloatList(); // the list next to the button still showed the removed apps
            // The tweaks list and the licence UI are refreshed because removal can change the
            // tweak states and the backup entry count shown on the Safety page.
            RebuildTweaksList();
            RefreshLicenseUi();
            if (removed)
                SoundPlayer.Play(LogLevel.Success);
            // The second argument is !removed, so a failed removal shows its toast as an error and
            // plays no sound.
            ShowToast(removed ? Strings.HL() : Strings.Hk(), !removed);
        }

        /// <summary>
        /// Applies every tweak of activeCategory in the background after the Pro gate. The tweaks
        /// are chosen with runner.MatchesCategory and copied by ToList.
        /// </summary>
        private void OnApplyCategoryClick(object sender, RoutedEventArgs e)
        {
            TweakBatchRunner runner = new TweakBatchRunner();
            runner.Window = this;
            if (isBusy)
                return;
            if (!RequireProLicense(Strings.Hl() + activeCategory + Strings.HM()))
                return;
            runner.Category = activeCategory;
            runner.Tweaks = tweaks.Where(new Func<ComponentStatus, bool>(runner.MatchesCategory)).ToList<ComponentStatus>();
            if (runner.Tweaks.Count == 0)
            {
                ShowToast(Strings.Hm() + runner.Category + Strings.HN(), false);
                return;
            }
            // A confirmation is asked only when at least one tweak in the batch is flagged by
            // IsTweakFlagged; otherwise the batch starts without a prompt.
            if (runner.Tweaks.Any(new Func<ComponentStatus, bool>(IsTweakFlagged)))
            {
                MessageBoxResult answer = MessageBox.Show(Strings.Hn() + runner.Tweaks.Count + Strings.go() + runner.Category + Strings.HO(), Strings.Hl() + runner.Category, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (answer != MessageBoxResult.Yes)
                    return;
            }
            isBusy = true;
            ShowToast(Strings.Bt() + runner.Tweaks.Count + Strings.go() + runner.Category + Strings.Ho(), false);
            ThreadPool.QueueUserWorkItem(new WaitCallback(runner.RunBatch));
        }

        /// <summary>
        /// Asks for confirmation, then shows the loading overlay and runs RevertAllChanges on a
        /// pool thread with isBusy set.
        /// </summary>
        private void OnRevertAllClick(object sender, RoutedEventArgs e)
        {
            if (isBusy)
                return;
            MessageBoxResult answer = MessageBox.Show(Strings.HP(), Strings.Hp(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (answer != MessageBoxResult.Yes)
                return;
            isBusy = true;
            this.LoadingOverlay.Visibility = Visibility.Visible;
            LoadingSubText.Text = Strings.HQ();
            ThreadPool.QueueUserWorkItem(new WaitCallback(RevertAllChanges));
        }

        /// <summary>
        /// Timer ticks send non-urgent pushes, so the 12-second throttle in PushCloudData limits
        /// how often they upload.
        /// </summary>
        private void OnPollTick(object sender, EventArgs e) => PushCloudData(false, null);

        /// <summary>
        /// Builds the metric set for cloud reports. Each source falls back or is skipped on its
        /// own, and values are rounded to one decimal place unless a line shows otherwise. Failing
        /// probes are swallowed, so their fields keep their defaults and the snapshot is still
        /// returned.
        /// </summary>
        private ActivationFilter BuildSnapshot(Reading reading, string gameName, bool gameFocused, double fps, double lowFps, double frameTimeMs, TuningSnapshot netTest)
        {
            var cloudMetrics = new ActivationFilter
            {
                Text1 = (gameName ?? Strings.DefaultText()),
                Text2 = (string.IsNullOrEmpty(gameName) ? Strings.DefaultText() : InstallLocator.GetProductCategory(gameName)),
                Count7 = ((tweaks != null && tweaks.Count > 0) ? BenchmarkStore.Score(tweaks) : 0),
                Flag = (GpuTuner.HasSavedOcProfile() || KeyValueStore.Contains(Strings.EF()) || KeyValueStore.Contains(Strings.Ef()) || boost.IsGpuOcCurrentlyActive),
                Count5 = ServiceManager.CountProcesses(),
                Metric11 = NativeSystemInfo.GetTimerResolutionMs()
            };
            // A null reading makes the method sample memory, and CPU below, directly from
            // NativeSystemInfo.
            MemoryInfo memory = (reading != null) ? reading.Memory : NativeSystemInfo.GetMemoryInfo();
            cloudMetrics.Metric1 = Math.Round((reading != null) ? reading.CpuPercent : NativeSystemInfo.GetCpuUsage(), 1);
            cloudMetrics.Metric2 = memory.LoadPercent;
            // Megabytes are converted to gigabytes. For example, UsedMb 8192 gives 8.0, and
            // TotalMb 16300 gives 15.92, which rounds to 16 with zero decimals.
            cloudMetrics.Metric3 = Math.Round(memory.UsedMb / 1024.0, 1);
            cloudMetrics.Metric4 = Math.Round(memory.TotalMb / 1024.0, 0);
            cloudMetrics.Metric5 = Math.Round(memory.StandbyMB / 1024.0, 2);
            cloudMetrics.Metric6 = Math.Round(memory.AvailableMb / 1024.0, 2);
            try
            {
                HealthReading probeStats = liveHealthProbe.Read();
                // DPC and interrupt time are summed into one value; for example, 1.24 + 0.58 gives
                // 1.82, which rounds to 1.8.
                cloudMetrics.Metric12 = Math.Round(probeStats.DpcPercent + probeStats.InterruptPercent, 1);
                cloudMetrics.Metric13 = Math.Round(probeStats.BackgroundCpuPercent, 1);
                cloudMetrics.Metric14 = Math.Round(probeStats.HardFaultRate, 1);
            }
            catch
            {
            }
            // The 24-hour WHEA event count is queried at most once every 5 minutes, and
            // cachedWhea24h is reused in between.
            if ((DateTime.UtcNow - lastWheaPollUtc).TotalMinutes >= 5.0)
            {
                // The timestamp is updated before the query, so a query that throws is not retried
                // on every snapshot; the last cached count stays in use.
                lastWheaPollUtc = DateTime.UtcNow;
                try
                {
                    cachedWhea24h = LiveHealthProbe.CountEventsSince(DateTime.UtcNow.AddHours(-24.0)).Item1;
                }
                catch
                {
                }
            }
            cloudMetrics.Count6 = cachedWhea24h;
            ScanSummary gpuTelemetry = GpuTuner.ReadGpuTelemetry();
            // GPU fields are filled only when the telemetry reports data.
            if (gpuTelemetry.HasData)
            {
                cloudMetrics.Metric10 = gpuTelemetry.GpuLoad;
                cloudMetrics.Count1 = gpuTelemetry.CoreClock;
                cloudMetrics.Count2 = gpuTelemetry.Temperature;
                cloudMetrics.Count3 = gpuTelemetry.HotspotTemperature;
                cloudMetrics.Count4 = gpuTelemetry.PowerWatts;
            }
            // Frame metrics are added only while a game name is known.
            if (!string.IsNullOrEmpty(gameName))
            {
                bool hasLiveFps = false;
                // Live FPS from liveGameFps wins, but only when the game is focused and the
                // counter is active.
                if (gameFocused && liveGameFps.IsActive)
                {
                    FpsReading liveFps = liveGameFps.ReadCurrent();
                    if (liveFps.HasData)
                    {
                        cloudMetrics.Metric7 = Math.Round(liveFps.Fps, 1);
                        cloudMetrics.Metric8 = Math.Round(liveFps.OnePercentLow, 1);
                        cloudMetrics.Metric9 = Math.Round(liveFps.FrameTimeMs, 1);
                        hasLiveFps = true;
                    }
                }
                // The FPS values passed in by the caller are used only when no live reading was
                // taken and fps is above zero.
                if (!hasLiveFps && fps > 0.0)
                {
                    cloudMetrics.Metric7 = Math.Round(fps, 1);
                    cloudMetrics.Metric8 = Math.Round(lowFps, 1);
                    cloudMetrics.Metric9 = Math.Round(frameTimeMs, 1);
                }
            }
            if (netTest != null)
            {
                // A network test that has an error text adds none of its values.
                if (string.IsNullOrEmpty(netTest.Error))
                {
                    cloudMetrics.Metric15 = Math.Round(netTest.Latency, 1);
                    cloudMetrics.Metric16 = Math.Round(netTest.Jitter, 1);
                    cloudMetrics.Metric17 = Math.Round(netTest.LossPercent, 1);
                    cloudMetrics.Metric18 = Math.Round(netTest.PacketsLost, 1);
                    cloudMetrics.Text3 = netTest.Grade ?? Strings.DefaultText();
                    // Text4 joins the adapter name and the host with two separator strings, or is
                    // DefaultText() when there is no adapter name.
                    cloudMetrics.Text4 = (string.IsNullOrEmpty(netTest.AdapterName) ? Strings.DefaultText() : (netTest.AdapterName + Strings.cP() + netTest.Host + Strings.aY()));
                }
            }
            try
            {
                // The foreground PID is unused; only the process name is passed on, together with
                // the rounded GPU load and the game name.
                uint foregroundPid;
                string foregroundProcess = NativeSystemInfo.GetForegroundProcessName(out foregroundPid);
                cloudMetrics.Processes = ProcessSampler.GetTopProcesses((int)Math.Round(cloudMetrics.Metric10), gameName, foregroundProcess);
            }
            catch
            {
            }
            return cloudMetrics;
        }

        /// <summary>
        /// Copies the current reading, licence identity, tweaks, plan name, session frame stats and
        /// last network test into a ReportWriter, and writes the report on a pool thread.
        /// </summary>
        private void SubmitReport(Reading reading, string gameName)
        {
            ReportWriter writer = new ReportWriter();
            writer.Settings = reading;
            writer.Label = gameName;
            writer.Window = this;
            Badge licenseForVariantCheck = LicenseManager.ActiveLicense;
            // The report is keyed by the licence subtitle when one exists, otherwise by the
            // computed machine ID.
            writer.FilePath = (licenseForVariantCheck != null && !string.IsNullOrEmpty(licenseForVariantCheck.Subtitle)) ? licenseForVariantCheck.Subtitle : LicenseManager.ComputeMachineId();
            writer.Info = systemInfo;
            writer.Tweaks = tweaks;
            writer.Notes = cachedActivePlanName;
            // activeGameSession is read once so that all three frame values come from the same
            // session object.
            FrameStats session = activeGameSession;
            writer.IncludeDetails = boost.IsRunningGameFocused;
            writer.MinValue = (session != null) ? session.AverageFps : 0.0;
            writer.MaxValue = (session != null) ? session.LowFps : 0.0;
            writer.Scale = (session != null) ? session.FrameTimeMs : 0.0;
            writer.Theme = lastNetTest;
            ThreadPool.QueueUserWorkItem(new WaitCallback(writer.WriteReport));
        }

        /// <summary>
        /// Uploads telemetry for a pinned licence with a subtitle, and is skipped during revocation
        /// or capture mode. Calls without finishedSession are throttled: 12 seconds for normal
        /// calls and 2 seconds for urgent ones. For example, after a push at t=0, a tick at t=10
        /// returns, while an urgent call at t=3 goes ahead.
        /// </summary>
        private void PushCloudData(bool urgent, HistoryEntry finishedSession = null)
        {
            ReportPublisher publisher = new ReportPublisher();
            publisher.Window = this;
            if (revocationInProgress || isCaptureMode)
                return;
            if (finishedSession == null)
            {
                if (!urgent)
                {
                    if ((DateTime.UtcNow - lastCloudPushUtc).TotalSeconds < 12.0)
                        return;
                }
                else
                {
                    if ((DateTime.UtcNow - lastCloudPushUtc).TotalSeconds < 2.0)
                        return;
                }
            }
            // The timestamp is set before the licence check, so an unlicensed call still restarts
            // the throttle window.
            lastCloudPushUtc = DateTime.UtcNow;
            Badge bc = LicenseManager.ActiveLicense;
            if (bc == null || !bc.IsPinned || string.IsNullOrEmpty(bc.Subtitle))
                return;
            publisher.FilePath = bc.Subtitle;
            publisher.Summary = CloudPayloadBuilder.Build(systemInfo, tweaks, cachedActivePlanName);
            publisher.Settings = lastTelSnap;
            publisher.Label = boost.RunningGameName ?? Strings.DefaultText();
            publisher.Filter = lastReport;
            FrameStats session = activeGameSession;
            publisher.IncludeDetails = boost.IsRunningGameFocused;
            publisher.MinValue = (session != null) ? session.AverageFps : 0.0;
            publisher.MaxValue = (session != null) ? session.LowFps : 0.0;
            publisher.Scale = (session != null) ? session.FrameTimeMs : 0.0;
            publisher.Theme = lastNetTest;
            // A finished session takes priority; otherwise the summary of the live session is
            // sent, or null when no session exists.
            publisher.Exclusions = finishedSession ?? ((session != null) ? session.BuildSummary(true) : null);
            // Game history is sent on the first push after startup and with every finished
            // session, and the flag set below stops it for later routine pushes.
            publisher.IncludeExclusions = !syncedInitialGameHistory || finishedSession != null;
            syncedInitialGameHistory = true;
            ThreadPool.QueueUserWorkItem(new WaitCallback(publisher.PublishReport));
        }

        /// <summary>
        /// EventHandler-shaped licence check that queues handler.CheckLicense with the licence
        /// subtitle. It runs only for a pinned licence with a subtitle and outside capture mode or
        /// revocation.
        /// </summary>
        private void SyncLicenseStatus(object ba, EventArgs bb)
        {
            LicenseRevocationHandler handler = new LicenseRevocationHandler();
            handler.Window = this;
            if (isCaptureMode || revocationInProgress)
                return;
            Badge bc = LicenseManager.ActiveLicense;
            if (bc == null || !bc.IsPinned || string.IsNullOrEmpty(bc.Subtitle))
                return;
            handler.LicenseKey = bc.Subtitle;
            ThreadPool.QueueUserWorkItem(new WaitCallback(handler.CheckLicense));
        }

        /// <summary>
        /// Only enabling boost is Pro-gated; disabling always goes through. The new state is
        /// applied to boost, persisted through setter.ApplyEnabled, and the telemetry display is
        /// refreshed at once.
        /// </summary>
        private void SetBoostMode(bool enable)
        {
            EnabledSetter setter = new EnabledSetter();
            setter.Enabled = enable;
            if (setter.Enabled && !RequireProLicense(Strings.Hq()))
                return;
            boost.ManualBoost = setter.Enabled;
            SettingsStore.Update(new Action<AppSettings>(setter.ApplyEnabled));
            // The timer lock is held only while boost is active and LockTimer is set; every other
            // case releases it.
            boost.SetTimerLock(boost.IsBoostActive && boost.LockTimer);
            if (setter.Enabled && boost.AutoPurgeStandby)
                boost.PurgeStandby(false);
            // Disabling boost restores the processes that were throttled.
            if (!setter.Enabled)
            {
                boost.RestoreThrottled();
            }
            RefreshTelemetryTick(null, null);
            ShowToast(setter.Enabled ? Strings.Hr() : Strings.HR(), false);
        }

        /// <summary>
        /// Saves the three boost option checkboxes to boost and to the settings. Checking any of
        /// them without Pro opens the licence gate first.
        /// </summary>
        private void OnBoostToggleChanged(object sender, RoutedEventArgs e)
        {
            // suppressToggle blocks re-entry while the code below sets IsChecked itself, since
            // those changes raise this handler again.
            if (suppressToggle)
                return;
            if (!IsProLicensed && ((ChkBgLimiter != null && ChkBgLimiter.IsChecked == true) || (ChkPinGameCores != null && ChkPinGameCores.IsChecked == true) || (ChkGameLaunchCleaner != null && ChkGameLaunchCleaner.IsChecked == true)))
            {
                if (!RequireProLicense(Strings.HS()))
                {
                    // When activation is declined, the checkboxes are put back to the values
                    // stored in boost, and the settings are left unchanged.
                    suppressToggle = true;
                    if (ChkBgLimiter != null)
                        ChkBgLimiter.IsChecked = boost.LimitBackgroundHogs;
                    if (ChkPinGameCores != null)
                        ChkPinGameCores.IsChecked = boost.PinGameCores;
                    if (ChkGameLaunchCleaner != null)
                        ChkGameLaunchCleaner.IsChecked = boost.GameLaunchCleaner;
                    suppressToggle = false;
                    return;
                }
            }
            boost.LimitBackgroundHogs = (ChkBgLimiter.IsChecked == true);
            if (ChkPinGameCores != null)
                boost.PinGameCores = (ChkPinGameCores.IsChecked == true);
            if (ChkGameLaunchCleaner != null)
                boost.GameLaunchCleaner = (ChkGameLaunchCleaner.IsChecked == true);
            SettingsStore.Update(new Action<AppSettings>(ApplyBoostSettings));
            // Turning an option off undoes its effect at once, by restoring throttled processes or
            // reopening closed apps.
            if (!boost.LimitBackgroundHogs)
                boost.RestoreThrottled();
            if (!boost.GameLaunchCleaner)
                boost.RestoreClosedApps();
            RefreshTelemetryTick(null, null);
        }

        /// <summary>
        /// Queues FreeRamAsync without a busy check or Pro gate.
        /// </summary>
        private void OnFreeRamClick(object sender, RoutedEventArgs e) => ThreadPool.QueueUserWorkItem(new WaitCallback(FreeRamAsync));

        /// <summary>
        /// Adds a game executable chosen by the user, then rescans the installations and selects
        /// the matching entry for benchmarking.
        /// </summary>
        private void OnBrowseBenchGameClick(object sender, RoutedEventArgs e)
        {
            FileMatcher matcher = new FileMatcher();
            matcher.Dialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = Strings.Hs(),
                Filter = Strings.HT()
            };
            bool? picked = matcher.Dialog.ShowDialog();
            // A cancelled dialog returns false or null, and both leave everything unchanged.
            if (picked != true)
                return;
            InstallLocator.AddCustomEntry(matcher.Dialog.FileName);
            games = InstallLocator.FindInstallations();
            BenchmarkStore.Games = games;
            BenchmarkStore.ApplyToCustomGame(matcher.Dialog.FileName);
            // If no rescanned entry matches the chosen file, the previous selectedBenchGame is
            // kept.
            selectedBenchGame = games.FirstOrDefault(new Func<global::App.Data.ScanResult, bool>(matcher.MatchesSelectedFile)) ?? selectedBenchGame;
            Logger.Write(Strings.Ht() + matcher.Dialog.FileName);
            DoNothing();
            RefreshLicenseUi();
            ShowToast(Strings.HU() + Path.GetFileNameWithoutExtension(matcher.Dialog.FileName) + Strings.Hu(), false);
        }

        /// <summary>
        /// Disables startup entries synchronously on the UI thread. An entry qualifies only when it
        /// is enabled, not high-risk, and in one of four categories, and only successful
        /// SetEntryEnabled calls are counted. For example, 5 qualifying entries with one failing
        /// give a count of 4.
        /// </summary>
        private void OnCleanStartupClick(object sender, RoutedEventArgs e)
        {
            if (!RequireProLicense(Strings.HV()))
                return;
            int disabled = 0;
            foreach (StartupEntry item in startupItems)
            {
                string text;
                // Short-circuiting means SetEntryEnabled is called only after all the other tests
                // pass, and its message output is discarded.
                if (item.IsEnabled && !item.IsHighRisk && (item.Category == Strings.Hv() || item.Category == Strings.HW() || item.Category == Strings.Hw() || item.Category == Strings.HX()) && StartupScanner.SetEntryEnabled(item, false, out text))
                {
                    disabled++;
                }
            }
            RefreshCleanTargets();
            RefreshLicenseUi();
            // With a count of zero, a separate message appears in place of the count text.
            ShowToast((disabled > 0) ? (Strings.HY() + disabled + Strings.Hy()) : Strings.Hx(), false);
        }

        /// <summary>
        /// Shows a toast and queues CreateRestorePoint; this action sets no busy flag and has no
        /// Pro gate.
        /// </summary>
        private void OnCreateRestorePointClick(object sender, RoutedEventArgs e)
        {
            ShowToast(Strings.HZ(), false);
            ThreadPool.QueueUserWorkItem(new WaitCallback(CreateRestorePoint));
        }

        /// <summary>
        /// Needs systemInfo, a free busy flag, and Pro. It then shows progress at 10, disables the
        /// button, and runs RunBiosAutoFix on a pool thread.
        /// </summary>
        private void OnBiosAutoFixClick(object sender, RoutedEventArgs e)
        {
            if (isBusy || systemInfo == null)
                return;
            if (!RequireProLicense(Strings.Hz()))
                return;
            isBusy = true;
            BtnBiosAutoFix.IsEnabled = false;
            BiosProgressPanel.Visibility = Visibility.Visible;
            BiosProgressBar.Value = 10.0;
            BiosProgressTxt.Text = Strings.hA();
            ThreadPool.QueueUserWorkItem(new WaitCallback(RunBiosAutoFix));
        }

        /// <summary>
        /// A null result hides the result card; otherwise the card's panels are rebuilt from the
        /// result and slid into view.
        /// </summary>
        private void ShowBiosFixResult(BiosFixResult result)
        {
            if (result == null)
            {
                BiosAutoResultCard.Visibility = Visibility.Collapsed;
                return;
            }
            // Both panels are cleared first, so repeated calls replace the lines and do not add to
            // them.
            BiosAutoFixedPanel.Children.Clear();
            foreach (string text in result.Changed)
            {
                BiosAutoFixedPanel.Children.Add(new TextBlock
                {
                    Text = Strings.ha() + text,
                    FontSize = 12.5,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = CreateBrush(Strings.ew()),
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0.0, 2.0, 0.0, 2.0)
                });
            }
            foreach (string text2 in result.FirmwareNotes)
            {
                BiosAutoFixedPanel.Children.Add(new TextBlock
                {
                    Text = Strings.hB() + text2,
                    FontSize = 12.0,
                    Foreground = CreateBrush(Strings.bk()),
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0.0, 2.0, 0.0, 2.0)
                });
            }
            BiosUefiStepsPanel.Children.Clear();
            // UEFI steps show only when the result has changes and at least one step. Steps are
            // numbered from 1, so step index 0 is shown as 1 followed by the separator string.
            if (result.HasFixes && result.UefiSteps.Count > 0)
            {
                BiosUefiStepsSection.Visibility = Visibility.Visible;
                BiosUefiStepsTitle.Text = Strings.hb() + result.Summary.ToUpperInvariant() + Strings.hC();
                for (int step = 0; step < result.UefiSteps.Count; step++)
                {
                    BiosUefiStepsPanel.Children.Add(new TextBlock
                    {
                        Text = string.Concat(new object[]
                        {
                            step + 1,
                            Strings.hc(),
                            result.UefiSteps[step]
                        }),
                        FontSize = 12.5,
                        FontWeight = FontWeights.SemiBold,
                        Foreground = CreateBrush(Strings.Cb()),
                        TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(0.0, 3.0, 0.0, 3.0)
                    });
                }
                BtnBiosRebootNow.Content = Strings.hD() + result.Summary + Strings.hd();
            }
            else
            {
                BiosUefiStepsSection.Visibility = Visibility.Collapsed;
                // Without steps, the section is hidden and the reboot button gets its generic
                // label.
                BtnBiosRebootNow.Content = Strings.hE();
            }
            BiosAutoResultCard.Visibility = Visibility.Visible;
            SlideInElement(BiosAutoResultCard, 8.0);
        }

        /// <summary>
        /// Copies the firmware restart command of the last result. It returns quietly when there is
        /// no result or no command, and shows clipboard failures as error toasts.
        /// </summary>
        private void OnCopyBiosCommandClick(object sender, RoutedEventArgs e)
        {
            if (lastBiosFix == null || string.IsNullOrEmpty(lastBiosFix.FirmwareRestartCommand))
                return;
            try
            {
                Clipboard.SetText(lastBiosFix.FirmwareRestartCommand);
                ShowToast(Strings.he() + lastBiosFix.Summary + Strings.hF(), false);
            }
            catch (Exception ex)
            {
                ShowToast("Could not copy to the clipboard: " + ex.Message, true);
            }
        }

        private void OnRestartIntoBiosClick(object sender, RoutedEventArgs e)
        {
            // The board product name is shown in the confirmation prompt before the restart
            // command runs.
            MessageBoxResult answer = MessageBox.Show(Strings.hf() + (systemInfo.BoardProduct) + Strings.hG(), Strings.hg(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (answer == MessageBoxResult.Yes)
            {
                Logger.Write(Strings.hH());
                ProcessRunner.RunProcess(Strings.HH(), Strings.hh(), 60000);
                ShowToast(Strings.hI(), false);
            }
        }

        /// <summary>
        /// Writes a diagnostic report to a fixed file name on the desktop and replaces any existing
        /// file. The latest DPC result is used, with the saved baseline as fallback.
        /// </summary>
        private void OnExportReportClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), Strings.hi());
                string text2 = DiagnosticReport.Build(systemInfo, tweaks, hwAudit, hwaApps, lastDpcResult ?? savedDpcBaseline);
                // UTF8Encoding(false) writes the text without a byte-order mark.
                File.WriteAllText(text, text2, new UTF8Encoding(false));
                Logger.Write(Strings.hJ() + text);
                ShowToast(Strings.hj(), false);
            }
            catch (Exception ex)
            {
                ShowToast(Strings.hK() + ex.Message, true);
            }
        }

        private void OnOpenFolderClick(object sender, RoutedEventArgs e)
        {
            // CreateDirectory does nothing when the folder exists; it makes sure the folder is
            // there before it is opened.
            Directory.CreateDirectory(StorageLocation.DataFolder);
            Process.Start(Strings.hk(), StorageLocation.DataFolder);
        }

        private void OnCopyLogClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetText(this.LogTextBox.Text);
                ShowToast(Strings.hL(), false);
            }
            catch (Exception ex)
            {
                ShowToast("Could not copy to the clipboard: " + ex.Message, true);
            }
        }

        /// <summary>
        /// Shows the page whose navigation button is checked, checking them in order: Overview,
        /// Tweaks, Benchmark, BIOS, Safety. If none is checked, all pages stay collapsed.
        /// </summary>
        private void OnNavigationChanged(object sender, RoutedEventArgs e)
        {
            // Returns while PageOverview is still null, which happens when the event fires before
            // the page elements are assigned.
            if (PageOverview == null)
                return;
            PageOverview.Visibility = Visibility.Collapsed;
            PageTweaks.Visibility = Visibility.Collapsed;
            PageBenchmark.Visibility = Visibility.Collapsed;
            PageBios.Visibility = Visibility.Collapsed;
            PageSafety.Visibility = Visibility.Collapsed;
            if (NavOverview.IsChecked == true)
            {
                PageOverview.Visibility = Visibility.Visible;
                TopPageTitle.Text = Strings.hl();
                SlideInElement(PageOverview, 8.0);
                return;
            }
            if (NavTweaks.IsChecked == true)
            {
                PageTweaks.Visibility = Visibility.Visible;
                TopPageTitle.Text = Strings.hM();
                // The Tweaks page reapplies its mode through OnModeChanged, and it slides in from
                // 7 where the other pages use 8.
                OnModeChanged(null, null);
                SlideInElement(PageTweaks, 7.0);
                return;
            }
            if (NavBenchmark.IsChecked == true)
            {
                PageBenchmark.Visibility = Visibility.Visible;
                TopPageTitle.Text = Strings.hm();
                // The Benchmark page reloads its panel each time it is shown.
                RefreshBenchPanel();
                SlideInElement(PageBenchmark, 8.0);
                return;
            }
            if (NavBios.IsChecked == true)
            {
                PageBios.Visibility = Visibility.Visible;
                TopPageTitle.Text = Strings.hN();
                SlideInElement(PageBios, 8.0);
                return;
            }
            if (NavSafety.IsChecked == true)
            {
                PageSafety.Visibility = Visibility.Visible;
                TopPageTitle.Text = Strings.hn();
                SlideInElement(PageSafety, 8.0);
            }
        }
    }
}
