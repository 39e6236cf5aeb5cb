/*
 * Runs the main window's navigation, its top-bar buttons and its small always-on features: tab
 * switching, click sounds, starfield settings, the broadcast banner, the mini HUD, update prompts,
 * toasts and the mouse polling test. Most handlers flip a field, write it to a small settings file
 * under StorageLocation.ResolvePath (ignoring write failures), then refresh the affected controls
 * and confirm with ShowToast. When isCaptureMode is set, animations are skipped and end states are
 * applied directly, and click sounds and the HUD stay off. Timers drive the repeating work: the
 * HUD refresh every 1200 ms, the mouse poll progress every 100 ms, and the startup worker every
 * 320 ms.
 */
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
        /// <summary>
        /// Collapses all three tweak views, then shows the one that matches the checked tab. The
        /// four hardware tabs, Windows and Network all reuse the standard view; each sets
        /// activeCategory first so RebuildTweaksList filters by it. If no tab is checked, every
        /// view stays collapsed and nothing animates.
        /// </summary>
        private void ShowSelectedTweaksView(object sender, RoutedEventArgs e) {
            // Returns early when the views do not exist yet, so a tab event raised before the
            // named elements are assigned does nothing.
            if (TweaksStandardView == null) {
                return;
            }
            TweaksStandardView.Visibility = Visibility.Collapsed;
            TweaksLessProcsView.Visibility = Visibility.Collapsed;
            TweaksDriversView.Visibility = Visibility.Collapsed;
            // Stays null when no tab matched, which skips the slide-in at the end.
            UIElement shownView = null;
            if (TabCpu.IsChecked == true) { activeCategory = Strings.o(); TweaksStandardView.Visibility = Visibility.Visible; RebuildTweaksList(); shownView = TweaksStandardView; }
            else if (TabGpu.IsChecked == true) { activeCategory = Strings.bD(); TweaksStandardView.Visibility = Visibility.Visible; RebuildTweaksList(); shownView = TweaksStandardView; }
            else if (TabRamSsd.IsChecked == true) { activeCategory = Strings.bd(); TweaksStandardView.Visibility = Visibility.Visible; RebuildTweaksList(); shownView = TweaksStandardView; }
            else if (TabInputAudio.IsChecked == true) { activeCategory = Strings.bE(); TweaksStandardView.Visibility = Visibility.Visible; RebuildTweaksList(); shownView = TweaksStandardView; }
            else if (TabWindows.IsChecked == true || TabNetwork.IsChecked == true) { activeCategory = TabNetwork.IsChecked == true ? Strings.NetworkCategory() : Strings.dB(); TweaksStandardView.Visibility = Visibility.Visible; RebuildTweaksList(); shownView = TweaksStandardView; }
            else if (TabAppsDebloat.IsChecked == true) { TweaksLessProcsView.Visibility = Visibility.Visible; shownView = TweaksLessProcsView; }
            else if (TabDrivers.IsChecked == true) { TweaksDriversView.Visibility = Visibility.Visible; shownView = TweaksDriversView; }
            if (shownView != null) SlideInElement(shownView, 6.0);
        }
        private void SelectNavigationTweaks(RadioButton tab) {
            // Selects the Tweaks page and advanced mode before the tab, so the tab is checked
            // inside the page and mode it belongs to.
            NavTweaks.IsChecked = true;
            if (ModeAdvancedBtn != null) ModeAdvancedBtn.IsChecked = true;
            tab.IsChecked = true;
        }
        /// <summary>
        /// Each tab has both a mouse-down and a click handler that call the same helper, so either
        /// way of reaching the tab selects page, mode and tab together.
        /// </summary>
        private void CpuTabMouseDown(object sender, MouseButtonEventArgs e) { SelectNavigationTweaks(TabCpu); }
        private void CpuTabClick(object sender, RoutedEventArgs e) { SelectNavigationTweaks(TabCpu); }
        private void InputAudioTabMouseDown(object sender, MouseButtonEventArgs e) { SelectNavigationTweaks(TabInputAudio); }
        private void InputAudioTabClick(object sender, RoutedEventArgs e) { SelectNavigationTweaks(TabInputAudio); }
        private void AppsDebloatTabMouseDown(object sender, MouseButtonEventArgs e) { SelectNavigationTweaks(TabAppsDebloat); }
        private void AppsDebloatTabClick(object sender, RoutedEventArgs e) { SelectNavigationTweaks(TabAppsDebloat); }
        private void DriversTabClick(object sender, RoutedEventArgs e) { SelectNavigationTweaks(TabDrivers); }
        private void BenchmarkNavClick(object sender, RoutedEventArgs e) => NavBenchmark.IsChecked = true;
        private void BiosNavClick(object sender, RoutedEventArgs e) => NavBios.IsChecked = true;
        private void BenchGateDismissClick(object sender, RoutedEventArgs e) {
            if (BenchGateOverlay != null) BenchGateOverlay.Visibility = Visibility.Collapsed;
            NavBenchmark.IsChecked = true;
        }
        /// <summary>
        /// Moves the benchmark gate from its first step to its second and recolours the card border
        /// to mark the change.
        /// </summary>
        private void BenchGateStepClick(object sender, RoutedEventArgs e) {
            if (BenchGateStep1 != null) BenchGateStep1.Visibility = Visibility.Collapsed;
            if (BenchGateStep2 != null) BenchGateStep2.Visibility = Visibility.Visible;
            if (BenchGateCard != null) BenchGateCard.BorderBrush = CreateBrush(Strings.CA());
        }
        private void BenchGateOverlayHide(object sender, RoutedEventArgs e) {
            if (BenchGateOverlay != null) BenchGateOverlay.Visibility = Visibility.Collapsed;
        }
        private void ReloadClick(object sender, RoutedEventArgs e) => BeginBackgroundLoad();
        private void HideToTrayClick(object sender, RoutedEventArgs e) => ShowTrayBalloon();
        private void MinimizeWindowClick(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;
        private void ToggleMaximizeClick(object sender, RoutedEventArgs e) => WindowState = (WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized;
        private void ExitClick(object sender, RoutedEventArgs e) => ShutdownApplication();
        /// <summary>
        /// Finds the button behind a click and plays a sound that matches its kind. Returns at once
        /// in capture mode, and any exception is swallowed so a sound problem never breaks the
        /// click itself.
        /// </summary>
        private void PlayClickSound(object sender, RoutedEventArgs e) {
            if (isCaptureMode) return;
            try {
                var control = e.OriginalSource as System.Windows.DependencyObject;
                // Walks up from the element that was actually hit to the nearest ButtonBase. It
                // uses the visual parent for Visual elements and the logical parent otherwise,
                // because text content elements are not Visuals and have no visual parent.
                while (control != null && !(control is System.Windows.Controls.Primitives.ButtonBase)) {
                    control = (control is System.Windows.Media.Visual) ? System.Windows.Media.VisualTreeHelper.GetParent(control) : System.Windows.LogicalTreeHelper.GetParent(control);
                }
                // The sound toggle is skipped because SoundToggleClick plays its own sound, and
                // only when sound is being turned on.
                if (control == null || control == BtnSoundToggle) return;
                // CheckBox is tested before RadioButton and Button; other ButtonBase types, such
                // as plain toggle or repeat buttons, play nothing.
                if (control is CheckBox cb) {
                    SoundPlayer.Play(cb.IsChecked == true ? LogLevel.ToggleOn : LogLevel.ToggleOff);
                } else if (control is RadioButton) {
                    SoundPlayer.Play(LogLevel.Select);
                } else if (control is Button) {
                    SoundPlayer.Play(LogLevel.Click);
                }
            } catch { }
        }
        private void SoundToggleClick(object sender, RoutedEventArgs e) {
            // Computes the new state from the current one, saves it, then refreshes the icons, so
            // the icons always show the saved value.
            bool enabled = !SoundPlayer.Enabled;
            SoundPlayer.PersistEnabled(enabled);
            UpdateSoundIcons();
            // Only enabling plays a confirmation sound, so turning sound off is silent.
            if (enabled) SoundPlayer.Play(LogLevel.ToggleOn);
            ShowToast(enabled ? Strings.ho() : Strings.hO(), false);
        }
        /// <summary>
        /// Shows exactly one of the two icons and returns without change if either icon is missing.
        /// </summary>
        private void UpdateSoundIcons() {
            if (SoundOnIcon == null || SoundOffIcon == null) return;
            bool enabled = SoundPlayer.Enabled;
            SoundOnIcon.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;
            SoundOffIcon.Visibility = enabled ? Visibility.Collapsed : Visibility.Visible;
            if (BtnSoundToggle != null) BtnSoundToggle.ToolTip = enabled ? Strings.hp() : Strings.hP();
        }
        /// <summary>
        /// Flips the starfield on or off and saves the flag. A failed write is ignored, so the
        /// change holds for this session only.
        /// </summary>
        private void StarsToggleClick(object sender, RoutedEventArgs e) {
            starsEnabled = !starsEnabled;
            try { File.WriteAllText(StorageLocation.ResolvePath(Strings.hQ()), starsEnabled ? Strings.Q() : Strings.FN()); } catch { }
            ApplyStarfieldSetting();
            ShowToast(starsEnabled ? Strings.hR() : Strings.hq(), false);
        }
        private void StarColorClick(object sender, RoutedEventArgs e) {
            // Advances to the next colour in StarColors. If the current colour is not found,
            // FindIndex gives -1 and (−1 + 1) % Length picks the first entry; with three colours,
            // index 2 wraps to 0.
            int index = Array.FindIndex(StarColors, new Predicate<string>(IsStarColorMatch));
            starsColor = StarColors[(index + 1) % StarColors.Length];
            // Choosing a colour also turns the starfield on and saves that flag, so the new colour
            // is visible at once.
            if (!starsEnabled) { starsEnabled = true; try { File.WriteAllText(StorageLocation.ResolvePath(Strings.hQ()), Strings.Q()); } catch { } }
            // Colour and speed share one file, joined by a separator, so both are rewritten
            // together whenever either one changes.
            try { File.WriteAllText(StorageLocation.ResolvePath(Strings.hr()), starsColor + Strings.hS() + starsSpeed); } catch { }
            ApplyStarfieldSetting();
            ShowToast(Strings.hs() + starsColor + Strings.cP() + starsSpeed + Strings.aY(), false);
        }
        private void StarSpeedMouseDown(object sender, MouseButtonEventArgs e) {
            // Marks the press handled so it does not bubble up to the elements that contain it.
            e.Handled = true;
            // Cycles speed the same way colour is cycled, with the same wrap to the first entry;
            // unlike the colour handler, it leaves the on/off flag as it is.
            int index = Array.FindIndex(StarSpeeds, new Predicate<string>(IsStarSpeedMatch));
            starsSpeed = StarSpeeds[(index + 1) % StarSpeeds.Length];
            try { File.WriteAllText(StorageLocation.ResolvePath(Strings.hr()), starsColor + Strings.hS() + starsSpeed); } catch { }
            ApplyStarfieldSetting();
            ShowToast(Strings.hT() + starsSpeed + Strings.cP() + starsColor + Strings.aY(), false);
        }
        private void ApplyStarfieldSetting() {
            if (ZenithStarfield != null) {
                ZenithStarfield.Visibility = starsEnabled ? Visibility.Visible : Visibility.Collapsed;
                // Pauses the starfield while hidden, so a collapsed field does not keep animating.
                ZenithStarfield.SetPaused(!starsEnabled);
            }
        }
        private void CheckBroadcast() {
            // ReadBroadcast returns an (id, text, url) tuple; a banner is shown only when a tuple
            // comes back with non-empty text.
            var broadcast = LicenseManager.ReadBroadcast();
            if (broadcast != null && !string.IsNullOrEmpty(broadcast.Item2)) ShowBroadcast(broadcast.Item1, broadcast.Item2, broadcast.Item3);
        }
        private void ShowBroadcast(string id, string text, string url) {
            if (BroadcastBanner == null || string.IsNullOrWhiteSpace(text)) return;
            try {
                string dismissedFile = StorageLocation.ResolvePath(Strings.ht());
                // Returns when the saved dismissed id equals this broadcast's id after trimming. A
                // null id is compared as Strings.DefaultText(). If reading the file fails, the
                // banner is shown anyway.
                if (File.Exists(dismissedFile) && File.ReadAllText(dismissedFile).Trim() == (id ?? Strings.DefaultText())) return;
            } catch { }
            activeBroadcastId = id ?? Strings.DefaultText();
            activeBroadcastUrl = url ?? Strings.DefaultText();
            BroadcastTextTxt.Text = text;
            // The open button appears only when the URL starts with the prefix from Strings.hU,
            // compared without regard to case; otherwise the banner shows text only.
            if (BtnBroadcastOpen != null) BtnBroadcastOpen.Visibility = (!string.IsNullOrEmpty(activeBroadcastUrl) && activeBroadcastUrl.StartsWith(Strings.hU(), StringComparison.OrdinalIgnoreCase)) ? Visibility.Visible : Visibility.Collapsed;
            BroadcastBanner.Visibility = Visibility.Visible;
        }
        private void BroadcastOpenClick(object sender, RoutedEventArgs e) {
            if (!string.IsNullOrEmpty(activeBroadcastUrl)) OpenUrl(activeBroadcastUrl, Strings.hu());
        }
        private void BroadcastDismissClick(object sender, RoutedEventArgs e) {
            if (BroadcastBanner != null) BroadcastBanner.Visibility = Visibility.Collapsed;
            // Saves the dismissed id, so this broadcast stays hidden on later runs. Only one id is
            // kept, so a broadcast with a different id shows again.
            try { File.WriteAllText(StorageLocation.ResolvePath(Strings.ht()), activeBroadcastId ?? Strings.DefaultText()); } catch { }
        }

        private void HudToggleClick(object sender, RoutedEventArgs e) {
            hudEnabled = !hudEnabled;
            try { File.WriteAllText(StorageLocation.ResolvePath(Strings.p()), hudEnabled ? Strings.Q() : Strings.FN()); } catch { }
            UpdateHudState();
            ShowToast(hudEnabled ? Strings.hv() : Strings.hV(), false);
        }
        /// <summary>
        /// Marks the press handled so it does not also reach the parent toggle. If the HUD is off
        /// it is turned on and saved first, then the HUD moves to its next corner.
        /// </summary>
        private void HudMiniMouseDown(object sender, MouseButtonEventArgs e) {
            e.Handled = true;
            if (!hudEnabled) {
                hudEnabled = true;
                try { File.WriteAllText(StorageLocation.ResolvePath(Strings.p()), Strings.Q()); } catch { }
                UpdateHudState();
            }
            // miniHud is still null in capture mode, because UpdateHudState does not create it
            // there; in that case no corner change or toast happens.
            if (miniHud != null) { miniHud.CycleCorner(); ShowToast(Strings.hW(), false); }
        }
        /// <summary>
        /// Brings the toggle colour, tooltip, HUD window and refresh timer in line with hudEnabled.
        /// In capture mode the HUD stays hidden even when enabled.
        /// </summary>
        private void UpdateHudState() {
            if (HudToggleTxt != null) HudToggleTxt.Foreground = CreateBrush(hudEnabled ? Strings.Cb() : Strings.cC());
            if (BtnHudToggle != null) BtnHudToggle.ToolTip = hudEnabled ? Strings.hX() : Strings.hw();
            if (hudEnabled && !isCaptureMode) {
                if (miniHud == null) miniHud = new MiniHudWindow();
                if (!miniHud.IsVisible) miniHud.Show();
                // The timer is created and its Tick handler attached only once, so repeated
                // enables never add a second handler.
                if (hudTimer == null) { hudTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1200) }; hudTimer.Tick += RefreshHudTick; }
                if (!hudTimer.IsEnabled) hudTimer.Start();
                // Refreshes right away so the HUD does not wait 1200 ms for its first values.
                RefreshHudTick(null, null);
            } else {
                if (hudTimer != null && hudTimer.IsEnabled) hudTimer.Stop();
                if (miniHud != null && miniHud.IsVisible) miniHud.Hide();
            }
        }
        /// <summary>
        /// Collects the latest FPS, GPU temperature and ping values and pushes them to the HUD.
        /// Returns if the HUD is disabled, missing or hidden.
        /// </summary>
        private void RefreshHudTick(object sender, EventArgs e) {
            if (!hudEnabled || miniHud == null || !miniHud.IsVisible) return;
            double fps = 0, low = 0, frameMs = 0;
            if (liveGameFps.IsActive) {
                var reading = liveGameFps.ReadCurrent();
                if (reading.HasData) { fps = reading.Fps; low = reading.OnePercentLow; frameMs = reading.FrameTimeMs; }
            }
            // Falls back to the active game session's averages when the live reading is below 5
            // FPS and the session averages at least 5. For example, a live reading of 0 with a
            // session average of 140 shows 140.
            if (fps < 5 && activeGameSession != null && activeGameSession.AverageFps >= 5) { fps = activeGameSession.AverageFps; low = activeGameSession.LowFps; frameMs = activeGameSession.FrameTimeMs; }
            int temp = 0, maxTemp = 0;
            try {
                ScanSummary gpu = GpuTuner.ReadGpuTelemetry();
                // A failed telemetry read leaves both temperatures at 0.
                if (gpu.HasData) { temp = gpu.Temperature; maxTemp = gpu.HotspotTemperature; }
            } catch { }
            // Starts a background ping at most once every 6 seconds and never while hudPinging is
            // set. The HUD always shows lastHudPingMs as it stands at that moment.
            if (!hudPinging && (DateTime.UtcNow - lastHudPingUtc).TotalSeconds >= 6.0) {
                hudPinging = true;
                lastHudPingUtc = DateTime.UtcNow;
                ThreadPool.QueueUserWorkItem(PingHudAsync);
            }
            miniHud.UpdateMetrics(fps, low, temp, maxTemp, lastHudPingMs, frameMs);
        }
        private void CheckUpdateClick(object sender, RoutedEventArgs e) => StartUpdateCheck(true);
        private void StartUpdateCheck(bool showResult) {
            // The check button is disabled only for checks the user starts; showResult is passed
            // to the worker together with the window.
            if (showResult && BtnCheckAppUpdate != null) BtnCheckAppUpdate.IsEnabled = false;
            ThreadPool.QueueUserWorkItem(new UpdateCheckWorker { window = this, showResult = showResult }.Run);
        }
        private void ApplyUpdateClick(object sender, RoutedEventArgs e) {
            // Does nothing while busy or when no update is pending or available.
            if (isBusy || pendingAppUpdate == null || !pendingAppUpdate.IsUpdateAvailable) return;
            // The release notes section is added to the prompt only when notes exist; otherwise
            // Strings.DefaultText() goes in its place.
            string prompt = Strings.hx() + pendingAppUpdate.LatestVersion + Strings.hY() + (string.IsNullOrEmpty(pendingAppUpdate.ReleaseNotes) ? Strings.DefaultText() : Strings.hy() + pendingAppUpdate.ReleaseNotes + Strings.hZ()) + Strings.hz();
            if (MessageBox.Show(prompt, Strings.IA(), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            // isBusy is set before the worker is queued, so a second click returns early at the
            // guard above.
            isBusy = true;
            LoadingOverlay.Visibility = Visibility.Visible;
            LoadingSubText.Text = Strings.Ia() + pendingAppUpdate.LatestVersion + Strings.BU();
            ThreadPool.QueueUserWorkItem(new UpdateApplyWorker { update = pendingAppUpdate, window = this }.Run);
        }
        private void SlideInElement(UIElement element, double offset) {
            if (element == null) return;
            // In capture mode, passing null removes any running opacity animation so the local
            // value of 1 takes effect, and the element appears in place without sliding.
            if (isCaptureMode) { element.BeginAnimation(OpacityProperty, null); element.Opacity = 1; return; }
            TranslateTransform transform = element.RenderTransform as TranslateTransform;
            // Reuses an existing TranslateTransform. A RenderTransform of any other type is
            // replaced by a new TranslateTransform.
            if (transform == null) { transform = new TranslateTransform(); element.RenderTransform = transform; }
            CubicEase ease = new CubicEase { EasingMode = EasingMode.EaseOut };
            // Opacity rises from 0.18 rather than 0 while the element moves up from the given
            // offset, both over 175 ms with the same ease.
            element.BeginAnimation(OpacityProperty, new DoubleAnimation(0.18, 1.0, TimeSpan.FromMilliseconds(175)) { EasingFunction = ease });
            transform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(offset, 0.0, TimeSpan.FromMilliseconds(175)) { EasingFunction = ease });
        }
        private void FadeOutLoading() {
            if (LoadingOverlay == null || LoadingOverlay.Visibility != Visibility.Visible) return;
            // Collapses the overlay at once and resets its opacity to 1, so it is fully visible
            // the next time it is shown.
            if (isCaptureMode) { LoadingOverlay.Visibility = Visibility.Collapsed; LoadingOverlay.Opacity = 1; return; }
            DoubleAnimation fade = new DoubleAnimation(1.0, 0.0, TimeSpan.FromMilliseconds(220)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } };
            // HideLoadingOverlay runs once the fade finishes.
            fade.Completed += HideLoadingOverlay;
            LoadingOverlay.BeginAnimation(OpacityProperty, fade);
        }
        private void OpenUrl(string url, string toast) {
            if (string.IsNullOrEmpty(url)) return;
            // UseShellExecute lets the system open the URL with its default handler. The success
            // toast is shown only when toast text is given; a failure shows an error toast with
            // the exception message.
            try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); if (!string.IsNullOrEmpty(toast)) ShowToast(toast, false); } catch (Exception ex) { ShowToast(Strings.IB() + ex.Message, true); }
        }
        /// <summary>
        /// Sets the text and accent colours, then fades and slides the banner in from 14 pixels
        /// below, or shows it in place in capture mode. Error toasts also play the error sound.
        /// </summary>
        private void ShowToast(string message, bool isError) {
            ToastText.Text = message;
            ToastDot.Fill = CreateBrush(isError ? Strings.CY() : Strings.Cb());
            ToastBanner.BorderBrush = CreateBrush(isError ? Strings.Gn() : Strings.Cb());
            ToastBanner.Visibility = Visibility.Visible;
            if (isError) SoundPlayer.Play(LogLevel.Error);
            if (isCaptureMode) {
                ToastBanner.BeginAnimation(OpacityProperty, null);
                ToastSlide.BeginAnimation(TranslateTransform.YProperty, null);
                ToastBanner.Opacity = 1; ToastSlide.Y = 0;
            } else {
                CubicEase ease = new CubicEase { EasingMode = EasingMode.EaseOut };
                ToastBanner.BeginAnimation(OpacityProperty, new DoubleAnimation(0.0, 1.0, TimeSpan.FromMilliseconds(185)) { EasingFunction = ease });
                ToastSlide.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(14, 0.0, TimeSpan.FromMilliseconds(185)) { EasingFunction = ease });
            }
            // Restarting toastTimer makes the display time count from the latest toast, so quick
            // successive toasts do not hide early. When the timer is null, the toast is not hidden
            // from here.
            if (toastTimer != null) { toastTimer.Stop(); toastTimer.Start(); }
        }
        private void FadeOutToast() {
            if (ToastBanner.Visibility != Visibility.Visible) return;
            if (isCaptureMode) { ToastBanner.Visibility = Visibility.Collapsed; return; }
            CubicEase ease = new CubicEase { EasingMode = EasingMode.EaseIn };
            // Fades from the current opacity, so a toast still fading in does not jump to full
            // before fading out.
            DoubleAnimation fade = new DoubleAnimation(ToastBanner.Opacity, 0.0, TimeSpan.FromMilliseconds(170)) { EasingFunction = ease };
            fade.Completed += HideToastBanner;
            ToastBanner.BeginAnimation(OpacityProperty, fade);
            ToastSlide.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(0.0, 10, TimeSpan.FromMilliseconds(170)) { EasingFunction = ease });
        }
        private static string FormatElapsed(TimeSpan elapsed) {
            // TotalMinutes is cut to a whole number, so the minutes part keeps counting past an
            // hour: 3725 seconds gives 62 minutes and 5 seconds.
            int minutes = (int)elapsed.TotalMinutes; return minutes.ToString(Strings.Ib()) + Strings.IC() + elapsed.Seconds.ToString(Strings.Ib());
        }
        /// <summary>
        /// Frozen brushes are unchangeable and can be shared freely. ConvertFromString throws on a
        /// colour string it cannot parse.
        /// </summary>
        private static SolidColorBrush CreateBrush(string color) { SolidColorBrush brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color)); brush.Freeze(); return brush; }
        /// <summary>
        /// Builds a small rounded badge around a TextBlock. marginLeft sets only the left margin,
        /// which spaces badges placed in a row.
        /// </summary>
        private static Border CreateBadge(string text, string background, string foreground, double marginLeft = 0) {
            return new Border() { Background = CreateBrush(background), BorderBrush = CreateBrush(Strings.Ic()), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(4), Padding = new Thickness(6, 1.5, 6, 1.5), Margin = new Thickness(marginLeft, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, Child = new TextBlock() { Text = text, FontFamily = new FontFamily(Strings.bL()), FontSize = 9.5, FontWeight = FontWeights.SemiBold, Foreground = CreateBrush(foreground) } };
        }
        private void InitStartupTasks() {
            if (!isCaptureMode && BenchGateOverlay != null && SessionMonitor.ReadRecentLog().Count == 0) BenchGateOverlay.Visibility = Visibility.Visible; // no benchmark yet: "Benchmark first"
            // Looks for one specific command-line argument; the value right after it is used as a
            // directory. If the argument is missing or is the last one, nothing else happens.
            string[] args = Environment.GetCommandLineArgs();
            int index = Array.IndexOf(args, Strings.a());
            if (index < 0 || index + 1 >= args.Length) return;
            string shotsDir = args[index + 1];
            // CreateDirectory succeeds without error when the directory already exists.
            Directory.CreateDirectory(shotsDir);
            // Each entry pairs a name with the navigation action that selects one page or tab, and
            // the entries are kept in the order they are handed to the worker.
            Tuple<string, Action>[] shots = new Tuple<string, Action>[] { Tuple.Create<string, Action>(Strings.ID(), SelectOverviewNav), Tuple.Create<string, Action>(Strings.Id(), SelectTweaksNav), Tuple.Create<string, Action>(Strings.IE(), SelectTweaksCpuTab), Tuple.Create<string, Action>(Strings.Ie(), SelectTweaksGpuTab), Tuple.Create<string, Action>(Strings.IF(), SelectTweaksDebloatTab), Tuple.Create<string, Action>(Strings.If(), SelectBenchmark3DTab), Tuple.Create<string, Action>(Strings.IG(), SelectBenchmarkLatencyTab), Tuple.Create<string, Action>(Strings.Ig(), SelectBiosAuditTab), Tuple.Create<string, Action>(Strings.IH(), SelectBiosOcTab), Tuple.Create<string, Action>(Strings.Ih(), SelectSafetyNav) };
            // The worker holds its own timer, which calls OnTick every 320 ms on the UI thread.
            LaunchSetupWorker worker = new LaunchSetupWorker { shotsDir = shotsDir, shotQueue = shots, window = this, shotTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(320) } };
            worker.shotTimer.Tick += worker.OnTick;
            worker.shotTimer.Start();
        }
        private void AttachMouseHook(IntPtr hwnd) {
            // Attaches the window message hook only once per window and ignores a zero handle;
            // mouseHookAttached is set only after AddHook succeeds.
            if (mouseHookAttached || hwnd == IntPtr.Zero) return;
            try { HwndSource source = HwndSource.FromHwnd(hwnd); if (source != null) { source.AddHook(new HwndSourceHook(MouseHookProc)); mouseHookAttached = true; } } catch { }
        }
        private IntPtr MouseHookProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            // Message 0x00FF is passed to the mouse tester only while a test is running. The hook
            // returns zero and never sets handled, so WPF still processes every message.
            if (msg == 0x00FF && mouseTester.IsActive) mouseTester.HandleRawInput(lParam);
            return System.IntPtr.Zero;
        }
        private void RunMousePollClick(object sender, RoutedEventArgs e) {
            // Ignores clicks while a test is already running.
            if (mouseTester.IsActive) return;
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            AttachMouseHook(hwnd);
            // If the tester fails to start, an error toast is shown and the button and progress UI
            // are left unchanged.
            if (!mouseTester.Start(hwnd)) { ShowToast(Strings.II(), true); return; }
            mousePollStartUtc = DateTime.UtcNow;
            if (BtnRunMousePoll != null) { BtnRunMousePoll.IsEnabled = false; BtnRunMousePoll.Content = Strings.Ii(); }
            if (MousePollProgressPanel != null) MousePollProgressPanel.Visibility = Visibility.Visible;
            if (MousePollProgressBar != null) MousePollProgressBar.Value = 0;
            if (MousePollProgressTxt != null) MousePollProgressTxt.Text = Strings.IJ();
            // The poll timer is created and its handler attached only once and is reused by later
            // runs.
            if (mousePollTimer == null) {
                mousePollTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
                mousePollTimer.Tick += MousePollTick;
            }
            mousePollTimer.Start();
        }
        /// <summary>
        /// Runs every 100 ms over a 5-second window. Progress is capped at 99 and the countdown
        /// never drops below 1: at 2.3 s it shows 46% with 3 seconds left, and at 4.99 s it shows
        /// 99% (not 100) with 1 second left.
        /// </summary>
        private void MousePollTick(object sender, EventArgs e) {
            double elapsed = (DateTime.UtcNow - mousePollStartUtc).TotalSeconds;
            if (elapsed < 5.0) {
                int percent = (int)Math.Min(99, Math.Round(elapsed / 5.0 * 100.0));
                int secondsLeft = (int)Math.Max(1, Math.Ceiling(5.0 - elapsed));
                if (MousePollProgressBar != null) MousePollProgressBar.Value = percent;
                if (MousePollProgressTxt != null) MousePollProgressTxt.Text = Strings.Ij() + secondsLeft + Strings.IK() + mouseTester.PacketCount + Strings.Ik();
                return;
            }
            // Once 5 seconds have passed, the timer stops, the tester gives its result for that
            // 5-second span, and the button is enabled again.
            mousePollTimer.Stop();
            var result = mouseTester.Finish(5);
            if (MousePollProgressPanel != null) MousePollProgressPanel.Visibility = Visibility.Collapsed;
            if (BtnRunMousePoll != null) { BtnRunMousePoll.IsEnabled = true; BtnRunMousePoll.Content = Strings.IL(); }
            if (MousePollVerdictTxt != null) { MousePollVerdictTxt.Text = result.Label; MousePollVerdictTxt.Visibility = Visibility.Visible; }
            // The detailed stats appear only when the tester reports enough data; otherwise only
            // the verdict label is shown.
            if (result.HasEnoughReports && MousePollStatsGrid != null) {
                MousePollStatsGrid.Visibility = Visibility.Visible;
                MouseHzVal.Text = result.RateHz.ToString(Strings.aB()) + Strings.et() + result.ReportsPerSecond.ToString(Strings.aB()) + Strings.ad();
                MouseHzSub.Text = Strings.Il() + result.StandardRateHz + Strings.ad();
                MouseMedVal.Text = result.MedianGapMs.ToString(Strings.FF()) + Strings.Dh();
                MousePktSub.Text = result.ReportCount.ToString(Strings.fi()) + Strings.IM();
                MouseP99Val.Text = result.P99GapMs.ToString(Strings.FF()) + Strings.Dh();
                MouseMaxSub.Text = Strings.Im() + result.MaxGapMs.ToString(Strings.FF()) + Strings.Dh();
                MouseJitterVal.Text = result.SpreadPercent.ToString(Strings.Z()) + Strings.z();
                // A spread of 5 percent or more gets the warning colour; anything below 5 gets the
                // normal one.
                MouseJitterVal.Foreground = CreateBrush(result.SpreadPercent >= 5 ? Strings.FS() : Strings.ag());
                SoundPlayer.Play(LogLevel.Success);
            }
        }
    }
}
