/*
 * Background work and list predicates for the main window: thread-pool methods (the ones taking an
 * object state) do slow system work, then fill a small carrier object and post its method through
 * Dispatcher.BeginInvoke so results reach the UI on the window's thread. Each carrier gets an
 * owner reference plus the values it must show, and a new one is made for every post, so queued
 * updates never share fields. Many static one-line predicates and key selectors serve as LINQ
 * filters and sort keys over tweaks, apps and config entries. A few filters are cached in fields
 * on first use, and liveFpsLock serialises starting, retargeting and stopping the live FPS
 * counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Data;
using Acceleration;
using Benchmarking;

namespace Zenith
{
    public partial class MainWindow : Window
    {
        #region Threading Helper Methods

        /// <summary>
        /// Returns at once; the line is appended later on the dispatcher thread, which makes this
        /// callable from any worker.
        /// </summary>
        private void PostLogText(string line)
        {
            // A fresh appender per call keeps each line's text with its own queued callback, so
            // two quick posts cannot overwrite each other.
            LogAppender appender = new LogAppender();
            appender.LogText = line;
            appender.OwnerWindow = this;
            Dispatcher.BeginInvoke(new Action(appender.AppendLog));
        }

        /// <summary>
        /// Same pattern as PostLogText: the game name rides on its own updater object until
        /// ShowBenchBadge runs on the UI thread.
        /// </summary>
        private void PostBenchGameFound(string gameName)
        {
            BenchBadgeUpdater updater = new BenchBadgeUpdater();
            updater.GameName = gameName;
            updater.OwnerWindow = this;
            Dispatcher.BeginInvoke(new Action(updater.ShowBenchBadge));
        }

        /// <summary>
        /// Each sample gets its own handler. Posts at the same priority run in the order they were
        /// queued, so samples arrive on screen in order.
        /// </summary>
        private void PostBenchSample(SessionSample sample)
        {
            BenchSampleHandler handler = new BenchSampleHandler();
            handler.Sample = sample;
            handler.OwnerWindow = this;
            Dispatcher.BeginInvoke(new Action(handler.ShowBenchSample));
        }

        /// <summary>
        /// Hands the final report to a finisher that runs on the UI thread once earlier queued
        /// sample posts have been processed.
        /// </summary>
        private void PostBenchCompleted(SessionReport report)
        {
            BenchFinisher finisher = new BenchFinisher();
            finisher.Result = report;
            finisher.OwnerWindow = this;
            Dispatcher.BeginInvoke(new Action(finisher.FinishBench));
        }

        private void OnToastTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped before the fade so it does not tick again and start a second
            // fade while the first one runs.
            toastTimer.Stop();
            FadeOutToast();
        }

        private void UseFastTelemetry(object sender, EventArgs e)
        {
            // Sets a 3 second polling period. The null check covers events that arrive before the
            // telemetry timer has been created.
            if (telTimer != null) telTimer.Interval = TimeSpan.FromSeconds(3);
        }

        private void UseSlowTelemetry(object sender, EventArgs e)
        {
            // Sets an 8 second period, the slower counterpart of UseFastTelemetry, guarded the
            // same way against a missing timer.
            if (telTimer != null) telTimer.Interval = TimeSpan.FromSeconds(8);
        }

        private static bool IsMinimizedSwitch(string arg)
        {
            // Case-insensitive match against a single switch string from Resources2.Strings, so
            // any casing of the switch counts.
            return arg.Equals(Resources2.Strings.h(), StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        /// <summary>
        /// The tray double-click and the Open item lead to the same refresh request.
        /// </summary>
        private void OnTrayDoubleClick(object sender, EventArgs e) => QueueDispatcherRefresh();

        private void OnTrayOpenClicked(object sender, EventArgs e) => QueueDispatcherRefresh();

        private void OnTrayBoostClicked(object sender, EventArgs e)
        {
            // Posted rather than called, so the toggle runs on the window's dispatcher after the
            // tray handler returns.
            Dispatcher.BeginInvoke(new Action(ToggleManualBoost));
        }

        private void OnTrayOptimizeAllClicked(object sender, EventArgs e)
        {
            // Every tray action below is queued through the dispatcher in the same way, so each
            // one runs on the UI thread.
            Dispatcher.BeginInvoke(new Action(OptimizeAllFromTray));
        }

        private void OnTrayMoveHudClicked(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(MoveHudToNextCorner));
        }

        private void OnTrayFreeRamClicked(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(FreeRamFromTray));
        }

        private void OnTrayAutoStartToggled(object sender, EventArgs e)
        {
            // The handler captures the menu item's checked state once, and that value is used for
            // the settings write, the branch and the status message.
            AutoStartToggleHandler handler = new AutoStartToggleHandler();
            handler.OwnerWindow = this;
            handler.Enabled = trayAutoStartItem.Checked;
            // The settings change is applied through SettingsStore.Update, with SetAutoStart as
            // the mutation.
            SettingsStore.Update(new Action<AppSettings>(handler.SetAutoStart));
            if (handler.Enabled)
            {
                // The callback delegate is created only the first time and then reused on later
                // toggles.
                if (registerInstallationCallback == null)
                {
                    registerInstallationCallback = new WaitCallback(RegisterInstallation);
                }
                // When enabled, this method's only further step is to queue the installation
                // report on the thread pool. Disabling calls BoostController.SetAutostart(false)
                // directly instead.
                ThreadPool.QueueUserWorkItem(registerInstallationCallback);
            }
            else BoostController.SetAutostart(false);
            // The status message is posted last, after the settings write and the branch above.
            Dispatcher.BeginInvoke(new Action(handler.ShowAutoStartStatus));
        }

        private void OnTrayExitClicked(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(ShutdownApplication));
        }

        private void ToggleManualBoost()
        {
            // Flips the current manual boost flag. SetBoostMode receives the opposite of the
            // present value.
            SetBoostMode(!boost.ManualBoost);
        }

        private void OptimizeAllFromTray()
        {
            // Reuses the button handler with null sender and args, so OnOptimizeAllClick must not
            // depend on either argument.
            OnOptimizeAllClick(null, null);
        }

        private void MoveHudToNextCorner()
        {
            // Does nothing when the mini HUD has not been created.
            if (miniHud != null) miniHud.CycleCorner();
        }

        private void FreeRamFromTray()
        {
            // Like OptimizeAllFromTray, this calls the click handler with null arguments.
            OnFreeRamClick(null, null);
        }

        private static void RegisterInstallation(object state)
        {
            // Thread-pool entry point. The state argument is ignored, and the report is called
            // with null.
            Installer.ReportInstallation(null);
        }

        private void RestoreMainWindow()
        {
            // Puts the window back in the taskbar and makes it fully opaque before showing it. It
            // is then set to Normal state and activated last, so a hidden or minimised window
            // comes back visible and focused.
            ShowInTaskbar = true;
            Opacity = 1;
            Show();
            WindowState = WindowState.Normal;
            Activate();
        }

        #region Data Loading

        /// <summary>
        /// Runs on a worker thread and collects every startup data set into one ApplyLoadedState.
        /// The UI gets either a single ApplyState post or, if any step throws, a single failure
        /// post, never both.
        /// </summary>
        private void InitializeAppData(object callbackState)
        {
            try
            {
                ApplyLoadedState state = new ApplyLoadedState();
                state.OwnerWindow = this;
                // The system profile is collected first because the GPU setup, tweak catalog,
                // warnings, game configs and power-plan audit below all take it.
                state.SystemInfo = SystemProfile.Collect();
                // Clears cached tweak state before anything reads it, so checks made below see the
                // current system.
                SystemTweaks.ResetCachedState();
                GpuTuner.InitializeForGpu(state.SystemInfo.MainGpu);
                // In capture mode a saved overclock profile is not reapplied. Otherwise the result
                // text is logged only when reapplying reports success.
                if (!isCaptureMode && GpuTuner.HasSavedOcProfile())
                {
                    Tuple<bool, string> nvidiaResult = GpuTuner.ReapplySavedOcProfile();
                    if (nvidiaResult.Item1)
                    {
                        Logger.Write(Resources2.Strings.JI() + nvidiaResult.Item2);
                    }
                }
                state.Games = InstallLocator.FindInstallations();
                NetworkAdapter networkAdapter = BenchmarkStore.FindNetworkAdapter();
                // The games and network adapter are stored in BenchmarkStore before BuildCatalog
                // runs below.
                BenchmarkStore.Games = state.Games;
                BenchmarkStore.Adapter = networkAdapter;
                // RestoreResult stays null in capture mode, because optimisations are applied only
                // in the branch below.
                state.RestoreResult = null;
                if (!isCaptureMode)
                {
                    state.RestoreResult = SystemTweaks.ApplyOptimizations(state.SystemInfo, state.Games);
                    AccelerationSwitcher.RestoreLockedApps(); PriorityManager.RestorePriorities(); // an app or Windows update may have undone them
                }
                // After the catalog is built, each tweak is refreshed here on the worker, so the
                // UI receives tweaks whose state has already been read.
                state.Tweaks = BenchmarkStore.BuildCatalog(state.SystemInfo);
                foreach (ComponentStatus tweak in state.Tweaks)
                {
                    tweak.Refresh();
                }
                state.StartupItems = StartupScanner.CollectEntries();
                state.CleanTargets = StartupScanner.GetCleanupTargets();
                state.HardwareAlerts = state.SystemInfo.GetWarnings();
                state.BloatItems = BloatRemover.LoadItems();
                state.InstalledApps = UninstallCleaner.GetInstalledApps();
                state.ProGameConfigs = ProfileConfigurator.GetAllProfiles(state.SystemInfo);
                state.GameProfiles = EntryStore.LoadEntries(state.Games);
                state.HwaApps = AccelerationSwitcher.GetAccelerationTargets();
                state.CpuPriorityItems = PriorityManager.GetProcessEntries(state.Games);
                state.LatestDriverBackup = BackupService.FindLatestBackup();
                // The power-plan audit must come before BuildReport, which takes it as input.
                state.HardwareAudit = DiagnosticReport.AuditPowerPlan(state.SystemInfo);
                state.OcGuideReport = global::Benchmarking.ReportBuilder.BuildReport(state.SystemInfo, state.HardwareAudit);
                state.LoadStatus = BenchmarkStore.GetActivePowerPlan();
                // Single hand-off: ApplyState runs on the UI thread with everything gathered
                // above.
                Dispatcher.BeginInvoke(new Action(state.ApplyState));
            }
            catch (Exception ex)
            {
                // Any exception from the steps above ends up here, and only the exception object
                // is passed on to the UI.
                LoadFailureHandler failure = new LoadFailureHandler();
                failure.Error = ex;
                failure.OwnerWindow = this;
                Dispatcher.BeginInvoke(new Action(failure.ShowFailure));
            }
        }

        /// <summary>
        /// Timer or thread-pool callback that keeps the live FPS counter pointed at the running
        /// game. It holds liveFpsLock so it cannot interleave with StopLiveGameFps.
        /// </summary>
        private void PollLiveGameFps(object state)
        {
            bool lockTaken = false;
            try
            {
                // The ref overload sets lockTaken only when the lock is actually held, so the
                // finally block releases it only in that case, including on the early return.
                Monitor.Enter(liveFpsLock, ref lockTaken);
                // Nothing is done while the app is exiting, while either benchmark is running, or
                // when no game process is known (pid 0).
                if (realExit || bench.IsRunning || Benchmark.IsRunning || boost.RunningGamePid == 0)
                    return;

                if (!liveGameFps.IsActive)
                    liveGameFps.Start();

                // Targets the game's pid only while that game has focus. Otherwise it passes zero,
                // the same value that means "no game" in the check above.
                liveGameFps.SetTargetProcess(boost.IsRunningGameFocused ? boost.RunningGamePid : 0u);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(liveFpsLock);
            }
        }

        /// <summary>
        /// Uses the same lock as PollLiveGameFps, so a stop cannot land between that method's start
        /// and retarget calls.
        /// </summary>
        private void StopLiveGameFps(object state)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(liveFpsLock, ref lockTaken);
                if (liveGameFps.IsActive)
                    liveGameFps.Stop();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(liveFpsLock);
            }
        }

        /// <summary>
        /// True for tweaks that are both detected on this system and visible.
        /// </summary>
        private static bool IsApplicableTweak(ComponentStatus tweak)
        {
            return tweak.IsDetected && tweak.IsVisible;
        }

        private static bool IsTweakUnlocked(ComponentStatus tweak)
        {
            // True when the tweak is not ready, the opposite of IsReady.
            return !tweak.IsReady;
        }

        private static bool IsHwaAppEnabled(AccelerationTarget app)
        {
            // True while the app still has acceleration on.
            return !app.IsAccelerationOff;
        }

        private static bool HasProcessFlag(UpdateOptions config)
        {
            // Filter and projection over UpdateOptions: IsFound as the filter, Game as the name.
            return config.IsFound;
        }

        private static string GetProcessName(UpdateOptions config)
        {
            return config.Game;
        }

        /// <summary>
        /// Worker method behind the clear-shaders button. Failures in cleaning and in refreshing
        /// are swallowed, so that OnShaderCachesCleared is posted whether or not the clean worked.
        /// </summary>
        private void ClearShaderCaches(object state)
        {
            try { SystemTweaks.CleanTempFiles(); } catch { }
            SystemTweaks.ResetCachedState();
            // The name filter delegate is created once and kept in a field for later calls.
            if (shaderCacheTweakFilter == null)
            {
                shaderCacheTweakFilter = new Func<ComponentStatus, bool>(IsShaderCacheTweak);
            }
            // Looks for the first tweak whose name equals one Resources2.Strings value, and
            // refreshes only that tweak. If none matches, no refresh is done.
            ComponentStatus shaderCacheTweak = tweaks.FirstOrDefault(shaderCacheTweakFilter);
            if (shaderCacheTweak != null)
            {
                try
                {
                    shaderCacheTweak.Refresh();
                }
                catch
                {
                }
            }
            Dispatcher.BeginInvoke(new Action(OnShaderCachesCleared));
        }

        private static bool IsShaderCacheTweak(ComponentStatus tweak)
        {
            return tweak.Name == Resources2.Strings.Ji();
        }

        private void OnShaderCachesCleared()
        {
            // Runs on the UI thread. It clears the busy flag and re-enables the button that the
            // clear operation depends on, then redraws the summary and tweak list from the
            // refreshed state.
            isBusy = false;
            if (BtnHomeClearShaders != null)
            {
                BtnHomeClearShaders.IsEnabled = true;
            }
            RefreshTweakSummary();
            RebuildTweaksList();
            SoundPlayer.Play(LogLevel.Success);
            ShowToast(Resources2.Strings.JJ(), false);
        }

        private static bool IsShownFpsTweak(ComponentStatus tweak)
        {
            // Detected, visible, and in one of three categories. IsFpsTweak below checks the same
            // categories without the detected and visible conditions.
            return tweak.IsDetected && tweak.IsVisible && (tweak.Category == Resources2.Strings.o() || tweak.Category == Resources2.Strings.bD() || tweak.Category == Resources2.Strings.bd());
        }

        private static bool IsReadyTweak(ComponentStatus tweak)
        {
            return tweak.IsReady;
        }

        private static bool IsShownInputLagTweak(ComponentStatus tweak)
        {
            // Detected, visible, and in the single category compared here.
            return tweak.IsDetected && tweak.IsVisible && (tweak.Category == Resources2.Strings.bE());
        }

        private static bool IsReadyStatus(ComponentStatus tweak)
        {
            return tweak.IsReady;
        }

        private static bool IsShownWindowsTweak(ComponentStatus tweak)
        {
            // Detected, visible, and in the category compared here, which is also the one used by
            // IsWindowsTweak and IsDetectedWindowsTweak.
            return tweak.IsDetected && tweak.IsVisible && tweak.Category == Resources2.Strings.dB();
        }

        private static bool IsNotReady(ComponentStatus tweak)
        {
            return !tweak.IsReady;
        }

        private static bool IsBloatEntryChecked(ConfigEntry entry)
        {
            // A config entry counts as checked when IsEnabled is set.
            return entry.IsEnabled;
        }

        private static bool IsHwaAppPending(AccelerationTarget app)
        {
            return !app.IsAccelerationOff;
        }

        private static bool IsDetectedAndVisible(ComponentStatus tweak)
        {
            return tweak.IsDetected && tweak.IsVisible;
        }

        /// <summary>
        /// The three-way conditions here and in IsVisibleAndPending split detected, visible tweaks
        /// into ready and not ready.
        /// </summary>
        private static bool IsVisibleAndReady(ComponentStatus tweak)
        {
            return tweak.IsDetected && tweak.IsVisible && tweak.IsReady;
        }

        private static bool IsShownStutterFinding(ProfileSettings finding)
        {
            // A finding is shown when its Severity equals either of two strings from
            // Resources2.Strings.
            return finding.Severity == Resources2.Strings.BJ() || finding.Severity == Resources2.Strings.bw();
        }

        private static bool IsGameConfigEnabled(UpdateOptions config)
        {
            return config.IsFound;
        }

        private static bool IsGameConfigNotApplied(UpdateOptions config)
        {
            return !config.IsApplied;
        }

        private static bool IsVisibleAndPending(ComponentStatus tweak)
        {
            return tweak.IsDetected && tweak.IsVisible && !tweak.IsReady;
        }

        private static bool IsHwaAppNotDefault(AccelerationTarget app)
        {
            return !app.IsAccelerationOff;
        }

        private static bool IsFpsTweak(ComponentStatus tweak)
        {
            return tweak.Category == Resources2.Strings.o() || tweak.Category == Resources2.Strings.bD() || tweak.Category == Resources2.Strings.bd();
        }

        private static bool IsInputLagTweak(ComponentStatus tweak)
        {
            return tweak.Category == Resources2.Strings.bE();
        }

        private static bool IsWindowsTweak(ComponentStatus tweak)
        {
            return tweak.Category == Resources2.Strings.dB();
        }

        /// <summary>
        /// A config is pending when it was found but not yet applied. It combines
        /// IsGameConfigEnabled and IsGameConfigNotApplied.
        /// </summary>
        private static bool IsGameConfigPending(UpdateOptions config)
        {
            return config.IsFound && !config.IsApplied;
        }

        /// <summary>
        /// Sort key: recommended gives 1 and the rest give 0, so with OrderByDescending the
        /// recommended tweaks come first.
        /// </summary>
        private static int GetRequiredRank(ComponentStatus tweak)
        {
            return (!tweak.IsRecommended) ? 0 : 1;
        }

        private static int GetParentOrder(ComponentStatus tweak)
        {
            // Secondary key: the Risk enum's numeric value, sorted ascending. For example, tweaks
            // A (recommended, risk 2), B (not recommended, risk 0) and C (recommended, risk 0)
            // sort as C, A, B.
            return (int)tweak.Risk;
        }

        private static bool IsReadyComponent(ComponentStatus tweak)
        {
            return tweak.IsReady;
        }

        private static bool IsVisiblePending(ComponentStatus tweak)
        {
            // Visible and not ready. Unlike IsVisibleAndPending, it does not require IsDetected.
            return tweak.IsVisible && !tweak.IsReady;
        }

        private static bool IsVisibleTweak(ComponentStatus tweak)
        {
            // IsVisibleTweak and IsHiddenTweak split a category's tweaks into the main list and
            // the collapsible optional group.
            return tweak.IsVisible;
        }

        private static bool IsHiddenTweak(ComponentStatus tweak)
        {
            return !tweak.IsVisible;
        }

        private static bool IsReadyEntry(ComponentStatus tweak)
        {
            return tweak.IsReady;
        }

        private void OnFixAllStutterClicked(object sender, RoutedEventArgs e)
        {
            // Delegates to ApplyAllStutterFixes, which holds all the guards.
            ApplyAllStutterFixes();
        }

        private void RunStutterScan(object state)
        {
            // Worker method: builds the stutter report from the current systemInfo, tweaks and
            // boost state, then hands it to the UI thread.
            StutterScanFinish finish = new StutterScanFinish();
            finish.Owner = this;
            finish.Result = global::Acceleration.ReportBuilder.BuildReport(systemInfo, tweaks, boost);
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private static bool IsProfileActive(ProfileSettings finding)
        {
            // Only fixable findings are picked up by ApplyAllStutterFixes.
            return finding.IsFixable;
        }

        private static bool IsAccelerationOffApp(AccelerationTarget app)
        {
            return app.IsAccelerationOff;
        }

        private void OnRescanHwaAppsClick(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.LoadHwaApps));
        }

        private void OnDisableAllHwaClick(object sender, RoutedEventArgs e)
        {
            // The licence check runs on the UI thread before any work is queued. If it fails,
            // nothing is queued.
            if (!RequireProLicense("Turn off hardware acceleration in every app")) return;
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.DisableHwaInAllApps));
        }

        private void OnCloseHwaAppsClicked(object sender, RoutedEventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.CloseHwaApps));
        }

        private void CloseHwaApps(object state)
        {
            HwaAppsClosedFinish finish = new HwaAppsClosedFinish();
            finish.Owner = this;
            // The number of processes closed is posted to the UI thread.
            finish.Count = AccelerationSwitcher.CloseTargetProcesses();
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private void LoadHwaApps(object state)
        {
            HwaAppsLoadedFinish finish = new HwaAppsLoadedFinish();
            finish.Owner = this;
            finish.Apps = AccelerationSwitcher.GetAccelerationTargets();
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private void DisableHwaInAllApps(object state)
        {
            HwaDisableAllFinish finish = new HwaDisableAllFinish();
            finish.Owner = this;
            // Reapplies every target first and reads the list afterwards, so the list posted to
            // the UI reflects the changes just made.
            finish.Counts = AccelerationSwitcher.ReapplyAllTargets();
            finish.Apps = AccelerationSwitcher.GetAccelerationTargets();
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private static bool HasCustomPriority(ProcessEntry entry)
        {
            // Any priority other than Normal counts as custom.
            return !(entry.Priority == CpuPriorityLevel.Normal);
        }

        private void ApplyDefaultCpuPriorities(object state)
        {
            CpuDefaultPrioritiesFinish finish = new CpuDefaultPrioritiesFinish();
            finish.Owner = this;
            // The count comes from the apply step. The entries are reread afterwards so the UI
            // shows the priorities as they are after applying.
            finish.Count = PriorityManager.ApplyDefaultPriorities(systemInfo, games);
            finish.Items = PriorityManager.GetProcessEntries(games);
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private void ClearCpuPriorityRules(object state)
        {
            CpuPriorityRulesClearedFinish finish = new CpuPriorityRulesClearedFinish();
            finish.Owner = this;
            // Same order as ApplyDefaultCpuPriorities: change first, then reload the entries for
            // display.
            finish.Count = PriorityManager.ClearAllRules();
            finish.Items = PriorityManager.GetProcessEntries(games);
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private static bool IsMemoryScanEnabled(ReportOptions profile)
        {
            // For ReportOptions, the profile's AutoApply flag is what counts as enabled here.
            return profile.AutoApply;
        }

        private CheckBox CreateCheckBox(string text, bool isChecked, Action<bool> onChanged)
        {
            // The handler keeps the callback together with the checkbox it builds, so OnClick
            // knows which box was clicked and whom to notify.
            CheckBoxHandler handler = new CheckBoxHandler();
            handler.Callback = onChanged;
            handler.Owner = this;
            handler.CheckBox = new CheckBox
            {
                Content = text,
                IsChecked = isChecked,
                Foreground = CreateBrush(Resources2.Strings.bk()),
                FontSize = 11,
                Margin = new Thickness(0, 0, 12, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                Cursor = Cursors.Hand
            };
            // Click is raised for user clicks, not when IsChecked is set from code, so setting the
            // box in code does not call the callback.
            handler.CheckBox.Click += new RoutedEventHandler(handler.OnClick);
            return handler.CheckBox;
        }

        private void PurgeStandbyQuietly(object state)
        {
            // Fire-and-forget: errors are ignored and nothing is posted back to the UI.
            try { boost.PurgeStandby(false); } catch { }
        }

        private void CreateDriverBackup(object state)
        {
            DriverBackupFinish finish = new DriverBackupFinish();
            finish.Owner = this;
            // BackupService reports progress through ReportBackupProgress while it works. The
            // final result is posted after CreateBackup returns.
            finish.Result = BackupService.CreateBackup(new Action<string, int>(ReportBackupProgress));
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private void ReportBackupProgress(string text, int percent)
        {
            // A new update object per progress call keeps each text and percent pair intact until
            // its own post runs.
            DriverProgressUpdate update = new DriverProgressUpdate();
            update.Text = text;
            update.Percent = percent;
            update.Owner = this;
            Dispatcher.BeginInvoke(new Action(update.Apply));
        }

        private void RestoreDriverBackup(object state)
        {
            DriverRestoreFinish finish = new DriverRestoreFinish();
            finish.Owner = this;
            // Mirrors CreateDriverBackup for restoring the latest backup, with its own progress
            // carrier.
            finish.Result = BackupService.RestoreLatestBackup(new Action<string, int>(ReportRestoreProgress));
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private void ReportRestoreProgress(string text, int percent)
        {
            DriverRestoreProgress update = new DriverRestoreProgress();
            update.Text = text;
            update.Percent = percent;
            update.Owner = this;
            Dispatcher.BeginInvoke(new Action(update.Apply));
        }

        private static bool IsOptionActive(UpdateOptions config)
        {
            return config.IsFound;
        }

        /// <summary>
        /// IsOptionActive and IsOptionDisabled are opposites on IsFound. The two following filters
        /// both select configs that are not applied.
        /// </summary>
        private static bool IsOptionDisabled(UpdateOptions config)
        {
            return !config.IsFound;
        }

        private static bool IsNotAppliedOption(UpdateOptions config)
        {
            return !config.IsApplied;
        }

        private static bool IsNotAppliedEntry(UpdateOptions config)
        {
            return !config.IsApplied;
        }

        private static string GetOptionMessage(UpdateOptions config)
        {
            return config.Game;
        }

        private bool HasMatchingTweak(string name)
        {
            // The filter object holds the name to look for. The result is true when any tweak
            // matches according to NameMatchFilter.
            NameMatchFilter filter = new NameMatchFilter();
            filter.Name = name;
            return tweaks.Any(new Func<ComponentStatus, bool>(filter.Matches));
        }

        private void OnNetTestClicked(object sender, RoutedEventArgs e)
        {
            ConfirmAndRunNetTest();
        }

        #endregion

        #region UI Element Generators

        /// <summary>
        /// Builds one card for a row of up to four columns. The outer margin leaves no gap at the
        /// left of column 0 or the right of column 3 and 6 on the other sides. For example, column
        /// 1 gets (6,0,6,0), which makes a 12-unit gap between neighbouring cards.
        /// </summary>
        private static Border CreateStatCard(string title, string value, string detail, string note, int column)
        {
            Border border = new Border
            {
                Background = CreateBrush(Resources2.Strings.dP()),
                BorderBrush = CreateBrush(Resources2.Strings.Jj()),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(9),
                Padding = new Thickness(12, 10, 12, 10),
                Margin = new Thickness(column == 0 ? 0 : 6, 0, column == 3 ? 0 : 6, 0)
            };

            StackPanel stack = new StackPanel();

            stack.Children.Add(new TextBlock
            {
                Text = title,
                FontSize = 10,
                FontWeight = FontWeights.SemiBold,
                Foreground = CreateBrush(Resources2.Strings.cC())
            });

            stack.Children.Add(new TextBlock
            {
                Text = value,
                FontSize = 20,
                FontWeight = FontWeights.Bold,
                Foreground = CreateBrush(Resources2.Strings.Cb()),
                Margin = new Thickness(0, 3, 0, 0)
            });

            stack.Children.Add(new TextBlock
            {
                Text = detail,
                FontSize = 11,
                Foreground = CreateBrush(Resources2.Strings.bk()),
                Margin = new Thickness(0, 2, 0, 0),
                TextWrapping = TextWrapping.Wrap
            });

            // The fourth line is added only when a note is given, so cards without one are
            // shorter.
            if (!string.IsNullOrEmpty(note))
            {
                stack.Children.Add(new TextBlock
                {
                    Text = note,
                    FontSize = 10.5,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = CreateBrush(Resources2.Strings.ew()),
                    Margin = new Thickness(0, 3, 0, 0)
                });
            }

            border.Child = stack;
            // Sets the column on the card itself, so the caller only needs to add it to a grid
            // that has the columns.
            Grid.SetColumn(border, column);

            return border;
        }

        #endregion

        #region Dashboard & Diagnostics

        private static bool IsFlaggedTweak(ComponentStatus tweak)
        {
            return tweak.IsFlagged;
        }

        private static bool IsDetectedWindowsTweak(ComponentStatus tweak)
        {
            // Like IsWindowsTweak, but it also requires IsDetected.
            return tweak.IsDetected && tweak.Category == Resources2.Strings.dB();
        }

        #endregion

        #region Installed Apps

        /// <summary>
        /// Sort keys over ReportInfo: NeedsManualReview gives 1, so the order it produces depends
        /// on whether the caller sorts ascending or descending.
        /// </summary>
        private static int GetRequiredRankForSort(ComponentStatus tweak)
        {
            return (!tweak.IsRecommended) ? 0 : 1;
        }

        private static int GetLockedRank(ReportInfo app)
        {
            return (!app.NeedsManualReview) ? 0 : 1;
        }

        private static string GetAltLabel(ReportInfo app)
        {
            return app.Name;
        }

        private static int GetLockedOrder(ReportInfo app)
        {
            return (!app.NeedsManualReview) ? 0 : 1;
        }

        private static long GetSizeBytes(ReportInfo app)
        {
            return app.SizeBytes;
        }

        private static string GetAltLabelText(ReportInfo app)
        {
            return app.Name;
        }

        /// <summary>
        /// Selected apps that do not need manual review. IsHiddenAndUnlocked below uses the same
        /// condition.
        /// </summary>
        private static bool IsHiddenUnlocked(ReportInfo app)
        {
            return app.IsSelected && !app.NeedsManualReview;
        }

        private static long GetClampedTicks(ReportInfo app)
        {
            // Negative sizes are clamped to 0. For example, -1 becomes 0 and 2048 stays 2048, so
            // sums and sorts never go below zero.
            return Math.Max(0L, app.SizeBytes);
        }

        private static bool IsUnlocked(ReportInfo app)
        {
            return !app.NeedsManualReview;
        }

        private static bool IsLockedInfo(ReportInfo app)
        {
            return app.NeedsManualReview;
        }

        private void LoadInstalledApps(object state)
        {
            // Worker method: reads the installed-app list off the UI thread and posts it to a
            // refresher.
            AppListRefresher refresher = new AppListRefresher();
            refresher.Owner = this;
            refresher.Apps = UninstallCleaner.GetInstalledApps();
            Dispatcher.BeginInvoke(new Action(refresher.RefreshApps));
        }

        private static bool IsHiddenAndUnlocked(ReportInfo app)
        {
            return app.IsSelected && !app.NeedsManualReview;
        }

        private static long GetClampedStartTicks(ReportInfo app)
        {
            return Math.Max(0L, app.SizeBytes);
        }

        private static string FormatAltLabel(ReportInfo app)
        {
            // Puts a fixed prefix from Resources2.Strings in front of the app name.
            return Resources2.Strings.JK() + app.Name;
        }

        #endregion

        #region GPU Tuning

        /// <summary>
        /// Worker method for GPU tuning. Every path, including an exception, sets Result and posts
        /// CompleteGpuTuning, so the UI is always told how the tuning ended.
        /// </summary>
        private void ApplyGpuTuning(object state)
        {
            GpuTuningCompletion completion = new GpuTuningCompletion();
            completion.Owner = this;
            try
            {
                UsageThresholds ocProfile = GpuTuner.LoadSavedOcProfile();
                // A saved profile is used only if it exists and has a positive PeakValue.
                // Otherwise a new profile is built from the saved calibration.
                if (ocProfile == null || ocProfile.PeakValue <= 0)
                {
                    ThermalStatus calibration = GpuTuner.LoadCalibration();
                    // The preset depends on the calibrated peak temperature. For example, 85 picks
                    // the first string and 81 the second. Without a calibration the second one is
                    // used, and clock and temperature are passed as 0.
                    string preset = (calibration != null && calibration.PeakTemperature >= 82) ? Resources2.Strings.JL() : Resources2.Strings.Jk();
                    int boostClock = (calibration != null) ? calibration.PeakClock : 0;
                    int temperature = (calibration != null) ? calibration.PeakTemperature : 0;
                    ocProfile = GpuTuner.BuildTuningProfile(systemInfo.MainGpu, preset, boostClock, temperature);
                }
                completion.Result = GpuTuner.ApplyAmdDirectTune(ocProfile, true);
                // The profile is saved only when applying it reports success, so a profile that
                // failed is not reapplied later.
                if (completion.Result.Item1) GpuTuner.SaveOcProfile(ocProfile);
            }
            catch (Exception ex)
            {
                // The exception becomes a failed result whose text is a prefix followed by the
                // exception message.
                completion.Result = Tuple.Create<bool, string>(false, Resources2.Strings.Jl() + ex.Message);
            }
            Dispatcher.BeginInvoke(new Action(completion.CompleteGpuTuning));
        }

        #endregion

        #region GPU Driver Install

        private void InstallGpuDriver(object state)
        {
            GpuDriverInstallCompletion completion = new GpuDriverInstallCompletion();
            completion.Owner = this;
            // Installs the driver and reports progress through ReportGpuDriverProgress. The
            // profile is then collected again so the completion carries hardware info from after
            // the install.
            completion.Result = GpuTuner.UpdateDriverWithProgress(systemInfo.MainGpu, new Action<string, int>(ReportGpuDriverProgress));
            completion.SystemInfo = SystemProfile.Collect();
            SystemTweaks.ResetCachedState();

            try
            {
                // Reads the active power plan and passes it into the settings update. Any failure
                // here is ignored, so the refresh below still runs.
                BoostSettingsApplier applier = new BoostSettingsApplier();
                applier.Parent = completion;
                applier.Result = BenchmarkStore.GetActivePowerPlan();
                SettingsStore.Update(new Action<AppSettings>(applier.ApplyBoostSettings));
            }
            catch { }

            // These fields are reassigned on this worker thread before the completion post, and
            // every tweak is refreshed, so the UI redraws from post-install state.
            hwaApps = AccelerationSwitcher.GetAccelerationTargets();
            cpuPrioItems = PriorityManager.GetProcessEntries(games);
            foreach (ComponentStatus tweak in tweaks)
            {
                tweak.Refresh();
            }

            Dispatcher.BeginInvoke(new Action(completion.CompleteGpuDriverInstall));
        }

        private void ReportGpuDriverProgress(string text, int percent)
        {
            // A fresh reporter per call, matching the other progress callbacks.
            UpdateProgressReporter reporter = new UpdateProgressReporter();
            reporter.Text = text;
            reporter.Percent = percent;
            reporter.Owner = this;
            Dispatcher.BeginInvoke(new Action(reporter.ReportUpdateProgress));
        }

        #endregion

        #region Update Install

        private static bool HasServiceAction(ServiceEntry entry)
        {
            // An entry has an action when it carries a payload or a non-empty command and its
            // Status is not the one compared against here, which IsExcludedCategory tests on its
            // own.
            return (entry.Payload != null || !string.IsNullOrEmpty(entry.Command)) && entry.Status != Resources2.Strings.Ez();
        }

        private static bool IsExcludedCategory(ServiceEntry entry)
        {
            return entry.Status == Resources2.Strings.Ez();
        }

        private static bool IsEnabledServiceAction(ServiceEntry entry)
        {
            // The same conditions as HasServiceAction, plus Enabled. IsEnabledServiceEntry below
            // is identical.
            return entry.Enabled && entry.Status != Resources2.Strings.Ez() && (entry.Payload != null || !string.IsNullOrEmpty(entry.Command));
        }

        private static bool IsEnabledServiceEntry(ServiceEntry entry)
        {
            return entry.Enabled && entry.Status != Resources2.Strings.Ez() && (entry.Payload != null || !string.IsNullOrEmpty(entry.Command));
        }

        private void InstallSelectedUpdates(object state)
        {
            UpdateInstallWithoutScan completion = new UpdateInstallWithoutScan();
            completion.Owner = this;
            // Installs every entry of the last scan and reports progress through
            // ReportUpdateInstallProgress. Which entries actually get installed is up to
            // DriverUpdateManager.
            completion.Result = DriverUpdateManager.InstallUpdates(lastUpdateScan.Entries, new Action<string, int>(ReportUpdateInstallProgress));
            completion.SystemInfo = SystemProfile.Collect();

            // Driver-side tweaks are reapplied only when at least one update was installed and a
            // main GPU exists. Each is reapplied only if the matching tweak was already ready.
            // Failures are ignored.
            if (completion.Result.Installed > 0 && completion.SystemInfo.MainGpu != null)
            {
                try
                {
                    // Both name filters are created once and kept in fields.
                    if (appliedDriverTweakFilter == null)
                    {
                        appliedDriverTweakFilter = new Func<ComponentStatus, bool>(IsAppliedDriverTweak);
                    }
                    bool hasDriverTweak = tweaks.Any(appliedDriverTweakFilter);
                    if (appliedDriverProfileFilter == null)
                    {
                        appliedDriverProfileFilter = new Func<ComponentStatus, bool>(IsAppliedDriverProfile);
                    }
                    bool hasDriverProfile = tweaks.Any(appliedDriverProfileFilter);
                    if (hasDriverTweak) SystemTweaks.ApplyGpuDriverTweaks(completion.SystemInfo);
                    // The driver profile is applied only for NVIDIA GPUs and only when
                    // DriverSettings reports support.
                    if (hasDriverProfile && completion.SystemInfo.MainGpu.IsNvidia && DriverSettings.IsSupported()) DriverSettings.ApplySettings();
                }
                catch { }
            }

            // After this point it follows the same refresh sequence as InstallGpuDriver: reset the
            // cache, update settings from the power plan, reload the lists, refresh the tweaks,
            // then post.
            SystemTweaks.ResetCachedState();
            try
            {
                UpdateBoostApplier applier = new UpdateBoostApplier();
                applier.Parent = completion;
                applier.Result = BenchmarkStore.GetActivePowerPlan();
                SettingsStore.Update(new Action<AppSettings>(applier.ApplyUpdateBoost));
            }
            catch { }
            hwaApps = AccelerationSwitcher.GetAccelerationTargets();
            cpuPrioItems = PriorityManager.GetProcessEntries(games);
            foreach (ComponentStatus tweak in tweaks)
            {
                tweak.Refresh();
            }

            Dispatcher.BeginInvoke(new Action(completion.CompleteUpdateInstallNoScan));
        }

        private void ReportUpdateInstallProgress(string text, int percent)
        {
            UpdateStatusReporter reporter = new UpdateStatusReporter();
            reporter.Text = text;
            reporter.Percent = percent;
            reporter.Owner = this;
            Dispatcher.BeginInvoke(new Action(reporter.ShowUpdateStatus));
        }

        #endregion

        #region List Filtering

        private static bool IsAppliedDriverTweak(ComponentStatus tweak)
        {
            // Matches the one tweak, by name, whose ready state tells InstallSelectedUpdates to
            // reapply GPU driver tweaks.
            return tweak.Name == Resources2.Strings.JM() && tweak.IsReady;
        }

        private static bool IsAppliedDriverProfile(ComponentStatus tweak)
        {
            // Matches the tweak, by name, that controls reapplying driver profile settings after
            // an update.
            return tweak.Name == Resources2.Strings.Jm() && tweak.IsReady;
        }

        private static bool IsStartupEntryEnabled(StartupEntry entry)
        {
            return entry.IsEnabled;
        }

        private static string TrimText(string text)
        {
            return text.Trim();
        }

        private static bool IsUserProcessName(string name)
        {
            // Accepts non-empty names that start with none of three prefixes from
            // Resources2.Strings, compared case-insensitively. Null or empty names are rejected.
            return !string.IsNullOrEmpty(name) && !name.StartsWith(Resources2.Strings.JN(), StringComparison.OrdinalIgnoreCase) && !name.StartsWith(Resources2.Strings.Jn(), StringComparison.OrdinalIgnoreCase) && !name.StartsWith(Resources2.Strings.JO(), StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Tweak and app lists, stutter fixes

        /// <summary>
        /// Redraws the active category from scratch. Visible tweaks are listed directly, and hidden
        /// ones go into a collapsible optional group below them.
        /// </summary>
        private void RebuildTweaksList()
        {
            if (TweaksListPanel == null) return;
            TweaksListPanel.Children.Clear();
            SectionFilterState section = new SectionFilterState();
            section.Category = activeCategory;
            // Filters to the active category and sorts recommended tweaks first, then by ascending
            // risk. Both lists below keep this order.
            List<ComponentStatus> items = tweaks.Where(section.Matches).OrderByDescending(GetRequiredRank).ThenBy(GetParentOrder).ToList();
            List<ComponentStatus> shown = items.Where(IsVisibleTweak).ToList();
            List<ComponentStatus> optional = items.Where(IsHiddenTweak).ToList();
            // Pending counts only visible tweaks, while the pill below counts every tweak in the
            // category, hidden ones included. For example, 5 tweaks with 3 ready show "3 / 5".
            int pending = shown.Count(IsVisiblePending);
            if (SecTitleTxt != null) SecTitleTxt.Text = activeCategory;
            if (SecCountPill != null) SecCountPill.Text = items.Count(IsReadyComponent) + " / " + items.Count;
            if (SecSubTxt != null) SecSubTxt.Text = pending == 0 ? "Every tweak of this category is applied." : pending + " tweaks of this category are not applied yet.";
            if (SecHwProfileTxt != null && systemInfo != null) SecHwProfileTxt.Text = systemInfo.HardwareProfileTag;
            // The apply button is enabled only when not busy and at least one visible tweak is
            // pending.
            if (BtnApplySection != null) BtnApplySection.IsEnabled = !isBusy && pending > 0;
            // The network test's card heads the Network tweaks, the pro game configs card the GPU tweaks.
            if (activeCategory == Resources2.Strings.NetworkCategory()) TweaksListPanel.Children.Add(BuildNetTestCard());
            // A card is inserted before the rows only for this category, and only when game
            // configs have loaded.
            if (activeCategory == Resources2.Strings.bD() && proGameConfigs != null) TweaksListPanel.Children.Add(BuildProConfigCard());
            // The second argument is true only for the final row of the whole list: the last
            // visible row when there is no optional group, or else the last optional row.
            for (int i = 0; i < shown.Count; i++)
                TweaksListPanel.Children.Add(BuildSettingRow(shown[i], i == shown.Count - 1 && optional.Count == 0));
            if (optional.Count == 0) return;

            // The group context and header state carry the category and window that the header's
            // mouse handlers need.
            CategoryGroupContext group = new CategoryGroupContext();
            group.Window = this;
            group.CategoryName = activeCategory;
            // Whether the group starts open is taken from expandedOptionalCats, so it stays the
            // same across redraws. The label text and panel visibility both follow that flag.
            bool expanded = expandedOptionalCats.Contains(activeCategory);
            CategoryHeaderState header = new CategoryHeaderState();
            header.State = group;
            header.Label = new TextBlock { Text = expanded ? Resources2.Strings.bm() : Resources2.Strings.bM(), FontSize = 11.5, FontWeight = FontWeights.SemiBold, Foreground = CreateBrush(Resources2.Strings.bk()) };
            header.Border = new Border { Background = System.Windows.Media.Brushes.Transparent, Padding = new Thickness(16, 10, 16, 10), Cursor = Cursors.Hand, Child = header.Label };
            header.Panel = new StackPanel { Visibility = expanded ? Visibility.Visible : Visibility.Collapsed };
            header.Border.MouseEnter += header.OnMouseEnter;
            header.Border.MouseLeave += header.OnMouseLeave;
            header.Border.MouseDown += header.OnMouseDown;
            for (int i = 0; i < optional.Count; i++)
                header.Panel.Children.Add(BuildSettingRow(optional[i], i == optional.Count - 1));
            TweaksListPanel.Children.Add(header.Border);
            TweaksListPanel.Children.Add(header.Panel);
        }

        private void RenderHwaApps()
        {
            if (HwaAppsPanel == null) return;
            HwaAppsPanel.Children.Clear();
            // A null list is treated as empty, so the counts and summary below still work before
            // any load.
            List<AccelerationTarget> apps = hwaApps ?? new List<AccelerationTarget>();
            // Pending counts apps with acceleration still on. It feeds the badge, the summary and
            // the button state.
            int pending = apps.Count(IsHwaAppEnabled);
            if (HwaBadgeTxt != null) HwaBadgeTxt.Text = pending.ToString();
            // Three texts: no apps found; all apps already off (for example "in all 4 apps"); or
            // "2 of 4 apps" still using acceleration.
            if (HwaSummaryTxt != null)
                HwaSummaryTxt.Text = apps.Count == 0 ? "No installed app with a hardware acceleration setting was found."
                    : pending == 0 ? "Hardware acceleration is off in all " + apps.Count + " apps."
                    : pending + " of " + apps.Count + " apps still use hardware acceleration and take GPU time from your games.";
            if (BtnDisableAllHwa != null) BtnDisableAllHwa.IsEnabled = pending > 0 && !isBusy;
            for (int i = 0; i < apps.Count; i++)
            {
                // Each row gets its own context holding its entry, so the click handler acts on
                // that row's app.
                HwaAppContext context = new HwaAppContext();
                context.Entry = apps[i];
                context.Owner = this;
                AccelerationTarget app = context.Entry;
                // The last row has no bottom border, so there is no extra line under the list.
                Border row = new Border { BorderBrush = CreateBrush(Resources2.Strings.BN()), BorderThickness = new Thickness(0, 0, 0, i == apps.Count - 1 ? 0 : 1), Padding = new Thickness(16, 11, 16, 11) };
                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                StackPanel left = new StackPanel { Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center };
                WrapPanel nameRow = new WrapPanel { Orientation = Orientation.Horizontal };
                nameRow.Children.Add(new TextBlock { Text = app.DisplayName, FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = CreateBrush(app.IsAccelerationOff ? Resources2.Strings.bk() : Resources2.Strings.ag()), VerticalAlignment = VerticalAlignment.Center });
                if (!string.IsNullOrEmpty(app.Group)) nameRow.Children.Add(CreateBadge(app.Group.ToUpperInvariant(), Resources2.Strings.bZ(), Resources2.Strings.bk(), 8));
                if (app.IsRunning) nameRow.Children.Add(CreateBadge(Resources2.Strings.ca(), Resources2.Strings.cB(), Resources2.Strings.cb(), 5));
                left.Children.Add(nameRow);
                if (!string.IsNullOrEmpty(app.Notes)) left.Children.Add(new TextBlock { Text = app.Notes, FontSize = 11, Foreground = CreateBrush(Resources2.Strings.cy()), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 3, 0, 0) });
                // The button label and style follow the app's current state: a turn-back-on action
                // when acceleration is off, a turn-off action otherwise.
                Button button = new Button { Content = app.IsAccelerationOff ? "Turn back on" : "Turn off", Style = (Style)FindResource(app.IsAccelerationOff ? Resources2.Strings.az() : Resources2.Strings.aZ()), Padding = new Thickness(12, 5, 12, 5), FontSize = 11.5, VerticalAlignment = VerticalAlignment.Center };
                button.Click += context.OnClick;
                Grid.SetColumn(button, 1);
                grid.Children.Add(left);
                grid.Children.Add(button);
                row.Child = grid;
                HwaAppsPanel.Children.Add(row);
            }
        }

        private void StartStutterScan()
        {
            // Does nothing while a scan or other work is running, or before systemInfo is loaded.
            if (stutterScanning || isBusy || systemInfo == null) return;
            // The flag is set before the scan is queued, so a second call right away is turned
            // away by the guard above.
            stutterScanning = true;
            RefreshTweakCounts();
            ShowToast("Scanning for stutter causes...", false);
            ThreadPool.QueueUserWorkItem(new WaitCallback(RunStutterScan));
        }

        private void ApplyAllStutterFixes()
        {
            // The licence check comes last in the || chain, so the prompt appears only when the
            // other conditions allow a fix.
            if (isBusy || systemInfo == null || lastStutterScan == null || !RequireProLicense("Fix all stutter causes")) return;
            StutterFixAllJob job = new StutterFixAllJob();
            job.Owner = this;
            job.Items = lastStutterScan.Items.Where(IsProfileActive).ToList();
            // If no finding is fixable, the method returns before setting isBusy or showing the
            // overlay.
            if (job.Items.Count == 0) return;
            // isBusy blocks other actions, and the overlay stays up while the job runs on the
            // thread pool.
            isBusy = true;
            LoadingOverlay.Visibility = Visibility.Visible;
            LoadingSubText.Text = "Fixing " + job.Items.Count + " stutter causes...";
            ThreadPool.QueueUserWorkItem(new WaitCallback(job.Run));
        }

        private void RunSingleStutterFix(ProfileSettings entry)
        {
            // Same guards as the fix-all path, with the finding's title passed to the licence
            // check, and a toast instead of the overlay.
            if (isBusy || systemInfo == null || entry == null || !RequireProLicense(entry.Title)) return;
            StutterFixJob job = new StutterFixJob();
            job.Owner = this;
            job.Profile = entry;
            isBusy = true;
            ShowToast("Fixing " + entry.Title + "...", false);
            ThreadPool.QueueUserWorkItem(new WaitCallback(job.Run));
        }

        private void ToggleSafetyLog(object sender, RoutedEventArgs e)
        {
            if (SafetyAdvancedPanel == null) return;
            // Toggles between Visible and Collapsed. The button label is then set to match the new
            // state.
            bool show = SafetyAdvancedPanel.Visibility != Visibility.Visible;
            SafetyAdvancedPanel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (BtnToggleSafetyLog != null) BtnToggleSafetyLog.Content = show ? "Hide log and tools" : "Show log and tools";
        }

        #endregion
    }
}
