/*
 * Runs the window's proof-capture, proof-image, profile-mode and configuration import/export
 * actions from button handlers. A capture goes through BeginCapture into inGameProof, and
 * OnCopyImageClick reads the saved before/after score cards back through
 * BenchmarkRunner.LoadProofs to render and copy a report image. The gaming, quiet and import
 * actions share the isBusy flag with the rest of the window: each handler returns early while it
 * is set, sets it itself, and then hands the work to a thread-pool callback so the UI thread is
 * not blocked.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

using App.Data;

namespace Zenith
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Starts one capture for the given phase, silently doing nothing while a proof capture or
        /// a benchmark is already running so the two never overlap.
        /// </summary>
        private void BeginCapture(string phase)
        {
            if (this.inGameProof.IsRunning || this.bench.IsRunning)
            {
                return;
            }
            // Live FPS monitoring is queued to stop before the capture starts.
            this.QueueStopLiveGameFps();
            // Each control is null-checked, so this also runs when a button or panel is absent
            // from the window.
            if (BtnCapBefore != null)
            {
                BtnCapBefore.IsEnabled = false;
            }
            if (BtnCapAfter != null)
            {
                BtnCapAfter.IsEnabled = false;
            }
            if (BtnCapStop != null)
            {
                BtnCapStop.Visibility = System.Windows.Visibility.Visible;
            }
            if (ProofCapProgressPanel != null)
            {
                ProofCapProgressPanel.Visibility = System.Windows.Visibility.Visible;
            }
            if (ProofCapProgressBar != null)
            {
                ProofCapProgressBar.Value = 0.0;
            }
            if (ProofCapStatusTxt != null)
            {
                ProofCapStatusTxt.Text = Resources2.Strings.iV() + phase.ToUpperInvariant() + Resources2.Strings.iv();
            }
            // The phase, the literal 60 and the window's games collection are passed unchanged to
            // the capture runner.
            this.inGameProof.Start(phase, 60, this.games);
        }

        
        private void OnCaptureBeforeClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.BeginCapture(Resources2.Strings.iW());
        }

        
        private void OnCaptureAfterClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.BeginCapture(Resources2.Strings.iw());
        }

        
        /// <summary>
        /// Asks the running capture to stop rather than ending it here, so it winds down on its own
        /// path.
        /// </summary>
        private void OnCaptureStopClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.inGameProof.RequestStop();
        }

        
        private void OnClearProofClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Removes the saved proofs and re-renders the proof panels right away, so the panels
            // do not keep showing stale results.
            global::Benchmarking.BenchmarkRunner.DeleteProof();
            this.RenderProofPanels();
            this.ShowToast(Resources2.Strings.iX(), false);
        }

        
        private void OnCopyImageClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                System.Tuple<global::Benchmarking.ScoreCard, global::Benchmarking.ScoreCard> tuple = global::Benchmarking.BenchmarkRunner.LoadProofs();
                global::Benchmarking.ScoreCard before = tuple.Item1;
                global::Benchmarking.ScoreCard after = tuple.Item2;
                // Rendering goes ahead if either saved card is valid. Only when both are null or
                // invalid does the code build an "after" card from lastReport, and if that report
                // has no FPS data it shows an error toast and copies nothing.
                if (before == null || !before.IsValid)
                {
                    if (after == null || !after.IsValid)
                    {
                        if (this.lastReport != null && this.lastReport.HasFps)
                        {
                            // In this fallback, before stays as loaded, which may be null or
                            // invalid, and Seconds is clamped to at least 1. For example, a 0.4 s
                            // report truncates to 0 and is stored as 1.
                            after = new global::Benchmarking.ScoreCard
                            {
                                Mode = Resources2.Strings.iw(),
                                GameName = (string.IsNullOrEmpty(this.lastReport.Label) ? Resources2.Strings.ix() : this.lastReport.Label),
                                Recorded = this.lastReport.Ended,
                                Seconds = Math.Max(1, (int)this.lastReport.Duration.TotalSeconds),
                                FrameCount = this.lastReport.FrameCount,
                                AverageFps = this.lastReport.AverageFps,
                                OnePercentLowFps = this.lastReport.OnePercentLowFps,
                                PointOnePercentLowFps = this.lastReport.MaxFps,
                                AverageFrameMs = this.lastReport.MedianFps,
                                MaxFrameMs = this.lastReport.FrameTimeVariance,
                                StutterCount = this.lastReport.StutterCount
                            };
                        }
                        else
                        {
                            this.ShowToast(Resources2.Strings.iY(), true);
                            return;
                        }
                    }
                }
                // Renders the report to a file and returns its path, which is then loaded as a
                // bitmap.
                string imagePath = global::Benchmarking.ReportRenderer.RenderReport(this.systemInfo, before, after, null);
                try
                {
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // OnLoad reads the whole image during EndInit, so the file is not held open
                    // afterward. Freeze makes the bitmap read-only before it goes to the
                    // clipboard.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.UriSource = new Uri(imagePath);
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                    System.Windows.Clipboard.SetImage(bitmapImage);
                }
                catch (Exception ex)
                {
                    // A clipboard or load failure is reported with its own message and returns
                    // before the success sound plays.
                    this.ShowToast("Could not copy the proof image: " + ex.Message, true);
                    return;
                }
                global::Acceleration.SoundPlayer.Play(global::Acceleration.LogLevel.Success);
                this.ShowToast(Resources2.Strings.iy(), false);
            }
            catch (Exception ex)
            {
                this.ShowToast(Resources2.Strings.iZ() + ex.Message, true);
            }
        }

        
        /// <summary>
        /// Shows which profile mode is active and highlights the matching button; it returns at
        /// once if the badge text element is missing.
        /// </summary>
        private void UpdateProfileModeBadge()
        {
            if (ProfileModeBadgeTxt == null)
            {
                return;
            }
            global::Acceleration.AppSettings settings = global::Acceleration.SettingsStore.Load();
            // The quiet state comes from a case-insensitive comparison of the saved Language
            // setting against a resource string, and the settings are reloaded from the store on
            // every call.
            bool quiet = string.Equals(settings.Language, Resources2.Strings.iz(), StringComparison.OrdinalIgnoreCase);
            ProfileModeBadgeTxt.Text = (quiet ? Resources2.Strings.Ja() : Resources2.Strings.JA());
            if (BtnModeGaming != null)
            {
                // The two buttons always get opposite styles from the same pair of resource keys,
                // so exactly one of them looks selected.
                BtnModeGaming.Style = (System.Windows.Style)this.FindResource(quiet ? Resources2.Strings.az() : Resources2.Strings.aZ());
            }
            if (BtnModeQuiet != null)
            {
                BtnModeQuiet.Style = (System.Windows.Style)this.FindResource(quiet ? Resources2.Strings.aZ() : Resources2.Strings.az());
            }
        }

        
        private void OnApplyGamingClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Requires loaded system info and an idle window before the licence check runs.
            if (this.isBusy || this.systemInfo == null)
            {
                return;
            }
            if (!this.RequireProLicense(Resources2.Strings.JB()))
            {
                return;
            }
            // isBusy is set on the UI thread before the work is queued, so a second click arriving
            // before the worker starts returns early.
            this.isBusy = true;
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.ApplyGamingMode));
        }

        
        private void OnApplyQuietClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same guard as the gaming handler, with a different licence prompt string.
            if (this.isBusy || this.systemInfo == null)
            {
                return;
            }
            if (!this.RequireProLicense(Resources2.Strings.Jb()))
            {
                return;
            }
            this.isBusy = true;
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.ApplyQuietMode));
        }

        
        private void OnExportClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Title = Resources2.Strings.JC(),
                    Filter = Resources2.Strings.Jc(),
                    FileName = Resources2.Strings.JD() + DateTime.Now.ToString(Resources2.Strings.Jd()) + Resources2.Strings.JE()
                };
                // ShowDialog returns a nullable bool, so the comparison with true treats both
                // cancel and null as doing nothing.
                if (saveFileDialog.ShowDialog() == true)
                {
                    // The export combines the tweaks list with freshly loaded settings and writes
                    // them as UTF-8 without a byte-order mark.
                    string contents = global::Benchmarking.ConfigExporter.Export(this.tweaks, global::Acceleration.SettingsStore.Load());
                    File.WriteAllText(saveFileDialog.FileName, contents, new UTF8Encoding(false));
                    global::Acceleration.SoundPlayer.Play(global::Acceleration.LogLevel.Success);
                    this.ShowToast(Resources2.Strings.Je() + Path.GetFileName(saveFileDialog.FileName) + Resources2.Strings.Gj(), false);
                }
            }
            catch (Exception ex)
            {
                this.ShowToast(Resources2.Strings.JF() + ex.Message, true);
            }
        }

        
        private void OnImportClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The busy check comes before the licence check and the file dialog, so no dialog
            // opens while other work is running.
            if (this.isBusy) return;
            if (!this.RequireProLicense(Resources2.Strings.Jf())) return;

            OpenFileDialog dlg = new OpenFileDialog
            {
                Title = Resources2.Strings.JG(),
                Filter = Resources2.Strings.Jc()
            };
            if (dlg.ShowDialog() != true) return;

            string json;
            // A failed read is reported here and ends the import before isBusy is set, so the
            // window stays usable.
            try
            {
                json = File.ReadAllText(dlg.FileName, Encoding.UTF8);
            }
            catch (Exception readErr)
            {
                this.ShowToast(Resources2.Strings.Jg() + readErr.Message, true);
                return;
            }

            this.isBusy = true;
            this.ShowToast(Resources2.Strings.JH(), false);

            // The worker gets the file path and the window, not the text read above; isBusy stays
            // set from here on for the queued worker.
            System.Threading.ThreadPool.QueueUserWorkItem(new ConfigImportWorker { configPath = dlg.FileName, window = this }.Run);
        }
    }
}
