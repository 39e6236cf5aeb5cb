using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using App.Data;
using Acceleration;

namespace Zenith
{
    public partial class MainWindow : System.Windows.Window
    {

        private sealed partial class OptimizeAllJob
        {
            public void Run(object ba)
            {
                int bb;
                int bc;
                Zenith.MainWindow.OptimizeAllJob.OptimizeAllProgress bf;
                long bg;
                Zenith.MainWindow.OptimizeAllJob.OptimizeAllSummary bi = new Zenith.MainWindow.OptimizeAllJob.OptimizeAllSummary();
                bi.Job = this;
                bi.SuccessCount = 0;
                bi.SavedBytes = 0L;
                bb = System.Math.Max(1, PendingTweaks.Count + 3);
                bc = 0;
                foreach (ComponentStatus bd in PendingTweaks)
                {
                    bf = new Zenith.MainWindow.OptimizeAllJob.OptimizeAllProgress();
                    bf.Summary = bi;
                    bf.Job = this;
                    bc = bc + 1;
                    bf.StepName = bd.Description;
                    bf.Percent = System.Math.Min(85, (int)(bc * 80.0 / bb) + 5);
                    Owner.Dispatcher.BeginInvoke((System.Delegate)new System.Action(bf.UpdateProgress));
                    try
                    {
                        bd.onInstall();
                        bd.Refresh();
                        if (bd.IsReady)
                        {
                            bi.SuccessCount = bi.SuccessCount + 1;
                            if (bd.IsInstalled)
                            {
                                Owner.rebootNeeded = true;
                                SettingsStore.ExcludeFiles((System.Collections.Generic.IEnumerable<string>)new[] { bd.Name });
                            }
                            Logger.Write(Resources2.Strings.BEH() + bd.Description);
                        }
                    }
                    catch (System.Exception be)
                    {
                        Logger.Write(Resources2.Strings.BEh() + bd.Description + Resources2.Strings.aAS() + be.Message);
                    }
                }
                Owner.Dispatcher.BeginInvoke((System.Delegate)new System.Action(ShowFinalStatus));
                try
                {
                    PriorityManager.ApplyDefaultPriorities(Owner.systemInfo, Owner.games);
                }
                catch
                {
                }
                try
                {
                    AccelerationSwitcher.ReapplyAllTargets();
                }
                catch
                {
                }
                Owner.boost.AutoBoostOnGame = true;
                Owner.boost.LockTimer = true;
                Owner.boost.LimitBackgroundHogs = true;
                Owner.boost.AutoPurgeStandby = true;
                try
                {
                    bg = Owner.boost.PurgeStandby(false);
                    if (bg > 0L)
                        bi.SavedBytes = bg;
                }
                catch
                {
                }
                SystemTweaks.ResetCachedState();
                Owner.LoadHardwareProfile();
                Owner.hwaApps = AccelerationSwitcher.GetAccelerationTargets();
                Owner.cpuPrioItems = PriorityManager.GetProcessEntries(Owner.games);
                foreach (ComponentStatus bh in Owner.tweaks)
                    bh.Refresh();
                bi.Result = BenchmarkStore.GetSummary();
                bi.DetectedCount = ServiceManager.CountProcesses();
                bi.TweakCount = BenchmarkStore.A(Owner.tweaks);
                bi.Score = NativeSystemInfo.GetUserCpuSeconds();
                Owner.Dispatcher.BeginInvoke((System.Delegate)new System.Action(bi.ShowSummary));
            }

            private void ShowFinalStatus()
            {
                if (Owner.HomeProgressTxt != null)
                    Owner.HomeProgressTxt.Text = Resources2.Strings.BEI();
                if (Owner.HomeProgressBar != null)
                    Owner.HomeProgressBar.Value = (double)88;
            }

            private sealed class OptimizeAllSummary
            {
                public Zenith.MainWindow.OptimizeAllJob Job;
                public int SuccessCount;
                public long SavedBytes;
                public System.Tuple<string, string> Result;
                public int DetectedCount;
                public int TweakCount;
                public double Score;

                public OptimizeAllSummary()
                {
                }

                public void ShowSummary()
                {
                    if (SuccessCount > 0)
                        Job.Owner.rebootNeeded = true;
                    Job.Owner.isBusy = false;
                    if (Job.Owner.BtnOptimizeAll != null)
                        Job.Owner.BtnOptimizeAll.IsEnabled = true;
                    if (Job.Owner.HomeProgressPanel != null)
                        Job.Owner.HomeProgressPanel.Visibility = System.Windows.Visibility.Collapsed;
                    if (Job.Owner.HomeProofBanner != null && Job.Owner.HomeProofTxt != null)
                    {
                        System.Collections.Generic.List<string> ba = new System.Collections.Generic.List<string>();
                        ba.Add(Resources2.Strings.Bfo() + Job.TotalCount + Resources2.Strings.il() + this.TweakCount + Resources2.Strings.bq());
                        if (SuccessCount > 0)
                            ba.Add(Resources2.Strings.arS() + SuccessCount + Resources2.Strings.BfP() + (SuccessCount == 1 ? Resources2.Strings.DefaultText() : Resources2.Strings.al()));
                        ba.Add(Resources2.Strings.Bfp() + Score.ToString(Resources2.Strings.FF()) + Resources2.Strings.Dh());
                        ba.Add(Resources2.Strings.BfQ() + Job.DoneCount + Resources2.Strings.il() + this.DetectedCount);
                        if (SavedBytes > 0L)
                            ba.Add(Resources2.Strings.Bfq() + SavedBytes + Resources2.Strings.Beh());
                        Job.Owner.HomeProofTxt.Text = Resources2.Strings.BfR() + string.Join(Resources2.Strings.Nb(), ba.ToArray());
                        Job.Owner.HomeProofBanner.Visibility = System.Windows.Visibility.Visible;
                    }
                    Job.Owner.RefreshDashboard(Result.Item2);
                    Job.Owner.RefreshTelemetryTick((System.Object)null, (System.EventArgs)null);
                    Job.Owner.PushCloudData(true, (HistoryEntry)null);
                    SoundPlayer.Play(LogLevel.Success);
                    Job.Owner.ShowToast(SuccessCount > 0 ? Resources2.Strings.BfS() + SuccessCount + Resources2.Strings.Bfs() : Resources2.Strings.Bfr(), false);
                }
            }

            private sealed class OptimizeAllProgress
            {
                public Zenith.MainWindow.OptimizeAllJob.OptimizeAllSummary Summary;
                public Zenith.MainWindow.OptimizeAllJob Job;
                public string StepName;
                public int Percent;

                public OptimizeAllProgress()
                {
                }

                public void UpdateProgress()
                {
                    if (Job.Owner.HomeProgressTxt != null)
                        Job.Owner.HomeProgressTxt.Text = Resources2.Strings.acn() + StepName;
                    if (Job.Owner.HomeProgressBar != null)
                        Job.Owner.HomeProgressBar.Value = Percent;
                }
            }
        }

        private sealed class QuickOptimizeJob
        {
            public System.Collections.Generic.List<ComponentStatus> Tweaks;
            public Zenith.MainWindow Owner;
            public string Label;
            public System.Func<ComponentStatus, bool> TweakFilter;
            public bool TuneSystem;
            public bool TuneBoost;
            public bool CleanBloat;

            public bool IsRunnable(ComponentStatus ba)
            {
                return ba.IsDetected && ba.IsVisible && !ba.IsReady && TweakFilter(ba);
            }

            public void Run(object ba)
            {
                string be;
                Zenith.MainWindow.QuickOptimizeJob.QuickOptimizeSummary bh = new Zenith.MainWindow.QuickOptimizeJob.QuickOptimizeSummary();
                bh.Job = this;
                bh.SuccessCount = 0;
                foreach (ComponentStatus bb in Tweaks)
                {
                    try
                    {
                        bb.onInstall();
                        bb.Refresh();
                        if (bb.IsReady)
                        {
                            bh.SuccessCount = bh.SuccessCount + 1;
                            if (bb.IsInstalled)
                            {
                                Owner.rebootNeeded = true;
                                SettingsStore.ExcludeFiles((System.Collections.Generic.IEnumerable<string>)new[] { bb.Name });
                            }
                        }
                    }
                    catch (System.Exception bc)
                    {
                        Logger.Write(Resources2.Strings.BEi() + Label + Resources2.Strings.BEJ() + bb.Description + Resources2.Strings.aAS() + bc.Message);
                    }
                }
                if (TuneSystem)
                {
                    try
                    {
                        PriorityManager.ApplyDefaultPriorities(Owner.systemInfo, Owner.games);
                    }
                    catch
                    {
                    }
                }
                if (TuneBoost)
                {
                    Owner.boost.AutoBoostOnGame = true;
                    Owner.boost.LockTimer = true;
                    Owner.boost.AutoPurgeStandby = true;
                }
                if (CleanBloat)
                {
                    try
                    {
                        AccelerationSwitcher.ReapplyAllTargets();
                    }
                    catch
                    {
                    }
                    try
                    {
                        if (Owner.bloatItems != null && System.Linq.Enumerable.Any<ConfigEntry>((System.Collections.Generic.IEnumerable<ConfigEntry>)Owner.bloatItems, (System.Func<ConfigEntry, bool>)(item => item.IsEnabled)))
                            BloatRemover.RemoveSelected(Owner.bloatItems, null);
                    }
                    catch
                    {
                    }
                    try
                    {
                        foreach (StartupEntry bd in Owner.startupItems)
                        {
                            if (bd.IsEnabled && !bd.IsHighRisk)
                            {
                                if (bd.Category == Resources2.Strings.Hv() || bd.Category == Resources2.Strings.HW() || bd.Category == Resources2.Strings.Hw() || bd.Category == Resources2.Strings.HX())
                                    StartupScanner.SetEntryEnabled(bd, false, out be);
                            }
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        foreach (CleanupTarget bf in System.Linq.Enumerable.ToList<CleanupTarget>(System.Linq.Enumerable.Where<CleanupTarget>((System.Collections.Generic.IEnumerable<CleanupTarget>)Owner.cleanTargets, (System.Func<CleanupTarget, bool>)(item => item.IsTemporary))))
                            StartupScanner.CleanTarget(bf);
                    }
                    catch
                    {
                    }
                    Owner.boost.LimitBackgroundHogs = true;
                    try
                    {
                        Owner.boost.PurgeStandby(false);
                    }
                    catch
                    {
                    }
                }
                SystemTweaks.ResetCachedState();
                Owner.LoadHardwareProfile();
                Owner.hwaApps = AccelerationSwitcher.GetAccelerationTargets();
                Owner.cpuPrioItems = PriorityManager.GetProcessEntries(Owner.games);
                Owner.bloatItems = BloatRemover.LoadItems();
                Owner.startupItems = StartupScanner.CollectEntries();
                Owner.cleanTargets = StartupScanner.GetCleanupTargets();
                foreach (ComponentStatus bg in Owner.tweaks)
                    bg.Refresh();
                bh.Result = BenchmarkStore.GetSummary();
                Owner.Dispatcher.BeginInvoke((System.Delegate)new System.Action(bh.ShowSummary));
            }

            private sealed class QuickOptimizeSummary
            {
                public Zenith.MainWindow.QuickOptimizeJob Job;
                public int SuccessCount;
                public System.Tuple<string, string> Result;

                public QuickOptimizeSummary()
                {
                }

                public void ShowSummary()
                {
                    if (SuccessCount > 0)
                        Job.Owner.rebootNeeded = true;
                    Job.Owner.isBusy = false;
                    Job.Owner.RefreshDashboard(Result.Item2);
                    Job.Owner.RefreshTelemetryTick((System.Object)null, (System.EventArgs)null);
                    SoundPlayer.Play(LogLevel.Success);
                    Job.Owner.ShowToast(Job.Label + Resources2.Strings.BfT() + (SuccessCount > 0 ? Resources2.Strings.cP() + SuccessCount + Resources2.Strings.Bft() : Resources2.Strings.Gj()), false);
                }
            }
        }

        private sealed class SectionFilterState
        {
            public string Category;

            public SectionFilterState()
            {
            }

            public bool Matches(ComponentStatus ba)
            {
                return ba.IsDetected && ba.Location == Category;
            }
        }
        private sealed class CategoryGroupContext
        {
            public Zenith.MainWindow Window;
            public string CategoryName;

            public CategoryGroupContext()
            {
            }
        }

        private sealed class CategoryHeaderState
        {
            public Zenith.MainWindow.CategoryGroupContext State;
            public System.Windows.Controls.Border Border;
            public System.Windows.Controls.TextBlock Label;
            public System.Windows.Controls.StackPanel Panel;

            public void OnMouseEnter(object ba, System.Windows.Input.MouseEventArgs bb)
            {
                Border.Background = (System.Windows.Media.Brush)Zenith.MainWindow.CreateBrush(Resources2.Strings.BEj());
            }

            public void OnMouseLeave(object ba, System.Windows.Input.MouseEventArgs bb)
            {
                Border.Background = (System.Windows.Media.Brush)System.Windows.Media.Brushes.Transparent;
            }

            public void OnMouseDown(object ba, System.Windows.Input.MouseButtonEventArgs bb)
            {
                SoundPlayer.Play(LogLevel.Click);
                if (State.Window.expandedOptionalCats.Contains(State.CategoryName))
                {
                    State.Window.expandedOptionalCats.Remove(State.CategoryName);
                    Panel.Visibility = System.Windows.Visibility.Collapsed;
                    Label.Text = Resources2.Strings.bM();
                }
                else
                {
                    State.Window.expandedOptionalCats.Add(State.CategoryName);
                    Panel.Visibility = System.Windows.Visibility.Visible;
                    Label.Text = Resources2.Strings.bm();
                }
            }
        }

        private sealed class StutterScanFinish
        {
            public MetricsHistory Result;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.lastStutterScan = Result;
                Owner.stutterScanning = false;
                Owner.RefreshTweakCounts();
                Owner.RebuildTweaksList();
                SoundPlayer.Play((LogLevel)((Result.Fps == 0) ? 4 : 0));
                Owner.ShowToast((Result.Fps == 0) 
                    ? Resources2.Strings.BEL() 
                    : Resources2.Strings.BF() + Result.Fps + Resources2.Strings.BEK() + Result.Ping + Resources2.Strings.BEk(), false);
            }
        }

        private sealed class ScanBoostJob
        {
            public Zenith.MainWindow Owner;
            public ProfileSettings Profile;

            public void Run(object ba)
            {
                Zenith.MainWindow.ScanBoostJob.ScanBoostConfigure bb;
                Zenith.MainWindow.ScanBoostJob.ScanBoostSummary bd = new Zenith.MainWindow.ScanBoostJob.ScanBoostSummary();
                bd.Job = this;
                bd.Enabled = ReportBuilder.TryApplyFix(Profile, Owner.systemInfo, Owner.tweaks, Owner.boost);
                SystemTweaks.ResetCachedState();
                try
                {
                    bb = new Zenith.MainWindow.ScanBoostJob.ScanBoostConfigure();
                    bb.Summary = bd;
                    bb.Job = this;
                    bb.Result = BenchmarkStore.GetSummary();
                    SettingsStore.Update((Action<AppSettings>)bb.Apply);
                }
                catch
                {
                }
                Owner.hwaApps = AccelerationSwitcher.GetAccelerationTargets();
                Owner.cpuPrioItems = PriorityManager.GetProcessEntries(Owner.games);
                foreach (ComponentStatus bc in Owner.tweaks)
                    bc.Refresh();
                bd.Result = ReportBuilder.BuildReport(Owner.systemInfo, Owner.tweaks, Owner.boost);
                Owner.Dispatcher.BeginInvoke((System.Delegate)new System.Action(bd.ShowSummary));
            }

            private sealed class ScanBoostSummary
            {
                public Zenith.MainWindow.ScanBoostJob Job;
                public bool Enabled;
                public MetricsHistory Result;

                public ScanBoostSummary()
                {
                }

                public void ShowSummary()
                {
                    if (Enabled)
                        Job.Owner.rebootNeeded = true;
                    Job.Owner.lastStutterScan = Result;
                    Job.Owner.isBusy = false;
                    Job.Owner.RefreshDashboard((string)null);
                    SoundPlayer.Play((LogLevel)((Enabled ? 4 : 5)));
                    Job.Owner.ShowToast(Enabled ? Resources2.Strings.Bfu() + Job.Profile.ProfileId + Resources2.Strings.Hu() : Resources2.Strings.BfU() + Job.Profile.ProfileId, (Enabled ^ true));
                }
            }

            private sealed class ScanBoostConfigure
            {
                public Zenith.MainWindow.ScanBoostJob.ScanBoostSummary Summary;
                public Zenith.MainWindow.ScanBoostJob Job;
                public System.Tuple<string, string> Result;

                public ScanBoostConfigure()
                {
                }

                public void Apply(AppSettings ba)
                {
                    ba.ShowNotifications = Job.Owner.boost.LimitBackgroundHogs;
                    ba.Enabled = true;
                    if (Result != null && !string.IsNullOrEmpty(Result.Item1))
                        ba.TargetFolder = Result.Item1;
                }
            }
        }

        private sealed class ScanAllJob
        {
            public System.Collections.Generic.List<ProfileSettings> Items;
            public Zenith.MainWindow Owner;

            public void Run(object ba)
            {
                Zenith.MainWindow.ScanAllJob.ScanAllConfigure bc;
                Zenith.MainWindow.ScanAllJob.ScanAllSummary be = new Zenith.MainWindow.ScanAllJob.ScanAllSummary();
                be.Job = this;
                be.MatchCount = 0;
                foreach (ProfileSettings bb in Items)
                {
                    if (ReportBuilder.TryApplyFix(bb, Owner.systemInfo, Owner.tweaks, Owner.boost))
                        be.MatchCount = be.MatchCount + 1;
                }
                SystemTweaks.ResetCachedState();
                try
                {
                    bc = new Zenith.MainWindow.ScanAllJob.ScanAllConfigure();
                    bc.Summary = be;
                    bc.Job = this;
                    bc.Result = BenchmarkStore.GetSummary();
                    SettingsStore.Update((Action<AppSettings>)bc.Apply);
                }
                catch
                {
                }
                Owner.hwaApps = AccelerationSwitcher.GetAccelerationTargets();
                Owner.cpuPrioItems = PriorityManager.GetProcessEntries(Owner.games);
                foreach (ComponentStatus bd in Owner.tweaks)
                    bd.Refresh();
                be.Result = ReportBuilder.BuildReport(Owner.systemInfo, Owner.tweaks, Owner.boost);
                Owner.Dispatcher.BeginInvoke((System.Delegate)new System.Action(be.ShowSummary));
            }

            private sealed class ScanAllSummary
            {
                public Zenith.MainWindow.ScanAllJob Job;
                public int MatchCount;
                public MetricsHistory Result;

                public ScanAllSummary()
                {
                }

                public void ShowSummary()
                {
                    if (MatchCount > 0)
                        Job.Owner.rebootNeeded = true;
                    Job.Owner.lastStutterScan = Result;
                    Job.Owner.isBusy = false;
                    Job.Owner.FadeOutLoading();
                    Job.Owner.RefreshDashboard((string)null);
                    SoundPlayer.Play(LogLevel.Success);
                    Job.Owner.ShowToast(Resources2.Strings.BfV() + MatchCount + Resources2.Strings.Bfv() + Result.Threshold + Resources2.Strings.BfW(), false);
                }
            }

            private sealed class ScanAllConfigure
            {
                public Zenith.MainWindow.ScanAllJob.ScanAllSummary Summary;
                public Zenith.MainWindow.ScanAllJob Job;
                public System.Tuple<string, string> Result;

                public ScanAllConfigure()
                {
                }

                public void Apply(AppSettings ba)
                {
                    ba.ShowNotifications = Job.Owner.boost.LimitBackgroundHogs;
                    ba.Enabled = true;
                    if (Result != null && !string.IsNullOrEmpty(Result.Item1))
                        ba.TargetFolder = Result.Item1;
                }
            }
        }

        private sealed class CountResultFinish
        {
            public int Count;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.RenderHwaApps();
                SoundPlayer.Play(LogLevel.Success);
                Owner.ShowToast(Resources2.Strings.atz() + Count + Resources2.Strings.BEl(), false);
            }
        }

        private sealed class HwaAppContext
        {
            public UpdateInfo2 Entry;
            public Zenith.MainWindow Owner;

            public void OnClick(object ba, System.Windows.RoutedEventArgs bb)
            {
                Zenith.MainWindow.HwaAppContext.ProfileRunWorker bc = new Zenith.MainWindow.HwaAppContext.ProfileRunWorker();
                bc.Handler = this;
                bc.Elevated = !Entry.IsDefault;
                if (bc.Elevated && !Owner.RequireProLicense(Resources2.Strings.BEM() + Entry.DisplayName + Resources2.Strings.BEm()))
                    return;
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(bc.Run));
            }

            private sealed class ProfileRunWorker
            {
                public Zenith.MainWindow.HwaAppContext Handler;
                public bool Elevated;

                public ProfileRunWorker()
                {
                }

                public void Run(object ba)
                {
                    Zenith.MainWindow.HwaAppContext.ProfileRunWorker.ProfileRunFinish bb = new Zenith.MainWindow.HwaAppContext.ProfileRunWorker.ProfileRunFinish();
                    bb.Worker = this;
                    bb.Handler = Handler;
                    bb.Result = AccelerationSwitcher.ApplyTargetChange(Handler.Entry.Key, Elevated, 1 != 0);
                    bb.Apps = AccelerationSwitcher.GetAccelerationTargets();
                    Handler.Owner.Dispatcher.BeginInvoke((System.Delegate)new System.Action(bb.Apply));
                }

                private sealed class ProfileRunFinish
                {
                    public Zenith.MainWindow.HwaAppContext.ProfileRunWorker Worker;
                    public Zenith.MainWindow.HwaAppContext Handler;
                    public System.Tuple<bool, string> Result;
                    public System.Collections.Generic.List<UpdateInfo2> Apps;

                    public void Apply()
                    {
                        Handler.Owner.hwaApps = Apps;
                        Handler.Owner.RenderHwaApps();
                        Handler.Owner.RefreshTweakCounts();
                        Handler.Owner.RefreshTweakSummary();
                        SoundPlayer.Play((LogLevel)((Result.Item1 ? 4 : 5)));
                        Handler.Owner.ShowToast(Result.Item2, (Result.Item1 ^ true));
                    }
                }
            }
        }

        private sealed class AppsLoadedFinish
        {
            public System.Collections.Generic.List<UpdateInfo2> Apps;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.hwaApps = Apps;
                Owner.RenderHwaApps();
                SoundPlayer.Play(LogLevel.Click);
                Owner.ShowToast(Resources2.Strings.BEN() + Owner.hwaApps.Count + Resources2.Strings.BEn(), false);
            }
        }

        private sealed class ReportFinish
        {
            public System.Tuple<int, int, System.Collections.Generic.List<string>> Counts;
            public System.Collections.Generic.List<UpdateInfo2> Apps;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.hwaApps = Apps;
                Owner.RenderHwaApps();
                SoundPlayer.Play(LogLevel.Success);
                string ba = Counts.Item3.Count > 0 ? Resources2.Strings.BEO() + string.Join(Resources2.Strings.aQ(), Counts.Item3.ToArray()) + Resources2.Strings.BEo() : Resources2.Strings.DefaultText();
                Owner.ShowToast(Resources2.Strings.BEP() + Counts.Item1 + Resources2.Strings.BEp() + Counts.Item2 + Resources2.Strings.BEQ() + ba, false);
            }
        }

        private sealed class CpuItemContext
        {
            public ProcessEntry Entry;
        }

        private sealed class CpuLevelButtonContext
        {
            public Zenith.MainWindow.CpuItemContext Holder;
            public CpuPriorityLevel Profile;
            public Zenith.MainWindow Owner;

            public void OnClick(object ba, System.Windows.RoutedEventArgs bb)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.ApplyLevel));
            }

            public void ApplyLevel(object ba)
            {
                Zenith.MainWindow.CpuLevelButtonContext.CpuPriorityApplyFinish bb = new Zenith.MainWindow.CpuLevelButtonContext.CpuPriorityApplyFinish();
                bb.Worker = this;
                bb.Holder = Holder;
                bb.Success = PriorityManager.ApplyPriority(Holder.Entry.FileName, Profile, 1 != 0);
                bb.Items = PriorityManager.GetProcessEntries(Owner.games);
                Owner.Dispatcher.BeginInvoke((System.Delegate)new System.Action(bb.Apply));
            }

            private sealed class CpuPriorityApplyFinish
            {
                public Zenith.MainWindow.CpuLevelButtonContext Worker;
                public Zenith.MainWindow.CpuItemContext Holder;
                public bool Success;
                public System.Collections.Generic.List<ProcessEntry> Items;

                public void Apply()
                {
                    Worker.Owner.cpuPrioItems = Items;
                    Worker.Owner.RebuildCpuPriorityList();
                    SoundPlayer.Play((LogLevel)((Success ? 0 : 5)));
                    Worker.Owner.ShowToast(Success ? Holder.Entry.DisplayName + Resources2.Strings.BfX() + PriorityManager.GetPriorityLabel(Worker.Profile) + Resources2.Strings.Gj() : Resources2.Strings.Bfw(), (Success ^ true));
                }
            }
        }

        private sealed class CpuPriorityFinish
        {
            public int Count;
            public System.Collections.Generic.List<ProcessEntry> Items;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.cpuPrioItems = Items;
                Owner.RebuildCpuPriorityList();
                SoundPlayer.Play(LogLevel.Success);
                string ba = Owner.systemInfo != null && Owner.systemInfo.IsLowCoreCpu ? Resources2.Strings.aMr() : Resources2.Strings.CX();
                Owner.ShowToast(Resources2.Strings.BEq() + Count + Resources2.Strings.BER() + ba + Resources2.Strings.BEr(), false);
            }
        }

        private sealed class CpuPriorityCountFinish
        {
            public int Count;
            public System.Collections.Generic.List<ProcessEntry> Items;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.cpuPrioItems = Items;
                Owner.RebuildCpuPriorityList();
                SoundPlayer.Play(LogLevel.Click);
                Owner.ShowToast(Resources2.Strings.aWk() + Count + Resources2.Strings.BES(), false);
            }
        }

        private sealed class CpuPriorityRestoreHandler
        {
            public string Path;
            public Zenith.MainWindow Owner;

            public void Restore(object ba)
            {
                Zenith.MainWindow.CpuPriorityRestoreHandler.CpuPriorityRestoreFinish bb = new Zenith.MainWindow.CpuPriorityRestoreHandler.CpuPriorityRestoreFinish();
                bb.Worker = this;
                PriorityManager.ApplyPriority(Path, CpuPriorityLevel.High, 1 != 0);
                bb.Items = PriorityManager.GetProcessEntries(Owner.games);
                Owner.Dispatcher.BeginInvoke((System.Delegate)new System.Action(bb.Apply));
            }

            private sealed class CpuPriorityRestoreFinish
            {
                public Zenith.MainWindow.CpuPriorityRestoreHandler Worker;
                public System.Collections.Generic.List<ProcessEntry> Items;

                public void Apply()
                {
                    Worker.Owner.cpuPrioItems = Items;
                    Worker.Owner.RebuildCpuPriorityList();
                    SoundPlayer.Play(LogLevel.Success);
                    Worker.Owner.ShowToast(Resources2.Strings.Bfx() + Worker.Path + Resources2.Strings.BfY(), false);
                }
            }
        }

        private sealed class GameProfileCardContext
        {
            public ReportOptions Option;
            public System.Windows.Controls.CheckBox CheckBox;
            public Zenith.MainWindow Owner;

            public void SetScanStorage(bool ba)
            {
                Option.ScanStorage = ba;
            }

            public void SetScanGpu(bool ba)
            {
                Option.ScanGpu = ba;
            }

            public void SetScanNetwork(bool ba)
            {
                Option.ScanNetwork = ba;
            }

            public void SetScanSecurity(bool ba)
            {
                Option.ScanSecurity = ba;
            }

            public void OnCheckChanged(object ba, System.Windows.RoutedEventArgs bb)
            {
                ReportOptions bd = Option;
                System.Nullable<bool> bc = CheckBox.IsChecked;
                bd.ScanMemory = bc.GetValueOrDefault() && bc.HasValue;
                EntryStore.SaveEntries(Owner.gameProfiles);
                Owner.RebuildGameProfileList();
                Owner.ShowToast((Option.ScanMemory ? Resources2.Strings.BET() : Resources2.Strings.BEs()) + Option.Headline, false);
            }
        }

        private sealed class CheckBoxHandler
        {
            public System.Windows.Controls.CheckBox CheckBox;
            public System.Action<bool> Callback;
            public Zenith.MainWindow Owner;

            public void OnClick(object ba, System.Windows.RoutedEventArgs bb)
            {
                System.Action<bool> bd = Callback;
                System.Nullable<bool> bc = CheckBox.IsChecked;
                bd.Invoke(bc.GetValueOrDefault() && bc.HasValue);
                EntryStore.SaveEntries(Owner.gameProfiles);
            }
        }

        private sealed class DriverBackupFinish
        {
            public System.Tuple<bool, string, BackupInfo> Result;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.updateBusy = false;
                if (Owner.BtnBackupDrivers != null)
                    Owner.BtnBackupDrivers.IsEnabled = true;
                Owner.UpdateProgressPanel.Visibility = System.Windows.Visibility.Collapsed;
                if (Result.Item3 != null)
                    Owner.latestDriverBackup = Result.Item3;
                Owner.RefreshDriverBackupStatus();
                SoundPlayer.Play((LogLevel)((Result.Item1 ? 4 : 5)));
                Owner.ShowToast(Result.Item2, (Result.Item1 ^ true));
            }
        }

        private sealed class DriverProgressUpdate
        {
            public string Text;
            public int Percent;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.UpdateProgressText.Text = Text;
                Owner.UpdateProgressBar.Value = Percent;
            }
        }

        private sealed class DriverRestoreFinish
        {
            public System.Tuple<bool, string> Result;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.updateBusy = false;
                if (Owner.BtnRestoreDrivers != null)
                    Owner.BtnRestoreDrivers.IsEnabled = true;
                Owner.UpdateProgressPanel.Visibility = System.Windows.Visibility.Collapsed;
                if (Result.Item1)
                    Owner.rebootNeeded = true;
                Owner.RefreshTweakSummary();
                SoundPlayer.Play((LogLevel)((Result.Item1 ? 4 : 5)));
                Owner.ShowToast(Result.Item2, (Result.Item1 ^ true));
            }
        }

        private sealed class DriverRestoreProgress
        {
            public string Text;
            public int Percent;
            public Zenith.MainWindow Owner;

            public void Apply()
            {
                Owner.UpdateProgressText.Text = Text;
                Owner.UpdateProgressBar.Value = Percent;
            }
        }

        private sealed class ProGameConfigHandler
        {
            public System.Collections.Generic.List<UpdateOptions> Configs;
            public Zenith.MainWindow Owner;

            public void OnApplyAllClick(object ba, System.Windows.RoutedEventArgs bb)
            {
                if (!Owner.RequireProLicense(Resources2.Strings.BW()))
                    return;
                int bc = 0;
                foreach (UpdateOptions bd in System.Linq.Enumerable.ToList<UpdateOptions>(System.Linq.Enumerable.Where<UpdateOptions>((System.Collections.Generic.IEnumerable<UpdateOptions>)Configs, (System.Func<UpdateOptions, bool>)(item => !item.IsApplied))))
                {
                    if (ProfileConfigurator.ApplyProfileSettings(bd, Owner.systemInfo, false).Item1)
                        bc = bc + 1;
                }
                Owner.proGameConfigs = ProfileConfigurator.GetAllProfiles(Owner.systemInfo);
                Owner.RebuildTweaksList();
                Owner.RefreshLicenseUi();
                if (bc > 0)
                    SoundPlayer.Play(LogLevel.Success);
                Owner.ShowToast(Resources2.Strings.BEt() + bc + Resources2.Strings.BEU(), bc == 0);
            }
        }

        private sealed class ProConfigCardContext
        {
            public Zenith.MainWindow.ProGameConfigHandler Parent;
            public UpdateOptions Config;

            public void OnRestoreClick(object ba, System.Windows.RoutedEventArgs bb)
            {
                System.Tuple<bool, string> bc = ProfileConfigurator.RestoreProfile(Config);
                Parent.Owner.proGameConfigs = ProfileConfigurator.GetAllProfiles(Parent.Owner.systemInfo);
                Parent.Owner.RebuildTweaksList();
                Parent.Owner.RefreshLicenseUi();
                SoundPlayer.Play((LogLevel)((bc.Item1 ? 3 : 5)));
                Parent.Owner.ShowToast(bc.Item2, (bc.Item1 ^ true));
            }

            public void OnApplyClick(object ba, System.Windows.RoutedEventArgs bb)
            {
                if (!Parent.Owner.RequireProLicense(Config.Game + Resources2.Strings.BEg()))
                    return;
                System.Tuple<bool, string> bc = ProfileConfigurator.ApplyProfileSettings(Config, Parent.Owner.systemInfo, false);
                Parent.Owner.proGameConfigs = ProfileConfigurator.GetAllProfiles(Parent.Owner.systemInfo);
                Parent.Owner.RebuildTweaksList();
                Parent.Owner.RefreshLicenseUi();
                SoundPlayer.Play((LogLevel)((bc.Item1 ? 4 : 5)));
                Parent.Owner.ShowToast(bc.Item2, (bc.Item1 ^ true));
            }
        }

        private sealed class NameMatchFilter
        {
            public string Name;

            public bool Matches(ComponentStatus ba)
            {
                return ba.Name == Name && ba.IsDetected && !ba.IsReady;
            }
        }
        private sealed class ListClickHandler
        {
            public System.Collections.Generic.List<string> Items;
            public Zenith.MainWindow Owner;

            public void OnClick(object ba, System.Windows.RoutedEventArgs bb)
            {
                Owner.ConfirmAndApplyTweaks(Items);
            }
        }

        private sealed class NetTestDetailsView
        {
            public TuningSnapshot Group;
            public System.Windows.Controls.WrapPanel Panel;

            public void AddResultBadge(string ba, string bb, double bc)
            {
                bool bd = System.String.Equals(Group.Host, bb, System.StringComparison.OrdinalIgnoreCase);
                string be = bc >= 900.0 ? Resources2.Strings.RQ() : bc.ToString(Resources2.Strings.aB()) + Resources2.Strings.Dh();
                Panel.Children.Add(Zenith.MainWindow.CreateBadge(ba + Resources2.Strings.cP() + bb + Resources2.Strings.wH() + be + (bd ? Resources2.Strings.BEu() : Resources2.Strings.DefaultText()), bd ? Resources2.Strings.Cb() : Resources2.Strings.cW(), bd ? Resources2.Strings.ce() : Resources2.Strings.bk(), 6.0));
            }
        }

        private sealed partial class NetTestRunner
        {
            public NetworkAdapter Config;
            public System.Collections.Generic.List<ComponentStatus> NetTestTweaks;
            public Zenith.MainWindow Owner;

        }

    }

}
