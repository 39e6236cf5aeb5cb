using App.Data;
using Acceleration;
using Benchmarking;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Strings = Resources2.Strings;

namespace Zenith {
    public partial class MainWindow : Window {
        private void ShowSelectedTweaksView(object ba, RoutedEventArgs bb) {
            if (TweaksStandardView == null) {
                return;
            }
            TweaksStandardView.Visibility = Visibility.Collapsed;
            TweaksLessProcsView.Visibility = Visibility.Collapsed;
            TweaksDriversView.Visibility = Visibility.Collapsed;
            UIElement bc = null;
            if (TabCpu.IsChecked == true) { activeCategory = Strings.o(); TweaksStandardView.Visibility = Visibility.Visible; RebuildTweaksList(); bc = TweaksStandardView; }
            else if (TabGpu.IsChecked == true) { activeCategory = Strings.bD(); TweaksStandardView.Visibility = Visibility.Visible; RebuildTweaksList(); bc = TweaksStandardView; }
            else if (TabRamSsd.IsChecked == true) { activeCategory = Strings.bd(); TweaksStandardView.Visibility = Visibility.Visible; RebuildTweaksList(); bc = TweaksStandardView; }
            else if (TabInputAudio.IsChecked == true) { activeCategory = Strings.bE(); TweaksStandardView.Visibility = Visibility.Visible; RebuildTweaksList(); bc = TweaksStandardView; }
            else if (TabWindows.IsChecked == true || TabNetwork.IsChecked == true) { activeCategory = TabNetwork.IsChecked == true ? Strings.NetworkCategory() : Strings.dB(); TweaksStandardView.Visibility = Visibility.Visible; RebuildTweaksList(); bc = TweaksStandardView; }
            else if (TabAppsDebloat.IsChecked == true) { TweaksLessProcsView.Visibility = Visibility.Visible; bc = TweaksLessProcsView; }
            else if (TabDrivers.IsChecked == true) { TweaksDriversView.Visibility = Visibility.Visible; bc = TweaksDriversView; }
            if (bc != null) SlideInElement(bc, 6.0);
        }
        private void SelectNavigationTweaks(RadioButton ba) {
            NavTweaks.IsChecked = true;
            if (ModeAdvancedBtn != null) ModeAdvancedBtn.IsChecked = true;
            ba.IsChecked = true;
        }
        private void CpuTabMouseDown(object ba, MouseButtonEventArgs bb) { SelectNavigationTweaks(TabCpu); }
        private void CpuTabClick(object ba, RoutedEventArgs bb) { SelectNavigationTweaks(TabCpu); }
        private void InputAudioTabMouseDown(object ba, MouseButtonEventArgs bb) { SelectNavigationTweaks(TabInputAudio); }
        private void InputAudioTabClick(object ba, RoutedEventArgs bb) { SelectNavigationTweaks(TabInputAudio); }
        private void AppsDebloatTabMouseDown(object ba, MouseButtonEventArgs bb) { SelectNavigationTweaks(TabAppsDebloat); }
        private void AppsDebloatTabClick(object ba, RoutedEventArgs bb) { SelectNavigationTweaks(TabAppsDebloat); }
        private void DriversTabClick(object ba, RoutedEventArgs bb) { SelectNavigationTweaks(TabDrivers); }
        private void BenchmarkNavClick(object ba, RoutedEventArgs bb) => NavBenchmark.IsChecked = true;
        private void BiosNavClick(object ba, RoutedEventArgs bb) => NavBios.IsChecked = true;
        private void BenchGateDismissClick(object ba, RoutedEventArgs bb) {
            if (BenchGateOverlay != null) BenchGateOverlay.Visibility = Visibility.Collapsed;
            NavBenchmark.IsChecked = true;
        }
        private void BenchGateStepClick(object ba, RoutedEventArgs bb) {
            if (BenchGateStep1 != null) BenchGateStep1.Visibility = Visibility.Collapsed;
            if (BenchGateStep2 != null) BenchGateStep2.Visibility = Visibility.Visible;
            if (BenchGateCard != null) BenchGateCard.BorderBrush = CreateBrush(Strings.CA());
        }
        private void BenchGateOverlayHide(object ba, RoutedEventArgs bb) {
            if (BenchGateOverlay != null) BenchGateOverlay.Visibility = Visibility.Collapsed;
        }
        private void PrimaryActionClick(object ba, RoutedEventArgs bb) => BeginBackgroundLoad();
        private void SecondaryActionClick(object ba, RoutedEventArgs bb) => ShowTrayBalloon();
        private void MinimizeWindowClick(object ba, RoutedEventArgs bb) => WindowState = WindowState.Minimized;
        private void ToggleMaximizeClick(object ba, RoutedEventArgs bb) => WindowState = (WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized;
        private void RunPrimaryActionClick(object ba, RoutedEventArgs bb) => ShutdownApplication();
        private void HandleSettingClick(object ba, RoutedEventArgs bb) {
            if (isCaptureMode) return;
            try {
                var bc = bb.OriginalSource as System.Windows.DependencyObject;
                while (bc != null && !(bc is System.Windows.Controls.Primitives.ButtonBase)) {
                    bc = (bc is System.Windows.Media.Visual) ? System.Windows.Media.VisualTreeHelper.GetParent(bc) : System.Windows.LogicalTreeHelper.GetParent(bc);
                }
                if (bc == null || bc == BtnSoundToggle) return;
                if (bc is CheckBox cb) {
                    SoundPlayer.Play(cb.IsChecked == true ? LogLevel.ToggleOn : LogLevel.ToggleOff);
                } else if (bc is RadioButton) {
                    SoundPlayer.Play(LogLevel.Select);
                } else if (bc is Button) {
                    SoundPlayer.Play(LogLevel.Click);
                }
            } catch { }
        }
        private void SoundToggleClick(object ba, RoutedEventArgs bb) {
            bool bc = !SoundPlayer.Enabled;
            SoundPlayer.PersistEnabled(bc);
            UpdateSoundIcons();
            if (bc) SoundPlayer.Play(LogLevel.ToggleOn);
            ShowToast(bc ? Strings.ho() : Strings.hO(), false);
        }
        private void UpdateSoundIcons() {
            if (SoundOnIcon == null || SoundOffIcon == null) return;
            bool ba = SoundPlayer.Enabled;
            SoundOnIcon.Visibility = ba ? Visibility.Visible : Visibility.Collapsed;
            SoundOffIcon.Visibility = ba ? Visibility.Collapsed : Visibility.Visible;
            if (BtnSoundToggle != null) BtnSoundToggle.ToolTip = ba ? Strings.hp() : Strings.hP();
        }
        private void StarsToggleClick(object ba, RoutedEventArgs bb) {
            starsEnabled = !starsEnabled;
            try { File.WriteAllText(StorageLocation.ResolvePath(Strings.hQ()), starsEnabled ? Strings.Q() : Strings.FN()); } catch { }
            HideStarfield();
            ShowToast(starsEnabled ? Strings.hR() : Strings.hq(), false);
        }
        private void StarColorClick(object ba, RoutedEventArgs bb) {
            int bc = Array.FindIndex(StarColors, new Predicate<string>(IsStarColorMatch));
            starsColor = StarColors[(bc + 1) % StarColors.Length];
            if (!starsEnabled) { starsEnabled = true; try { File.WriteAllText(StorageLocation.ResolvePath(Strings.hQ()), Strings.Q()); } catch { } }
            try { File.WriteAllText(StorageLocation.ResolvePath(Strings.hr()), starsColor + Strings.hS() + starsSpeed); } catch { }
            HideStarfield();
            ShowToast(Strings.hs() + starsColor + Strings.cP() + starsSpeed + Strings.aY(), false);
        }
        private void StarSpeedMouseDown(object ba, MouseButtonEventArgs bb) {
            bb.Handled = true;
            int bc = Array.FindIndex(StarSpeeds, new Predicate<string>(IsStarSpeedMatch));
            starsSpeed = StarSpeeds[(bc + 1) % StarSpeeds.Length];
            try { File.WriteAllText(StorageLocation.ResolvePath(Strings.hr()), starsColor + Strings.hS() + starsSpeed); } catch { }
            HideStarfield();
            ShowToast(Strings.hT() + starsSpeed + Strings.cP() + starsColor + Strings.aY(), false);
        }
        private void HideStarfield() {
            if (ZenithStarfield != null) {
                ZenithStarfield.Visibility = starsEnabled ? Visibility.Visible : Visibility.Collapsed;
                ZenithStarfield.SetPaused(!starsEnabled);
            }
        }
        private void CheckBroadcast() {
            var ba = LicenseManager.ReadSavedLicense();
            if (ba != null && !string.IsNullOrEmpty(ba.Item2)) ShowBroadcast(ba.Item1, ba.Item2, ba.Item3);
        }
        private void ShowBroadcast(string ba, string bb, string bc) {
            if (BroadcastBanner == null || string.IsNullOrWhiteSpace(bb)) return;
            try {
                string bd = StorageLocation.ResolvePath(Strings.ht());
                if (File.Exists(bd) && File.ReadAllText(bd).Trim() == (ba ?? Strings.DefaultText())) return;
            } catch { }
            activeBroadcastId = ba ?? Strings.DefaultText();
            activeBroadcastUrl = bc ?? Strings.DefaultText();
            BroadcastTextTxt.Text = bb;
            if (BtnBroadcastOpen != null) BtnBroadcastOpen.Visibility = (!string.IsNullOrEmpty(activeBroadcastUrl) && activeBroadcastUrl.StartsWith(Strings.hU(), StringComparison.OrdinalIgnoreCase)) ? Visibility.Visible : Visibility.Collapsed;
            BroadcastBanner.Visibility = Visibility.Visible;
        }
        private void BroadcastOpenClick(object ba, RoutedEventArgs bb) {
            if (!string.IsNullOrEmpty(activeBroadcastUrl)) OpenUrl(activeBroadcastUrl, Strings.hu());
        }
        private void BroadcastDismissClick(object ba, RoutedEventArgs bb) {
            if (BroadcastBanner != null) BroadcastBanner.Visibility = Visibility.Collapsed;
            try { File.WriteAllText(StorageLocation.ResolvePath(Strings.ht()), activeBroadcastId ?? Strings.DefaultText()); } catch { }
        }

        private void HudToggleClick(object ba, RoutedEventArgs bb) {
            hudEnabled = !hudEnabled;
            try { File.WriteAllText(StorageLocation.ResolvePath(Strings.p()), hudEnabled ? Strings.Q() : Strings.FN()); } catch { }
            UpdateHudState();
            ShowToast(hudEnabled ? Strings.hv() : Strings.hV(), false);
        }
        private void HudMiniMouseDown(object ba, MouseButtonEventArgs bb) {
            bb.Handled = true;
            if (!hudEnabled) {
                hudEnabled = true;
                try { File.WriteAllText(StorageLocation.ResolvePath(Strings.p()), Strings.Q()); } catch { }
                UpdateHudState();
            }
            if (miniHud != null) { miniHud.CycleCorner(); ShowToast(Strings.hW(), false); }
        }
        private void UpdateHudState() {
            if (HudToggleTxt != null) HudToggleTxt.Foreground = CreateBrush(hudEnabled ? Strings.Cb() : Strings.cC());
            if (BtnHudToggle != null) BtnHudToggle.ToolTip = hudEnabled ? Strings.hX() : Strings.hw();
            if (hudEnabled && !isCaptureMode) {
                if (miniHud == null) miniHud = new MiniHudWindow();
                if (!miniHud.IsVisible) miniHud.Show();
                if (hudTimer == null) { hudTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1200) }; hudTimer.Tick += RefreshHudTick; }
                if (!hudTimer.IsEnabled) hudTimer.Start();
                RefreshHudTick(null, null);
            } else {
                if (hudTimer != null && hudTimer.IsEnabled) hudTimer.Stop();
                if (miniHud != null && miniHud.IsVisible) miniHud.Hide();
            }
        }
        private void RefreshHudTick(object ba, EventArgs bb) {
            if (!hudEnabled || miniHud == null || !miniHud.IsVisible) return;
            double be = 0, bf = 0, bg = 0;
            if (liveGameFps.IsActive) {
                var bd = liveGameFps.ReadCurrent();
                if (bd.HasData) { be = bd.Fps; bf = bd.OnePercentLow; bg = bd.FrameTimeMs; }
            }
            if (be < 5 && activeGameSession != null && activeGameSession.AverageFps >= 5) { be = activeGameSession.AverageFps; bf = activeGameSession.LowFps; bg = activeGameSession.FrameTimeMs; }
            int bh = 0, bi = 0;
            try {
                ScanSummary bc = GpuTuner.ReadGpuTelemetry();
                if (bc.HasData) { bh = bc.Temperature; bi = bc.HotspotTemperature; }
            } catch { }
            if (!hudPinging && (DateTime.UtcNow - lastHudPingUtc).TotalSeconds >= 6.0) {
                hudPinging = true;
                lastHudPingUtc = DateTime.UtcNow;
                WaitCallback wc = new WaitCallback(PingHudAsync);
                ThreadPool.QueueUserWorkItem(wc);
            }
            miniHud.UpdateMetrics(be, bf, bh, bi, lastHudPingMs, bg);
        }
        private void CheckUpdateClick(object ba, RoutedEventArgs bb) => StartUpdateCheck(true);
        private void StartUpdateCheck(bool ba) {
            if (ba && BtnCheckAppUpdate != null) BtnCheckAppUpdate.IsEnabled = false;
            ThreadPool.QueueUserWorkItem(new UpdateCheckWorker { window = this, showSnack = ba }.Run);
        }
        private void ApplyUpdateClick(object ba, RoutedEventArgs bb) {
            if (isBusy || pendingAppUpdate == null || !pendingAppUpdate.IsUpdateAvailable) return;
            string bc = Strings.hx() + pendingAppUpdate.LatestVersion + Strings.hY() + (string.IsNullOrEmpty(pendingAppUpdate.ReleaseNotes) ? Strings.DefaultText() : Strings.hy() + pendingAppUpdate.ReleaseNotes + Strings.hZ()) + Strings.hz();
            if (MessageBox.Show(bc, Strings.IA(), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            isBusy = true;
            LoadingOverlay.Visibility = Visibility.Visible;
            LoadingSubText.Text = Strings.Ia() + pendingAppUpdate.LatestVersion + Strings.BU();
            ThreadPool.QueueUserWorkItem(new UpdateApplyWorker { update = pendingAppUpdate, window = this }.Run);
        }
        private void SlideInElement(UIElement ba, double bb) {
            if (ba == null) return;
            if (isCaptureMode) { ba.BeginAnimation(OpacityProperty, null); ba.Opacity = 1; return; }
            TranslateTransform bc = ba.RenderTransform as TranslateTransform;
            if (bc == null) { bc = new TranslateTransform(); ba.RenderTransform = bc; }
            CubicEase bd = new CubicEase { EasingMode = EasingMode.EaseOut };
            ba.BeginAnimation(OpacityProperty, new DoubleAnimation(0.18, 1.0, TimeSpan.FromMilliseconds(175)) { EasingFunction = bd });
            bc.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(bb, 0.0, TimeSpan.FromMilliseconds(175)) { EasingFunction = bd });
        }
        private void FadeOutLoading() {
            if (LoadingOverlay == null || LoadingOverlay.Visibility != Visibility.Visible) return;
            if (isCaptureMode) { LoadingOverlay.Visibility = Visibility.Collapsed; LoadingOverlay.Opacity = 1; return; }
            DoubleAnimation ba = new DoubleAnimation(1.0, 0.0, TimeSpan.FromMilliseconds(220)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } };
            ba.Completed += HideLoadingOverlay;
            LoadingOverlay.BeginAnimation(OpacityProperty, ba);
        }
        private void OpenUrl(string ba, string bb) {
            if (string.IsNullOrEmpty(ba)) return;
            try { Process.Start(new ProcessStartInfo(ba) { UseShellExecute = true }); if (!string.IsNullOrEmpty(bb)) ShowToast(bb, false); } catch (Exception bd) { ShowToast(Strings.IB() + bd.Message, true); }
        }
        private void ShowToast(string ba, bool bb) {
            ToastText.Text = ba;
            ToastDot.Fill = CreateBrush(bb ? Strings.CY() : Strings.Cb());
            ToastBanner.BorderBrush = CreateBrush(bb ? Strings.Gn() : Strings.Cb());
            ToastBanner.Visibility = Visibility.Visible;
            if (bb) SoundPlayer.Play(LogLevel.Error);
            if (isCaptureMode) {
                ToastBanner.BeginAnimation(OpacityProperty, null);
                ToastSlide.BeginAnimation(TranslateTransform.YProperty, null);
                ToastBanner.Opacity = 1; ToastSlide.Y = 0;
            } else {
                CubicEase ba2 = new CubicEase { EasingMode = EasingMode.EaseOut };
                ToastBanner.BeginAnimation(OpacityProperty, new DoubleAnimation(0.0, 1.0, TimeSpan.FromMilliseconds(185)) { EasingFunction = ba2 });
                ToastSlide.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(14, 0.0, TimeSpan.FromMilliseconds(185)) { EasingFunction = ba2 });
            }
            if (toastTimer != null) { toastTimer.Stop(); toastTimer.Start(); }
        }
        private void FadeOutToast() {
            if (ToastBanner.Visibility != Visibility.Visible) return;
            if (isCaptureMode) { ToastBanner.Visibility = Visibility.Collapsed; return; }
            CubicEase ba = new CubicEase { EasingMode = EasingMode.EaseIn };
            DoubleAnimation bb = new DoubleAnimation(ToastBanner.Opacity, 0.0, TimeSpan.FromMilliseconds(170)) { EasingFunction = ba };
            bb.Completed += HideToastBanner;
            ToastBanner.BeginAnimation(OpacityProperty, bb);
            ToastSlide.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(0.0, 10, TimeSpan.FromMilliseconds(170)) { EasingFunction = ba });
        }
        private static string FormatElapsed(TimeSpan ba) {
            int bb = (int)ba.TotalMinutes; return bb.ToString(Strings.Ib()) + Strings.IC() + ba.Seconds.ToString(Strings.Ib());
        }
        private static SolidColorBrush CreateBrush(string ba) { SolidColorBrush bb = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ba)); bb.Freeze(); return bb; }
        private static Border CreateBadge(string ba, string bb, string bc, double bd = 0) {
            return new Border() { Background = CreateBrush(bb), BorderBrush = CreateBrush(Strings.Ic()), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(4), Padding = new Thickness(6, 1.5, 6, 1.5), Margin = new Thickness(bd, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, Child = new TextBlock() { Text = ba, FontFamily = new FontFamily(Strings.bL()), FontSize = 9.5, FontWeight = FontWeights.SemiBold, Foreground = CreateBrush(bc) } };
        }
        private void InitStartupTasks() {
            if (!isCaptureMode && BenchGateOverlay != null && SessionMonitor.ReadRecentLog().Count == 0) BenchGateOverlay.Visibility = Visibility.Visible; // no benchmark yet: "Benchmark first"
            string[] ba = Environment.GetCommandLineArgs();
            int bb = Array.IndexOf(ba, Strings.a());
            if (bb < 0 || bb + 1 >= ba.Length) return;
            string bd = ba[bb + 1];
            Directory.CreateDirectory(bd);
            Tuple<string, Action>[] be = new Tuple<string, Action>[] { Tuple.Create<string, Action>(Strings.ID(), SelectOverviewNav), Tuple.Create<string, Action>(Strings.Id(), SelectTweaksNav), Tuple.Create<string, Action>(Strings.IE(), SelectTweaksCpuTab), Tuple.Create<string, Action>(Strings.Ie(), SelectTweaksGpuTab), Tuple.Create<string, Action>(Strings.IF(), SelectTweaksDebloatTab), Tuple.Create<string, Action>(Strings.If(), SelectBenchmark3DTab), Tuple.Create<string, Action>(Strings.IG(), SelectBenchmarkLatencyTab), Tuple.Create<string, Action>(Strings.Ig(), SelectBiosAuditTab), Tuple.Create<string, Action>(Strings.IH(), SelectBiosOcTab), Tuple.Create<string, Action>(Strings.Ih(), SelectSafetyNav) };
            LaunchSetupWorker bf = new LaunchSetupWorker { profilesDir = bd, shotQueue = be, window = this, shotTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(320) } };
            bf.shotTimer.Tick += bf.OnTick;
            bf.shotTimer.Start();
        }
        private void AttachMouseHook(IntPtr ba) {
            if (mouseHookAttached || ba == IntPtr.Zero) return;
            try { HwndSource bb = HwndSource.FromHwnd(ba); if (bb != null) { bb.AddHook(new HwndSourceHook(MouseHookProc)); mouseHookAttached = true; } } catch { }
        }
        private IntPtr MouseHookProc(IntPtr ba, int bb, IntPtr bc, IntPtr bd, ref bool be) {
            if (bb == 0x00FF && mouseTester.IsActive) mouseTester.HandleRawInput(bd);
            return System.IntPtr.Zero;
        }
        private void RunMousePollClick(object ba, RoutedEventArgs bb) {
            if (mouseTester.IsActive) return;
            IntPtr bc = new WindowInteropHelper(this).Handle;
            AttachMouseHook(bc);
            if (!mouseTester.Start(bc)) { ShowToast(Strings.II(), true); return; }
            mousePollStartUtc = DateTime.UtcNow;
            if (BtnRunMousePoll != null) { BtnRunMousePoll.IsEnabled = false; BtnRunMousePoll.Content = Strings.Ii(); }
            if (MousePollProgressPanel != null) MousePollProgressPanel.Visibility = Visibility.Visible;
            if (MousePollProgressBar != null) MousePollProgressBar.Value = 0;
            if (MousePollProgressTxt != null) MousePollProgressTxt.Text = Strings.IJ();
            if (mousePollTimer == null) {
                mousePollTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
                mousePollTimer.Tick += MousePollTick;
            }
            mousePollTimer.Start();
        }
        private void MousePollTick(object ba, EventArgs bb) {
            double bc = (DateTime.UtcNow - mousePollStartUtc).TotalSeconds;
            if (bc < 5.0) {
                int bd = (int)Math.Min((double)99, Math.Round(bc / 5.0 * 100.0));
                int be = (int)Math.Max(1, Math.Ceiling(5.0 - bc));
                if (MousePollProgressBar != null) MousePollProgressBar.Value = bd;
                if (MousePollProgressTxt != null) MousePollProgressTxt.Text = Strings.Ij() + be + Strings.IK() + mouseTester.PacketCount + Strings.Ik();
                return;
            }
            mousePollTimer.Stop();
            var bf = mouseTester.Finish(5);
            if (MousePollProgressPanel != null) MousePollProgressPanel.Visibility = Visibility.Collapsed;
            if (BtnRunMousePoll != null) { BtnRunMousePoll.IsEnabled = true; BtnRunMousePoll.Content = Strings.IL(); }
            if (MousePollVerdictTxt != null) { MousePollVerdictTxt.Text = bf.Label; MousePollVerdictTxt.Visibility = Visibility.Visible; }
            if (bf.IsThrottled && MousePollStatsGrid != null) {
                MousePollStatsGrid.Visibility = Visibility.Visible;
                MouseHzVal.Text = bf.MaxMs.ToString(Strings.aB()) + Strings.et() + bf.MinMs.ToString(Strings.aB()) + Strings.ad();
                MouseHzSub.Text = Strings.Il() + bf.Threads + Strings.ad();
                MouseMedVal.Text = bf.AvgMs.ToString(Strings.FF()) + Strings.Dh();
                MousePktSub.Text = bf.Cores.ToString(Strings.fi()) + Strings.IM();
                MouseP99Val.Text = bf.Jitter.ToString(Strings.FF()) + Strings.Dh();
                MouseMaxSub.Text = Strings.Im() + bf.Variance.ToString(Strings.FF()) + Strings.Dh();
                MouseJitterVal.Text = bf.Ratio.ToString(Strings.Z()) + Strings.z();
                MouseJitterVal.Foreground = CreateBrush(bf.Ratio >= 5 ? Strings.FS() : Strings.ag());
                SoundPlayer.Play(LogLevel.Success);
            }
        }
    }
}
