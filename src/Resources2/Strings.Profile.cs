namespace Resources2
{
    // Values of the system profile (SystemProfile) and of CPU priority per app (PriorityManager).
    public static partial class Strings
    {
        // SystemProfile: hardware profile
        public static string mo() { return "Unknown GPU"; }
        public static string mp() { return "Ryzen"; }
        public static string mq() { return "1[2-4]th Gen|i[3579]-1[2-4]\\d{3}|Core Ultra"; }
        public static string mr() { return "Laptop"; }
        public static string mR() { return "Desktop"; }
        public static string ms() { return "-core"; }
        public static string mS() { return "Unknown"; }
        public static string mT() { return " CPU (few cores)"; }
        public static string mt() { return " X3D CPU (V-Cache)"; }
        public static string mU() { return " hybrid CPU (P+E cores)"; }
        public static string mu() { return " CPU"; }
        public static string mV() { return " GB RAM"; }
        public static string mv() { return " CPU cores: background apps cost FPS"; }
        public static string mW() { return "laptop: power and heat limits apply"; }
        public static string mw() { return " GB RAM: close background apps before playing"; }
        public static string mX() { return " GB VRAM: keep textures at medium"; }
        public static string mx() { return "X3D V-Cache CPU: games belong on the cache cores"; }
        public static string mY() { return "Intel hybrid CPU: games belong on the P-cores"; }
        public static string my() { return "-core "; }
        public static string mz() { return "laptop"; }
        public static string mZ() { return "desktop"; }
        public static string aQ() { return ", "; }
        public static string NA() { return " GB VRAM"; }
        public static string Na() { return "): no bottleneck to work around."; }
        public static string NB() { return "Tuned for: "; }
        public static string Nb() { return " · "; }
        public static string Nk() { return "HardwareInformation.qwMemorySize"; }
        public static string NL() { return "HardwareInformation.MemorySize"; }
        public static string NC() { return "SELECT Caption, BuildNumber FROM Win32_OperatingSystem"; }
        public static string kp() { return "root\\cimv2"; }
        public static string Nc() { return "Caption"; }
        public static string ND() { return "Microsoft "; }
        public static string Nd() { return "BuildNumber"; }
        public static string NE() { return "SELECT * FROM Win32_Processor"; }
        public static string Ne() { return "\\s*@\\s*[\\d.]+\\s*GHz|\\s{2,}"; }
        public static string NG() { return " CPU"; }
        public static string Ng() { return "NumberOfCores"; }
        public static string NH() { return "NumberOfLogicalProcessors"; }
        public static string Nh() { return "NumberOfEnabledCore"; }
        public static string NI() { return "HKLM\\SYSTEM\\CurrentControlSet\\Control\\Class\\{4d36e968-e325-11ce-bfc1-08002be10318}"; }
        public static string Ni() { return "^\\d{4}$"; }
        public static string NJ() { return "HKLM\\SYSTEM\\CurrentControlSet\\Control\\Class\\{4d36e968-e325-11ce-bfc1-08002be10318}\\"; }
        public static string NK() { return "MatchingDeviceId"; }
        public static string Nl() { return "SELECT * FROM Win32_VideoController"; }
        public static string Nm() { return "Microsoft Basic|Remote Display|Virtual|Parsec|DisplayLink|Citrix|Hyper-V|Spacedesk"; }
        public static string NN() { return "DriverVersion"; }
        public static string Nn() { return "PNPDeviceID"; }
        public static string NO() { return "DriverDate"; }
        public static string No() { return "CurrentRefreshRate"; }
        public static string NP() { return "MaxRefreshRate"; }
        public static string Np() { return "CurrentHorizontalResolution"; }
        public static string NQ() { return "CurrentVerticalResolution"; }
        public static string Nq() { return "AdapterRAM"; }
        public static string NR() { return "HKLM\\SYSTEM\\CurrentControlSet\\Enum\\"; }
        public static string Nr() { return "Driver"; }
        public static string NS() { return "HKLM\\SYSTEM\\CurrentControlSet\\Control\\Class\\"; }
        public static string Ns() { return "Intel.*(UHD|Iris|HD Graphics)|^AMD Radeon( \\d{3}M)? Graphics$|Radeon Vega"; }
        public static string NT() { return "RTX|GTX|Quadro|Arc [AB]\\d|RX \\d{3,4}|Radeon Pro"; }
        public static string Nt() { return "SELECT * FROM Win32_PhysicalMemory"; }
        public static string NU() { return "Capacity"; }
        public static string Nu() { return "ConfiguredClockSpeed"; }
        public static string NV() { return "Speed"; }
        public static string Nv() { return "PartNumber"; }
        public static string kl() { return "Manufacturer"; }
        public static string NW() { return "SELECT * FROM Win32_BaseBoard"; }
        public static string kL() { return "Product"; }
        public static string Nw() { return "SELECT * FROM Win32_BIOS"; }
        public static string NX() { return "SMBIOSBIOSVersion"; }
        public static string Nx() { return "ReleaseDate"; }
        public static string NY() { return "SELECT * FROM Win32_SystemEnclosure"; }
        public static string Ny() { return "ChassisTypes"; }
        public static string NZ() { return "SELECT * FROM MSFT_PhysicalDisk"; }
        public static string Nz() { return "root\\Microsoft\\Windows\\Storage"; }
        public static string na() { return "Size"; }
        public static string nA() { return "FriendlyName"; }
        public static string nB() { return "BusType"; }
        public static string nb() { return "MediaType"; }
        public static string nd() { return "NVMe SSD"; }
        public static string nD() { return "SSD"; }
        public static string nc() { return "HDD"; }
        public static string nC() { return "Drive"; }
        public static string nE() { return "C:\\"; }
        public static string ne() { return "SELECT * FROM WmiMonitorID"; }
        public static string nF() { return "root\\wmi"; }
        public static string nf() { return "UserFriendlyName"; }
        public static string nG() { return "HKLM\\SOFTWARE\\NVIDIA Corporation\\Global\\NvCplApi"; }
        public static string ng() { return "HKLM\\SOFTWARE\\NVIDIA Corporation\\NVIDIA App"; }
        public static string nH() { return "C:\\Program Files\\NVIDIA Corporation\\NVIDIA App"; }
        public static string nh() { return "HKLM\\SYSTEM\\CurrentControlSet\\Services\\amdpsp"; }
        public static string nI() { return "HKLM\\SYSTEM\\CurrentControlSet\\Services\\amd3dvcache"; }
        public static string ni() { return "HKLM\\SYSTEM\\CurrentControlSet\\Services\\amdgpio2"; }
        public static string nJ() { return "C:\\Program Files (x86)\\AMD\\Chipset_Software"; }
        public static string nj() { return "C:\\Program Files\\AMD\\Chipset_Software"; }
        public static string nK() { return "\\\""; }
        public static string nk() { return "SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID = \""; }
        public static string nL() { return "Win32_DeviceMemoryAddress"; }
        public static string nl() { return "StartingAddress"; }
        public static string nM() { return "EndingAddress"; }
        public static string nm() { return "^F(?<2>[345])-(?<1>\\d{4})|^CM[A-Z0-9]*X(?<2>[345])M\\d[A-Z](?<1>\\d{4})|D(?<2>[45])\\d{1,2}G(?<1>\\d{4})"; }
        public static string nN() { return "^P[A-Z]{1,3}(?<2>[45])\\d{1,2}G(?<1>\\d{3})|^BL[A-Z]?\\d+G(?<2>[45])D(?<1>\\d{3})"; }
        public static string nn() { return "DDR(?<2>[345])[- ]?(?<1>\\d{4})"; }
        public static string nO() { return "\\d{4}"; }
        public static string no() { return "ASUS"; }
        public static string nP() { return "Gigabyte"; }
        public static string np() { return "MSI"; }
        public static string nQ() { return "Micro-Star"; }
        public static string nq() { return "ASRock"; }
        public static string gc() { return "Motherboard"; }
        public static string nr() { return "EXPO"; }
        public static string nR() { return "XMP"; }
        public static string nT() { return "On Ryzen, update the BIOS first: newer AGESA versions train fast memory more reliably."; }
        public static string ns() { return "On 12th-14th gen Intel, update the BIOS first and use Gear 2 if the memory fails to train."; }
        public static string nS() { return "Update the BIOS first: newer versions train fast memory more reliably."; }
        public static string nU() { return "https://www.google.com/search?q=ASRock+BIOS+enable+XMP+EXPO+memory+profile"; }
        public static string nt() { return "https://www.google.com/search?q=BIOS+enable+XMP+EXPO+memory+profile"; }
        public static string nu() { return "RAM"; }
        public static string nV() { return "RAM speed "; }
        public static string nW() { return " MT/s"; }
        public static string nw() { return "Your memory is rated for "; }
        public static string nX() { return " MT/s but runs at the slower default. Turn on "; }
        public static string nx() { return " in the BIOS to get the rated speed. "; }
        public static string nY() { return "Open "; }
        public static string ny() { return " BIOS guide"; }
        public static string nz() { return "Smart Access Memory"; }
        public static string nZ() { return "Resizable BAR"; }
        public static string Ob() { return "https://www.google.com/search?q=ASUS+BIOS+enable+Resizable+BAR"; }
        public static string OB() { return "https://www.google.com/search?q=Gigabyte+BIOS+enable+Resizable+BAR"; }
        public static string Oa() { return "https://www.google.com/search?q=ASRock+BIOS+enable+Resizable+BAR"; }
        public static string OA() { return "https://www.google.com/search?q=BIOS+enable+Above+4G+Decoding+Resizable+BAR"; }
        public static string Oc() { return "REQUIRED"; }
        public static string OC() { return "BIOS"; }
        public static string OD() { return " is off"; }
        public static string OF() { return "Intel Arc cards lose much of their speed without Resizable BAR, and your "; }
        public static string Of() { return " runs without it. Turn on Above 4G Decoding and Re-Size BAR Support in the BIOS (with CSM off)."; }
        public static string Od() { return "Your "; }
        public static string OE() { return " has "; }
        public static string Oe() { return " of VRAM but the CPU reaches it through a small window. Turn on Above 4G Decoding and Re-Size BAR Support in the BIOS for a few percent more FPS in many games."; }
        public static string Oh() { return "https://www.google.com/search?q=ASUS+BIOS+disable+integrated+graphics"; }
        public static string OH() { return "https://www.google.com/search?q=MSI+BIOS+disable+integrated+graphics"; }
        public static string OG() { return "https://www.google.com/search?q="; }
        public static string Og() { return "+BIOS+disable+integrated+graphics"; }
        public static string OI() { return "TIP"; }
        public static string Oi() { return "Integrated graphics is enabled"; }
        public static string OJ() { return "Plug the monitor into the graphics card and turn the integrated GPU off in the BIOS, so Windows and games always use your dedicated card ("; }
        public static string kX() { return ")"; }
        public static string Oj() { return "DISPLAY"; }
        public static string OK() { return "Monitor runs at "; }
        public static string Ok() { return " Hz of "; }
        public static string ad() { return " Hz"; }
        public static string OL() { return "Set the refresh rate to "; }
        public static string Ol() { return " Hz in Settings > Display > Advanced display, and use a DisplayPort or HDMI 2.0 cable."; }
        public static string OM() { return "ms-settings:display-advanced"; }
        public static string Om() { return "Open display settings"; }
        public static string dY() { return "yyyy-MM-dd"; }
        public static string ON() { return "unknown date"; }
        public static string OO() { return "https://www.nvidia.com/en-us/drivers/"; }
        public static string On() { return "https://www.intel.com/content/www/us/en/support/detect.html"; }
        public static string OP() { return "Graphics driver"; }
        public static string Op() { return "Version "; }
        public static string OQ() { return "unknown"; }
        public static string af() { return " · "; }
        public static string OR() { return "Older than 4 months: update recommended"; }
        public static string Oq() { return "Recent"; }
        public static string Os() { return "AMD Software: Adrenalin Edition"; }
        public static string OS() { return "NVIDIA App"; }
        public static string Or() { return "Intel Driver & Support Assistant"; }
        public static string OT() { return "GPU"; }
        public static string Ot() { return "https://www.intel.com/content/www/us/en/support/detect.html"; }
        public static string OU() { return "Chipset driver"; }
        public static string OV() { return "AMD chipset driver ("; }
        public static string Ou() { return "Intel chipset driver ("; }
        public static string Ov() { return "Motherboard: "; }
        public static string OW() { return "Check the maker's site for a newer version"; }
        public static string OX() { return "AMD Chipset Software"; }
        public static string Ow() { return "Intel Chipset Device Software"; }
        public static string OY() { return "AMD"; }
        public static string Ox() { return "Intel"; }
        public static string Oy() { return "Realtek"; }
        public static string OZ() { return "Killer"; }
        public static string oa() { return "https://www.realtek.com/"; }
        public static string Oz() { return "https://www.google.com/search?q="; }
        public static string oA() { return " driver"; }
        public static string oB() { return "Network adapter"; }
        public static string DE() { return "Connection: "; }
        public static string ob() { return " · driver "; }
        public static string oC() { return "Device Manager > Network adapters"; }
        public static string od() { return "Realtek"; }
        public static string oD() { return "Intel"; }
        public static string oc() { return "Network"; }
        public static string oG() { return "https://www.google.com/search?q=ASUS+BIOS+"; }
        public static string of() { return "https://www.gigabyte.com/Support"; }
        public static string oF() { return "https://www.msi.com/support"; }
        public static string oe() { return "https://www.asrock.com/support/index.asp"; }
        public static string oE() { return " BIOS update"; }
        public static string og() { return "Motherboard BIOS"; }
        public static string oH() { return "Unknown board"; }
        public static string oh() { return " · BIOS "; }
        public static string oI() { return "Update only when the new BIOS fixes something you need"; }
        public static string oi() { return "Maker's support page"; }
        public static string oJ() { return "BIOS"; }
        public static string oj() { return "Windows"; }
        public static string oK() { return "Windows Update"; }
        public static string gg() { return " (build "; }
        public static string ok() { return "Keep Windows updated"; }
        public static string oL() { return "Settings > Windows Update"; }
        public static string ol() { return "ms-settings:windowsupdate"; }
        public static string oM() { return "OS"; }
        public static string om() { return "F"; }

        // PriorityManager: CPU priority per app. Processes whose priority is never changed:
        public static string aWl() { return "csrss.exe"; }
        public static string aWM() { return "smss.exe"; }
        public static string aWm() { return "wininit.exe"; }
        public static string aWN() { return "winlogon.exe"; }
        public static string aWn() { return "services.exe"; }
        public static string aWO() { return "lsass.exe"; }
        public static string aWo() { return "svchost.exe"; }
        public static string aWP() { return "dwm.exe"; }
        public static string aWp() { return "audiodg.exe"; }
        public static string aWQ() { return "fontdrvhost.exe"; }
        public static string aWq() { return "sihost.exe"; }
        public static string hk() { return "explorer.exe"; }
        public static string aWR() { return "ctfmon.exe"; }
        public static string aWr() { return "conhost.exe"; }
        public static string aWS() { return "RuntimeBroker.exe"; }
        public static string aWs() { return "SearchHost.exe"; }
        public static string aWT() { return "SearchIndexer.exe"; }
        public static string aWt() { return "StartMenuExperienceHost.exe"; }
        public static string aWU() { return "ShellExperienceHost.exe"; }
        public static string aWu() { return "TextInputHost.exe"; }
        public static string aWV() { return "taskhostw.exe"; }
        public static string aWv() { return "dllhost.exe"; }
        public static string aWW() { return "spoolsv.exe"; }
        public static string aWw() { return "WmiPrvSE.exe"; }
        public static string aWX() { return "MsMpEng.exe"; }
        public static string aWx() { return "NisSrv.exe"; }
        public static string aWY() { return "SecurityHealthService.exe"; }
        public static string aWy() { return "smartscreen.exe"; }
        public static string aWZ() { return "TrustedInstaller.exe"; }
        public static string aWz() { return "TiWorker.exe"; }
        public static string awA() { return "MoUsoCoreWorker.exe"; }
        public static string awa() { return "wuauclt.exe"; }
        public static string awB() { return "LogonUI.exe"; }
        public static string awb() { return "LsaIso.exe"; }
        public static string awC() { return "SgrmBroker.exe"; }
        public static string awc() { return "WUDFHost.exe"; }
        public static string awD() { return "System.exe"; }
        public static string awd() { return "Registry.exe"; }
        public static string awE() { return "Memory Compression.exe"; }

        // Known background apps: exe, name, kind
        public static string awe() { return "chrome.exe"; }
        public static string aVF() { return "Google Chrome"; }
        public static string aWg() { return "Browser"; }
        public static string awF() { return "msedge.exe"; }
        public static string aVg() { return "Microsoft Edge"; }
        public static string awf() { return "firefox.exe"; }
        public static string aVI() { return "Firefox"; }
        public static string awG() { return "opera.exe"; }
        public static string awg() { return "Opera"; }
        public static string awH() { return "brave.exe"; }
        public static string aVn() { return "Brave"; }
        public static string awh() { return "Discord.exe"; }
        public static string aUg() { return "Discord"; }
        public static string aWH() { return "Voice chat"; }
        public static string awI() { return "Spotify.exe"; }
        public static string XB() { return "Spotify"; }
        public static string aWh() { return "Music"; }
        public static string awi() { return "steam.exe"; }
        public static string awJ() { return "Steam"; }
        public static string awj() { return "EpicGamesLauncher.exe"; }
        public static string awK() { return "Epic Games Launcher"; }
        public static string awk() { return "EADesktop.exe"; }
        public static string awL() { return "EA app"; }
        public static string awl() { return "upc.exe"; }
        public static string aVR() { return "Ubisoft Connect"; }
        public static string awM() { return "Battle.net.exe"; }
        public static string awm() { return "Battle.net"; }
        public static string awN() { return "NVIDIA Share.exe"; }
        public static string awn() { return "NVIDIA Overlay"; }
        public static string awO() { return "Recording"; }
        public static string awo() { return "Medal.exe"; }
        public static string awP() { return "Medal"; }
        public static string awp() { return "obs64.exe"; }
        public static string awQ() { return "OneDrive.exe"; }
        public static string Xc() { return "OneDrive"; }
        public static string awq() { return "Cloud sync"; }
        public static string awR() { return "wallpaper64.exe"; }
        public static string awr() { return "Background tool"; }
        public static string awS() { return "Rainmeter.exe"; }
        public static string aws() { return "Rainmeter"; }
        public static string awT() { return "iCUE.exe"; }
        public static string awt() { return "Corsair iCUE"; }
        public static string awU() { return "lghub.exe"; }
        public static string awu() { return "Logitech G HUB"; }
        public static string awV() { return "ArmouryCrate.exe"; }
        public static string awv() { return "Armoury Crate"; }
        public static string awW() { return "SteelSeriesGG.exe"; }
        public static string aww() { return "SteelSeries GG"; }
        public static string awX() { return "RazerAppEngine.exe"; }
        public static string awx() { return "Razer Synapse"; }

        // Rules, registry and labels
        public static string aWd() { return "cpu_priority_rules.txt"; }
        public static string aWE() { return "anticheat"; }
        public static string yQ() { return "easyanticheat"; }
        public static string aWe() { return "Low"; }
        public static string aWF() { return "Below normal"; }
        public static string aWf() { return "Above normal"; }
        public static string aWG() { return "High"; }
        public static string Cu() { return "Default"; } // no rule: Windows decides
        public static string Wh() { return "HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Image File Execution Options\\"; }
        public static string WI() { return "\\PerfOptions"; }
        public static string uk() { return "CpuPriorityClass"; }
        public static string uL() { return "IoPriority"; }
        public static string kQ() { return "="; }
        public static string lT() { return ".tmp"; }
        public static string aot() { return ".exe"; }
        public static string cA() { return "Game"; }
        public static string aWI() { return "Your rule"; }
        public static string aWi() { return "Open window"; }
        public static string aWJ() { return "CPU priority: "; }
        public static string il() { return " → "; }
        public static string aWj() { return "Default CPU priorities set for "; }
        public static string aWK() { return " apps (games: "; }
        public static string aWk() { return "Cleared "; }
        public static string aWL() { return " CPU priority rules"; }

        // Also used by the boost and the window
        public static string mP() { return "AMD"; }
        public static string mQ() { return "Intel"; }
        public static string aF() { return " · "; }
        public static string NF() { return "(TM)"; }
        public static string Nf() { return "(R)"; }
        public static string Nj() { return "DriverDesc"; }
        public static string NM() { return "ConfigManagerErrorCode"; }
        public static string Oo() { return "https://www.amd.com/en/support/download/drivers.html"; }
        public static string nv() { return " → "; }
    }
}
