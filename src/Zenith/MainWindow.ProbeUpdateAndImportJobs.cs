/*
 * Provides small state-carrying helper classes for MainWindow that connect background jobs to the
 * UI. The Run methods do their slow work on the calling thread and then post their UI changes
 * through the window's Dispatcher with BeginInvoke. The Apply methods change WPF controls, so they
 * must run on the window's dispatcher thread. Most completion and failure handlers clear the
 * shared isBusy flag so that the window can start another job. LaunchSetupWorker uses timer ticks
 * to alternate between running a queued UI action and saving the rendered window as a PNG.
 */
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
		private sealed partial class BiosFixCompletion
		{
			internal void Apply()
			{
				// The window fields are assigned first because the Show, Refresh and Render calls
				// below read the new values.
				Window.lastBiosFix = Options;
				Window.systemInfo = Profile;
				Window.hwAlerts = Items;
				// rebootNeeded is only set here and never cleared, so a restart that is already
				// pending survives a fix that needs no restart.
				if (Options.RestartNeeded)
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
				// HasFixes chooses between the "restart to finish" message and the "nothing to
				// change" message.
				Window.ShowToast(Options.HasFixes ? ("BIOS auto-fix applied: " + Options.Summary + ". Restart to finish.") : "BIOS auto-fix found nothing to change.", false);
			}
		}

		private sealed class BiosProgressUpdate
		{
			public string msg;

			public int pct;

			public MainWindow window;

			/// <summary>
			/// pct goes straight into the bar's Value, so it must already be on the bar's scale.
			/// </summary>
			internal void Apply()
			{
				window.BiosProgressTxt.Text = msg;
				window.BiosProgressBar.Value = pct;
			}
		}

		private sealed class UpdateCheckWorker
		{
			public MainWindow window;

			public bool showResult;

			internal void Run(object state)
			{
				// The dispatcher is read before the blocking CheckForUpdate call, and only the UI
				// changes are posted back to it.
				Dispatcher dispatcher = window.Dispatcher;
				UpdateInfo result = UpdateService.CheckForUpdate();
				dispatcher.BeginInvoke((Action)delegate
				{
					if (window.BtnCheckAppUpdate != null)
					{
						window.BtnCheckAppUpdate.IsEnabled = true;
					}
					// pendingAppUpdate and the Update Ready button are set even when showResult is
					// false, so a silent check still offers the update, and showResult only
					// decides whether a toast appears.
					if (result.IsUpdateAvailable)
					{
						window.pendingAppUpdate = result;
						if (window.BtnUpdateReady != null)
						{
							window.BtnUpdateReady.Content = "Update Ready: v" + result.LatestVersion;
							window.BtnUpdateReady.Visibility = Visibility.Visible;
						}
						if (showResult)
						{
							window.ShowToast("Launcher update available! You are on v" + LicenseManager.AppVersion + " and the newest is v" + result.LatestVersion + ". Go to [Settings] to update.", false);
						}
					}
					else if (showResult)
					{
						// If no update is found, a non-empty ErrorMessage means the check failed;
						// otherwise the user is told they are up to date.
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
				// Each progress report is posted on its own, so ("Downloading", 40) shows as
				// "Downloading -- 40%" without blocking the download.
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
					// On success the app shuts down without clearing isBusy. On failure the busy
					// state is cleared, the loading overlay fades, and Item2 is shown as the
					// error.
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
				// The panel is made visible on every report because the first report may arrive
				// while it is collapsed, and each control is null-checked before use.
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
				// The capture controls are restored and the panels re-rendered before the result
				// is checked, so a failed capture also leaves the UI usable.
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
				// A null snapshot and an invalid snapshot both lead to the failure toast.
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
				// The running flag and button label are reset before the result is checked, so the
				// probe can be run again even if the result did not complete. An incomplete result
				// leaves lastDpcResult unchanged and shows no toast.
				window.dpcProbeRunning = false;
				window.BtnRunDpcProbe.Content = "Run DPC Probe";
				if (window.DpcProgressPanel != null)
				{
					window.DpcProgressPanel.Visibility = Visibility.Collapsed;
				}
				if (probeResult != null && probeResult.Completed)
				{
					window.lastDpcResult = probeResult;
					// Only the first completed probe becomes the baseline and is written to
					// history; later runs update lastDpcResult only.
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
				// This mirrors the completion reset and puts ex.Message in the toast.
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

			public Tuple<string, string> summary;

			public MainWindow window;

			internal void Apply()
			{
				window.isBusy = false;
				// Item2 of summary is the value the dashboard is refreshed with, so summary must
				// not be null.
				window.RefreshDashboard(summary.Item2);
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
			/// <summary>
			/// Same shape as DriverUpdateCompletion, used for the GPU driver path.
			/// </summary>
			public string message;

			public Tuple<string, string> summary;

			public MainWindow window;

			internal void Apply()
			{
				window.isBusy = false;
				window.RefreshDashboard(summary.Item2);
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
					// The import, cache reset, acceleration target reload and refresh of each
					// tweak all run on the worker thread; only the final UI changes are posted.
					Tuple<int, int, string> result = ConfigExporter.Import(configPath, window.tweaks, window.boost);
					SystemTweaks.ResetCachedState();
					window.hwaApps = AccelerationSwitcher.GetAccelerationTargets();
					foreach (ComponentStatus item in window.tweaks)
					{
						item.Refresh();
					}
					Tuple<string, string> summary = BenchmarkStore.GetActivePowerPlan();
					window.Dispatcher.BeginInvoke((Action)delegate
					{
						window.isBusy = false;
						// A positive Item1 marks a reboot as pending; for example, a result of (3,
						// _, text) sets rebootNeeded and shows the text as the toast.
						if (result.Item1 > 0)
						{
							window.rebootNeeded = true;
						}
						window.RefreshDashboard(summary.Item2);
						SoundPlayer.Play(LogLevel.Success);
						window.ShowToast(result.Item3, false);
					});
				}
				catch (Exception ex)
				{
					// Any exception thrown during import or refresh ends up here; if it comes
					// after hwaApps was assigned, that new value stays in place.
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
			public string tweakName;

			internal bool Matches(ComponentStatus x)
			{
				// Used as a predicate over tweaks, so "GameMode" matches "gamemode".
				return string.Equals(x.Name, tweakName, StringComparison.OrdinalIgnoreCase);
			}
		}

		private sealed class LaunchSetupWorker
		{
			public string shotsDir;

			public Tuple<string, Action>[] shotQueue;

			public int shotIdx;

			public bool isPrimed;

			public DispatcherTimer shotTimer;

			public MainWindow window;

			internal void OnTick(object s, EventArgs ev)
			{
				// Each queue entry takes two ticks: an unprimed tick runs the action and forces
				// layout, and the next tick captures the screen. Three entries therefore take six
				// ticks, and a seventh stops the timer and shuts down.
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
					// The index is read before it is incremented, so the file name belongs to the
					// action that has just run.
					int num = shotIdx++;
					try
					{
						DpiScale dpi = VisualTreeHelper.GetDpi(window);
						// Pixel size is the layout size times the DPI scale; for example, 1000x700
						// at 1.5 gives 1500x1050. Math.Max keeps both sides at least 1.
						int pixelWidth = Math.Max(1, (int)(window.ActualWidth * dpi.DpiScaleX));
						int pixelHeight = Math.Max(1, (int)(window.ActualHeight * dpi.DpiScaleY));
						RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, dpi.PixelsPerInchX, dpi.PixelsPerInchY, PixelFormats.Pbgra32);
						renderTargetBitmap.Render(window.RootBorder);
						PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
						pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
						using (FileStream stream = File.Create(Path.Combine(shotsDir, shotQueue[num].Item1)))
						{
							pngBitmapEncoder.Save(stream);
						}
					}
					catch (Exception ex)
					{
						// The index has already moved forward, so a failed capture is logged and
						// the sequence goes on to the next entry.
						Logger.Write("Failed to render RootBorder screenshot: " + ex.Message);
					}
				}
			}
		}
	}
}
