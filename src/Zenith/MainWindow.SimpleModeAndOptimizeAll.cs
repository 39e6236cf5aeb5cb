/*
 * Drives the simple mode of the tweaks page: it turns the window's shared state (tweaks, hwaApps,
 * bloatItems, lastStutterScan, proGameConfigs, systemInfo, isBusy) into counts, button states and
 * rebuilt cards, and it starts tweak jobs. Each filter predicate is wrapped in a delegate the
 * first time it is needed and kept in a field, so later refreshes and clicks reuse it. Long jobs
 * (optimize all and the category batches) set isBusy on the UI thread and then hand a job object
 * to the thread pool. Game config optimizing runs synchronously instead and calls
 * RefreshTweakCounts itself once the profiles are reloaded. The remaining handlers switch between
 * simple and advanced views and expand or collapse option panels.
 */
using App.Data;
using Acceleration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Zenith
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Recomputes every simple-mode summary and rebuilds the stutter and game panels from
		/// scratch. It does nothing until SimpleFpsCountTxt and systemInfo exist, so calls made
		/// before the window is loaded or before system info is gathered are ignored. Buttons read
		/// isBusy only here, so their enabled state is correct only after a refresh that follows a
		/// change to isBusy.
		/// </summary>
		private void RefreshTweakCounts()
		{
			if (SimpleFpsCountTxt == null || systemInfo == null)
			{
				return;
			}
			if (shownFpsTweakFilter == null)
			{
				shownFpsTweakFilter = new Func<ComponentStatus, bool>(IsShownFpsTweak);
			}
			// Pending is the shown count minus the ready count. For example, 12 shown FPS tweaks
			// with 9 ready gives fpsPending 3. The label is then built from 9 and 12, and the
			// button text includes 3.
			List<ComponentStatus> fpsTweaks = tweaks.Where(shownFpsTweakFilter).ToList();
			if (readyTweakFilter == null)
			{
				readyTweakFilter = new Func<ComponentStatus, bool>(IsReadyTweak);
			}
			int fpsApplied = fpsTweaks.Count(readyTweakFilter);
			int fpsPending = fpsTweaks.Count - fpsApplied;
			// Both the text and the colour switch on fpsPending being zero, so the "all done" and
			// "partly done" looks always change together.
			SimpleFpsCountTxt.Text = ((fpsPending == 0) ? (Resources2.Strings.aO() + fpsTweaks.Count + Resources2.Strings.aX()) : (fpsApplied + Resources2.Strings.aw() + fpsTweaks.Count + Resources2.Strings.aX()));
			SimpleFpsCountTxt.Foreground = CreateBrush((fpsPending == 0) ? Resources2.Strings.ag() : Resources2.Strings.ai());
			if (BtnSimpleFps != null)
			{
				BtnSimpleFps.Content = ((fpsPending == 0) ? Resources2.Strings.ay() : (Resources2.Strings.ax() + fpsPending + Resources2.Strings.aY()));
				// FindResource throws if the style key is missing from the resource lookup, so
				// both style keys used here must exist.
				BtnSimpleFps.Style = (Style)FindResource((fpsPending == 0) ? Resources2.Strings.az() : Resources2.Strings.aZ());
				BtnSimpleFps.IsEnabled = !isBusy;
			}
			if (shownInputLagTweakFilter == null)
			{
				shownInputLagTweakFilter = new Func<ComponentStatus, bool>(IsShownInputLagTweak);
			}
			List<ComponentStatus> lagTweaks = tweaks.Where(shownInputLagTweakFilter).ToList();
			if (readyStatusFilter == null)
			{
				readyStatusFilter = new Func<ComponentStatus, bool>(IsReadyStatus);
			}
			// Input-lag readiness is judged by IsReadyStatus, not by the IsReadyTweak predicate
			// used for the FPS group.
			int lagApplied = lagTweaks.Count(readyStatusFilter);
			int lagPending = lagTweaks.Count - lagApplied;
			SimpleLagCountTxt.Text = ((lagPending == 0) ? (Resources2.Strings.aO() + lagTweaks.Count + Resources2.Strings.aX()) : (lagApplied + Resources2.Strings.aw() + lagTweaks.Count + Resources2.Strings.aX()));
			SimpleLagCountTxt.Foreground = CreateBrush((lagPending == 0) ? Resources2.Strings.ag() : Resources2.Strings.ai());
			if (BtnSimpleLag != null)
			{
				BtnSimpleLag.Content = ((lagPending == 0) ? Resources2.Strings.ay() : (Resources2.Strings.ax() + lagPending + Resources2.Strings.aY()));
				BtnSimpleLag.Style = (Style)FindResource((lagPending == 0) ? Resources2.Strings.az() : Resources2.Strings.aZ());
				BtnSimpleLag.IsEnabled = !isBusy;
			}
			if (shownWindowsTweakFilter == null)
			{
				shownWindowsTweakFilter = new Func<ComponentStatus, bool>(IsShownWindowsTweak);
			}
			List<ComponentStatus> windowsTweaks = tweaks.Where(shownWindowsTweakFilter).ToList();
			if (notReadyFilter == null)
			{
				notReadyFilter = new Func<ComponentStatus, bool>(IsNotReady);
			}
			// The Windows group counts not-ready items directly rather than subtracting ready ones
			// from a total.
			int windowsPending = windowsTweaks.Count(notReadyFilter);
			if (checkedBloatFilter == null)
			{
				checkedBloatFilter = new Func<ConfigEntry, bool>(IsBloatEntryChecked);
			}
			// A null bloatItems or hwaApps list counts as zero instead of throwing.
			int bloatChecked = bloatItems?.Count(checkedBloatFilter) ?? 0;
			if (hwaAppPendingFilter == null)
			{
				hwaAppPendingFilter = new Func<AccelerationTarget, bool>(IsHwaAppPending);
			}
			int hwaPending = hwaApps?.Count(hwaAppPendingFilter) ?? 0;
			// The clean count adds three separate sources. For example, 2 pending Windows tweaks,
			// 3 checked bloat entries and 1 pending HWA app give 6.
			int cleanCount = windowsPending + bloatChecked + hwaPending;
			SimpleCleanCountTxt.Text = ((cleanCount == 0) ? Resources2.Strings.Ba() : (cleanCount + Resources2.Strings.BA()));
			SimpleCleanCountTxt.Foreground = CreateBrush((cleanCount == 0) ? Resources2.Strings.ag() : Resources2.Strings.ai());
			if (BtnSimpleClean != null)
			{
				BtnSimpleClean.Content = ((cleanCount == 0) ? Resources2.Strings.Bb() : Resources2.Strings.BB());
				BtnSimpleClean.Style = (Style)FindResource((cleanCount == 0) ? Resources2.Strings.az() : Resources2.Strings.aZ());
				BtnSimpleClean.IsEnabled = !isBusy;
			}
			if (detectedVisibleFilter == null)
			{
				detectedVisibleFilter = new Func<ComponentStatus, bool>(IsDetectedAndVisible);
			}
			// The overall line covers all tweaks, not only the three groups above. Its shown and
			// applied counts use their own visibility predicates.
			int shownCount = tweaks.Count(detectedVisibleFilter);
			if (visibleReadyFilter == null)
			{
				visibleReadyFilter = new Func<ComponentStatus, bool>(IsVisibleAndReady);
			}
			int appliedCount = tweaks.Count(visibleReadyFilter);
			if (SimpleOverallSubTxt != null)
			{
				SimpleOverallSubTxt.Text = appliedCount + Resources2.Strings.aw() + shownCount + Resources2.Strings.BC() + systemInfo.HardwareProfileTag + Resources2.Strings.Bc();
			}
			if (BtnSimpleApplyAll != null)
			{
				// HWA apps are added on top of the tweak gap. For example, 20 shown, 17 applied
				// and 2 pending apps give 5, so the button stays visible. At 0 or below it
				// collapses.
				int pendingCount = shownCount - appliedCount + hwaPending;
				BtnSimpleApplyAll.Visibility = ((pendingCount > 0) ? Visibility.Visible : Visibility.Collapsed);
				BtnSimpleApplyAll.IsEnabled = !isBusy;
			}
			if (BtnSimpleStutterScan != null)
			{
				// There are three label states: scanning in progress, a previous result exists, or
				// no scan yet. The button stays disabled while a scan or any other job is running.
				BtnSimpleStutterScan.Content = (stutterScanning ? Resources2.Strings.BE() : ((lastStutterScan != null) ? Resources2.Strings.Bd() : Resources2.Strings.BD()));
				BtnSimpleStutterScan.IsEnabled = !stutterScanning && !isBusy;
			}
			if (SimpleStutterPanel != null)
			{
				// The panel is emptied on every refresh, so the previous cards and their click
				// handlers are dropped along with them.
				SimpleStutterPanel.Children.Clear();
				if (lastStutterScan == null)
				{
					SimpleStutterPanel.Visibility = Visibility.Collapsed;
				}
				else
				{
					SimpleStutterPanel.Visibility = Visibility.Visible;
					Border divider = new Border
					{
						Height = 1.0,
						Background = CreateBrush(Resources2.Strings.Be()),
						Margin = new Thickness(0.0, 0.0, 0.0, 10.0)
					};
					SimpleStutterPanel.Children.Add(divider);
					Grid grid = new Grid
					{
						Margin = new Thickness(0.0, 0.0, 0.0, 8.0)
					};
					grid.ColumnDefinitions.Add(new ColumnDefinition
					{
						Width = new GridLength(1.0, GridUnitType.Star)
					});
					grid.ColumnDefinitions.Add(new ColumnDefinition
					{
						Width = GridLength.Auto
					});
					// The summary text has two forms. A nonzero IssueCount includes the count and
					// the score, while zero shows only the score. The colour follows the same
					// test.
					grid.Children.Add(new TextBlock
					{
						Text = ((lastStutterScan.IssueCount != 0) ? (Resources2.Strings.BF() + lastStutterScan.IssueCount + Resources2.Strings.Bf() + lastStutterScan.Score + Resources2.Strings.BG()) : (Resources2.Strings.Bg() + lastStutterScan.Score + Resources2.Strings.BG())),
						FontSize = 12.0,
						FontWeight = FontWeights.SemiBold,
						Foreground = CreateBrush((lastStutterScan.IssueCount == 0) ? Resources2.Strings.Bh() : Resources2.Strings.BH()),
						VerticalAlignment = VerticalAlignment.Center
					});
					// The fix-all button goes in the Auto-width column 1 and appears only when at
					// least one finding is fixable.
					if (lastStutterScan.FixableCount > 0)
					{
						Button button = new Button
						{
							Content = Resources2.Strings.BI() + lastStutterScan.FixableCount + Resources2.Strings.aY(),
							Style = (Style)FindResource(Resources2.Strings.aZ()),
							Padding = new Thickness(12.0, 5.0, 12.0, 5.0),
							FontSize = 11.5
						};
						button.Click += OnFixAllStutterClicked;
						Grid.SetColumn(button, 1);
						grid.Children.Add(button);
					}
					SimpleStutterPanel.Children.Add(grid);
					if (shownStutterFindingFilter == null)
					{
						shownStutterFindingFilter = new Func<ProfileSettings, bool>(IsShownStutterFinding);
					}
					// Each shown finding gets its own StutterFixClickHandler holding the window
					// and that entry, so every card's button acts on its own finding.
					foreach (ProfileSettings finding in lastStutterScan.Items.Where(shownStutterFindingFilter))
					{
						StutterFixClickHandler handler = new StutterFixClickHandler();
						handler.OwnerWindow = this;
						handler.Entry = finding;
						Border card = new Border
						{
							Background = CreateBrush(Resources2.Strings.Bi()),
							BorderBrush = ((handler.Entry.Severity == Resources2.Strings.BJ()) ? CreateBrush(Resources2.Strings.BK()) : CreateBrush(Resources2.Strings.Bj())),
							BorderThickness = new Thickness(1.0),
							CornerRadius = new CornerRadius(5.0),
							Padding = new Thickness(12.0, 8.0, 12.0, 8.0),
							Margin = new Thickness(0.0, 0.0, 0.0, 6.0)
						};
						Grid cardGrid = new Grid();
						cardGrid.ColumnDefinitions.Add(new ColumnDefinition
						{
							Width = new GridLength(1.0, GridUnitType.Star)
						});
						cardGrid.ColumnDefinitions.Add(new ColumnDefinition
						{
							Width = GridLength.Auto
						});
						StackPanel stackPanel = new StackPanel
						{
							Margin = new Thickness(0.0, 0.0, 12.0, 0.0)
						};
						TextBlock titleText = new TextBlock
						{
							Text = handler.Entry.Title,
							FontSize = 12.0,
							FontWeight = FontWeights.SemiBold,
							Foreground = CreateBrush(Resources2.Strings.BH())
						};
						stackPanel.Children.Add(titleText);
						TextBlock noteText = new TextBlock
						{
							Text = handler.Entry.Reason,
							FontSize = 11.0,
							Foreground = CreateBrush(Resources2.Strings.Bk()),
							TextWrapping = TextWrapping.Wrap,
							Margin = new Thickness(0.0, 2.0, 0.0, 0.0)
						};
						stackPanel.Children.Add(noteText);
						cardGrid.Children.Add(stackPanel);
						// A fix button is added only for fixable entries. A null or empty FixLabel
						// falls back to a default label.
						if (handler.Entry.IsFixable)
						{
							Button fixButton = new Button
							{
								Content = ((!string.IsNullOrEmpty(handler.Entry.FixLabel)) ? handler.Entry.FixLabel : Resources2.Strings.BL()),
								Style = (Style)FindResource(Resources2.Strings.az()),
								Padding = new Thickness(10.0, 5.0, 10.0, 5.0),
								FontSize = 11.0,
								VerticalAlignment = VerticalAlignment.Center
							};
							fixButton.Click += handler.OnFixClicked;
							Grid.SetColumn(fixButton, 1);
							cardGrid.Children.Add(fixButton);
						}
						card.Child = cardGrid;
						SimpleStutterPanel.Children.Add(card);
					}
				}
			}
			if (SimpleGamesPanel != null)
			{
				// The games list is rebuilt the same way the stutter panel is: it is cleared, then
				// refilled from proGameConfigs.
				SimpleGamesPanel.Children.Clear();
				if (enabledGameConfigFilter == null)
				{
					enabledGameConfigFilter = new Func<UpdateOptions, bool>(IsGameConfigEnabled);
				}
				// Only enabled configs are listed. A null proGameConfigs yields an empty list,
				// which then shows the placeholder below.
				List<UpdateOptions> gameConfigs = ((proGameConfigs != null) ? proGameConfigs.Where(enabledGameConfigFilter).ToList() : new List<UpdateOptions>());
				if (notAppliedGameConfigFilter == null)
				{
					notAppliedGameConfigFilter = new Func<UpdateOptions, bool>(IsGameConfigNotApplied);
				}
				int notApplied = gameConfigs.Count(notAppliedGameConfigFilter);
				if (BtnSimpleOptimizeGames != null)
				{
					// The bulk optimize button is shown only while some enabled config is not yet
					// applied. For example, 4 enabled with 1 applied shows it with the count 3.
					BtnSimpleOptimizeGames.Visibility = ((notApplied > 0) ? Visibility.Visible : Visibility.Collapsed);
					BtnSimpleOptimizeGames.Content = Resources2.Strings.Bl() + notApplied + Resources2.Strings.aY();
				}
				// With no enabled configs, a placeholder text is shown and the method ends. This
				// is safe because the games panel is the last section updated.
				if (gameConfigs.Count == 0)
				{
					SimpleGamesPanel.Children.Add(new TextBlock
					{
						Text = Resources2.Strings.BM(),
						FontSize = 11.5,
						Foreground = CreateBrush(Resources2.Strings.Bm()),
						TextWrapping = TextWrapping.Wrap,
						Margin = new Thickness(18.0, 12.0, 18.0, 14.0)
					});
					return;
				}
				for (int i = 0; i < gameConfigs.Count; i++)
				{
					// Each row gets its own GameRowContext bound to one config, so its restore and
					// optimize buttons act on that config alone.
					GameRowContext context = new GameRowContext();
					context.OwnerWindow = this;
					context.ProfileConfig = gameConfigs[i];
					UpdateOptions config = context.ProfileConfig;
					// Every row draws a 1-pixel bottom divider except the last one, which avoids a
					// stray line under the list.
					bool isLast = i == gameConfigs.Count - 1;
					Border row = new Border
					{
						Background = Brushes.Transparent,
						BorderBrush = CreateBrush(Resources2.Strings.BN()),
						BorderThickness = new Thickness(0.0, 0.0, 0.0, isLast ? 0 : 1),
						Padding = new Thickness(18.0, 12.0, 18.0, 12.0)
					};
					Grid rowGrid = new Grid();
					rowGrid.ColumnDefinitions.Add(new ColumnDefinition
					{
						Width = new GridLength(1.0, GridUnitType.Star)
					});
					rowGrid.ColumnDefinitions.Add(new ColumnDefinition
					{
						Width = GridLength.Auto
					});
					StackPanel textPanel = new StackPanel
					{
						Margin = new Thickness(0.0, 0.0, 12.0, 0.0),
						VerticalAlignment = VerticalAlignment.Center
					};
					StackPanel titleRow = new StackPanel
					{
						Orientation = Orientation.Horizontal
					};
					titleRow.Children.Add(new TextBlock
					{
						Text = config.Game,
						FontSize = 13.0,
						FontWeight = FontWeights.SemiBold,
						Foreground = CreateBrush(Resources2.Strings.ag()),
						VerticalAlignment = VerticalAlignment.Center
					});
					// The badge appears only for configs already applied.
					if (config.IsApplied)
					{
						titleRow.Children.Add(CreateBadge(Resources2.Strings.Bn(), Resources2.Strings.BN(), Resources2.Strings.ag(), 10.0));
					}
					textPanel.Children.Add(titleRow);
					// When the game name contains a given resource string, compared
					// case-insensitively, a fixed description replaces config.Changes.
					string description = ((config.Game.IndexOf(Resources2.Strings.BO(), StringComparison.OrdinalIgnoreCase) >= 0) ? Resources2.Strings.Bo() : config.Changes);
					textPanel.Children.Add(new TextBlock
					{
						Text = description,
						FontSize = 11.5,
						Foreground = CreateBrush(Resources2.Strings.ai()),
						TextWrapping = TextWrapping.Wrap,
						Margin = new Thickness(0.0, 3.0, 0.0, 0.0)
					});
					StackPanel buttonPanel = new StackPanel
					{
						Orientation = Orientation.Horizontal,
						VerticalAlignment = VerticalAlignment.Center
					};
					// Restore is offered only when a backup exists.
					if (config.HasBackup)
					{
						Button restoreButton = new Button
						{
							Content = Resources2.Strings.BP(),
							Style = (Style)FindResource(Resources2.Strings.az()),
							Padding = new Thickness(10.0, 5.0, 10.0, 5.0),
							FontSize = 11.0,
							Margin = new Thickness(0.0, 0.0, 6.0, 0.0)
						};
						restoreButton.Click += context.OnRestoreConfigClicked;
						buttonPanel.Children.Add(restoreButton);
					}
					// An applied config shows the secondary label and style. An unapplied one
					// shows the primary pair, matching the styles used by the simple-mode buttons
					// above.
					Button optimizeButton = new Button
					{
						Content = (config.IsApplied ? Resources2.Strings.BQ() : Resources2.Strings.Bp()),
						Style = (Style)FindResource(config.IsApplied ? Resources2.Strings.az() : Resources2.Strings.aZ()),
						Padding = new Thickness(12.0, 5.0, 12.0, 5.0),
						FontSize = 11.5
					};
					optimizeButton.Click += context.OnOptimizeConfigClicked;
					buttonPanel.Children.Add(optimizeButton);
					Grid.SetColumn(buttonPanel, 1);
					rowGrid.Children.Add(textPanel);
					rowGrid.Children.Add(buttonPanel);
					row.Child = rowGrid;
					SimpleGamesPanel.Children.Add(row);
				}
			}
		}

		/// <summary>
		/// Reads the active power plan into a ConfigPresetHandler and passes its ApplyPreset method
		/// to SettingsStore.Update. Any exception from these calls is swallowed, so a failure here
		/// never reaches the caller.
		/// </summary>
		private void LoadHardwareProfile()
		{
			try
			{
				ConfigPresetHandler handler = new ConfigPresetHandler();
				handler.OwnerWindow = this;
				handler.Preset = BenchmarkStore.GetActivePowerPlan();
				SettingsStore.Update(new Action<AppSettings>(handler.ApplyPreset));
			}
			catch
			{
			}
		}

		/// <summary>
		/// The job object is created before the guard, but it is only used once the guard passes.
		/// Because of short-circuiting, RequireProLicense is called only when the window is idle
		/// and systemInfo is loaded.
		/// </summary>
		private void OnOptimizeAllClick(object sender, RoutedEventArgs e)
		{
			OptimizeAllJob job = new OptimizeAllJob
			{
				Owner = this
			};
			if (isBusy || systemInfo == null || !RequireProLicense(Resources2.Strings.Bq()))
			{
				return;
			}
			if (visiblePendingFilter == null)
			{
				visiblePendingFilter = new Func<ComponentStatus, bool>(IsVisibleAndPending);
			}
			// A list snapshot of the visible pending tweaks is taken on the UI thread, so the job
			// works on a fixed set even if tweaks changes later.
			job.PendingTweaks = tweaks.Where(visiblePendingFilter).ToList();
			if (hwaAppNotDefaultFilter == null)
			{
				hwaAppNotDefaultFilter = new Func<AccelerationTarget, bool>(IsHwaAppNotDefault);
			}
			// The HWA count here only decides which confirmation message is shown. The tweak count
			// itself appears in the message.
			int hwaPending = hwaApps?.Count(hwaAppNotDefaultFilter) ?? 0;
			// The first message form is used if either tweaks or HWA apps are pending. For
			// example, 0 tweaks with 1 app still uses it, showing 0 tweaks.
			string messageBoxText = ((job.PendingTweaks.Count > 0 || hwaPending > 0) ? (Resources2.Strings.Br() + job.PendingTweaks.Count + Resources2.Strings.BS()) : Resources2.Strings.BR());
			MessageBoxResult result = MessageBox.Show(messageBoxText, Resources2.Strings.aN(), MessageBoxButton.YesNo, MessageBoxImage.Question);
			// Nothing changes unless the user answers Yes.
			if (result == MessageBoxResult.Yes)
			{
				// isBusy is set before queuing, so repeated clicks and the other batch handlers
				// return early until the job clears it.
				isBusy = true;
				// The process count and the score are captured before any work starts, giving the
				// job a baseline to compare against afterwards.
				job.ProcessesBefore = ServiceManager.CountProcesses();
				job.ScoreBefore = BenchmarkStore.Score(tweaks);
				if (BtnOptimizeAll != null)
				{
					BtnOptimizeAll.IsEnabled = false;
				}
				if (HomeProgressPanel != null)
				{
					HomeProgressPanel.Visibility = Visibility.Visible;
				}
				if (HomeProofBanner != null)
				{
					HomeProofBanner.Visibility = Visibility.Collapsed;
				}
				if (HomeProgressBar != null)
				{
					// The progress bar starts at 8 rather than 0, so it shows movement right away.
					HomeProgressBar.Value = 8.0;
				}
				if (HomeProgressTxt != null)
				{
					HomeProgressTxt.Text = Resources2.Strings.Bs();
				}
				ShowToast(Resources2.Strings.BT(), false);
				// job.Run executes on a thread-pool thread, not the UI thread, so this handler
				// returns at once.
				ThreadPool.QueueUserWorkItem(new WaitCallback(job.Run));
			}
		}

		/// <summary>
		/// Shared by the FPS, input-lag and Windows handlers. Each passes its own filter and a
		/// different combination of the three flags, all of which are stored on the job. The label
		/// is used both for the license check and for the start toast.
		/// </summary>
		private void RunTweakBatch(string label, Func<ComponentStatus, bool> filter, bool tuneSystem, bool tuneBoost, bool cleanBloat)
		{
			QuickOptimizeJob job = new QuickOptimizeJob
			{
				Label = label,
				TweakFilter = filter,
				TuneSystem = tuneSystem,
				TuneBoost = tuneBoost,
				CleanBloat = cleanBloat,
				Owner = this
			};
			if (isBusy || systemInfo == null || !RequireProLicense(job.Label))
			{
				return;
			}
			// The runnable tweaks are collected into a list on the UI thread before the job leaves
			// for the thread pool.
			job.Tweaks = tweaks.Where(job.IsRunnable).ToList();
			// As in OnOptimizeAllClick, isBusy is raised before queuing so other jobs are refused
			// until this one finishes.
			isBusy = true;
			ShowToast(Resources2.Strings.Bt() + job.Label + Resources2.Strings.BU(), false);
			ThreadPool.QueueUserWorkItem(new WaitCallback(job.Run));
		}

		private void OnApplyFpsTweaksClick(object sender, RoutedEventArgs e)
		{
			if (fpsTweakFilter == null)
			{
				fpsTweakFilter = new Func<ComponentStatus, bool>(IsFpsTweak);
			}
			// The FPS batch turns on only the system tuning flag. The input-lag batch turns on
			// only the boost flag, and the Windows batch only bloat cleaning.
			RunTweakBatch(Resources2.Strings.Bu(), fpsTweakFilter, tuneSystem: true, tuneBoost: false, cleanBloat: false);
		}

		private void OnApplyInputLagTweaksClick(object sender, RoutedEventArgs e)
		{
			if (inputLagTweakFilter == null)
			{
				inputLagTweakFilter = new Func<ComponentStatus, bool>(IsInputLagTweak);
			}
			RunTweakBatch(Resources2.Strings.BV(), inputLagTweakFilter, tuneSystem: false, tuneBoost: true, cleanBloat: false);
		}

		private void OnStutterScanClick(object sender, RoutedEventArgs e)
		{
			StartStutterScan();
		}

		private void OnRestoreClick(object sender, RoutedEventArgs e)
		{
			if (windowsTweakFilter == null)
			{
				windowsTweakFilter = new Func<ComponentStatus, bool>(IsWindowsTweak);
			}
			RunTweakBatch(Resources2.Strings.Bv(), windowsTweakFilter, tuneSystem: false, tuneBoost: false, cleanBloat: true);
		}

		/// <summary>
		/// Runs entirely on the UI thread. It applies each pending config, counts only those whose
		/// result tuple has Item1 true, then reloads all profiles and refreshes the UI.
		/// </summary>
		private void OnOptimizeGameConfigsClick(object sender, RoutedEventArgs e)
		{
			if (isBusy || proGameConfigs == null || !RequireProLicense(Resources2.Strings.BW()))
			{
				return;
			}
			int optimized = 0;
			if (pendingGameConfigFilter == null)
			{
				pendingGameConfigFilter = new Func<UpdateOptions, bool>(IsGameConfigPending);
			}
			// ToList fixes the set of pending configs before applying starts, so the loop does not
			// enumerate a sequence whose items it is changing.
			foreach (UpdateOptions item in proGameConfigs.Where(pendingGameConfigFilter).ToList())
			{
				if (ProfileConfigurator.ApplyProfileSettings(item, systemInfo, applyVrrCapInConfigs).Item1)
				{
					optimized++;
				}
			}
			// proGameConfigs is replaced with a fresh load before the refresh, so applied flags
			// and backups reflect what was just written.
			proGameConfigs = ProfileConfigurator.GetAllProfiles(systemInfo);
			RefreshTweakCounts();
			RefreshTweakSummary();
			RefreshLicenseUi();
			// For example, 3 pending with 2 successes gives optimized 2: the success sound plays
			// and the toast includes 2. With 0 successes, no sound plays and the other message is
			// shown.
			if (optimized > 0)
			{
				SoundPlayer.Play(LogLevel.Success);
			}
			ShowToast((optimized > 0) ? (Resources2.Strings.BX() + optimized + Resources2.Strings.Bx()) : Resources2.Strings.Bw(), false);
		}

		/// <summary>
		/// Switches to the tweaks navigation item and, if the mode button exists, to simple mode.
		/// </summary>
		private void OnOpenSimpleTweaksClick(object sender, RoutedEventArgs e)
		{
			NavTweaks.IsChecked = true;
			if (ModeSimpleBtn != null)
			{
				ModeSimpleBtn.IsChecked = true;
			}
		}

		private void OnAdvancedModeClick(object sender, RoutedEventArgs e)
		{
			if (ModeAdvancedBtn != null)
			{
				ModeAdvancedBtn.IsChecked = true;
			}
		}

		/// <summary>
		/// A missing or unchecked ModeSimpleBtn counts as advanced mode. The two views are always
		/// set to opposite visibilities.
		/// </summary>
		private void OnModeChanged(object sender, RoutedEventArgs e)
		{
			if (TweaksSimpleView == null || TweaksAdvancedView == null)
			{
				return;
			}
			bool isSimple = ModeSimpleBtn?.IsChecked == true;
			TweaksSimpleView.Visibility = ((!isSimple) ? Visibility.Collapsed : Visibility.Visible);
			TweaksAdvancedView.Visibility = ((!isSimple) ? Visibility.Visible : Visibility.Collapsed);
			if (TweaksModeHintTxt != null)
			{
				TweaksModeHintTxt.Text = (isSimple ? Resources2.Strings.By() : Resources2.Strings.BY());
			}
			// Counts are refreshed before the slide-in so the simple view appears with current
			// numbers. The advanced path calls ShowSelectedTweaksView with null sender and args.
			if (isSimple)
			{
				RefreshTweakCounts();
				SlideInElement(TweaksSimpleView, 6.0);
			}
			else
			{
				ShowSelectedTweaksView(null, null);
			}
		}

		private void OnToggleCpuPrioClick(object sender, RoutedEventArgs e)
		{
			if (CpuPrioExpandBody != null && BtnToggleCpuPrio != null)
			{
				// Any state other than Visible, whether Hidden or Collapsed, counts as closed, so
				// a click opens the panel. The button label follows the new state.
				bool expand = CpuPrioExpandBody.Visibility != Visibility.Visible;
				CpuPrioExpandBody.Visibility = (expand ? Visibility.Visible : Visibility.Collapsed);
				BtnToggleCpuPrio.Content = (expand ? Resources2.Strings.Bz() : Resources2.Strings.BZ());
			}
		}

		private void UpdateAppsSubTabVisibility(object sender, RoutedEventArgs e)
		{
			if (AppsPanelBloat == null)
			{
				return;
			}
			// A missing sub-tab counts as unchecked, which collapses its panel. Only
			// AppsPanelBloat is checked for null before the four panels are set.
			AppsPanelBloat.Visibility = ((SubTabBloat != null && SubTabBloat.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed);
			AppsPanelHwa.Visibility = ((SubTabHwa != null && SubTabHwa.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed);
			AppsPanelUninstaller.Visibility = ((SubTabUninstaller != null && SubTabUninstaller.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed);
			AppsPanelStartup.Visibility = ((SubTabStartup != null && SubTabStartup.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed);
		}

		private void OnToggleBenchExtraOptsClick(object sender, RoutedEventArgs e)
		{
			if (BenchExtraOptsPanel != null && BtnBenchMoreOpts != null)
			{
				// Uses the same toggle rule as the CPU priority section: not Visible means expand,
				// and the button label switches with it.
				bool expand = BenchExtraOptsPanel.Visibility != Visibility.Visible;
				BenchExtraOptsPanel.Visibility = (expand ? Visibility.Visible : Visibility.Collapsed);
				BtnBenchMoreOpts.Content = (expand ? Resources2.Strings.ba() : Resources2.Strings.bA());
			}
		}

		private void OnToggleBenchDetailsClick(object sender, RoutedEventArgs e)
		{
			if (BenchDetailsPanel != null && BtnToggleBenchDetails != null)
			{
				// Same toggle rule again: the details panel opens unless it is currently Visible,
				// and the button label follows.
				bool expand = BenchDetailsPanel.Visibility != Visibility.Visible;
				BenchDetailsPanel.Visibility = (expand ? Visibility.Visible : Visibility.Collapsed);
				BtnToggleBenchDetails.Content = (expand ? Resources2.Strings.bb() : Resources2.Strings.bB());
			}
		}
	}
}
