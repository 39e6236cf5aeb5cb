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
		private void RefreshTweakCounts()
		{
			if (SimpleFpsCountTxt == null || systemInfo == null)
			{
				return;
			}
			if (tweakRevertibleFilter == null)
			{
				tweakRevertibleFilter = new Func<ComponentStatus, bool>(IsShownInMainGroup);
			}
			List<ComponentStatus> list = tweaks.Where(tweakRevertibleFilter).ToList();
			if (tweakAdvancedFilter == null)
			{
				tweakAdvancedFilter = new Func<ComponentStatus, bool>(IsReadyTweak);
			}
			int num = list.Count(tweakAdvancedFilter);
			int num2 = list.Count - num;
			SimpleFpsCountTxt.Text = ((num2 == 0) ? (Resources2.Strings.aO() + list.Count + Resources2.Strings.aX()) : (num + Resources2.Strings.aw() + list.Count + Resources2.Strings.aX()));
			SimpleFpsCountTxt.Foreground = CreateBrush((num2 == 0) ? Resources2.Strings.ag() : Resources2.Strings.ai());
			if (BtnSimpleFps != null)
			{
				BtnSimpleFps.Content = ((num2 == 0) ? Resources2.Strings.ay() : (Resources2.Strings.ax() + num2 + Resources2.Strings.aY()));
				BtnSimpleFps.Style = (Style)FindResource((num2 == 0) ? Resources2.Strings.az() : Resources2.Strings.aZ());
				BtnSimpleFps.IsEnabled = !isBusy;
			}
			if (tweakSafeFilter == null)
			{
				tweakSafeFilter = new Func<ComponentStatus, bool>(IsShownInSecondGroup);
			}
			List<ComponentStatus> list2 = tweaks.Where(tweakSafeFilter).ToList();
			if (tweakRecommendedFilter == null)
			{
				tweakRecommendedFilter = new Func<ComponentStatus, bool>(IsReadyStatus);
			}
			int num3 = list2.Count(tweakRecommendedFilter);
			int num4 = list2.Count - num3;
			SimpleLagCountTxt.Text = ((num4 == 0) ? (Resources2.Strings.aO() + list2.Count + Resources2.Strings.aX()) : (num3 + Resources2.Strings.aw() + list2.Count + Resources2.Strings.aX()));
			SimpleLagCountTxt.Foreground = CreateBrush((num4 == 0) ? Resources2.Strings.ag() : Resources2.Strings.ai());
			if (BtnSimpleLag != null)
			{
				BtnSimpleLag.Content = ((num4 == 0) ? Resources2.Strings.ay() : (Resources2.Strings.ax() + num4 + Resources2.Strings.aY()));
				BtnSimpleLag.Style = (Style)FindResource((num4 == 0) ? Resources2.Strings.az() : Resources2.Strings.aZ());
				BtnSimpleLag.IsEnabled = !isBusy;
			}
			if (tweakPendingFilter == null)
			{
				tweakPendingFilter = new Func<ComponentStatus, bool>(IsShownInThirdGroup);
			}
			List<ComponentStatus> list3 = tweaks.Where(tweakPendingFilter).ToList();
			if (tweakLockedFilter == null)
			{
				tweakLockedFilter = new Func<ComponentStatus, bool>(IsNotReady);
			}
			int num5 = list3.Count(tweakLockedFilter);
			if (serviceEntryFilter == null)
			{
				serviceEntryFilter = new Func<ConfigEntry, bool>(IsConfigEntryEnabled);
			}
			int num6 = bloatItems?.Count(serviceEntryFilter) ?? 0;
			if (profileItemFinder == null)
			{
				profileItemFinder = new Func<UpdateInfo2, bool>(IsCustomUpdate);
			}
			int num7 = hwaApps?.Count(profileItemFinder) ?? 0;
			int num8 = num5 + num6 + num7;
			SimpleCleanCountTxt.Text = ((num8 == 0) ? Resources2.Strings.Ba() : (num8 + Resources2.Strings.BA()));
			SimpleCleanCountTxt.Foreground = CreateBrush((num8 == 0) ? Resources2.Strings.ag() : Resources2.Strings.ai());
			if (BtnSimpleClean != null)
			{
				BtnSimpleClean.Content = ((num8 == 0) ? Resources2.Strings.Bb() : Resources2.Strings.BB());
				BtnSimpleClean.Style = (Style)FindResource((num8 == 0) ? Resources2.Strings.az() : Resources2.Strings.aZ());
				BtnSimpleClean.IsEnabled = !isBusy;
			}
			if (tweakHiddenFilter == null)
			{
				tweakHiddenFilter = new Func<ComponentStatus, bool>(IsDetectedAndVisible);
			}
			int num9 = tweaks.Count(tweakHiddenFilter);
			if (tweakDisabledFilter == null)
			{
				tweakDisabledFilter = new Func<ComponentStatus, bool>(IsVisibleAndReady);
			}
			int num10 = tweaks.Count(tweakDisabledFilter);
			if (SimpleOverallSubTxt != null)
			{
				SimpleOverallSubTxt.Text = num10 + Resources2.Strings.aw() + num9 + Resources2.Strings.BC() + systemInfo.HardwareProfileTag + Resources2.Strings.Bc();
			}
			if (BtnSimpleApplyAll != null)
			{
				int num11 = num9 - num10 + num7;
				BtnSimpleApplyAll.Visibility = ((num11 > 0) ? Visibility.Visible : Visibility.Collapsed);
				BtnSimpleApplyAll.IsEnabled = !isBusy;
			}
			if (BtnSimpleStutterScan != null)
			{
				BtnSimpleStutterScan.Content = (stutterScanning ? Resources2.Strings.BE() : ((lastStutterScan != null) ? Resources2.Strings.Bd() : Resources2.Strings.BD()));
				BtnSimpleStutterScan.IsEnabled = !stutterScanning && !isBusy;
			}
			if (SimpleStutterPanel != null)
			{
				SimpleStutterPanel.Children.Clear();
				if (lastStutterScan == null)
				{
					SimpleStutterPanel.Visibility = Visibility.Collapsed;
				}
				else
				{
					SimpleStutterPanel.Visibility = Visibility.Visible;
					Border border = new Border
					{
						Height = 1.0,
						Background = CreateBrush(Resources2.Strings.Be()),
						Margin = new Thickness(0.0, 0.0, 0.0, 10.0)
					};
					SimpleStutterPanel.Children.Add(border);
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
					grid.Children.Add(new TextBlock
					{
						Text = ((lastStutterScan.Fps != 0) ? (Resources2.Strings.BF() + lastStutterScan.Fps + Resources2.Strings.Bf() + lastStutterScan.Threshold + Resources2.Strings.BG()) : (Resources2.Strings.Bg() + lastStutterScan.Threshold + Resources2.Strings.BG())),
						FontSize = 12.0,
						FontWeight = FontWeights.SemiBold,
						Foreground = CreateBrush((lastStutterScan.Fps == 0) ? Resources2.Strings.Bh() : Resources2.Strings.BH()),
						VerticalAlignment = VerticalAlignment.Center
					});
					if (lastStutterScan.Ping > 0)
					{
						Button button = new Button
						{
							Content = Resources2.Strings.BI() + lastStutterScan.Ping + Resources2.Strings.aY(),
							Style = (Style)FindResource(Resources2.Strings.aZ()),
							Padding = new Thickness(12.0, 5.0, 12.0, 5.0),
							FontSize = 11.5
						};
						button.Click += OnRunTweaksClicked;
						Grid.SetColumn(button, 1);
						grid.Children.Add(button);
					}
					SimpleStutterPanel.Children.Add(grid);
					if (startupEntryFilter == null)
					{
						startupEntryFilter = new Func<ProfileSettings, bool>(IsMatchingProfileDefault);
					}
					foreach (ProfileSettings item2 in lastStutterScan.Items.Where(startupEntryFilter))
					{
						ReportClickHandler handler = new ReportClickHandler();
						handler.OwnerWindow = this;
						handler.Entry = item2;
						Border border2 = new Border
						{
							Background = CreateBrush(Resources2.Strings.Bi()),
							BorderBrush = ((handler.Entry.ProfileDefault == Resources2.Strings.BJ()) ? CreateBrush(Resources2.Strings.BK()) : CreateBrush(Resources2.Strings.Bj())),
							BorderThickness = new Thickness(1.0),
							CornerRadius = new CornerRadius(5.0),
							Padding = new Thickness(12.0, 8.0, 12.0, 8.0),
							Margin = new Thickness(0.0, 0.0, 0.0, 6.0)
						};
						Grid grid2 = new Grid();
						grid2.ColumnDefinitions.Add(new ColumnDefinition
						{
							Width = new GridLength(1.0, GridUnitType.Star)
						});
						grid2.ColumnDefinitions.Add(new ColumnDefinition
						{
							Width = GridLength.Auto
						});
						StackPanel stackPanel = new StackPanel
						{
							Margin = new Thickness(0.0, 0.0, 12.0, 0.0)
						};
						TextBlock element = new TextBlock
						{
							Text = handler.Entry.ProfileId,
							FontSize = 12.0,
							FontWeight = FontWeights.SemiBold,
							Foreground = CreateBrush(Resources2.Strings.BH())
						};
						stackPanel.Children.Add(element);
						TextBlock element2 = new TextBlock
						{
							Text = handler.Entry.ProfileNote,
							FontSize = 11.0,
							Foreground = CreateBrush(Resources2.Strings.Bk()),
							TextWrapping = TextWrapping.Wrap,
							Margin = new Thickness(0.0, 2.0, 0.0, 0.0)
						};
						stackPanel.Children.Add(element2);
						grid2.Children.Add(stackPanel);
						if (handler.Entry.IsActive)
						{
							Button button2 = new Button
							{
								Content = ((!string.IsNullOrEmpty(handler.Entry.ProfilePath)) ? handler.Entry.ProfilePath : Resources2.Strings.BL()),
								Style = (Style)FindResource(Resources2.Strings.az()),
								Padding = new Thickness(10.0, 5.0, 10.0, 5.0),
								FontSize = 11.0,
								VerticalAlignment = VerticalAlignment.Center
							};
							button2.Click += handler.OnReportClicked;
							Grid.SetColumn(button2, 1);
							grid2.Children.Add(button2);
						}
						border2.Child = grid2;
						SimpleStutterPanel.Children.Add(border2);
					}
				}
			}
			if (SimpleGamesPanel != null)
			{
				SimpleGamesPanel.Children.Clear();
				if (processRecordPredicate == null)
				{
					processRecordPredicate = new Func<UpdateOptions, bool>(IsOptionEnabled);
				}
				List<UpdateOptions> list5 = ((proGameConfigs != null) ? proGameConfigs.Where(processRecordPredicate).ToList() : new List<UpdateOptions>());
				if (processRecordCheck == null)
				{
					processRecordCheck = new Func<UpdateOptions, bool>(IsNotSilent);
				}
				int num12 = list5.Count(processRecordCheck);
				if (BtnSimpleOptimizeGames != null)
				{
					BtnSimpleOptimizeGames.Visibility = ((num12 > 0) ? Visibility.Visible : Visibility.Collapsed);
					BtnSimpleOptimizeGames.Content = Resources2.Strings.Bl() + num12 + Resources2.Strings.aY();
				}
				if (list5.Count == 0)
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
				for (int i = 0; i < list5.Count; i++)
				{
					GameRowContext context = new GameRowContext();
					context.OwnerWindow = this;
					context.ProfileConfig = list5[i];
					UpdateOptions config = context.ProfileConfig;
					bool flag = i == list5.Count - 1;
					Border border3 = new Border
					{
						Background = Brushes.Transparent,
						BorderBrush = CreateBrush(Resources2.Strings.BN()),
						BorderThickness = new Thickness(0.0, 0.0, 0.0, flag ? 0 : 1),
						Padding = new Thickness(18.0, 12.0, 18.0, 12.0)
					};
					Grid grid3 = new Grid();
					grid3.ColumnDefinitions.Add(new ColumnDefinition
					{
						Width = new GridLength(1.0, GridUnitType.Star)
					});
					grid3.ColumnDefinitions.Add(new ColumnDefinition
					{
						Width = GridLength.Auto
					});
					StackPanel stackPanel2 = new StackPanel
					{
						Margin = new Thickness(0.0, 0.0, 12.0, 0.0),
						VerticalAlignment = VerticalAlignment.Center
					};
					StackPanel stackPanel3 = new StackPanel
					{
						Orientation = Orientation.Horizontal
					};
					stackPanel3.Children.Add(new TextBlock
					{
						Text = config.Game,
						FontSize = 13.0,
						FontWeight = FontWeights.SemiBold,
						Foreground = CreateBrush(Resources2.Strings.ag()),
						VerticalAlignment = VerticalAlignment.Center
					});
					if (config.IsApplied)
					{
						stackPanel3.Children.Add(CreateBadge(Resources2.Strings.Bn(), Resources2.Strings.BN(), Resources2.Strings.ag(), 10.0));
					}
					stackPanel2.Children.Add(stackPanel3);
					string text = ((config.Game.IndexOf(Resources2.Strings.BO(), StringComparison.OrdinalIgnoreCase) >= 0) ? Resources2.Strings.Bo() : config.Changes);
					stackPanel2.Children.Add(new TextBlock
					{
						Text = text,
						FontSize = 11.5,
						Foreground = CreateBrush(Resources2.Strings.ai()),
						TextWrapping = TextWrapping.Wrap,
						Margin = new Thickness(0.0, 3.0, 0.0, 0.0)
					});
					StackPanel stackPanel4 = new StackPanel
					{
						Orientation = Orientation.Horizontal,
						VerticalAlignment = VerticalAlignment.Center
					};
					if (config.HasBackup)
					{
						Button button3 = new Button
						{
							Content = Resources2.Strings.BP(),
							Style = (Style)FindResource(Resources2.Strings.az()),
							Padding = new Thickness(10.0, 5.0, 10.0, 5.0),
							FontSize = 11.0,
							Margin = new Thickness(0.0, 0.0, 6.0, 0.0)
						};
						button3.Click += context.OnApplyProfileClicked;
						stackPanel4.Children.Add(button3);
					}
					Button element3 = new Button
					{
						Content = (config.IsApplied ? Resources2.Strings.BQ() : Resources2.Strings.Bp()),
						Style = (Style)FindResource(config.IsApplied ? Resources2.Strings.az() : Resources2.Strings.aZ()),
						Padding = new Thickness(12.0, 5.0, 12.0, 5.0),
						FontSize = 11.5
					};
					element3.Click += context.OnRevertProfileClicked;
					stackPanel4.Children.Add(element3);
					Grid.SetColumn(stackPanel4, 1);
					grid3.Children.Add(stackPanel2);
					grid3.Children.Add(stackPanel4);
					border3.Child = grid3;
					SimpleGamesPanel.Children.Add(border3);
				}
			}
		}

		private void LoadHardwareProfile()
		{
			try
			{
				ConfigPresetHandler handler = new ConfigPresetHandler();
				handler.OwnerWindow = this;
				handler.Preset = BenchmarkStore.GetSummary();
				SettingsStore.Update(new Action<AppSettings>(handler.ApplyPreset));
			}
			catch
			{
			}
		}

		private void OnOptimizeAllClick(object sender, RoutedEventArgs e)
		{
			OptimizeAllJob sender2 = new OptimizeAllJob
			{
				Owner = this
			};
			if (isBusy || systemInfo == null || !RequireProLicense(Resources2.Strings.Bq()))
			{
				return;
			}
			if (tweakStatusFilter == null)
			{
				tweakStatusFilter = new Func<ComponentStatus, bool>(IsVisibleAndPending);
			}
			sender2.PendingTweaks = tweaks.Where(tweakStatusFilter).ToList();
			if (profileItemCheck == null)
			{
				profileItemCheck = new Func<UpdateInfo2, bool>(IsNotDefaultUpdate);
			}
			int value = hwaApps?.Count(profileItemCheck) ?? 0;
			string messageBoxText = ((sender2.PendingTweaks.Count > 0 || value > 0) ? (Resources2.Strings.Br() + sender2.PendingTweaks.Count + Resources2.Strings.BS()) : Resources2.Strings.BR());
			MessageBoxResult result = MessageBox.Show(messageBoxText, Resources2.Strings.aN(), MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes)
			{
				isBusy = true;
				sender2.DoneCount = ServiceManager.CountProcesses();
				sender2.TotalCount = BenchmarkStore.A(tweaks);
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
					HomeProgressBar.Value = 8.0;
				}
				if (HomeProgressTxt != null)
				{
					HomeProgressTxt.Text = Resources2.Strings.Bs();
				}
				ShowToast(Resources2.Strings.BT(), false);
				ThreadPool.QueueUserWorkItem(new WaitCallback(sender2.Run));
			}
		}

		private void RunTweakBatch(string actionDesc, Func<ComponentStatus, bool> filter, bool enableHotPlug, bool skipReboot, bool isGameOptMode)
		{
			QuickOptimizeJob sender = new QuickOptimizeJob
			{
				Label = actionDesc,
				TweakFilter = filter,
				TuneSystem = enableHotPlug,
				TuneBoost = skipReboot,
				CleanBloat = isGameOptMode,
				Owner = this
			};
			if (isBusy || systemInfo == null || !RequireProLicense(sender.Label))
			{
				return;
			}
			sender.Tweaks = tweaks.Where(sender.IsRunnable).ToList();
			isBusy = true;
			ShowToast(Resources2.Strings.Bt() + sender.Label + Resources2.Strings.BU(), false);
			ThreadPool.QueueUserWorkItem(new WaitCallback(sender.Run));
		}

		private void OnSafeTweaksClick(object sender, RoutedEventArgs e)
		{
			if (tweakSelectedFilter == null)
			{
				tweakSelectedFilter = new Func<ComponentStatus, bool>(IsInMainGroup);
			}
			RunTweakBatch(Resources2.Strings.Bu(), tweakSelectedFilter, enableHotPlug: true, skipReboot: false, isGameOptMode: false);
		}

		private void OnRevertClick(object sender, RoutedEventArgs e)
		{
			if (tweakCompletedFilter == null)
			{
				tweakCompletedFilter = new Func<ComponentStatus, bool>(IsInSecondGroup);
			}
			RunTweakBatch(Resources2.Strings.BV(), tweakCompletedFilter, enableHotPlug: false, skipReboot: true, isGameOptMode: false);
		}

		private void OnRefreshClick(object sender, RoutedEventArgs e)
		{
			StartStutterScan();
		}

		private void OnRestoreClick(object sender, RoutedEventArgs e)
		{
			if (tweakFailedFilter == null)
			{
				tweakFailedFilter = new Func<ComponentStatus, bool>(IsInThirdGroup);
			}
			RunTweakBatch(Resources2.Strings.Bv(), tweakFailedFilter, enableHotPlug: false, skipReboot: false, isGameOptMode: true);
		}

		private void OnResetGameConfigsClick(object sender, RoutedEventArgs e)
		{
			if (isBusy || proGameConfigs == null || !RequireProLicense(Resources2.Strings.BW()))
			{
				return;
			}
			int num = 0;
			if (processRecordSelector == null)
			{
				processRecordSelector = new Func<UpdateOptions, bool>(IsEnabledAndAudible);
			}
			foreach (UpdateOptions item in proGameConfigs.Where(processRecordSelector).ToList())
			{
				if (ProfileConfigurator.ApplyProfileSettings(item, systemInfo, applyVrrCapInConfigs).Item1)
				{
					num++;
				}
			}
			proGameConfigs = ProfileConfigurator.GetAllProfiles(systemInfo);
			RefreshTweakCounts();
			RefreshTweakSummary();
			RefreshLicenseUi();
			if (num > 0)
			{
				SoundPlayer.Play(LogLevel.Success);
			}
			ShowToast((num > 0) ? (Resources2.Strings.BX() + num + Resources2.Strings.Bx()) : Resources2.Strings.Bw(), false);
		}

		private void OnSimpleModeChecked(object sender, RoutedEventArgs e)
		{
			NavTweaks.IsChecked = true;
			if (ModeSimpleBtn != null)
			{
				ModeSimpleBtn.IsChecked = true;
			}
		}

		private void OnAdvancedModeChecked(object sender, RoutedEventArgs e)
		{
			if (ModeAdvancedBtn != null)
			{
				ModeAdvancedBtn.IsChecked = true;
			}
		}

		private void OnModeChanged(object sender, RoutedEventArgs e)
		{
			if (TweaksSimpleView == null || TweaksAdvancedView == null)
			{
				return;
			}
			bool flag = ModeSimpleBtn?.IsChecked == true;
			TweaksSimpleView.Visibility = ((!flag) ? Visibility.Collapsed : Visibility.Visible);
			TweaksAdvancedView.Visibility = ((!flag) ? Visibility.Visible : Visibility.Collapsed);
			if (TweaksModeHintTxt != null)
			{
				TweaksModeHintTxt.Text = (flag ? Resources2.Strings.By() : Resources2.Strings.BY());
			}
			if (flag)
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
				bool flag = CpuPrioExpandBody.Visibility != Visibility.Visible;
				CpuPrioExpandBody.Visibility = (flag ? Visibility.Visible : Visibility.Collapsed);
				BtnToggleCpuPrio.Content = (flag ? Resources2.Strings.Bz() : Resources2.Strings.BZ());
			}
		}

		private void UpdateAppsSubTabVisibility(object sender, RoutedEventArgs e)
		{
			if (AppsPanelBloat == null)
			{
				return;
			}
			AppsPanelBloat.Visibility = ((SubTabBloat != null && SubTabBloat.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed);
			AppsPanelHwa.Visibility = ((SubTabHwa != null && SubTabHwa.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed);
			AppsPanelUninstaller.Visibility = ((SubTabUninstaller != null && SubTabUninstaller.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed);
			AppsPanelStartup.Visibility = ((SubTabStartup != null && SubTabStartup.IsChecked == true) ? Visibility.Visible : Visibility.Collapsed);
		}

		private void OnToggleBenchExtraOptsClick(object sender, RoutedEventArgs e)
		{
			if (BenchExtraOptsPanel != null && BtnBenchMoreOpts != null)
			{
				bool flag = BenchExtraOptsPanel.Visibility != Visibility.Visible;
				BenchExtraOptsPanel.Visibility = (flag ? Visibility.Visible : Visibility.Collapsed);
				BtnBenchMoreOpts.Content = (flag ? Resources2.Strings.ba() : Resources2.Strings.bA());
			}
		}

		private void OnToggleBenchDetailsClick(object sender, RoutedEventArgs e)
		{
			if (BenchDetailsPanel != null && BtnToggleBenchDetails != null)
			{
				bool flag = BenchDetailsPanel.Visibility != Visibility.Visible;
				BenchDetailsPanel.Visibility = (flag ? Visibility.Visible : Visibility.Collapsed);
				BtnToggleBenchDetails.Content = (flag ? Resources2.Strings.bb() : Resources2.Strings.bB());
			}
		}
	}
}
