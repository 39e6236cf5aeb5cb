/*
 * Runs a timed frame-rate measurement on a background thread that polls the foreground process
 * about every half second and counts time only while a recognised game process yields frame data.
 * Progress is reported through events, and a final score card is reported the same way. A process
 * counts as a game if it passes an exclusion list and then matches a scanned game's file name, one
 * of several name patterns, or a module path containing one of several fragments. Valid results go
 * to a tab-separated file holding one card per mode at most; SaveProof rewrites the whole file and
 * replaces only the card of the saved mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using App.Data;
using Strings = Resources2.Strings;
namespace Benchmarking {
    public class BenchmarkRunner {
        /// <summary>
        /// Every run reuses this one monitor: Run starts it, retargets it on each tick, summarises
        /// it and stops it in its finally block.
        /// </summary>
        private readonly LiveFpsMonitor monitor = new LiveFpsMonitor(Strings.BDi(), true);
        private Thread worker;
        /// <summary>
        /// Both flags are volatile because they cross threads: Start and RequestStop write them on
        /// the caller's thread, and the worker reads them or, for running, clears it.
        /// </summary>
        private volatile Boolean running;
        private volatile Boolean stopRequested;
        private String mode = Strings.iW();
        /// <summary>
        /// Counts seconds of measured game time, not wall-clock time.
        /// </summary>
        private Int32 durationSeconds = 60;
        private List<ScanResult> knownGames = new List<ScanResult>();
        private static String ProofFile {
            get { return StorageLocation.ResolvePath(Strings.BDI()); } }
        public Boolean IsRunning {
            get { return running; } }
        /// <summary>
        /// Both events are raised on the worker thread, so handlers that touch UI must marshal back
        /// themselves.
        /// </summary>
        public event Action<String, Int32, FpsReading> Progress;
        public event Action<ScoreCard> Completed;
        public void Start(String requestedMode, Int32 seconds, List<ScanResult> games) {
            // A Start while a run is active is ignored, not queued.
            if (running) return;
            // Only a case-insensitive match to the second mode selects it; any other input,
            // including null, falls back to the default mode.
            mode = String.Equals(requestedMode, Strings.iw(), StringComparison.OrdinalIgnoreCase) ? Strings.iw() : Strings.iW();
            // Clamped to 15..180: 5 becomes 15, 300 becomes 180, and 60 stays 60.
            durationSeconds = Math.Max(15, Math.Min(180, seconds));
            // The list is copied so that later changes by the caller cannot affect IsGameProcess
            // while the worker iterates it.
            knownGames = games != null ? new List<ScanResult>(games) : new List<ScanResult>();
            stopRequested = false;
            // Set before the thread starts, so IsRunning is true at once and a second Start
            // returns early.
            running = true;
            worker = new Thread(Run) { IsBackground = true, Name = Strings.BDi() };
            worker.Start();
        }
        public void RequestStop() { stopRequested = true; }
        private void Run() {
            ScoreCard card = new ScoreCard { Mode = mode, Recorded = DateTime.Now };
            String gameName = Strings.DefaultText();
            Double measured = 0;
            try {
                monitor.Start();
                Stopwatch clock = Stopwatch.StartNew();
                // Ends only on a stop request or once measured game time reaches the duration.
                // Waiting for a game adds nothing, so without a game that has data the loop
                // continues until RequestStop.
                while (!stopRequested && measured < durationSeconds) {
                    Thread.Sleep(500);
                    Double elapsed = clock.Elapsed.TotalSeconds;
                    // Restarting the clock each tick makes elapsed the real interval since the
                    // previous tick (500 ms plus the work done), not a fixed half second.
                    clock.Restart();
                    UInt32 processId;
                    String processName = NativeSystemInfo.GetForegroundProcessName(out processId);
                    String displayName;
                    Boolean isGame = IsGameProcess(processName, processId, out displayName);
                    if (isGame && processId > 0) {
                        // The first game seen names the card; switching to another game later does
                        // not rename it.
                        if (String.IsNullOrEmpty(gameName)) gameName = displayName;
                        monitor.SetTargetProcess(processId);
                        FpsReading reading = monitor.ReadCurrent();
                        // Only ticks with frame data add time, so time spent in menus or loading
                        // without readings is not counted.
                        if (reading.HasData) measured += elapsed;
                        // Capped at 99, so Progress never reports 100. With a duration of 60,
                        // measured 30 gives 50, and measured 60 rounds to 100 and is capped at 99;
                        // Completed signals the end instead.
                        Int32 percent = Math.Min(99, (Int32)Math.Round(100 * measured / durationSeconds));
                        String status = reading.HasData
                            ? String.Concat(Strings.BDK(), displayName, Strings.cP(), (Int32)measured, Strings.BDk(), durationSeconds, Strings.BDL(), reading.Fps.ToString(Strings.aB()), Strings.BDl(), reading.AverageFps.ToString(Strings.aB()), Strings.FB())
                            : Strings.BDJ() + displayName + Strings.BDj();
                        // The delegate is copied to a local so that an unsubscribe between the
                        // null check and the call cannot cause a null invocation.
                        Action<String, Int32, FpsReading> progress = Progress;
                        if (progress != null) progress(status, percent, reading); }
                    else {
                        // Clears the target so the monitor does not follow a non-game process
                        // while waiting.
                        monitor.SetTargetProcess(0);
                        Int32 waitPercent = Math.Min(99, (Int32)Math.Round(100 * measured / durationSeconds));
                        String waitStatus = measured > 0 ? String.Concat(Strings.BDm(), (Int32)measured, Strings.BDk(), durationSeconds, Strings.BDN()) : Strings.BDM();
                        Action<String, Int32, FpsReading> waitProgress = Progress;
                        if (waitProgress != null) waitProgress(waitStatus, waitPercent, default(FpsReading)); } }
                ScoreCard summary = monitor.Summarize();
                card.GameName = String.IsNullOrEmpty(gameName) ? Strings.BDn() : gameName;
                // At least 1, so a run with measured 0.3 seconds, which rounds to 0, stores 1.
                card.Seconds = Math.Max(1, (Int32)Math.Round(measured));
                card.FrameCount = summary.FrameCount;
                card.AverageFps = summary.AverageFps;
                card.OnePercentLowFps = summary.OnePercentLowFps;
                card.PointOnePercentLowFps = summary.PointOnePercentLowFps;
                card.AverageFrameMs = summary.AverageFrameMs;
                card.MaxFrameMs = summary.MaxFrameMs;
                card.StutterCount = summary.StutterCount;
                // Only valid cards are saved and logged; an invalid card is still delivered
                // through Completed.
                if (card.IsValid) {
                    SaveProof(card);
                    Logger.Write(Strings.BDO() + card.Mode.ToUpperInvariant() + Strings.akN() + card.GameName + Strings.BDo()
                        + card.AverageFps.ToString(Strings.Z()) + Strings.BDl() + card.OnePercentLowFps.ToString(Strings.Z()) + Strings.BDP() + card.PointOnePercentLowFps.ToString(Strings.Z())
                        + Strings.BDp() + card.FrameCount + Strings.BDQ()); } }
            catch (Exception ex) { Logger.Write(Strings.BDq() + ex.Message); }
            finally { try { monitor.Stop(); } catch { }
                // Cleared before Completed is raised, so a handler may call Start again. Completed
                // fires even after an exception, possibly with a card holding only Mode and
                // Recorded.
                running = false;
                Action<ScoreCard> completed = Completed;
                if (completed != null) completed(card); } }
        /// <summary>
        /// The checks run in a fixed order and the first match decides; displayName is set first so
        /// it is assigned on every return path.
        /// </summary>
        private Boolean IsGameProcess(String processName, UInt32 processId, out String displayName) {
            displayName = processName ?? Strings.DefaultText();
            if (processId == 0 || String.IsNullOrEmpty(processName)) return false;
            // The exclusion list is checked before the scanned games, so an excluded name never
            // counts as a game even if it was scanned.
            if (processName.Equals(Strings.F(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.r(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.pB(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.XF(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.aIr(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.BDR(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.PY(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.Py(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.Pz(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.PZ(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.aUg(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.aVU(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.BDr(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.BDS(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.BDs(), StringComparison.OrdinalIgnoreCase) ||
                processName.Equals(Strings.BDT(), StringComparison.OrdinalIgnoreCase)) return false;
            // Compares the scanned file name without its extension to the process name, ignoring
            // case; the first matching game supplies the display name.
            if (knownGames != null) foreach (ScanResult game in knownGames) {
                    String fileName = Path.GetFileNameWithoutExtension(game.FilePath);
                    if (String.Equals(fileName, processName, StringComparison.OrdinalIgnoreCase)) { displayName = game.DisplayName; return true; } }
            // Some patterns match a substring anywhere in the name and others only the whole name,
            // so reordering these lines can change which display name a process gets.
            if (processName.IndexOf(Strings.agb(), StringComparison.OrdinalIgnoreCase) >= 0) { displayName = Strings.BO(); return true; }
            if (processName.IndexOf(Strings.oP(), StringComparison.OrdinalIgnoreCase) >= 0) { displayName = Strings.oP(); return true; }
            if (processName.IndexOf(Strings.PD(), StringComparison.OrdinalIgnoreCase) >= 0) { displayName = Strings.PD(); return true; }
            if (processName.Equals(Strings.pG(), StringComparison.OrdinalIgnoreCase)) { displayName = Strings.Xk(); return true; }
            if (processName.Equals(Strings.XL(), StringComparison.OrdinalIgnoreCase)) { displayName = Strings.Xl(); return true; }
            if (processName.IndexOf(Strings.BDt(), StringComparison.OrdinalIgnoreCase) >= 0) { displayName = Strings.Xv(); return true; }
            if (processName.IndexOf(Strings.XN(), StringComparison.OrdinalIgnoreCase) >= 0) { displayName = Strings.Pf(); return true; }
            if (processName.IndexOf(Strings.Xn(), StringComparison.OrdinalIgnoreCase) >= 0) { displayName = Strings.XO(); return true; }
            if (processName.Equals(Strings.Xp(), StringComparison.OrdinalIgnoreCase)) { displayName = Strings.XQ(); return true; }
            if (processName.Equals(Strings.Xq(), StringComparison.OrdinalIgnoreCase)) { displayName = Strings.XR(); return true; }
            if (processName.Equals(Strings.Xm(), StringComparison.OrdinalIgnoreCase)) { displayName = Strings.ow(); return true; }
            if (processName.Equals(Strings.BDU(), StringComparison.OrdinalIgnoreCase)) { displayName = Strings.aqL(); return true; }
            // As a last resort the main module path is read. Errors such as access denied or an
            // exited process are swallowed and the method returns false.
            try {
                using (Process process = Process.GetProcessById((Int32)processId)) {
                    String modulePath = process.MainModule != null ? process.MainModule.FileName ?? Strings.DefaultText() : Strings.DefaultText();
                    // The path is lowercased before the ordinal Contains checks; a match shows the
                    // executable's own file name.
                    String lowerPath = modulePath.ToLowerInvariant();
                    if (lowerPath.Contains(Strings.yv()) || lowerPath.Contains(Strings.yW()) || lowerPath.Contains(Strings.yZ()) ||
                        lowerPath.Contains(Strings.yw()) || lowerPath.Contains(Strings.BDu()) || lowerPath.Contains(Strings.yX()) ||
                        lowerPath.Contains(Strings.BDV())) { displayName = Path.GetFileNameWithoutExtension(modulePath); return true; } } }
            catch { }
            return false; }
        /// <summary>
        /// Returns the default-mode card as Item1 and the second-mode card as Item2, each null if
        /// absent. Lines with fewer than 10 fields are skipped, and a later line of the same mode
        /// replaces an earlier one. A parse error ends reading and returns whatever was read before
        /// it.
        /// </summary>
        public static Tuple<ScoreCard, ScoreCard> LoadProofs() {
            ScoreCard first = null;
            ScoreCard second = null;
            try {
                if (!File.Exists(ProofFile)) return Tuple.Create(first, second);
                foreach (String line in File.ReadAllLines(ProofFile, Encoding.UTF8)) {
                    String[] parts = line.Split('\t');
                    if (parts.Length >= 10) {
                        ScoreCard card = new ScoreCard {
                            Mode = parts[0],
                            GameName = parts[1],
                            Seconds = Int32.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture),
                            FrameCount = Int32.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture),
                            AverageFps = Double.Parse(parts[4], System.Globalization.CultureInfo.InvariantCulture),
                            OnePercentLowFps = Double.Parse(parts[5], System.Globalization.CultureInfo.InvariantCulture),
                            PointOnePercentLowFps = Double.Parse(parts[6], System.Globalization.CultureInfo.InvariantCulture),
                            AverageFrameMs = Double.Parse(parts[7], System.Globalization.CultureInfo.InvariantCulture),
                            MaxFrameMs = Double.Parse(parts[8], System.Globalization.CultureInfo.InvariantCulture),
                            StutterCount = Int32.Parse(parts[9], System.Globalization.CultureInfo.InvariantCulture)
                        };
                        DateTime recorded;
                        // The recorded time is optional and parsed round-trip so its kind is kept;
                        // without it the card keeps its default Recorded.
                        if (parts.Length >= 11 && DateTime.TryParse(parts[10], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out recorded))
                            card.Recorded = recorded;
                        // A card whose mode matches neither value is dropped.
                        if (card.Mode == Strings.iW()) first = card;
                        else if (card.Mode == Strings.iw()) second = card; } }
            }
            catch { }
            return Tuple.Create(first, second); }
        /// <summary>
        /// Reads the existing pair, substitutes the card for its own mode and rewrites the file
        /// with up to two lines. A card of an unknown mode rewrites the existing pair unchanged.
        /// </summary>
        public static void SaveProof(ScoreCard card) {
            if (card == null || !card.IsValid) return;
            try {
                Tuple<ScoreCard, ScoreCard> saved = LoadProofs();
                ScoreCard first = card.Mode == Strings.iW() ? card : saved.Item1;
                ScoreCard second = card.Mode == Strings.iw() ? card : saved.Item2;
                List<String> lines = new List<String>();
                if (first != null) lines.Add(Serialize(first));
                if (second != null) lines.Add(Serialize(second));
                // Overwrites the whole file, UTF-8 without a byte-order mark.
                File.WriteAllLines(ProofFile, lines.ToArray(), new UTF8Encoding(false)); }
            catch (Exception ex) { Logger.Write(Strings.BDv() + ex.Message); } }
        public static void DeleteProof() {
            try {
                if (File.Exists(ProofFile)) File.Delete(ProofFile); }
            catch { } }
        /// <summary>
        /// The field order must match the indices LoadProofs reads, 0 to 10 with the recorded time
        /// last. Tabs in the game name become spaces because LoadProofs splits lines on tabs.
        /// </summary>
        private static String Serialize(ScoreCard card) {
            return String.Join(Strings.mB(), card.Mode, (card.GameName ?? Strings.eT()).Replace('\t', ' '), card.Seconds.ToString(System.Globalization.CultureInfo.InvariantCulture), card.FrameCount.ToString(System.Globalization.CultureInfo.InvariantCulture), card.AverageFps.ToString(Strings.FF(), System.Globalization.CultureInfo.InvariantCulture), card.OnePercentLowFps.ToString(Strings.FF(), System.Globalization.CultureInfo.InvariantCulture), card.PointOnePercentLowFps.ToString(Strings.FF(), System.Globalization.CultureInfo.InvariantCulture), card.AverageFrameMs.ToString(Strings.iI(), System.Globalization.CultureInfo.InvariantCulture), card.MaxFrameMs.ToString(Strings.FF(), System.Globalization.CultureInfo.InvariantCulture), card.StutterCount.ToString(System.Globalization.CultureInfo.InvariantCulture), card.Recorded.ToString(Strings.abL(), System.Globalization.CultureInfo.InvariantCulture)); } } }
