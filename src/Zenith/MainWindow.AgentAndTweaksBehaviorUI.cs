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
        private void AddSpecRow(string ba, string bb, bool bc = false)
        {
            Border bd = new Border
            {
                BorderBrush = (Brush)CreateBrush(Strings.BN()),
                BorderThickness = new Thickness(0.0, 0.0, 0.0, (double)(bc ? 0 : 1)),
                Padding = new Thickness(16.0, 10.0, 16.0, 10.0)
            };
            Grid be = new Grid();
            be.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(180.0, GridUnitType.Pixel)
            });
            be.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });
            be.Children.Add(new TextBlock
            {
                Text = ba,
                FontSize = 12.0,
                FontWeight = FontWeights.Medium,
                Foreground = (Brush)CreateBrush(Strings.bN()),
                VerticalAlignment = VerticalAlignment.Center
            });
            TextBlock bf = new TextBlock
            {
                Text = bb,
                FontFamily = new FontFamily(Strings.bL()),
                FontSize = 12.0,
                Foreground = (Brush)CreateBrush(Strings.ag()),
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn((UIElement)bf, 1);
            be.Children.Add((UIElement)bf);
            bd.Child = (UIElement)be;
            FullSpecList.Children.Add((UIElement)bd);
        }

        private bool IsProLicensed
        {
            get
            {
                Badge bc = LicenseManager.ActiveLicense;
                return bc != null && bc.IsPinned;
            }
        }

        private bool RequireProLicense(string ba)
        {
            if (IsProLicensed)
                return true;
            LicenseWindow bb = new LicenseWindow(Strings.gv() + ba + Strings.Gj())
            {
                Owner = (Window)this
            };
            bool? bc = bb.ShowDialog();
            Badge bd;
            if (bc.GetValueOrDefault() && bc == true && bb.ActivatedOk)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(ResetLibraryState));
                RefreshTweakSummary();
                RefreshLicenseUi();
                bd = LicenseManager.ActiveLicense;
                ShowToast(Strings.gW() + ((bd != null) ? bd.BadgeText : Strings.gw()) + Strings.Gj(), false);
                return true;
            }
            return false;
        }

        private void OnLicenseActivateClick(object ba, RoutedEventArgs bb) => RequireProLicense(Strings.gX());

        private void RefreshLicenseUi()
        {
            Badge bc = LicenseManager.ActiveLicense;
            bool bd = bc != null && bc.IsPinned;
            if (bd)
            {
                LicBadgeTxt.Text = bc.BadgeText;
                LicDetailsTxt.Text = Strings.gx() + bc.Subtitle + (string.IsNullOrEmpty(bc.Hint) ? Strings.DefaultText() : (Strings.gY() + bc.Hint));
            }
            else
            {
                LicBadgeTxt.Text = Strings.aT();
                LicDetailsTxt.Text = Strings.gx() + LicenseManager.ComputeMachineId() + Strings.gy();
            }
            if (BtnSafetyActivate != null)
                BtnSafetyActivate.Visibility = bd ? Visibility.Collapsed : Visibility.Visible;
            if (BtnSafetyDeactivate != null)
                BtnSafetyDeactivate.Visibility = bd ? Visibility.Visible : Visibility.Collapsed;
            int count = KeyValueStore.Count;
            BackupStatusTxt.Text = (count > 0) ? (string.Concat(new object[]
            {
                count,
                Strings.gz(),
                (count == 1) ? Strings.DefaultText() : Strings.al(),
                Strings.HA()
            })) : Strings.gZ();
            BtnSafetyRevert.IsEnabled = (count > 0 || File.Exists(StorageLocation.ResolvePath(Strings.av())));
        }

        private void OnCopyReportClick(object ba, RoutedEventArgs bb)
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

        private void OnRevertBackupClick(object ba, RoutedEventArgs bb)
        {
            MessageBoxResult bc = MessageBox.Show(Strings.HB(), Strings.Hb(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (bc == MessageBoxResult.Yes)
            {
                LicenseManager.DeactivateLicense();
                boost.SetActive(false); // as a revocation: the boost and its Pro options off, and off at the next start
                boost.Save();
                RefreshTweakSummary();
                RefreshLicenseUi();
                ShowToast(Strings.HC(), false);
            }
        }

        private void OnRemoveBloatClick(object ba, RoutedEventArgs bb)
        {
            BloatRemovalWorker worker = new BloatRemovalWorker();
            worker.Window = this;
            if (isBusy || bloatItems.Count == 0)
                return;
            if (!RequireProLicense(Strings.Hc()))
                return;
            worker.Items = bloatItems.Where(new Func<ConfigEntry, bool>(IsCtpEnabled)).ToList<ConfigEntry>();
            if (worker.Items.Count == 0)
            {
                ShowToast(Strings.HD(), false);
                return;
            }
            isBusy = true;
            BtnRemoveBloat.IsEnabled = false;
            if (BloatProgressPanel != null)
                BloatProgressPanel.Visibility = Visibility.Visible;
            if (BloatProgressBar != null)
                BloatProgressBar.Value = 4.0;
            if (BloatProgressTxt != null)
                BloatProgressTxt.Text = Strings.Hd() + worker.Items.Count + Strings.HE();
            ThreadPool.QueueUserWorkItem(new WaitCallback(worker.RunBloatRemoval));
        }

        private void OnQuickLowerProcsClick(object ba, RoutedEventArgs bb)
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
            worker.FailedCount = ServiceManager.CountProcesses();
            ThreadPool.QueueUserWorkItem(new WaitCallback(worker.RunQuickOptimize));
        }

        private void OnStartScanClick(object ba, RoutedEventArgs bb)
        {
            if (isBusy)
                return;
            isBusy = true;
            ShowToast(Strings.HF(), false);
            ThreadPool.QueueUserWorkItem(new WaitCallback(BuildCleanupReport));
        }

        private void OnRestoreDefaultsClick(object ba, RoutedEventArgs bb)
        {
            MessageBoxResult bc = MessageBox.Show(Strings.Hf(), Strings.HG(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (bc == MessageBoxResult.Yes)
            {
                Logger.Write(Strings.Hg());
                ProcessRunner.RunProcess(Strings.HH(), Strings.Hh(), 60000);
                ShowToast(Strings.HI(), false);
            }
        }

        private void OnShowInfoClick(object ba, RoutedEventArgs bb) => OpenUrl(Strings.Hi(), Strings.HJ());

        private void OnVerifySystemClick(object ba, RoutedEventArgs bb)
        {
            if (isBusy || systemInfo == null)
                return;
            if (!RequireProLicense(Strings.Hj()))
                return;
            TagGroup bc = BloatRemover.A(systemInfo, (SessionReport)null);
            if (!bc.IsLocked)
            {
                ShowToast(Strings.HK(), false);
                return;
            }
            bool bd = BloatRemover.ApplyRecommended(systemInfo);
            bloatItems = BloatRemover.LoadItems(); PopulateBloatList(); // the list next to the button still showed the removed apps
            RebuildTweaksList();
            RefreshLicenseUi();
            if (bd)
                SoundPlayer.Play(LogLevel.Success);
            ShowToast(bd ? Strings.HL() : Strings.Hk(), !bd);
        }

        private void OnApplyCategoryClick(object ba, RoutedEventArgs bb)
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
            if (runner.Tweaks.Any(new Func<ComponentStatus, bool>(IsTweakFlagged)))
            {
                MessageBoxResult bc = MessageBox.Show(Strings.Hn() + runner.Tweaks.Count + Strings.go() + runner.Category + Strings.HO(), Strings.Hl() + runner.Category, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (bc != MessageBoxResult.Yes)
                    return;
            }
            isBusy = true;
            ShowToast(Strings.Bt() + runner.Tweaks.Count + Strings.go() + runner.Category + Strings.Ho(), false);
            ThreadPool.QueueUserWorkItem(new WaitCallback(runner.RunBatch));
        }

        private void OnConfirmLoadingClick(object ba, RoutedEventArgs bb)
        {
            if (isBusy)
                return;
            MessageBoxResult bc = MessageBox.Show(Strings.HP(), Strings.Hp(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (bc != MessageBoxResult.Yes)
                return;
            isBusy = true;
            this.LoadingOverlay.Visibility = Visibility.Visible;
            LoadingSubText.Text = Strings.HQ();
            ThreadPool.QueueUserWorkItem(new WaitCallback(RunTweaksAsync));
        }

        private void OnPollTick(object ba, EventArgs bb) => PushCloudData(false, null);

        private ActivationFilter BuildSnapshot(Reading ba, string bb, bool bc, double bd, double be, double bf, TuningSnapshot bg)
        {
            var cloudMetrics = new ActivationFilter
            {
                Text1 = (bb ?? Strings.DefaultText()),
                Text2 = (string.IsNullOrEmpty(bb) ? Strings.DefaultText() : InstallLocator.GetProductCategory(bb)),
                Count7 = ((tweaks != null && tweaks.Count > 0) ? BenchmarkStore.A(tweaks) : 0),
                Flag = (GpuTuner.HasSavedOcProfile() || KeyValueStore.Contains(Strings.EF()) || KeyValueStore.Contains(Strings.Ef()) || boost.IsGpuOcCurrentlyActive),
                Count5 = ServiceManager.CountProcesses(),
                Metric11 = NativeSystemInfo.GetUserCpuSeconds()
            };
            MemoryInfo bi = (ba != null) ? ba.Source : NativeSystemInfo.GetMemoryInfo();
            cloudMetrics.Metric1 = Math.Round((ba != null) ? ba.Minimum : NativeSystemInfo.GetCpuUsage(), 1);
            cloudMetrics.Metric2 = bi.LoadPercent;
            cloudMetrics.Metric3 = Math.Round((double)bi.UsedMb / 1024.0, 1);
            cloudMetrics.Metric4 = Math.Round((double)bi.TotalMb / 1024.0, 0);
            cloudMetrics.Metric5 = Math.Round((double)bi.StandbyMB / 1024.0, 2);
            cloudMetrics.Metric6 = Math.Round((double)bi.AvailableMb / 1024.0, 2);
            try
            {
                HealthReading probeStats = liveHealthProbe.Read();
                cloudMetrics.Metric12 = Math.Round(probeStats.DpcPercent + probeStats.InterruptPercent, 1);
                cloudMetrics.Metric13 = Math.Round(probeStats.BackgroundCpuPercent, 1);
                cloudMetrics.Metric14 = Math.Round(probeStats.HardFaultRate, 1);
            }
            catch
            {
            }
            if ((DateTime.UtcNow - lastWheaPollUtc).TotalMinutes >= 5.0)
            {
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
            ScanSummary cpuTemp = GpuTuner.ReadGpuTelemetry();
            if (cpuTemp.HasData)
            {
                cloudMetrics.Metric10 = cpuTemp.GpuLoad;
                cloudMetrics.Count1 = cpuTemp.CoreClock;
                cloudMetrics.Count2 = cpuTemp.Temperature;
                cloudMetrics.Count3 = cpuTemp.HotspotTemperature;
                cloudMetrics.Count4 = cpuTemp.PowerWatts;
            }
            if (!string.IsNullOrEmpty(bb))
            {
                bool flag = false;
                if (bc && liveGameFps.IsActive)
                {
                    FpsReading liveFps = liveGameFps.ReadCurrent();
                    if (liveFps.HasData)
                    {
                        cloudMetrics.Metric7 = Math.Round(liveFps.Fps, 1);
                        cloudMetrics.Metric8 = Math.Round(liveFps.OnePercentLow, 1);
                        cloudMetrics.Metric9 = Math.Round(liveFps.FrameTimeMs, 1);
                        flag = true;
                    }
                }
                if (!flag && bd > 0.0)
                {
                    cloudMetrics.Metric7 = Math.Round(bd, 1);
                    cloudMetrics.Metric8 = Math.Round(be, 1);
                    cloudMetrics.Metric9 = Math.Round(bf, 1);
                }
            }
            if (bg != null)
            {
                if (string.IsNullOrEmpty(bg.Error))
                {
                    cloudMetrics.Metric15 = Math.Round(bg.Latency, 1);
                    cloudMetrics.Metric16 = Math.Round(bg.Jitter, 1);
                    cloudMetrics.Metric17 = Math.Round(bg.LossPercent, 1);
                    cloudMetrics.Metric18 = Math.Round(bg.PacketsLost, 1);
                    cloudMetrics.Text3 = bg.Grade ?? Strings.DefaultText();
                    cloudMetrics.Text4 = (string.IsNullOrEmpty(bg.AdapterName) ? Strings.DefaultText() : (bg.AdapterName + Strings.cP() + bg.Host + Strings.aY()));
                }
            }
            try
            {
                uint num;
                string activeThrottlePlan = NativeSystemInfo.GetForegroundProcessName(out num);
                cloudMetrics.Processes = ProcessSampler.GetTopProcesses((int)Math.Round(cloudMetrics.Metric10), bb, activeThrottlePlan);
            }
            catch
            {
            }
            return cloudMetrics;
        }

        private void SubmitReport(Reading ba, string bb)
        {
            ReportWriter writer = new ReportWriter();
            writer.Settings = ba;
            writer.Label = bb;
            writer.Window = this;
            Badge licenseForVariantCheck = LicenseManager.ActiveLicense;
            writer.FilePath = (licenseForVariantCheck != null && !string.IsNullOrEmpty(licenseForVariantCheck.Subtitle)) ? licenseForVariantCheck.Subtitle : LicenseManager.ComputeMachineId();
            writer.Info = systemInfo;
            writer.Tweaks = tweaks;
            writer.Notes = cachedActivePlanName;
            FrameStats gameClientState = activeGameSession;
            writer.IncludeDetails = boost.IsRunningGameFocused;
            writer.MinValue = (gameClientState != null) ? gameClientState.AverageFps : 0.0;
            writer.MaxValue = (gameClientState != null) ? gameClientState.LowFps : 0.0;
            writer.Scale = (gameClientState != null) ? gameClientState.FrameTimeMs : 0.0;
            writer.Theme = lastNetTest;
            ThreadPool.QueueUserWorkItem(new WaitCallback(writer.WriteReport));
        }

        private void PushCloudData(bool ba, HistoryEntry bb = null)
        {
            ReportPublisher publisher = new ReportPublisher();
            publisher.Window = this;
            if (revocationInProgress || isCaptureMode)
                return;
            if (bb == null)
            {
                if (!ba)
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
            lastCloudPushUtc = DateTime.UtcNow;
            Badge bc = LicenseManager.ActiveLicense;
            if (bc == null || !bc.IsPinned || string.IsNullOrEmpty(bc.Subtitle))
                return;
            publisher.FilePath = bc.Subtitle;
            publisher.Summary = CloudPayloadBuilder.Build(systemInfo, tweaks, cachedActivePlanName);
            publisher.Settings = lastTelSnap;
            publisher.Label = boost.RunningGameName ?? Strings.DefaultText();
            publisher.Filter = lastReport;
            FrameStats bg = activeGameSession;
            publisher.IncludeDetails = boost.IsRunningGameFocused;
            publisher.MinValue = (bg != null) ? bg.AverageFps : 0.0;
            publisher.MaxValue = (bg != null) ? bg.LowFps : 0.0;
            publisher.Scale = (bg != null) ? bg.FrameTimeMs : 0.0;
            publisher.Theme = lastNetTest;
            publisher.Exclusions = bb ?? ((bg != null) ? bg.BuildSummary(true) : null);
            publisher.IncludeExclusions = !syncedInitialGameHistory || bb != null;
            syncedInitialGameHistory = true;
            ThreadPool.QueueUserWorkItem(new WaitCallback(publisher.PublishReport));
        }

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

        private void SetBoostMode(bool ba)
        {
            EnabledSetter setter = new EnabledSetter();
            setter.Enabled = ba;
            if (setter.Enabled && !RequireProLicense(Strings.Hq()))
                return;
            boost.ManualBoost = setter.Enabled;
            SettingsStore.Update(new Action<AppSettings>(setter.ApplyEnabled));
            boost.SetTimerLock(boost.IsBoostActive && boost.LockTimer);
            if (setter.Enabled && boost.AutoPurgeStandby)
                boost.PurgeStandby(false);
            if (!setter.Enabled)
            {
                boost.RestoreThrottled();
            }
            RefreshTelemetryTick(null, null);
            ShowToast(setter.Enabled ? Strings.Hr() : Strings.HR(), false);
        }

        private void OnBoostToggleChanged(object ba, RoutedEventArgs bb)
        {
            if (suppressToggle)
                return;
            if (!IsProLicensed && ((ChkBgLimiter != null && ChkBgLimiter.IsChecked == true) || (ChkPinGameCores != null && ChkPinGameCores.IsChecked == true) || (ChkGameLaunchCleaner != null && ChkGameLaunchCleaner.IsChecked == true)))
            {
                if (!RequireProLicense(Strings.HS()))
                {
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
            if (!boost.LimitBackgroundHogs)
                boost.RestoreThrottled();
            if (!boost.GameLaunchCleaner)
                boost.RestoreClosedApps();
            RefreshTelemetryTick(null, null);
        }

        private void OnBackgroundRefreshClick(object ba, RoutedEventArgs bb) => ThreadPool.QueueUserWorkItem(new WaitCallback(RefreshBoostState));

        private void OnBrowseBenchGameClick(object ba, RoutedEventArgs bb)
        {
            FileMatcher matcher = new FileMatcher();
            matcher.Dialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = Strings.Hs(),
                Filter = Strings.HT()
            };
            bool? val = matcher.Dialog.ShowDialog();
            if (!val.GetValueOrDefault(false) || val != true)
                return;
            InstallLocator.AddCustomEntry(matcher.Dialog.FileName);
            games = InstallLocator.FindInstallations();
            BenchmarkStore.cky = games;
            BenchmarkStore.A(matcher.Dialog.FileName);
            selectedBenchGame = games.FirstOrDefault(new Func<global::App.Data.ScanResult, bool>(matcher.MatchesSelectedFile)) ?? selectedBenchGame;
            Logger.Write(Strings.Ht() + matcher.Dialog.FileName);
            DoNothing();
            RefreshLicenseUi();
            ShowToast(Strings.HU() + Path.GetFileNameWithoutExtension(matcher.Dialog.FileName) + Strings.Hu(), false);
        }

        private void OnCleanStartupClick(object ba, RoutedEventArgs bb)
        {
            if (!RequireProLicense(Strings.HV()))
                return;
            int num = 0;
            foreach (StartupEntry item in startupItems)
            {
                string text;
                if (item.IsEnabled && !item.IsHighRisk && (item.Category == Strings.Hv() || item.Category == Strings.HW() || item.Category == Strings.Hw() || item.Category == Strings.HX()) && StartupScanner.SetEntryEnabled(item, false, out text))
                {
                    num++;
                }
            }
            RefreshCleanTargets();
            RefreshLicenseUi();
            ShowToast((num > 0) ? (Strings.HY() + num + Strings.Hy()) : Strings.Hx(), false);
        }

        private void OnSafetyRefreshClick(object ba, RoutedEventArgs bb)
        {
            ShowToast(Strings.HZ(), false);
            ThreadPool.QueueUserWorkItem(new WaitCallback(LoadSettingsAsync));
        }

        private void OnBiosAutoFixClick(object ba, RoutedEventArgs bb)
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
            ThreadPool.QueueUserWorkItem(new WaitCallback(ScanGamesAsync));
        }

        private void ShowBiosFixResult(BiosFixResult a2)
        {
            if (a2 == null)
            {
                BiosAutoResultCard.Visibility = Visibility.Collapsed;
                return;
            }
            BiosAutoFixedPanel.Children.Clear();
            foreach (string text in a2.A)
            {
                BiosAutoFixedPanel.Children.Add(new TextBlock
                {
                    Text = Strings.ha() + text,
                    FontSize = 12.5,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = (Brush)CreateBrush(Strings.ew()),
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0.0, 2.0, 0.0, 2.0)
                });
            }
            foreach (string text2 in a2.a)
            {
                BiosAutoFixedPanel.Children.Add(new TextBlock
                {
                    Text = Strings.hB() + text2,
                    FontSize = 12.0,
                    Foreground = (Brush)CreateBrush(Strings.bk()),
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0.0, 2.0, 0.0, 2.0)
                });
            }
            BiosUefiStepsPanel.Children.Clear();
            if (a2.dpl && a2.B.Count > 0)
            {
                BiosUefiStepsSection.Visibility = Visibility.Visible;
                BiosUefiStepsTitle.Text = Strings.hb() + a2.dpj.ToUpperInvariant() + Strings.hC();
                for (int num = 0; num < a2.B.Count; num++)
                {
                    BiosUefiStepsPanel.Children.Add(new TextBlock
                    {
                        Text = string.Concat(new object[]
                        {
                            num + 1,
                            Strings.hc(),
                            a2.B[num]
                        }),
                        FontSize = 12.5,
                        FontWeight = FontWeights.SemiBold,
                        Foreground = (Brush)CreateBrush(Strings.Cb()),
                        TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(0.0, 3.0, 0.0, 3.0)
                    });
                }
                BtnBiosRebootNow.Content = Strings.hD() + a2.dpj + Strings.hd();
            }
            else
            {
                BiosUefiStepsSection.Visibility = Visibility.Collapsed;
                BtnBiosRebootNow.Content = Strings.hE();
            }
            BiosAutoResultCard.Visibility = Visibility.Visible;
            SlideInElement(BiosAutoResultCard, 8.0);
        }

        private void OnCopyBiosCommandClick(object ba, RoutedEventArgs bb)
        {
            if (lastBiosFix == null || string.IsNullOrEmpty(lastBiosFix.dpk))
                return;
            try
            {
                Clipboard.SetText(lastBiosFix.dpk);
                ShowToast(Strings.he() + lastBiosFix.dpj + Strings.hF(), false);
            }
            catch (Exception ex)
            {
                ShowToast("Could not copy to the clipboard: " + ex.Message, true);
            }
        }

        private void OnBiosRevertClick(object ba, RoutedEventArgs bb)
        {
            MessageBoxResult bc = MessageBox.Show(Strings.hf() + (systemInfo.GpuModel) + Strings.hG(), Strings.hg(), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (bc == MessageBoxResult.Yes)
            {
                Logger.Write(Strings.hH());
                ProcessRunner.RunProcess(Strings.HH(), Strings.hh(), 60000);
                ShowToast(Strings.hI(), false);
            }
        }

        private void OnExportReportClick(object ba, RoutedEventArgs bb)
        {
            try
            {
                string text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), Strings.hi());
                string text2 = ReportBuilder2.Build(systemInfo, tweaks, hwAudit, hwaApps, lastDpcResult ?? savedDpcBaseline);
                File.WriteAllText(text, text2, new UTF8Encoding(false));
                Logger.Write(Strings.hJ() + text);
                ShowToast(Strings.hj(), false);
            }
            catch (Exception ex)
            {
                ShowToast(Strings.hK() + ex.Message, true);
            }
        }

        private void OnOpenFolderClick(object ba, RoutedEventArgs bb)
        {
            Directory.CreateDirectory(StorageLocation.DataFolder);
            Process.Start(Strings.hk(), StorageLocation.DataFolder);
        }

        private void OnCopyLogClick(object ba, RoutedEventArgs bb)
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

        private void OnNavigationChanged(object ba, RoutedEventArgs bb)
        {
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
                OnModeChanged(null, null);
                SlideInElement(PageTweaks, 7.0);
                return;
            }
            if (NavBenchmark.IsChecked == true)
            {
                PageBenchmark.Visibility = Visibility.Visible;
                TopPageTitle.Text = Strings.hm();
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
