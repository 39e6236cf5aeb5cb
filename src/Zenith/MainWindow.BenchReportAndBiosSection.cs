/*
 * Turns the most recent benchmark report into the results view, starts the apply-fixes job from
 * that report, and lays out the board, alert and spec section of the main window.
 * RefreshReportView clears the recommendations panel, returns early when there is no report, then
 * fills four pillar cards with a main line, a sub line, a verdict colour and a border colour each.
 * After the pillars it builds one card per recommendation and one row per tweak audit entry.
 * OnApplyFixesClick reads the same lastReport and the overclock checkbox state that
 * RefreshReportView set, asks for confirmation, marks the window busy and queues the work on the
 * thread pool. RenderBiosSection rebuilds the alert cards and the spec list from systemInfo and
 * hwAlerts. The predicate fields are filled lazily on first use and reused on later refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using App.Data;
using Acceleration;
namespace Zenith {
    public partial class MainWindow : Window {
        /// <summary>
        /// Rebuilds every part of the report view from lastReport. Panels are cleared and refilled
        /// on each call, so it can run repeatedly without leaving duplicate cards.
        /// </summary>
        private void RefreshReportView() {
            // The recommendations panel is cleared before the null check, so a missing report
            // still leaves the panel empty rather than showing cards from an earlier report.
            ResRecommendationsPanel.Children.Clear();
            if (lastReport == null) { return; }
            RefreshReport();
            // The "cached ?? (cached = Method)" pattern creates the delegate once and stores it in
            // the field, so later refreshes reuse the same instance instead of allocating a new
            // one.
            bool hasOcItem = lastReport.Recommendations.Any(gpuOcRecommendationPredicate ?? (gpuOcRecommendationPredicate = IsGpuOcRecommendation));
            // A hotspot reading of 82 or more counts as high. For example, a maximum of 85 makes
            // highGaps true, which leaves the overclock checkbox unchecked below and picks the
            // first warning text.
            bool highGaps = (lastReport.MaxGpuHotspot >= 82);
            // The warning banner appears if any one of four conditions holds: an overclock
            // recommendation in this report, a saved tuning profile, or either of the two stored
            // keys.
            ResOcWarningBanner.Visibility = hasOcItem || GpuTuner.HasSavedOcProfile() || KeyValueStore.Contains(Resources2.Strings.EF()) || KeyValueStore.Contains(Resources2.Strings.Ef()) ? Visibility.Visible : Visibility.Collapsed;
            // The reset button uses the same conditions as the banner except the recommendation
            // check, so a fresh overclock suggestion alone does not offer a reset.
            BtnResetBenchGpuStock.Visibility = GpuTuner.HasSavedOcProfile() || KeyValueStore.Contains(Resources2.Strings.EF()) || KeyValueStore.Contains(Resources2.Strings.Ef()) ? Visibility.Visible : Visibility.Collapsed;
            // The checkbox is enabled only when the report contains an overclock recommendation.
            // It is pre-checked only when the hotspot stayed below 82.
            if (hasOcItem) {
                ChkIncludeBenchOc.IsEnabled = true;
                ChkIncludeBenchOc.IsChecked = !highGaps;
                if (highGaps) {
                    // The measured hotspot value is placed between two resource strings. Which
                    // pair is used depends on whether the 82 threshold was reached.
                    ResOcWarningTxt.Text = Resources2.Strings.fF() + lastReport.MaxGpuHotspot + Resources2.Strings.ff();
                } else {
                    ResOcWarningTxt.Text = Resources2.Strings.fG() + lastReport.MaxGpuHotspot + Resources2.Strings.fg();
                }
            } else {
                // The box is unchecked before it is disabled, so OnApplyFixesClick, which needs
                // IsChecked == true, cannot include the GPU step for a report without an overclock
                // item.
                ChkIncludeBenchOc.IsChecked = false;
                ChkIncludeBenchOc.IsEnabled = false;
            }
            ResScoreNum.Text = lastReport.Score.ToString();
            // The tabbed-out segment is added only when the count is above zero. Otherwise the
            // default text is concatenated in its place.
            string heightText = lastReport.TabbedOutSeconds > 0 ? (Resources2.Strings.aF() + lastReport.TabbedOutSeconds + Resources2.Strings.fH()) : Resources2.Strings.DefaultText();
            ResHeadline.Text = lastReport.Label + Resources2.Strings.fh() + FormatElapsed(lastReport.Duration) + heightText + Resources2.Strings.aY();
            // Optional metrics are collected into a list and joined with one separator. The frame
            // count, caption, CPU score and memory bandwidth appear only when present, while the
            // timer and peak RAM entries are always added.
            List<string> metrics = new List<string>();
            if (lastReport.HasFps) {
                metrics.Add(Resources2.Strings.fI() + lastReport.FrameCount.ToString(Resources2.Strings.fi()));
            }
            if (!string.IsNullOrEmpty(lastReport.Caption)) {
                metrics.Add(Resources2.Strings.fJ() + lastReport.Caption);
            }
            if (lastReport.CpuScore > 0) {
                metrics.Add(Resources2.Strings.fj() + lastReport.CpuScore.ToString(Resources2.Strings.fi()));
            }
            // The 0.1 threshold leaves out zero and near-zero bandwidth readings rather than
            // printing them.
            if (lastReport.MemoryBandwidth > 0.1) {
                metrics.Add(Resources2.Strings.fK() + lastReport.MemoryBandwidth.ToString(Resources2.Strings.Z()) + Resources2.Strings.fk());
            }
            metrics.Add(Resources2.Strings.fL() + lastReport.TimerMs.ToString(Resources2.Strings.FF()) + Resources2.Strings.Dh());
            string writtenLabel = Resources2.Strings.fl();
            // Dividing by 1024.0 forces floating-point division. For example, 12288 MB becomes
            // 12.0 and 1536 MB becomes 1.5 before formatting.
            double peakRamGb = lastReport.PeakRamUsedMb / 1024.0;
            metrics.Add(writtenLabel + peakRamGb.ToString(Resources2.Strings.Z()) + Resources2.Strings.Fk());
            ResMetricsLine.Text = string.Join(Resources2.Strings.aF(), metrics.ToArray());
            // ResDeltaLine is checked for null before use. When the summary is empty, the line is
            // collapsed as well as blanked so it takes no layout space.
            if ((ResDeltaLine) != null) {
                if (!string.IsNullOrEmpty(lastReport.Summary)) {
                    ResDeltaLine.Text = lastReport.Summary;
                    ResDeltaLine.Visibility = Visibility.Visible;
                } else {
                    ResDeltaLine.Text = Resources2.Strings.DefaultText();
                    ResDeltaLine.Visibility = Visibility.Collapsed;
                }
            }
            // The first pillar covers frame pacing. Without frame data, every one of its texts and
            // colours falls back to fixed resource strings.
            if (lastReport.HasFps) {
                ResP1Main.Text = Resources2.Strings.FT() + lastReport.AverageFps.ToString(Resources2.Strings.aB()) + Resources2.Strings.fM() + lastReport.OnePercentLowFps.ToString(Resources2.Strings.aB()) + Resources2.Strings.fm() + lastReport.MaxFps.ToString(Resources2.Strings.aB());
                ResP1Sub.Text = Resources2.Strings.fN() + lastReport.MedianFps.ToString(Resources2.Strings.FF()) + Resources2.Strings.fn() + lastReport.FrameTimeVariance.ToString(Resources2.Strings.Z()) + Resources2.Strings.fO() + lastReport.SlowFramePercent.ToString(Resources2.Strings.FF()) + Resources2.Strings.fo() + lastReport.StutterCount + Resources2.Strings.fP() + lastReport.StabilityPercent.ToString(Resources2.Strings.aB()) + Resources2.Strings.FH();
                // A good verdict needs both stability of at least 70 percent and at most 5
                // stutters. For example, 75 percent with 6 stutters fails and goes to the else
                // branch.
                if (lastReport.StabilityPercent >= 70 && lastReport.StutterCount <= 5) {
                    ResP1Verdict.Text = Resources2.Strings.fp();
                    ResP1Verdict.Foreground = CreateBrush(Resources2.Strings.Cb());
                    CardPillar1.BorderBrush = CreateBrush(Resources2.Strings.fQ());
                } else {
                    // Below 60 percent stability a fixed message is shown. Between 60 and 70, or
                    // with too many stutters, the message carries the stutter count and the 0.1
                    // percent low frame rate. For example, 65 percent with 3 stutters takes the
                    // second text.
                    ResP1Verdict.Text = (lastReport.StabilityPercent < 60) ? Resources2.Strings.fS() : (Resources2.Strings.fq() + lastReport.StutterCount + Resources2.Strings.fR() + lastReport.PointOnePercentLowFps.ToString(Resources2.Strings.Z()) + Resources2.Strings.fr());
                    ResP1Verdict.Foreground = CreateBrush(Resources2.Strings.CY());
                    CardPillar1.BorderBrush = CreateBrush(Resources2.Strings.BK());
                }
            } else {
                ResP1Main.Text = Resources2.Strings.fs();
                ResP1Sub.Text = Resources2.Strings.fT();
                ResP1Verdict.Text = Resources2.Strings.ft();
                ResP1Verdict.Foreground = CreateBrush(Resources2.Strings.bk());
                CardPillar1.BorderBrush = CreateBrush(Resources2.Strings.ET());
            }
            // With GPU sensor data the second pillar shows clocks, temperatures, fan speed and
            // power. Without it, the pillar shows throttle figures and average and peak CPU load
            // instead.
            if (lastReport.HasGpuData) {
                // The minimum-clock and consistency segments are added only when their values are
                // above zero, so zero readings from missing sensors are not shown.
                string skipsText = lastReport.MinGpuClockMhz > 0 ? (Resources2.Strings.fU() + lastReport.MinGpuClockMhz) : Resources2.Strings.DefaultText();
                string busyText = (lastReport.ConsistencyPercent > 0) ? (Resources2.Strings.fu() + lastReport.ConsistencyPercent.ToString(Resources2.Strings.Z()) + Resources2.Strings.FH()) : Resources2.Strings.DefaultText();
                ResP2Main.Text = Resources2.Strings.fV() + lastReport.MaxGpuClockMhz + skipsText + Resources2.Strings.fv() + lastReport.MaxGpuHotspot + Resources2.Strings.Fd();
                ResP2Sub.Text = Resources2.Strings.fW() + lastReport.MaxGpuTemperature + Resources2.Strings.fw() + lastReport.MaxGpuFanRpm + Resources2.Strings.fX() + lastReport.MaxGpuPowerWatts + Resources2.Strings.Fu() + busyText + Resources2.Strings.fx() + lastReport.ThrottlePercent + Resources2.Strings.et() + lastReport.ThrottledMinClockMhz + Resources2.Strings.ac();
            } else {
                ResP2Main.Text = Resources2.Strings.fY() + lastReport.ThrottlePercent + Resources2.Strings.fy() + lastReport.ThrottledMinClockMhz + Resources2.Strings.fZ();
                ResP2Sub.Text = Resources2.Strings.Fg() + lastReport.AverageCpuPercent.ToString(Resources2.Strings.aB()) + Resources2.Strings.fz() + lastReport.PeakCpuPercent.ToString(Resources2.Strings.aB()) + Resources2.Strings.GA();
            }
            // Any one of the three flags switches the verdict to a list of issues. They are listed
            // in the order hotspot, clock drop, then CPU throttling, whatever order the flags were
            // set in.
            if (lastReport.GpuTooHot || lastReport.CpuThrottled || lastReport.GpuClockDropped) {
                List<string> stabilityIssues = new List<string>();
                if (lastReport.GpuTooHot) {
                    stabilityIssues.Add(Resources2.Strings.Ga() + lastReport.MaxGpuHotspot + Resources2.Strings.GB());
                }
                if (lastReport.GpuClockDropped) {
                    stabilityIssues.Add(Resources2.Strings.Gb() + lastReport.MinGpuClockMhz + Resources2.Strings.ac());
                }
                if (lastReport.CpuThrottled) {
                    // The throttling sentence comes from DiagnosticReport.DescribeThrottling,
                    // which is given the report together with systemInfo.
                    stabilityIssues.Add(DiagnosticReport.DescribeThrottling(lastReport, systemInfo));
                }
                ResP2Verdict.Text = Resources2.Strings.GC() + string.Join(Resources2.Strings.Gc(), stabilityIssues.ToArray());
                ResP2Verdict.Foreground = CreateBrush(Resources2.Strings.CY());
                CardPillar2.BorderBrush = CreateBrush(Resources2.Strings.BK());
            } else {
                ResP2Verdict.Text = Resources2.Strings.GD();
                ResP2Verdict.Foreground = CreateBrush(Resources2.Strings.Cb());
                CardPillar2.BorderBrush = CreateBrush(Resources2.Strings.fQ());
            }
            ResP3Main.Text = Resources2.Strings.Gd() + lastReport.AverageOvershootUs.ToString(Resources2.Strings.aB()) + Resources2.Strings.GE() + lastReport.P99OvershootUs.ToString(Resources2.Strings.aB()) + Resources2.Strings.Ge() + lastReport.AverageDpcInterruptPercent.ToString(Resources2.Strings.Z()) + Resources2.Strings.FH();
            ResP3Sub.Text = Resources2.Strings.GF() + lastReport.BackgroundCpuPercent.ToString(Resources2.Strings.aB()) + Resources2.Strings.Gf() + lastReport.HardFaultRate.ToString(Resources2.Strings.Z()) + Resources2.Strings.GG() + lastReport.HardFaultCount.ToString(Resources2.Strings.fi()) + Resources2.Strings.Gg() + lastReport.OvershootSpikeCount;
            // Latency is flagged when the 99th-percentile overshoot is strictly above 1000,
            // background CPU is at least 35, or the hard fault rate is at least 15. For example,
            // an overshoot of exactly 1000 does not trigger it, but a background load of exactly
            // 35 does.
            if (lastReport.P99OvershootUs > 1000 || lastReport.BackgroundCpuPercent >= 35 || lastReport.HardFaultRate >= 15) {
                List<string> latencyIssues = new List<string>();
                if (lastReport.P99OvershootUs > 1000) {
                    latencyIssues.Add(Resources2.Strings.GH());
                }
                if (lastReport.BackgroundCpuPercent >= 35) {
                    latencyIssues.Add(Resources2.Strings.Gh() + lastReport.BackgroundCpuPercent.ToString(Resources2.Strings.aB()) + Resources2.Strings.GI());
                }
                if (lastReport.HardFaultRate >= 15) {
                    latencyIssues.Add(Resources2.Strings.Gi());
                }
                // The issues are joined between a fixed prefix and suffix, so one issue and three
                // issues share the same framing.
                ResP3Verdict.Text = Resources2.Strings.GJ() + string.Join(Resources2.Strings.aF(), latencyIssues.ToArray()) + Resources2.Strings.Gj();
                ResP3Verdict.Foreground = CreateBrush(Resources2.Strings.CY());
                CardPillar3.BorderBrush = CreateBrush(Resources2.Strings.BK());
            } else {
                ResP3Verdict.Text = Resources2.Strings.GK();
                ResP3Verdict.Foreground = CreateBrush(Resources2.Strings.Cb());
                CardPillar3.BorderBrush = CreateBrush(Resources2.Strings.fQ());
            }
            // A suffix is added after the error count unless the count is exactly 1. The recent
            // error count follows in the same line.
            ResP4Main.Text = lastReport.HardwareErrorCount + Resources2.Strings.Gk() + (lastReport.HardwareErrorCount == 1 ? Resources2.Strings.DefaultText() : Resources2.Strings.al()) + Resources2.Strings.GL() + lastReport.RecentHardwareErrorCount + Resources2.Strings.Gl();
            string processSummary;
            // At most the first three background processes are named, in the order the report
            // lists them. With none, a fixed text is used.
            if (lastReport.BackgroundProcesses.Count > 0) {
                string processPrefix = Resources2.Strings.Gm();
                string processSeparator = Resources2.Strings.aQ();
                IEnumerable<BackgroundProcess> topProcesses = lastReport.BackgroundProcesses.Take(3);
                processSummary = processPrefix + string.Join(processSeparator, topProcesses.Select(processNameSelector ?? (processNameSelector = GetProcessName)).ToArray());
            } else {
                processSummary = Resources2.Strings.GM();
            }
            // A non-empty hardware error detail takes precedence over the process summary on the
            // sub line.
            ResP4Sub.Text = !string.IsNullOrEmpty(lastReport.HardwareErrorDetail) ? lastReport.HardwareErrorDetail : processSummary;
            // Either the total or the recent hardware error count being non-zero is enough to
            // switch the fourth pillar to its warning verdict and border.
            if (lastReport.HardwareErrorCount > 0 || lastReport.RecentHardwareErrorCount > 0) {
                ResP4Verdict.Text = Resources2.Strings.GN();
                ResP4Verdict.Foreground = CreateBrush(Resources2.Strings.CY());
                CardPillar4.BorderBrush = CreateBrush(Resources2.Strings.Gn());
            } else {
                ResP4Verdict.Text = Resources2.Strings.GO();
                ResP4Verdict.Foreground = CreateBrush(Resources2.Strings.Cb());
                CardPillar4.BorderBrush = CreateBrush(Resources2.Strings.fQ());
            }
            List<Recommendation> recommendations = lastReport.Recommendations;
            // Only recommendations accepted by IsNotManualRecommendation are counted. The apply
            // button is enabled and shows this count only when it is above zero; otherwise it gets
            // a fixed label.
            int fixableCount = recommendations.Count(notManualRecommendationPredicate ?? (notManualRecommendationPredicate = IsNotManualRecommendation));
            bool hasFixable = (fixableCount > 0);
            BtnApplyBenchFixes.IsEnabled = hasFixable;
            BtnApplyBenchFixes.Content = hasFixable ? (Resources2.Strings.GP() + fixableCount + Resources2.Strings.aY()) : Resources2.Strings.Go();
            // An empty recommendation list produces a single text line in place of cards.
            if (recommendations.Count == 0) {
                ResRecommendationsPanel.Children.Add(new TextBlock {
                    Text = Resources2.Strings.Gp(),
                    FontSize = 13,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = CreateBrush(Resources2.Strings.Cb())
                });
            } else {
                foreach (Recommendation recommendation in recommendations) {
                    // The Fix value is compared to two resource strings. When both flags could
                    // apply, isHighlighted wins for the border and badge background, while the
                    // badge foreground depends only on isOc.
                    bool isOc = (recommendation.Fix == Resources2.Strings.CD());
                    bool isHighlighted = (recommendation.Fix == Resources2.Strings.GQ());
                    Border card = new Border {
                        Background = CreateBrush(Resources2.Strings.Db()),
                        BorderBrush = isHighlighted ? CreateBrush(Resources2.Strings.by()) : (isOc) ? CreateBrush(Resources2.Strings.EY()) : CreateBrush(Resources2.Strings.ET()),
                        BorderThickness = new Thickness(1),
                        CornerRadius = new CornerRadius(10),
                        Padding = new Thickness(16, 12, 16, 12),
                        Margin = new Thickness(0, 0, 0, 8)
                    };
                    StackPanel body = new StackPanel();
                    StackPanel header = new StackPanel {
                        Orientation = Orientation.Horizontal
                    };
                    // Area is upper-cased with ToUpperInvariant, so the badge text does not vary
                    // with the current culture. The last argument passed to CreateBadge is 0.
                    header.Children.Add(CreateBadge(recommendation.Area.ToUpperInvariant(), isHighlighted ? Resources2.Strings.CA() : (isOc) ? Resources2.Strings.Cb() : Resources2.Strings.Gq(), (isOc) ? Resources2.Strings.ce() : Resources2.Strings.Cb(), 0));
                    header.Children.Add(new TextBlock {
                        Text = recommendation.Title,
                        FontSize = 13.5,
                        FontWeight = FontWeights.Bold,
                        Foreground = CreateBrush(Resources2.Strings.Cb()),
                        Margin = new Thickness(10, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center
                    });
                    body.Children.Add(header);
                    body.Children.Add(new TextBlock {
                        Text = Resources2.Strings.GR() + recommendation.Reason,
                        FontSize = 11.5,
                        FontWeight = FontWeights.SemiBold,
                        Foreground = CreateBrush(Resources2.Strings.ah()),
                        TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(0, 6, 0, 0)
                    });
                    body.Children.Add(new TextBlock {
                        Text = recommendation.Advice,
                        FontSize = 11.5,
                        Foreground = CreateBrush(Resources2.Strings.cy()),
                        TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(0, 3, 0, 0)
                    });
                    card.Child = body;
                    ResRecommendationsPanel.Children.Add(card);
                }
            }
            // The audit section is updated only when both its panel and its section element exist.
            // The panel is cleared first so rows do not pile up across refreshes.
            if (ResTweakAuditPanel != null && ResTweakAuditSection != null) {
                ResTweakAuditPanel.Children.Clear();
                List<TweakAuditEntry> auditEntries = lastReport.TweakAudit;
                if ((auditEntries != null) && (auditEntries.Count > 0)) {
                    ResTweakAuditSection.Visibility = Visibility.Visible;
                    // Four separate passes count the entries whose verdict matches each predicate.
                    // Entries matching none of the four are not counted anywhere. The fourth count
                    // adds its segment to the summary only when it is above zero.
                    int criticalCount = auditEntries.Count(auditApplyPredicate ?? (auditApplyPredicate = IsApplyVerdict));
                    int warningCount = auditEntries.Count(auditKeepPredicate ?? (auditKeepPredicate = IsKeepVerdict));
                    int infoCount = auditEntries.Count(auditWatchPredicate ?? (auditWatchPredicate = IsWatchVerdict));
                    int otherCount = auditEntries.Count(auditRevertPredicate ?? (auditRevertPredicate = IsRevertVerdict));
                    ResTweakAuditSummaryTxt.Text = criticalCount + Resources2.Strings.Gr() + warningCount + Resources2.Strings.GS() + infoCount + Resources2.Strings.Gs() + (otherCount > 0 ? (Resources2.Strings.aF() + otherCount + Resources2.Strings.GT()) : Resources2.Strings.DefaultText());
                    string badgeText;
                    string badgeBackground;
                    string badgeForeground;
                    foreach (TweakAuditEntry auditEntry in auditEntries) {
                        // Each verdict is compared in turn to three resource strings. Any verdict
                        // that matches none of them, including an unexpected value, falls through
                        // to the last badge text and colours.
                        badgeText = (auditEntry.Verdict == Resources2.Strings.Gt()) ? Resources2.Strings.Gw() : (auditEntry.Verdict == Resources2.Strings.GU()) ? Resources2.Strings.GW() : (auditEntry.Verdict == Resources2.Strings.Gu()) ? Resources2.Strings.Gv() : Resources2.Strings.GV();
                        badgeBackground = (auditEntry.Verdict == Resources2.Strings.Gt()) ? Resources2.Strings.Cb() : (auditEntry.Verdict == Resources2.Strings.GU()) ? Resources2.Strings.GX() : (auditEntry.Verdict == Resources2.Strings.Gu()) ? Resources2.Strings.CA() : Resources2.Strings.Gq();
                        badgeForeground = (auditEntry.Verdict == Resources2.Strings.Gt()) ? Resources2.Strings.ce() : (auditEntry.Verdict == Resources2.Strings.GU()) ? Resources2.Strings.Bh() : (auditEntry.Verdict == Resources2.Strings.Gu()) ? Resources2.Strings.Cb() : Resources2.Strings.bk();
                        // The border picks from a shorter chain than the badge: only two verdict
                        // values get their own border colour, and every other verdict shares the
                        // third.
                        Border row = new Border {
                            Background = CreateBrush(Resources2.Strings.Gx()),
                            BorderBrush = auditEntry.Verdict == Resources2.Strings.Gt() ? CreateBrush(Resources2.Strings.ci()) : auditEntry.Verdict == Resources2.Strings.Gu() ? CreateBrush(Resources2.Strings.by()) : CreateBrush(Resources2.Strings.cW()),
                            BorderThickness = new Thickness(1),
                            CornerRadius = new CornerRadius(8),
                            Padding = new Thickness(13, 9, 13, 9),
                            Margin = new Thickness(0, 0, 0, 5)
                        };
                        // A star-sized first column and an auto-sized second column keep the
                        // verdict badge at the right edge while the text wraps in the remaining
                        // width.
                        Grid grid = new Grid();
                        grid.ColumnDefinitions.Add(new ColumnDefinition {
                            Width = new GridLength(1, GridUnitType.Star)
                        });
                        grid.ColumnDefinitions.Add(new ColumnDefinition {
                            Width = GridLength.Auto
                        });
                        StackPanel textPanel = new StackPanel {
                            Margin = new Thickness(0, 0, 12, 0)
                        };
                        StackPanel titlePanel = new StackPanel {
                            Orientation = Orientation.Horizontal
                        };
                        titlePanel.Children.Add(new TextBlock {
                            Text = auditEntry.Description,
                            FontSize = 12.5,
                            FontWeight = FontWeights.SemiBold,
                            Foreground = CreateBrush(Resources2.Strings.GY()),
                            VerticalAlignment = VerticalAlignment.Center
                        });
                        // The area badge gets a last argument of 8 here, where the verdict badge
                        // and the recommendation badges use 0.
                        titlePanel.Children.Add(CreateBadge(auditEntry.Area.ToUpperInvariant(), Resources2.Strings.Gy(), Resources2.Strings.cy(), 8));
                        textPanel.Children.Add(titlePanel);
                        textPanel.Children.Add(new TextBlock {
                            Text = auditEntry.Reason,
                            FontSize = 11,
                            Foreground = CreateBrush(Resources2.Strings.cy()),
                            TextWrapping = TextWrapping.Wrap,
                            Margin = new Thickness(0, 3, 0, 0)
                        });
                        Border badge = CreateBadge(badgeText, badgeBackground, badgeForeground, 0);
                        // Only the badge is moved to column 1. The text panel keeps the default
                        // column 0.
                        Grid.SetColumn(badge, 1);
                        grid.Children.Add(textPanel);
                        grid.Children.Add(badge);
                        row.Child = grid;
                        ResTweakAuditPanel.Children.Add(row);
                    }
                } else {
                    ResTweakAuditSection.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Handles the apply-fixes button for the report currently shown.
        /// </summary>
        private void OnApplyFixesClick(object sender, RoutedEventArgs e) {
            // Returns immediately while another job is running or when no report exists, so
            // repeated clicks do not queue a second job.
            if (isBusy || lastReport == null) { return; }
            // Stops with no further action when RequireProLicense returns false.
            if (!RequireProLicense(Resources2.Strings.GZ())) { return; }
            // This check uses IsGpuOcRecommendationForBench, a different predicate from the one
            // that decided the checkbox state in RefreshReportView.
            bool hasOcItem = lastReport.Recommendations.Any(benchGpuOcRecommendationPredicate ?? (benchGpuOcRecommendationPredicate = IsGpuOcRecommendationForBench));
            FixesRequest request = new FixesRequest();
            request.Window = this;
            // The GPU step is included only when the report has an overclock item and the checkbox
            // is exactly true. A null IsChecked counts as false.
            request.IncludeGpu = hasOcItem && ChkIncludeBenchOc != null && ChkIncludeBenchOc.IsChecked == true;
            string ocNote = request.IncludeGpu ? Resources2.Strings.Gz() : Resources2.Strings.DefaultText();
            // Nothing changes unless the user answers Yes. Closing the dialog or choosing No
            // returns without setting isBusy.
            MessageBoxResult answer = MessageBox.Show(Resources2.Strings.gA() + ocNote + Resources2.Strings.ga(), Resources2.Strings.gB(), MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (answer != MessageBoxResult.Yes) {
                return;
            }
            // isBusy and the overlay are set on the UI thread before the work is queued, so the
            // guard above blocks re-entry at once. This method does not clear isBusy itself.
            isBusy = true;
            LoadingOverlay.Visibility = Visibility.Visible;
            LoadingSubText.Text = request.IncludeGpu ? Resources2.Strings.gC() : Resources2.Strings.gb();
            // RunTweaks runs on a thread-pool thread. The request carries the window reference and
            // the IncludeGpu choice captured above.
            System.Threading.ThreadPool.QueueUserWorkItem(request.RunTweaks);
        }
        /// <summary>
        /// Rebuilds the board header, the hardware alert cards and the full spec list from
        /// systemInfo and hwAlerts.
        /// </summary>
        private void RenderBiosSection() {
            // An empty board product is replaced by a fallback text. The BIOS version is always
            // appended.
            BiosBoardBadge.Text = (string.IsNullOrEmpty(systemInfo.BoardProduct) ? Resources2.Strings.gc() : systemInfo.BoardProduct) + Resources2.Strings.gD() + systemInfo.BiosVersion;
            BiosHeaderSub.Text = Resources2.Strings.gd();
            // The auto-fix button label depends only on whether any alerts exist.
            BtnBiosAutoFix.Content = hwAlerts.Count > 0 ? Resources2.Strings.ge() : Resources2.Strings.gE();
            BiosAlertsPanel.Children.Clear();
            // With no alerts, a single informational card takes the place of the alert list.
            if (hwAlerts.Count == 0) {
                Border emptyCard = new Border {
                    Background = CreateBrush(Resources2.Strings.bI()),
                    BorderBrush = CreateBrush(Resources2.Strings.bi()),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(6),
                    Padding = new Thickness(16)
                };
                emptyCard.Child = new TextBlock {
                    Text = Resources2.Strings.gF(),
                    FontSize = 12.5,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = CreateBrush(Resources2.Strings.ag())
                };
                BiosAlertsPanel.Children.Add(emptyCard);
            } else {
                // Each alert gets its own AlertRequest holding the window and that alert, so each
                // details button's click handler acts on the alert of its own card.
                foreach (HardwareAlert alert in hwAlerts) {
                    AlertRequest request = new AlertRequest();
                    request.Window = this;
                    request.Item = alert;
                    Border card = new Border {
                        Background = CreateBrush(Resources2.Strings.bI()),
                        BorderBrush = alert.IsWarning ? CreateBrush(Resources2.Strings.Fr()) : CreateBrush(Resources2.Strings.bi()),
                        BorderThickness = new Thickness(1),
                        CornerRadius = new CornerRadius(6),
                        Padding = new Thickness(16, 13, 16, 13),
                        Margin = new Thickness(0, 0, 0, 8)
                    };
                    Grid grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition {
                        Width = new GridLength(1, GridUnitType.Star)
                    });
                    grid.ColumnDefinitions.Add(new ColumnDefinition {
                        Width = GridLength.Auto
                    });
                    StackPanel textPanel = new StackPanel {
                        Margin = new Thickness(0, 0, 18, 0)
                    };
                    StackPanel titlePanel = new StackPanel {
                        Orientation = Orientation.Horizontal
                    };
                    // Warning alerts switch both the badge colours and the card border to a
                    // separate colour set.
                    titlePanel.Children.Add(CreateBadge(alert.Badge, alert.IsWarning ? Resources2.Strings.ag() : Resources2.Strings.dd(), alert.IsWarning ? Resources2.Strings.ce() : Resources2.Strings.ew(), 0));
                    titlePanel.Children.Add(new TextBlock {
                        Text = alert.Title,
                        FontSize = 14.5,
                        FontWeight = FontWeights.SemiBold,
                        Foreground = CreateBrush(Resources2.Strings.ag()),
                        Margin = new Thickness(10, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center
                    });
                    textPanel.Children.Add(titlePanel);
                    textPanel.Children.Add(new TextBlock {
                        Text = alert.Advice,
                        FontSize = 12,
                        Foreground = CreateBrush(Resources2.Strings.bk()),
                        TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(0, 6, 0, 0)
                    });
                    // An empty link text falls back to a fixed label. The button style is looked
                    // up with FindResource, which throws if no resource has that key.
                    Button detailsButton = new Button {
                        Content = string.IsNullOrEmpty(alert.LinkText) ? Resources2.Strings.gf() : alert.LinkText,
                        Style = (Style) FindResource(alert.IsWarning ? Resources2.Strings.aZ() : Resources2.Strings.az()),
                        Padding = new Thickness(15, 9, 15, 9),
                        FontSize = 12,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    detailsButton.Click += request.OnDetailsClick;
                    Grid.SetColumn(detailsButton, 1);
                    grid.Children.Add(textPanel);
                    grid.Children.Add(detailsButton);
                    card.Child = grid;
                    BiosAlertsPanel.Children.Add(card);
                }
            }
            FullSpecList.Children.Clear();
            // The board, CPU and main GPU rows are always present, in that order. The remaining
            // rows are appended after them.
            List<Tuple<string, string>> specs = new List<Tuple<string, string>> {
                Tuple.Create<string, string>(Resources2.Strings.gG(), systemInfo.BoardModel + Resources2.Strings.gg() + systemInfo.BoardInstanceId + Resources2.Strings.aY()),
                Tuple.Create<string, string>(Resources2.Strings.gH(), systemInfo.CpuName + Resources2.Strings.cP() + systemInfo.CpuCoreCount + Resources2.Strings.gh() + systemInfo.CpuThreadCount + Resources2.Strings.gI()),
                Tuple.Create<string, string>(Resources2.Strings.gi(), systemInfo.MainGpu.Name + Resources2.Strings.cP() + SystemProfile.FormatGb(systemInfo.MainGpu.VramBytes, 0) + Resources2.Strings.gJ() + systemInfo.MainGpu.Vendor + Resources2.Strings.aY())
            };
            // An integrated GPU row is added only when one was detected.
            if (systemInfo.IntegratedGpu != null) {
                specs.Add(Tuple.Create(Resources2.Strings.gj(), systemInfo.IntegratedGpu.Name + Resources2.Strings.gK()));
            }
            // Resizable BAR gives one of three texts. Unsupported gets a fixed text, while
            // supported-and-enabled and supported-but-not-enabled each include the BAR size in MB
            // between different strings.
            specs.Add(Tuple.Create(Resources2.Strings.gk(), systemInfo.MainGpu.ReBarSupported ? (systemInfo.MainGpu.ReBarEnabled ? (Resources2.Strings.gm() + systemInfo.MainGpu.ReBarSizeMb + Resources2.Strings.gN()) : (Resources2.Strings.gl() + systemInfo.MainGpu.ReBarSizeMb + Resources2.Strings.gM())) : Resources2.Strings.gL()));
            // The rated speed segment appears only when the rated MHz is above zero. The memory
            // generation is nested inside it and shown only when it is also above zero.
            specs.Add(Tuple.Create(Resources2.Strings.gn(), SystemProfile.FormatGb(systemInfo.TotalRamBytes, 0) + Resources2.Strings.cP() + systemInfo.RamModuleCount + Resources2.Strings.gO() + systemInfo.RamPartNumber + Resources2.Strings.go() + systemInfo.RamDescription + Resources2.Strings.gP() + systemInfo.RamConfiguredMhz + Resources2.Strings.gp() + ((systemInfo.RamRatedMhz > 0) ? (Resources2.Strings.gQ() + systemInfo.RamRatedMhz + Resources2.Strings.gp() + ((systemInfo.RamGeneration > 0) ? (Resources2.Strings.gq() + systemInfo.RamGeneration) : Resources2.Strings.DefaultText()) + Resources2.Strings.aY()) : Resources2.Strings.DefaultText())));
            specs.Add(Tuple.Create(Resources2.Strings.gR(), systemInfo.BoardManufacturer + Resources2.Strings.go() + systemInfo.BoardProduct + Resources2.Strings.gr() + systemInfo.BiosVersion + Resources2.Strings.aY()));
            // An empty monitor name falls back to a fixed text. Resolution and refresh rate come
            // from the main GPU's record.
            specs.Add(Tuple.Create(Resources2.Strings.gS(), (string.IsNullOrEmpty(systemInfo.MonitorName) ? Resources2.Strings.gs() : systemInfo.MonitorName) + Resources2.Strings.cP() + systemInfo.MainGpu.ScreenWidth + Resources2.Strings.ae() + systemInfo.MainGpu.ScreenHeight + Resources2.Strings.gT() + systemInfo.MainGpu.RefreshRateHz + Resources2.Strings.gt()));
            specs.Add(Tuple.Create(Resources2.Strings.gU(), systemInfo.DiskModel + Resources2.Strings.cP() + systemInfo.DiskType + Resources2.Strings.aQ() + SystemProfile.FormatGb(systemInfo.LargestDiskBytes, 0) + Resources2.Strings.aY()));
            // The network row reads BenchmarkStore.Adapter and falls back to a fixed text when it
            // is null.
            specs.Add(Tuple.Create(Resources2.Strings.gu(), BenchmarkStore.Adapter != null ? BenchmarkStore.Adapter.ConnectionName + Resources2.Strings.cP() + BenchmarkStore.Adapter.Description + Resources2.Strings.aY() : Resources2.Strings.gV()));
            // The third argument is true only for the last row. For example, with eight specs only
            // index 7 passes true.
            for (int index = 0; index < specs.Count; index++) {
                AddSpecRow(specs[index].Item1, specs[index].Item2, index == specs.Count - 1);
            }
        }
    }
}
