/*
 * Works out on each tick whether a game is running and whether a boost applies, then applies or
 * releases system tweaks to match. UpdateBoostState drives this. It matches the foreground
 * process, then every running process, against installed-game executables and a built-in table.
 * Failing that, it keeps the last path-detected game while its process lives, and last of all it
 * guesses a game from the foreground executable's folder. While the boost is active it may lock
 * the timer resolution, purge the standby list, raise the game's priority, pin it to cores, close
 * listed apps and lower listed background processes, and it undoes the reversible ones once the
 * boost ends. Per-process sets and maps keep each change to once per process, ResetAll and
 * SetActive(false) release the held changes, and SyncGpuOc is called separately to apply or reset
 * a GPU tune.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace App.Data
{
    // Detects the focused game via Win32 (foreground window → its process).
    public class BoostController
    {
        // Background hog processes (only touched when user opts in to LimitBackgroundHogs)
        private static readonly HashSet<string> BackgroundHogs = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            Resources2.Strings.PY(), Resources2.Strings.Py(), Resources2.Strings.Pz(), Resources2.Strings.Xa(), Resources2.Strings.PZ(),
            Resources2.Strings.XB(), Resources2.Strings.Xb(), Resources2.Strings.XC(), Resources2.Strings.Xc(), Resources2.Strings.XD(),
            Resources2.Strings.Xd(), Resources2.Strings.XE(), Resources2.Strings.Pr(), Resources2.Strings.Pj(), Resources2.Strings.Xe(),
            Resources2.Strings.XF(), Resources2.Strings.Xf(), Resources2.Strings.XG(), Resources2.Strings.Xg(), Resources2.Strings.XH(),
            Resources2.Strings.Xh(), Resources2.Strings.XI(), Resources2.Strings.Xi()
        };

        // Known game/launcher executable basenames → friendly names
        private static readonly Dictionary<string, string> KnownGames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { Resources2.Strings.XJ(), Resources2.Strings.BO() }, { Resources2.Strings.Xj(), Resources2.Strings.oP() }, { Resources2.Strings.XK(), Resources2.Strings.PD() },
            { Resources2.Strings.pG(), Resources2.Strings.Xk() }, { Resources2.Strings.XL(), Resources2.Strings.Xl() }, { Resources2.Strings.XM(), Resources2.Strings.Pg() },
            { Resources2.Strings.Xm(), Resources2.Strings.ow() }, { Resources2.Strings.XN(), Resources2.Strings.Pf() }, { Resources2.Strings.oq(), Resources2.Strings.oq() },
            { Resources2.Strings.Xn(), Resources2.Strings.XO() }, { Resources2.Strings.Xo(), Resources2.Strings.XO() }, { Resources2.Strings.XP(), Resources2.Strings.XO() },
            { Resources2.Strings.Xp(), Resources2.Strings.XQ() }, { Resources2.Strings.Xq(), Resources2.Strings.XR() }, { Resources2.Strings.Xr(), Resources2.Strings.XS() },
            { Resources2.Strings.Xs(), Resources2.Strings.XT() }, { Resources2.Strings.Xt(), Resources2.Strings.XT() }, { Resources2.Strings.XU(), Resources2.Strings.Xu() },
            { Resources2.Strings.XV(), Resources2.Strings.Xv() }, { Resources2.Strings.XW(), Resources2.Strings.Xw() }, { Resources2.Strings.XX(), Resources2.Strings.Xx() },
            { Resources2.Strings.XY(), Resources2.Strings.Xy() }, { Resources2.Strings.XZ(), Resources2.Strings.Xz() }, { Resources2.Strings.xA(), Resources2.Strings.xa() },
            { Resources2.Strings.xB(), Resources2.Strings.xb() }, { Resources2.Strings.xC(), Resources2.Strings.xc() }, { Resources2.Strings.xD(), Resources2.Strings.xd() },
            { Resources2.Strings.Pe(), Resources2.Strings.Pe() }, { Resources2.Strings.xE(), Resources2.Strings.Pd() }, { Resources2.Strings.xe(), Resources2.Strings.Ph() },
            { Resources2.Strings.xF(), Resources2.Strings.xf() }, { Resources2.Strings.xG(), Resources2.Strings.xG() }, { Resources2.Strings.qq(), Resources2.Strings.qq() },
            { Resources2.Strings.xg(), Resources2.Strings.xH() }, { Resources2.Strings.xh(), Resources2.Strings.xh() }, { Resources2.Strings.xI(), Resources2.Strings.xI() },
            { Resources2.Strings.xi(), Resources2.Strings.xi() }, { Resources2.Strings.xJ(), Resources2.Strings.xJ() }, { Resources2.Strings.xj(), Resources2.Strings.xK() },
            { Resources2.Strings.xk(), Resources2.Strings.xL() }, { Resources2.Strings.xl(), Resources2.Strings.xl() }, { Resources2.Strings.xM(), Resources2.Strings.xm() },
            { Resources2.Strings.xN(), Resources2.Strings.xn() }, { Resources2.Strings.xO(), Resources2.Strings.xo() }, { Resources2.Strings.xP(), Resources2.Strings.xp() },
            { Resources2.Strings.xQ(), Resources2.Strings.xq() }, { Resources2.Strings.xR(), Resources2.Strings.xr() }, { Resources2.Strings.xS(), Resources2.Strings.xs() },
            { Resources2.Strings.xT(), Resources2.Strings.xt() }, { Resources2.Strings.xU(), Resources2.Strings.xu() }, { Resources2.Strings.xV(), Resources2.Strings.xV() },
            { Resources2.Strings.xv(), Resources2.Strings.xW() }, { Resources2.Strings.xw(), Resources2.Strings.xX() }, { Resources2.Strings.xx(), Resources2.Strings.xY() },
            { Resources2.Strings.xy(), Resources2.Strings.xZ() }, { Resources2.Strings.xz(), Resources2.Strings.YA() }, { Resources2.Strings.Ya(), Resources2.Strings.YB() },
            { Resources2.Strings.Yb(), Resources2.Strings.YC() }, { Resources2.Strings.Yc(), Resources2.Strings.YD() }, { Resources2.Strings.Yd(), Resources2.Strings.Yd() },
            { Resources2.Strings.YE(), Resources2.Strings.Ye() }, { Resources2.Strings.YF(), Resources2.Strings.Yf() }, { Resources2.Strings.YG(), Resources2.Strings.Yg() },
            { Resources2.Strings.YH(), Resources2.Strings.Yh() }, { Resources2.Strings.YI(), Resources2.Strings.Yi() }, { Resources2.Strings.YJ(), Resources2.Strings.Yi() },
            { Resources2.Strings.Yj(), Resources2.Strings.YK() }, { Resources2.Strings.Yk(), Resources2.Strings.YL() }, { Resources2.Strings.Yl(), Resources2.Strings.YL() },
            { Resources2.Strings.Qh(), Resources2.Strings.YM() }, { Resources2.Strings.Ym(), Resources2.Strings.YN() }, { Resources2.Strings.Yn(), Resources2.Strings.YO() },
            { Resources2.Strings.Yo(), Resources2.Strings.YP() }, { Resources2.Strings.Yp(), Resources2.Strings.Yp() }, { Resources2.Strings.YQ(), Resources2.Strings.YQ() },
            { Resources2.Strings.Yq(), Resources2.Strings.YR() }, { Resources2.Strings.Yr(), Resources2.Strings.Yr() }, { Resources2.Strings.YS(), Resources2.Strings.YS() },
            { Resources2.Strings.Ys(), Resources2.Strings.YT() }, { Resources2.Strings.Yt(), Resources2.Strings.YU() }, { Resources2.Strings.Yu(), Resources2.Strings.Yu() },
            { Resources2.Strings.YV(), Resources2.Strings.Yv() }, { Resources2.Strings.YW(), Resources2.Strings.Yw() }, { Resources2.Strings.YX(), Resources2.Strings.YX() },
            { Resources2.Strings.Yx(), Resources2.Strings.Yx() }, { Resources2.Strings.YY(), Resources2.Strings.Yy() }, { Resources2.Strings.YZ(), Resources2.Strings.YZ() },
            { Resources2.Strings.Yz(), Resources2.Strings.yA() }, { Resources2.Strings.ya(), Resources2.Strings.yA() }, { Resources2.Strings.yB(), Resources2.Strings.yb() },
            { Resources2.Strings.yC(), Resources2.Strings.yc() }, { Resources2.Strings.yD(), Resources2.Strings.yd() }, { Resources2.Strings.yE(), Resources2.Strings.ye() },
            { Resources2.Strings.yF(), Resources2.Strings.yF() }, { Resources2.Strings.yf(), Resources2.Strings.yG() }, { Resources2.Strings.yg(), Resources2.Strings.yH() },
            { Resources2.Strings.yh(), Resources2.Strings.yI() }, { Resources2.Strings.yi(), Resources2.Strings.yJ() }, { Resources2.Strings.yj(), Resources2.Strings.yK() },
            { Resources2.Strings.yk(), Resources2.Strings.yL() }, { Resources2.Strings.yl(), Resources2.Strings.yM() }
        };

        // Processes that are never re-prioritised or pinned to cores
        private static readonly HashSet<string> ProtectedProcesses = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            Resources2.Strings.yQ(), Resources2.Strings.yq(), Resources2.Strings.yR(), Resources2.Strings.yr(), Resources2.Strings.yS(),
            Resources2.Strings.ys(), Resources2.Strings.yT(), Resources2.Strings.yt(), Resources2.Strings.yU(), Resources2.Strings.yu(),
            Resources2.Strings.yV()
        };

        /// <summary>
        /// Pids already considered for a priority raise; each pid is added before the attempt, so a
        /// raise that failed or was skipped is not retried. Entries are only ever added in this
        /// class.
        /// </summary>
        private readonly HashSet<int> priorityBoostedPids = new HashSet<int>();
        /// <summary>
        /// Pids already passed to PinToCores, recorded the same way so each process is pinned at
        /// most once, whether or not the pinning took effect.
        /// </summary>
        private readonly HashSet<int> pinnedPids = new HashSet<int>();
        /// <summary>
        /// Maps a pid to the priority class it had before ThrottleBackgroundHogs set it to Idle;
        /// RestoreThrottled writes those values back and empties the map, and its size is
        /// ThrottledBgCount.
        /// </summary>
        private readonly Dictionary<int, ProcessPriorityClass> throttledPriorities = new Dictionary<int, ProcessPriorityClass>();

        /// <summary>
        /// Executable paths of apps closed by RunLaunchCleaner, kept without case-insensitive
        /// duplicates, restarted and cleared by RestoreClosedApps.
        /// </summary>
        private readonly List<string> pausedAppPaths = new List<string>();

        /// <summary>
        /// Set when RunLaunchCleaner runs, so the cleaner runs once per boost; RestoreClosedApps
        /// clears it, which lets the next game trigger it again.
        /// </summary>
        private bool cleanerActive;

        /// <summary>
        /// Starts at MinValue so the first automatic purge is not held back by the 30 second gap;
        /// manual purges set it too, so they also delay the next automatic one.
        /// </summary>
        private DateTime lastPurgeTime = DateTime.MinValue;

        /// <summary>
        /// When true the boost is on whether or not a game is running; see IsBoostActive.
        /// </summary>
        public bool ManualBoost { get; set; } = false;
        public bool AutoBoostOnGame { get; set; } = true;
        public bool LockTimer { get; set; } = true;
        public bool AutoPurgeStandby { get; set; } = true;
        public bool BoostGamePriority { get; set; } = true;

        /// <summary>
        /// These three options are off by default, and SetActive(false) switches all three off
        /// again.
        /// </summary>
        public bool LimitBackgroundHogs { get; set; } = false;
        public bool PinGameCores { get; set; } = false;
        public bool GameLaunchCleaner { get; set; } = false;

        // Number of apps currently closed by the cleaner (read-only, for UI display).
        public int PausedCleanerAppCount { get { return pausedAppPaths.Count; } }
        /// <summary>
        /// PinToCores does nothing while this is null, since the affinity mask is computed from it.
        /// </summary>
        public SystemProfile CachedSysInfo { get; set; }
        public bool AutoGpuOcOnBenchOrGame { get; set; } = false;
        /// <summary>
        /// SyncGpuOc does nothing while this is null; its Manufacturer decides between the NVIDIA
        /// and AMD tuning calls.
        /// </summary>
        public UsageThresholds ArmedGpuOcProfile { get; set; } = null;
        /// <summary>
        /// Becomes true only after an apply call reports success, and false again after a reset.
        /// </summary>
        public bool IsGpuOcCurrentlyActive { get; private set; } = false;
        /// <summary>
        /// Standby-list size in MB that must be reached before an automatic purge, which also needs
        /// less than 1024 MB available.
        /// </summary>
        public int StandbyLimitMB { get; set; } = 2048;
        public long TotalStandbyFreedMB { get; private set; } = 0;
        public int PurgeCount { get; private set; } = 0;
        /// <summary>
        /// Replaced on every UpdateBoostState call; null when no game was found on that tick.
        /// </summary>
        public string RunningGameName { get; private set; } = null;
        public uint RunningGamePid { get; private set; } = 0;
        /// <summary>
        /// False whenever no game is running; otherwise true when the game's pid or process name
        /// matches the foreground process.
        /// </summary>
        public bool IsRunningGameFocused { get; private set; } = false;
        /// <summary>
        /// True when the game name differs, ignoring case, from the previous tick, including a game
        /// appearing or going away; a new pid under the same name does not count.
        /// </summary>
        public bool LastTickGameChanged { get; private set; } = false;
        /// <summary>
        /// Example: ManualBoost false, AutoBoostOnGame true and RunningGameName set gives true;
        /// with RunningGameName null it gives false until ManualBoost is set.
        /// </summary>
        public bool IsBoostActive { get { return ManualBoost || (AutoBoostOnGame && !string.IsNullOrEmpty(RunningGameName)); } }
        public bool IsTimerLocked { get { return timerLocked; } }
        public int ThrottledBgCount { get { return throttledPriorities.Count; } }

        /// <summary>
        /// Reassigns the same values the property initializers already give.
        /// </summary>
        public BoostController()
        {
            AutoBoostOnGame = true;
            LockTimer = true;
            AutoPurgeStandby = true;
            BoostGamePriority = true;
            LimitBackgroundHogs = false;
            StandbyLimitMB = 2048;
            // Calls GetCpuUsage once and discards the result, before the first UpdateBoostState
            // reads it.
            NativeSystemInfo.GetCpuUsage();
        }

     
        /// <summary>
        /// Applies the armed GPU tune when a benchmark or game is running and
        /// AutoGpuOcOnBenchOrGame is on, and resets it otherwise; it acts only on a change of
        /// state, so repeated calls in the same state do nothing.
        /// </summary>
        public void SyncGpuOc(bool benchmarkRunning)
        {
            if (ArmedGpuOcProfile == null) { return; }
            bool isNvidia = string.Equals(ArmedGpuOcProfile.Manufacturer, Resources2.Strings.wG(), StringComparison.OrdinalIgnoreCase);
            // When direct tuning for the profile's vendor is unavailable it returns without any
            // change, including leaving an active tune in place.
            if ((isNvidia ? !GpuTuner.CanDirectTuneNvidia : !GpuTuner.CanDirectTuneAmd)) { return; }

            // Example: option on, no benchmark, RunningGameName set gives true; with the option
            // off it is false and an active tune is reset.
            bool shouldBeActive = AutoGpuOcOnBenchOrGame && (benchmarkRunning || !string.IsNullOrEmpty(RunningGameName));
            if (shouldBeActive && !IsGpuOcCurrentlyActive)
            {
                // Item1 reports success; on failure the active flag stays false, so the next call
                // tries the apply again.
                Tuple<bool, string> result = isNvidia ? GpuTuner.ApplyNvidiaDirectTune(ArmedGpuOcProfile) : GpuTuner.ApplyAmdDirectTune(ArmedGpuOcProfile, false);
                if (result.Item1)
                {
                    IsGpuOcCurrentlyActive = true;
                    Logger.Write(Resources2.Strings.wg() + (benchmarkRunning ? Resources2.Strings.hm() : RunningGameName) + Resources2.Strings.wH() + ArmedGpuOcProfile.Preset);
                }
            }
            else if (!shouldBeActive && IsGpuOcCurrentlyActive)
            {
                // The vendor is taken from the current profile, so the reset matches the call that
                // applied the tune as long as the profile is unchanged.
                if (isNvidia) GpuTuner.ResetNvidiaOffsets(); else GpuTuner.ResetAmdDirectTune();
                IsGpuOcCurrentlyActive = false;
                Logger.Write(Resources2.Strings.wh());
            }
        }

        /// <summary>
        /// Resets an active tune without looking at AutoGpuOcOnBenchOrGame; if the profile has been
        /// cleared, isNvidia is false and the AMD reset runs.
        /// </summary>
        public void StopGpuOc()
        {
            if (IsGpuOcCurrentlyActive)
            {
                bool isNvidia = ArmedGpuOcProfile != null && string.Equals(ArmedGpuOcProfile.Manufacturer, Resources2.Strings.wG(), StringComparison.OrdinalIgnoreCase);
                if (isNvidia) GpuTuner.ResetNvidiaOffsets(); else GpuTuner.ResetAmdDirectTune();
                IsGpuOcCurrentlyActive = false;
            }
        }

        /// <summary>
        /// Guesses a game name from the foreground executable's path: the first entry of
        /// GameFolderMarkers found in the lower-cased path decides, and the folder segment after it
        /// becomes the name. For example, a remainder of "Some_Game\bin\x.exe" after the marker
        /// gives "Some Game". Sets pid only on success and returns null otherwise.
        /// </summary>
        private static string DetectGameFromInstallPath(out uint pid)
        {
            pid = 0;
            try
            {
                uint foregroundPid;
                string foregroundName = NativeSystemInfo.GetForegroundProcessName(out foregroundPid);
                // Without a foreground pid or process name there is nothing to inspect.
                if (foregroundPid == 0 || string.IsNullOrEmpty(foregroundName)) return null;
                if (InstallLocator.IsIgnoredProduct(foregroundName)) return null;
                using (Process process = Process.GetProcessById((int)foregroundPid))
                {
                string exePath;
                // Reading MainModule throws for processes this one cannot open, and that case
                // returns null.
                try { exePath = process.MainModule?.FileName ?? Resources2.Strings.DefaultText(); } catch { return null; }
                if (string.IsNullOrEmpty(exePath)) return null;

                // Indexes found in the lower-cased copy are applied to the original path, so the
                // returned name keeps its original casing.
                string lowerPath = exePath.ToLowerInvariant();
                foreach (string marker in GameFolderMarkers)
                {
                    int markerIndex = lowerPath.IndexOf(marker, StringComparison.Ordinal);
                    if (markerIndex < 0) continue;
                    string remainder = exePath.Substring(markerIndex + marker.Length);
                    int slashIndex = remainder.IndexOf('\\');
                    // If the remainder starts with a backslash (index 0) or has none, the
                    // executable's file name is used instead of a folder.
                    string folderName = slashIndex > 0 ? remainder.Substring(0, slashIndex) : System.IO.Path.GetFileNameWithoutExtension(exePath);
                    if (string.IsNullOrWhiteSpace(folderName)) continue;
                    string lowerFolder = folderName.ToLowerInvariant();
                    // A folder containing any excluded substring ends detection with null right
                    // away instead of trying the next marker.
                    if (lowerFolder.Contains(Resources2.Strings.wI()) || lowerFolder.Contains(Resources2.Strings.wi()) || lowerFolder.Contains(Resources2.Strings.qx()) || lowerFolder.Contains(Resources2.Strings.wJ()) || lowerFolder.Contains(Resources2.Strings.wj()) ||
                        lowerFolder.Contains(Resources2.Strings.wK()) || lowerFolder.Contains(Resources2.Strings.wk()) || lowerFolder.Contains(Resources2.Strings.wL()) || lowerFolder.Contains(Resources2.Strings.qY())) { return null; }
                    // pid is set only here, so every null return leaves it at 0.
                    pid = foregroundPid;
                    return folderName.Replace('_', ' ').Trim();
                }
                }
            }
            catch { }
            // Any exception from the process lookups ends here with null.
            return null;
        }

        /// <summary>
        /// Runs one tick in a fixed order: take CPU and memory readings, find the game in four
        /// stages, update the public game state, then apply or release the boost actions, and
        /// finally fill the returned Reading. Callers read LastTickGameChanged and the other state
        /// right after this returns.
        /// </summary>
        public Reading UpdateBoostState(List<ScanResult> installedGames)
        {
            Reading reading = new Reading();
            reading.CpuPercent = NativeSystemInfo.GetCpuUsage();
            reading.Memory = NativeSystemInfo.GetMemoryInfo();

            Process gameProcess = null;
            string gameName = null;
            uint gamePid = 0;
            bool gameFocused = false;

            // The first entry for each executable basename wins. This map is checked before
            // KnownGames, so installed display names take precedence over the built-in table.
            Dictionary<string, string> installedByExe = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (installedGames != null && installedGames.Count > 0)
            {
                foreach (ScanResult game in installedGames)
                {
                    string exeName = System.IO.Path.GetFileNameWithoutExtension(game.FilePath);
                    if (!string.IsNullOrEmpty(exeName) && !installedByExe.ContainsKey(exeName)) installedByExe[exeName] = game.DisplayName;
                }
            }

            uint foregroundPid;
            string foregroundName = NativeSystemInfo.GetForegroundProcessName(out foregroundPid);

            // This snapshot is disposed near the end of this method, and gameProcess points into
            // it, so gameProcess is only used before that disposal.
            Process[] processes = Process.GetProcesses();

            // Stage one: the foreground process itself is a known or installed game.
            if (foregroundPid > 0 && !string.IsNullOrEmpty(foregroundName))
            {
                string knownName;
                if (installedByExe.TryGetValue(foregroundName, out knownName) || KnownGames.TryGetValue(foregroundName, out knownName))
                {
                    gameName = knownName; gamePid = foregroundPid; gameFocused = true;
                    // Finds the Process object for the foreground pid; if it is not in the
                    // snapshot, gameProcess stays null and the priority and pinning steps are
                    // skipped for this tick.
                    foreach (Process candidate in processes)
                    {
                        try { if (candidate.Id == (int)foregroundPid) { gameProcess = candidate; break; } }
                        catch { }
                    }
                }
            }

            // Stage two: the first process in enumeration order whose name matches wins, focused
            // or not.
            if (string.IsNullOrEmpty(gameName))
            {
                foreach (Process candidate in processes)
                {
                    try
                    {
                        string knownName;
                        if (installedByExe.TryGetValue(candidate.ProcessName, out knownName) || KnownGames.TryGetValue(candidate.ProcessName, out knownName))
                        {
                            gameName = knownName; gamePid = (uint)candidate.Id; gameProcess = candidate;
                            // A name match also counts as focused, so a game with several
                            // processes under the same executable name is treated as focused when
                            // any of them is in front.
                            gameFocused = (foregroundPid > 0 && (gamePid == foregroundPid || string.Equals(candidate.ProcessName, foregroundName, StringComparison.OrdinalIgnoreCase)));
                            break;
                        }
                    }
                    catch { }
                }
            }

            // Only the path-based stage records lastGamePid and lastGameName, so games matched by
            // name are found again by name on each tick.
            if (string.IsNullOrEmpty(gameName))
            {
                // Use the LAST detected game as long as it's still running — so we stay
                // boosted even when the user alt-tabs to the browser mid-session.
                if (lastGamePid > 0 && !string.IsNullOrEmpty(lastGameName))
                {
                    foreach (Process candidate in processes)
                    {
                        try { if (candidate.Id == (int)lastGamePid && !candidate.HasExited) { gameName = lastGameName; gamePid = lastGamePid; gameProcess = candidate; gameFocused = (foregroundPid > 0 && (lastGamePid == foregroundPid || string.Equals(candidate.ProcessName, foregroundName, StringComparison.OrdinalIgnoreCase))); break; } }
                        catch { }
                    }
                    // The remembered game is forgotten once its process is gone or has exited.
                    if (string.IsNullOrEmpty(gameName)) { lastGamePid = 0; lastGameName = null; }
                }
                // Stage four leaves gameProcess null, so a game found only by its path gets no
                // priority raise or core pinning.
                if (string.IsNullOrEmpty(gameName))
                {
                    string detectedName;
                    uint detectedPid;
                    detectedName = DetectGameFromInstallPath(out detectedPid);
                    if (!string.IsNullOrEmpty(detectedName) && detectedPid > 0)
                    {
                        gameName = detectedName; gamePid = detectedPid; gameFocused = true;
                        // Remember it so the next tick keeps it running if the window loses focus.
                        lastGamePid = detectedPid; lastGameName = detectedName;
                    }
                }
            }

            // Comparing against the previous RunningGameName, before it is overwritten, is what
            // makes LastTickGameChanged and the log lines possible.
            bool gameChanged = !string.Equals(RunningGameName, gameName, StringComparison.OrdinalIgnoreCase);
            LastTickGameChanged = gameChanged;
            RunningGameName = gameName;
            RunningGamePid = gamePid;
            IsRunningGameFocused = string.IsNullOrEmpty(gameName) ? false : gameFocused;

            if (gameChanged && !string.IsNullOrEmpty(gameName)) Logger.Write(Resources2.Strings.wl() + gameName);
            else if (gameChanged && string.IsNullOrEmpty(gameName)) Logger.Write(Resources2.Strings.wM());

            // Read once, after RunningGameName is updated, so a game found on this tick already
            // turns the boost on.
            bool boostActive = IsBoostActive;
            // Apply or release the timer lock to match the boost state
            this.SetTimerLock(boostActive && LockTimer);

            if (boostActive)
            {
                // Example: 800 MB available, 3000 MB standby, limit 2048, last purge 40 s ago
                // gives a purge; the memory is read again so the returned Reading shows the state
                // after the purge.
                if (AutoPurgeStandby && reading.Memory.AvailableMb < 1024)
                {
                    if (reading.Memory.StandbyMB >= (ulong)StandbyLimitMB)
                    {
                        if ((DateTime.Now - lastPurgeTime).TotalSeconds >= 30)
                        {
                            this.PurgeStandby(true);
                            reading.Memory = NativeSystemInfo.GetMemoryInfo();
                        }
                    }
                }

                // The pid is recorded before the attempt, so an exception or a skipped raise is
                // not retried on later ticks.
                if (BoostGamePriority && gameProcess != null && !priorityBoostedPids.Contains(gameProcess.Id))
                {
                    priorityBoostedPids.Add(gameProcess.Id);
                    try
                    {
                        if (!ProtectedProcesses.Contains(gameProcess.ProcessName))
                        {
                            // Only Normal or BelowNormal are raised, and a priority that is
                            // already higher is left alone. With 4 or fewer logical processors the
                            // target is AboveNormal; with 8 it is High.
                            if (gameProcess.PriorityClass == ProcessPriorityClass.Normal || gameProcess.PriorityClass == ProcessPriorityClass.BelowNormal)
                            {
                                ProcessPriorityClass priority = (Environment.ProcessorCount <= 4) ? ProcessPriorityClass.AboveNormal : ProcessPriorityClass.High;
                                gameProcess.PriorityClass = priority;
                                Logger.Write(Resources2.Strings.wm() + gameName + Resources2.Strings.wN() + priority);
                            }
                        }
                    }
                    catch { }
                }

                // Pinning also runs at most once per pid and needs a live gameProcess from stages
                // one to three.
                if (PinGameCores && gameProcess != null && !pinnedPids.Contains(gameProcess.Id)) { pinnedPids.Add(gameProcess.Id); this.PinToCores(gameProcess, gameName); }

                // The cleaner needs a game name, so a manual boost without a game never closes
                // apps.
                if (GameLaunchCleaner && !string.IsNullOrEmpty(gameName)) this.RunLaunchCleaner();
                // Switching LimitBackgroundHogs off while boosted restores the throttled processes
                // on the next tick.
                if (LimitBackgroundHogs) this.ThrottleBackgroundHogs(); else this.RestoreThrottled();
            }
            else
            {
                // Once the boost is off, every throttled priority is restored and closed apps are
                // restarted.
                if (throttledPriorities.Count > 0) this.RestoreThrottled();
                if (cleanerActive) this.RestoreClosedApps();
            }

            // This covers a manual boost that stays on after the game ends: closed apps come back
            // while throttling continues.
            if (string.IsNullOrEmpty(gameName) && cleanerActive)
            {
                this.RestoreClosedApps();
            }

            // Each snapshot process is disposed, and this includes gameProcess.
            foreach (Process process in processes) { try { process.Dispose(); } catch { } }

            reading.TimerMs = NativeSystemInfo.GetTimerResolutionMs();
            reading.TimerMinMs = NativeSystemInfo.GetMinimumTimerResolutionMs();
            reading.GameName = RunningGameName;
            reading.IsBoostActive = boostActive;
            reading.ThrottledCount = throttledPriorities.Count;

            return reading;
        }

        /// <summary>
        /// Lowers listed background processes from Normal or AboveNormal to Idle and records the
        /// priority each one had before. Pids already in the map are skipped, so a second call does
        /// not overwrite a stored value with Idle. Each process is disposed in the finally block,
        /// including on skipped ones.
        /// </summary>
        private void ThrottleBackgroundHogs()
        {
            int throttled = 0;
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (!BackgroundHogs.Contains(process.ProcessName)) continue;
                    if (throttledPriorities.ContainsKey(process.Id)) continue;
                    ProcessPriorityClass original = process.PriorityClass;
                    if (original == ProcessPriorityClass.Normal || original == ProcessPriorityClass.AboveNormal)
                    {
                        process.PriorityClass = ProcessPriorityClass.Idle;
                        throttledPriorities[process.Id] = original;
                        throttled++;
                    }
                }
                catch { }
                finally { try { process.Dispose(); } catch { } }
            }
            if (throttled > 0) Logger.Write(Resources2.Strings.wn() + throttled + Resources2.Strings.wO());
        }

        /// <summary>
        /// Restores only processes that are still at Idle, so a priority changed by something else
        /// in between is left as it is. The map is cleared even for processes that have exited or
        /// failed to restore. It iterates a copy of the entries.
        /// </summary>
        public void RestoreThrottled()
        {
            if (throttledPriorities.Count == 0) return;
            int restored = 0;
            foreach (KeyValuePair<int, ProcessPriorityClass> entry in throttledPriorities.ToList())
            {
                try
                {
                    // Throws for a pid that no longer exists, and the outer catch skips that
                    // entry.
                    Process process = Process.GetProcessById(entry.Key);
                    try
                    {
                        if (!process.HasExited && process.PriorityClass == ProcessPriorityClass.Idle)
                        {
                            process.PriorityClass = entry.Value;
                            restored++;
                        }
                    }
                    finally { process?.Dispose(); }
                }
                catch { }
            }
            throttledPriorities.Clear();
            if (restored > 0) Logger.Write(Resources2.Strings.wo() + restored + Resources2.Strings.wO());
        }

        /// <summary>
        /// Requests a 5000 unit timer resolution; the /10000.0 used for logging gives milliseconds,
        /// so this is 0.5 ms. timerLocked tracks the current request, so the native call runs only
        /// when the state changes.
        /// </summary>
        public void SetTimerLock(bool enable)
        {
            if (enable && !timerLocked)
            {
                uint actualResolution;
                int status = NativeSystemInfo.SetTimerResolution(5000u, true, out actualResolution);
                // Status 0 marks success; on failure timerLocked stays false and the next tick
                // asks again.
                if (status == 0) { timerLocked = true; Logger.Write(Resources2.Strings.wP() + (actualResolution / 10000.0).ToString(Resources2.Strings.iI()) + Resources2.Strings.Dh()); }
            }
            else if (!enable && timerLocked)
            {
                // The release clears timerLocked whatever the native call returns.
                uint actualResolution;
                NativeSystemInfo.SetTimerResolution(5000u, false, out actualResolution);
                timerLocked = false;
                Logger.Write(Resources2.Strings.wp() + (actualResolution / 10000.0).ToString(Resources2.Strings.iI()) + Resources2.Strings.Dn());
            }
        }

        /// <summary>
        /// lastPurgeTime is set before the purge, so a failed purge also starts the 30 second wait.
        /// A negative result counts as failure and is left out of the totals and the log.
        /// </summary>
        public long PurgeStandby(bool automatic = false)
        {
            lastPurgeTime = DateTime.Now;
            long freedMB = NativeSystemInfo.PurgeStandbyList();
            if (freedMB >= 0)
            {
                TotalStandbyFreedMB += freedMB;
                PurgeCount++;
                Logger.Write((automatic ? Resources2.Strings.wq() : Resources2.Strings.wQ()) + Resources2.Strings.wR() + freedMB + Resources2.Strings.wr());
            }
            return freedMB;
        }

        /// <summary>
        /// Autostart counts as enabled whenever the registry value exists with a non-empty string.
        /// </summary>
        public static bool IsAutostartEnabled()
        {
            return !string.IsNullOrEmpty(RegistryHelper.ReadString(Resources2.Strings.wS(), Resources2.Strings.ws()));
        }

        /// <summary>
        /// Writes the current executable's path, wrapped in fixed prefix and suffix strings, to the
        /// value that IsAutostartEnabled reads; disabling deletes that value.
        /// </summary>
        public static void SetAutostart(bool enable)
        {
            if (enable)
            {
                string exePath = Process.GetCurrentProcess().MainModule.FileName;
                RegistryHelper.WriteValue(Resources2.Strings.wS(), Resources2.Strings.ws(), Resources2.Strings.LC() + exePath + Resources2.Strings.wT(), Microsoft.Win32.RegistryValueKind.String);
                Logger.Write(Resources2.Strings.wt());
            }
            else
            {
                RegistryHelper.DeleteValue(Resources2.Strings.wS(), Resources2.Strings.ws());
                Logger.Write(Resources2.Strings.wU());
            }
        }

        /// <summary>
        /// Returns IntPtr.Zero, meaning do not pin, unless one of the two rules below applies.
        /// Example: 16 logical CPUs with V-Cache gives 8 threads and mask 0xFF. The mask is 64 bits
        /// wide, so the count is capped at 64 and shifts by 64 are avoided.
        /// </summary>
        public static IntPtr ComputeAffinityMask(SystemProfile profile, out string description)
        {
            description = Resources2.Strings.DefaultText();
            if (profile == null) return IntPtr.Zero;
            int cpuCount = Math.Min(64, Environment.ProcessorCount);
            // Fewer than 8 logical CPUs never get a mask.
            if (cpuCount < 8) return IntPtr.Zero;

            // AMD 3D V-Cache: pin to the first half of the logical CPUs.
            if (BloatRemover.HasVCache(profile))
            {
                int vcacheThreads = cpuCount / 2;
                // At least 6 threads are needed, so 12 or 13 logical CPUs are the smallest counts
                // that get pinned on this path.
                if (vcacheThreads >= 6 && vcacheThreads < 64)
                {
                    ulong vcacheMask = (1UL << vcacheThreads) - 1UL;
                    description = Resources2.Strings.wu() + (vcacheThreads - 1) + Resources2.Strings.aY();
                    return new IntPtr((long)vcacheMask);
                }
            }

            // Intel hybrid: pin to the P-core logical CPUs (threads minus cores = P-cores, two threads each).
            if (profile.IsIntelHybridCpu && profile.CpuThreadCount > profile.CpuCoreCount && profile.CpuCoreCount >= 10)
            {
                int performanceCores = profile.CpuThreadCount - profile.CpuCoreCount;
                int performanceThreads = performanceCores * 2;
                // Example: 20 threads and 14 cores give 6 P-cores, 12 threads and mask 0xFFF,
                // provided 12 is below the logical CPU count.
                if (performanceThreads >= 8 && performanceThreads < cpuCount && performanceThreads < 64)
                {
                    ulong performanceMask = (1UL << performanceThreads) - 1UL;   // bits 0…(performanceThreads-1) = logical P-cores
                    description = Resources2.Strings.wV() + (performanceThreads - 1) + Resources2.Strings.aY();
                    return new IntPtr((long)performanceMask);
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Sets the game's affinity to the mask from ComputeAffinityMask; a zero mask or a
        /// protected process name leaves affinity unchanged, and failures are logged with the game
        /// name.
        /// </summary>
        private void PinToCores(Process process, string gameName)
        {
            if (process == null || CachedSysInfo == null) return;
            try
            {
                if (ProtectedProcesses.Contains(process.ProcessName)) return;
                string description;
                IntPtr mask = ComputeAffinityMask(CachedSysInfo, out description);
                if (mask == IntPtr.Zero) return;
                process.ProcessorAffinity = mask;
                Logger.Write(Resources2.Strings.wv() + gameName + Resources2.Strings.cP() + process.ProcessName + Resources2.Strings.wW() + description + Resources2.Strings.ww() + mask.ToInt64().ToString(Resources2.Strings.wX()) + Resources2.Strings.Ld());
            }
            catch (Exception ex) { Logger.Write(Resources2.Strings.wx() + gameName + Resources2.Strings.wY() + ex.Message); }
        }

        // Processes closed by the game launch cleaner
        private static readonly HashSet<string> LaunchCleanupTargets = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            Resources2.Strings.ym(), Resources2.Strings.yN(), Resources2.Strings.yn(), Resources2.Strings.yO(), Resources2.Strings.yo(),
            Resources2.Strings.yP(), Resources2.Strings.Xb(), Resources2.Strings.XC(), Resources2.Strings.Xc(), Resources2.Strings.XD(),
            Resources2.Strings.yp()
        };

        /// <summary>
        /// Closes each running listed app once per boost: it asks the main window to close, waits
        /// up to 900 ms, then kills it. An app counts as closed even if the kill failed. Paths are
        /// recorded before closing, only if the file exists, so RestoreClosedApps can restart them.
        /// </summary>
        private void RunLaunchCleaner()
        {
            if (cleanerActive) return; cleanerActive = true;
            int closed = 0;
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    string exePath;
                    try
                    {
                        // The continue leaves the try, but the outer finally still disposes the
                        // process.
                        if (!LaunchCleanupTargets.Contains(process.ProcessName)) continue;
                        exePath = Resources2.Strings.DefaultText();
                        try { exePath = process.MainModule?.FileName ?? Resources2.Strings.DefaultText(); } catch { }
                        if (!string.IsNullOrEmpty(exePath) && System.IO.File.Exists(exePath) && !pausedAppPaths.Contains(exePath, StringComparer.OrdinalIgnoreCase)) pausedAppPaths.Add(exePath);
                        try { process.CloseMainWindow(); } catch { }
                        if (!process.WaitForExit(900)) { try { process.Kill(); } catch { } }
                        closed++;
                    }
                    catch { }
                }
                finally { try { process.Dispose(); } catch { } }
            }
            if (closed > 0) Logger.Write(Resources2.Strings.wy() + closed + Resources2.Strings.wZ());
        }

        /// <summary>
        /// cleanerActive is cleared before the empty check, so even a cleaner run that closed
        /// nothing can run again. Each recorded path that still exists is started through the shell
        /// with its own folder as working directory. The list is cleared even when a start failed.
        /// </summary>
        public void RestoreClosedApps()
        {
            cleanerActive = false;
            if (pausedAppPaths.Count == 0) return;
            int restarted = 0;
            foreach (string exePath in pausedAppPaths.ToList())
            {
                try
                {
                    if (System.IO.File.Exists(exePath))
                    {
                        Process.Start(new ProcessStartInfo { FileName = exePath, WorkingDirectory = System.IO.Path.GetDirectoryName(exePath), UseShellExecute = true });
                        restarted++;
                    }
                }
                catch { }
            }
            pausedAppPaths.Clear();
            if (restarted > 0) Logger.Write(Resources2.Strings.wz() + restarted + Resources2.Strings.XA());
        }

        /// <summary>
        /// Releases throttling, closed apps and the timer lock; priority raises, core pinning and
        /// the GPU tune are left untouched.
        /// </summary>
        public void ResetAll()
        {
            this.RestoreThrottled();
            this.RestoreClosedApps();
            this.SetTimerLock(false);
        }

        /// <summary>Switches the manual boost on or off; off also releases what the boost holds and switches its Pro options off.</summary>
        public void SetActive(bool active)
        {
            ManualBoost = active;
            // ManualBoost is already false when ResetAll runs; with AutoBoostOnGame on and a game
            // running, the next UpdateBoostState switches the boost back on.
            if (!active) { ResetAll(); LimitBackgroundHogs = PinGameCores = GameLaunchCleaner = false; }
        }

        /// <summary>Keeps the boost options in the settings file, where the window loads them at start.</summary>
        public void Save()
        {
            Acceleration.SettingsStore.Update(settings =>
            {
                settings.RunAtStartup = ManualBoost;
                settings.ShowNotifications = LimitBackgroundHogs;
                settings.AllowPrerelease = PinGameCores;
                settings.Verbose = GameLaunchCleaner;
            });
        }

        
        /// <summary>
        /// True while this object holds the timer-resolution request made by SetTimerLock.
        /// </summary>
        private bool timerLocked = false;

       
        /// <summary>
        /// Searched in order against the lower-cased executable path with ordinal matching, so the
        /// first marker found decides and an entry with upper-case letters never matches.
        /// </summary>
        private static readonly string[] GameFolderMarkers = new string[]
        {
            Resources2.Strings.yv(),
            Resources2.Strings.yW(),
            Resources2.Strings.yw(),
            Resources2.Strings.yX(),
            Resources2.Strings.yx(),
            Resources2.Strings.yY(),
            Resources2.Strings.yy(),
            Resources2.Strings.yZ()
        };

        /// <summary>
        /// Set only by path-based detection in UpdateBoostState, and cleared there together with
        /// lastGameName once that process is gone, so the game stays boosted while it is in the
        /// background.
        /// </summary>
        private uint lastGamePid = 0;

        private string lastGameName = null;
    }
}
