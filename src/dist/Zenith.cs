using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Windows.Threading;
using Acceleration;
using App.Data;
using Benchmarking;

namespace Zenith
{
	public partial class MainWindow : Window
	{
		private sealed partial class OptionsContext
		{
			internal void Apply()
			{
				Window.lastBiosFix = Options;
				Window.systemInfo = Profile;
				Window.hwAlerts = Items;
				if (Options.dpm)
				{
					Window.rebootNeeded = true;
				}
				Window.isBusy = false;
				Window.BtnBiosAutoFix.IsEnabled = true;
				Window.BiosProgressPanel.Visibility = Visibility.Collapsed;
				Window.ShowBiosFixResult(Options);
				Window.RefreshTweakSummary();
				Window.RenderBiosSection();
				Window.RefreshLicenseUi();
				SoundPlayer.Play(LogLevel.Success);
				Window.ShowToast(Options.dpl ? ("BIOS auto-fix applied: " + Options.dpj + ". Restart to finish.") : "BIOS auto-fix found nothing to change.", false);
			}
		}

		private sealed class BiosProgressUpdate
		{
			public string msg;

			public int pct;

			public MainWindow window;

			internal void Apply()
			{
				window.BiosProgressTxt.Text = msg;
				window.BiosProgressBar.Value = pct;
			}
		}

		private sealed class UpdateCheckWorker
		{
			public MainWindow window;

			public bool showSnack;

			internal void Run(object state)
			{
				Dispatcher dispatcher = window.Dispatcher;
				UpdateInfo result = UpdateService.CheckForUpdate();
				dispatcher.BeginInvoke((Action)delegate
				{
					if (window.BtnCheckAppUpdate != null)
					{
						window.BtnCheckAppUpdate.IsEnabled = true;
					}
					if (result.IsUpdateAvailable)
					{
						window.pendingAppUpdate = result;
						if (window.BtnUpdateReady != null)
						{
							window.BtnUpdateReady.Content = "Update Ready: v" + result.LatestVersion;
							window.BtnUpdateReady.Visibility = Visibility.Visible;
						}
						if (showSnack)
						{
							window.ShowToast("Launcher update available! You are on v" + LicenseManager.AppVersion + " and the newest is v" + result.LatestVersion + ". Go to [Settings] to update.", false);
						}
					}
					else if (showSnack)
					{
						if (!string.IsNullOrEmpty(result.ErrorMessage))
						{
							window.ShowToast("Update check failed.", true);
						}
						else
						{
							window.ShowToast("You are on the latest version of Zenith Performance Boost!", false);
						}
					}
				});
			}
		}

		private sealed class UpdateApplyWorker
		{
			public UpdateInfo update;

			public MainWindow window;

			internal void Run(object state)
			{
				Action<string, int> progressCb = delegate(string msg, int pct)
				{
					window.Dispatcher.BeginInvoke((Action)delegate
					{
						window.LoadingSubText.Text = msg + " -- " + pct + "%";
					});
				};
				Tuple<bool, string> res = UpdateService.DownloadAndInstall(update, progressCb);
				window.Dispatcher.BeginInvoke((Action)delegate
				{
					if (res.Item1)
					{
						window.ShutdownApplication();
						return;
					}
					window.isBusy = false;
					window.FadeOutLoading();
					SoundPlayer.Play(LogLevel.Error);
					window.ShowToast(res.Item2, true);
				});
			}
		}

		private sealed class ProofCaptureProgress
		{
			public string msg;

			public int pct;

			public MainWindow window;

			internal void Apply()
			{
				if (window.ProofCapProgressPanel != null)
				{
					window.ProofCapProgressPanel.Visibility = Visibility.Visible;
				}
				if (window.ProofCapStatusTxt != null)
				{
					window.ProofCapStatusTxt.Text = msg;
				}
				if (window.ProofCapProgressBar != null)
				{
					window.ProofCapProgressBar.Value = pct;
				}
			}
		}

		private sealed class ProofCaptureCompletion
		{
			public ScoreCard snapshot;

			public MainWindow window;

			internal void Apply()
			{
				if (window.ProofCapProgressPanel != null)
				{
					window.ProofCapProgressPanel.Visibility = Visibility.Collapsed;
				}
				if (window.BtnCapBefore != null)
				{
					window.BtnCapBefore.IsEnabled = true;
				}
				if (window.BtnCapAfter != null)
				{
					window.BtnCapAfter.IsEnabled = true;
				}
				if (window.BtnCapStop != null)
				{
					window.BtnCapStop.Visibility = Visibility.Collapsed;
				}
				window.RenderProofPanels();
				if (snapshot != null && snapshot.IsValid)
				{
					SoundPlayer.Play(LogLevel.Success);
					window.ShowToast("SUCCESS! " + snapshot.Mode.ToUpperInvariant() + " snapshot captured. Power limit: " + snapshot.GameName + "W, GPU Nudge: +" + snapshot.AverageFps.ToString("0") + " MHz clock / +" + snapshot.OnePercentLowFps.ToString("0") + " MHz mem.", false);
					return;
				}
				window.ShowToast("CAPTURE FAILED. Please ensure your GPU driver has a valid power limit window.", true);
			}
		}

		private sealed class DpcProbeCompletion
		{
			public BenchmarkResult probeResult;

			public MainWindow window;

			internal void Apply()
			{
				window.dpcProbeRunning = false;
				window.BtnRunDpcProbe.Content = "Run DPC Probe";
				if (window.DpcProgressPanel != null)
				{
					window.DpcProgressPanel.Visibility = Visibility.Collapsed;
				}
				if (probeResult != null && probeResult.Completed)
				{
					window.lastDpcResult = probeResult;
					if (window.savedDpcBaseline == null)
					{
						window.savedDpcBaseline = probeResult;
						BenchmarkHistory.SaveHistory(probeResult);
					}
					window.RenderDpcPanel();
					SoundPlayer.Play(LogLevel.Success);
					window.ShowToast("Probe Saved! DPC baseline successfully recorded at " + probeResult.P99Latency.ToString("0") + " us DPC. | +" + probeResult.DpcPercent.ToString("N0") + " nanoseconds per frame saved. Fully safe.", false);
				}
			}
		}

		private sealed class DpcProbeProgress
		{
			public int pct;

			public string msg;

			public MainWindow window;

			internal void Apply()
			{
				if (window.DpcProgressBar != null)
				{
					window.DpcProgressBar.Value = pct;
				}
				if (window.DpcProgressTxt != null)
				{
					window.DpcProgressTxt.Text = msg;
				}
			}
		}

		private sealed class DpcProbeFailure
		{
			public Exception ex;

			public MainWindow window;

			internal void Apply()
			{
				window.dpcProbeRunning = false;
				window.BtnRunDpcProbe.Content = "Run DPC Probe";
				if (window.DpcProgressPanel != null)
				{
					window.DpcProgressPanel.Visibility = Visibility.Collapsed;
				}
				window.ShowToast("PROBE FAILED. Diagnostic error: " + ex.Message, true);
			}
		}

		private sealed class DriverUpdateCompletion
		{
			public string message;

			public Tuple<string, string> updRes;

			public MainWindow window;

			internal void Apply()
			{
				window.isBusy = false;
				window.RefreshDashboard(updRes.Item2);
				SoundPlayer.Play(LogLevel.Success);
				window.ShowToast(message, false);
			}
		}

		private sealed class DriverUpdateFailure
		{
			public Exception ex;

			public MainWindow window;

			internal void Apply()
			{
				window.isBusy = false;
				window.ShowToast("Driver update scanning failed: " + ex.Message, true);
			}
		}

		private sealed class GpuDriverUpdateCompletion
		{
			public string message;

			public Tuple<string, string> updRes;

			public MainWindow window;

			internal void Apply()
			{
				window.isBusy = false;
				window.RefreshDashboard(updRes.Item2);
				SoundPlayer.Play(LogLevel.Success);
				window.ShowToast(message, false);
			}
		}

		private sealed class GpuDriverUpdateFailure
		{
			public Exception ex;

			public MainWindow window;

			internal void Apply()
			{
				window.isBusy = false;
				window.ShowToast("Driver update scanning failed: " + ex.Message, true);
			}
		}

		private sealed class ConfigImportWorker
		{
			public string configPath;

			public MainWindow window;

			internal void Run(object state)
			{
				try
				{
					Tuple<int, int, string> result = ConfigExporter.Import(configPath, window.tweaks, window.boost);
					SystemTweaks.ResetCachedState();
					window.hwaApps = AccelerationSwitcher.GetAccelerationTargets();
					foreach (ComponentStatus item in window.tweaks)
					{
						item.Refresh();
					}
					Tuple<string, string> browserRes = BenchmarkStore.GetSummary();
					window.Dispatcher.BeginInvoke((Action)delegate
					{
						window.isBusy = false;
						if (result.Item1 > 0)
						{
							window.rebootNeeded = true;
						}
						window.RefreshDashboard(browserRes.Item2);
						SoundPlayer.Play(LogLevel.Success);
						window.ShowToast(result.Item3, false);
					});
				}
				catch (Exception ex)
				{
					window.Dispatcher.BeginInvoke((Action)delegate
					{
						window.isBusy = false;
						window.ShowToast("Asynchronous Auto Boost Commit Failed: " + ex.Message, true);
					});
				}
			}
		}

		private sealed class TweakNameFilter
		{
			public string safePath;

			internal bool Matches(ComponentStatus x)
			{
				return string.Equals(x.Name, safePath, StringComparison.OrdinalIgnoreCase);
			}
		}

		private sealed class LaunchSetupWorker
		{
			public string profilesDir;

			public Tuple<string, Action>[] shotQueue;

			public int shotIdx;

			public bool isPrimed;

			public DispatcherTimer shotTimer;

			public MainWindow window;

			internal void OnTick(object s, EventArgs ev)
			{
				if (!isPrimed)
				{
					if (shotIdx < shotQueue.Length)
					{
						shotQueue[shotIdx].Item2();
						window.UpdateLayout();
						isPrimed = true;
					}
					else
					{
						shotTimer.Stop();
						window.ShutdownApplication();
					}
				}
				else
				{
					isPrimed = false;
					int num = shotIdx++;
					try
					{
						DpiScale dpi = VisualTreeHelper.GetDpi(window);
						int pixelWidth = Math.Max(1, (int)(window.ActualWidth * dpi.DpiScaleX));
						int pixelHeight = Math.Max(1, (int)(window.ActualHeight * dpi.DpiScaleY));
						RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, dpi.PixelsPerInchX, dpi.PixelsPerInchY, PixelFormats.Pbgra32);
						renderTargetBitmap.Render(window.RootBorder);
						PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
						pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
						using (FileStream stream = File.Create(Path.Combine(profilesDir, shotQueue[num].Item1)))
						{
							pngBitmapEncoder.Save(stream);
						}
					}
					catch (Exception ex)
					{
						Logger.Write("Failed to render RootBorder screenshot: " + ex.Message);
					}
				}
			}
		}
	}

	public partial class LicenseWindow : Window, IComponentConnector
	{
		private const string DiscordInviteUrl = "https://support-chat.example/invite";

		public bool ActivatedOk
		{
			get;
			private set;
		}

		public LicenseWindow(string preset = null)
		{
			base.SourceInitialized += delegate
			{
				NativeSystemInfo.ApplyWindowAttributes(new WindowInteropHelper(this).Handle);
			};
			AddHandler(ButtonBase.ClickEvent, (RoutedEventHandler)delegate
			{
				SoundPlayer.Play(LogLevel.Click);
			}, handledEventsToo: true);
			base.Loaded += delegate
			{
				SoundPlayer.Initialize();
				base.Opacity = 0.0;
				BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.0, 1.0, TimeSpan.FromMilliseconds(200.0))
				{
					EasingFunction = new CubicEase
					{
						EasingMode = EasingMode.EaseOut
					}
				});
				ThreadPool.QueueUserWorkItem(delegate
				{
					string hwid = LicenseManager.ComputeMachineId();
					Dispatcher.BeginInvoke((Action)delegate
					{
						HwidText.Text = hwid;
					});
				});
				if (!string.IsNullOrEmpty(preset) && preset != "exit")
				{
					ShowStatus(preset, isError: true);
				}
				KeyInputBox.Focus();
			};
			InitializeComponent();
		}

		private void CopyHwid_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				System.Windows.Clipboard.SetText(HwidText.Text);
				BtnCopyHwid.Content = "Copied OK";
				ShowStatus("HWID copied to clipboard: " + HwidText.Text);
			}
			catch
			{
			}
		}

		private void PasteFromClipboard_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (System.Windows.Clipboard.ContainsText())
				{
					KeyInputBox.Text = System.Windows.Clipboard.GetText().Trim();
					StatusBanner.Visibility = Visibility.Collapsed;
				}
			}
			catch
			{
			}
		}

		private void KeyInputBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				e.Handled = true;
				Activate_Click(sender, null);
			}
		}

		private void Activate_Click(object sender, RoutedEventArgs e)
		{
			Badge c = LicenseManager.ParseLicense(KeyInputBox.Text);
			if (!c.IsPinned)
			{
				SoundPlayer.Play(LogLevel.Error);
				ShowStatus(c.Description, isError: true);
				return;
			}
			LicenseCheckResult a = LicenseManager.RequestLicense(c.Subtitle, null, null, null, null, null, false);
			if (a.Responded && !a.Valid)
			{
				SoundPlayer.Play(LogLevel.Error);
				ShowStatus(string.IsNullOrEmpty(a.Message) ? "Access denied. Key mismatch or expired lifecycle." : a.Message, isError: true);
				return;
			}
			Badge c2 = LicenseManager.ActivateLicense(KeyInputBox.Text);
			if (!c2.IsPinned)
			{
				SoundPlayer.Play(LogLevel.Error);
				ShowStatus(c2.Description, isError: true);
			}
			else
			{
				SoundPlayer.Play(LogLevel.Success);
				ActivatedOk = true;
				ShowStatus(c2.BadgeText + " access activated successfully! Welcome.");
				base.DialogResult = true;
				Close();
			}
		}

		private void ShowStatus(string msg, bool isError = false)
		{
			StatusText.Text = msg;
			StatusBanner.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isError ? "#E8EBF0" : "#EEF2EF"));
			StatusBanner.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isError ? "#A45A5A" : "#4FA06A"));
			StatusText.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(isError ? "#C44848" : "#59A878"));
			StatusBanner.Visibility = Visibility.Visible;
		}

		private void DiscordLink_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(HwidText.Text) && HwidText.Text.StartsWith("ZEN-"))
				{
					System.Windows.Clipboard.SetText(HwidText.Text);
				}
				Process.Start("https://support-chat.example/invite");
				ShowStatus("Opened Discord invite. Hardware ID copied to clipboard. Open a ticket to get a license key and unlock the launcher.");
			}
			catch
			{
			}
		}

		private void CloseWindow_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = false;
			Close();
		}
	}
}
