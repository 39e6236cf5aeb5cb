namespace Resources2
{
    // Values of the main window's pages: tweak counts and optimisation runs, CPU priorities, game profiles, the safety page, the hardware specs.
    public static partial class Strings
    {
        public static string aO() { return "All "; }
        public static string aX() { return " applied"; }
        public static string aw() { return " of "; }
        public static string ag() { return "#5CF2A4"; }
        public static string ai() { return "#FFB347"; }
        public static string ay() { return "All applied"; }
        public static string ax() { return "Apply pending ("; }
        public static string Ba() { return "Nothing to clean up"; }
        public static string BA() { return " items to clean up"; }
        public static string Bb() { return "All clean"; }
        public static string BB() { return "Clean up now"; }
        public static string BC() { return " applied (profile: "; }
        public static string Bc() { return ")"; }
        public static string BE() { return "Scanning..."; }
        public static string Bd() { return "Scan again"; }
        public static string BD() { return "Scan for stutter"; }
        public static string Be() { return "#1E2B23"; }
        public static string BF() { return "Found "; }
        public static string Bf() { return " stutter causes · latency score "; }
        public static string BG() { return "/100"; }
        public static string Bg() { return "No stutter causes found · latency score "; }
        public static string Bh() { return "#3DDC84"; }
        public static string BH() { return "#FFB347"; }
        public static string BI() { return "Fix automatically ("; }
        public static string Bi() { return "#111A15"; }
        public static string BK() { return "#A8322A"; }
        public static string Bj() { return "#8A6A1C"; }
        public static string Bk() { return "#9AB09A"; }
        public static string BL() { return "Fix"; }
        public static string Bl() { return "Optimize game configs ("; }
        public static string BM() { return "No supported game with an editable config file was found. Games are detected from Steam, Epic, Battle.net, EA and Riot libraries."; }
        public static string Bm() { return "#7F927F"; }
        public static string BN() { return "#1A2620"; }
        public static string Bn() { return "APPLIED"; }
        public static string Bo() { return "Shadows and post-processing low, motion blur, grass and V-Sync off; low textures on a low-end PC."; }
        public static string BP() { return "Restore original"; }
        public static string BQ() { return "Re-apply"; }
        public static string Bp() { return "Optimize"; }
        public static string Bq() { return "Optimize all"; }
        public static string Br() { return "Apply "; }
        public static string BS() { return " pending optimizations, turn off hardware acceleration in background apps and set CPU priorities?\n\nEvery changed value is backed up; you can revert everything from the Safety page."; }
        public static string BR() { return "Everything is already optimized. Run the optimization pass again to re-check CPU priorities and boost settings?"; }
        public static string aN() { return "Optimize all"; }
        public static string Bs() { return "Preparing optimizations..."; }
        public static string BT() { return "Optimizing your PC, this takes a few seconds..."; }
        public static string Bt() { return "Applying "; }
        public static string Bu() { return "FPS tweaks"; }
        public static string BV() { return "Input lag tweaks"; }
        public static string Bv() { return "Clean-up"; }
        public static string BW() { return "Game config optimization"; }
        public static string BX() { return "Optimized the config of "; }
        public static string Bx() { return " games"; }
        public static string Bw() { return "No game config needed changes"; }
        public static string By() { return "Simple mode: one click per goal. Switch to Advanced to see every tweak."; }
        public static string BY() { return "Advanced mode: every tweak by category, with its own switch."; }
        public static string Bz() { return "Hide"; }
        public static string BZ() { return "Show"; }
        public static string ba() { return "Fewer options"; }
        public static string bA() { return "More options"; }
        public static string bb() { return "Hide details"; }
        public static string bB() { return "Show details"; }
        public static string CP() { return "No apps found yet. Games and known background apps appear here after the scan."; }
        public static string CQ() { return " lowered"; }
        public static string Cp() { return "Windows defaults"; }
        public static string Cq() { return "Your CPU has 4 cores or fewer: games get Above normal instead of High. "; }
        public static string CR() { return "Pick a priority per app. Zenith saves it in Windows (Image File Execution Options), so it applies every time the app starts."; }
        public static string Cr() { return "Low"; }
        public static string CS() { return "#0F3A24"; }
        public static string Cs() { return "#00E87A"; }
        public static string CT() { return "Below normal"; }
        public static string Ct() { return "#123324"; }
        public static string CU() { return "#5CF2A4"; }
        public static string CV() { return "#17221C"; }
        public static string bk() { return "#9AB09A"; }
        public static string Cv() { return "Above normal"; }
        public static string CW() { return "#2A2410"; }
        public static string Cw() { return "#F5C518"; }
        public static string Cx() { return "#3A1512"; }
        public static string CY() { return "#FF3B2F"; }
        public static string Cy() { return "#0D1511"; }
        public static string Cz() { return "#1F6B45"; }
        public static string CZ() { return "#1E2B23"; }
        public static string Cb() { return "#00E87A"; }
        public static string ca() { return "RUNNING"; }
        public static string cB() { return "#0F3A24"; }
        public static string cb() { return "#00E87A"; }
        public static string cC() { return "#5A6A5A"; }
        public static string CA() { return "#3A1512"; }
        public static string cd() { return "#2A2410"; }
        public static string cD() { return "#0F3A24"; }
        public static string cc() { return "#0E1511"; }
        public static string ce() { return "#050806"; }
        public static string cE() { return "#7F927F"; }
        public static string cF() { return "#1E2B23"; }
        public static string cf() { return "CPU priority defaults"; }
        public static string cG() { return "Choose the app's program file"; }
        public static string cg() { return "Programs (*.exe)|*.exe"; }
        public static string cH() { return " is a Windows or anti-cheat process; its priority is left alone."; }
        public static string ch() { return "No game profiles yet. Every detected game gets a profile here."; }
        public static string cI() { return " games switch their profile on automatically"; }
        public static string bX() { return "#0D1511"; }
        public static string cJ() { return "#00E87A"; }
        public static string ci() { return "#1F6B45"; }
        public static string bx() { return "#1E2B23"; }
        public static string cj() { return "ACTIVE"; }
        public static string cK() { return "AUTO"; }
        public static string ck() { return "HUD"; }
        public static string cL() { return "Boost + timer lock"; }
        public static string cl() { return "Free RAM"; }
        public static string cM() { return "Limit background apps"; }
        public static string cN() { return "Game profile ended for "; }
        public static string cn() { return ", previous settings restored"; }
        public static string cO() { return "Game profile applied: "; }
        public static string co() { return "Last backup: "; }
        public static string cp() { return " files, "; }
        public static string cQ() { return ")"; }
        public static string cq() { return "No driver backup yet. Back up your drivers before installing new ones."; }
        public static string cR() { return "Exporting third-party drivers..."; }
        public static string cr() { return "Restore "; }
        public static string cS() { return " driver files from backup "; }
        public static string cs() { return "?\n\nWindows will reinstall them; a restart is needed afterwards."; }
        public static string cT() { return "Restore drivers"; }
        public static string ct() { return "Restoring drivers..."; }
        public static string cU() { return "#0B120E"; }
        public static string cu() { return "#1E2B23"; }
        public static string cV() { return "Pro game configs"; }
        public static string cv() { return " AUTO"; }
        public static string cW() { return "#17221C"; }
        public static string cw() { return "PRO"; }
        public static string ah() { return "#F5C518"; }
        public static string cX() { return "Zenith edits the config files of your games: frame cap, render mode, buffering and visual noise, tuned to your GPU. The original file is backed up first."; }
        public static string bu() { return "#8FA595"; }
        public static string cx() { return "Optimize all ("; }
        public static string bZ() { return "#17221C"; }
        public static string cY() { return "APPLIED"; }
        public static string cy() { return "#B8C7BC"; }
        public static string cz() { return "Re-apply"; }
        public static string cZ() { return "Apply"; }
        public static string DA() { return "None of your detected games has a config file Zenith can edit yet."; }
        public static string Da() { return "Set in-game only: "; }
        public static string DB() { return "#6F8374"; }
        public static string h() { return "--minimized"; }
        public static string JI() { return "Saved GPU tuning re-applied: "; }
        public static string Ji() { return "Clear shader caches"; }
        public static string JJ() { return "Shader caches and temporary files cleared"; }
        public static string o() { return "CPU"; }
        public static string bd() { return "RAM/SSD"; }
        public static string bE() { return "Input/Audio"; }
        public static string dB() { return "Windows"; }
        public static string bw() { return "warn"; } // stutter finding severity shown in the panel besides critical (ReportBuilder: Ix())
        public static string dP() { return "#0D1511"; }
        public static string Jj() { return "#1E2B23"; }
        public static string ew() { return "#4FD1C5"; }
        public static string JK() { return "Also listed as "; }
        public static string Jl() { return "GPU tuning failed: "; }
        public static string JM() { return "GPU driver power tweaks"; }
        public static string Jm() { return "NVIDIA driver profile"; }
        public static string JN() { return "svchost"; }
        public static string Jn() { return "System"; }
        public static string JO() { return "Registry"; }
        public static string Jo() { return "gpu-oc"; }
        public static string CD() { return "manual"; }
        public static string Gt() { return "apply"; }
        public static string GU() { return "keep"; }
        public static string JP() { return "watch"; }
        public static string Gu() { return "revert"; }
        public static string Jp() { return "try { Checkpoint-Computer -Description 'Zenith safety point' -RestorePointType MODIFY_SETTINGS -ErrorAction Stop; 'RESTORE_POINT_OK' } catch { 'RESTORE_POINT_FAILED: ' + $_.Exception.Message }"; }
        public static string JQ() { return "gaming"; }
        public static string iz() { return "quiet"; }
        public static string JS() { return "#E6F4EA"; }
        public static string Js() { return "#4FD1FF"; }
        public static string bQ() { return "#FFB347"; }
        public static string BdZ() { return "yyyyMMdd-HHmmss"; }
        public static string Bdz() { return "game"; }
        public static string BEA() { return "yyyy-MM-dd HH:mm:ss"; }
        public static string es() { return "Benchmarking"; }
        public static string eo() { return "live"; }
        public static string BEa() { return ": session measurement started"; }
        public static string BEB() { return "The game closed before any frame was measured, nothing to report"; }
        public static string eP() { return "result"; }
        public static string BEb() { return "Session report ready"; }
        public static string BEc() { return "Zenith now starts with Windows and keeps your PC optimized"; }
        public static string BEC() { return "Zenith no longer starts with Windows"; }
        public static string BED() { return "Re-checked "; }
        public static string BEd() { return " startup optimizations for "; }
        public static string BEE() { return ". Restart to finish."; }
        public static string BEe() { return "Ready: "; }
        public static string BEF() { return " games, "; }
        public static string BEf() { return " hardware alerts"; }
        public static string BEG() { return "Loading the system data failed: "; }
        public static string BEg() { return " config optimization"; }
        public static string BEH() { return "Applied: "; }
        public static string BEh() { return "Failed: "; }
        public static string BEI() { return "Applying CPU priorities, app settings and boost..."; }
        public static string Bfo() { return "Score "; }
        public static string bq() { return "/100"; }
        public static string arS() { return "Applied "; }
        public static string BfP() { return " tweak"; }
        public static string al() { return "s"; }
        public static string Bfp() { return "Timer resolution "; }
        public static string BfQ() { return "Background processes "; }
        public static string Bfq() { return "Standby list: "; }
        public static string BfR() { return "Done: "; }
        public static string BfS() { return "Optimization complete: "; }
        public static string Bfs() { return " tweaks applied. Restart to finish."; }
        public static string Bfr() { return "Optimization complete, nothing needed changing"; }
        public static string acn() { return "Applying: "; }
        public static string BEi() { return "Batch "; }
        public static string BEJ() { return " failed on "; }
        public static string BfT() { return " done"; }
        public static string Bft() { return " applied). Restart to finish."; }
        public static string BEj() { return "#14211A"; }
        public static string bM() { return "Show optional tweaks"; }
        public static string bm() { return "Hide optional tweaks"; }
        public static string BEL() { return "No stutter causes found"; }
        public static string BEK() { return " stutter causes, "; }
        public static string BEk() { return " can be fixed automatically"; }
        public static string Bfu() { return "Fixed: "; }
        public static string BfU() { return "Could not fix: "; }
        public static string BfV() { return "Fixed "; }
        public static string Bfv() { return " stutter causes · new latency score "; }
        public static string BfW() { return "/100. Restart to finish."; }
        public static string atz() { return "Closed "; }
        public static string BEl() { return " apps so their new setting takes effect"; }
        public static string BEM() { return "turning off hardware acceleration in "; }
        public static string BEm() { return "'s settings"; }
        public static string BEN() { return "Found "; }
        public static string BEn() { return " apps with hardware acceleration settings"; }
        public static string BEO() { return " (restart to apply: "; }
        public static string BEo() { return ")"; }
        public static string BEP() { return "Hardware acceleration off: "; }
        public static string BEp() { return " apps changed, "; }
        public static string BEQ() { return " already off"; }
        public static string BfX() { return " priority set to "; }
        public static string Bfw() { return "Could not set the priority; Zenith needs administrator rights for this"; }
        public static string aMr() { return "Above normal"; }
        public static string BEq() { return "Default priorities set for "; }
        public static string BER() { return " apps (games on "; }
        public static string BEr() { return ", background apps lowered)"; }
        public static string BES() { return " priority rules, Windows defaults restored"; }
        public static string Bfx() { return "CPU priority for "; }
        public static string BfY() { return " set to High"; }
        public static string BET() { return "Auto profile on for "; }
        public static string BEs() { return "Auto profile off for "; }
        public static string BEt() { return "Optimized "; }
        public static string BEU() { return " game configs"; }
        public static string BEu() { return " ★"; }
        public static string bN() { return "#8FA595"; }
        public static string bL() { return "Consolas"; }
        public static string gz() { return " change"; }
        public static string HA() { return " backed up and reversible"; }
        public static string gZ() { return "No changes to revert"; }
        public static string av() { return "gameconfig-backups.json"; }
        public static string Hc() { return "Bloatware removal"; }
        public static string HD() { return "Select at least one app to remove"; }
        public static string Hd() { return "Removing "; }
        public static string HE() { return " apps..."; }
        public static string He() { return "Lower background processes"; }
        public static string HF() { return "Cleaning junk files and freeing RAM..."; }
        public static string Hf() { return "Restart your PC now? Save your work first.\n\nSome optimizations only take effect after a restart."; }
        public static string HG() { return "Restart now"; }
        public static string Hg() { return "Restart requested by the user"; }
        public static string HH() { return "shutdown.exe"; }
        public static string Hh() { return "/r /t 5 /c \"Zenith: restarting to finish the optimizations\""; }
        public static string HI() { return "Restarting in 5 seconds..."; }
        public static string Hi() { return System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "README.txt"); } // the project's README, copied next to Zenith.exe
        public static string HJ() { return "Opening the Zenith readme"; }
        public static string Hj() { return "Removal of the recommended apps"; } // the "Remove the recommended apps" button (OnRemoveRecommendedAppsClick)
        public static string HK() { return "No recommended apps left to remove"; }
        public static string HL() { return "Recommended apps removed"; }
        public static string Hk() { return "Some recommended apps could not be removed"; }
        public static string Hl() { return "Apply "; }
        public static string HM() { return " tweaks"; }
        public static string Hm() { return "All "; }
        public static string HN() { return " tweaks are already applied"; }
        public static string Hn() { return "Apply "; }
        public static string HO() { return " tweaks?\n\nSome of them change system settings; every changed value is backed up first."; }
        public static string Ho() { return " tweaks..."; }
        public static string HP() { return "Revert every change Zenith made?\n\nRegistry values, services, startup entries, game configs and app settings go back to what they were before Zenith. A restart is recommended afterwards."; }
        public static string Hp() { return "Revert all changes"; }
        public static string HQ() { return "Reverting all changes..."; }
        public static string Hq() { return "Game boost"; }
        public static string Hr() { return "Game boost on: timer resolution locked, standby RAM purged"; }
        public static string HR() { return "Game boost off"; }
        public static string HS() { return "Boost options"; }
        public static string Hs() { return "Choose the game's program file"; }
        public static string HT() { return "Games (*.exe)|*.exe"; }
        public static string Ht() { return "Custom game added: "; }
        public static string HU() { return "Added to your games: "; }
        public static string HV() { return "Startup clean-up"; }
        public static string HY() { return "Disabled "; }
        public static string Hy() { return " startup entries"; }
        public static string Hx() { return "No startup entry needed disabling"; }
        public static string HZ() { return "Creating a restore point..."; }
        public static string Hz() { return "BIOS auto-fix"; }
        public static string ha() { return "✓ "; }
        public static string hB() { return "• "; }
        public static string hb() { return "Finish in the UEFI setup for "; }
        public static string hC() { return ":"; }
        public static string hc() { return ". "; }
        public static string hD() { return "Restart into the UEFI setup for "; }
        public static string hd() { return " now"; }
        public static string hE() { return "Restart now"; }
        public static string he() { return "Command for "; }
        public static string hF() { return " copied to the clipboard"; }
        public static string hf() { return "Restart into the firmware setup of your "; }
        public static string hG() { return "?\n\nSave your work first: the PC restarts right away."; }
        public static string hg() { return "Restart into BIOS"; }
        public static string hH() { return "Restart into the firmware setup requested"; }
        public static string hh() { return "/r /fw /t 0"; }
        public static string hI() { return "Restarting into the firmware setup..."; }
        public static string hi() { return "Zenith-system-report.txt"; }
        public static string hJ() { return "System report saved: "; }
        public static string hj() { return "System report saved to your desktop"; }
        public static string hK() { return "Could not save the report: "; }
        public static string hL() { return "Log copied to the clipboard"; }
        public static string hl() { return "Overview"; }
        public static string hM() { return "Tweaks"; }
        public static string hN() { return "BIOS"; }
        public static string hn() { return "Safety"; }
        public static string O() { return "ZenithFpsTrace"; }
        public static string a() { return "--capture"; }
        public static string P() { return "v2.2.7"; }
        public static string q() { return "Zenith 2.2.7 started"; }
        public static string T() { return "Optimize all"; }
        public static string v() { return "Zenith keeps running"; }
        public static string X() { return "The benchmark keeps measuring in the background."; }
        public static string w() { return "Game boost stays active in the background."; }
        public static string W() { return "Zenith is still running in the tray. Double-click the icon to open it."; }
        public static string x() { return "Reading your hardware, games and tweaks..."; }
        public static string Y() { return " processes"; }
        public static string y() { return " running"; }
        public static string z() { return "%"; }
        public static string aA() { return "RAM "; }
        public static string ab() { return " GB"; }
        public static string aC() { return " °C · "; }
        public static string aD() { return "--"; }
        public static string ae() { return " x "; }
        public static string aH() { return "Good"; }
        public static string aI() { return "Needs attention"; }
        public static string aj() { return "NVIDIA "; }
        public static string aK() { return "AMD "; }
        public static string aJ() { return "your GPU"; }
        public static string ak() { return "Your PC can run faster"; }
        public static string aL() { return " optimization"; }
        public static string aM() { return " waiting for your "; }
        public static string am() { return "."; }
        public static string an() { return "Your PC is fully optimized"; }
        public static string ao() { return " optimizations active on your "; }
        public static string aP() { return "."; }
        public static string ap() { return "Re-check"; }
        public static string aq() { return " and "; }
        public static string aR() { return " more"; }
        public static string ar() { return "Detected: "; }
        public static string aS() { return " (their game configs can be optimized)"; }
        public static string @as() { return "No game with an optimizable config detected yet"; }
        public static string au() { return " background services can be switched off"; }
        public static string at() { return "Background services are already lean"; }
        public static string aV() { return ": the game was updated this week, clear the shader caches to avoid stutter"; }
        public static string aW() { return "Clearing shader caches..."; }
        public static string fF() { return "The GPU reached "; }
        public static string ff() { return " °C in this session: the GPU tuning is left out of the fixes by default."; }
        public static string fG() { return "The GPU peaked at "; }
        public static string fg() { return " °C: there is thermal room for the GPU tuning included below."; }
        public static string fH() { return " s tabbed out"; }
        public static string fh() { return " ("; }
        public static string fI() { return "Frames "; }
        public static string fi() { return "N0"; }
        public static string fJ() { return "Preset "; }
        public static string fj() { return "CPU score "; } // CpuScore carries the 3D benchmark's CPU score
        public static string fK() { return "Memory "; } // MemoryBandwidth carries the measured memory bandwidth
        public static string fk() { return " GB/s"; }
        public static string fL() { return "Timer "; } // TimerMs is the Windows timer resolution
        public static string fl() { return "RAM peak "; } // PeakRamUsedMb is the peak MB of RAM in use
        public static string FT() { return "Avg "; }
        public static string fM() { return " FPS · 1% low "; }
        public static string fm() { return " · max "; }
        public static string fN() { return "Median "; }
        public static string fn() { return " FPS · frame time variance "; }
        public static string fO() { return " · idle "; }
        public static string fo() { return " s · stutters "; }
        public static string fP() { return " · stability "; }
        public static string fp() { return "Smooth: steady frame pacing"; }
        public static string fQ() { return "#1F6B45"; }
        public static string fS() { return "Unsteady frame rate: large swings between frames"; }
        public static string fq() { return "Stutter: "; }
        public static string fR() { return " hitches, 0.1% low "; }
        public static string fr() { return " FPS"; }
        public static string fs() { return "No FPS data"; }
        public static string fT() { return "FPS capture needs the game in the foreground and Zenith running as administrator."; }
        public static string ft() { return "Frame rate not measured"; }
        public static string ET() { return "#1E2B23"; }
        public static string fU() { return " / lowest under load "; }
        public static string fu() { return " · busy "; }
        public static string fV() { return "GPU clock "; }
        public static string fv() { return " MHz · peak temperature "; }
        public static string Fd() { return " °C"; }
        public static string fW() { return "Edge temp "; }
        public static string fw() { return " °C · fan "; }
        public static string fX() { return " RPM · power "; }
        public static string Fu() { return " W"; }
        public static string fx() { return " · CPU throttle / min clock "; }
        public static string fY() { return "No GPU sensor data · CPU throttle "; }
        public static string fy() { return "%, min clock "; }
        public static string fZ() { return " MHz"; }
        public static string Fg() { return "CPU load avg "; } // AverageCpuPercent/PeakCpuPercent are the average and peak CPU load
        public static string fz() { return "% · peak "; }
        public static string GA() { return "%"; }
        public static string Ga() { return "GPU reached "; }
        public static string GB() { return " °C"; }
        public static string Gb() { return "GPU clock dropped to "; }
        public static string GC() { return "Check: "; }
        public static string Gc() { return "; "; }
        public static string GD() { return "GPU stayed cool and held its clocks"; }
        public static string Gd() { return "DPC avg "; }
        public static string GE() { return " µs · p99 "; }
        public static string Ge() { return " µs · interrupts "; }
        public static string GF() { return "Background CPU "; }
        public static string Gf() { return "% · hard faults "; }
        public static string GG() { return "/s · page faults "; }
        public static string Gg() { return " · spikes over 1 ms: "; }
        public static string GH() { return "DPC spikes over 1 ms"; }
        public static string Gh() { return "background apps used "; }
        public static string GI() { return "% CPU"; }
        public static string Gi() { return "heavy paging to disk"; }
        public static string GJ() { return "Latency issues: "; }
        public static string GK() { return "Low system latency, no spikes"; }
        public static string Gk() { return " hardware error"; }
        public static string GL() { return " this session · "; }
        public static string Gl() { return " in the last 24 h"; }
        public static string Gm() { return "Top background processes: "; }
        public static string GM() { return "No heavy background process during the session"; }
        public static string GN() { return "Hardware errors were logged (WHEA): check cooling, overclocks and drivers"; }
        public static string Gn() { return "#7A2620"; }
        public static string GO() { return "No hardware errors"; }
        public static string GP() { return "Apply fixes ("; }
        public static string Go() { return "No fixes to apply"; }
        public static string Gp() { return "Nothing to fix: this session ran clean."; }
        public static string GQ() { return "critical"; }
        public static string Db() { return "#0D1511"; }
        public static string by() { return "#A8322A"; }
        public static string EY() { return "#8A6A1C"; }
        public static string Gq() { return "#17221C"; }
        public static string GR() { return "Why: "; }
        public static string Gr() { return " to apply · "; }
        public static string GS() { return " working · "; }
        public static string Gs() { return " to watch"; }
        public static string GT() { return " to revert"; }
        public static string Gw() { return "APPLY"; }
        public static string GW() { return "KEEP"; }
        public static string Gv() { return "REVERT"; }
        public static string GV() { return "WATCH"; }
        public static string GX() { return "#0F3A24"; }
        public static string Gx() { return "#0D1511"; }
        public static string GY() { return "#E6F4EA"; }
        public static string Gy() { return "#17221C"; }
        public static string GZ() { return "Benchmark fixes"; }
        public static string Gz() { return " and the GPU tuning"; }
        public static string gA() { return "Apply the fixes recommended by this session"; }
        public static string ga() { return "?\n\nEvery change is backed up and can be reverted from the Safety page."; }
        public static string gB() { return "Apply fixes"; }
        public static string gC() { return "Applying fixes and GPU tuning..."; }
        public static string gb() { return "Applying fixes..."; }
        public static string gD() { return " · BIOS "; }
        public static string gd() { return "Firmware and Windows settings that hold your hardware back, and how to fix them"; }
        public static string ge() { return "Fix automatically"; }
        public static string gE() { return "Check again"; }
        public static string bI() { return "#0D1511"; }
        public static string bi() { return "#1E2B23"; }
        public static string gF() { return "No BIOS or firmware issue found"; }
        public static string Fr() { return "#1F6B45"; }
        public static string dd() { return "#17221C"; }
        public static string gf() { return "How to fix"; }
        public static string gG() { return "Windows"; }
        public static string gH() { return "Processor"; }
        public static string gh() { return " cores / "; }
        public static string gI() { return " threads)"; }
        public static string gi() { return "Graphics"; }
        public static string gJ() { return " VRAM · driver "; }
        public static string gj() { return "Integrated graphics"; }
        public static string gK() { return " (not used for games)"; }
        public static string gk() { return "Resizable BAR"; }
        public static string gm() { return "On ("; }
        public static string gN() { return " MB)"; }
        public static string gl() { return "Off ("; }
        public static string gM() { return " MB, enable Re-Size BAR in the BIOS)"; }
        public static string gL() { return "Not supported"; }
        public static string gn() { return "Memory"; }
        public static string gO() { return " × "; }
        public static string gP() { return " at "; }
        public static string gp() { return " MT/s"; }
        public static string gQ() { return " · rated "; }
        public static string gq() { return " · DDR"; }
        public static string gR() { return "Motherboard"; }
        public static string gr() { return " (BIOS "; }
        public static string gS() { return "Display"; }
        public static string gs() { return "Display"; }
        public static string gT() { return " @ "; }
        public static string gt() { return " Hz)"; }
        public static string gU() { return "Storage"; }
        public static string gV() { return "Not detected"; }
    }
}
