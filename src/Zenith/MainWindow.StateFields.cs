/*
 * Holds MainWindow's per-window state as fields only: cached results of the latest scans and
 * tests, busy and mode flags, dispatcher timers, the tray icon with its menu items, and static
 * cached filter delegates. Reference fields start null and bool fields start false, with two
 * exceptions: starsEnabled starts true, and systemInfo is constructed with the window. Fields
 * marked volatile can be written on one thread and read on another without a stale cached value;
 * the other fields have no such guarantee.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using App.Data;

namespace Zenith
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each MainWindow instance constructs its own SystemProfile here, so this field is not
        /// null after construction, unlike the result fields below, which start null.
        /// </summary>
        private SystemProfile systemInfo = new SystemProfile();

        private Acceleration.MetricsHistory lastStutterScan = null;
        private bool stutterScanning = false;
        private Acceleration.BackupInfo latestDriverBackup = null;
        /// <summary>
        /// Three independent flags share one declaration, and each is explicitly false.
        /// </summary>
        private bool preProfileHud = false, preProfileBoost = false, preProfileBg = false;
        private Acceleration.UpdateInfo pendingAppUpdate = null;

        private bool starsEnabled = true;

        private bool hudEnabled = false;
        private MiniHudWindow miniHud = null;
        private DispatcherTimer hudTimer;
        /// <summary>
        /// Volatile, so a write made on another thread is seen by later reads, including reads on
        /// the dispatcher thread.
        /// </summary>
        private volatile bool hudPinging = false;
        private Acceleration.ScanResult lastUpdateScan = null;
        private Acceleration.BiosFixResult lastBiosFix = null;

        private Acceleration.TuningSnapshot lastNetTest = null;
        private Acceleration.TuningSnapshot prevNetTest = null;
        private bool netTestRunning = false;
        private bool updateBusy = false;
        private bool appUninstallBusy = false;

        private Reading lastTelSnap = null;
        private int cachedWhea24h = 0;

        /// <summary>
        /// Volatile for the same cross-thread visibility as hudPinging.
        /// </summary>
        private volatile bool localLiveWriting = false;
        private int pendingGameFpsFollowupTicks = 0;
        private bool syncedInitialGameHistory = false;

        private FrameStats activeGameSession = null;

        private ScanResult selectedBenchGame = null;
        private SessionReport lastReport = null;
        private DispatcherTimer telTimer;
        private DispatcherTimer toastTimer;

        private DispatcherTimer licenseHeartbeatTimer;

        private DispatcherTimer membershipSyncTimer;

        private bool revocationInProgress = false;

        // System tray
        private NotifyIcon trayIcon;
        /// <summary>
        /// NotifyIcon and ToolStripMenuItem are Windows Forms types, which is why
        /// System.Windows.Forms is imported into this WPF window.
        /// </summary>
        private ToolStripMenuItem trayBoostItem;
        private ToolStripMenuItem trayAutoStartItem;
        /// <summary>
        /// Five flags in one declaration; with no initializer, C# gives each the default value
        /// false.
        /// </summary>
        private bool isBusy, rebootNeeded, realExit, suppressToggle, isCaptureMode;
        private bool wasRestartCardVisible = false;
        private DispatcherTimer scoreAnimTimer;

        private Acceleration.ReportSummary hwAudit = null;

        private Benchmarking.ComponentReport ocGuideReport = null;

        private Benchmarking.BenchmarkResult lastDpcResult = null;

        private Benchmarking.BenchmarkResult savedDpcBaseline = null;
        /// <summary>
        /// Volatile, like dpcProbeCancel below, so the two flags can be set and polled from
        /// different threads.
        /// </summary>
        private volatile bool dpcProbeRunning = false;
        private volatile bool dpcProbeCancel = false;

        private DispatcherTimer mousePollTimer;
        private DateTime mousePollStartUtc;
        private bool mouseHookAttached = false;
        private bool applyVrrCapInConfigs = false;

        // Cached delegates of the list filters (the predicates themselves are the Is* methods in Zenith/MainWindow.WorkersAndListFilters.cs and MainWindow.FrameStatsAndCallbacks.cs).
        private static Func<ComponentStatus, bool> shownFpsTweakFilter, readyTweakFilter, shownInputLagTweakFilter, readyStatusFilter, shownWindowsTweakFilter, notReadyFilter,
            detectedVisibleFilter, visibleReadyFilter, visiblePendingFilter, fpsTweakFilter, inputLagTweakFilter, windowsTweakFilter, shaderCacheTweakFilter, appliedDriverTweakFilter, appliedDriverProfileFilter;
        /// <summary>
        /// Static, so all MainWindow instances share these delegate fields, and each stays null
        /// until it is assigned.
        /// </summary>
        private static Func<ConfigEntry, bool> checkedBloatFilter;
        private static Func<Acceleration.AccelerationTarget, bool> hwaAppPendingFilter, hwaAppNotDefaultFilter;
        private static Func<Acceleration.ProfileSettings, bool> shownStutterFindingFilter;
        private static Func<UpdateOptions, bool> enabledGameConfigFilter, notAppliedGameConfigFilter, pendingGameConfigFilter;
        private static Func<CleanupTarget, bool> temporaryTargetFilter;
        private static Func<TweakAuditEntry, bool> auditApplyPredicate, auditKeepPredicate, auditWatchPredicate, auditRevertPredicate;
        private static Func<Recommendation, bool> gpuOcRecommendationPredicate, benchGpuOcRecommendationPredicate, notManualRecommendationPredicate;
        private static Func<BackgroundProcess, string> processNameSelector;
        /// <summary>
        /// WaitCallback is the delegate type that ThreadPool.QueueUserWorkItem accepts: one object
        /// parameter and no return value.
        /// </summary>
        private static System.Threading.WaitCallback registerInstallationCallback;
    }
}
