using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using App.Data;
using Acceleration;
using Benchmarking;
using Strings = Resources2.Strings;

namespace Zenith
{
    public partial class MainWindow : Window
    {
        private List<ComponentStatus> tweaks = new List<ComponentStatus>();
        private List<global::App.Data.ScanResult> games = new List<global::App.Data.ScanResult>();
        private List<StartupEntry> startupItems = new List<StartupEntry>();
        private List<CleanupTarget> cleanTargets = new List<CleanupTarget>();
        private List<HardwareAlert> hwAlerts = new List<HardwareAlert>();
        private List<ConfigEntry> bloatItems = new List<ConfigEntry>();
        private List<ReportInfo> installedApps = new List<ReportInfo>();
        private List<UpdateOptions> proGameConfigs = new List<UpdateOptions>();
        private List<ReportOptions> gameProfiles = new List<ReportOptions>();
        private List<AccelerationTarget> hwaApps = new List<AccelerationTarget>();
        private List<ProcessEntry> cpuPrioItems = new List<ProcessEntry>();
        private string activeProfileGameName = "";
        private string starsColor = "1";
        private string starsSpeed = "1";
        private string activeBroadcastId = "";
        private string activeBroadcastUrl = "";
        private int lastHudPingMs = -1;
        private DateTime lastHudPingUtc = DateTime.MinValue;
        private string netTestStatus = "";

        private readonly BoostController boost = new BoostController();

        private readonly SessionMonitor bench = new SessionMonitor();
        private readonly LiveFpsMonitor liveGameFps = new LiveFpsMonitor(Strings.O(), false);
        private readonly LiveHealthProbe liveHealthProbe = new LiveHealthProbe();
        private readonly object liveFpsLock = new object();
        private DateTime lastCloudPushUtc = DateTime.MinValue;
        private DateTime lastLocalLiveWriteUtc = DateTime.MinValue;
        private DateTime lastWheaPollUtc = DateTime.MinValue;

        private string cachedActivePlanName = "";
        private readonly HashSet<string> expandedOptionalCats = new HashSet<string>(
            StringComparer.OrdinalIgnoreCase);
        private string activeCategory = "Windows";
        private int lastAnimatedScore = -1;

        private readonly BenchmarkRunner inGameProof = new BenchmarkRunner();

        private readonly MouseTester mouseTester = new MouseTester();

        public MainWindow()
        {
            InitializeComponent();
            SubscribeInGameProof();
            this.SourceInitialized += HandleSourceInitialized;
            this.StateChanged += UpdateRootBorderPadding;
            this.Closing += HandleWindowClosing;
            this.Loaded += HandleWindowLoaded;
            this.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(PlayClickSound), true);

            Logger.Added += PostLogText;
            bench.TargetGameFound += PostBenchGameFound;
            bench.SampleAdded += PostBenchSample;
            bench.Completed += PostBenchCompleted;
        }

        private void HandleSourceInitialized(object sender, EventArgs e)
        {
            var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            NativeSystemInfo.ApplyWindowAttributes(hwnd);
            AttachMouseHook(hwnd);
        }

        private void UpdateRootBorderPadding(object sender, EventArgs e)
        {
            RootBorder.Padding = WindowState == WindowState.Maximized ? new Thickness(7) : new Thickness(0);
        }

        private void HandleWindowLoaded(object sender, RoutedEventArgs e)
        {
            string[] cmdArgs = Environment.GetCommandLineArgs();
            isCaptureMode = Array.IndexOf(cmdArgs, Strings.a()) >= 0;
            SoundPlayer.Initialize();
            UpdateSoundIcons();

            if (isCaptureMode)
            {
                SoundPlayer.Enabled = false;
            }

            try
            {
                starsEnabled = File.Exists(StorageLocation.ResolvePath(Strings.hQ())) && File.ReadAllText(StorageLocation.ResolvePath(Strings.hQ())).Trim() == Strings.Q();
                string[] starLook = File.Exists(StorageLocation.ResolvePath(Strings.hr())) ? File.ReadAllText(StorageLocation.ResolvePath(Strings.hr())).Trim().Split(Strings.hS()[0]) : new string[0];
                if (starLook.Length > 1) { starsColor = starLook[0]; starsSpeed = starLook[1]; } // the next colour/speed click goes on from the saved look
                if (SideVersionTxt != null)
                {
                    SideVersionTxt.Text = Strings.P();
                }

                string hudFlag = StorageLocation.ResolvePath("hud.on");
                if (File.Exists(hudFlag) && !isCaptureMode) hudEnabled = File.ReadAllText(hudFlag).Trim() == "1";

                AppSettings settings = SettingsStore.Load();
                boost.LimitBackgroundHogs = settings.ShowNotifications;
                boost.PinGameCores = settings.AllowPrerelease;
                boost.GameLaunchCleaner = settings.Verbose;
                applyVrrCapInConfigs = settings.ApplyVrrCapInConfigs;
                boost.AutoBoostOnGame = boost.LockTimer = boost.AutoPurgeStandby = boost.BoostGamePriority = !string.Equals(settings.Language, Strings.iz(), StringComparison.OrdinalIgnoreCase); // Quiet stays in force, as Gaming does
                if (!isCaptureMode && settings.RunAtStartup)
                {
                    boost.ManualBoost = true;
                    boost.SetTimerLock(boost.LockTimer);
                }
            }
            catch { }

            ApplyStarfieldSetting();
            UpdateHudState();

            if (!isCaptureMode) { StartUpdateCheck(false); CheckBroadcast(); }

            if (!isCaptureMode)
            {
                RootBorder.Opacity = 0;
                RootBorder.BeginAnimation(UIElement.OpacityProperty,
                    new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(220)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
            }

            InitializeTrayIcon();

            toastTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3.8) };
            toastTimer.Tick += OnToastTimerTick;

            telTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3.0) };
            telTimer.Tick += RefreshTelemetryTick;
            telTimer.Start();

            this.Activated += UseFastTelemetry;
            this.Deactivated += UseSlowTelemetry;

            if (!isCaptureMode)
            {
                licenseHeartbeatTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(600) };
                licenseHeartbeatTimer.Tick += OnPollTick;
                licenseHeartbeatTimer.Start();
                membershipSyncTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(60) };
                membershipSyncTimer.Tick += SyncLicenseStatus;
                membershipSyncTimer.Start();
            }

            Logger.Write(Strings.q());
            BeginBackgroundLoad();

            if (cmdArgs.Any(IsMinimizedSwitch)) { Hide(); }
        }

        private void InitializeTrayIcon()
        {
            try
            {
                trayIcon = new System.Windows.Forms.NotifyIcon();
                var iconUri = new Uri(Strings.R());
                var iconInfo = Application.GetResourceStream(iconUri);
                if (iconInfo != null)
                {
                    trayIcon.Icon = new System.Drawing.Icon(iconInfo.Stream);
                }
                trayIcon.Text = Strings.r();
                trayIcon.Visible = true;
                trayIcon.DoubleClick += OnTrayDoubleClick;

                var menu = new System.Windows.Forms.ContextMenuStrip();
                menu.Items.Add(Strings.S(), null, OnTrayOpenClicked);
                trayBoostItem = new System.Windows.Forms.ToolStripMenuItem("Boost now");
                trayBoostItem.Click += OnTrayBoostClicked;
                menu.Items.Add(trayBoostItem);
                menu.Items.Add(Strings.T(), null, OnTrayOptimizeAllClicked);
                menu.Items.Add(Strings.t(), null, OnTrayMoveHudClicked);
                menu.Items.Add(Strings.U(), null, OnTrayFreeRamClicked);
                trayAutoStartItem = new System.Windows.Forms.ToolStripMenuItem(Strings.u());
                trayAutoStartItem.CheckOnClick = true;
                menu.Opening += (s, e) => trayAutoStartItem.Checked = BoostController.IsAutostartEnabled(); // the Run value, also when set since
                trayAutoStartItem.Click += OnTrayAutoStartToggled;
                menu.Items.Add(trayAutoStartItem);
                menu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                menu.Items.Add(Strings.V(), null, OnTrayExitClicked);
                trayIcon.ContextMenuStrip = menu;
            }
            catch { }
        }

        private void QueueDispatcherRefresh()
        {
            Dispatcher.BeginInvoke(new Action(RestoreMainWindow));
        }

        private void ShowTrayBalloon()
        {
            Hide();
            try
            {
                if (trayIcon != null)
                {
                    trayIcon.ShowBalloonTip(2200, Strings.v(),
                        bench.IsRunning ? Strings.X() : boost.IsBoostActive ? Strings.w() : Strings.W(),
                        System.Windows.Forms.ToolTipIcon.Info);
                }
            }
            catch { }
        }

        private void ShutdownApplication()
        {
            realExit = true;
            if (ZenithStarfield != null)
            {
                ZenithStarfield.SetPaused(true);
            }
            if (hudTimer != null)
            {
                hudTimer.Stop();
                hudTimer = null;
            }
            if (miniHud != null)
            {
                try
                {
                    miniHud.Close();
                }
                catch { }
                miniHud = null;
            }
            bench.Stop();
            if (activeGameSession != null)
            {
                try
                {
                    HistoryEntry.Remember(activeGameSession.BuildSummary(false));
                }
                catch { }
                activeGameSession = null;
            }
            try
            {
                lock (liveFpsLock)
                {
                    liveGameFps.Stop();
                }
            }
            catch { }
            boost.StopGpuOc();
            boost.ResetAll();
            GpuTuner.ShutdownGpuLibraries();
            SoundPlayer.ReleaseBuffers();
            if (telTimer != null)
            {
                telTimer.Stop();
            }
            if (scoreAnimTimer != null)
            {
                scoreAnimTimer.Stop();
            }
            if (trayIcon != null)
            {
                trayIcon.Visible = false;
                trayIcon.Dispose();
                trayIcon = null;
            }
            Application.Current.Shutdown();
        }

        private void HandleWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!realExit)
            {
                ShutdownApplication();
            }
        }

        private void BeginBackgroundLoad()
        {
            if (isBusy) return;
            isBusy = true;
            LoadingOverlay.Visibility = Visibility.Visible;
            LoadingSubText.Text = Strings.x();
            ThreadPool.QueueUserWorkItem(InitializeAppData);
        }

        private void UpdateLiveFps()
        {
            if (isCaptureMode) return;
            uint gamePid = !bench.IsRunning && !Benchmark.IsRunning ? boost.RunningGamePid : 0u;
            uint focusedPid = gamePid > 0 && boost.IsRunningGameFocused ? gamePid : 0u;
            if (gamePid > 0)
            {
                if (!liveGameFps.IsActive)
                {
                    ThreadPool.QueueUserWorkItem(PollLiveGameFps);
                    return;
                }
                liveGameFps.SetTargetProcess(focusedPid);
                return;
            }
            if (liveGameFps.IsActive)
            {
                QueueStopLiveGameFps();
            }
        }

        private void QueueStopLiveGameFps()
        {
            ThreadPool.QueueUserWorkItem(StopLiveGameFps);
        }

        private void RefreshTelemetryTick(object sender, EventArgs e)
        {
            if (systemInfo == null) return;

            if (telTimer != null)
            {
                bool foreground = Visibility == Visibility.Visible && WindowState != WindowState.Minimized && IsActive;
                TimeSpan interval = foreground ? TimeSpan.FromSeconds(3) : TimeSpan.FromSeconds(8);
                if (telTimer.Interval != interval) telTimer.Interval = interval;
            }

            Reading snapshot = boost.UpdateBoostState(games);
            lastTelSnap = snapshot;
            UpdateLiveFps();

            HistoryEntry finishedSession = null;
            string gameName = boost.RunningGameName ?? "";
            if (!string.IsNullOrEmpty(gameName))
            {
                if (activeGameSession == null || !string.Equals(activeGameSession.SourceName, gameName, StringComparison.OrdinalIgnoreCase))
                {
                    if (activeGameSession != null)
                    {
                        finishedSession = activeGameSession.BuildSummary(false);
                        HistoryEntry.Remember(finishedSession);
                    }
                    activeGameSession = FrameStats.CreateFromName(gameName);
                }
                if (boost.IsRunningGameFocused)
                {
                    ScanSummary gpuSample = Visibility == Visibility.Visible || activeGameSession.SampleCount % 2 == 0
                        ? GpuTuner.ReadGpuTelemetry()
                        : null;
                    FpsReading fps = liveGameFps.IsActive ? liveGameFps.ReadCurrent() : default(FpsReading);
                    activeGameSession.AddSample(snapshot.CpuPercent, gpuSample, fps, true);
                    if (activeGameSession.SampleCount > 0 && activeGameSession.SampleCount % 36 == 0)
                    {
                        HistoryEntry.Remember(activeGameSession.BuildSummary(false));
                    }
                }
            }
            else if (activeGameSession != null)
            {
                finishedSession = activeGameSession.BuildSummary(false);
                HistoryEntry.Remember(finishedSession);
                activeGameSession = null;
            }

            if (!isCaptureMode && licenseHeartbeatTimer != null)
            {
                TimeSpan heartbeat = !string.IsNullOrEmpty(gameName) ? TimeSpan.FromSeconds(180) : TimeSpan.FromSeconds(600);
                if (licenseHeartbeatTimer.Interval != heartbeat) licenseHeartbeatTimer.Interval = heartbeat;

                if (finishedSession != null)
                {
                    pendingGameFpsFollowupTicks = !string.IsNullOrEmpty(gameName) ? 2 : 0;
                    PushCloudData(true, finishedSession);
                }
                else if (boost.LastTickGameChanged)
                {
                    pendingGameFpsFollowupTicks = !string.IsNullOrEmpty(gameName) ? 2 : 0;
                    PushCloudData(true, null);
                }
                else if (pendingGameFpsFollowupTicks > 0)
                {
                    pendingGameFpsFollowupTicks--;
                    if (pendingGameFpsFollowupTicks == 0)
                    {
                        PushCloudData(true, null);
                    }
                }
            }

            if (!isCaptureMode)
            {
                TimeSpan sinceLocalWrite = DateTime.UtcNow - lastLocalLiveWriteUtc;
                if (sinceLocalWrite.TotalSeconds >= 5 && !localLiveWriting)
                {
                    lastLocalLiveWriteUtc = DateTime.UtcNow;
                    localLiveWriting = true;
                    SubmitReport(snapshot, gameName);
                    CheckBroadcast();
                }
            }

            ApplyGameProfile(gameName);
            if (trayBoostItem != null) trayBoostItem.Text = boost.ManualBoost ? "Disable boost" : "Boost now";   // tray reflects lock state
            if (Visibility != Visibility.Visible) return;

            ScanSummary gpu = GpuTuner.ReadGpuTelemetry();
            int procCount = ServiceManager.CountProcesses();
            ProcCountPillTxt.Text = procCount + Strings.Y();
            TelProcVal.Text = procCount + Strings.y();
            TelCpuVal.Text = snapshot.CpuPercent.ToString(Strings.Z()) + Strings.z();
            double usedGb = snapshot.Memory.UsedMb / 1024d;
            double totalGb = snapshot.Memory.TotalMb / 1024d;
            TelRamPct.Text = snapshot.Memory.LoadPercent + Strings.z();
            TelRamVal.Text = Strings.aA() + usedGb.ToString(Strings.Z()) + Strings.aa() + totalGb.ToString(Strings.aB()) + Strings.ab();
            if (gpu.HasData)
            {
                TelGpuPct.Text = gpu.GpuLoad + Strings.z();
                TelGpuSub.Text = gpu.Temperature + Strings.aC() + gpu.CoreClock + Strings.ac();
            }
            else
            {
                TelGpuPct.Text = Strings.aD();
                TelGpuSub.Text = systemInfo.MainGpu.RefreshRateHz > 0 ? systemInfo.MainGpu.RefreshRateHz + Strings.ad() : "";
            }
            boost.SyncGpuOc(bench.IsRunning || Benchmark.IsRunning);
            UpdateBoostToggles(snapshot.IsBoostActive);
        }

        private void UpdateBoostToggles(bool snapshotValid)
        {
            suppressToggle = true;
            ChkBgLimiter.IsChecked = boost.LimitBackgroundHogs;
            suppressToggle = false;
        }

        private void RefreshDashboard(string planName = null)
        {
            if (systemInfo == null) return;
            if (planName == null)
            {
                planName = BenchmarkStore.GetActivePowerPlan().Item2;
            }
            cachedActivePlanName = planName ?? "";
            GpuInfo gpu = systemInfo.MainGpu;
            string gpuLine = gpu.RefreshRateHz > 0
                ? gpu.ScreenWidth + Strings.ae() + gpu.ScreenHeight + Strings.aF() + gpu.RefreshRateHz + Strings.ad()
                : "";
            TopSpecText.Text = systemInfo.CpuName + Strings.af() + gpu.Name + (gpuLine.Length > 0 ? Strings.af() + gpuLine : "");
            TelPlanSub.Text = planName;
            RefreshTweakSummary();
            RefreshTweakCounts();
            RebuildTweaksList();
            PopulateLessProcsPanel();
            RenderHwaApps();
            RebuildCpuPriorityList();
            RebuildGameProfileList();
            PopulateBloatList();
            PopulateInstalledApps();
            RefreshUpdatesList();
            RefreshGpuStatus();
            RefreshDriverBackupStatus();
            RefreshCleanTargets();
            DoNothing();
            RefreshBenchHistory();
            RenderBiosSection();
            RefreshLicenseUi();
            RefreshAllPanels();
        }

        private void RefreshTweakSummary()
        {
            int score = BenchmarkStore.Score(tweaks);
            List<ComponentStatus> applicable = tweaks.Where(IsApplicableTweak).ToList();
            List<ComponentStatus> pending = applicable.Where(IsTweakUnlocked).ToList();
            int hwaCount = hwaApps == null ? 0 : hwaApps.Count(IsHwaAppEnabled);
            int total = pending.Count + hwaCount;

            AnimateScore(score);
            if (score >= 90)
            {
                ScoreStatusLabel.Text = Strings.aG();
                ScoreStatusLabel.Foreground = CreateBrush(Strings.ag());
            }
            else if (score >= 70)
            {
                ScoreStatusLabel.Text = Strings.aH();
                ScoreStatusLabel.Foreground = CreateBrush(Strings.ah());
            }
            else
            {
                ScoreStatusLabel.Text = Strings.aI();
                ScoreStatusLabel.Foreground = CreateBrush(Strings.ai());
            }

            string gpuName = systemInfo != null && systemInfo.MainGpu != null && !string.IsNullOrEmpty(systemInfo.MainGpu.Name)
                ? systemInfo.MainGpu.Name.Replace(Strings.aj(), "").Replace(Strings.aK(), "")
                : Strings.aJ();
            if (HomeHeadlineTxt != null && HomeSubTxt != null && BtnOptimizeAll != null)
            {
                if (total > 0)
                {
                    HomeHeadlineTxt.Text = Strings.ak();
                    HomeSubTxt.Text = total + Strings.aL() + (total == 1 ? "" : Strings.al()) + Strings.aM() + gpuName + Strings.am();
                    BtnOptimizeAll.Content = Strings.aN();
                }
                else
                {
                    HomeHeadlineTxt.Text = Strings.an();
                    HomeSubTxt.Text = Strings.aO() + applicable.Count + Strings.ao() + gpuName + Strings.aP();
                    BtnOptimizeAll.Content = Strings.ap();
                }
            }

            if (HomeGamesHintTxt != null && proGameConfigs != null)
            {
                List<UpdateOptions> flagged = proGameConfigs.Where(HasProcessFlag).ToList();
                if (flagged.Count > 0)
                {
                    string names = string.Join(Strings.aQ(), flagged.Take(3).Select(GetProcessName).ToArray());
                    if (flagged.Count > 3)
                    {
                        names = names + Strings.aq() + (flagged.Count - 3) + Strings.aR();
                    }
                    HomeGamesHintTxt.Text = Strings.ar() + names + Strings.aS();
                }
                else
                {
                    HomeGamesHintTxt.Text = Strings.@as();
                }
            }

            Badge license = LicenseManager.ActiveLicense;
            bool pro = IsProLicensed;
            string userName = license != null && license.IsPinned && !string.IsNullOrEmpty(license.Hint) ? license.Hint : Environment.UserName;
            if (HomeUserLabel != null)
            {
                HomeUserLabel.Text = string.IsNullOrEmpty(userName) ? Strings.r() : userName;
            }
            if (HomeEditionText != null)
            {
                HomeEditionText.Text = license != null && license.IsPinned ? license.BadgeText : Strings.aT();
            }
            if (HomeFreeModeBanner != null)
            {
                HomeFreeModeBanner.Visibility = pro ? Visibility.Collapsed : Visibility.Visible;
            }

            int pendingServices = ServiceManager.CountPending();
            if (LowerProcSubTxt != null)
            {
                LowerProcSubTxt.Text = pendingServices > 0 ? Strings.aU() + pendingServices + Strings.au() : Strings.at();
            }
            if (BadgeTweaks != null)
            {
                BadgeTweaks.Visibility = Visibility.Collapsed;
            }
            BadgeBios.Visibility = hwAlerts.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            BadgeBiosTxt.Text = hwAlerts.Count.ToString();

            if (HomeShaderBanner != null && HomeShaderTxt != null)
            {
                bool hasBackup = SystemTweaks.TryFindUpdatedGame(games, out string backupLabel);
                HomeShaderBanner.Visibility = hasBackup ? Visibility.Visible : Visibility.Collapsed;
                if (hasBackup)
                {
                    HomeShaderTxt.Text = backupLabel + Strings.aV();
                }
            }

            RebootBanner.Visibility = rebootNeeded ? Visibility.Visible : Visibility.Collapsed;
            SetRestartCardVisible(rebootNeeded);
            BtnSafetyRevert.IsEnabled = KeyValueStore.Count > 0 || File.Exists(StorageLocation.ResolvePath(Strings.av()));
        }

        private void OnClearShadersClick(object sender, RoutedEventArgs e)
        {
            if (isBusy) return;
            isBusy = true;
            if (BtnHomeClearShaders != null)
            {
                BtnHomeClearShaders.IsEnabled = false;
            }
            ShowToast(Strings.aW(), false);
            ThreadPool.QueueUserWorkItem(ClearShaderCaches);
        }

        private void SetRestartCardVisible(bool visible)
        {
            if (visible)
            {
                SideRestartCard.Visibility = Visibility.Visible;
                if (!wasRestartCardVisible)
                {
                    wasRestartCardVisible = true;
                    if (!isCaptureMode)
                    {
                        SideRestartCard.Opacity = 0;
                        SideRestartSlide.Y = 14;
                        var ease = new CubicEase { EasingMode = EasingMode.EaseOut };
                        SideRestartCard.BeginAnimation(UIElement.OpacityProperty,
                            new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(240)) { EasingFunction = ease });
                        SideRestartSlide.BeginAnimation(TranslateTransform.YProperty,
                            new DoubleAnimation(14, 0, TimeSpan.FromMilliseconds(240)) { EasingFunction = ease });
                        var pulse = new DoubleAnimation(1, 0.35, TimeSpan.FromSeconds(1.35))
                        {
                            AutoReverse = true,
                            RepeatBehavior = RepeatBehavior.Forever,
                            EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut }
                        };
                        SideRestartDot.BeginAnimation(UIElement.OpacityProperty, pulse);
                    }
                }
            }
            else
            {
                wasRestartCardVisible = false;
                SideRestartDot.BeginAnimation(UIElement.OpacityProperty, null);
                SideRestartCard.Visibility = Visibility.Collapsed;
            }
        }

        private void AnimateScore(int score)
        {
            var animator = new ScoreAnimator();
            animator.TargetScore = score;
            animator.OwnerWindow = this;
            if (scoreAnimTimer != null)
            {
                scoreAnimTimer.Stop();
                scoreAnimTimer = null;
            }
            if (isCaptureMode || lastAnimatedScore == animator.TargetScore)
            {
                lastAnimatedScore = animator.TargetScore;
                ScoreNumText.Text = animator.TargetScore.ToString();
                UpdateScoreRing(animator.TargetScore);
                return;
            }
            animator.StartScore = lastAnimatedScore < 0 ? 0 : lastAnimatedScore;
            lastAnimatedScore = animator.TargetScore;
            animator.StartTime = DateTime.UtcNow;
            animator.DurationMs = 520;
            scoreAnimTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(16) };
            scoreAnimTimer.Tick += animator.TickScoreAnimation;
            scoreAnimTimer.Start();
        }

        private void UpdateScoreRing(int score)
        {
            DrawScoreRing(score);
        }

        private void DrawScoreRing(double score)
        {
            if (score <= 0.1)
            {
                ScoreRingPath.Data = null;
                return;
            }
            double clamped = score >= 100 ? 99.95 : score;
            double centerX = 58;
            double centerY = 58;
            double radius = 53.5;
            double sweep = clamped / 100 * 360;
            double angle = (sweep - 90) * Math.PI / 180;
            double endX = centerX + radius * Math.Cos(angle);
            double endY = centerY + radius * Math.Sin(angle);
            var figure = new PathFigure { StartPoint = new Point(centerX, centerY - radius), IsClosed = false };
            figure.Segments.Add(new ArcSegment
            {
                Point = new Point(endX, endY),
                Size = new Size(radius, radius),
                IsLargeArc = sweep > 180,
                SweepDirection = SweepDirection.Clockwise
            });
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            ScoreRingPath.Data = geometry;
        }
    }
}
