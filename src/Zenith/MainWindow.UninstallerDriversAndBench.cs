/*
 * Event handlers and view builders for four panels of the main window: the installed-app
 * uninstaller, the GPU driver and tuning card, the timed 3D benchmark, and the update scanner.
 * Most handlers work the same way. They leave early while one of the busy flags (appUninstallBusy,
 * isBusy, updateBusy) is set, ask for confirmation, then set the flag, disable buttons and show a
 * progress panel. The slow work goes to the ThreadPool, often through a small context object that
 * carries its inputs and the window as Owner. None of these flags is cleared here. The refresh
 * methods rebuild their panels from shared window state: installedApps, systemInfo and
 * lastUpdateScan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Acceleration;
using App.Data;

namespace Zenith
{
    public partial class MainWindow
    {
        /// <summary>
        /// Shows the hint text only while the search box is empty, then rebuilds the app list on
        /// every text change. The null checks let the handler run when either control is still
        /// unassigned.
        /// </summary>
        private void OnAppSearchChanged(object sender, TextChangedEventArgs e)
        {
            if (TxtAppSearchHint != null && TxtAppSearch != null)
                TxtAppSearchHint.Visibility = string.IsNullOrEmpty(TxtAppSearch.Text)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            PopulateInstalledApps();
        }

        private void OnAppSortChanged(object sender, RoutedEventArgs e)
        {
            // Returns until the app panel exists, so a sort event raised before the panel is
            // assigned does nothing.
            if (InstalledAppsPanel == null) return;
            PopulateInstalledApps();
        }

        /// <summary>
        /// Selects only the apps that pass the current filter and skips those flagged for manual
        /// review. For example, with 12 visible apps of which 3 need review, 9 are selected and the
        /// toast reports 9. No toast appears when nothing was selected.
        /// </summary>
        private void OnSelectAllAppsClicked(object sender, RoutedEventArgs e)
        {
            if (appUninstallBusy) return;
            List<ReportInfo> visible = GetFilteredApps();
            int n = 0;
            foreach (ReportInfo vis in visible)
            {
                if (vis.NeedsManualReview) continue;
                vis.IsSelected = true;
                n++;
            }
            PopulateInstalledApps();
            if (n > 0)
                ShowToast($@"✚ Selected {n} visible app(s) (non-system only)", false);
        }

        private void OnDeselectAllAppsClicked(object sender, RoutedEventArgs e)
        {
            if (appUninstallBusy) return;
            // Clears every installed app, not just the filtered ones, so selections hidden by the
            // search are dropped too.
            foreach (ReportInfo ap in installedApps) ap.IsSelected = false;
            PopulateInstalledApps();
        }

        private void OnRescanAppsClicked(object sender, RoutedEventArgs e)
        {
            if (appUninstallBusy) return;
            // The button stays disabled here; LoadInstalledApps runs on a pool thread and is left
            // to restore it.
            if (BtnRescanApps != null) BtnRescanApps.IsEnabled = false;
            ShowToast(PanelTexts.Get("applist_scanning"), false);
            ThreadPool.QueueUserWorkItem(LoadInstalledApps);
        }

        private void OnDeepUninstallClicked(object sender, RoutedEventArgs e)
        {
            // Both flags are checked, so an uninstall cannot start while another long task holds
            // isBusy.
            if (appUninstallBusy || isBusy) return;
            if (!RequireProLicense(PanelTexts.Get("activation_gate_app"))) return;
            List<ReportInfo> selected = installedApps.Where(a => a.IsSelected).ToList();
            if (selected.Count == 0)
            {
                ShowToast(PanelTexts.Get("applist_none_checked"), false);
                return;
            }
            // Sums the sizes of the selected apps. The reclaim phrase goes into the prompt only
            // when the total is above zero; otherwise the default text takes its place.
            long totalStorage = selected.Sum(a => a.SizeBytes);
            // The confirmation lists at most 10 names. With 14 selected, the first 10 names are
            // shown plus one extra entry built from the remaining count of 4.
            List<string> namePool = selected.Take(10).Select(a => a.Name).ToList();
            if (selected.Count > 10) namePool.Add(PanelTexts.Get("applist_confirm_more", selected.Count - 10));
            MessageBoxResult appConfirm = MessageBox.Show(
                PanelTexts.Get("applist_bench_confirm_body",
                    selected.Count, totalStorage > 0 ? PanelTexts.Get("applist_confirm_reclaim") + StartupScanner.FormatBytes(totalStorage) : Resources2.Strings.DefaultText(),
                    string.Join(PanelTexts.Get("applist_confirm_names_delim"), namePool),
                    selected.Count),
                PanelTexts.Get("bench_start_title"),
                MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (appConfirm != MessageBoxResult.Yes) return;
            // Set before any work is queued, so select, deselect, rescan and uninstall all return
            // early until the run finishes.
            appUninstallBusy = true;
            if (BtnDeepUninstall != null) BtnDeepUninstall.IsEnabled = false;
            if (BtnRescanApps != null) BtnRescanApps.IsEnabled = false;
            if (AppUninstallProgressPanel != null) AppUninstallProgressPanel.Visibility = Visibility.Visible;
            if (AppUninstallProgressBar != null) AppUninstallProgressBar.Value = 3;
            if (AppUninstallProgressTxt != null) AppUninstallProgressTxt.Text = PanelTexts.Get("applist_preparing_header", selected.Count);
            // Redraws the list after the busy flag is set and the progress panel is shown.
            PopulateInstalledApps();

            // The context takes the selected list at this moment. Later changes to selection do
            // not affect the running job.
            AppUninstallContext context = new AppUninstallContext { Apps = selected, Owner = this };
            ThreadPool.QueueUserWorkItem(context.RunAppUninstall);
        }

        // ── GPU: auto OC on bench + app-change profiles ─────────────────────────
        private void RefreshGpuStatus()
        {
            // Without a main GPU the card keeps whatever text it already had.
            if (systemInfo?.MainGpu == null) return;
            GpuInfo gpu = systemInfo.MainGpu;
            TaskRecord plat = GpuTuner.GetVendorTool(gpu);
            GpuOcModelTxt.Text = gpu.Name;
            // The driver date, formatted as abbreviated month and year, is appended after the
            // vendor name. Without a date, the default text is appended instead.
            string drv = gpu.DriverDate.HasValue
                ? PanelTexts.Get("gpu_driver_dated", gpu.DriverDate.Value.ToString("MMM yyyy"))
                : Resources2.Strings.DefaultText();
            GpuOcDriverTxt.Text = PanelTexts.Get("gpu_driver_line",
                (string.IsNullOrEmpty(gpu.Vendor) ? "—" : gpu.Vendor) + drv,
                (plat.IsInstalled ? plat.ToolName + PanelTexts.Get("gpu_installed_suffix") : plat.ToolName + PanelTexts.Get("gpu_not_installed")));
            BtnOpenGpuApp.Visibility = plat.IsInstalled ? Visibility.Visible : Visibility.Collapsed;
            // The button label prefers the AMD or NVIDIA app name by GPU flag. Otherwise it uses
            // the detected tool name if installed, and falls back to the Intel label.
            BtnOpenGpuApp.Content = PanelTexts.Get("gpu_open_app", gpu.IsAmd ? "AMD Software" : gpu.IsNvidia ? "NVIDIA App" : plat.IsInstalled ? plat.ToolName : "Intel Graphics");
            BtnInstallGpuDriver.Content = plat.IsInstalled ? PanelTexts.Get("gpu_btn_update", plat.Vendor) : PanelTexts.Get("gpu_btn_install", plat.Vendor);
            if (BtnSyncGpuTuning != null)
            {
                // Direct tuning is offered only for an AMD GPU when GpuTuner reports it is
                // possible. The label switches to reset once a saved OC profile exists.
                bool direct = gpu.IsAmd && GpuTuner.CanDirectTuneAmd;
                BtnSyncGpuTuning.Visibility = direct ? Visibility.Visible : Visibility.Collapsed;
                BtnSyncGpuTuning.Content = GpuTuner.HasSavedOcProfile() ? PanelTexts.Get("gpu_sync_reset") : PanelTexts.Get("gpu_sync_apply");
            }
            // The card shows armed when either stored flag key is present or a saved OC profile
            // exists; otherwise it shows idle with the idle colour.
            if (KeyValueStore.Contains(PanelTexts.Get("gpu_oc_bench_flag")) || KeyValueStore.Contains(PanelTexts.Get("gpu_oc_game_flag")) || GpuTuner.HasSavedOcProfile())
            {
                GpuOcStatusPill.Text = PanelTexts.Get("gpu_oc_status_armed");
                GpuOcStatusBadge.BorderBrush = CreateBrush(PanelTexts.Get("clr_accent"));
                return;
            }
            GpuOcStatusPill.Text = PanelTexts.Get("gpu_oc_status_idle");
            GpuOcStatusBadge.BorderBrush = CreateBrush(PanelTexts.Get("clr_idle"));
        }

        private void OnSyncGpuTuningClicked(object sender, RoutedEventArgs e)
        {
            // Applies only to an AMD main GPU and is blocked by either busy flag.
            if (isBusy || updateBusy || systemInfo?.MainGpu == null || !systemInfo.MainGpu.IsAmd) return;
            MessageBoxResult res = MessageBox.Show(
                PanelTexts.Get("gpu_sync_apply_body"),
                PanelTexts.Get("gpu_sync_confirm_title"), MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res != MessageBoxResult.Yes) return;
            // Uses isBusy, not updateBusy, so driver installs and update scans are refused while
            // tuning runs.
            isBusy = true;
            if (BtnSyncGpuTuning != null) BtnSyncGpuTuning.IsEnabled = false;
            ShowToast(PanelTexts.Get("gpu_sync_cs_apply"), false);
            ThreadPool.QueueUserWorkItem(ApplyGpuTuning);
        }

        private void OnInstallGpuDriverClicked(object sender, RoutedEventArgs e)
        {
            if (updateBusy || isBusy || systemInfo?.MainGpu == null) return;
            MessageBoxResult res = MessageBox.Show(
                PanelTexts.Get("gpu_download_confirm_body", systemInfo.MainGpu.Name),
                PanelTexts.Get("gpu_download_confirm_title"), MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (res != MessageBoxResult.Yes) return;

            // Uses updateBusy and the update progress panel, so a driver install and an update
            // scan cannot run together.
            updateBusy = true;
            BtnInstallGpuDriver.IsEnabled = false;
            UpdateProgressPanel.Visibility = Visibility.Visible;
            UpdateProgressBar.Value = 15;
            UpdateProgressText.Text = PanelTexts.Get("gpu_download_progress");
            ThreadPool.QueueUserWorkItem(InstallGpuDriver);
        }

        private void OnOpenGpuAppClicked(object sender, RoutedEventArgs e)
        {
            if (systemInfo == null) return;
            TaskRecord plat = GpuTuner.GetVendorTool(systemInfo.MainGpu);
            // Launches only when the tool is detected and has a launch path. Shell execution opens
            // the path through the Windows shell, and any launch error is shown as an error toast.
            if (plat.IsInstalled && !string.IsNullOrEmpty(plat.LaunchPath))
            {
                try
                {
                    Process.Start(new ProcessStartInfo(plat.LaunchPath) { UseShellExecute = true });
                    ShowToast(PanelTexts.Get("gpu_app_opened", plat.ToolName), false);
                }
                catch (Exception ex) { ShowToast(PanelTexts.Get("gpu_app_open_fail", ex.Message), true); }
            }
        }

        private void OnResetGpuToStockClicked(object sender, RoutedEventArgs e)
        {
            // Disarms automatic OC and drops the saved profile before resetting the hardware, so
            // RefreshGpuStatus below sees no saved profile.
            boost.AutoGpuOcOnBenchOrGame = false;
            boost.ArmedGpuOcProfile = null;
            GpuTuner.DeleteSavedOcProfile();
            // NVIDIA GPUs get their offsets reset. Every other case, including missing GPU info,
            // goes through the AMD direct-tune reset.
            Tuple<bool, string> restore = systemInfo != null && systemInfo.MainGpu != null && systemInfo.MainGpu.IsNvidia
                ? GpuTuner.ResetNvidiaOffsets() : GpuTuner.ResetAmdDirectTune();
            RefreshGpuStatus();
            // The advice is rebuilt only when a report exists, so it reflects the cleared OC
            // settings.
            if (lastReport != null) { SessionMonitor.BuildAdvice(lastReport, systemInfo, tweaks, boost, null); RefreshReportView(); }
            SoundPlayer.Play(restore.Item1 ? LogLevel.Success : LogLevel.Select);
            // Item1 selects the success sound and the reset's own message; otherwise a fixed
            // notice is shown.
            ShowToast(restore.Item1 ? restore.Item2 : "No extra GPU tuning to reset", false);
        }

        // ── 3D Bench ───────────────────────────────────────────────────────────
        private int GetBenchDurationMinutes()
        {
            // The first checked preset wins, in the order 5, 10, 20, 30.
            if (Dur3D5m?.IsChecked == true) return 5;
            if (Dur3D10m?.IsChecked == true) return 10;
            if (Dur3D20m?.IsChecked == true) return 20;
            if (Dur3D30m?.IsChecked == true) return 30;
            if (Dur3DCustom?.IsChecked == true)
            {
                // Custom minutes are trimmed, parsed and clamped to 1–60. "90" gives 60 and "0"
                // gives 1. Unparsable text gives 15, and no selection at all gives 10.
                if (TxtCustomBenchMin != null &&
                    int.TryParse((TxtCustomBenchMin.Text ?? Resources2.Strings.DefaultText()).Trim(), out int cm))
                    return Math.Max(1, Math.Min(60, cm));
                return 15;
            }
            return 10;
        }

        private void RefreshBenchPanel()
        {
            // The start button is the readiness check for the whole bench panel; nothing is
            // updated before it exists.
            if (BtnStart3DBench == null) return;
            int mins = GetBenchDurationMinutes();
            if (BenchHeroTitleTxt != null) BenchHeroTitleTxt.Text = PanelTexts.Get("bench_hero_card_title");
            if (BenchHeroBadgeTxt != null) BenchHeroBadgeTxt.Text = mins + PanelTexts.Get("bench_min_short");
            BtnStart3DBench.Content = PanelTexts.Get("bench_start_btn_prefix") + mins + PanelTexts.Get("bench_start_btn_suffix");
            if (BenchHeroWarnTxt != null) BenchHeroWarnTxt.Text = PanelTexts.Get("bench_warn", mins);
        }

        /// <summary>
        /// Every duration radio change re-reads the minutes and rewrites the labels.
        /// </summary>
        private void OnDurationSelectionChanged(object sender, RoutedEventArgs e) => RefreshBenchPanel();

        private void OnSelectCustomDurationClicked(object sender, RoutedEventArgs e)
        {
            if (Dur3DCustom != null) Dur3DCustom.IsChecked = true;
            RefreshBenchPanel();
        }

        private void OnCustomBenchMinutesChanged(object sender, TextChangedEventArgs e)
        {
            // Typing in the minutes box only changes the labels while the custom option is
            // selected.
            if (Dur3DCustom?.IsChecked == true) RefreshBenchPanel();
        }

        private void OnStartBenchClicked(object sender, RoutedEventArgs e)
        {
            // Three guards: the window busy flag, the bench field's running state and the static
            // Benchmark running state.
            if (isBusy || bench.IsRunning || Benchmark.IsRunning) return;
            int mins = GetBenchDurationMinutes();
            // The benchmark takes seconds, so 20 minutes becomes 1200.
            int secs = mins * 60;
            bool ultra = Qual3DUltra?.IsChecked == true;
            MessageBoxResult res = MessageBox.Show(
                PanelTexts.Get("bench_start_body", mins, mins == 1 ? Resources2.Strings.DefaultText() : "s", mins),
                PanelTexts.Get("bench_start_btn_prefix") + mins + PanelTexts.Get("common_3d"),
                MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (res != MessageBoxResult.Yes) return;
            isBusy = true;
            // Pauses the background starfield animation while the bench runs.
            if (ZenithStarfield != null) ZenithStarfield.SetPaused(true);
            BadgeBench.Visibility = Visibility.Visible;
            BadgeBenchTxt.Text = mins + " minute";
            BtnStart3DBench.IsEnabled = false;
            ShowToast(PanelTexts.Get("bench_starting3d", mins), false);
            // Stops live game FPS tracking before the benchmark thread starts.
            QueueStopLiveGameFps();
            BenchRunContext context = new BenchRunContext { Minutes = mins, Owner = this };
            // The benchmark runs on its own thread and calls CompleteBenchmark when done. The
            // context keeps the chosen minutes for that callback.
            Benchmark.StartBenchmarkThread(secs, ultra, systemInfo, boost, context.CompleteBenchmark);
        }

        /// <summary>
        /// Clears and rebuilds the update list from lastUpdateScan. There are three cases: no scan
        /// yet shows a placeholder, a scan with no entries shows an error-bordered card, and
        /// otherwise each entry gets one row.
        /// </summary>
        private void RefreshUpdatesList()
        {
            Acceleration.ScanResult scan = lastUpdateScan;
            UpdatesListPanel.Children.Clear();
            if (scan == null)
            {
                // With no scan, the action strip is hidden and the summary pill is set to the
                // default text.
                UpdateActionStrip.Visibility = Visibility.Collapsed; UpdateSummaryPill.Text = Resources2.Strings.DefaultText();
                Border placeholder = new Border { Background = CreateBrush(PanelTexts.Get("clr_card_bg")), BorderBrush = CreateBrush(PanelTexts.Get("clr_card_border")), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(12), Padding = new Thickness(22, 18, 22, 18) };
                StackPanel placeholderStack = new StackPanel();
                placeholderStack.Children.Add(new TextBlock { Text = PanelTexts.Get("updater_nothing_title"), FontSize = 15, FontWeight = FontWeights.Bold, Foreground = CreateBrush(PanelTexts.Get("clr_text")) });
                placeholderStack.Children.Add(new TextBlock { Text = PanelTexts.Get("updater_nothing_body"), FontSize = 12.5, Foreground = CreateBrush(PanelTexts.Get("clr_text_dim")), LineHeight = 22, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0) });
                placeholder.Child = placeholderStack;
                UpdatesListPanel.Children.Add(placeholder);
                return;
            }

            // Only entries that FoundUpdatesToggle.IsInstallable accepts count toward the summary
            // and the install button.
            int available = scan.Entries.Count(FoundUpdatesToggle.IsInstallable);
            UpdateSummaryPill.Text = available > 0 ? available + PanelTexts.Get("updater_pill_available_suffix") : PanelTexts.Get("updater_pill_all_current");
            // The install strip is hidden during an update run, even when installable entries
            // exist.
            if (available > 0 && !updateBusy)
            {
                UpdateActionStrip.Visibility = Visibility.Visible;
                UpdateActionTxt.Text = PanelTexts.Get("updater_strip_text_format", scan.DriverUpdates, scan.WindowsUpdates, scan.AppUpdates, string.IsNullOrEmpty(scan.Message) ? Resources2.Strings.DefaultText() : PanelTexts.Get("updater_strip_last_run_prefix") + scan.Message);
                BtnInstallFound.Content = PanelTexts.Get("updater_install_found_format", available);
                BtnInstallFound.IsEnabled = true;
            }
            else UpdateActionStrip.Visibility = Visibility.Collapsed;

            if (scan.Entries.Count == 0)
            {
                Border emptyCard = new Border { Background = CreateBrush(PanelTexts.Get("clr_card_bg")), BorderBrush = CreateBrush(PanelTexts.Get("clr_error_border")), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(12), Padding = new Thickness(20, 16, 20, 16) };
                StackPanel emptyStack = new StackPanel();
                emptyStack.Children.Add(new TextBlock { Text = PanelTexts.Get("updater_nothing_short"), FontSize = 15, FontWeight = FontWeights.Bold, Foreground = CreateBrush(PanelTexts.Get("clr_text")) });
                // Shows the scan's message, or a fallback text when the message is empty.
                emptyStack.Children.Add(new TextBlock { Text = string.IsNullOrEmpty(scan.Message) ? PanelTexts.Get("updater_nothing_error_fallback") : scan.Message, FontSize = 12.5, Foreground = CreateBrush(PanelTexts.Get("clr_text_dim")), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 5, 0, 0) });
                emptyCard.Child = emptyStack;
                UpdatesListPanel.Children.Add(emptyCard);
                return;
            }

            foreach (ServiceEntry e in scan.Entries)
            {
                UpdateHolder holder = new UpdateHolder { Update = e };
                // Status and kind are matched against localized tag strings, so those tags must
                // match what the scanner writes.
                bool isError = e.Status == PanelTexts.Get("update_tag_error");
                bool isCurrent = e.Status == PanelTexts.Get("update_tag_update");
                // A row can be toggled only when the entry has a payload or a command to run.
                bool isClickable = e.Payload != null || !string.IsNullOrEmpty(e.Command);
                Border row = new Border { Background = CreateBrush(PanelTexts.Get("clr_card_bg")), BorderBrush = isError ? CreateBrush(PanelTexts.Get("clr_error_border")) : CreateBrush(PanelTexts.Get("clr_card_border")), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(16, 12, 16, 12), Margin = new Thickness(0, 0, 0, 8) };
                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                StackPanel left = new StackPanel { Margin = new Thickness(0, 0, 14, 0) };
                StackPanel titleRow = new StackPanel { Orientation = Orientation.Horizontal };
                // Three kinds get the strong badge colours; every other kind uses the normal tag
                // colours.
                bool tagNeg = e.Kind == PanelTexts.Get("update_tag_chocolatey") || e.Kind == PanelTexts.Get("update_tag_update") || e.Kind == PanelTexts.Get("update_tag_wsa");
                titleRow.Children.Add(CreateBadge(e.Kind, tagNeg ? PanelTexts.Get("clr_text") : PanelTexts.Get("clr_tag_text"), tagNeg ? PanelTexts.Get("clr_strong_bg") : PanelTexts.Get("clr_tag_bg"), 0));
                titleRow.Children.Add(new TextBlock { Text = e.Title, FontSize = 13.5, FontWeight = FontWeights.Bold, Foreground = CreateBrush(PanelTexts.Get("clr_text")), Margin = new Thickness(9, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                left.Children.Add(titleRow);
                left.Children.Add(new TextBlock { Text = e.Details, FontSize = 11.5, Foreground = CreateBrush(PanelTexts.Get("clr_text_sub")), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
                StackPanel right = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
                string fgC = isError ? PanelTexts.Get("clr_text") : isCurrent ? PanelTexts.Get("clr_current_text") : PanelTexts.Get("clr_status_text");
                string bgC = isError ? PanelTexts.Get("clr_strong_bg") : isCurrent ? PanelTexts.Get("clr_current_bg") : PanelTexts.Get("clr_tag_bg");
                // Error rows show the pending label instead of the raw status.
                string showLabel = isError ? PanelTexts.Get("update_tag_pending") : e.Status;
                right.Children.Add(CreateBadge(showLabel, fgC, bgC, 0));
                // Error rows, rows with nothing to run, and all rows during an update run get no
                // checkbox.
                if (isClickable && !isError && !updateBusy)
                {
                    FoundUpdatesToggle toggle = new FoundUpdatesToggle { Holder = holder, Owner = this };
                    // The checkbox starts from the entry's Enabled value. The toggle object keeps
                    // the entry holder and window for its click handler.
                    toggle.Toggle = new CheckBox { Style = (Style)FindResource("CheckBoxDark"), IsChecked = e.Enabled, Margin = new Thickness(12, 0, 0, 0) };
                    toggle.Toggle.Click += toggle.OnInstallableToggled;
                    right.Children.Add(toggle.Toggle);
                }
                // The badge and checkbox go in the auto-width column 1, and the text keeps the
                // star-width column 0.
                Grid.SetColumn(right, 1);
                grid.Children.Add(left); grid.Children.Add(right);
                row.Child = grid; UpdatesListPanel.Children.Add(row);
            }
        }

        private void OnScanOnlyClicked(object sender, RoutedEventArgs e) => StartUpdateScan(false);
        private void OnScanAndUpdateClicked(object sender, RoutedEventArgs e) => StartUpdateScan(true);

        /// <summary>
        /// Scan-only and scan-and-install share this path; the flag tells the context whether to
        /// install what it finds.
        /// </summary>
        private void StartUpdateScan(bool installUpdates)
        {
            if (updateBusy || isBusy) return;
            updateBusy = true;
            BtnScanAndUpdate.IsEnabled = false;
            BtnScanOnly.IsEnabled = false;
            UpdateActionStrip.Visibility = Visibility.Collapsed;
            UpdateProgressPanel.Visibility = Visibility.Visible;
            UpdateProgressBar.Maximum = 100;
            UpdateProgressBar.Value = 5;
            UpdateProgressText.Text = PanelTexts.Get("updater_progress_running");
            UpdateScanContext context = new UpdateScanContext { ApplyRequested = installUpdates, Owner = this };
            ThreadPool.QueueUserWorkItem(context.RunUpdateScan);
        }

        private void OnInstallFoundClicked(object sender, RoutedEventArgs e)
        {
            if (updateBusy || isBusy || lastUpdateScan == null) return;
            // Counts the entries whose Enabled is set; with none, a toast appears and no work is
            // queued.
            int n = lastUpdateScan.Entries.Count(u => u.Enabled);
            if (n == 0)
            {
                ShowToast(PanelTexts.Get("updater_no_selection_install"), false);
                return;
            }
            updateBusy = true;
            BtnScanAndUpdate.IsEnabled = false;
            BtnScanOnly.IsEnabled = false;
            UpdateActionStrip.Visibility = Visibility.Collapsed;
            UpdateProgressPanel.Visibility = Visibility.Visible;
            UpdateProgressBar.Maximum = 100;
            UpdateProgressBar.Value = 5;
            // The progress header shows how many entries were selected, and InstallSelectedUpdates
            // then runs on a pool thread.
            UpdateProgressText.Text = PanelTexts.Get("updater_install_header", n);
            ThreadPool.QueueUserWorkItem(InstallSelectedUpdates);
        }
    }
}
