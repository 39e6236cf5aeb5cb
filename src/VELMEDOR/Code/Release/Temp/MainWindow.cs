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
        Border BuildSettingRow(ComponentStatus tweak, bool isLast = true)
        {
            var b = new Border { Background = Brushes.Transparent, BorderBrush = CreateBrush(Strings.BN()), BorderThickness = new Thickness(0, 0, 0, isLast ? 0 : 1), Padding = new Thickness(0) };
            var hover = new AppRowHoverHandler { NormalBrush = Brushes.Transparent, HoverBrush = CreateBrush(Strings.eF()), Row = b, Owner = this, App = tweak };
            b.MouseEnter += hover.OnRowMouseEnter; b.MouseLeave += hover.OnRowMouseLeave;
            var g = new Grid(); g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }); g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var l = new StackPanel { Margin = new Thickness(16, 12, 16, 12) };
            var h = new WrapPanel { Orientation = Orientation.Horizontal };
            h.Children.Add(new TextBlock { Text = tweak.Description, FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = CreateBrush(Strings.ag()), VerticalAlignment = VerticalAlignment.Center });
            var tg = new List<string>(); if (tweak.IsRequired) tg.Add(Strings.ef()); if (tweak.Parent == RowKind.High) tg.Add(Strings.eG()); else if (tweak.Parent == RowKind.Low) tg.Add(Strings.eg()); if (!tweak.IsVisible) tg.Add(Strings.eH()); if (tweak.IsInstalled) tg.Add(Strings.eh());
            if (tg.Count > 0) h.Children.Add(new TextBlock { Text = string.Join(" · ", tg.ToArray()), FontFamily = new FontFamily(Strings.bL()), FontSize = 10.5, Foreground = CreateBrush(tweak.IsVisible ? Strings.Bm() : Strings.bl()), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 1, 0, 0) });
            l.Children.Add(h);
            l.Children.Add(new TextBlock { Text = tweak.Target, FontSize = 11.5, Foreground = CreateBrush(Strings.ai()), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
            Grid.SetColumn(l, 0); g.Children.Add(l);
            var cb = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 16, 0) };
            if (tweak.IsAvailable) { cb.Children.Add(new TextBlock { Text = tweak.IsReady ? Strings.ei() : Strings.eI(), FontFamily = new FontFamily(Strings.bL()), FontSize = 10.5, FontWeight = FontWeights.SemiBold, Foreground = tweak.IsReady ? CreateBrush(Strings.bk()) : CreateBrush(Strings.bl()), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 10, 0) });
                var mb = new Button { Content = string.IsNullOrEmpty(tweak.Note) ? Strings.eJ() : tweak.Note, Style = (Style)FindResource(Strings.az()), Padding = new Thickness(11, 5, 11, 5), FontSize = 11.5, IsEnabled = !isBusy }; mb.Click += new ActionButtonContext { Hover = hover, Button = mb }.OnButtonClick; cb.Children.Add(mb); }
            else { cb.Children.Add(new TextBlock { Text = tweak.IsReady ? Strings.eK() : Strings.ej(), FontFamily = new FontFamily(Strings.bL()), FontSize = 10.5, FontWeight = FontWeights.SemiBold, Foreground = tweak.IsReady ? CreateBrush(Strings.ag()) : CreateBrush(Strings.DB()), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 10, 0) });
                var t = new CheckBox { Style = (Style)FindResource(Strings.cm()), IsChecked = tweak.IsReady }; t.Click += new AppCheckBoxClickHandler { Hover = hover, CheckBox = t }.OnCheckBoxClick; cb.Children.Add(t); }
            Grid.SetColumn(cb, 1); g.Children.Add(cb); b.Child = g; return b;
        }
        void HandleActionClick(ComponentStatus tweak, Button b)
        {
            if (isBusy) return; if (!RequireProLicense(tweak.Description)) return; isBusy = true; b.IsEnabled = false;
            ShowToast("Running " + tweak.Description + "...", false);
            ThreadPool.QueueUserWorkItem(new ActionClickContext { Owner = this, Tweak = tweak }.RunTweak);
        }
        void HandleToggleClick(ComponentStatus tweak, CheckBox c)
        {
            if (isBusy) { c.IsChecked = tweak.IsReady; return; }
            bool on = c.IsChecked == true; if (on && !RequireProLicense(tweak.Description)) { c.IsChecked = tweak.IsReady; return; }
            isBusy = true; c.IsEnabled = false;
            ThreadPool.QueueUserWorkItem(new ToggleClickContext { Owner = this, Tweak = tweak, Rollback = on }.RunTweakRollback);
        }
        void RefreshCleanTargets() { CleanerGrid.Children.Clear(); int i = 0;
            foreach (var c in cleanTargets) { var card = new Border { Style = (Style)FindResource(Strings.eL()), Padding = new Thickness(18, 15, 18, 15), Margin = i == 0 ? new Thickness(0, 0, 6, 0) : new Thickness(6, 0, 0, 0) }; i++;
                var p = new StackPanel(); var top = new Grid(); top.Children.Add(new TextBlock { Text = c.Description, FontSize = 14, FontWeight = FontWeights.Bold, Foreground = CreateBrush(Strings.Cb()), VerticalAlignment = VerticalAlignment.Center });
                var pill = CreateBadge(StartupScanner.FormatBytes(c.SizeBytes), Strings.di(), Strings.Cb(), 0); pill.HorizontalAlignment = HorizontalAlignment.Right; top.Children.Add(pill); p.Children.Add(top);
                p.Children.Add(new TextBlock { Text = c.Group, FontSize = 11.5, Foreground = CreateBrush(Strings.bu()), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 7, 0, 13) });
                var btn = new Button { Content = c.IsTemporary ? Strings.eM() : Strings.el(), Style = (Style)FindResource(c.IsTemporary ? Strings.aZ() : Strings.az()), Padding = new Thickness(14, 7, 14, 7), FontSize = 12, HorizontalAlignment = HorizontalAlignment.Left };
                var holder = new ButtonRowHolder { Item = c, Button = btn, Owner = this };
                btn.Click += (_, e) => { if (RequireProLicense(c.Description)) holder.OnCleanupClick(btn, e); };
                p.Children.Add(btn); card.Child = p; CleanerGrid.Children.Add(card); } int en = Enumerable.Count(startupItems, s => s.IsEnabled); StartupSummaryTxt.Text = en + " of " + startupItems.Count + " enabled"; RenderStartupItems(StartupListPanel); }
        void RenderStartupItems(StackPanel p) { p.Children.Clear();
            foreach (var s in startupItems) { var card = new Border { Background = CreateBrush(Strings.Db()), BorderBrush = s.IsHighRisk ? CreateBrush(Strings.EY()) : CreateBrush(Strings.Do()), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(16, 11, 16, 11), Margin = new Thickness(0, 0, 0, 8) };
                var g = new Grid(); g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }); g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                var l = new StackPanel(); var h = new StackPanel { Orientation = Orientation.Horizontal };
                h.Children.Add(new TextBlock { Text = s.Name, FontSize = 13.5, FontWeight = FontWeights.Bold, Foreground = s.IsEnabled ? CreateBrush(Strings.Cb()) : CreateBrush(Strings.cC()), VerticalAlignment = VerticalAlignment.Center });
                string p2 = s.IsHighRisk ? Strings.DD() : Strings.eN(), on = s.IsHighRisk ? Strings.Cb() : Strings.bk(); h.Children.Add(CreateBadge(s.Category, p2, on, 9));
                h.Children.Add(new TextBlock { Text = s.Source, FontSize = 10.5, Foreground = CreateBrush(Strings.DB()), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                l.Children.Add(h); l.Children.Add(new TextBlock { Text = s.Recommendation, FontSize = 11.5, Foreground = CreateBrush(Strings.bu()), Margin = new Thickness(0, 4, 16, 0) });
                var right = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
                right.Children.Add(new TextBlock { Text = s.IsEnabled ? Strings.eK() : Strings.ej(), FontSize = 11.5, FontWeight = FontWeights.SemiBold, Foreground = s.IsEnabled ? CreateBrush(Strings.Cb()) : CreateBrush(Strings.DB()), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 12, 0) });
                var t = new CheckBox { Style = (Style)FindResource(Strings.cm()), IsChecked = s.IsEnabled }; t.Click += new StartupEntryContext { Option = s, Toggle = t, Window = this }.OnToggleClick; right.Children.Add(t);
                Grid.SetColumn(right, 1); g.Children.Add(l); g.Children.Add(right); card.Child = g; p.Children.Add(card); } }
        void ShowBenchView(string v) { BenchSetupView.Visibility = v == Strings.en() ? Visibility.Visible : Visibility.Collapsed; BenchWaitingView.Visibility = v == Strings.eO() ? Visibility.Visible : Visibility.Collapsed; BenchLiveView.Visibility = v == Strings.eo() ? Visibility.Visible : Visibility.Collapsed; BenchResultsView.Visibility = v == Strings.eP() ? Visibility.Visible : Visibility.Collapsed; SlideInElement(v == Strings.eO() ? (UIElement)BenchWaitingView : (v == Strings.eo() ? (UIElement)BenchLiveView : (v == Strings.eP() ? (UIElement)BenchResultsView : BenchSetupView)), 8); }
        void DoNothing() { }
        void RefreshBenchHistory() { var hist = SessionMonitor.ReadRecentLog(); BenchHistoryPanel.Children.Clear(); var entries = hist.Take(6).ToList(); BenchHistorySection.Visibility = entries.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            for (int i = 0; i < entries.Count; i++) { var parts = entries[i].Split('|').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray(); var border = new Border { BorderBrush = CreateBrush(Strings.BN()), BorderThickness = new Thickness(0, 0, 0, i == entries.Count - 1 ? 0 : 1), Padding = new Thickness(16, 9, 16, 9) };
                border.Child = new TextBlock { Text = string.Join(" · ", parts), FontFamily = new FontFamily(Strings.bL()), FontSize = 11.5, Foreground = CreateBrush(i == 0 ? Strings.ag() : Strings.ai()), TextTrimming = TextTrimming.CharacterEllipsis };
                BenchHistoryPanel.Children.Add(border); } }

        TimeSpan GetBenchDuration() { return TimeSpan.FromMinutes(GetBenchDurationMinutes()); }

        void OnStartBenchClick(object s, RoutedEventArgs e)
        {
            if (bench.IsRunning) { ShowBenchView(bench.IsWaitingForGame ? Strings.eO() : Strings.eo()); return; }
            var d = GetBenchDuration();
            if (selectedBenchGame == null) { StartBenchRun(s, e); return; }
            RadarTitleTxt.Text = "Monitoring: " + selectedBenchGame.DisplayName + " session";
            RadarSubTxt.Text = "Scanning process list for " + selectedBenchGame.DisplayName + ". Time-box countdown will start at " + Math.Round(d.TotalMinutes, 1) + " minutes once it launches.";
            ShowBenchView(Strings.eO()); BadgeBench.Visibility = Visibility.Visible; BadgeBenchTxt.Text = "WAITING …"; ShowToast(Strings.eS(), false); QueueRefreshWork();
            bench.Start(d, games, selectedBenchGame, true);
        }

        void StartBenchRun(object s, RoutedEventArgs e)
        {
            if (bench.IsRunning) bench.Stop();
            var d = GetBenchDuration();
            BenchGameTitle.Text = "Performance Monitoring: " + (selectedBenchGame != null ? selectedBenchGame.DisplayName : "Unknown Workload");
            BadgeBench.Visibility = Visibility.Visible; BadgeBenchTxt.Text = "● RUNNING"; ShowBenchView(Strings.eo()); ShowToast(Strings.eS(), false); QueueRefreshWork();
            bench.Start(d, games, selectedBenchGame, false);
        }

        void OnStopBenchClick(object s, RoutedEventArgs e) { bench.Stop(); BadgeBench.Visibility = Visibility.Collapsed; ShowBenchView(Strings.en()); }
        void OnPauseBenchClick(object s, RoutedEventArgs e) { if (!bench.IsRunning) return; bench.Interrupt(); }
        void OnResetBenchClick(object s, RoutedEventArgs e) { ShowBenchView(Strings.en()); RefreshBenchHistory(); }
        void UpdateBenchLiveView(SessionSample s)
        {
            TimeSpan elapsed = bench.Elapsed; TimeSpan total = bench.TargetDuration;
            BenchTimerCountdown.Text = FormatElapsed(elapsed) + " / " + FormatElapsed(total);
            BenchPausedSubTxt.Text = "Focus distraction limit allowance: " + bench.TabbedOutSeconds + "s out.";
            BenchProgressBar.Maximum = Math.Max(1.0, total.TotalSeconds); BenchProgressBar.Value = Math.Min(total.TotalSeconds, elapsed.TotalSeconds);

            // State visual style logic handling
            if (s.IsTabbedOut) {
                // Waiting for game to start explicit visual style
                BenchHeroCard.BorderBrush = CreateBrush(Strings.eu()); BenchStatePill.Background = CreateBrush(Strings.eV());
                BenchStatePillTxt.Text = "WAITING · " + (String.IsNullOrEmpty(s.ForegroundProcess) ? "RADAR" : s.ForegroundProcess.ToUpperInvariant()) + " ●";
                BenchStatePillTxt.Foreground = CreateBrush(Strings.ew());
                BenchAdviceBanner.Text = "Waiting for the workload or target foreground screen to lock on to track metrics."; BadgeBenchTxt.Text = "● WAITING";
            } else if (s.IsUnderLoad) {
                BenchHeroCard.BorderBrush = CreateBrush(Strings.Cb()); BenchStatePill.Background = CreateBrush(Strings.Cb());
                BenchStatePillTxt.Text = "● SMOOTH"; BenchStatePillTxt.Foreground = CreateBrush(Strings.ce());
                BenchAdviceBanner.Text = "All stability targets holding. Clean sample pass!"; BadgeBenchTxt.Text = "● RUNNING";
            } else {
                BenchHeroCard.BorderBrush = CreateBrush(Strings.cC()); BenchStatePill.Background = CreateBrush(Strings.DD());
                BenchStatePillTxt.Text = "UNSTABLE"; BenchStatePillTxt.Foreground = CreateBrush(Strings.Cb());
                BenchAdviceBanner.Text = "Metric threshold breach detected. Issues are streamed on the diagnostic alert ticker below."; BadgeBenchTxt.Text = "● RUNNING";
            }

            if (s.IsTabbedOut) { LiveFpsVal.Text = "—"; LiveFrameMsSub.Text = "Waiting for game window to focus"; }
            else if (s.HasFps) { LiveFpsVal.Text = s.Fps.ToString(Strings.aB()) + " fps"; LiveFrameMsSub.Text = "Frame Time: " + s.FrameTimeMs.ToString(Strings.aB()) + "ms (99th: " + s.OnePercentLowFps.ToString(Strings.Z()) + Strings.Dh(); }
            else { LiveFpsVal.Text = "CPU Load Analysis"; LiveFrameMsSub.Text = "Waiting for game frame counter payload..."; }

            if (s.HasGpuData) { LiveGpuClk.Text = s.GpuClockMhz + " MHz / " + s.GpuTemperature + " MHz"; LiveGpuClk.Foreground = s.GpuHotspot >= 95 ? CreateBrush(Strings.CY()) : CreateBrush(Strings.Cb()); LiveHotspotCpuSub.Text = "Utilization: " + s.GpuHotspot + "% • Power Draw: " + (s.ThrottlePercent / 1000.0).ToString("F0") + " W"; }
            else { LiveGpuClk.Text = s.ThrottlePercent > 0 ? (s.ThrottlePercent / 1000.0).ToString("F0") + " W" : "Needs LHM/OHM"; LiveHotspotCpuSub.Text = "Thermal Headroom: " + s.CpuPercent.ToString(Strings.aB()) + Strings.FH() + (s.IsThrottling ? "YES" : "NO"); }

            LiveJitterVal.Text = s.IsTabbedOut ? "—" : s.TimerOvershootUs.ToString(Strings.aB()) + "µs"; LiveJitterVal.Foreground = (!s.IsTabbedOut && s.TimerOvershootUs > 1000) ? CreateBrush(Strings.CY()) : CreateBrush(Strings.Cb());
            LiveDpcSub.Text = "Interrupt Pulse: " + s.DpcInterruptPercent.ToString(Strings.Z()) + "ms max • " + s.BackgroundCpuPercent.ToString(Strings.aB()) + Strings.FH();
            LivePageFaultVal.Text = s.IsTabbedOut ? "—" : s.HardFaultRate.ToString(Strings.Z()) + "/s"; LiveStandbyVal.Text = "Free Shortage: " + (s.RamUsedMb / 1024.0).ToString(Strings.Z()) + " MB";
            LiveWheaVal.Text = s.HardwareErrorCount.ToString() + " total"; LiveWheaVal.Foreground = s.HardwareErrorCount > 0 ? CreateBrush(Strings.CY()) : CreateBrush(Strings.Cb());
            LivePingSub.Text = "Jitter Deviation: " + (s.PingMs >= 0 ? s.PingMs.ToString(Strings.aB()) + Strings.Dh() : "OFFLINE");

            var hist = bench.GetRecentSamples(60); var frames = hist.Where(h => h.IsTabbedOut == false).Select(h => h.FrameTimeMs).ToList();
            DrawSparkline(LineFrameMs, GraphFrameMs, frames, 16.0, 50.0);
            DrawSparkline(LineJitter, GraphJitter, hist.Select(h => h.TimerOvershootUs).ToList(), 500.0, 3500.0);
            DrawSparkline(LineGpu, GraphGpu, hist.Select(h => (double)h.GpuHotspot).ToList(), 100.0, 100.0);
        }

        private static void DrawSparkline(Polyline ln, Canvas cv, List<double> vs, double minScale, double maxScale)
        {
            ln.Points.Clear();
            if (vs == null || vs.Count < 2) return;
            double w = cv.ActualWidth > 40 ? cv.ActualWidth : 240; double h = cv.ActualHeight > 20 ? cv.ActualHeight : 100;
            double minValue = Math.Max(minScale, Math.Min(maxScale, vs.Max() * 1.15)); // scale to current peak + padding
            double step = w / Math.Max(1, vs.Count - 1);
            for (int i = 0; i < vs.Count; i++) {
                double x = i * step;
                double v = Math.Max(0.0, Math.Min(minValue, vs[i]));
                double y = h - (v / minValue * (h - 6.0)) - 3.0;
                ln.Points.Add(new Point(x, y));
            }
        }
    }
}
