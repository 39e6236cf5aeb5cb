/*
 * Builds the WPF rows and cards for tweaks, cleanup targets and startup entries, and drives the
 * benchmark screens through their setup, waiting, live and results views. Row and card clicks go
 * to small context objects, and tweak clicks come back into HandleActionClick or
 * HandleToggleClick. Those two methods set the shared isBusy flag, disable the clicked control and
 * queue the work on the thread pool. The bench handlers start, stop or interrupt the shared bench
 * object and switch screens through ShowBenchView. UpdateBenchLiveView turns each SessionSample
 * into text and colours, and draws three sparklines with DrawSparkline.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Linq;
using System.Windows.Threading;
using App.Data;
using Strings = Resources2.Strings;

namespace Zenith
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Lays out a two-column row: a star-width left column with the name, tags and explanation,
        /// and an auto-width right column with either a status label and run button (IsAction) or a
        /// status label and checkbox. isLast removes the bottom divider so the final row of a list
        /// has no trailing line.
        /// </summary>
        Border BuildSettingRow(ComponentStatus tweak, bool isLast = true)
        {
            var row = new Border { Background = Brushes.Transparent, BorderBrush = CreateBrush(Strings.BN()), BorderThickness = new Thickness(0, 0, 0, isLast ? 0 : 1), Padding = new Thickness(0) };
            // The same hover object is handed to the button or checkbox context below, so click
            // handling reaches the same row, window and tweak the hover logic uses.
            var hover = new TweakRowHoverHandler { NormalBrush = Brushes.Transparent, HoverBrush = CreateBrush(Strings.eF()), Row = row, Owner = this, Tweak = tweak };
            row.MouseEnter += hover.OnRowMouseEnter; row.MouseLeave += hover.OnRowMouseLeave;
            var grid = new Grid(); grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }); grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var left = new StackPanel { Margin = new Thickness(16, 12, 16, 12) };
            var header = new WrapPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(new TextBlock { Text = tweak.Description, FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = CreateBrush(Strings.ag()), VerticalAlignment = VerticalAlignment.Center });
            // Tags are collected in a fixed order: recommended, then at most one risk tag (High or
            // Low; any other Risk value adds none), hidden, then restart. A recommended, high-risk
            // tweak that needs a restart yields three tags joined by " · ".
            var tags = new List<string>(); if (tweak.IsRecommended) tags.Add(Strings.ef()); if (tweak.Risk == RowKind.High) tags.Add(Strings.eG()); else if (tweak.Risk == RowKind.Low) tags.Add(Strings.eg()); if (!tweak.IsVisible) tags.Add(Strings.eH()); if (tweak.NeedsRestart) tags.Add(Strings.eh());
            // The tag line is added only when at least one tag exists, and its colour depends on
            // whether the tweak is visible.
            if (tags.Count > 0) header.Children.Add(new TextBlock { Text = string.Join(" · ", tags.ToArray()), FontFamily = new FontFamily(Strings.bL()), FontSize = 10.5, Foreground = CreateBrush(tweak.IsVisible ? Strings.Bm() : Strings.bl()), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 1, 0, 0) });
            left.Children.Add(header);
            left.Children.Add(new TextBlock { Text = tweak.Explanation, FontSize = 11.5, Foreground = CreateBrush(Strings.ai()), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
            Grid.SetColumn(left, 0); grid.Children.Add(left);
            var actions = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 16, 0) };
            // Action tweaks get a status label picked by IsReady. The button uses Note as its
            // label, or a fallback when Note is null or empty. The button is disabled if isBusy is
            // set when the row is built, and it stays disabled until the row is rebuilt.
            if (tweak.IsAction) { actions.Children.Add(new TextBlock { Text = tweak.IsReady ? Strings.ei() : Strings.eI(), FontFamily = new FontFamily(Strings.bL()), FontSize = 10.5, FontWeight = FontWeights.SemiBold, Foreground = tweak.IsReady ? CreateBrush(Strings.bk()) : CreateBrush(Strings.bl()), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 10, 0) });
                var runButton = new Button { Content = string.IsNullOrEmpty(tweak.Note) ? Strings.eJ() : tweak.Note, Style = (Style)FindResource(Strings.az()), Padding = new Thickness(11, 5, 11, 5), FontSize = 11.5, IsEnabled = !isBusy }; runButton.Click += new ActionButtonContext { Hover = hover, Button = runButton }.OnButtonClick; actions.Children.Add(runButton); }
            else { actions.Children.Add(new TextBlock { Text = tweak.IsReady ? Strings.eK() : Strings.ej(), FontFamily = new FontFamily(Strings.bL()), FontSize = 10.5, FontWeight = FontWeights.SemiBold, Foreground = tweak.IsReady ? CreateBrush(Strings.ag()) : CreateBrush(Strings.DB()), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 10, 0) });
                // The checkbox starts at IsReady, which is the value HandleToggleClick restores
                // when it rejects a click.
                var toggle = new CheckBox { Style = (Style)FindResource(Strings.cm()), IsChecked = tweak.IsReady }; toggle.Click += new TweakCheckBoxClickHandler { Hover = hover, CheckBox = toggle }.OnCheckBoxClick; actions.Children.Add(toggle); }
            Grid.SetColumn(actions, 1); grid.Children.Add(actions); row.Child = grid; return row;
        }
        /// <summary>
        /// isBusy is checked before the licence prompt, so a click during a running job does
        /// nothing. isBusy is set before the work is queued, which blocks a second job from
        /// starting in the meantime. Nothing in this method clears isBusy or re-enables the button.
        /// </summary>
        void HandleActionClick(ComponentStatus tweak, Button button)
        {
            if (isBusy) return; if (!RequireProLicense(tweak.Description)) return; isBusy = true; button.IsEnabled = false;
            ShowToast("Running " + tweak.Description + "...", false);
            // The tweak runs on a thread-pool thread. The context object carries the window and
            // tweak because the callback receives only a state object.
            ThreadPool.QueueUserWorkItem(new ActionClickContext { Owner = this, Tweak = tweak }.RunTweak);
        }
        /// <summary>
        /// A WPF CheckBox has already flipped IsChecked when Click fires, so each rejection path
        /// below writes tweak.IsReady back to undo the visual change.
        /// </summary>
        void HandleToggleClick(ComponentStatus tweak, CheckBox toggle)
        {
            if (isBusy) { toggle.IsChecked = tweak.IsReady; return; }
            // The licence check applies only when switching a tweak on. Switching it off is
            // allowed without a licence.
            bool on = toggle.IsChecked == true; if (on && !RequireProLicense(tweak.Description)) { toggle.IsChecked = tweak.IsReady; return; }
            isBusy = true; toggle.IsEnabled = false;
            // Enable carries the state the user asked for, which may differ from tweak.IsReady
            // until the job finishes.
            ThreadPool.QueueUserWorkItem(new ToggleClickContext { Owner = this, Tweak = tweak, Enable = on }.RunToggle);
        }
        /// <summary>
        /// Rebuilds the cleanup cards from cleanTargets, then updates the startup summary and list.
        /// One call refreshes both panels.
        /// </summary>
        void RefreshCleanTargets() { CleanerGrid.Children.Clear(); int i = 0;
            // The counter only shapes the margins: the first card gets a 6px gap on its right and
            // every later card a 6px gap on its left.
            foreach (var target in cleanTargets) { var card = new Border { Style = (Style)FindResource(Strings.eL()), Padding = new Thickness(18, 15, 18, 15), Margin = i == 0 ? new Thickness(0, 0, 6, 0) : new Thickness(6, 0, 0, 0) }; i++;
                var panel = new StackPanel(); var top = new Grid(); top.Children.Add(new TextBlock { Text = target.Description, FontSize = 14, FontWeight = FontWeights.Bold, Foreground = CreateBrush(Strings.Cb()), VerticalAlignment = VerticalAlignment.Center });
                // The size badge shares the title's grid cell and is right-aligned, so the title
                // and size sit on one line.
                var pill = CreateBadge(StartupScanner.FormatBytes(target.SizeBytes), Strings.di(), Strings.Cb(), 0); pill.HorizontalAlignment = HorizontalAlignment.Right; top.Children.Add(pill); panel.Children.Add(top);
                panel.Children.Add(new TextBlock { Text = target.Group, FontSize = 11.5, Foreground = CreateBrush(Strings.bu()), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 7, 0, 13) });
                // IsTemporary chooses both the button text and its style resource.
                var btn = new Button { Content = target.IsTemporary ? Strings.eM() : Strings.el(), Style = (Style)FindResource(target.IsTemporary ? Strings.aZ() : Strings.az()), Padding = new Thickness(14, 7, 14, 7), FontSize = 12, HorizontalAlignment = HorizontalAlignment.Left };
                var holder = new CleanupCardContext { Item = target, Button = btn, Owner = this };
                // Each iteration's closure captures its own target, so the licence prompt names
                // the card that was clicked. The cleanup runs only when that check passes.
                btn.Click += (_, e) => { if (RequireProLicense(target.Description)) holder.OnCleanupClick(btn, e); };
                // The summary counts enabled entries, so 3 enabled out of 8 reads "3 of 8
                // enabled".
                panel.Children.Add(btn); card.Child = panel; CleanerGrid.Children.Add(card); } int enabledCount = Enumerable.Count(startupItems, s => s.IsEnabled); StartupSummaryTxt.Text = enabledCount + " of " + startupItems.Count + " enabled"; RenderStartupItems(StartupListPanel); }
        /// <summary>
        /// Clears the panel and adds one bordered card per startup entry. High-risk entries get a
        /// different border and badge colours, and disabled entries get a dimmer name.
        /// </summary>
        void RenderStartupItems(StackPanel panel) { panel.Children.Clear();
            foreach (var entry in startupItems) { var card = new Border { Background = CreateBrush(Strings.Db()), BorderBrush = entry.IsHighRisk ? CreateBrush(Strings.EY()) : CreateBrush(Strings.Do()), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(16, 11, 16, 11), Margin = new Thickness(0, 0, 0, 8) };
                var grid = new Grid(); grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }); grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                var left = new StackPanel(); var header = new StackPanel { Orientation = Orientation.Horizontal };
                header.Children.Add(new TextBlock { Text = entry.Name, FontSize = 13.5, FontWeight = FontWeights.Bold, Foreground = entry.IsEnabled ? CreateBrush(Strings.Cb()) : CreateBrush(Strings.cC()), VerticalAlignment = VerticalAlignment.Center });
                string badgeBg = entry.IsHighRisk ? Strings.DD() : Strings.eN(), badgeFg = entry.IsHighRisk ? Strings.Cb() : Strings.bk(); header.Children.Add(CreateBadge(entry.Category, badgeBg, badgeFg, 9));
                header.Children.Add(new TextBlock { Text = entry.Source, FontSize = 10.5, Foreground = CreateBrush(Strings.DB()), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                left.Children.Add(header); left.Children.Add(new TextBlock { Text = entry.Recommendation, FontSize = 11.5, Foreground = CreateBrush(Strings.bu()), Margin = new Thickness(0, 4, 16, 0) });
                var right = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
                right.Children.Add(new TextBlock { Text = entry.IsEnabled ? Strings.eK() : Strings.ej(), FontSize = 11.5, FontWeight = FontWeights.SemiBold, Foreground = entry.IsEnabled ? CreateBrush(Strings.Cb()) : CreateBrush(Strings.DB()), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 12, 0) });
                // The context keeps the entry, its checkbox and the window together so the click
                // handler can update the right item.
                var toggle = new CheckBox { Style = (Style)FindResource(Strings.cm()), IsChecked = entry.IsEnabled }; toggle.Click += new StartupEntryContext { Entry = entry, Toggle = toggle, Window = this }.OnToggleClick; right.Children.Add(toggle);
                Grid.SetColumn(right, 1); grid.Children.Add(left); grid.Children.Add(right); card.Child = grid; panel.Children.Add(card); } }
        /// <summary>
        /// Each key shows its matching view and collapses the other three. The slide-in animation
        /// targets the waiting, live or results view when the key matches, and the setup view
        /// otherwise.
        /// </summary>
        void ShowBenchView(string view) { BenchSetupView.Visibility = view == Strings.en() ? Visibility.Visible : Visibility.Collapsed; BenchWaitingView.Visibility = view == Strings.eO() ? Visibility.Visible : Visibility.Collapsed; BenchLiveView.Visibility = view == Strings.eo() ? Visibility.Visible : Visibility.Collapsed; BenchResultsView.Visibility = view == Strings.eP() ? Visibility.Visible : Visibility.Collapsed; SlideInElement(view == Strings.eO() ? (UIElement)BenchWaitingView : (view == Strings.eo() ? (UIElement)BenchLiveView : (view == Strings.eP() ? (UIElement)BenchResultsView : BenchSetupView)), 8); }
        void DoNothing() { }
        /// <summary>
        /// Shows at most six log lines and hides the whole section when there are none.
        /// </summary>
        void RefreshBenchHistory() { var hist = SessionMonitor.ReadRecentLog(); BenchHistoryPanel.Children.Clear(); var entries = hist.Take(6).ToList(); BenchHistorySection.Visibility = entries.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            // Each line is split on '|', trimmed, and emptied of blank parts before being
            // rejoined. "A | 60 fps || 5m" becomes "A · 60 fps · 5m". The last row gets no
            // divider.
            for (int i = 0; i < entries.Count; i++) { var parts = entries[i].Split('|').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray(); var border = new Border { BorderBrush = CreateBrush(Strings.BN()), BorderThickness = new Thickness(0, 0, 0, i == entries.Count - 1 ? 0 : 1), Padding = new Thickness(16, 9, 16, 9) };
                // The first row uses the brighter colour. Long lines are cut with an ellipsis
                // instead of wrapping.
                border.Child = new TextBlock { Text = string.Join(" · ", parts), FontFamily = new FontFamily(Strings.bL()), FontSize = 11.5, Foreground = CreateBrush(i == 0 ? Strings.ag() : Strings.ai()), TextTrimming = TextTrimming.CharacterEllipsis };
                BenchHistoryPanel.Children.Add(border); } }

        TimeSpan GetBenchDuration() { return TimeSpan.FromMinutes(GetBenchDurationMinutes()); }

        /// <summary>
        /// When a run is already active, this only reopens the waiting or live view that matches
        /// its state. With no game selected, it starts an immediate run instead. Otherwise it shows
        /// the waiting view and starts the bench in waiting mode (last argument true).
        /// </summary>
        void OnStartBenchClick(object sender, RoutedEventArgs e)
        {
            if (bench.IsRunning) { ShowBenchView(bench.IsWaitingForGame ? Strings.eO() : Strings.eo()); return; }
            var duration = GetBenchDuration();
            if (selectedBenchGame == null) { StartBenchRun(sender, e); return; }
            RadarTitleTxt.Text = "Monitoring: " + selectedBenchGame.DisplayName + " session";
            // Minutes are rounded to one decimal, so a 12.5-minute box reads "12.5 minutes".
            RadarSubTxt.Text = "Scanning process list for " + selectedBenchGame.DisplayName + ". Time-box countdown will start at " + Math.Round(duration.TotalMinutes, 1) + " minutes once it launches.";
            ShowBenchView(Strings.eO()); BadgeBench.Visibility = Visibility.Visible; BadgeBenchTxt.Text = "WAITING …"; ShowToast(Strings.eS(), false); QueueStopLiveGameFps();
            bench.Start(duration, games, selectedBenchGame, true);
        }

        /// <summary>
        /// Stops any current run before starting a fresh one in immediate mode (last argument
        /// false), so a selected game is not waited for.
        /// </summary>
        void StartBenchRun(object sender, RoutedEventArgs e)
        {
            if (bench.IsRunning) bench.Stop();
            var duration = GetBenchDuration();
            // The title falls back to a generic label when no game is selected.
            BenchGameTitle.Text = "Performance Monitoring: " + (selectedBenchGame != null ? selectedBenchGame.DisplayName : "Unknown Workload");
            BadgeBench.Visibility = Visibility.Visible; BadgeBenchTxt.Text = "● RUNNING"; ShowBenchView(Strings.eo()); ShowToast(Strings.eS(), false); QueueStopLiveGameFps();
            bench.Start(duration, games, selectedBenchGame, false);
        }

        /// <summary>
        /// Stop ends the run, hides the badge and returns to setup in one step.
        /// </summary>
        void OnStopBenchClick(object sender, RoutedEventArgs e) { bench.Stop(); BadgeBench.Visibility = Visibility.Collapsed; ShowBenchView(Strings.en()); }
        /// <summary>
        /// Finish acts only on a running bench and calls Interrupt. It leaves the views as they
        /// are.
        /// </summary>
        void OnFinishBenchClick(object sender, RoutedEventArgs e) { if (!bench.IsRunning) return; bench.Interrupt(); }
        /// <summary>
        /// Reset returns to setup and reloads history, so a newly finished run shows up in the
        /// list.
        /// </summary>
        void OnResetBenchClick(object sender, RoutedEventArgs e) { ShowBenchView(Strings.en()); RefreshBenchHistory(); }
        void UpdateBenchLiveView(SessionSample sample)
        {
            TimeSpan elapsed = bench.Elapsed; TimeSpan total = bench.TargetDuration;
            BenchTimerCountdown.Text = FormatElapsed(elapsed) + " / " + FormatElapsed(total);
            BenchPausedSubTxt.Text = "Focus distraction limit allowance: " + bench.TabbedOutSeconds + "s out.";
            // The maximum is at least 1 so a zero-length target still gives the bar a range. The
            // value is clamped to the total, so 615s elapsed of 600s shows a full bar at 600.
            BenchProgressBar.Maximum = Math.Max(1.0, total.TotalSeconds); BenchProgressBar.Value = Math.Min(total.TotalSeconds, elapsed.TotalSeconds);

            // State visual style logic handling
            if (sample.IsTabbedOut) {
                // Waiting for game to start explicit visual style
                BenchHeroCard.BorderBrush = CreateBrush(Strings.eu()); BenchStatePill.Background = CreateBrush(Strings.eV());
                // The pill names the foreground process in upper case, or a fallback word when no
                // process name is given.
                BenchStatePillTxt.Text = "WAITING · " + (String.IsNullOrEmpty(sample.ForegroundProcess) ? "RADAR" : sample.ForegroundProcess.ToUpperInvariant()) + " ●";
                BenchStatePillTxt.Foreground = CreateBrush(Strings.ew());
                BenchAdviceBanner.Text = "Waiting for the workload or target foreground screen to lock on to track metrics."; BadgeBenchTxt.Text = "● WAITING";
            } else if (sample.IsUnderLoad) {
                BenchHeroCard.BorderBrush = CreateBrush(Strings.Cb()); BenchStatePill.Background = CreateBrush(Strings.Cb());
                BenchStatePillTxt.Text = "● SMOOTH"; BenchStatePillTxt.Foreground = CreateBrush(Strings.ce());
                BenchAdviceBanner.Text = "All stability targets holding. Clean sample pass!"; BadgeBenchTxt.Text = "● RUNNING";
            } else {
                BenchHeroCard.BorderBrush = CreateBrush(Strings.cC()); BenchStatePill.Background = CreateBrush(Strings.DD());
                BenchStatePillTxt.Text = "UNSTABLE"; BenchStatePillTxt.Foreground = CreateBrush(Strings.Cb());
                BenchAdviceBanner.Text = "Metric threshold breach detected. Issues are streamed on the diagnostic alert ticker below."; BadgeBenchTxt.Text = "● RUNNING";
            }

            // The three cases go in this order: a tabbed-out sample shows a dash, a sample with
            // FPS data shows FPS and frame time, and any other sample shows a placeholder.
            if (sample.IsTabbedOut) { LiveFpsVal.Text = "—"; LiveFrameMsSub.Text = "Waiting for game window to focus"; }
            else if (sample.HasFps) { LiveFpsVal.Text = sample.Fps.ToString(Strings.aB()) + " fps"; LiveFrameMsSub.Text = "Frame Time: " + sample.FrameTimeMs.ToString(Strings.aB()) + "ms (99th: " + sample.OnePercentLowFps.ToString(Strings.Z()) + Strings.Dh(); }
            else { LiveFpsVal.Text = "CPU Load Analysis"; LiveFrameMsSub.Text = "Waiting for game frame counter payload..."; }

            // The GPU line turns to the warning colour when GpuHotspot reaches 95 or more.
            if (sample.HasGpuData) { LiveGpuClk.Text = sample.GpuClockMhz + " MHz / " + sample.GpuTemperature + " MHz"; LiveGpuClk.Foreground = sample.GpuHotspot >= 95 ? CreateBrush(Strings.CY()) : CreateBrush(Strings.Cb()); LiveHotspotCpuSub.Text = "Utilization: " + sample.GpuHotspot + "% • Power Draw: " + (sample.ThrottlePercent / 1000.0).ToString("F0") + " W"; }
            else { LiveGpuClk.Text = sample.ThrottlePercent > 0 ? (sample.ThrottlePercent / 1000.0).ToString("F0") + " W" : "Needs LHM/OHM"; LiveHotspotCpuSub.Text = "Thermal Headroom: " + sample.CpuPercent.ToString(Strings.aB()) + Strings.FH() + (sample.IsThrottling ? "YES" : "NO"); }

            // Jitter shows a dash while tabbed out and uses the warning colour above 1000µs.
            LiveJitterVal.Text = sample.IsTabbedOut ? "—" : sample.TimerOvershootUs.ToString(Strings.aB()) + "µs"; LiveJitterVal.Foreground = (!sample.IsTabbedOut && sample.TimerOvershootUs > 1000) ? CreateBrush(Strings.CY()) : CreateBrush(Strings.Cb());
            LiveDpcSub.Text = "Interrupt Pulse: " + sample.DpcInterruptPercent.ToString(Strings.Z()) + "ms max • " + sample.BackgroundCpuPercent.ToString(Strings.aB()) + Strings.FH();
            LivePageFaultVal.Text = sample.IsTabbedOut ? "—" : sample.HardFaultRate.ToString(Strings.Z()) + "/s"; LiveStandbyVal.Text = "Free Shortage: " + (sample.RamUsedMb / 1024.0).ToString(Strings.Z()) + " MB";
            // Any nonzero hardware error count switches to the warning colour.
            LiveWheaVal.Text = sample.HardwareErrorCount.ToString() + " total"; LiveWheaVal.Foreground = sample.HardwareErrorCount > 0 ? CreateBrush(Strings.CY()) : CreateBrush(Strings.Cb());
            // A negative ping value is shown as "OFFLINE".
            LivePingSub.Text = "Jitter Deviation: " + (sample.PingMs >= 0 ? sample.PingMs.ToString(Strings.aB()) + Strings.Dh() : "OFFLINE");

            // Takes up to the last 60 samples. The frame-time series drops tabbed-out samples,
            // while the jitter and GPU series keep every sample.
            var hist = bench.GetRecentSamples(60); var frames = hist.Where(h => h.IsTabbedOut == false).Select(h => h.FrameTimeMs).ToList();
            // The scale bounds per graph are 16–50 for frame time, 500–3500 for jitter, and a
            // fixed 100 for the GPU graph.
            DrawSparkline(LineFrameMs, GraphFrameMs, frames, 16.0, 50.0);
            DrawSparkline(LineJitter, GraphJitter, hist.Select(h => h.TimerOvershootUs).ToList(), 500.0, 3500.0);
            DrawSparkline(LineGpu, GraphGpu, hist.Select(h => (double)h.GpuHotspot).ToList(), 100.0, 100.0);
        }

        /// <summary>
        /// Maps values onto the canvas left to right with even spacing. Take values 10, 20, 40 with
        /// bounds 16–50 on a 240×100 canvas: the top is 46 and the step is 120, so 40 lands at
        /// y≈15.3 and 10 at y≈76.6.
        /// </summary>
        private static void DrawSparkline(Polyline line, Canvas canvas, List<double> values, double minScale, double maxScale)
        {
            line.Points.Clear();
            // The points are cleared first, so a series with fewer than two values leaves an empty
            // line instead of a stale one.
            if (values == null || values.Count < 2) return;
            // Fallback sizes cover a canvas that has not been laid out yet, or one smaller than
            // 40×20.
            double w = canvas.ActualWidth > 40 ? canvas.ActualWidth : 240; double h = canvas.ActualHeight > 20 ? canvas.ActualHeight : 100;
            // minScale keeps small series from filling the full height, and maxScale keeps one
            // spike from flattening the rest.
            double scaleTop = Math.Max(minScale, Math.Min(maxScale, values.Max() * 1.15)); // scale to current peak + padding
            double step = w / Math.Max(1, values.Count - 1);
            for (int i = 0; i < values.Count; i++) {
                double x = i * step;
                // Each value is clamped into 0 to scaleTop, so a spike above the cap draws at the
                // top edge.
                double v = Math.Max(0.0, Math.Min(scaleTop, values[i]));
                // 3px of padding sits at each edge: 0 maps to y = h − 3 and scaleTop maps to y =
                // 3.
                double y = h - (v / scaleTop * (h - 6.0)) - 3.0;
                line.Points.Add(new Point(x, y));
            }
        }
    }
}
