/*
 * Builds the WPF controls in code for the network diagnostic card, the low-process tweak section,
 * the bloatware list and the installed-app uninstaller list, and runs network tests and batch
 * network tweaks on thread-pool threads. Window fields carry the shared state: lastNetTest and
 * prevNetTest hold results, netTestRunning and isBusy block new jobs, tweaks is the catalog, and
 * unifiedUndoStack holds undo batches. ConfirmAndRunNetTest sets the running flag, redraws, and
 * hands a NetTestRunner to the pool. ConfirmAndApplyTweaks applies tweaks one at a time through
 * ZenithTweakCatalog.Control and sends UI work back through Dispatcher.Invoke. A failure reverts
 * the partial batch through FailedBatchSnapshot and PopLatestUnified, and a full success pushes an
 * entry that OnUndoUnifiedClick can later pop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Windows.Input;
using App.Data;
using Acceleration;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;

namespace Zenith
{
    public partial class MainWindow : Window
    {
        // Colours of the cards drawn here (D: dark, for backgrounds; L: light, for text and marks).
        private const string Tx0 = "#E8F0EA", Tx1 = "#D2DDD5", Tx2 = "#7E8C82", Strk2 = "#5A6A5A", PnlDark = "#0B120E", DxSep = "#1E2B23";
        private const string AccD = "#0F2A1C", AccL = "#00E87A", Amber = "#FFB347", AmberD = "#261D0F", AmberL = "#FFD9A0";
        /// <summary>
        /// CrimsonL uses WPF's eight-digit #AARRGGBB form, so its leading byte makes it partly
        /// transparent. The uninstaller list uses it for both the border and the background of
        /// selected rows.
        /// </summary>
        private const string CrimsonL = "#40FF3B2F", Navy = "#C8D4FF", NavyL = "#8FA8E8", NetPurpleBg = "#241B3D", NetPurpleFg = "#C9B6FF", NetAmberFg = "#FFB347";

        // ── Cards / controles comuns ──────────────────────────────────────────
        private Border BuildNetTestCard()
        {
            // Each call builds a new card from the current lastNetTest, prevNetTest,
            // netTestRunning and isBusy values and caches nothing, so a change to that state only
            // shows once the card is built again.
            var card = new Border
            {
                Background = CreateBrush(CardColors.Elev1),
                BorderBrush = CreateBrush(CardColors.Strk),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(12),
                Padding = new Thickness(18, 16, 18, 16),
                Margin = new Thickness(0, 0, 0, 14),
            };

            var stack = new StackPanel();
            string type, connection, mediaText;
            bool isWifi;
            // The adapter settings fill all four out values. type goes into the "Last run" line,
            // while connection and mediaText make up the header badge.
            NetTester.GetNetworkInfo(BenchmarkStore.Adapter, out type, out connection, out mediaText, out isWifi);
            // For example, connection "Ethernet" with mediaText "1 Gbps" gives "Ethernet · 1
            // Gbps". An empty mediaText leaves only the connection text, with no dangling
            // separator.
            string infoText = string.IsNullOrEmpty(mediaText) ? connection : connection + " · " + mediaText;

            var headerGrid = new Grid();
            // The star column takes all leftover width for the title and status text, and the Auto
            // column set below sizes itself to the action buttons placed there.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var headerInfo = new StackPanel();
            var headerTitle = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            headerTitle.Children.Add(new TextBlock
            {
                Text = "Network diagnostic and repair",
                FontSize = 15,
                FontWeight = FontWeights.Bold,
                Foreground = CreateBrush(Tx1),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            });
            // ToUpperInvariant keeps the badge casing the same whatever the user's culture is.
            headerTitle.Children.Add(CreateBadge(infoText.ToUpperInvariant(), AccD, Tx0, 10));
            // The grade badge appears only when a result exists and carries a non-empty grade. A
            // run that failed before grading shows no grade badge.
            if (lastNetTest != null && !string.IsNullOrEmpty(lastNetTest.Grade))
            {
                headerTitle.Children.Add(CreateBadge("COLOR · " + lastNetTest.Grade, NetPurpleBg, NetPurpleFg, 8));
            }
            headerInfo.Children.Add(headerTitle);
            // The running status comes first, then the last run's time in 24-hour day/month/year
            // form, then the never-run message.
            headerInfo.Children.Add(new TextBlock
            {
                Text = netTestRunning
                    ? netTestStatus
                    : lastNetTest != null
                        ? "Last run " + type + ": " + lastNetTest.Timestamp.ToString("dd/MM/yyyy HH:mm")
                        : "No network diagnostic was performed yet.",
                FontSize = 11.5,
                Foreground = CreateBrush(Tx2),
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 4, 14, 0),
            });
            headerGrid.Children.Add(headerInfo);

            var actions = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };

            // The batch button is offered only when no test is running and the last result
            // recommended at least one tweak.
            if (!netTestRunning && lastNetTest != null && lastNetTest.RecommendedTweaks.Count > 0)
            {
                // Only recommendations that HasMatchingTweak accepts are counted for the label.
                // With five recommended and three matching, the button reads with 3.
                int applicableCount = lastNetTest.RecommendedTweaks.Count(HasMatchingTweak);
                if (applicableCount > 0)
                {
                    var btnApplyCat = new Button
                    {
                        Content = $"{CardTexts.NetRecommendationsBatch}{applicableCount}{CardTexts.NetRecommendationsBatchSuffix}",
                        Style = (Style)FindResource("BtnReset"),
                        Padding = new Thickness(12, 7, 12, 7),
                        FontSize = 11.5,
                        Margin = new Thickness(0, 0, 8, 0),
                    };
                    // The handler gets its own copy of the names, so later changes to
                    // RecommendedTweaks do not change what this button sends.
                    var netRecs = new List<string>(lastNetTest.RecommendedTweaks);
                    btnApplyCat.Click += new ListClickHandler { Items = netRecs, Owner = this }.OnClick;
                    actions.Children.Add(btnApplyCat);
                }
            }

            var primary = new Button
            {
                Content = netTestRunning ? CardTexts.NetTestBusy : lastNetTest != null ? CardTexts.NetTestLatest : CardTexts.NetTestInitial,
                Style = (Style)FindResource("BtnPrimary"),
                Padding = new Thickness(14, 8, 14, 8),
                FontSize = 12,
                IsEnabled = !netTestRunning && !isBusy,
            };
            primary.Click += OnNetTestClicked;
            actions.Children.Add(primary);
            Grid.SetColumn(actions, 1);
            headerGrid.Children.Add(actions);
            stack.Children.Add(headerGrid);

            if (lastNetTest != null)
            {
                // A result with no error shows the metrics, timeline and notes. A result with an
                // error shows only its message.
                if (string.IsNullOrEmpty(lastNetTest.Error))
                {
                    var testRun = lastNetTest;
                    var previous = prevNetTest;
                    var metricGrid = new Grid { Margin = new Thickness(0, 14, 0, 0) };
                    // There are four equal columns, one per stat card, and the last argument of
                    // each metric call below runs 0 to 3 in step with them.
                    for (int i = 0; i < 4; i++)
                    {
                        metricGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    }
                    Func<string, string, string, string, int, Border> metric = CreateStatCard;
                    // Deltas are built only when an earlier run exists, and are otherwise empty.
                    // Latency, jitter and loss pass higherIsWorse true, while score passes false
                    // because a higher score is better.
                    string latencyDelta = previous != null ? FormatDelta(testRun.Latency - previous.Latency, "ms", true) : "";
                    string jitterDelta = previous != null ? FormatDelta(testRun.Jitter - previous.Jitter, "ms", true) : "";
                    string lossDelta = previous != null ? FormatDelta(testRun.LossPercent - previous.LossPercent, "%", true) : "";
                    string scoreDelta = previous != null ? FormatDelta(testRun.Score - previous.Score, "%", false) : "";
                    metricGrid.Children.Add(metric("LATENCY", testRun.Latency.ToString("0") + "ms", testRun.Title + (string.IsNullOrEmpty(testRun.ConnectionType) ? "" : " · " + testRun.ConnectionType), latencyDelta, 0));
                    // The subtitle flips at 35 ms. For example, 40 ms of jitter reads "Goal: <
                    // 35ms" and 20 ms reads "< 35ms stable".
                    metricGrid.Children.Add(metric("JITTER", testRun.Jitter.ToString("0") + "ms", testRun.Jitter >= 35 ? "Goal: < 35ms" : "< 35ms stable", jitterDelta, 1));
                    metricGrid.Children.Add(metric("PACKET LOSS", testRun.LossPercent.ToString("0") + "%", testRun.PacketsLost.ToString("0") + "/" + testRun.PacketsSent.ToString("0.0") + " packets", lossDelta, 2));
                    metricGrid.Children.Add(metric("RATING", "Color " + testRun.Grade, "+" + testRun.Score.ToString("0") + " · Quality " + testRun.Points.ToString("0.0") + " pts", scoreDelta, 3));
                    stack.Children.Add(metricGrid);

                    var btlStrip = new Border
                    {
                        Background = CreateBrush(PnlDark),
                        BorderBrush = CreateBrush(DxSep),
                        BorderThickness = new Thickness(1),
                        CornerRadius = new CornerRadius(8),
                        Padding = new Thickness(12, 8, 12, 8),
                        Margin = new Thickness(0, 10, 0, 0),
                    };
                    var btlWrap = new WrapPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
                    btlWrap.Children.Add(new TextBlock
                    {
                        Text = "Bottleneck timeline:",
                        FontSize = 10.5,
                        FontWeight = FontWeights.Bold,
                        Foreground = CreateBrush(NavyL),
                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                        Margin = new Thickness(0, 0, 10, 0),
                    });
                    // Each call appends one label. For example, ("LAN", "#2", 12.4) gives "LAN #2
                    // · 12ms", because "0" rounds to whole milliseconds.
                    Action<string, string, double> addDrop = (label, hop, drop) => btlWrap.Children.Add(new TextBlock
                    {
                        Text = label + " " + hop + " · " + drop.ToString("0") + "ms",
                        FontSize = 10.5,
                        Foreground = CreateBrush(Tx2),
                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                        Margin = new Thickness(0, 0, 10, 0),
                    });

                    // The three hop latencies are listed in order, from the first hop outward.
                    addDrop("Connection", "#1", testRun.FirstHopLatency);
                    addDrop("LAN", "#2", testRun.SecondHopLatency);
                    addDrop("ISP", "#3", testRun.ThirdHopLatency);
                    btlStrip.Child = btlWrap;
                    stack.Children.Add(btlStrip);

                    var notesCard = new Border
                    {
                        Background = CreateBrush(PnlDark),
                        BorderBrush = CreateBrush(DxSep),
                        BorderThickness = new Thickness(1),
                        CornerRadius = new CornerRadius(9),
                        Padding = new Thickness(13, 10, 13, 10),
                        Margin = new Thickness(0, 10, 0, 0),
                    };
                    var notesStack = new StackPanel();
                    notesStack.Children.Add(new TextBlock
                    {
                        Text = testRun.Verdict,
                        FontSize = 12.5,
                        FontWeight = FontWeights.Bold,
                        Foreground = CreateBrush(Tx1),
                    });
                    notesStack.Children.Add(new TextBlock
                    {
                        Text = testRun.Advice,
                        FontSize = 11.5,
                        Foreground = CreateBrush(Tx1),
                        TextWrapping = TextWrapping.Wrap,
                        Margin = new Thickness(0, 3, 0, 0),
                    });
                    // At most four findings are listed, so a long findings list cannot stretch the
                    // card.
                    foreach (string note in testRun.Findings.Take(4))
                    {
                        notesStack.Children.Add(new TextBlock
                        {
                            Text = "• " + note,
                            FontSize = 11,
                            Foreground = CreateBrush(Tx0),
                            TextWrapping = TextWrapping.Wrap,
                            Margin = new Thickness(4, 3, 0, 0),
                        });
                    }
                    notesCard.Child = notesStack;
                    stack.Children.Add(notesCard);
                }
                else if (!string.IsNullOrEmpty(lastNetTest.Error))
                {
                    // Only the error text is shown here, in the amber foreground, with no metric
                    // grid.
                    stack.Children.Add(new TextBlock
                    {
                        Text = lastNetTest.Error,
                        FontSize = 11.5,
                        Foreground = CreateBrush(NetAmberFg),
                        Margin = new Thickness(0, 10, 0, 0),
                        TextWrapping = TextWrapping.Wrap,
                    });
                }
            }

            card.Child = stack;
            return card;
        }

        private static string FormatDelta(double value, string unit, bool higherIsWorse)
        {
            // Any change smaller than 0.2 in either direction counts as no change.
            if (Math.Abs(value) < 0.2) return "No material change";
            // Negative numbers already format with their own minus sign, so only positive values
            // get a "+" added.
            string sign = value > 0 ? "+" : "";
            // For example, latency going from 30 to 24.6 gives -5.4 with higherIsWorse true, which
            // reads "Improved -5ms vs previous run". A score rise of 3 with higherIsWorse false
            // reads "Improved +3% vs previous run".
            bool worse = higherIsWorse ? value > 0 : value < 0;
            return (worse ? "Worse " : "Improved ") + sign + value.ToString("0") + unit + " vs previous run";
        }

        private void ConfirmAndRunNetTest()
        {
            // The method returns silently while a test or another busy job runs, so two tests
            // never overlap from this path.
            if (netTestRunning || isBusy) { return; }
            var answer = MessageBox.Show(CardTexts.NetTestConfirmation, CardTexts.NetTestTitle, MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (answer != MessageBoxResult.Yes) { return; }
            // The flag and status are set before RebuildTweaksList, so the redrawn card already
            // shows the busy text and a disabled start button.
            netTestRunning = true;
            netTestStatus = CardTexts.NetTestProbingTargets;
            RebuildTweaksList();
            // The runner gets a copy of the tweak list, so a later reassignment or change of
            // tweaks on the UI thread does not alter the list the worker reads.
            ThreadPool.QueueUserWorkItem(new NetTestRunner { Config = BenchmarkStore.Adapter, NetTestTweaks = new List<ComponentStatus>(tweaks), Owner = this }.RunNetTest);
        }

        // Aplica uma lista de tweaks de rede em lote
        private void ConfirmAndApplyTweaks(System.Collections.Generic.List<string> names)
        {
            // Nothing happens while another job or a test runs, or when the name list is null or
            // empty.
            if (isBusy || netTestRunning) { return; }
            if (names == null || names.Count == 0) { return; }
            var applier = new TweakApplier { Owner = this, TweakNames = names };
            // A catalog tweak is kept only if it is a network tweak and the applier, built from
            // the given names, reports it enabled. The confirmation count and the work list both
            // come from this filtered set.
            var validTweaks = tweaks.Where(t => AppPolicy.IsNetTweak(t) && applier.IsNamedTweakEnabled(t)).ToList();
            if (validTweaks.Count == 0) { ShowToast(CardTexts.NetNoValidTweaksForConfiguration, false); return; }
            var answer = MessageBox.Show(CardTexts.NetTweaksConfirmation.Replace("{n}", validTweaks.Count.ToString()),
                CardTexts.NetTestTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (answer != MessageBoxResult.Yes) { return; }
            // isBusy is set here and cleared only in the final Dispatcher callback. Until then,
            // both entry points and the undo button refuse to start.
            isBusy = true;
            LoadingOverlay.Visibility = System.Windows.Visibility.Visible;
            LoadingSubText.Text = CardTexts.NetApplyingBatch.Replace("{n}", validTweaks.Count.ToString());
            // The worker loops over its own copy instead of the list built on the UI thread.
            var snapshot = validTweaks.ToList();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                PendingUnifiedUndoSnapshot = null;
                var batchSnapshot = new List<UnifiedChangeSnapshot>();
                var realizedSnapshot = new List<UnifiedChangeSnapshot>();
                int done = 0, failed = 0;
                // Tweaks are applied one after another, and the loop stops at the first failure,
                // so the tweaks after it are never tried.
                for (int i = 0; i < snapshot.Count; i++)
                {
                    var t = snapshot[i];
                    bool ok = false;
                    try
                    {
                        var result = ZenithTweakCatalog.Control(t.Name, TweakAction.Apply);
                        ok = result.Success;
                        // Undo data is collected before the success check, so the revert also
                        // covers whatever the failing call returned.
                        if (result.UndoSnapshot != null) batchSnapshot.AddRange(result.UndoSnapshot);
                        if (result.RealizedSnapshot != null) realizedSnapshot.AddRange(result.RealizedSnapshot);
                    }
                    catch { ok = false; }
                    if (ok) { done++; }
                    else
                    {
                        failed++;
                        // The partial undo list is copied into FailedBatchSnapshot first, so
                        // PopLatestUnified reverts this batch instead of popping an older entry
                        // off the undo stack.
                        FailedBatchSnapshot = new List<UnifiedChangeSnapshot>(batchSnapshot);
                        // Dispatcher.Invoke blocks the worker until the UI thread has logged,
                        // reverted and cleared both lists. The cleared lists then keep the final
                        // step from pushing an undo entry.
                        Dispatcher.Invoke(delegate
                        {
                            AddLog("!", $"REVERT: {string.Join(", ", batchSnapshot.Select(snapshotItem => snapshotItem.Key + "→" + snapshotItem.OriginalStateDescription))}");
                            PopLatestUnified();
                            batchSnapshot.Clear();
                            realizedSnapshot.Clear();
                            AddLog("!", CardTexts.NetTweakBatchFailed + t.Name + ".");
                        });
                        break;
                    }
                    int idx = i + 1;
                    // Progress text fills {i}, {n} and {nm}. For example, the second of five
                    // tweaks shows i=2 and n=5 with that tweak's name.
                    Dispatcher.Invoke(delegate
                    {
                        LoadingSubText.Text = CardTexts.NetApplyingTweak.Replace("{i}", idx.ToString()).Replace("{n}", snapshot.Count.ToString()).Replace("{nm}", t.Name);
                    });
                }
                Dispatcher.Invoke(delegate
                {
                    // After a failure both lists are empty, so an undo entry and a history record
                    // are written only when the whole batch succeeded and recorded changes.
                    if (batchSnapshot.Count > 0)
                    {
                        PendingUnifiedUndoSnapshot = null;
                        ActivityHistory.Add(new ActivityEntry(CardTexts.Networking, ActivityStatus.Success, CardTexts.NetRecommendationsApplied));
                        ActivityHistory.Save();
                        PushUndoEntry(unifiedUndoStack,
                            CardTexts.NetApplied.Replace("{n}", done.ToString()),
                            "net-apply_recommended",
                            batchSnapshot, null, realizedSnapshot);
                    }
                    // For example, five tweaks that fail on the third give done=2 and failed=1,
                    // which selects the partial message.
                    AddLog("i", failed == 0
                        ? CardTexts.NetApplied.Replace("{n}", done.ToString())
                        : CardTexts.NetAppliedPartial.Replace("{done}", done.ToString()).Replace("{fail}", failed.ToString()));
                    isBusy = false;
                    // The catalog is rebuilt and redrawn only when a test result exists. The
                    // overlay is hidden afterwards either way.
                    if (lastNetTest != null) { tweaks = ZenithTweakCatalog.BuildDefaultCatalog(); RebuildTweaksList(); }
                    LoadingOverlay.Visibility = System.Windows.Visibility.Collapsed;
                });
                // This runs on the worker after the final Invoke returns. It reports the applied
                // count on full success and 0 after any failure.
                applier.AppliedCount = failed == 0 ? done : 0;
                applier.ApplyTweaks(null);
            });
        }

        // ── Low Processes & Services ───────────────────────────

        private void PopulateLessProcsPanel()
        {
            // The panel may be null, in which case nothing is built.
            if (LessProcsTweaksPanel == null) { return; }
            LessProcsTweaksPanel.Children.Clear();
            // Only background-service tweaks that are not yet ready are listed, with the highest
            // Risk values first.
            var ppTweaks = tweaks
                .Where(t => !t.IsReady && AppPolicy.IsBackgroundServicesTweak(t.Name))
                .OrderByDescending(t => t.Risk)
                .ToList();
            // With no such tweaks the panel stays empty, with no section heading.
            if (ppTweaks.Count == 0) { return; }
            RenderTweakSection(LessProcsTweaksPanel, CardTexts.LowProcessesTweak, ppTweaks);
        }
        private void PopulateBloatList()
        {
            BloatListPanel.Children.Clear();
            // An empty list updates the summary, disables the remove button and shows a
            // placeholder line instead of rows.
            if (bloatItems.Count == 0)
            {
                BloatSummaryTxt.Text = CardTexts.NoPendingApps;
                BtnRemoveBloat.IsEnabled = false;
                BloatListPanel.Children.Add(new TextBlock
                {
                    Text = CardTexts.QuickNoAppxChecked,
                    FontSize = 12, Foreground = CreateBrush(Tx2),
                    Margin = new Thickness(16, 12, 16, 12),
                });
                return;
            }
            BloatSummaryTxt.Text = CardTexts.AppsAvailableForRemoval.Replace("{0}", bloatItems.Count.ToString());
            BtnRemoveBloat.IsEnabled = true;

            for (int i = 0; i < bloatItems.Count; i++)
            {
                var item = bloatItems[i];
                // The last row gets no bottom border, so only the gaps between rows show a
                // separator line.
                bool isLast = i == bloatItems.Count - 1;
                var border = new Border
                {
                    Background = System.Windows.Media.Brushes.Transparent,
                    BorderBrush = CreateBrush(Strk2),
                    BorderThickness = new Thickness(0, 0, 0, isLast ? 0 : 1),
                    Padding = new Thickness(16, 10, 16, 10),
                };

                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var left = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                };
                // Items whose Kind equals the Bloatware text get the amber badge, and every other
                // kind gets the accent pair.
                var bloatBadgeBg = item.Kind == CardTexts.Bloatware ? AmberD : AccD;
                var bloatBadgeFg = item.Kind == CardTexts.Bloatware ? Amber : AccL;
                left.Children.Add(CreateBadge(item.Kind, bloatBadgeBg, bloatBadgeFg, 0));
                left.Children.Add(new TextBlock
                {
                    Text = item.Name,
                    FontSize = 12.5, FontWeight = FontWeights.SemiBold,
                    Foreground = CreateBrush(Tx0),
                    Margin = new Thickness(9, 0, 0, 0),
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                });
                left.Children.Add(new TextBlock
                {
                    Text = CardTexts.LabelPackage + item.PackageName,
                    FontSize = 11,
                    Foreground = CreateBrush(Strk2),
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                });

                var itemCheck = new CheckBox
                {
                    Style = (Style)FindResource("Check"),
                    IsChecked = item.IsEnabled,
                };
                // The handler object keeps the item and its checkbox together, so a click updates
                // the right entry.
                itemCheck.Click += new BloatItemRow { Item = item, Toggle = itemCheck }.OnToggleChanged;
                Grid.SetColumn(itemCheck, 1);

                grid.Children.Add(left);
                grid.Children.Add(itemCheck);
                border.Child = grid;
                BloatListPanel.Children.Add(border);
            }
        }
        // ─────────────────────── App Uninstaller ───────────────

        private List<ReportInfo> GetFilteredApps()
        {
            // The search text is trimmed and null-safe, and a missing box or null text counts as
            // no search.
            var query = TxtAppSearch != null && TxtAppSearch.Text != null ? TxtAppSearch.Text.Trim() : "";
            IEnumerable<ReportInfo> items = installedApps;
            if (!string.IsNullOrEmpty(query))
            {
                items = items.Where(new AppSearchFilter { SearchText = query }.MatchesSearch);
            }
            bool sortByName = SortAppsName != null && SortAppsName.IsChecked == true;
            // RemovalRating is compared as text first. For the values "High" and "Medium" that the
            // row code checks, High sorts before Medium. Inside a rating, apps are sorted by name
            // or by size from largest to smallest, with name breaking ties, depending on the sort
            // toggle.
            return sortByName
                ? items.OrderBy(a => a.RemovalRating).ThenBy(a => a.Name, StringComparer.OrdinalIgnoreCase).ToList()
                : items.OrderBy(a => a.RemovalRating).ThenByDescending(a => a.SizeBytes).ThenBy(a => a.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        private void UpdateDeepUninstallButton()
        {
            if (BtnDeepUninstall == null) { return; }
            // The selection count and size cover all installed apps, not just those the current
            // search shows.
            var identified = installedApps.Where(a => a.IsSelected).ToList();
            long identifiedSize = identified.Sum(a => a.SizeBytes);
            // The size suffix is left off when the selected apps report no size.
            string identifiedSizeText = identifiedSize > 0
                ? " · ~" + StartupScanner.FormatBytes(identifiedSize)
                : "";
            BtnDeepUninstall.Content = CardTexts.AppPipelineCount.Replace("{0}", identified.Count.ToString()) + identifiedSizeText;
            // The button is enabled only when no uninstall or other job runs and at least one app
            // is selected.
            BtnDeepUninstall.IsEnabled = !appUninstallBusy && !isBusy && identified.Count > 0;
        }

        private void PopulateInstalledApps()
        {
            if (InstalledAppsPanel == null) { return; }
            InstalledAppsPanel.Children.Clear();
            var filtered = GetFilteredApps();
            // The summary counts come from the full list, while rows are drawn only for the
            // filtered list.
            int identified = installedApps.Count(a => a.IsSelected);
            int review = installedApps.Count(a => a.NeedsManualReview);
            if (AppUninstallerSummaryTxt != null)
            {
                AppUninstallerSummaryTxt.Text = installedApps.Count == 0
                    ? CardTexts.AppNoListLoaded
                    : CardTexts.AppPipelineIdentified.Replace("{0}", identified.ToString()).Replace("{1}", review.ToString());
            }
            UpdateDeepUninstallButton();
            // The placeholder tells apart a list that was never loaded from a search that matched
            // nothing.
            if (filtered.Count == 0)
            {
                InstalledAppsPanel.Children.Add(new TextBlock
                {
                    Text = installedApps.Count == 0
                        ? "Nenhum app instalado carregado. Use Recarregar."
                        : "Nenhum resultado para a busca atual.",
                    FontSize = 12,
                    Foreground = CreateBrush(Strk2),
                    Margin = new Thickness(8, 10, 8, 10),
                });
                return;
            }
            foreach (var app in filtered)
            {
                var item = app;
                // Selection wins over manual review for the border colour, and review wins over
                // the default stroke.
                var rowBorderBrush    = item.IsSelected ? CreateBrush(CrimsonL) : item.NeedsManualReview ? CreateBrush(Amber) : CreateBrush(Strk2);
                var rowBackgroundBrush = item.IsSelected ? CreateBrush(CrimsonL) : CreateBrush(CardColors.Elev1);
                var rowBorder = new Border
                {
                    Background = rowBackgroundBrush,
                    BorderBrush = rowBorderBrush,
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(8),
                    Padding = new Thickness(12, 9, 12, 9),
                    Margin = new Thickness(0, 0, 0, 6),
                    Cursor = item.NeedsManualReview ? Cursors.Arrow : Cursors.Hand,
                };
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                var left = new StackPanel { Margin = new Thickness(0, 0, 14, 0) };
                var top = new WrapPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
                // A review flag overrides the rating colours. Any rating other than High or Medium
                // falls through to the accent pair.
                var badgeBg = item.NeedsManualReview ? Amber : item.RemovalRating == "High" ? CrimsonL : item.RemovalRating == "Medium" ? AmberD : AccD;
                var badgeFg = item.NeedsManualReview ? AmberL : item.RemovalRating == "High" ? Navy : item.RemovalRating == "Medium" ? AmberL : AccL;
                top.Children.Add(CreateBadge(item.RemovalRating, badgeBg, badgeFg, 0));
                top.Children.Add(new TextBlock
                {
                    Text = item.Name,
                    FontSize = 13,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = (item.NeedsManualReview ? CreateBrush(Tx2) : CreateBrush(Tx0)),
                    Margin = new Thickness(8, 0, 0, 0),
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                });
                if (!string.IsNullOrEmpty(item.Publisher))
                {
                    top.Children.Add(new TextBlock
                    {
                        Text = CardTexts.AppPublisherDot + item.Publisher,
                        FontSize = 10.5,
                        Foreground = CreateBrush(Strk2),
                        Margin = new Thickness(7, 0, 0, 0),
                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    });
                }
                left.Children.Add(top);
                var metaParts = new List<string>();
                if (!string.IsNullOrEmpty(item.Version)) { metaParts.Add(item.Version); }
                // A location label takes the place of the uninstaller note, so a row shows at most
                // one of the two.
                if (!string.IsNullOrEmpty(item.LocationLabel)) { metaParts.Add(item.LocationLabel); }
                else if (item.HasUninstaller) { metaParts.Add(CardTexts.AppVendorUninstallerAvailable); }
                if (item.NeedsManualReview) { metaParts.Add(CardTexts.AppManualReviewNoAction); }
                left.Children.Add(new TextBlock
                {
                    Text = string.Join(" · ", metaParts),
                    FontSize = 11,
                    Foreground = CreateBrush(Tx2),
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    Margin = new Thickness(0, 3, 0, 0),
                });
                var rightStack = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                };
                if (item.SizeBytes > 0)
                {
                    rightStack.Children.Add(new TextBlock
                    {
                        Text = StartupScanner.FormatBytes(item.SizeBytes),
                        FontSize = 11.5,
                        FontWeight = FontWeights.SemiBold,
                        Foreground = CreateBrush(Tx1),
                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                        Margin = new Thickness(0, 0, 12, 0),
                    });
                }
                // Review rows get a badge instead of a checkbox and no click handlers, so they
                // cannot be selected from this list.
                if (item.NeedsManualReview)
                {
                    rightStack.Children.Add(CreateBadge(CardTexts.ReviewBadge, AmberL, Strk2, 0));
                }
                else
                {
                    var itemCheck = new CheckBox
                    {
                        Style = (Style)FindResource("Check"),
                        IsChecked = item.IsSelected,
                        IsEnabled = !appUninstallBusy,
                    };
                    var styler = new AppRowStyler { App = item, Row = rowBorder, Owner = this };
                    // The checkbox click and a left click anywhere on the row both go to the same
                    // handler, which is given styler.ApplyRowStyle as its Changed callback.
                    var checkHandler = new AppCheckBoxHandler { Styler = styler, Toggle = itemCheck, Changed = styler.ApplyRowStyle };
                    itemCheck.Click += checkHandler.OnCheckChanged;
                    rowBorder.MouseLeftButtonDown += checkHandler.OnRowMouseDown;
                    rightStack.Children.Add(itemCheck);
                }
                Grid.SetColumn(rightStack, 1);
                grid.Children.Add(left);
                grid.Children.Add(rightStack);
                rowBorder.Child = grid;
                InstalledAppsPanel.Children.Add(rowBorder);
            }
        }

        // ── Undo of the last batch of network recommendations ─────────────

        private readonly Stack<Tuple<string, string, List<UnifiedChangeSnapshot>>> unifiedUndoStack = new Stack<Tuple<string, string, List<UnifiedChangeSnapshot>>>();
        /// <summary>
        /// FailedBatchSnapshot holds the changes of a batch that stopped partway. PopLatestUnified
        /// reverts it first and then sets it back to null.
        /// </summary>
        private List<UnifiedChangeSnapshot> PendingUnifiedUndoSnapshot, FailedBatchSnapshot;

        private void AddLog(string level, string text)
        {
            // Level "!" adds the "Warning: " prefix, and any other level writes the text as it is.
            Logger.Write((level == "!" ? "Warning: " : "") + text);
        }

        private void PushUndoEntry(Stack<Tuple<string, string, List<UnifiedChangeSnapshot>>> stack, string label, string id, List<UnifiedChangeSnapshot> changes, object extra, List<UnifiedChangeSnapshot> realized)
        {
            // The stack keeps its own copy of the changes, so clearing the caller's list later
            // does not empty the entry. The realized list is used only for the count in the log
            // line.
            stack.Push(Tuple.Create(label, id, new List<UnifiedChangeSnapshot>(changes)));
            AddLog("i", "Undo kept for " + realized.Count + " tweaks (" + id + ")");
            UpdateUnifiedUndoBar();
        }

        // Puts back the changes of a batch that failed half way, or else the last batch kept for undo.
        private void PopLatestUnified()
        {
            List<UnifiedChangeSnapshot> changes = FailedBatchSnapshot;
            FailedBatchSnapshot = null;
            // The undo stack is popped only when no failed batch is waiting.
            if (changes == null && unifiedUndoStack.Count > 0) changes = unifiedUndoStack.Pop().Item3;
            ZenithTweakCatalog.Undo(changes);
            UpdateUnifiedUndoBar();
        }

        private void UpdateUnifiedUndoBar()
        {
            if (BtnUndoUnified == null) return;
            // The button is hidden when there is nothing to undo, and otherwise names the top
            // entry's label.
            BtnUndoUnified.Visibility = unifiedUndoStack.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            if (unifiedUndoStack.Count > 0) BtnUndoUnified.Content = "Undo: " + unifiedUndoStack.Peek().Item1;
        }

        private void OnUndoUnifiedClick(object sender, RoutedEventArgs e)
        {
            // The click is ignored while a job runs or when nothing is stacked.
            if (isBusy || unifiedUndoStack.Count == 0) return;
            // The label is read before the pop, because the pop removes the entry that holds it.
            string label = unifiedUndoStack.Peek().Item1;
            PopLatestUnified();
            tweaks = ZenithTweakCatalog.BuildDefaultCatalog();
            // After an undo the catalog is rebuilt and, if a test has run before and none is
            // running, the test runs again so the card matches the reverted settings.
            if (lastNetTest != null && !netTestRunning) { netTestRunning = true; netTestStatus = CardTexts.NetTestProbingTargets; ThreadPool.QueueUserWorkItem(new NetTestRunner { Config = BenchmarkStore.Adapter, NetTestTweaks = new List<ComponentStatus>(tweaks), Owner = this }.RunNetTest); }
            RebuildTweaksList();
            AddLog("i", "Undone: " + label);
            ShowToast("Undone: " + label, false);
        }

        // Keeps every network test in nettest.log in the data folder: time, target, latency, jitter, loss, grade, or why it failed.
        private void SaveNetSnapshot(TuningSnapshot r)
        {
            // Each test appends one tab-separated line, with the time in round-trip "o" format. A
            // successful run leaves the last error field empty.
            try { System.IO.File.AppendAllText(StorageLocation.ResolvePath("nettest.log"), string.Join("\t", r.Timestamp.ToString("o"), r.Host, r.Latency.ToString("0"), r.Jitter.ToString("0.0"), r.LossPercent.ToString("0"), r.Grade, r.Error) + Environment.NewLine); }
            catch (Exception ex) { Logger.Write("Network test not saved: " + ex.Message); }
        }

        private void RenderTweakSection(StackPanel panel, string title, List<ComponentStatus> items)
        {
            panel.Children.Add(new TextBlock { Text = title, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = CreateBrush(Tx2), Margin = new Thickness(16, 12, 16, 6) });
            // Only the final item is flagged as last, so BuildSettingRow can treat it differently
            // from the rows above it.
            for (int i = 0; i < items.Count; i++) panel.Children.Add(BuildSettingRow(items[i], i == items.Count - 1));
        }
    }
}
