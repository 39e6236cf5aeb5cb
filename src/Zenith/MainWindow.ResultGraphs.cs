/*
 * Turns the stored lastReport into WPF result panels. RefreshReport picks a vertical range for
 * each metric, fills in the legend text and passes the series to DrawGraph, which rebuilds a
 * canvas with four guide lines, axis labels, a filled primary curve and an optional second line.
 * AddBarRow adds one labelled percentage bar for each frame-time bucket. Every call clears its
 * target before drawing, so RefreshReport can run again whenever lastReport changes; it does
 * nothing while lastReport is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using App.Data;

namespace Zenith
{
    public partial class MainWindow
    {
        /// <summary>
        /// Clears canvas c and draws v1 as a filled curve, plus v2 as an optional thinner line,
        /// both scaled into lo..hi. Values outside that range are pinned to the top or bottom edge.
        /// </summary>
        private void DrawGraph(Canvas c, List<double> v1, List<double> v2, double lo, double hi, string color1, string color2, string unit, bool dashed)
        {
            if (c == null) return;
            c.Children.Clear();
            // An unset canvas size is NaN, and NaN compares false, so it falls back to 380 by 110
            // just like any size of 10 or less.
            double W = c.Width > 10 ? c.Width : 380, H = c.Height > 10 ? c.Height : 110;
            // The 44-pixel left pad leaves room for the value labels. The plot area never shrinks
            // below 40 by 20, even on a tiny canvas.
            double PL = 44, PT = 8, PR = 10, PB = 10, w = Math.Max(40, W - PL - PR), h = Math.Max(20, H - PT - PB);
            // Keeps hi - lo positive for the divisions below, so an empty or inverted range
            // becomes lo..lo+1.
            if (hi <= lo) hi = lo + 1;
            // Draws four guides at 0, 1/3, 2/3 and all of the plot height, labelled from hi down
            // to lo. For example, lo 0 and hi 60 give labels 60, 40, 20 and 0.
            for (int i = 0; i <= 3; i++)
            {
                double f = i / 3.0, y = PT + f * h, val = hi - f * (hi - lo);
                Line g = new Line { X1 = PL, X2 = PL + w, Y1 = y, Y2 = y, Stroke = CreateBrush(Resources2.Strings.Fm()), StrokeThickness = 1 };
                c.Children.Add(g);
                TextBlock t = new TextBlock { Text = Math.Round(val).ToString(Resources2.Strings.FN()) + unit, FontSize = 9, Foreground = CreateBrush(Resources2.Strings.Fn()), FontFamily = new FontFamily(Resources2.Strings.bL()) };
                // Raises the label 6 pixels to centre it on its line, and clamps it at 0 so the
                // top label stays on the canvas.
                Canvas.SetLeft(t, 2); Canvas.SetTop(t, Math.Max(0, y - 6)); c.Children.Add(t);
            }
            // The guides are still drawn when there is no data. Fewer than two values cannot form
            // a line, so a message is shown inside the plot instead.
            if (v1 == null || v1.Count < 2)
            {
                TextBlock noDataText = new TextBlock { Text = Resources2.Strings.FO(), FontSize = 11, Foreground = CreateBrush(Resources2.Strings.eu()) };
                Canvas.SetLeft(noDataText, PL + 16); Canvas.SetTop(noDataText, PT + h * 0.42); c.Children.Add(noDataText);
                return;
            }
            // pts becomes the closed fill shape: it starts at the bottom-left, follows the curve,
            // and ends at the bottom-right. line holds only the curve itself.
            PointCollection pts = new PointCollection();
            pts.Add(new Point(PL, PT + h));
            PointCollection line = new PointCollection();
            for (int i = 0; i < v1.Count; i++)
            {
                // The first value sits at PL and the last at PL + w, whatever the count. For
                // example, 5 values with w = 326 are spaced 81.5 pixels apart.
                double x = PL + w * i / Math.Max(1, v1.Count - 1);
                // Normalises the value to 0..1 within the range. For example, lo 0, hi 60 and a
                // value of 45 give f = 0.75, which lands a quarter of h below the top.
                double f = (v1[i] - lo) / (hi - lo); if (f < 0) f = 0; if (f > 1) f = 1;
                double y = PT + (1 - f) * h;
                pts.Add(new Point(x, y));
                line.Add(new Point(x, y));
            }
            pts.Add(new Point(PL + w, PT + h));

            // Soft area under the primary curve (gently brighter at the top, fading to nothing).
            LinearGradientBrush area = new LinearGradientBrush { StartPoint = new Point(0, 0), EndPoint = new Point(0, 1) };
            // The area takes color1's RGB with alpha 62 at the top, fading to alpha 4 at the
            // bottom.
            Color ac = (Color)ColorConverter.ConvertFromString(color1);
            area.GradientStops.Add(new GradientStop(Color.FromArgb(62, ac.R, ac.G, ac.B), 0));
            area.GradientStops.Add(new GradientStop(Color.FromArgb(4, ac.R, ac.G, ac.B), 1));
            // The polygon is added before the polyline so the curve's stroke draws over the fill.
            c.Children.Add(new Polygon { Points = pts, Fill = area });
            c.Children.Add(new Polyline { Points = line, Stroke = CreateBrush(color1), StrokeThickness = 2.1 });

            // Draws the second series only when it has two or more values and a colour. Its x
            // spacing comes from its own count, so series of different lengths both span the full
            // width.
            if (v2 != null && v2.Count >= 2 && !string.IsNullOrEmpty(color2))
            {
                PointCollection p2 = new PointCollection();
                for (int i = 0; i < v2.Count; i++)
                {
                    double x = PL + w * i / Math.Max(1, v2.Count - 1);
                    double f = (v2[i] - lo) / (hi - lo); if (f < 0) f = 0; if (f > 1) f = 1;
                    p2.Add(new Point(x, PT + (1 - f) * h));
                }
                Polyline l2 = new Polyline { Points = p2, Stroke = CreateBrush(color2), StrokeThickness = 1.7 };
                // Dashes are 4 units on and 3 units off, measured in multiples of the stroke
                // thickness.
                if (dashed) l2.StrokeDashArray = new DoubleCollection { 4, 3 };
                c.Children.Add(l2);
            }
        }
        /// <summary>
        /// Adds a three-column row to panel: a 116-pixel label, a stretching track, and a 44-pixel
        /// percentage. pct is clamped to 0..100, and the fill is 215 * pct / 100 pixels wide, so
        /// pct 40 gives 86. Any value above 0.1 gets at least 3 pixels, so 0.5 shows 3 pixels
        /// instead of 1.075. ClipToBounds crops the fill when the track is narrower than 215.
        /// </summary>
        private void AddBarRow(StackPanel panel, string label, double pct, string barColor)
        {
            Grid row = new Grid { Margin = new Thickness(0, 0, 0, 5) };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(116) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(44) });
            TextBlock l = new TextBlock { Text = label, FontSize = 10, Foreground = CreateBrush(Resources2.Strings.bk()), VerticalAlignment = VerticalAlignment.Center };
            Border bar = new Border { Background = CreateBrush(Resources2.Strings.Fo()), CornerRadius = new CornerRadius(3), Height = 7, VerticalAlignment = VerticalAlignment.Center, ClipToBounds = true };
            var proportion = Math.Max(0, Math.Min(100, pct));
            Border fill = new Border { Background = CreateBrush(barColor), CornerRadius = new CornerRadius(3), HorizontalAlignment = HorizontalAlignment.Left, Width = Math.Max(proportion > 0.1 ? 3 : 0, 215 * proportion / 100.0) };
            bar.Child = fill;
            Grid.SetColumn(bar, 1);
            TextBlock p = new TextBlock { Text = proportion.ToString(Resources2.Strings.Z()) + Resources2.Strings.FH(), FontSize = 10, FontWeight = FontWeights.SemiBold, Foreground = CreateBrush(Resources2.Strings.ew()), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(p, 2);
            row.Children.Add(l); row.Children.Add(bar); row.Children.Add(p);
            panel.Children.Add(row);
        }
        private void RefreshReport()
        {
            if (lastReport == null) return;
            if (lastReport.FpsSeries != null && lastReport.FpsSeries.Count >= 2)
            {
                // The FPS axis top is the larger of MaxSliceFps and AverageFps plus 12 percent,
                // rounded up to the next ten, with a floor of 60. For example, 143 becomes 160.16,
                // which rounds up to 170.
                double hi = Math.Max(60, Math.Ceiling(Math.Max(lastReport.MaxSliceFps, lastReport.AverageFps) * 1.12 / 10) * 10);
                // The 1% low as a percentage of the average, clamped to 0..100. For example, 90
                // against 120 gives 75. It is 0 when the average is not positive, which avoids
                // dividing by zero.
                double good = lastReport.AverageFps > 0 ? Math.Max(0, Math.Min(100, lastReport.OnePercentLowFps / lastReport.AverageFps * 100)) : 0;
                if (ResStabilityBadgeTxt != null && ResStabilityBadge != null)
                {
                    // The badge counts as good when that ratio is at least 75 and the consistency
                    // is either not reported (0 or less) or at least 95.
                    bool fine = good >= 75 && (lastReport.ConsistencyPercent <= 0 || lastReport.ConsistencyPercent >= 95);
                    // The consistency part of the badge text appears only when a positive value
                    // exists.
                    string bits = lastReport.ConsistencyPercent > 0 ? Resources2.Strings.FP() + lastReport.ConsistencyPercent.ToString(Resources2.Strings.Z()) + Resources2.Strings.FH() : Resources2.Strings.DefaultText();
                    ResStabilityBadgeTxt.Text = Resources2.Strings.Fp() + good.ToString(Resources2.Strings.Z()) + Resources2.Strings.FH() + bits;
                    ResStabilityBadge.Background = CreateBrush(fine ? Resources2.Strings.Fq() : Resources2.Strings.FQ());
                    ResStabilityBadge.BorderBrush = CreateBrush(fine ? Resources2.Strings.Fr() : Resources2.Strings.FR());
                    ResStabilityBadgeTxt.Foreground = CreateBrush(fine ? Resources2.Strings.ag() : Resources2.Strings.FS());
                }
                ResGraphFpsLegend.Text = string.Format(Resources2.Strings.Fs(),
                    lastReport.MaxSliceFps, lastReport.AverageFps, lastReport.OnePercentLowFps, lastReport.MaxFps, lastReport.PointOnePercentLowFps);
                // The 1% low series is drawn dashed over the FPS curve on the same 0..hi scale.
                DrawGraph(ResGraphFps, lastReport.FpsSeries, lastReport.OnePercentLowSeries, 0, hi, Resources2.Strings.ag(), Resources2.Strings.cC(), Resources2.Strings.DefaultText(), true);
            }
            else
            {
                ResGraphFpsLegend.Text = Resources2.Strings.FT() + lastReport.AverageFps.ToString(Resources2.Strings.aB()) + Resources2.Strings.FB();
                // With no usable series, an empty graph is drawn with a fixed 0..240 scale.
                DrawGraph(ResGraphFps, null, null, 0, 240, Resources2.Strings.ag(), null, Resources2.Strings.DefaultText(), false);
            }
            if (lastReport.GpuClockSeries != null && lastReport.GpuClockSeries.Count >= 2)
            {
                // Converted to double because DrawGraph takes a List<double>.
                var gpuValues = lastReport.GpuClockSeries.Select(v => (double)v).ToList();
                // The top is the peak plus 8 percent, rounded up to a hundred, with a floor of
                // 1500; 2610 becomes 2900. The baseline is 75 percent of the minimum, rounded down
                // to a hundred and never below 0; 1200 becomes 900.
                double gpuHi = Math.Max(1500, Math.Ceiling(gpuValues.Max() * 1.08 / 100) * 100);
                double gpuBaseline = Math.Max(0, (Math.Floor(gpuValues.Min() * 0.75 / 100) * 100));
                // The hotspot values are clamped into the same baseline..gpuHi range as the clock
                // curve they share the graph with.
                var normGpu = lastReport.GpuHotspotSeries.Select(v => Math.Max(gpuBaseline, Math.Min(gpuHi, (double)v))).ToList();
                ResGraphGpuLegend.Text = Resources2.Strings.Ft() + lastReport.MaxGpuClockMhz + Resources2.Strings.FU() + lastReport.MaxGpuHotspot + Resources2.Strings.aC() + lastReport.MaxGpuPowerWatts + Resources2.Strings.Fu();
                ResGraphGpuSub.Text = Resources2.Strings.FV() + lastReport.MinGpuClockMhz + Resources2.Strings.Fv() + lastReport.MaxGpuClockMhz + Resources2.Strings.FW() + lastReport.MaxGpuHotspot + Resources2.Strings.Fw() + lastReport.MaxGpuFanRpm + Resources2.Strings.FX();
                DrawGraph(ResGraphGpu, gpuValues, normGpu, gpuBaseline, gpuHi, Resources2.Strings.ag(), Resources2.Strings.bl(), Resources2.Strings.DefaultText(), false);
            }
            else
            {
                ResGraphGpuLegend.Text = Resources2.Strings.Fx();
                DrawGraph(ResGraphGpu, null, null, 0, 2400, Resources2.Strings.ag(), null, Resources2.Strings.DefaultText(), false);
            }
            // Cleared first so that repeated refreshes replace the four bucket rows instead of
            // stacking them.
            ResDistBarsPanel.Children.Clear();
            AddBarRow(ResDistBarsPanel, Resources2.Strings.FY(), lastReport.FramesUnder4MsPercent, Resources2.Strings.ag());
            AddBarRow(ResDistBarsPanel, Resources2.Strings.Fy(), lastReport.Frames4To8MsPercent, Resources2.Strings.bk());
            AddBarRow(ResDistBarsPanel, Resources2.Strings.FZ(), lastReport.Frames8To16MsPercent, Resources2.Strings.Bm());
            AddBarRow(ResDistBarsPanel, Resources2.Strings.Fz(), lastReport.FramesOver16MsPercent, Resources2.Strings.fA());
            ResGraphLatLegend.Text = Resources2.Strings.fa() + lastReport.P99OvershootUs.ToString(Resources2.Strings.aB()) + Resources2.Strings.fB() + lastReport.AverageDpcInterruptPercent.ToString(Resources2.Strings.Z()) + Resources2.Strings.FH();
            if (lastReport.OvershootSeries != null && lastReport.OvershootSeries.Count >= 2)
            {
                // The latency axis is the peak plus 15 percent, rounded up to a hundred, with a
                // floor of 500.
                double max = Math.Max(500, Math.Ceiling(lastReport.OvershootSeries.Max() * 1.15 / 100) * 100);
                DrawGraph(ResGraphLat, lastReport.OvershootSeries, null, 0, max, Resources2.Strings.ew(), null, Resources2.Strings.fb(), false);
            }
            else DrawGraph(ResGraphLat, null, null, 0, 1000, Resources2.Strings.ew(), null, Resources2.Strings.fb(), false);
            // The frame-time and CPU controls are null-checked, so the report still renders when
            // they are absent.
            if (ResGraphFrameMs != null && ResGraphFrameMsLegend != null)
            {
                ResGraphFrameMsLegend.Text = Resources2.Strings.FT() + lastReport.MedianFps.ToString(Resources2.Strings.FF()) + Resources2.Strings.fC() + lastReport.FrameTimeVariance.ToString(Resources2.Strings.Z()) + Resources2.Strings.fc() + lastReport.StutterCount + Resources2.Strings.fD();
                if (lastReport.FrameTimeSeries != null && lastReport.FrameTimeSeries.Count >= 2)
                {
                    // The axis is the peak plus 15 percent, rounded up to a whole unit, with a
                    // floor of 16. For example, 22.4 becomes 25.76, which rounds up to 26.
                    double hiMs = Math.Max(16, Math.Ceiling(lastReport.FrameTimeSeries.Max() * 1.15));
                    DrawGraph(ResGraphFrameMs, lastReport.FrameTimeSeries, null, 0, hiMs, Resources2.Strings.ag(), null, Resources2.Strings.fd(), false);
                }
                else DrawGraph(ResGraphFrameMs, null, null, 0, 20, Resources2.Strings.ag(), null, Resources2.Strings.fd(), false);
            }
            if (ResGraphCpu != null && ResGraphCpuLegend != null)
            {
                // The average needs only one sample, while the graph needs two, so a single sample
                // fills the legend but still shows the empty graph.
                double cpuAvg = lastReport.CpuSeries != null && lastReport.CpuSeries.Count > 0 ? lastReport.CpuSeries.Average() : 0;
                ResGraphCpuLegend.Text = Resources2.Strings.fE() + cpuAvg.ToString(Resources2.Strings.aB()) + Resources2.Strings.fe() + lastReport.AverageDpcInterruptPercent.ToString(Resources2.Strings.Z()) + Resources2.Strings.FH();
                // CPU and the second series share a fixed 0..100 scale.
                if (lastReport.CpuSeries != null && lastReport.CpuSeries.Count >= 2)
                    DrawGraph(ResGraphCpu, lastReport.CpuSeries, lastReport.DpcInterruptSeries, 0, 100, Resources2.Strings.ag(), Resources2.Strings.cC(), Resources2.Strings.FH(), false);
                else DrawGraph(ResGraphCpu, null, null, 0, 100, Resources2.Strings.ag(), null, Resources2.Strings.FH(), false);
            }
        }
    }
}
