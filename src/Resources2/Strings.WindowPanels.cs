namespace Resources2
{
    // Values called only from the window's panels listed below.
    public static partial class Strings
    {
        // MainWindow.ProofCaptureAndProfiles.cs: proof capture, modes, export/import
        public static string iV() { return "Capturing "; }
        public static string iv() { return " run …"; }
        public static string iX() { return "Proof cleared. Capture a new before run to start again."; }
        public static string ix() { return "Unnamed game"; }
        public static string iY() { return "Capture failed: no frames were recorded."; }
        public static string iy() { return "FPS proof saved."; }
        public static string iZ() { return "Could not save the FPS proof: "; }
        public static string Ja() { return "QUIET MODE"; }
        public static string JA() { return "GAMING MODE"; }
        public static string JB() { return "Gaming mode"; }
        public static string Jb() { return "Quiet mode"; }
        public static string JC() { return "Export Zenith configuration"; }
        public static string Jc() { return "Zenith configuration (*.json)|*.json|All files (*.*)|*.*"; }
        public static string JD() { return "zenith-config-"; }
        public static string Jd() { return "yyyyMMdd-HHmm"; }
        public static string JE() { return ".json"; }
        public static string Je() { return "Configuration exported to "; }
        public static string JF() { return "Export failed: "; }
        public static string Jf() { return "Configuration import"; }
        public static string JG() { return "Import Zenith configuration"; }
        public static string Jg() { return "Could not read the file: "; }
        public static string JH() { return "Importing configuration …"; }

        // MainWindow.ResultGraphs.cs: the session report graphs
        public static string Fm() { return "#1FFFFFFF"; }
        public static string Fn() { return "#6B7385"; }
        public static string FO() { return "Not enough samples for this graph"; }
        public static string Fo() { return "#1E2330"; }
        public static string FP() { return " · GPU busy "; }
        public static string Fp() { return "Stability "; }
        public static string Fq() { return "#1A22C55E"; }
        public static string FQ() { return "#1AF59E0B"; }
        public static string FR() { return "#66F59E0B"; }
        public static string FS() { return "#F59E0B"; }
        public static string Fs() { return "Cap {0:0} · avg {1:0.0} · 1% low {2:0.0} · max {3:0} · 0.1% low {4:0.0} FPS"; }
        public static string Ft() { return "Peak GPU clock "; }
        public static string FU() { return " MHz · hot spot "; } // MaxGpuHotspot is the hottest GPU temperature; aC adds °C
        public static string FV() { return "Clock under load "; }
        public static string FW() { return " MHz · hot spot "; }
        public static string Fw() { return " °C · fan "; }
        public static string FX() { return " RPM"; }
        public static string bl() { return "#8B93A7"; }
        public static string Fx() { return "No GPU clock samples were recorded"; }
        public static string FY() { return "Smooth frames"; }
        public static string Fy() { return "Minor hitches"; }
        public static string FZ() { return "Noticeable stutter"; }
        public static string Fz() { return "Severe stutter"; }
        public static string fA() { return "#EF4444"; }
        public static string fa() { return "Sleep overshoot p99 "; } // P99OvershootUs is the p99 timer overshoot in µs
        public static string fb() { return " ms"; }
        public static string fC() { return " FPS median · frame-time variance "; }
        public static string fc() { return " ms² · "; }
        public static string fD() { return " stutters"; }
        public static string fd() { return " ms"; }
        public static string fE() { return "CPU avg "; }
        public static string fe() { return "% · system load "; }

        // MainWindow.TweakRowsAndLiveBench.cs: tweak rows, clean cards, startup cards, benchmark views
        public static string eF() { return "#14FFFFFF"; }
        public static string ef() { return "RECOMMENDED"; }
        public static string eG() { return "HIGH RISK"; }
        public static string eg() { return "LOW RISK"; }
        public static string eH() { return "NOT AVAILABLE"; }
        public static string eh() { return "NEEDS RESTART"; }
        public static string ei() { return "APPLIED"; }
        public static string eJ() { return "Apply"; }
        public static string eL() { return "Card"; }
        public static string di() { return "#1A22C55E"; }
        public static string eM() { return "Clean"; }
        public static string el() { return "Clean caches"; } // button of the cache target (it cleans after a confirm) and that confirm's caption
        public static string Do() { return "#262B38"; }
        public static string DD() { return "#26EF4444"; }
        public static string eN() { return "#1A8B93A7"; }
        public static string eO() { return "waiting"; }
        public static string eS() { return "Benchmark started: launch your game."; }
        public static string eu() { return "#7A8499"; }
        public static string eV() { return "#26F59E0B"; }

        // MainWindow.CleanupFixAndReportJobs.cs: workers' toasts and logs
        public static string Beb() { return "Clean the selected junk files now?"; }
        public static string BGK() { return " freed)"; }
        public static string BeC() { return "Disabling startup items"; }
        public static string Bec() { return " is marked as important for Windows or your drivers. Disable it anyway?"; }
        public static string BeD() { return "Disable startup item"; }
        public static string Bed() { return "Could not change "; }
        public static string BeE() { return "AMD GPU tuning applied"; }
        public static string Bee() { return "NVIDIA GPU tuning applied"; }
        public static string BeF() { return "NVIDIA driver tweaks applied (direct GPU tuning unavailable)"; }
        public static string Bef() { return "Batch tweak failed: "; }
        public static string BGk() { return " tweaks · "; }
        public static string BGL() { return " tweaks · "; }
        public static string BEZ() { return " · restart Windows to finish"; }
        public static string BeG() { return "Opening the download page …"; }
        public static string Beg() { return "Bloatware scan failed: "; }
        public static string BGl() { return "Removal failed: "; }
        public static string BGM() { return " skipped"; }
        public static string BGm() { return "Removed "; }
        public static string BGN() { return " apps"; }
        public static string BGn() { return "Lowered "; }
        public static string BGO() { return " services, stopped "; }
        public static string BGo() { return " processes · "; }
        public static string BGP() { return " background processes running (was "; } // process count after, then before
        public static string BeH() { return " · "; }
        public static string Beh() { return " MB of RAM reclaimed"; }
        public static string BeI() { return " freed"; }
        public static string Bei() { return "["; }
        public static string BeJ() { return "] applied: "; }
        public static string Bej() { return "] did not take effect: "; }
        public static string aPB() { return "Tweak failed: "; }
        public static string ss() { return "Network"; }
        public static string BGp() { return " failed)"; }
        public static string BGQ() { return " tweaks"; }
        public static string BeK() { return "Revert all: "; }
        public static string Bek() { return " changes reverted"; }
        public static string BeL() { return "Zenith's changes reverted"; }
        public static string BGq() { return "Checking your licence …"; }
        public static string f() { return "The licence could not be verified."; }
        public static string i() { return "\n\nZenith restored "; } // + the settings LicenseManager.StartSession restored
        public static string J() { return " settings to their state before Pro and will now close."; }
        public static string j() { return "Zenith licence"; }
        public static string Bel() { return "Freed "; }
        public static string BeM() { return " MB of standby memory"; }
        public static string Bem() { return "Could not free memory: run Zenith as administrator."; }
        public static string BeN() { return "FAILED"; }
        public static string Ben() { return "Restore point: "; }
        public static string Beo() { return "Restore point created"; }
        public static string BeO() { return "Could not create a restore point: is System Protection on?"; }

        // MainWindow.NetTestAppAndUpdateJobs.cs: network card, app list, benchmark, updates, tweak rows
        public static string NetworkCategory() { return "Network"; }
        public static string NetLatencyLabel() { return "Network test done (latency "; }
        public static string NetJitterLabel() { return " ms, jitter "; }
        public static string NetLossLabel() { return " ms, loss "; }
        public static string DecimalFormat() { return "0.0"; }
        public static string NetGradeLabel() { return "%, grade "; }
        public static string Suffix() { return ")"; }
        public static string NetTargetsHardened() { return "All recommended network tweaks are applied."; }
        public static string TweaksAppliedPrefix() { return "Applied "; }
        public static string TweaksAppliedSuffix() { return " network tweaks"; }
        public static string HiddenBorderColor() { return "#1F2430"; }
        public static string NormalBorderColor() { return "#2A3040"; }
        public static string HiddenBackgroundColor() { return "#0D1016"; }
        public static string NormalBackgroundColor() { return "#151922"; }
        public static string CountPrefix() { return "Found "; }
        public static string AppsCountSuffix() { return " installed apps"; }
        public static string AppsUninstallErrorLog() { return "Uninstall failed: "; }
        public static string AppsUninstallErrorPrefix() { return "Uninstall failed: "; }
        public static string AppsFreedPrefix() { return "freed "; }
        public static string AppsBloatPrefix() { return " · "; }
        public static string AppsBloatSuffix() { return " leftovers cleaned"; }
        public static string AppsUninstallDone() { return "Uninstalled "; }
        public static string AppsUninstallDoneMid1() { return " of "; }
        public static string AppsUninstallDoneMid2() { return " apps · "; }
        public static string AppsUninstallDoneMid3() { return " failed · "; }
        public static string AppsUninstallDoneSuffix() { return " leftover items removed ("; }
        public static string Period() { return "."; }
        public static string BenchFailed() { return "Benchmark failed: no frames were recorded."; }
        public static string BenchViewKey() { return "result"; }
        public static string BenchDoneMid() { return "-minute benchmark done · tier "; }
        public static string BenchDoneSuffix() { return " · see the results"; }
        public static string InstallFoundPrefix() { return "Install found ("; }
        public static string HiddenCategory() { return "Installed"; } // entries the update scan already installed
        public static string DriverTweakName() { return "GPU driver power tweaks"; } // the catalogue names this tweak JM()
        public static string DriverProfileTweakName() { return "NVIDIA driver profile"; } // the catalogue names this tweak Jm()
        public static string UpdatesFoundSuffix() { return " updates"; }
        public static string NoUpdatesFound() { return "Everything is up to date."; }
        public static string UpdatesInstalledPrefix() { return "Installed "; }
        public static string UpdatesInstalledSuffix() { return " updates"; }
        public static string UpdatesFailedPrefix() { return " · "; }
        public static string UpdatesFailedSuffix() { return " failed"; }
        public static string RebootRequired() { return " · restart Windows to finish"; }
        public static string TweakAppliedLog() { return "Tweak applied: "; }
        public static string TweakFailedLog() { return "Tweak failed: "; }
        public static string LogSeparator() { return " — "; }
        public static string ErrorPrefix() { return "Failed: "; }
        public static string AppliedPrefix() { return "Applied: "; }
        public static string TweakEnabledLog() { return "Tweak enabled: "; }
        public static string TweakDisabledLog() { return "Tweak disabled: "; }
        public static string NotApplicablePrefix() { return "Not applicable: "; }
        public static string NotApplicableSuffix() { return " is not available on this PC"; }
        public static string DnsTweakName() { return "dns_fastest"; }
        public static string BestRoutePrefix() { return "Fastest DNS: "; }
        public static string EnabledPrefix() { return "Enabled: "; }
        public static string DisabledPrefix() { return "Reverted: "; }
        public static string RestartHint() { return " · restart Windows to finish"; }

        // MainWindow.NavigationAndTopBar.cs: sound, stars, broadcast, HUD, update, command palette, mouse test
        public static string ho() { return "Sounds on"; }
        public static string hO() { return "Sounds off"; }
        public static string hp() { return "Turn sounds off"; }
        public static string hP() { return "Turn sounds on"; }
        public static string hQ() { return "stars.flag"; }
        public static string hR() { return "Star field on"; }
        public static string hq() { return "Star field off"; }
        public static string hr() { return "stars.cfg"; }
        public static string hs() { return "Star colour: "; }
        public static string hT() { return "Star speed: "; }
        public static string ht() { return "broadcast_seen.txt"; }
        public static string hU() { return "https://"; }
        public static string hu() { return "Opening the announcement …"; }
        public static string p() { return "hud.on"; }
        public static string hv() { return "Mini HUD on"; }
        public static string hV() { return "Mini HUD off"; }
        public static string hW() { return "Mini HUD moved to the next corner"; }
        public static string hX() { return "Hide the mini HUD"; }
        public static string hw() { return "Show the mini HUD"; }
        public static string hx() { return "Zenith "; }
        public static string hY() { return " is available."; }
        public static string hy() { return "\n\nWhat's new:\n"; }
        public static string hZ() { return "\n"; }
        public static string hz() { return "\n\nDownload and install it now?"; }
        public static string hA() { return "Checking the power plan, HPET and the GPU each game uses …"; } // BIOS auto-fix: first progress line
        public static string IA() { return "Zenith update"; }
        public static string Ia() { return "Downloading Zenith "; }
        public static string Ib() { return "00"; }
        public static string IB() { return "Could not open the link: "; }
        public static string IC() { return ":"; }
        public static string Ic() { return "#33FFFFFF"; }
        public static string ID() { return "overview.png"; } // capture-mode screenshot file
        public static string Id() { return "tweaks.png"; } // capture-mode screenshot file
        public static string IE() { return "tweaks-cpu.png"; } // capture-mode screenshot file
        public static string Ie() { return "tweaks-gpu.png"; } // capture-mode screenshot file
        public static string IF() { return "tweaks-debloat.png"; } // capture-mode screenshot file
        public static string If() { return "benchmark-3d.png"; } // capture-mode screenshot file
        public static string IG() { return "benchmark-latency.png"; } // capture-mode screenshot file
        public static string Ig() { return "bios-audit.png"; } // capture-mode screenshot file
        public static string IH() { return "bios-oc-guide.png"; } // capture-mode screenshot file
        public static string Ih() { return "safety.png"; } // capture-mode screenshot file
        public static string II() { return "Mouse test could not start: raw input is unavailable."; }
        public static string Ii() { return "Testing …"; }
        public static string IJ() { return "Move your mouse in fast circles for 5 seconds …"; }
        public static string Ij() { return "Move your mouse … "; }
        public static string IK() { return " s left · "; }
        public static string Ik() { return " packets"; }
        public static string IL() { return "Run mouse test"; }
        public static string Il() { return "Peak "; }
        public static string IM() { return " packets captured"; }
        public static string Im() { return "Worst gap "; }
    }
}
