namespace Resources2
{
    /// <summary>Values of the benchmark, FPS proof, session monitor and latency probe files (issue 7).</summary>
    public static partial class Strings
    {
        // DPC latency probe (BenchmarkHistory): the baseline file, its keys as read and as written (key + "=")
        public static string Bby() { return "dpc_baseline.txt"; }
        public static string BCF() { return "Timestamp"; }
        public static string Bbz() { return "DurationSeconds"; }
        public static string BCA() { return "TimerMs"; }
        public static string BCa() { return "TimerMinMs"; }
        public static string BCB() { return "MedianUs"; }
        public static string BbZ() { return "P99Us"; }
        public static string BCb() { return "MaxUs"; }
        public static string BCC() { return "Spikes"; }
        public static string BCc() { return "DpcPercent"; }
        public static string BCD() { return "PeakDpcPercent"; }
        public static string BCd() { return "InterruptPercent"; }
        public static string BCE() { return "BackgroundCpuPercent"; }
        public static string BCe() { return "ThrottlePercent"; }
        public static string BCf() { return "Timestamp="; }
        public static string BCG() { return "DurationSeconds="; }
        public static string BCg() { return "TimerMs="; }
        public static string BCh() { return "TimerMinMs="; }
        public static string BCI() { return "MedianUs="; }
        public static string BCi() { return "P99Us="; }
        public static string BCJ() { return "MaxUs="; }
        public static string BCj() { return "Spikes="; }
        public static string BCK() { return "DpcPercent="; }
        public static string BCk() { return "PeakDpcPercent="; }
        public static string BCL() { return "InterruptPercent="; }
        public static string BCl() { return "BackgroundCpuPercent="; }
        public static string BCM() { return "ThrottlePercent="; }
        public static string BCH() { return "0.000"; }
        public static string BCm() { return "Could not save the DPC baseline: "; }
        public static string BCN() { return "Measuring latency… "; }
        public static string BCn() { return " s left · DPC "; }
        public static string BCO() { return " % · last overshoot "; }
        public static string BCo() { return " µs"; }
        public static string BCP() { return "Latency probe finished"; }
        public static string BCp() { return "DPC probe ("; }
        public static string BCQ() { return " s): timer "; }
        public static string BCq() { return " ms, overshoot median "; }
        public static string BCR() { return " µs, p99 "; }
        public static string BCr() { return " µs, DPC "; }
        public static string BCS() { return " % avg, "; }
        public static string BCs() { return " % peak"; }
        public static string BCT() { return "Latency spikes come from driver "; }
        public static string BCt() { return "): its longest DPC/interrupt ran "; }
        public static string BCU() { return " µs. Update, roll back or disable that driver, then probe again."; }
        public static string BCu() { return "High DPC/interrupt load or spikes over 3 ms: expect audio crackle and frame drops. Update network, audio and storage drivers, disable devices you don't use, and probe again."; }
        public static string BCV() { return "Windows timer is at "; }
        public static string BCv() { return " ms: turn on the timer lock in Game boost (0.5 ms) for steadier frame pacing."; }
        public static string BCW() { return "Clean: DPC and interrupt load is low and no spike reached 1.2 ms."; }
        public static string BCX() { return " Busiest driver: "; }
        public static string BCx() { return " (longest "; }
        public static string BCY() { return " µs)."; }
        public static string BCw() { return " No driver stood out."; }
        public static string BCy() { return "Moderate DPC load. Background programs used "; }
        public static string BCZ() { return " % CPU during the probe: close what you don't need and probe again."; }

        // FPS proof (BenchmarkRunner)
        public static string BDi() { return "Zenith FPS Proof"; } // event-trace session and thread name
        public static string BDI() { return "fps_proof.tsv"; }
        public static string iw() { return "after"; } // proof mode: after the optimisations (iW: before)
        public static string BDK() { return "Measuring "; }
        public static string BDk() { return "/"; }
        public static string BDL() { return " s) · now/avg "; }
        public static string BDl() { return " / "; }
        public static string FB() { return " FPS"; }
        public static string BDJ() { return "Waiting for frames from "; }
        public static string BDj() { return "… (play in DirectX 9–12, fullscreen or borderless)"; }
        public static string BDm() { return "Paused: switch back to the game ("; }
        public static string BDN() { return " s measured)"; }
        public static string BDM() { return "Waiting for a game in the foreground…"; }
        public static string BDn() { return "Unknown game"; }
        public static string BDO() { return "FPS proof "; }
        public static string akN() { return " — "; }
        public static string BDo() { return ": avg/1% low/0.1% low "; }
        public static string BDP() { return " / "; }
        public static string BDp() { return " FPS, "; }
        public static string BDQ() { return " frames"; }
        public static string BDq() { return "FPS proof failed: "; }
        public static string BDv() { return "Could not save the FPS proof: "; }
        public static string mB() { return "\t"; }
        // foreground programs that are not games
        public static string r() { return "Zenith"; } // the program's own process name (also the tray text)
        public static string aIr() { return "dwm"; }
        public static string BDR() { return "ApplicationFrameHost"; }
        public static string aVU() { return "steamwebhelper"; }
        public static string BDr() { return "EpicGamesLauncher"; }
        public static string BDS() { return "Battle.net"; }
        public static string BDs() { return "obs64"; }
        public static string BDT() { return "Taskmgr"; }
        // game process names and where games are installed
        public static string agb() { return "FortniteClient"; }
        public static string BDt() { return "Cyberpunk2077"; }
        public static string BDU() { return "r5apex"; }
        public static string aqL() { return "Apex Legends"; }
        public static string BDu() { return "\\xboxgames\\"; }
        public static string BDV() { return "\\ea games\\"; }
        // FPS proof card (ReportRenderer)
        public static string BDW() { return "Zenith-FPS-proof-"; }
        public static string BDw() { return "yyyyMMdd-HHmmss"; }
        public static string BDX() { return ".png"; }
        public static string aIu() { return "Segoe UI"; }
        public static string bL() { return "Consolas"; }
        public static string BDx() { return "ZENITH · IN-GAME FPS PROOF"; }
        public static string BDY() { return "Captured "; }
        public static string BDy() { return "In-game capture"; }
        public static string BDZ() { return " — before vs after"; }
        public static string BdA() { return " · "; }
        public static string BAL() { return " GB · "; }
        public static string gp() { return " MT/s"; }
        public static string BDz() { return "System details unavailable"; }
        public static string Bda() { return "AVERAGE FPS"; }
        public static string Bdb() { return "1% LOW FPS"; }
        public static string BdC() { return "0.1% LOW FPS"; }
        public static string BdB() { return "FPS"; }
        public static string BdD() { return "Before: "; }
        public static string BdF() { return "After: "; }
        public static string iq() { return " frames in "; }
        public static string Bdd() { return " s · avg frame time "; }
        public static string BdE() { return " ms · stutters "; }
        public static string Bdc() { return "Before: not captured yet"; }
        public static string Bde() { return "After: not captured yet"; }
        public static string Bdf() { return "Measured from the game's own frames (DirectX Present events)"; }
        public static string BdG() { return "Same game, same scene, before and after Zenith"; }
        public static string Bdg() { return "FPS proof image saved: "; }
        public static string BdH() { return "—"; }
        public static string Dm() { return "+"; }
        public static string agh() { return "%)"; }
        public static string Bdh() { return "Capture both sides to see the change"; }
        public static string BdI() { return "Before"; }
        public static string Bdi() { return "After"; }
    }
}
