namespace Resources2
{
    /// <summary>Values of the benchmark, FPS proof, session monitor and latency probe files.</summary>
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
        public static string BCW() { return "Clean: DPC and interrupt load is low and 99 % of timer overshoots stayed under 1.2 ms."; }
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
        public static string aIr() { return "SearchHost"; }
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
        public static string BDx() { return "ZENITH · IN-GAME FPS PROOF"; }
        public static string BDY() { return "Captured "; }
        public static string BDy() { return "In-game capture"; }
        public static string BDZ() { return " — before vs after"; }
        public static string BdA() { return " · "; }
        public static string BAL() { return " GB · "; }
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
        public static string Bdf() { return "Measured from the game's own frames"; }
        public static string BdG() { return "Same game, same scene, before and after Zenith"; }
        public static string Bdg() { return "FPS proof image saved: "; }
        public static string BdH() { return "—"; }
        public static string Dm() { return "+"; }
        public static string agh() { return "%)"; }
        public static string Bdh() { return "Capture both sides to see the change"; }
        public static string BdI() { return "Before"; }
        public static string Bdi() { return "After"; }
        // hardware tuning guide (ReportBuilder): layout
        public static string Bag() { return "ZENITH — HARDWARE TUNING GUIDE"; }
        public static string BaH() { return "System: "; }
        public static string LD() { return "■ "; }
        public static string iB() { return "   Status: "; }
        public static string Bah() { return "   What this means:"; }
        public static string BaI() { return "     • "; }
        public static string Bai() { return "   Steps:"; }
        public static string EX() { return "     "; }
        public static string iD() { return ". "; }
        public static string BaJ() { return "   Tips:"; }
        public static string Baj() { return "     → "; }
        // graphics card
        public static string BaK() { return "Graphics card"; }
        public static string Bak() { return "Integrated graphics"; }
        public static string BaL() { return "No dedicated GPU found"; }
        public static string Bal() { return "No overclocking headroom"; }
        public static string BaM() { return "Integrated graphics share the system RAM: fast dual-channel memory with XMP/EXPO on is the biggest gain."; }
        public static string Bam() { return "Keep the graphics driver current and give the memory its fastest stable profile."; }
        public static string BaN() { return "RTX\\s*(40|50)\\d{2}"; } // NVIDIA tiers: Ada / Blackwell
        public static string Ban() { return "RTX\\s*30\\d{2}"; } // Ampere
        public static string BaO() { return "RTX\\s*20\\d{2}|GTX\\s*16\\d{2}"; } // Turing
        public static string BaP() { return "NVIDIA laptop GPU"; }
        public static string Bao() { return "NVIDIA desktop GPU"; }
        public static string BaQ() { return "Undervolt only, within the laptop's power limit"; }
        public static string Bap() { return "Good tuning headroom"; }
        public static string Baq() { return "RTX 40/50 cards gain most from an undervolt: the same boost clock at about 0.95 V runs cooler, quieter and holds its clock longer."; }
        public static string BaR() { return "Memory usually takes +1000 to +1500 MHz; test each step in a game you play."; }
        public static string Bar() { return "RTX 30 cards run hot on GDDR6X: flatten the voltage curve near 0.9 V and watch the memory temperature."; }
        public static string BaS() { return "Core +100 to +150 MHz and memory +500 to +1000 MHz are typical stable gains."; }
        public static string Bas() { return "RTX 20 / GTX 16: raise the power limit to its maximum, then add core clock in +15 MHz steps."; }
        public static string BaT() { return "Memory +400 to +800 MHz is usually stable."; }
        public static string Bat() { return "Older GeForce cards gain little from clocks: keep the driver current and the cooler clean."; }
        public static string BaU() { return "Raise the power and temperature limits first; clock offsets add only a few percent."; }
        public static string Bau() { return "Note the stock clocks and temperatures in a game (Zenith's GPU tuning or MSI Afterburner)."; }
        public static string BaV() { return "Raise the power limit and the temperature limit to their maximum."; }
        public static string Bav() { return "Add core clock in +15 to +25 MHz steps, playing 10 minutes of a demanding game after each."; }
        public static string BaW() { return "Add memory clock in +100 MHz steps; at the first artefact or FPS drop go back two steps."; }
        public static string Baw() { return "In the NVIDIA Control Panel set Power management mode to Prefer maximum performance for your games."; }
        public static string BaX() { return "Keep the GPU under 83 °C: a custom fan curve helps more than a bigger offset."; }
        public static string Bax() { return "Run the 3D benchmark before and after to prove the gain."; }
        public static string BaY() { return "RX\\s*(7|9)\\d{3}"; } // AMD tiers: RDNA 3/4
        public static string Bay() { return "RX\\s*6\\d{3}"; } // RDNA 2
        public static string BaZ() { return "RX\\s*5\\d{3}|Vega"; } // RDNA 1 / Vega
        public static string BBA() { return "AMD Radeon laptop GPU"; }
        public static string Baz() { return "AMD Radeon desktop GPU"; }
        public static string BBB() { return "Undervolt only, within the laptop's power limit"; }
        public static string BBa() { return "Good undervolt and memory headroom"; }
        public static string BBb() { return "RX 7000/9000 cards respond best to an undervolt (-50 to -100 mV) with the power limit raised 10-15 %."; }
        public static string BBC() { return "Set VRAM to Fast Timing; memory pushed too far loses FPS to error correction before it crashes."; }
        public static string BBc() { return "RX 6000: undervolt to about 1.1 V and set the maximum frequency 2-3 % above stock."; }
        public static string BBD() { return "Memory: Fast Timing plus +50 to +100 MHz."; }
        public static string BBd() { return "Turn on Smart Access Memory (Resizable BAR) if the board supports it."; }
        public static string BBE() { return "RX 5000 / Vega: an undervolt lowers temperature and keeps the boost clock up."; }
        public static string BBe() { return "Raise the power limit to its maximum."; }
        public static string BBF() { return "Watch the junction (hotspot) temperature: keep it under 100 °C."; }
        public static string BBf() { return "Older Radeon cards gain little from tuning: keep the driver current."; }
        public static string BBG() { return "Raise the power limit first and watch the temperatures."; }
        public static string BBg() { return "Open AMD Software → Performance → Tuning and choose Custom."; }
        public static string BBH() { return "Lower the voltage in 10 mV steps, playing 10 minutes after each."; }
        public static string BBh() { return "Raise the power limit to its maximum."; }
        public static string BBI() { return "Set memory timing to Fast and try memory in +50 MHz steps."; }
        public static string BBi() { return "Turn Radeon Chill and Radeon Boost off in competitive games for steady frame times."; }
        public static string BBJ() { return "Use Radeon Anti-Lag in games without their own latency mode."; }
        public static string BBj() { return "Run the 3D benchmark before and after to prove the gain."; }
        public static string BBK() { return "Intel or other GPU"; }
        public static string BBk() { return "Little tuning headroom"; }
        public static string BBL() { return "Intel Arc needs Resizable BAR on and the newest driver; both matter more than clocks."; }
        public static string BBl() { return "Turn on Resizable BAR (and Above 4G Decoding) in the BIOS."; }
        public static string BBM() { return "Install the newest Intel Arc driver."; }
        public static string BBm() { return "Prefer DirectX 12 or Vulkan in games that offer them."; }
        // processor
        public static string BBN() { return "Processor"; }
        public static string BAI() { return " cores / "; }
        public static string BBn() { return " threads)"; }
        public static string BBO() { return "X3D"; }
        public static string BBo() { return "Ryzen\\s*\\d\\s*9\\d{3}"; } // Ryzen 9000
        public static string BBP() { return "Ryzen\\s*\\d\\s*7\\d{3}"; } // Ryzen 7000
        public static string BBQ() { return "AMD Ryzen with 3D V-Cache"; }
        public static string BBp() { return "AMD Ryzen"; }
        public static string BBr() { return "Curve Optimizer only (no clock offset)"; }
        public static string BBR() { return "PBO and Curve Optimizer"; }
        public static string BBq() { return "PBO"; }
        public static string BBS() { return "Ryzen boosts on its own: Precision Boost Overdrive (PBO) and Curve Optimizer gain more than a fixed all-core overclock."; }
        public static string BBs() { return "The "; }
        public static string BBT() { return " has its V-Cache on one of two core dies: games run best on that die, and Game boost pins them there."; }
        public static string BBt() { return "Keep the AMD chipset driver and Xbox Game Bar installed: they park the other die's cores while you play."; }
        public static string BBU() { return "X3D chips take no clock offset: the gain comes from Curve Optimizer (-10 to -20 all-core) and lower temperatures."; }
        public static string BBu() { return "Keep it under 80 °C: V-Cache chips lower their clocks earlier than others."; }
        public static string BBV() { return "Turn PBO on in the BIOS and start Curve Optimizer at -10 on all cores."; }
        public static string BBv() { return "Go further per core only, and back off any core that errors."; }
        public static string BBW() { return "Update the BIOS and the AMD chipset driver."; }
        public static string BBw() { return "BIOS: set PBO to Advanced and Curve Optimizer to All Cores, Negative."; }
        public static string BBX() { return "Start at -10, test with games and a stress test, then go on in steps of -5."; }
        public static string BBx() { return "At the first crash or WHEA error go back one step."; }
        public static string BBY() { return "Use the Balanced power plan: Ryzen boosts best with it."; }
        public static string BBy() { return "Turn on EXPO for the RAM (see the memory section)."; }
        public static string BBZ() { return "Keep the CPU under 85 °C in games."; }
        public static string BBz() { return "Watch for hardware (WHEA) errors in the session report: they mean the curve went too far."; }
        public static string Bba() { return "Intel hybrid CPU (P- and E-cores)"; }
        public static string BbA() { return "Intel Core CPU"; }
        public static string BbB() { return "Power limits and undervolt"; }
        public static string Bbb() { return "Intel chips gain most from sane power limits (PL1/PL2) and a small undervolt."; }
        public static string BbC() { return "13th/14th gen: install the newest BIOS (microcode 0x12B or later) before any tuning."; }
        public static string Bbc() { return "Games belong on the P-cores: Windows 11 with Game Mode lets Thread Director place them."; }
        public static string BbD() { return "Update the BIOS."; }
        public static string Bbd() { return "Set PL1 and PL2 to what your cooler can hold."; }
        public static string BbE() { return "Try a -50 mV core voltage offset and test."; }
        public static string Bbe() { return "Keep the CPU under 90 °C in games."; }
        public static string BbF() { return "Use the High performance power plan while gaming."; }
        public static string Bbf() { return "Turn C-states off only if the latency probe shows spikes."; }
        public static string BbG() { return "Run the latency probe after each change."; }
        public static string Bbg() { return "Processor"; }
        public static string BbH() { return "No tuning advice"; }
        public static string Bbh() { return "Zenith has no tuning notes for this processor."; }
        public static string BbI() { return "Keep the BIOS and the chipset drivers current."; }
        // memory
        public static string BbJ() { return "System memory"; }
        public static string Bbi() { return "RAM"; }
        public static string aYI() { return "DDR5"; }
        public static string aYh() { return "DDR4"; }
        public static string Bbj() { return " MT/s ("; }
        public static string Bbk() { return "DDR5 on Ryzen"; }
        public static string BbK() { return "DDR5 on Intel"; }
        public static string Bbl() { return "EXPO on, 6000-6400 MT/s at 1:1"; }
        public static string BbL() { return "XMP on"; }
        public static string BbM() { return "Ryzen 7000/9000 run memory best at 6000-6400 MT/s with the memory controller at 1:1 (UCLK = MEMCLK)."; }
        public static string Bbm() { return "Above 6400 MT/s the controller drops to 2:1 and latency gets worse."; }
        public static string BbN() { return "Intel runs DDR5 at the kit's XMP speed; 13th/14th gen boards handle 7200 MT/s and more."; }
        public static string Bbn() { return "Without EXPO/XMP, DDR5 runs at 4800 MT/s: turning the profile on is free performance."; }
        public static string BbO() { return "Tighter timings (tRFC, tREFI) lift the 1 % lows more than extra MT/s."; }
        public static string Bbo() { return "After each change, test memory stability for at least an hour (TestMem5, Karhu)."; }
        public static string BbP() { return "Enter the BIOS and turn on the EXPO or XMP profile."; }
        public static string Bbp() { return "Check in Task Manager → Performance → Memory that the speed is the rated MT/s."; }
        public static string BbQ() { return "Run the 3D benchmark to compare."; }
        public static string Bbq() { return "If it is unstable, raise VSOC (AMD) or VDD2 (Intel) a little or go one speed step down."; }
        public static string Bbr() { return "DDR4 on Ryzen"; }
        public static string BbR() { return "DDR4 on Intel"; }
        public static string BbS() { return "XMP / DOCP on"; }
        public static string Bbs() { return "Ryzen 3000/5000 like 3600 MT/s with FCLK at 1800 MHz (1:1); 3800 if the chip allows."; }
        public static string BbT() { return "Intel runs DDR4 at the kit's XMP speed, in Gear 1 up to 3600-4000 MT/s."; }
        public static string Bbt() { return "Two sticks in slots A2/B2 run dual channel; a single stick halves the bandwidth."; }
        public static string BbU() { return "Without XMP/DOCP, DDR4 runs at 2133-2666 MT/s."; }
        public static string Bbu() { return "Tighter primary timings (CL, tRCD) give a few percent in CPU-bound games."; }
        public static string BbV() { return "Enter the BIOS and turn on XMP / DOCP."; }
        public static string Bbv() { return "Check the speed in Task Manager → Performance → Memory."; }
        public static string BbW() { return "Test stability for an hour (TestMem5 or MemTest86)."; }
        public static string Bbw() { return "Use one matched kit: mixed kits often won't run their XMP/EXPO profile."; }
        public static string BbX() { return "Two sticks beat four for speed and stability."; }
        public static string Bbx() { return "Keep DDR5 under 50 °C: airflow over the sticks helps."; }
        public static string BbY() { return "Run the benchmark again after each memory change."; }
        // in-game session monitor (SessionMonitor): processes left out of the background count
        public static string aIl() { return "smss"; }
        public static string aIM() { return "csrss"; }
        public static string aIm() { return "wininit"; }
        public static string aIN() { return "winlogon"; }
        public static string aIn() { return "services"; }
        public static string aIO() { return "lsass"; }
        public static string aIP() { return "svchost"; }
        public static string aIp() { return "fontdrvhost"; }
        public static string aIQ() { return "sihost"; }
        public static string aIq() { return "taskhostw"; }
        public static string aIR() { return "RuntimeBroker"; }
        public static string aIS() { return "audiodg"; }
        public static string aIs() { return "MsMpEng"; }
        public static string aIT() { return "conhost"; }
        public static string agC() { return "ShellExperienceHost"; } // foreground but not a game
        public static string agc() { return "Valorant"; }
        public static string agD() { return "-Win64-Shipping"; } // Unreal Engine game executables
        public static string agd() { return "_dx12"; }
        // log lines and names
        public static string aGy() { return "Session monitor waiting for "; }
        public static string eQ() { return " to start"; }
        public static string aGZ() { return "Session monitor started for "; }
        public static string aGz() { return " min"; }
        public static string agA() { return "Zenith Session Monitor"; }
        public static string aga() { return "Session monitor stopped"; }
        public static string agB() { return "Session monitor interrupted"; }
        public static string agE() { return "Game found: "; }
        public static string age() { return ", measuring "; }
        public static string agF() { return " min"; }
        public static string agf() { return "Desktop session"; }
        // report captions and the comparison with the last run
        public static string agG() { return "GPU-bound: the GPU averaged "; }
        public static string agg() { return " % load"; }
        public static string agH() { return "CPU-bound: the GPU waited for the CPU (load "; }
        public static string agj() { return "vs last run: "; }
        public static string agI() { return " % avg FPS"; }
        public static string agi() { return " % 1% low"; }
        public static string agJ() { return " °C GPU hotspot"; }
        // advice rows (Recommendation): Title, Advice (what to do), Reason (what was measured), Area (badge), Fix (the fix the window runs)
        public static string aSw() { return "tweak"; }
        public static string agt() { return "bloat"; }
        public static string agX() { return "timer"; }
        public static string aHH() { return "standby"; }
        public static string aHj() { return "background"; }
        public static string aHv() { return "hwaccel"; }
        public static string agK() { return "Hardware errors: "; }
        public static string agL() { return " during this session"; }
        public static string agk() { return " in the last 24 hours"; }
        public static string agl() { return "Check cooling, undo CPU/GPU/RAM overclocks and undervolts, and update the BIOS."; }
        public static string agM() { return "Windows logged WHEA hardware errors (CPU, memory or PCIe)."; }
        public static string agm() { return "Hardware"; }
        public static string agN() { return "Background programs took "; }
        public static string agn() { return " % of the CPU: the games scheduling profile gives the game the first claim on it."; }
        public static string agO() { return " % of the CPU: with network throttling off they no longer delay game packets."; }
        public static string ago() { return " hard page faults/s ("; }
        public static string agP() { return " pages read back from disk): with this much RAM the kernel and drivers can stay in memory."; }
        public static string agp() { return "Frequent hard page faults: the search indexer competes with the game for the disk."; }
        public static string agQ() { return "Remove preinstalled bloatware"; }
        public static string agR() { return "Recommended for this PC: few cores or little RAM are shared with everything that runs."; }
        public static string agq() { return "Optional: frees some RAM and background CPU."; }
        public static string agS() { return "CPU load averaged "; }
        public static string ags() { return " % (peak "; }
        public static string agr() { return "Preinstalled apps run in the background and wake up during games."; }
        public static string agT() { return "Windows"; }
        public static string agU() { return "Lock the Windows timer at 0.5 ms in games"; }
        public static string agu() { return "Turn on Game boost with the timer lock: games then sleep and wake on time."; }
        public static string agv() { return "Timer averaged "; }
        public static string agW() { return " ms · sleep overshoot p99 "; }
        public static string fB() { return " µs · DPC/ISR "; }
        public static string agV() { return "The Windows timer is at "; }
        public static string agw() { return "CPU"; }
        public static string agx() { return "Timer and DPC latency are high: shorter input queues cut mouse and keyboard delay."; }
        public static string agY() { return "USB power saving adds wake-up delay to the mouse and keyboard."; }
        public static string agy() { return "Raw 1:1 mouse input skips Windows' pointer acceleration."; }
        public static string agZ() { return "A 0.5 ms system timer lets the game wake on time."; }
        public static string agz() { return "Network throttling holds packets back while DPC load is high."; }
        public static string aHA() { return "Gives the game in front more CPU time than background tasks."; }
        public static string aHa() { return "Dynamic tick lets the timer drift while cores idle: turning it off steadies latency (reboot)."; }
        public static string aHB() { return "1% low of "; }
        public static string aHb() { return " FPS against an average of "; }
        public static string aHC() { return " FPS: the GPU drops its clocks between frames."; }
        public static string aHc() { return "Game Mode keeps Windows Update and background work away from the game."; }
        public static string aHD() { return "Background recording (Game DVR) costs frames and causes stutter."; }
        public static string aHd() { return "Stutter can come from a stale shader cache: clearing it makes games build a fresh one."; }
        public static string aHE() { return "Free RAM during games"; }
        public static string aHe() { return "Turn on the automatic standby purge in Game boost."; }
        public static string aHF() { return "Free RAM fell to "; }
        public static string aHf() { return " MB with "; }
        public static string aHG() { return " GB in use (memory load "; }
        public static string aHg() { return "RAM"; }
        public static string aHh() { return "Limit background programs while gaming"; }
        public static string aHI() { return "Turn on Limit background apps in Game boost: they drop to low priority while you play."; }
        public static string aHi() { return "Busiest during the session: "; }
        public static string aHJ() { return "Windows"; }
        public static string aHK() { return "Flip-model presentation for windowed and borderless games: lower latency, and VRR works."; }
        public static string aHk() { return "The "; }
        public static string aHL() { return " supports hardware-accelerated GPU scheduling: less CPU overhead per frame (and frame generation needs it)."; }
        public static string aHm() { return "GPU clock fell to "; }
        public static string aHN() { return " MHz under load (peak "; }
        public static string aHn() { return " MHz): keep the GPU in its highest power state while you play."; }
        public static string aHl() { return "Keeps the "; }
        public static string aHM() { return " at full clocks in games instead of idling down between frames."; }
        public static string aHO() { return "Applies the low-latency NVIDIA profile (maximum performance power, low latency mode) to your games."; }
        public static string aHo() { return "Windows picks the GPU for each game: pin games to the dedicated GPU."; }
        public static string aHP() { return "Multiplane overlays cause flicker and stutter with some drivers; turning them off fixes it."; }
        public static string aHp() { return "Store apps stop running in the background."; }
        public static string aHQ() { return "Steadier timer interrupts (reboot needed)."; }
        public static string aHq() { return "Fewer window animations: the desktop reacts at once."; }
        public static string aHR() { return "Install the AMD chipset driver"; }
        public static string aHr() { return "Get it from amd.com: it brings the Ryzen power plan and core parking for your CPU."; }
        public static string aHS() { return "AMD's chipset software was not found for the "; }
        public static string aHs() { return "CPU"; }
        public static string aHT() { return "Switch off hardware acceleration in "; }
        public static string aHt() { return " apps"; }
        public static string aHU() { return "Apps such as Discord and browsers draw on the GPU and take frames from the game."; }
        public static string aHu() { return " apps still draw on the GPU in the background."; }
        public static string aHV() { return "Apps"; }
        public static string aHw() { return "Enter the BIOS and turn on EXPO (or DOCP)."; }
        public static string aHW() { return "Enter the BIOS and turn on XMP."; }
        public static string aHX() { return "Turn on "; }
        public static string aHY() { return "EXPO"; }
        public static string aHx() { return "XMP"; }
        public static string aHy() { return ": RAM runs at "; }
        public static string IT() { return "Your "; }
        public static string aHZ() { return " runs at "; }
        public static string aHz() { return " MT/s but is rated for "; }
        public static string ahA() { return " MT/s."; }
        public static string aha() { return "BIOS"; }
        public static string ahB() { return "Turn on Resizable BAR (Intel Arc needs it)"; }
        public static string ahc() { return "BIOS: enable Above 4G Decoding and Re-Size BAR Support; Arc cards lose a lot of FPS without it."; }
        public static string ahb() { return "The GPU shows only "; }
        public static string ahC() { return " of its memory to the CPU: enable Above 4G Decoding and Re-Size BAR Support in the BIOS."; }
        public static string ahD() { return "Resizable BAR lets the CPU reach all of the GPU's memory at once."; }
        public static string ahe() { return "CPU is throttling: check cooling and the PBO limits"; }
        public static string ahE() { return "CPU is throttling: check cooling and the power limits"; }
        public static string ahd() { return "CPU is throttling: check cooling"; }
        public static string ahG() { return "Reseat the cooler or raise the fan curve; keep PBO limits at Motherboard and back off Curve Optimizer if errors appear."; }
        public static string ahf() { return "Improve cooling or set PL1/PL2 to what the cooler can hold; a small undervolt helps too."; }
        public static string ahF() { return "Improve cooling and use the High performance power plan."; }
        public static string ahg() { return "Cores dropped to "; }
        public static string ahH() { return " MHz (peak "; }
        public static string ahh() { return " MHz) under a power or thermal limit."; }
        public static string ahI() { return "CPU"; }
        public static string ahj() { return "Clock "; }
        public static string ahK() { return "–"; }
        public static string ahk() { return " MHz, memory "; }
        public static string ahL() { return " MHz, "; }
        public static string ahl() { return " mV, power limit +"; }
        public static string ahM() { return "%"; }
        public static string ahi() { return " MHz core, +"; }
        public static string ahJ() { return " MHz memory"; }
        public static string ahm() { return "Apply the "; }
        public static string ahN() { return "AMD"; }
        public static string ahn() { return " GPU tuning ("; }
        public static string ahO() { return " · measured: peak "; }
        public static string aho() { return " MHz, hotspot "; }
        public static string ahP() { return " °C"; }
        public static string ahp() { return "The GPU ran without hardware errors and below 90 °C: a tuned profile is safe to try."; }
        public static string ahQ() { return "GPU"; }
        public static string ahq() { return "Network test: ping "; }
        public static string ahR() { return "–"; }
        public static string ahr() { return " ms, average "; }
        public static string ahS() { return " ms ("; }
        // why a tweak does not apply to this PC (by tweak name)
        public static string ahs() { return "Only matters on laptops and hybrid Intel CPUs."; }
        public static string ahT() { return "Only for Ryzen X3D CPUs with two core dies."; }
        public static string aht() { return "Keeping the cores awake adds heat: not while hardware errors appear."; }
        public static string ahU() { return "nagle_off"; }
        public static string ahu() { return "No active network adapter was found."; }
        public static string ahV() { return "Needs more than a few cores to be worth it."; }
        public static string ahv() { return "Only for AMD Radeon graphics cards."; }
        public static string ahW() { return "No network adapter with power saving was found."; }
        public static string ahw() { return "No network adapter with interrupt moderation was found."; }
        public static string ahX() { return "gpu_hardware_scheduling"; }
        public static string ahx() { return "Needs a dedicated NVIDIA or AMD graphics card."; }
        public static string ahY() { return "No audio output device was found."; }
        public static string ahy() { return "NVIDIA driver profile"; }
        public static string ahZ() { return "Only for NVIDIA graphics cards."; }
        public static string ahz() { return "Only for PCs with both integrated and dedicated graphics."; }
        public static string aIA() { return "Needs 16 GB of RAM or more."; }
        public static string aIB() { return "On a laptop the balanced plan keeps heat and battery in check."; }
        public static string aIa() { return "Already handled by the power plan Windows uses here."; }
        public static string aIb() { return "telemetry_services_off"; }
        public static string aIC() { return "Covered by Remove bloatware, which suits this PC better."; }
        public static string aIc() { return "Laptops run cooler and longer on the balanced plan."; }
        public static string aID() { return "Does not apply to this PC's hardware."; }
        public static string aId() { return "Undo: "; }
        public static string aIE() { return "It does not suit this PC: undo it."; }
        public static string aIF() { return "Applied (recommended for this PC)"; }
        public static string aIe() { return "Applied"; }
        public static string aIf() { return "Not applied yet on this PC with "; }
        // the session log: one line per session
        public static string aIg() { return "FPS {0:0} / {1:0} / {2:0}"; }
        public static string aIG() { return "GPU {0} MHz, {1} °C"; }
        public static string aII() { return "consistency {0:0.0}%"; }
        public static string aIh() { return "ping {0:0} ms"; }
        public static string aIH() { return "memory {0:0.0} GB/s"; }
        public static string aIi() { return "{0} | {1} | {2} s | score {3} | {4} | latency p99 {5:0} µs | DPC/ISR {6:0.0}% | WHEA {7} | {8}"; }
        public static string je() { return "yyyy-MM-dd HH:mm"; }
        public static string aIJ() { return "Session"; }
        public static string kD() { return "session_log.txt"; }

        // built-in 3D benchmark (Benchmark)
        public static string BenchCrashApp() { return "3D benchmark crashed: "; }
        public static string BenchWinTitle() { return "Zenith 3D Benchmark"; }
        public static string BenchUltraTitle() { return "ZENITH 3D BENCHMARK"; }
        public static string BenchUltraSub() { return "Starting… keep this window in front · Esc stops"; }
        public static string FontSegoeUi() { return "Segoe UI"; }
        public static string FontLucidaConsole() { return "Lucida Console"; }
        public static string BenchPhaseFmt() { return "{0}:{1:00} left"; }
        public static string OpenGlTierUnknown() { return "Unknown OpenGL renderer"; }
        public static string IgnoredProcess1() { return "Idle"; }
        public static string IgnoredProcess2() { return "System"; }
        public static string IgnoredProcess3() { return "Registry"; }
        public static string IgnoredProcess4() { return "Memory Compression"; }
        public static string IgnoredProcess5() { return "smss"; }
        public static string IgnoredProcess6() { return "csrss"; }
        public static string IgnoredProcess7() { return "wininit"; }
        public static string IgnoredProcess8() { return "winlogon"; }
        public static string IgnoredProcess9() { return "services"; }
        public static string IgnoredProcess10() { return "lsass"; }
        public static string IgnoredProcess11() { return "svchost"; }
        public static string IgnoredProcess12() { return "dwm"; }
        public static string IgnoredProcess13() { return "explorer"; }
        public static string IgnoredProcess14() { return "Zenith"; }
        public static string IgnoredProcess15() { return "fontdrvhost"; }
        public static string IgnoredProcess16() { return "sihost"; }
        public static string IgnoredProcess17() { return "taskhostw"; }
        public static string IgnoredProcess18() { return "RuntimeBroker"; }
        public static string IgnoredProcess19() { return "SearchHost"; }
        public static string IgnoredProcess20() { return "audiodg"; }
        public static string IgnoredProcess21() { return "MsMpEng"; }
        public static string IgnoredProcess22() { return "ctfmon"; }
        public static string IgnoredProcess23() { return "conhost"; }
        public static string IgnoredProcess24() { return "easyanticheat"; }
        public static string IgnoredProcess25() { return "beservice"; }
        public static string IgnoredProcess26() { return "vgc"; }
        public static string IgnoredProcess27() { return "faceitclient"; }
        public static string SampleSource() { return "Zenith 3D Benchmark"; }
        public static string FuncWglSwapIntervalEXT() { return "wglSwapIntervalEXT"; }
        public static string FuncGlCreateShader() { return "glCreateShader"; }
        public static string FuncGlShaderSource() { return "glShaderSource"; }
        public static string FuncGlCompileShader() { return "glCompileShader"; }
        public static string FuncGlGetShaderiv() { return "glGetShaderiv"; }
        public static string FuncGlCreateProgram() { return "glCreateProgram"; }
        public static string FuncGlAttachShader() { return "glAttachShader"; }
        public static string FuncGlLinkProgram() { return "glLinkProgram"; }
        public static string FuncGlGetProgramiv() { return "glGetProgramiv"; }
        public static string FuncGlUseProgram() { return "glUseProgram"; }
        public static string FuncGlGetUniformLocation() { return "glGetUniformLocation"; }
        public static string FuncGlUniform1f() { return "glUniform1f"; }
        public static string FuncGlUniform2f() { return "glUniform2f"; }
        public static string FuncGlDeleteShader() { return "glDeleteShader"; }
        public static string FuncGlDeleteProgram() { return "glDeleteProgram"; }
        public static string GlslUniResolution() { return "u_res"; }
        public static string GlslUniTime() { return "u_time"; }
        public static string GlslUniPhase() { return "u_phase"; }
        public static string GlslUniUltra() { return "u_ultra"; }
        public static string BenchPhase1Tag() { return "1/5 · WARM-UP"; }
        public static string BenchPhase2Tag() { return "2/5 · GPU LOAD"; }
        public static string BenchPhase3Tag() { return "3/5 · GPU SUSTAINED"; }
        public static string BenchPhase4Tag() { return "4/5 · CPU + GPU"; }
        public static string BenchPhase5Tag() { return "5/5 · CPU + GPU STRESS"; }
        public static string BenchPhaseLabel() { return "ZENITH 3D BENCHMARK · PHASE "; }
        public static string TelemetrySeparator1() { return " MHz · "; }
        public static string TelemetrySeparator2() { return " °C · hotspot "; }
        public static string TelemetrySeparator3() { return " °C · "; }
        public static string TelemetryTail() { return " W"; }
        public static string BenchSubStatsFmt() { return "{0} FPS · 1% low {1} · {2}"; }
        public static string BenchUltraLabel() { return "Zenith 3D Benchmark (Ultra)"; }
        public static string BenchStandardLabel() { return "Zenith 3D Benchmark"; }
        public static string CaptionHighPrefix() { return "GPU-bound: the GPU averaged "; }
        public static string CaptionHighSuffix() { return " % load"; }
        public static string CaptionLowPrefix() { return "CPU-bound: the GPU waited for the CPU (load "; }
        public static string CaptionLowSuffix() { return "%)"; }
        public static string CaptionNormal() { return "Balanced"; }
        public static string NumberFormat() { return "0"; }
        public static string BenchLogFmt() { return "3D benchmark on {0}: score {1}, {2:0} FPS avg, {3:0} 1% low, consistency {4:0.0}%, memory {5:0.0} GB/s, GPU {6} MHz, hotspot {7} °C, WHEA {8}"; }
    }
}
