/*
 * Drives the main window's BIOS, hardware-audit and latency panels. After a reboot it checks
 * whether pending tweaks persisted, and it rebuilds the audit, BIOS-guide, DPC and before/after
 * capture views from cached window fields. Those fields are systemInfo, hwAudit, ocGuideReport,
 * lastDpcResult and savedDpcBaseline; each renderer clears its container and recreates the
 * elements rather than binding to data. RefreshAllPanels is the common entry point: it syncs the
 * check boxes under suppressToggle and then calls every renderer. DPC results flow into
 * lastDpcResult, can be promoted to savedDpcBaseline and persisted, and the two are compared when
 * the panel renders.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Security.Principal;
using Acceleration;
using App.Data;
using Benchmarking;
using WinMessageBox = System.Windows.MessageBox;
using WinMessageBoxButton = System.Windows.MessageBoxButton;
using WinMessageBoxImage = System.Windows.MessageBoxImage;
using WinMessageBoxResult = System.Windows.MessageBoxResult;

namespace Zenith
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Reports once per apply whether tweaks recorded as pending are still in effect after a
        /// reboot, using the pending keys and timestamp kept in the settings store.
        /// </summary>
        private void RefreshRebootVerification()
        {
            // Returning here leaves the stored pending state untouched, so a later call with a
            // loaded tweak list can still verify it.
            if (isCaptureMode || tweaks == null || tweaks.Count == 0) return;
            try
            {
                // ExcludedFiles holds the comma-separated pending tweak keys and LastRunTicks
                // holds when they were applied; without both there is nothing to verify.
                var snap = SettingsStore.Load();
                if (string.IsNullOrWhiteSpace(snap.ExcludedFiles) || snap.LastRunTicks <= 0) return;

                // Subtracting uptime from the current UTC time gives the boot moment, so the
                // difference below is how long after the apply the machine last started. For
                // example, an apply at 10:00 followed by a boot at 10:15 gives 15 minutes and
                // passes the check. A boot before the apply gives a negative value and returns.
                long nowTicks = (DateTime.UtcNow - NativeSystemInfo.GetUptime()).Ticks;
                long elapsedSinceApply = nowTicks - snap.LastRunTicks;
                // Requiring the boot to fall at least two minutes after the recorded apply keeps
                // the check from running in the session that applied the tweaks.
                if (elapsedSinceApply < TimeSpan.FromMinutes(2).Ticks) return;

                string[] keys = snap.ExcludedFiles.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Keys are trimmed and de-duplicated case-insensitively, so "A, a ,A" yields a
                // single entry and a tweak is never counted twice.
                var keySet = keys.Select(k => k.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

                var verified = new List<string>();
                var unverified = new List<string>();

                foreach (var pendingKey in keySet)
                {
                    // The first tweak accepted by the name filter is used. Keys with no matching
                    // tweak, or whose tweak is not detected on this machine, are skipped and count
                    // in neither list.
                    var tweak = tweaks.FirstOrDefault(new TweakNameFilter { tweakName = pendingKey }.Matches);
                    if (tweak == null || !tweak.IsDetected) continue;

                    // IsReady decides whether the setting persisted. The tweak's Description, not
                    // its key, is what the banner and log show.
                    if (tweak.IsReady) verified.Add(tweak.Description);
                    else unverified.Add(tweak.Description);
                }

                // Pending state is cleared before the zero-total check, so even a run where
                // nothing matched is consumed and this verification does not repeat on the next
                // call.
                SettingsStore.Update(cfg =>
                {
                    cfg.ExcludedFiles = "";
                    cfg.LastRunTicks = 0L;
                });

                int total = verified.Count + unverified.Count;
                // With no matched tweaks the banner stays hidden and nothing is logged.
                if (total == 0) return;

                if (HomeRebootVerifyBanner != null && HomeRebootVerifyTitle != null && HomeRebootVerifyTxt != null)
                {
                    // Green success banner only when every matched tweak persisted; any loss
                    // switches to the critical style and lists the lost descriptions.
                    if (unverified.Count == 0)
                    {
                        HomeRebootVerifyTitle.Text = "ℹ️ Reboot verified — " + verified.Count + " / " + total + " setting(s) persisted";
                        HomeRebootVerifyTxt.Text = "Your pending tweaks survived the reboot in the registry/BCD. No action required.";
                        HomeRebootVerifyBanner.BorderBrush = (Brush)FindResource("GreenBrush");
                    }
                    else
                    {
                        HomeRebootVerifyTitle.Text = "⚠️ Reboot partial — " + verified.Count + " / " + total + " persisted, " + unverified.Count + " not retained";
                        HomeRebootVerifyTxt.Text = "After reboot: " + string.Join(", ", unverified.ToArray()) + ". Open Tweaks to re-apply.";
                        HomeRebootVerifyBanner.BorderBrush = (Brush)FindResource("CriticalBrush");
                    }
                    HomeRebootVerifyBanner.Visibility = Visibility.Visible;
                }

                // The outcome is logged even when the banner elements are absent.
                Logger.Write("Reboot verification: " + verified.Count + "/" + total + " persisted" + (unverified.Count > 0 ? ". Lost: " + string.Join(", ", unverified) : ""));
            }
            catch (Exception ex)
            {
                // Any failure, including one from the settings store, is logged and swallowed so
                // startup continues.
                Logger.Write("Reboot verification skipped: " + ex.Message);
            }
        }

        /// <summary>
        /// Only hides the banner; the stored pending state was already cleared when the banner was
        /// shown.
        /// </summary>
        private void DismissRebootBanner(object s, RoutedEventArgs e)
        {
            if (HomeRebootVerifyBanner != null)
                HomeRebootVerifyBanner.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Loads the persisted DPC baseline and attaches the capture handlers. Each call adds
        /// another subscription, so it is meant to run once.
        /// </summary>
        private void SubscribeInGameProof()
        {
            savedDpcBaseline = BenchmarkHistory.LoadHistory();
            inGameProof.Progress += OnProofCaptureProgress;
            inGameProof.Completed += OnProofCaptureCompleted;
        }

        /// <summary>
        /// Refreshes the home alert banner, hint texts and option check boxes, then rebuilds every
        /// panel in this file. It does nothing until systemInfo is available.
        /// </summary>
        private void RefreshAllPanels()
        {
            if (systemInfo == null) return;

            if (HomeHwAlertBanner != null && HomeHwAlertTitle != null && HomeHwAlertTxt != null)
            {
                // Only the first critical finding feeds the banner; warnings alone leave it
                // collapsed.
                var crit = hwAudit?.Findings.FirstOrDefault(h => h.Severity == "critical");
                if (crit != null)
                {
                    HomeHwAlertTitle.Text = crit.Location + " — " + crit.CurrentValue + " not in High Performance";
                    // The fix command is appended after a bullet only when one exists.
                    HomeHwAlertTxt.Text = crit.Recommendation + (string.IsNullOrEmpty(crit.FixCommand) ? "" : " • " + crit.FixCommand);
                    HomeHwAlertBanner.Visibility = Visibility.Visible;
                }
                else
                {
                    HomeHwAlertBanner.Visibility = Visibility.Collapsed;
                }
            }

            if (SimpleVrrHintTxt != null)
            {
                var vrrCap = ProfileConfigurator.BuildRenderSettings(systemInfo);
                SimpleVrrHintTxt.Text = vrrCap.Hint;
            }
            if (ChkApplyVrrCap != null)
            {
                // suppressToggle is raised while the boxes are set in code, so
                // OnApplyVrrCapToggled returns early instead of writing the same value back to
                // settings and showing a toast.
                suppressToggle = true;
                ChkApplyVrrCap.IsChecked = applyVrrCapInConfigs;
                suppressToggle = false;
            }
            if (ChkGameLaunchCleaner != null && ChkPinGameCores != null)
            {
                suppressToggle = true;
                ChkGameLaunchCleaner.IsChecked = boost.GameLaunchCleaner;
                ChkPinGameCores.IsChecked = boost.PinGameCores;
                suppressToggle = false;
            }
            if (CorePinHintTxt != null)
            {
                string defaultMask;
                // A zero mask means no affinity mask could be computed; the hint then falls back
                // to the raw core and thread counts from systemInfo.
                IntPtr mask = BoostController.ComputeAffinityMask(systemInfo, out defaultMask);
                if (mask != IntPtr.Zero)
                    CorePinHintTxt.Text = "Pin mask: " + defaultMask + " (balloon, lowest latency)";
                else
                    CorePinHintTxt.Text = "Pin mask: detecting P-cores… (8G7K fallback: " + systemInfo.CpuCoreCount + "C/" + systemInfo.CpuThreadCount + "T)";
            }

            // The renderers run in this order each refresh; RenderOcGuidePanel reuses a cached
            // report once built.
            RenderHwAuditPanel();
            RenderOcGuidePanel();
            RenderDpcPanel();
            RenderProofPanels();
            UpdateProfileModeBadge();
        }

        /// <summary>
        /// Rebuilds the audit list from hwAudit: one row per finding, holding a severity badge, the
        /// location with its recommendation, and the current value.
        /// </summary>
        private void RenderHwAuditPanel()
        {
            if (HwAuditPanel == null) return;
            HwAuditPanel.Children.Clear();

            // The empty state returns before the summary text is touched, so HwAuditSummaryTxt
            // keeps whatever it showed before.
            if (hwAudit == null || hwAudit.Findings.Count == 0)
            {
                var empty = new TextBlock
                {
                    Text = "No measurable gaps — this box matches the reference setup.",
                    FontSize = 12,
                    Foreground = (Brush)FindResource("GreenBrush"),
                    Margin = new Thickness(16, 12, 16, 12)
                };
                HwAuditPanel.Children.Add(empty);
                return;
            }

            if (HwAuditSummaryTxt != null)
            {
                // Criticals and warnings both count as needing attention. The summary colour is
                // critical if any critical exists and warn otherwise; for example, 0 critical and
                // 2 warn gives "2 OS setting(s)…" in WarnBrush.
                int bad = hwAudit.CriticalCount + hwAudit.WarnCount;
                if (bad == 0)
                {
                    HwAuditSummaryTxt.Text = "✓ " + hwAudit.Findings.Count + " OS power settings verified";
                    HwAuditSummaryTxt.Foreground = (Brush)FindResource("GreenBrush");
                }
                else
                {
                    HwAuditSummaryTxt.Text = bad + " OS setting(s) need attention (" + hwAudit.Findings.Count + " checked)";
                    HwAuditSummaryTxt.Foreground = (Brush)FindResource(hwAudit.CriticalCount > 0 ? "CriticalBrush" : "WarnBrush");
                }
            }

            for (int i = 0; i < hwAudit.Findings.Count; i++)
            {
                var item = hwAudit.Findings[i];
                // Every row but the last gets a bottom divider, so the list has no trailing line.
                bool last = i == hwAudit.Findings.Count - 1;

                var row = new Border
                {
                    BorderBrush = (Brush)FindResource("TxBrush"),
                    BorderThickness = new Thickness(0, 0, 0, last ? 0 : 1),
                    Padding = new Thickness(16, 11, 16, 11)
                };
                var grid = new Grid();
                // Columns are a fixed 86-pixel badge column, a star column that takes the
                // remaining width for text, and an auto column for the value.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(86) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // Severity strings map as "critical" to GAP, "warn" to REVIEW and anything else to
                // OK; the two lookups must stay in step.
                string badgeTxt = item.Severity == "critical" ? "GAP" : item.Severity == "warn" ? "REVIEW" : "OK";
                string badgeCol = item.Severity == "critical" ? "CriticalBrush" : item.Severity == "warn" ? "WarnBrush" : "GreenBrush";
                // The badge colour is taken from the brush resource's Color as a hex string. This
                // cast requires the resource to be a SolidColorBrush.
                var badge = CreateBadge(badgeTxt, ((SolidColorBrush)FindResource(badgeCol)).Color.ToString(), "#050806", 0);
                badge.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                badge.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                badge.Margin = new Thickness(0, 2, 0, 0);
                grid.Children.Add(badge);

                var mid = new StackPanel { Margin = new Thickness(6, 0, 14, 0) };
                mid.Children.Add(new TextBlock { Text = item.Location, FontSize = 12.5, FontWeight = FontWeights.SemiBold, Foreground = (Brush)FindResource("TxSecBrush") });
                mid.Children.Add(new TextBlock { Text = item.Recommendation + (!string.IsNullOrEmpty(item.FixCommand) ? "  —  " + item.FixCommand : ""), FontSize = 11.5, Foreground = (Brush)FindResource("TxMutedBrush"), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 2, 0, 0) });
                Grid.SetColumn(mid, 1);
                grid.Children.Add(mid);

                var val = new TextBlock
                {
                    Text = item.CurrentValue, FontFamily = new FontFamily(FontUI.Mono), FontSize = 11,
                    Foreground = (Brush)FindResource("TxSecBrush"),
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    TextAlignment = TextAlignment.Right,
                    MaxWidth = 290,
                    TextWrapping = TextWrapping.Wrap
                };
                Grid.SetColumn(val, 2);
                grid.Children.Add(val);

                row.Child = grid;
                HwAuditPanel.Children.Add(row);
            }
        }

        /// <summary>
        /// Renders one card per report section: a badge and label header, the section value, a
        /// reboot notice, and optional note, step and after-BIOS lists.
        /// </summary>
        private void RenderOcGuidePanel()
        {
            if (OcGuidePanel == null || systemInfo == null) return;
            // The report is built on first use and cached in ocGuideReport; later changes to
            // hwAudit are not reflected until that field is reset.
            if (ocGuideReport == null) ocGuideReport = global::Benchmarking.ReportBuilder.BuildReport(systemInfo, hwAudit);

            if (OcGuideHeaderSub != null) OcGuideHeaderSub.Text = "Match your AsRock BIOS to SO7F87P_Pro.bin (" + ocGuideReport.Summary;

            // Cards are cleared and recreated on every call, including each switch to the guide
            // tab.
            OcGuidePanel.Children.Clear();

            foreach (var group in ocGuideReport.Sections)
            {
                var card = new Border
                {
                    Background = (Brush)FindResource("Surface2Brush"),
                    BorderBrush = (Brush)FindResource("GlassBrush"),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(6),
                    Padding = new Thickness(18, 15, 18, 15),
                    Margin = new Thickness(0, 0, 0, 12)
                };

                var stack = new StackPanel();

                var headRow = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 8) };
                headRow.Children.Add(CreateBadge(group.Subheading, ((SolidColorBrush)FindResource("AccentBrush")).Color.ToString(), "#050806", 0));
                headRow.Children.Add(new TextBlock { Text = group.Label, FontSize = 14, FontWeight = FontWeights.SemiBold, Foreground = (Brush)FindResource("TxSecBrush"), Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center });
                stack.Children.Add(headRow);

                stack.Children.Add(new TextBlock { Text = group.Value, FontFamily = new FontFamily(FontUI.Mono), FontSize = 11, Foreground = (Brush)FindResource("TxMutedBrush"), Margin = new Thickness(0, 0, 0, 8) });

                var rbBox = new Border
                {
                    Background = (Brush)FindResource("WarnBgBrush"),
                    BorderBrush = (Brush)FindResource("WarnBrushSoft"),
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(4),
                    Padding = new Thickness(11, 8, 11, 8),
                    Margin = new Thickness(0, 0, 0, 10)
                };
                // The reboot notice is added to every card, whatever the section's lists contain.
                rbBox.Child = new TextBlock { Text = "⚠ Reboot required: " + group.Status, FontSize = 11.5, Foreground = (Brush)FindResource("WarnBrush"), TextWrapping = TextWrapping.Wrap };
                stack.Children.Add(rbBox);

                // Each list and its heading are added only when the list has entries, so an empty
                // list leaves no stray heading.
                if (group.Notes.Count > 0)
                {
                    stack.Children.Add(new TextBlock { Text = "DO IN BIOS (Main chain — exact values stay EE-protected):", FontFamily = new FontFamily(FontUI.Mono), FontSize = 10, Foreground = (Brush)FindResource("TxMutedBrush"), Margin = new Thickness(0, 0, 0, 4) });
                    foreach (var bullet in group.Notes)
                    {
                        stack.Children.Add(new TextBlock { Text = "• " + bullet, FontSize = 11.5, Foreground = (Brush)FindResource("TxSecBrush"), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(2, 2, 0, 2) });
                    }
                }

                if (group.Items.Count > 0)
                {
                    stack.Children.Add(new TextBlock { Text = "SAFE PATH (before changing Main):", FontFamily = new FontFamily(FontUI.Mono), FontSize = 10, Foreground = (Brush)FindResource("TxMutedBrush"), Margin = new Thickness(0, 10, 0, 4) });
                    for (int i = 0; i < group.Items.Count; i++)
                    {
                        // Steps are numbered from 1 using the loop index, so they keep the order
                        // of group.Items.
                        stack.Children.Add(new TextBlock { Text = (i + 1) + ". " + group.Items[i], FontSize = 11.5, Foreground = (Brush)FindResource("TxMutedBrush"), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(2, 2, 0, 2) });
                    }
                }

                if (group.Advice.Count > 0)
                {
                    stack.Children.Add(new TextBlock { Text = "AFTER BIOS:", FontFamily = new FontFamily(FontUI.Mono), FontSize = 10, Foreground = (Brush)FindResource("TxMutedBrush"), Margin = new Thickness(0, 10, 0, 4) });
                    foreach (var line in group.Advice)
                    {
                        stack.Children.Add(new TextBlock { Text = "✓ " + line, FontFamily = new FontFamily(FontUI.Mono), FontSize = 11, Foreground = (Brush)FindResource("TxSecBrush"), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(2, 2, 0, 2) });
                    }
                }

                card.Child = stack;
                OcGuidePanel.Children.Add(card);
            }
        }

        /// <summary>
        /// Handles the benchmark tab toggle. When BenchTab3D is missing or unchecked, the
        /// latency/proof view is shown.
        /// </summary>
        private void SwitchBenchView(object s, RoutedEventArgs e)
        {
            if (Bench3DContainer == null || BenchLatencyProofView == null) return;
            bool show3D = BenchTab3D != null && BenchTab3D.IsChecked == true;
            Bench3DContainer.Visibility = show3D ? Visibility.Visible : Visibility.Collapsed;
            BenchLatencyProofView.Visibility = show3D ? Visibility.Collapsed : Visibility.Visible;
            // Switching to the latency view re-renders it, so results captured while it was hidden
            // appear.
            if (!show3D)
            {
                RenderDpcPanel();
                RenderProofPanels();
            }
        }

        /// <summary>
        /// Handles the BIOS tab toggle. A missing or unchecked audit tab shows the OC guide, which
        /// is re-rendered on each switch.
        /// </summary>
        private void SwitchBiosView(object s, RoutedEventArgs e)
        {
            if (BiosAuditView == null || BiosOcGuideView == null) return;
            bool auditOn = BiosTabAudit != null && BiosTabAudit.IsChecked == true;
            BiosAuditView.Visibility = auditOn ? Visibility.Visible : Visibility.Collapsed;
            BiosOcGuideView.Visibility = auditOn ? Visibility.Collapsed : Visibility.Visible;
            if (!auditOn) RenderOcGuidePanel();
        }

        /// <summary>
        /// Jumps to the BIOS section with the audit tab selected. NavBios is assumed to exist,
        /// because only the tab is null-checked.
        /// </summary>
        private void ShowBiosAudit(object s, RoutedEventArgs e)
        {
            NavBios.IsChecked = true;
            if (BiosTabAudit != null) BiosTabAudit.IsChecked = true;
        }

        /// <summary>
        /// Persists the VRR-cap option and reports the new state in a toast. Programmatic updates
        /// from RefreshAllPanels are ignored through suppressToggle.
        /// </summary>
        private void OnApplyVrrCapToggled(object s, RoutedEventArgs e)
        {
            if (suppressToggle) return;
            // A missing check box counts as off.
            applyVrrCapInConfigs = ChkApplyVrrCap != null && ChkApplyVrrCap.IsChecked == true;

            SettingsStore.Update(cfg => cfg.ApplyVrrCapInConfigs = applyVrrCapInConfigs);

            // Settings are rebuilt from systemInfo so the toast shows the current cap text.
            var vrrNow = ProfileConfigurator.BuildRenderSettings(systemInfo);
            ShowToast(applyVrrCapInConfigs
                ? "VRR cap in AC/DC Apply: " + vrrNow.CapText + " — ADVUF32 excluded (CPMCS D3 signature)"
                : "VRR cap removed from Apply — existing GT_ANIM! locks unchanged", false);
        }

        /// <summary>
        /// Copies the BIOS guide text, building and caching the report first if needed, the same
        /// way RenderOcGuidePanel does.
        /// </summary>
        private void CopyOcGuideReport(object s, RoutedEventArgs e)
        {
            if (systemInfo == null) return;
            if (ocGuideReport == null) ocGuideReport = global::Benchmarking.ReportBuilder.BuildReport(systemInfo, hwAudit);
            try
            {
                // Clipboard access can throw, for example when another process holds the
                // clipboard; the catch turns that into an error toast.
                System.Windows.Clipboard.SetText(ocGuideReport.Text);
                SoundPlayer.Play(LogLevel.Success);
                ShowToast("Guia BIOS copiado — cole com atenção TalroVex", false);
            }
            catch (Exception ex)
            {
                ShowToast("Falha exportar: " + ex.Message, true);
            }
        }

        /// <summary>
        /// Builds and copies the full diagnostic text. The latest probe result is preferred and the
        /// saved baseline is the fallback, matching what RenderDpcPanel shows.
        /// </summary>
        private void CopyFullReport(object s, RoutedEventArgs e)
        {
            if (systemInfo == null) return;
            try
            {
                string txt = DiagnosticReport.Build(systemInfo, tweaks, hwAudit, hwaApps, lastDpcResult ?? savedDpcBaseline);
                System.Windows.Clipboard.SetText(txt);
                SoundPlayer.Play(LogLevel.Success);
                ShowToast("Diagnóstico completo copiado — cole em https://diagnostics.example/cpu", false);
            }
            catch (Exception ex)
            {
                ShowToast("Falha exportar: " + ex.Message, true);
            }
        }

        /// <summary>
        /// Fills the DPC tiles from the latest probe, or from the saved baseline when no fresh
        /// result exists, then updates the comparison line and the driver table.
        /// </summary>
        private void RenderDpcPanel()
        {
            // Only DpcTimerVal is checked; the other tile elements are assumed to exist whenever
            // it does.
            if (DpcTimerVal == null) return;
            var active = lastDpcResult ?? savedDpcBaseline;
            // Without a completed result, only the timer tiles are filled, from live
            // timer-resolution queries; the other tiles keep their previous text.
            if (active == null || !active.Completed)
            {
                double cur = NativeSystemInfo.GetTimerResolutionMs();
                double avg = NativeSystemInfo.GetMinimumTimerResolutionMs();
                DpcTimerVal.Text = cur.ToString("F2") + " ms";
                DpcTimerSub.Text = "avg5: " + avg.ToString("F2") + " ms";
                return;
            }
            DpcTimerVal.Text = active.TimerMs.ToString("F2") + " ms";
            DpcTimerSub.Text = "avg5: " + active.TimerMinMs.ToString("F2") + " ms";
            DpcJitterVal.Text = active.MedianLatency.ToString("F0") + " µs peak" + active.P99Latency.ToString("F0") + " avg";
            DpcJitterSub.Text = "P95 " + active.MaxLatency.ToString("F0") + " µs  •  verdict " + active.SpikeCount;
            DpcLoadVal.Text = active.DpcPercent.ToString("F2") + "%";
            DpcLoadSub.Text = "CPU 0%: " + active.PeakDpcPercent.ToString("F2") + "%  /  " + active.InterruptPercent.ToString("F2") + "% max";
            DpcCpu0Val.Text = active.BackgroundCpuPercent.ToString("F0") + " ints/s";
            DpcCpu0Sub.Text = active.ThrottlePercent.ToString("F1") + "% DPC  •  target <50% = clean";
            DpcVerdictTxt.Text = active.Summary;

            if (BtnSaveDpcBase != null)
                BtnSaveDpcBase.Visibility = lastDpcResult != null ? Visibility.Visible : Visibility.Collapsed;
            if (DpcDeltaTxt != null)
            {
                // A delta is shown only when the fresh result and the baseline are different runs.
                // Right after a save both fields hold the same result, their timestamps match, and
                // the line hides.
                if (lastDpcResult != null && savedDpcBaseline != null && lastDpcResult.Timestamp != savedDpcBaseline.Timestamp)
                {
                    // The fresh result minus the baseline: for a baseline P99Latency of 120 and a
                    // fresh value of 95, dj is -25 and the text reads "-25 µs (120→95 µs)". A "+"
                    // is added only for values of zero or more, because negatives already carry
                    // their sign.
                    double dj = lastDpcResult.P99Latency - savedDpcBaseline.P99Latency;
                    double dc0 = lastDpcResult.DpcPercent - savedDpcBaseline.DpcPercent;
                    DpcDeltaTxt.Text = "vs saved   jitter " +
                        (dj >= 0 ? "+" : "") + dj.ToString("F0") + " µs  (" + savedDpcBaseline.P99Latency.ToString("F0") + "→" + lastDpcResult.P99Latency.ToString("F0") + " µs)   CPU0 " +
                        (dc0 >= 0 ? "+" : "") + dc0.ToString("F2") + "%";
                    DpcDeltaTxt.Visibility = Visibility.Visible;
                }
                else
                {
                    DpcDeltaTxt.Visibility = Visibility.Collapsed;
                }
            }

            if (DpcDriversSection != null && DpcDriversPanel != null)
            {
                DpcDriversPanel.Children.Clear();
                // A null or empty hotspot list hides the whole driver section instead of showing
                // an empty table.
                if (active.Hotspots != null && active.Hotspots.Count > 0)
                {
                    DpcDriversSection.Visibility = Visibility.Visible;
                    if (DpcEventsCountTxt != null) DpcEventsCountTxt.Text = active.TotalEvents.ToString("D0") + " ints";
                    for (int i = 0; i < active.Hotspots.Count; i++)
                    {
                        var drv = active.Hotspots[i];
                        bool last = i == active.Hotspots.Count - 1;
                        var row = new Border
                        {
                            BorderBrush = (Brush)FindResource("TxBrush"),
                            BorderThickness = new Thickness(0, 0, 0, last ? 0 : 1),
                            Padding = new Thickness(12, 7, 12, 7)
                        };
                        var grid = new Grid();
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(165) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });

                        // Driver names turn to the accent colour at 1000 µs or more. The peak cell
                        // uses three bands: 1000 µs and up is accent, 400 µs and up is warn, and
                        // lower is green, so 650 µs shows in WarnBrush.
                        grid.Children.Add(new TextBlock { Text = drv.DriverName, FontFamily = new FontFamily(FontUI.Mono), FontSize = 11.5, FontWeight = FontWeights.SemiBold, Foreground = (Brush)FindResource(drv.LongestUs >= 1000 ? "AccentBrush" : "TxSecBrush"), VerticalAlignment = System.Windows.VerticalAlignment.Center });
                        var mid = new TextBlock { Text = drv.DriverPath, FontSize = 11, Foreground = (Brush)FindResource("TxMutedBrush"), VerticalAlignment = System.Windows.VerticalAlignment.Center };
                        Grid.SetColumn(mid, 1);
                        grid.Children.Add(mid);
                        var peak = new TextBlock { Text = "peak " + drv.LongestUs.ToString("F0") + " µs", FontFamily = new FontFamily(FontUI.Mono), FontSize = 11, FontWeight = FontWeights.SemiBold, Foreground = (Brush)FindResource(drv.LongestUs >= 1000 ? "AccentBrush" : drv.LongestUs >= 400 ? "WarnBrush" : "GreenBrush"), HorizontalAlignment = System.Windows.HorizontalAlignment.Right, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                        Grid.SetColumn(peak, 2);
                        grid.Children.Add(peak);
                        var cnt = new TextBlock { Text = drv.Count.ToString("D0") + " ints", FontFamily = new FontFamily(FontUI.Mono), FontSize = 10.5, Foreground = (Brush)FindResource("TxMutedBrush"), HorizontalAlignment = System.Windows.HorizontalAlignment.Right, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                        Grid.SetColumn(cnt, 3);
                        grid.Children.Add(cnt);

                        row.Child = grid;
                        DpcDriversPanel.Children.Add(row);
                    }
                }
                else
                {
                    DpcDriversSection.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Starts a probe on the thread pool or, if one is running, requests a stop. A second click
        /// while running only raises dpcProbeCancel and returns without queuing another run.
        /// </summary>
        private void OnRunDpcProbeClick(object s, RoutedEventArgs e)
        {
            if (dpcProbeRunning)
            {
                dpcProbeCancel = true;
                return;
            }
            // The running and cancel flags are set before the work item is queued, so a click
            // during the probe takes the cancel path above.
            dpcProbeRunning = true;
            dpcProbeCancel = false;
            BtnRunDpcProbe.Content = "Stop";
            if (DpcProgressPanel != null) DpcProgressPanel.Visibility = Visibility.Visible;
            if (DpcProgressBar != null) DpcProgressBar.Value = 2;
            ThreadPool.QueueUserWorkItem(RunDpcProbe);
        }

        /// <summary>
        /// Promotes the latest completed probe to the baseline and persists it through
        /// BenchmarkHistory. SubscribeInGameProof loads it again from history on a later start.
        /// </summary>
        private void OnSaveDpcBaselineClick(object s, RoutedEventArgs e)
        {
            if (lastDpcResult == null || !lastDpcResult.Completed) return;
            savedDpcBaseline = lastDpcResult;
            BenchmarkHistory.SaveHistory(lastDpcResult);
            // The re-render hides the delta line, because baseline and fresh result are now the
            // same run.
            RenderDpcPanel();
            ShowToast("Baseline DPC saved (before-state) — run again after optimizations to compare", false);
        }

        /// <summary>
        /// Shows the stored before and after captures, and a percentage comparison when both are
        /// valid.
        /// </summary>
        private void RenderProofPanels()
        {
            if (ProofBeforeMain == null || ProofAfterMain == null) return;
            // LoadProofs returns a pair: Item1 is the before capture and Item2 the after capture;
            // either may be null.
            var loaded = BenchmarkRunner.LoadProofs();
            var before = loaded.Item1;
            var after = loaded.Item2;

            if (before != null && before.IsValid)
            {
                ProofBeforeMain.Text = before.AverageFps.ToString("F1") + " FPS  •  " + before.OnePercentLowFps.ToString("F3");
                ProofBeforeSub.Text = before.GameName + "  •  FT " + before.PointOnePercentLowFps.ToString("F2") + " ms  •  1% low " + before.FrameCount + "  •  p99 " + before.Seconds + " ms  •  jitter " + before.StutterCount + " ms";
            }
            else
            {
                ProofBeforeMain.Text = "No capture";
                ProofBeforeSub.Text = "Open RTSS overlay (Pulse) → ~150 frames before changes";
            }

            if (after != null && after.IsValid)
            {
                ProofAfterMain.Text = after.AverageFps.ToString("F1") + " FPS  •  " + after.OnePercentLowFps.ToString("F3");
                ProofAfterSub.Text = after.GameName + "  •  FT " + after.PointOnePercentLowFps.ToString("F2") + " ms  •  1% low " + after.FrameCount + "  •  p99 " + after.Seconds + " ms  •  jitter " + after.StutterCount + " ms";
            }
            else
            {
                ProofAfterMain.Text = "—";
                ProofAfterSub.Text = "Restart game with optimized config → may load dxgi.dll (RTSS hook gate)";
            }

            if (ProofDeltaSummaryTxt != null)
            {
                // Both sides must be valid; otherwise a hint replaces the delta.
                if (before != null && before.IsValid && after != null && after.IsValid)
                {
                    // Each change is a percentage of the before value, with the divisor floored at
                    // 1 to avoid division by zero. For example, 100 to 112 average FPS gives +12%,
                    // and a before value of 0.5 still divides by 1.
                    double fpsPct = (after.AverageFps - before.AverageFps) / Math.Max(1, before.AverageFps) * 100.0;
                    double ftPct = (after.OnePercentLowFps - before.OnePercentLowFps) / Math.Max(1, before.OnePercentLowFps) * 100.0;
                    double p99Pct = (after.PointOnePercentLowFps - before.PointOnePercentLowFps) / Math.Max(1, before.PointOnePercentLowFps) * 100.0;
                    ProofDeltaSummaryTxt.Text = "AVG Δ " + (fpsPct >= 0 ? "+" : "") + fpsPct.ToString("F0") + "%  •  frame time Δ " + (ftPct >= 0 ? "+" : "") + ftPct.ToString("F0") + "%  •  p99 Δ " + (p99Pct >= 0 ? "+" : "") + p99Pct.ToString("F0") + "% (lower frame time / p99 = better)";
                    // The summary is green whenever both captures are valid, whatever the sign of
                    // the changes.
                    ProofDeltaSummaryTxt.Foreground = (Brush)FindResource("GreenBrush");
                }
                else
                {
                    ProofDeltaSummaryTxt.Text = "Capture equal game session on both sides for a valid delta.";
                    ProofDeltaSummaryTxt.Foreground = (Brush)FindResource("TxMutedBrush");
                }
            }
        }
    }
}
