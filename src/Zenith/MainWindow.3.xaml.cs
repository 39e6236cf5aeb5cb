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

        private void PostStatusText(string ba)
        {
            LogAppender appender = new LogAppender();
            appender.LogText = ba;
            appender.OwnerWindow = this;
            Dispatcher.BeginInvoke(new Action(appender.AppendLog));
        }

        private void PostLogLine(string ba)
        {
            BenchBadgeUpdater updater = new BenchBadgeUpdater();
            updater.GameName = ba;
            updater.OwnerWindow = this;
            Dispatcher.BeginInvoke(new Action(updater.ShowBenchBadge));
        }

        private void PostScanResult(PerformanceMetrics ba)
        {
            ApplyReportHandler handler = new ApplyReportHandler();
            handler.Report = ba;
            handler.OwnerWindow = this;
            Dispatcher.BeginInvoke(new Action(handler.ApplyReport));
        }

        private void PostProgressUpdate(SessionReport ba)
        {
            BenchFinisher finisher = new BenchFinisher();
            finisher.Result = ba;
            finisher.OwnerWindow = this;
            Dispatcher.BeginInvoke(new Action(finisher.FinishBench));
        }

        private void OnToastTimerTick(object ba, EventArgs bb)
        {
            toastTimer.Stop();
            FadeOutToast();
        }

        private void UseFastTelemetry(object ba, EventArgs bb)
        {
            if (telTimer != null) telTimer.Interval = TimeSpan.FromSeconds(3);
        }

        private void UseSlowTelemetry(object ba, EventArgs bb)
        {
            if (telTimer != null) telTimer.Interval = TimeSpan.FromSeconds(8);
        }

        private static bool MatchesExpectedName(string ba)
        {
            return ba.Equals(Resources2.Strings.h(), StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        private void OnRefreshRequested(object ba, EventArgs bb) => QueueDispatcherRefresh();

        private void OnRefreshTick(object ba, EventArgs bb) => QueueDispatcherRefresh();

        private void OnBoostToggleRequested(object ba, EventArgs bb)
        {
            Dispatcher.BeginInvoke(new Action(ToggleManualBoost));
        }

        private void OnApplyAllRequested(object ba, EventArgs bb)
        {
            Dispatcher.BeginInvoke(new Action(ApplyAllTweaks));
        }

        private void OnMiniHudRefreshRequested(object ba, EventArgs bb)
        {
            Dispatcher.BeginInvoke(new Action(RefreshMiniHud));
        }

        private void OnTrayRestoreClicked(object ba, EventArgs bb)
        {
            Dispatcher.BeginInvoke(new Action(ShowMainWindowFromTray));
        }

        private void OnTrayAutoStartToggled(object ba, EventArgs bb)
        {
            VrrToggleHandler handler = new VrrToggleHandler();
            handler.OwnerWindow = this;
            handler.Enabled = trayAutoStartItem.Checked;
            SettingsStore.Update(new Action<AppSettings>(handler.SetVrrCap));
            if (handler.Enabled)
            {
                if (cachedWorkCallback == null)
                {
                    cachedWorkCallback = new WaitCallback(RunBackgroundWork);
                }
                ThreadPool.QueueUserWorkItem(cachedWorkCallback);
            }
            else BoostController.SetAutostart(false);
            Dispatcher.BeginInvoke(new Action(handler.ShowVrrStatus));
        }

        private void OnUpdateTimerTick(object ba, EventArgs bb)
        {
            Dispatcher.BeginInvoke(new Action(ShutdownApplication));
        }

        private void ToggleManualBoost()
        {
            SetBoostMode(!boost.ManualBoost);
        }

        private void ApplyAllTweaks()
        {
            OnOptimizeAllClick(null, null);
        }

        private void RefreshMiniHud()
        {
            if (miniHud != null) miniHud.CycleCorner();
        }

        private void ShowMainWindowFromTray()
        {
            OnBackgroundRefreshClick(null, null);
        }

        private static void RunBackgroundWork(object ba)
        {
            Installer.ReportInstallation(null);
        }

        private void RestoreMainWindow()
        {
            ShowInTaskbar = true;
            Opacity = 1;
            Show();
            WindowState = WindowState.Normal;
            Activate();
        }

        #region Data Loading

        private void InitializeAppData(object ba)
        {
            try
            {
                ApplyLoadedState state = new ApplyLoadedState();
                state.OwnerWindow = this;
                state.SystemInfo = SystemProfile.Collect();
                SystemTweaks.ResetCachedState();
                GpuTuner.InitializeForGpu(state.SystemInfo.MainGpu);
                if (!isCaptureMode && GpuTuner.HasSavedOcProfile())
                {
                    Tuple<bool, string> nvidiaResult = GpuTuner.ReapplySavedOcProfile();
                    if (nvidiaResult.Item1)
                    {
                        Logger.Write(Resources2.Strings.JI() + nvidiaResult.Item2);
                    }
                }
                state.Games = InstallLocator.FindInstallations();
                NetworkAdapter fastRamConfigBeforeSafeMode = BenchmarkStore.c();
                BenchmarkStore.cky = state.Games;
                BenchmarkStore.Profile = fastRamConfigBeforeSafeMode;
                state.RestoreResult = null;
                if (!isCaptureMode)
                {
                    state.RestoreResult = SystemTweaks.ApplyOptimizations(state.SystemInfo, state.Games);
                    AccelerationSwitcher.RestoreLockedApps(); PriorityManager.RestorePriorities(); // an app or Windows update may have undone them
                }
                state.Tweaks = BenchmarkStore.A(state.SystemInfo);
                foreach (ComponentStatus k in state.Tweaks)
                {
                    k.Refresh();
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
                state.HardwareAudit = ReportBuilder2.A(state.SystemInfo);
                state.OcGuideReport = global::Benchmarking.ReportBuilder.BuildReport(state.SystemInfo, state.HardwareAudit);
                state.LoadStatus = BenchmarkStore.GetSummary();
                Dispatcher.BeginInvoke(new Action(state.ApplyState));
            }
            catch (Exception ex)
            {
                LoadFailureHandler failure = new LoadFailureHandler();
                failure.Error = ex;
                failure.OwnerWindow = this;
                Dispatcher.BeginInvoke(new Action(failure.ShowFailure));
            }
        }

        private void PollLiveGameFps(object ba)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(liveFpsLock, ref lockTaken);
                if (realExit || bench.IsRunning || Benchmark.IsRunning || boost.RunningGamePid == 0)
                    return;

                if (!liveGameFps.IsActive)
                    liveGameFps.Start();

                liveGameFps.SetTargetProcess(boost.IsRunningGameFocused ? boost.RunningGamePid : 0u);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(liveFpsLock);
            }
        }

        private void StopLiveGameFps(object ba)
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

        private static bool IsApplicableTweak(ComponentStatus ba)
        {
            return ba.IsDetected && ba.IsVisible;
        }

        private static bool IsTweakUnlocked(ComponentStatus ba)
        {
            return !ba.IsReady;
        }

        private static bool IsHwaAppEnabled(UpdateInfo2 ba)
        {
            return !ba.IsDefault;
        }

        private static bool HasProcessFlag(UpdateOptions ba)
        {
            return ba.IsFound;
        }

        private static string GetProcessName(UpdateOptions ba)
        {
            return ba.Game;
        }

        private void LoadTweakStates(object ba)
        {
            try { SystemTweaks.CleanTempFiles(); } catch { }
            SystemTweaks.ResetCachedState();
            List<ComponentStatus> list = tweaks;
            if (tweakAppliedFilter == null)
            {
                tweakAppliedFilter = new Func<ComponentStatus, bool>(IsCurrentTypeTweak);
            }
            ComponentStatus k = list.FirstOrDefault(tweakAppliedFilter);
            if (k != null)
            {
                try
                {
                    k.Refresh();
                }
                catch
                {
                }
            }
            Dispatcher.BeginInvoke(new Action(OnTweaksApplied));
        }

        private static bool IsCurrentTypeTweak(ComponentStatus ba)
        {
            return ba.Name == Resources2.Strings.Ji();
        }

        private void OnTweaksApplied()
        {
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

        private static bool IsShownInMainGroup(ComponentStatus ba)
        {
            return ba.IsDetected && ba.IsVisible && (ba.Location == Resources2.Strings.o() || ba.Location == Resources2.Strings.bD() || ba.Location == Resources2.Strings.bd());
        }

        private static bool IsReadyTweak(ComponentStatus ba)
        {
            return ba.IsReady;
        }

        private static bool IsShownInSecondGroup(ComponentStatus ba)
        {
            return ba.IsDetected && ba.IsVisible && (ba.Location == Resources2.Strings.bE());
        }

        private static bool IsReadyStatus(ComponentStatus ba)
        {
            return ba.IsReady;
        }

        private static bool IsShownInThirdGroup(ComponentStatus ba)
        {
            return ba.IsDetected && ba.IsVisible && ba.Location == Resources2.Strings.dB();
        }

        private static bool IsNotReady(ComponentStatus ba)
        {
            return !ba.IsReady;
        }

        private static bool IsConfigEntryEnabled(ConfigEntry ba)
        {
            return ba.IsEnabled;
        }

        private static bool IsCustomUpdate(UpdateInfo2 ba)
        {
            return !ba.IsDefault;
        }

        private static bool IsDetectedAndVisible(ComponentStatus ba)
        {
            return ba.IsDetected && ba.IsVisible;
        }

        private static bool IsVisibleAndReady(ComponentStatus ba)
        {
            return ba.IsDetected && ba.IsVisible && ba.IsReady;
        }

        private static bool IsMatchingProfileDefault(ProfileSettings ba)
        {
            return ba.ProfileDefault == Resources2.Strings.BJ() || ba.ProfileDefault == Resources2.Strings.bw();
        }

        private static bool IsOptionEnabled(UpdateOptions ba)
        {
            return ba.IsFound;
        }

        private static bool IsNotSilent(UpdateOptions ba)
        {
            return !ba.IsApplied;
        }

        private static bool IsVisibleAndPending(ComponentStatus ba)
        {
            return ba.IsDetected && ba.IsVisible && !ba.IsReady;
        }

        private static bool IsNotDefaultUpdate(UpdateInfo2 ba)
        {
            return !ba.IsDefault;
        }

        private static bool IsInMainGroup(ComponentStatus ba)
        {
            return ba.Location == Resources2.Strings.o() || ba.Location == Resources2.Strings.bD() || ba.Location == Resources2.Strings.bd();
        }

        private static bool IsInSecondGroup(ComponentStatus ba)
        {
            return ba.Location == Resources2.Strings.bE();
        }

        private static bool IsInThirdGroup(ComponentStatus ba)
        {
            return ba.Location == Resources2.Strings.dB();
        }

        private static bool IsEnabledAndAudible(UpdateOptions ba)
        {
            return ba.IsFound && !ba.IsApplied;
        }

        private static int GetRequiredRank(ComponentStatus ba)
        {
            return (!ba.IsRequired) ? 0 : 1;
        }

        private static int GetParentOrder(ComponentStatus ba)
        {
            return (int)ba.Parent;
        }

        private static bool IsReadyComponent(ComponentStatus ba)
        {
            return ba.IsReady;
        }

        private static bool IsVisiblePending(ComponentStatus ba)
        {
            return ba.IsVisible && !ba.IsReady;
        }

        private static bool IsVisibleTweak(ComponentStatus ba)
        {
            return ba.IsVisible;
        }

        private static bool IsHiddenTweak(ComponentStatus ba)
        {
            return !ba.IsVisible;
        }

        private static bool IsReadyEntry(ComponentStatus ba)
        {
            return ba.IsReady;
        }

        private void OnRunTweaksClicked(object ba, RoutedEventArgs bb)
        {
            ApplyAllStutterFixes();
        }

        private void RefreshWindowState(object ba)
        {
            StutterScanFinish finish = new StutterScanFinish();
            finish.Owner = this;
            finish.Result = global::Acceleration.ReportBuilder.BuildReport(systemInfo, tweaks, boost);
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private static bool IsProfileActive(ProfileSettings ba)
        {
            return ba.IsActive;
        }

        private static bool IsDefaultUpdate(UpdateInfo2 ba)
        {
            return ba.IsDefault;
        }

        private void OnScanButtonClick(object ba, RoutedEventArgs bb)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.LoadCpuData));
        }

        private void OnDisableAllHwaClick(object ba, RoutedEventArgs bb)
        {
            if (!RequireProLicense("Turn off hardware acceleration in every app")) return;
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.LoadProcessData));
        }

        private void OnRefreshGpuDataClicked(object ba, RoutedEventArgs bb)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.LoadGpuData));
        }

        private void LoadGpuData(object ba)
        {
            CountResultFinish finish = new CountResultFinish();
            finish.Owner = this;
            finish.Count = AccelerationSwitcher.CloseTargetProcesses();
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private void LoadCpuData(object ba)
        {
            AppsLoadedFinish finish = new AppsLoadedFinish();
            finish.Owner = this;
            finish.Apps = AccelerationSwitcher.GetAccelerationTargets();
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private void LoadProcessData(object ba)
        {
            ReportFinish finish = new ReportFinish();
            finish.Owner = this;
            finish.Counts = AccelerationSwitcher.ReapplyAllTargets();
            finish.Apps = AccelerationSwitcher.GetAccelerationTargets();
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private static bool HasCustomPriority(ProcessEntry ba)
        {
            return !(ba.Priority == CpuPriorityLevel.Normal);
        }

        private void LoadPriorityData(object ba)
        {
            CpuPriorityFinish finish = new CpuPriorityFinish();
            finish.Owner = this;
            finish.Count = PriorityManager.ApplyDefaultPriorities(systemInfo, games);
            finish.Items = PriorityManager.GetProcessEntries(games);
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private void LoadPriorityCounts(object ba)
        {
            CpuPriorityCountFinish finish = new CpuPriorityCountFinish();
            finish.Owner = this;
            finish.Count = PriorityManager.ClearAllRules();
            finish.Items = PriorityManager.GetProcessEntries(games);
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private static bool IsMemoryScanEnabled(ReportOptions ba)
        {
            return ba.ScanMemory;
        }

        private CheckBox CreateCheckBox(string ba, bool bb, Action<bool> bc)
        {
            CheckBoxHandler handler = new CheckBoxHandler();
            handler.Callback = bc;
            handler.Owner = this;
            handler.CheckBox = new CheckBox
            {
                Content = ba,
                IsChecked = bb,
                Foreground = CreateBrush(Resources2.Strings.bk()),
                FontSize = 11,
                Margin = new Thickness(0, 0, 12, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                Cursor = Cursors.Hand
            };
            handler.CheckBox.Click += new RoutedEventHandler(handler.OnClick);
            return handler.CheckBox;
        }

        private void DisableBoostSafely(object ba)
        {
            try { boost.PurgeStandby(false); } catch { }
        }

        private void LoadQuickSettings(object ba)
        {
            DriverBackupFinish finish = new DriverBackupFinish();
            finish.Owner = this;
            finish.Result = BackupService.CreateBackup(new Action<string, int>(ReportBackupProgress));
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private void ReportBackupProgress(string ba, int bb)
        {
            DriverProgressUpdate update = new DriverProgressUpdate();
            update.Text = ba;
            update.Percent = bb;
            update.Owner = this;
            Dispatcher.BeginInvoke(new Action(update.Apply));
        }

        private void RestoreDriverBackup(object ba)
        {
            DriverRestoreFinish finish = new DriverRestoreFinish();
            finish.Owner = this;
            finish.Result = BackupService.RestoreLatestBackup(new Action<string, int>(ReportRestoreProgress));
            Dispatcher.BeginInvoke(new Action(finish.Apply));
        }

        private void ReportRestoreProgress(string ba, int bb)
        {
            DriverRestoreProgress update = new DriverRestoreProgress();
            update.Text = ba;
            update.Percent = bb;
            update.Owner = this;
            Dispatcher.BeginInvoke(new Action(update.Apply));
        }

        private static bool IsOptionActive(UpdateOptions ba)
        {
            return ba.IsFound;
        }

        private static bool IsOptionDisabled(UpdateOptions ba)
        {
            return !ba.IsFound;
        }

        private static bool IsNotSilentOption(UpdateOptions ba)
        {
            return !ba.IsApplied;
        }

        private static bool IsNotSilentEntry(UpdateOptions ba)
        {
            return !ba.IsApplied;
        }

        private static string GetOptionMessage(UpdateOptions ba)
        {
            return ba.Game;
        }

        private bool HasMatchingTweak(string ba)
        {
            NameMatchFilter filter = new NameMatchFilter();
            filter.Name = ba;
            return tweaks.Any(new Func<ComponentStatus, bool>(filter.Matches));
        }

        private void OnNetTestClicked(object ba, RoutedEventArgs bb)
        {
            ConfirmAndRunNetTest();
        }

        #endregion

        #region UI Element Generators

        private static Border CreateStatCard(string ba, string bb, string bc, string bd, int be)
        {
            Border border = new Border
            {
                Background = CreateBrush(Resources2.Strings.dP()),
                BorderBrush = CreateBrush(Resources2.Strings.Jj()),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(9),
                Padding = new Thickness(12, 10, 12, 10),
                Margin = new Thickness(be == 0 ? 0 : 6, 0, be == 3 ? 0 : 6, 0)
            };

            StackPanel v95 = new StackPanel();

            v95.Children.Add(new TextBlock
            {
                Text = ba,
                FontSize = 10,
                FontWeight = FontWeights.SemiBold,
                Foreground = CreateBrush(Resources2.Strings.cC())
            });

            v95.Children.Add(new TextBlock
            {
                Text = bb,
                FontSize = 20,
                FontWeight = FontWeights.Bold,
                Foreground = CreateBrush(Resources2.Strings.Cb()),
                Margin = new Thickness(0, 3, 0, 0)
            });

            v95.Children.Add(new TextBlock
            {
                Text = bc,
                FontSize = 11,
                Foreground = CreateBrush(Resources2.Strings.bk()),
                Margin = new Thickness(0, 2, 0, 0),
                TextWrapping = TextWrapping.Wrap
            });

            if (!string.IsNullOrEmpty(bd))
            {
                v95.Children.Add(new TextBlock
                {
                    Text = bd,
                    FontSize = 10.5,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = CreateBrush(Resources2.Strings.ew()),
                    Margin = new Thickness(0, 3, 0, 0)
                });
            }

            border.Child = v95;
            Grid.SetColumn(border, be);

            return border;
        }

        #endregion

        #region Dashboard & Diagnostics

        private static bool IsEnabledTweak(ComponentStatus ba)
        {
            return ba.IsEnabled;
        }

        private static bool IsDetectedInThirdGroup(ComponentStatus ba)
        {
            return ba.IsDetected && ba.Location == Resources2.Strings.dB();
        }

        #endregion

        #region Report Entries

        private static int GetRequiredRankForSort(ComponentStatus ba)
        {
            return (!ba.IsRequired) ? 0 : 1;
        }

        private static int GetLockedRank(ReportInfo ba)
        {
            return (!ba.NeedsManualReview) ? 0 : 1;
        }

        private static string GetAltLabel(ReportInfo ba)
        {
            return ba.Name;
        }

        private static int GetLockedOrder(ReportInfo ba)
        {
            return (!ba.NeedsManualReview) ? 0 : 1;
        }

        private static long GetStartedTicks(ReportInfo ba)
        {
            return ba.SizeBytes;
        }

        private static string GetAltLabelText(ReportInfo ba)
        {
            return ba.Name;
        }

        private static bool IsHiddenUnlocked(ReportInfo ba)
        {
            return ba.IsSelected && !ba.NeedsManualReview;
        }

        private static long GetClampedTicks(ReportInfo ba)
        {
            return Math.Max(0L, ba.SizeBytes);
        }

        private static bool IsUnlocked(ReportInfo ba)
        {
            return !ba.NeedsManualReview;
        }

        private static bool IsLockedInfo(ReportInfo ba)
        {
            return ba.NeedsManualReview;
        }

        private void LoadSystemInfo(object ba)
        {
            AppListRefresher refresher = new AppListRefresher();
            refresher.Owner = this;
            refresher.Apps = UninstallCleaner.GetInstalledApps();
            Dispatcher.BeginInvoke(new Action(refresher.RefreshApps));
        }

        private static bool IsHiddenAndUnlocked(ReportInfo ba)
        {
            return ba.IsSelected && !ba.NeedsManualReview;
        }

        private static long GetClampedStartTicks(ReportInfo ba)
        {
            return Math.Max(0L, ba.SizeBytes);
        }

        private static string FormatAltLabel(ReportInfo ba)
        {
            return Resources2.Strings.JK() + ba.Name;
        }

        #endregion

        #region Driver Control

        private void ApplyGpuSettings(object ba)
        {
            GpuTuningCompletion completion = new GpuTuningCompletion();
            completion.Owner = this;
            try
            {
                UsageThresholds driverInstallationInfo = GpuTuner.LoadSavedOcProfile();
                if (driverInstallationInfo == null || driverInstallationInfo.PeakValue <= 0)
                {
                    ThermalStatus recommendedDriver = GpuTuner.LoadCalibration();
                    string text = (recommendedDriver != null && recommendedDriver.PeakTemperature >= 82) ? Resources2.Strings.JL() : Resources2.Strings.Jk();
                    int num = (recommendedDriver != null) ? recommendedDriver.PeakClock : 0;
                    int num2 = (recommendedDriver != null) ? recommendedDriver.PeakTemperature : 0;
                    driverInstallationInfo = GpuTuner.BuildTuningProfile(systemInfo.MainGpu, text, num, num2);
                }
                completion.Result = GpuTuner.ApplyAmdDirectTune(driverInstallationInfo, true);
                if (completion.Result.Item1) GpuTuner.SaveOcProfile(driverInstallationInfo);
            }
            catch (Exception ex)
            {
                completion.Result = Tuple.Create<bool, string>(false, Resources2.Strings.Jl() + ex.Message);
            }
            Dispatcher.BeginInvoke(new Action(completion.CompleteGpuTuning));
        }

        #endregion

        #region Memory & Status Loading

        private void LoadHwaAndCpuPriority(object ba)
        {
            GpuDriverInstallCompletion completion = new GpuDriverInstallCompletion();
            completion.Owner = this;
            completion.Result = GpuTuner.UpdateDriverWithProgress(systemInfo.MainGpu, new Action<string, int>(OnStatusUpdated));
            completion.Gpu = SystemProfile.Collect();
            SystemTweaks.ResetCachedState();

            try
            {
                BoostSettingsApplier applier = new BoostSettingsApplier();
                applier.Parent = completion;
                applier.Result = BenchmarkStore.GetSummary();
                SettingsStore.Update(new Action<AppSettings>(applier.ApplyBoostSettings));
            }
            catch { }

            hwaApps = AccelerationSwitcher.GetAccelerationTargets();
            cpuPrioItems = PriorityManager.GetProcessEntries(games);
            foreach (ComponentStatus ok in tweaks)
            {
                ok.Refresh();
            }

            Dispatcher.BeginInvoke(new Action(completion.CompleteGpuDriverInstall));
        }

        private void OnStatusUpdated(string ba, int bb)
        {
            UpdateProgressReporter reporter = new UpdateProgressReporter();
            reporter.Text = ba;
            reporter.Percent = bb;
            reporter.Owner = this;
            Dispatcher.BeginInvoke(new Action(reporter.ReportUpdateProgress));
        }

        #endregion

        #region Scan Logic

        private static bool HasServiceAction(ServiceEntry ba)
        {
            return (ba.Payload != null || !string.IsNullOrEmpty(ba.Command)) && ba.Category != Resources2.Strings.Ez();
        }

        private static bool IsExcludedCategory(ServiceEntry ba)
        {
            return ba.Category == Resources2.Strings.Ez();
        }

        private static bool IsEnabledServiceAction(ServiceEntry ba)
        {
            return ba.Enabled && ba.Category != Resources2.Strings.Ez() && (ba.Payload != null || !string.IsNullOrEmpty(ba.Command));
        }

        private static bool IsEnabledServiceEntry(ServiceEntry ba)
        {
            return ba.Enabled && ba.Category != Resources2.Strings.Ez() && (ba.Payload != null || !string.IsNullOrEmpty(ba.Command));
        }

        private void RefreshScanResults(object ba)
        {
            UpdateInstallWithoutScan completion = new UpdateInstallWithoutScan();
            completion.Owner = this;
            completion.Result = DriverUpdateManager.InstallUpdates(lastUpdateScan.Entries, new Action<string, int>(OnScanProgress));
            completion.Gpu = SystemProfile.Collect();

            if (completion.Result.Minimum > 0 && completion.Gpu.MainGpu != null)
            {
                try
                {
                    List<ComponentStatus> list = tweaks;
                    if (managedTweakFilter == null)
                    {
                        managedTweakFilter = new Func<ComponentStatus, bool>(IsActiveTypeTweak);
                    }
                    bool hasAmd = list.Any(managedTweakFilter);
                    List<ComponentStatus> list2 = tweaks;
                    if (activeTweakFilter == null)
                    {
                        activeTweakFilter = new Func<ComponentStatus, bool>(IsActiveAltTweak);
                    }
                    bool hasIntel = list2.Any(activeTweakFilter);
                    if (hasAmd) SystemTweaks.ApplyGpuDriverTweaks(completion.Gpu);
                    if (hasIntel && completion.Gpu.MainGpu.IsNvidia && DriverSettings.IsSupported()) DriverSettings.ApplySettings();
                }
                catch { }
            }

            SystemTweaks.ResetCachedState();
            try
            {
                UpdateBoostApplier applier = new UpdateBoostApplier();
                applier.Parent = completion;
                applier.Result = BenchmarkStore.GetSummary();
                SettingsStore.Update(new Action<AppSettings>(applier.ApplyUpdateBoost));
            }
            catch { }
            hwaApps = AccelerationSwitcher.GetAccelerationTargets();
            cpuPrioItems = PriorityManager.GetProcessEntries(games);
            foreach (ComponentStatus ok in tweaks)
            {
                ok.Refresh();
            }

            Dispatcher.BeginInvoke(new Action(completion.CompleteUpdateInstallNoScan));
        }

        private void OnScanProgress(string ba, int bb)
        {
            UpdateStatusReporter reporter = new UpdateStatusReporter();
            reporter.Text = ba;
            reporter.Percent = bb;
            reporter.Owner = this;
            Dispatcher.BeginInvoke(new Action(reporter.ShowUpdateStatus));
        }

        #endregion

        #region List Filtering

        private static bool IsActiveTypeTweak(ComponentStatus ba)
        {
            return ba.Name == Resources2.Strings.JM() && ba.IsReady;
        }

        private static bool IsActiveAltTweak(ComponentStatus ba)
        {
            return ba.Name == Resources2.Strings.Jm() && ba.IsReady;
        }

        private static bool IsStartupEntryEnabled(StartupEntry ba)
        {
            return ba.IsEnabled;
        }

        private static string TrimText(string ba)
        {
            return ba.Trim();
        }

        private static bool IsUserProcessName(string ba)
        {
            return !string.IsNullOrEmpty(ba) && !ba.StartsWith(Resources2.Strings.JN(), StringComparison.OrdinalIgnoreCase) && !ba.StartsWith(Resources2.Strings.Jn(), StringComparison.OrdinalIgnoreCase) && !ba.StartsWith(Resources2.Strings.JO(), StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Tweak and app lists, stutter fixes

        private void RebuildTweaksList()
        {
            if (TweaksListPanel == null) return;
            TweaksListPanel.Children.Clear();
            SectionFilterState section = new SectionFilterState();
            section.Category = activeCategory;
            List<ComponentStatus> items = tweaks.Where(section.Matches).OrderByDescending(GetRequiredRank).ThenBy(GetParentOrder).ToList();
            List<ComponentStatus> shown = items.Where(IsVisibleTweak).ToList();
            List<ComponentStatus> optional = items.Where(IsHiddenTweak).ToList();
            int pending = shown.Count(IsVisiblePending);
            if (SecTitleTxt != null) SecTitleTxt.Text = activeCategory;
            if (SecCountPill != null) SecCountPill.Text = items.Count(IsReadyComponent) + " / " + items.Count;
            if (SecSubTxt != null) SecSubTxt.Text = pending == 0 ? "Every tweak of this category is applied." : pending + " tweaks of this category are not applied yet.";
            if (SecHwProfileTxt != null && systemInfo != null) SecHwProfileTxt.Text = systemInfo.HardwareProfileTag;
            if (BtnApplySection != null) BtnApplySection.IsEnabled = !isBusy && pending > 0;
            // The network test's card heads the Network tweaks, the pro game configs card the GPU tweaks.
            if (activeCategory == Resources2.Strings.NetworkCategory()) TweaksListPanel.Children.Add(BuildResultCard());
            if (activeCategory == Resources2.Strings.bD() && proGameConfigs != null) TweaksListPanel.Children.Add(BuildProConfigCard());
            for (int i = 0; i < shown.Count; i++)
                TweaksListPanel.Children.Add(BuildSettingRow(shown[i], i == shown.Count - 1 && optional.Count == 0));
            if (optional.Count == 0) return;

            CategoryGroupContext group = new CategoryGroupContext();
            group.Window = this;
            group.CategoryName = activeCategory;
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
            List<UpdateInfo2> apps = hwaApps ?? new List<UpdateInfo2>();
            int pending = apps.Count(IsHwaAppEnabled);
            if (HwaBadgeTxt != null) HwaBadgeTxt.Text = pending.ToString();
            if (HwaSummaryTxt != null)
                HwaSummaryTxt.Text = apps.Count == 0 ? "No installed app with a hardware acceleration setting was found."
                    : pending == 0 ? "Hardware acceleration is off in all " + apps.Count + " apps."
                    : pending + " of " + apps.Count + " apps still use hardware acceleration and take GPU time from your games.";
            if (BtnDisableAllHwa != null) BtnDisableAllHwa.IsEnabled = pending > 0 && !isBusy;
            for (int i = 0; i < apps.Count; i++)
            {
                HwaAppContext context = new HwaAppContext();
                context.Entry = apps[i];
                context.Owner = this;
                UpdateInfo2 app = context.Entry;
                Border row = new Border { BorderBrush = CreateBrush(Resources2.Strings.BN()), BorderThickness = new Thickness(0, 0, 0, i == apps.Count - 1 ? 0 : 1), Padding = new Thickness(16, 11, 16, 11) };
                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                StackPanel left = new StackPanel { Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center };
                WrapPanel nameRow = new WrapPanel { Orientation = Orientation.Horizontal };
                nameRow.Children.Add(new TextBlock { Text = app.DisplayName, FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = CreateBrush(app.IsDefault ? Resources2.Strings.bk() : Resources2.Strings.ag()), VerticalAlignment = VerticalAlignment.Center });
                if (!string.IsNullOrEmpty(app.DownloadUrl)) nameRow.Children.Add(CreateBadge(app.DownloadUrl.ToUpperInvariant(), Resources2.Strings.bZ(), Resources2.Strings.bk(), 8));
                if (app.IsRequired) nameRow.Children.Add(CreateBadge(Resources2.Strings.ca(), Resources2.Strings.cB(), Resources2.Strings.cb(), 5));
                left.Children.Add(nameRow);
                if (!string.IsNullOrEmpty(app.Notes)) left.Children.Add(new TextBlock { Text = app.Notes, FontSize = 11, Foreground = CreateBrush(Resources2.Strings.cy()), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 3, 0, 0) });
                Button button = new Button { Content = app.IsDefault ? "Turn back on" : "Turn off", Style = (Style)FindResource(app.IsDefault ? Resources2.Strings.az() : Resources2.Strings.aZ()), Padding = new Thickness(12, 5, 12, 5), FontSize = 11.5, VerticalAlignment = VerticalAlignment.Center };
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
            if (stutterScanning || isBusy || systemInfo == null) return;
            stutterScanning = true;
            RefreshTweakCounts();
            ShowToast("Scanning for stutter causes...", false);
            ThreadPool.QueueUserWorkItem(new WaitCallback(RefreshWindowState));
        }

        private void ApplyAllStutterFixes()
        {
            if (isBusy || systemInfo == null || lastStutterScan == null || !RequireProLicense("Fix all stutter causes")) return;
            ScanAllJob job = new ScanAllJob();
            job.Owner = this;
            job.Items = lastStutterScan.Items.Where(IsProfileActive).ToList();
            if (job.Items.Count == 0) return;
            isBusy = true;
            LoadingOverlay.Visibility = Visibility.Visible;
            LoadingSubText.Text = "Fixing " + job.Items.Count + " stutter causes...";
            ThreadPool.QueueUserWorkItem(new WaitCallback(job.Run));
        }

        private void RunSingleStutterFix(ProfileSettings entry)
        {
            if (isBusy || systemInfo == null || entry == null || !RequireProLicense(entry.ProfileId)) return;
            ScanBoostJob job = new ScanBoostJob();
            job.Owner = this;
            job.Profile = entry;
            isBusy = true;
            ShowToast("Fixing " + entry.ProfileId + "...", false);
            ThreadPool.QueueUserWorkItem(new WaitCallback(job.Run));
        }

        private void ToggleSafetyLog(object ba, RoutedEventArgs bb)
        {
            if (SafetyAdvancedPanel == null) return;
            bool show = SafetyAdvancedPanel.Visibility != Visibility.Visible;
            SafetyAdvancedPanel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (BtnToggleSafetyLog != null) BtnToggleSafetyLog.Content = show ? "Hide log and tools" : "Show log and tools";
        }

        #endregion
    }
}
