namespace Resources2
{
    // Strings of the game boost, GPU tuning, NVIDIA driver settings, driver updates and driver backup.
    public static partial class Strings
    {
        // DriverUpdateManager: Windows Update policy, device scan (WMI), Windows Update Agent COM, package manager (winget)
        public static string aKh() { return "SOFTWARE\\Policies\\Microsoft\\Windows\\WindowsUpdate"; }
        public static string Sg() { return "ExcludeWUDriversInQualityUpdate"; }
        public static string aKI() { return "Checking devices for driver problems…"; }
        public static string aKi() { return "SELECT Name, ConfigManagerErrorCode, PNPDeviceID FROM Win32_PnPEntity WHERE ConfigManagerErrorCode <> 0"; }
        public static string aKJ() { return "Unknown device"; }
        public static string aKj() { return "PNPDeviceID"; }
        public static string aKK() { return "no device ID"; }
        public static string aKk() { return "Device issue"; }
        public static string aKL() { return "Device Manager error code "; }
        public static string aKl() { return ") — a driver is missing or broken"; }
        public static string aKM() { return "Needs driver"; }
        public static string aKm() { return "Device scan failed: "; }
        public static string aKN() { return "Searching Windows Update for drivers and updates…"; }
        public static string aKn() { return "wuauserv"; }
        public static string aKO() { return "The Windows Update service is disabled, so Windows Update could not be searched. Enable the service to scan for drivers."; }
        public static string BFN() { return "Microsoft.Update.Session"; }
        public static string BFn() { return "ClientApplicationID"; }
        public static string BFO() { return "Zenith Driver Updater"; }
        public static string BFo() { return "CreateUpdateSearcher"; }
        public static string BFP() { return "IsInstalled=0 and Type='Driver' and IsHidden=0"; }
        public static string BFp() { return "IsInstalled=0 and Type='Software' and IsHidden=0"; }
        public static string BFQ() { return "Search"; }
        public static string BFR() { return "Updates"; }
        public static string BFq() { return "Count"; }
        public static string BFr() { return "Item"; }
        public static string m() { return ""; } // empty: what a stripped quote becomes, a value not read yet
        public static string BFs() { return "Identity"; }
        public static string BFS() { return "UpdateID"; }
        public static string BFT() { return "Type"; }
        public static string BFt() { return "Title"; }
        public static string BFU() { return "ToDouble"; }
        public static string BFu() { return "MaxDownloadSize"; }
        public static string ea() { return "Driver"; }
        public static string eB() { return "Windows"; }
        public static string BFv() { return "Driver update"; }
        public static string BFV() { return "Windows update"; }
        public static string BFw() { return "Driver from Windows Update"; }
        public static string BFW() { return "Update from Windows Update"; }
        public static string eI() { return "Available"; }
        public static string BFY() { return "Windows Update: everything is up to date."; }
        public static string aU() { return "Found "; }
        public static string BFX() { return " driver and "; }
        public static string BFx() { return " Windows updates."; }
        public static string BFy() { return "Windows Update scan: "; }
        public static string BFZ() { return "Windows Update could not be searched ("; }
        public static string BFz() { return ")."; }
        public static string BfA() { return "Windows Update scan error: "; }
        public static string aKo() { return "Checking installed apps for updates…"; }
        public static string aKP() { return "upgrade --include-unknown --accept-source-agreements --disable-interactivity"; }
        public static string UC() { return "Error: "; } // the prefix RunCommand puts on a failure (mH)
        public static string aKp() { return "Package manager: "; }
        public static string aKQ() { return " app updates found"; }
        public static string aKq() { return "Package manager scan failed: "; }
        public static string aKR() { return "Scan complete"; }
        public static string Bfa() { return "Microsoft.Update.UpdateColl"; }
        public static string BfB() { return "EulaAccepted"; }
        public static string Bfb() { return "AcceptEula"; }
        public static string BfC() { return "Add"; }
        public static string Bfc() { return "Downloading"; }
        public static string eA() { return "Failed"; }
        public static string BfD() { return "Downloading "; }
        public static string Bfd() { return " updates…"; }
        public static string BfE() { return "CreateUpdateDownloader"; }
        public static string Bfe() { return "Download"; }
        public static string BfF() { return "IsDownloaded"; }
        public static string aKr() { return "Installing…"; }
        public static string Bff() { return "Installing "; }
        public static string BfG() { return " updates — this can take a few minutes…"; }
        public static string Bfg() { return "CreateUpdateInstaller"; }
        public static string BfH() { return "Install"; }
        public static string Bfh() { return "RebootRequired"; }
        public static string Bfi() { return "GetUpdateResult"; }
        public static string BfI() { return "ResultCode"; }
        public static string Ez() { return "Installed"; }
        public static string BfJ() { return "Windows Update installed: "; }
        public static string Bfj() { return "Windows Update install failed with code "; }
        public static string wH() { return " — "; }
        public static string BfK() { return "Windows Update install error: "; }
        public static string aKS() { return "Updating "; }
        public static string BU() { return "…"; }
        public static string aKs() { return "^[0-9A-Z]{12}$"; }
        public static string aKU() { return "upgrade --id "; }
        public static string aKu() { return " --source msstore --silent --accept-package-agreements --accept-source-agreements --disable-interactivity"; }
        public static string aKT() { return "upgrade --id "; }
        public static string aKt() { return " --exact --silent --accept-package-agreements --accept-source-agreements --disable-interactivity"; }
        public static string aKV() { return "Successfully installed"; }
        public static string aKv() { return "No available upgrade found"; }
        public static string aKW() { return "No newer package versions are available"; }
        public static string aKw() { return "Updated "; }
        public static string aKX() { return "Update failed for "; }
        public static string aKx() { return "pnputil.exe"; }
        public static string aKY() { return "/scan-devices"; }
        public static string aKy() { return "Updates finished"; }
        public static string Bfk() { return "Zenith GPU Driver Updater"; }
        public static string BfL() { return " GPU driver updates…"; }
        public static string Bfl() { return "GPU driver update through Windows Update failed: "; }
        public static string aKZ() { return "\r\n"; }
        public static string aKz() { return "Id"; }
        public static string akA() { return "Version"; }
        public static string aka() { return "---"; }
        public static string akB() { return "Source"; }
        public static string akb() { return "^\\d+\\s+(upgrades?\\s+available|package\\(s\\))"; }
        public static string akC() { return "The following packages"; }
        public static string F() { return "Zenith"; }
        public static string akc() { return "(NVIDIA|AMD|Radeon|Intel|Realtek|Driver|DirectX|VCRedist|Visual C\\+\\+|\\.NET|Runtime)"; }
        public static string eb() { return "Runtime"; }
        public static string akD() { return "Installed "; }
        public static string akd() { return " (winget id: "; }
        public static string akE() { return "winget"; }
        public static string mH() { return "Error: "; }
        public static string ake() { return "no output"; }
        // DriverSettings: NVIDIA DRS global profile (NvAPI)
        public static string aNs() { return "Power management mode: prefer maximum performance"; }
        public static string aNT() { return "Low latency mode: 1 pre-rendered frame"; }
        public static string aNt() { return "Low latency mode (control panel state): on"; }
        public static string aNU() { return "Shader cache: on"; }
        public static string aNu() { return "Shader cache size: unlimited"; }
        public static string aNV() { return "Texture filtering quality: high performance"; }
        public static string aNv() { return "Texture filtering trilinear optimization: on"; }
        public static string aNW() { return "Texture filtering anisotropic sample optimization: on"; }
        public static string aNw() { return "Threaded optimization: on"; }
        public static string aNX() { return "Driver profile setting 0x50166C5E: off"; }
        public static string aNx() { return "Driver profile setting 0x1075D972: off"; }
        public static string aNj() { return "nvapi64.dll"; }
        public static string aNK() { return "nvapi_QueryInterface"; }
        public static string aNk() { return "NVIDIA driver settings: NvAPI is not available on this PC, nothing changed."; }
        public static string aNL() { return "NVIDIA driver settings: could not open a driver settings session."; }
        public static string aNl() { return "NVIDIA driver settings: could not load the driver settings."; }
        public static string aNM() { return "NVIDIA driver settings: could not read the global profile."; }
        public static string aNm() { return "nvdrs|"; } // KeyValueStore prefix of the recorded original values; RestoreSettings cuts exactly 6 characters
        public static string aNN() { return "X8"; }
        public static string mF() { return "predefined"; } // recorded when the driver default was in force: restore deletes the override
        public static string aNn() { return "NVIDIA driver settings: could not set "; }
        public static string aNO() { return " (0x"; }
        public static string aNo() { return "nvdrs-applied"; }
        public static string aNP() { return "NVIDIA driver settings applied: "; }
        public static string aNp() { return " settings written to the global profile."; }
        public static string aNQ() { return "NVIDIA driver settings: saving failed with NvAPI status "; }
        public static string aNq() { return "NVIDIA driver settings error: "; }
        public static string aNR() { return "NVIDIA driver settings restored to their original values."; }
        public static string aNr() { return "NVIDIA driver settings restore error: "; }
        public static string aNS() { return "NVIDIA driver settings reset to the driver defaults."; }
        // GpuTuner: ADL / NVML libraries and functions, tuning messages, vendor tools, presets, saved files
        public static string aaQ() { return "atiadlxx.dll"; }
        public static string aaq() { return "Radeon.*\\b(RX|PRO|VII)\\b"; } // a discrete Radeon adapter
        public static string aaR() { return "nvml.dll"; }
        public static string aar() { return "NVIDIA Corporation\\NVSMI\\nvml.dll"; }
        public static string aaS() { return "DriverStore\\FileRepository"; }
        public static string aas() { return "nv*.inf_amd64_*"; }
        public static string aaT() { return "nvmlDeviceGetClockOffsets"; }
        public static string aat() { return "nvmlDeviceSetClockOffsets"; }
        public static string aaU() { return "nvmlDeviceSetGpcClkVfOffset"; }
        public static string aau() { return "nvmlDeviceSetMemClkVfOffset"; }
        public static string aaV() { return "nvmlDeviceGetPowerManagementLimitConstraints"; }
        public static string aav() { return "nvmlDeviceGetPowerManagementDefaultLimit"; }
        public static string aaW() { return "nvmlDeviceSetPowerManagementLimit"; }
        public static string aaw() { return "NVIDIA tuning is not available: NVML was not found or the driver does not allow tuning."; }
        public static string aaX() { return "core +"; }
        public static string ac() { return " MHz"; }
        public static string aax() { return "memory +"; }
        public static string aaY() { return "power limit "; }
        public static string aay() { return " W"; }
        public static string aaZ() { return "The NVIDIA driver accepted no change: no clock offset or power limit could be set (run Zenith as administrator)."; }
        public static string Ef() { return "gpu-oc|nvidia"; } // KeyValueStore marker: an NVIDIA tuning is active
        public static string aaz() { return "NVIDIA tuning applied to "; }
        public static string Hu() { return "."; }
        public static string aBA() { return "GPU tuner: "; }
        public static string aBa() { return "NVIDIA tuning failed: "; }
        public static string aBB() { return "NVIDIA tuning cleared."; }
        public static string aBb() { return "GPU tuner: NVIDIA clock offsets and power limit reset to stock"; }
        public static string aBC() { return "NVIDIA GPU reset to stock clocks and power limit."; }
        public static string aBc() { return "NVIDIA reset failed: "; }
        public static string wG() { return "NVIDIA"; }
        public static string aBD() { return "AMD|Radeon"; }
        public static string aBd() { return "PP_DisableOverDrive"; } // AMD OverDrive switches kept as binary values in the display class key
        public static string aBE() { return "PP_OverDriveEnable"; }
        public static string aBe() { return "PP_OverDriveUnlocked"; }
        public static string aBF() { return "PP_OverDriveFeatureMask"; }
        public static string aBf() { return "HKCU\\Software\\AMD\\CN\\Performance"; }
        public static string aBG() { return "TuningControl"; } // 4 = manual tuning, 0 = default
        public static string aBg() { return "RadeonSoftware"; }
        public static string aBH() { return "AMD\\CNext\\CNext\\RadeonSoftware.exe"; }
        public static string aBh() { return "AMD tuning registry settings failed: "; }
        public static string aBI() { return "AMD tuning is not available: OverDrive was not found on this GPU."; }
        public static string aBi() { return "The AMD driver rejected the tuning (ADL error "; }
        public static string aBJ() { return ")."; }
        public static string EF() { return "gpu-oc|amd"; } // KeyValueStore marker: an AMD tuning is active
        public static string aBj() { return "AMD tuning applied to "; }
        public static string aBK() { return " (OverDrive mask 0x"; }
        public static string wX() { return "X"; }
        public static string Fv() { return "-"; }
        public static string FD() { return " MHz core · "; }
        public static string aBk() { return " mV · "; }
        public static string aBL() { return " MHz memory · zero RPM "; }
        public static string eK() { return "On"; }
        public static string aBl() { return " · power +"; }
        public static string aBM() { return "% · automatic fan "; }
        public static string ej() { return "Off"; }
        public static string aBm() { return ")"; }
        public static string aBN() { return "GPU tuner: "; }
        public static string aBn() { return "AMD tuning failed: "; }
        public static string aBO() { return "AMD tuning is not available, nothing to reset."; }
        public static string aBo() { return "The AMD reset returned ADL error "; }
        public static string aBP() { return "GPU tuner: AMD GPU reset to stock"; }
        public static string aBp() { return "AMD GPU reset to stock clocks, voltage and fan."; }
        public static string aBQ() { return "AMD reset failed: "; }
        public static string aBq() { return "AMD\\CNext\\CNext\\RadeonSettings.exe"; }
        public static string aBR() { return "AMD Software: Adrenalin Edition"; }
        public static string aBr() { return "NVIDIA Corporation\\NVIDIA app\\CEF\\NVIDIA app.exe"; }
        public static string aBS() { return "NVIDIA Corporation\\NVIDIA GeForce Experience\\NVIDIA GeForce Experience.exe"; }
        public static string aBs() { return "NVIDIA Corporation\\Control Panel Client\\nvcplui.exe"; }
        public static string aBT() { return "Packages"; }
        public static string aBt() { return "NVIDIACorp.NVIDIAControlPanel_*"; }
        public static string Eb() { return "NVIDIA app"; }
        public static string aBU() { return "GeForce Experience"; }
        public static string aBu() { return "NVIDIA Control Panel"; }
        public static string aBV() { return "shell:AppsFolder\\"; }
        public static string aBv() { return "!NVIDIACorp.NVIDIAControlPanel"; }
        public static string aBW() { return "https://www.nvidia.com/en-us/drivers/"; }
        public static string aBw() { return "Intel\\Intel Graphics Software\\IntelGraphicsSoftware.exe"; }
        public static string aBX() { return "Intel\\Intel Arc Control\\ArcControl.exe"; }
        public static string aBx() { return "Intel\\Intel Driver and Support Assistant\\DSATray.exe"; }
        public static string aBY() { return "Intel Graphics Software"; }
        public static string aBy() { return "https://www.intel.com/content/www/us/en/support/detect.html"; }
        public static string bD() { return "GPU"; }
        public static string aBZ() { return "Fan curve: "; }
        public static string aBz() { return "°C → "; }
        public static string abA() { return "% · "; }
        public static string FH() { return "%"; }
        public static string abB() { return " (steeper: the GPU reached "; }
        public static string abb() { return "°C)"; }
        public static string aba() { return " (quiet)"; }
        public static string abC() { return "RX\\s*6[789]\\d0"; }
        public static string abc() { return "RX\\s*6[45]\\d0"; }
        public static string abD() { return "RX\\s*[79]\\d{3}"; }
        public static string JL() { return "Cool"; }
        public static string Jk() { return "Balanced"; }
        public static string abE() { return "Performance"; }
        public static string abd() { return "Cool preset: stock clocks with a lower power target, for lower temperatures."; }
        public static string abe() { return "Performance preset: +80 MHz, a −35 mV undervolt and faster memory. Check stability in a game."; }
        public static string abF() { return "Balanced preset for "; }
        public static string abf() { return ": +30 MHz with a light −20 mV undervolt."; }
        public static string abG() { return "Intel graphics are tuned in Intel Graphics Software."; }
        public static string abg() { return "Direct tuning is not available on Intel graphics; use the vendor tool."; }
        public static string abi() { return "Ready to apply on "; }
        public static string abJ() { return ": core +"; }
        public static string abh() { return " MHz, memory +"; }
        public static string abj() { return " MHz and the maximum power limit."; }
        public static string abH() { return "Set these in the NVIDIA app or MSI Afterburner: core +"; }
        public static string abI() { return " MHz (direct tuning is not available with this driver)."; }
        public static string kg() { return "gpu-calibration.txt"; }
        public static string abK() { return "gpu-oc-profile.txt"; }
        public static string abk() { return "GPU tuning saved ("; }
        public static string eT() { return "Unknown"; }
        public static string abL() { return "o"; } // round-trip date format
        public static string abl() { return "Preparing the "; }
        public static string abM() { return " driver update…"; }
        public static string abm() { return "Checking Windows Update for NVIDIA drivers…"; }
        public static string abN() { return "winget"; }
        public static string abn() { return "upgrade --id Nvidia.GeForceExperience --silent --accept-package-agreements --accept-source-agreements --disable-interactivity"; }
        public static string abO() { return "NVIDIA driver tool opened."; }
        public static string abo() { return "Windows Update installed "; }
        public static string abP() { return " NVIDIA driver update(s). "; }
        public static string abp() { return "NVIDIA driver settings optimised; the NVIDIA tool is open to check for a newer Game Ready driver."; }
        public static string abQ() { return "NVIDIA driver settings optimised; the driver download page is open in your browser."; }
        public static string abq() { return "Checking Windows Update for AMD drivers…"; }
        public static string abR() { return "AMD|Radeon"; }
        public static string abr() { return "Applying AMD driver settings…"; }
        public static string vZ() { return "EnableUlps"; }
        public static string abS() { return "\\UMD"; }
        public static string abs() { return "TFQ"; } // texture filtering quality "2" = performance
        public static string abT() { return "AMD Software opened."; }
        public static string abt() { return " AMD driver update(s). "; }
        public static string abU() { return "AMD driver settings optimised; AMD Software is open to check for a newer driver."; }
        public static string abu() { return "Opening the AMD driver download page…"; }
        public static string abV() { return "AMD driver download page opened."; }
        public static string abv() { return "AMD driver settings optimised; the driver download page is open in your browser."; }
        public static string abW() { return "Checking Windows Update for Intel graphics drivers…"; }
        public static string abw() { return "Intel.*(Graphics|Arc|Iris|UHD)"; }
        public static string abX() { return "Intel graphics tool opened."; }
        public static string abx() { return " Intel graphics driver update(s). "; }
        public static string abY() { return "Intel driver settings optimised; check for a newer driver in "; }
        public static string aby() { return "Intel driver settings optimised; the Intel driver assistant page is open in your browser."; }
        public static string abZ() { return "Opening the "; }
        public static string abz() { return " driver download page…"; }
        public static string aCA() { return "The "; }
        public static string aCa() { return " driver download page is open in your browser."; }
        // BoostController: background hogs (process names), known games (exe name -> game), protected processes, launch cleaner, game folders, log lines
        public static string Xa() { return "vivaldi"; }
        public static string Xb() { return "Slack"; }
        public static string XC() { return "Dropbox"; }
        public static string XD() { return "Zoom"; }
        public static string Xd() { return "GoogleDriveFS"; }
        public static string XE() { return "Creative Cloud"; }
        public static string Xe() { return "iCUE"; }
        public static string Xf() { return "RazerAppEngine"; }
        public static string Xh() { return "lghub"; }
        public static string XI() { return "ArmouryCrate"; }
        public static string Xi() { return "PhoneExperienceHost"; }
        public static string XJ() { return "FortniteClient-Win64-Shipping"; }
        public static string Xj() { return "VALORANT-Win64-Shipping"; }
        public static string XK() { return "RobloxPlayerBeta"; }
        public static string Xk() { return "Counter-Strike 2"; }
        public static string XL() { return "GenshinImpact"; }
        public static string Xl() { return "Genshin Impact"; }
        public static string XM() { return "SC2_x64"; }
        public static string Xm() { return "RocketLeague"; }
        public static string XN() { return "Wow"; }
        public static string Xn() { return "GTA5"; }
        public static string XO() { return "Grand Theft Auto V"; }
        public static string Xo() { return "GTA5_Enhanced"; }
        public static string XP() { return "PlayGTAV"; }
        public static string Xp() { return "Minecraft.Windows"; }
        public static string XQ() { return "Minecraft"; }
        public static string Xq() { return "Marvel-Win64-Shipping"; }
        public static string XR() { return "Marvel Rivals"; }
        public static string Xr() { return "project8"; }
        public static string XS() { return "Deadlock"; }
        public static string Xs() { return "RainbowSix"; }
        public static string XT() { return "Rainbow Six Siege"; }
        public static string Xt() { return "RainbowSix_Vulkan"; }
        public static string XU() { return "eldenring"; }
        public static string Xu() { return "Elden Ring"; }
        public static string XV() { return "Cyberpunk2077"; }
        public static string Xv() { return "Cyberpunk 2077"; }
        public static string XW() { return "r5apex"; }
        public static string Xw() { return "Apex Legends"; }
        public static string XX() { return "TslGame"; }
        public static string Xx() { return "PUBG: Battlegrounds"; }
        public static string XY() { return "destiny2"; }
        public static string Xy() { return "Destiny 2"; }
        public static string XZ() { return "BF2042"; }
        public static string Xz() { return "Battlefield 2042"; }
        public static string xA() { return "RustClient"; }
        public static string xa() { return "Rust"; }
        public static string xB() { return "dota2"; }
        public static string xb() { return "Dota 2"; }
        public static string xC() { return "FallGuys_client_game"; }
        public static string xc() { return "Fall Guys"; }
        public static string xD() { return "RDR2"; }
        public static string xd() { return "Red Dead Redemption 2"; }
        public static string xE() { return "cod"; }
        public static string xe() { return "Diablo III64"; }
        public static string xF() { return "HogwartsLegacy"; }
        public static string xf() { return "Hogwarts Legacy"; }
        public static string xG() { return "Terraria"; }
        public static string xg() { return "Palworld-Win64-Shipping"; }
        public static string xH() { return "Palworld"; }
        public static string xh() { return "Valheim"; }
        public static string xI() { return "Stardew Valley"; }
        public static string xi() { return "Among Us"; }
        public static string xJ() { return "Phasmophobia"; }
        public static string xj() { return "witcher3"; }
        public static string xK() { return "The Witcher 3"; }
        public static string xk() { return "bg3"; }
        public static string xL() { return "Baldur's Gate 3"; }
        public static string xl() { return "Hollow Knight"; }
        public static string xM() { return "HaloInfinite"; }
        public static string xm() { return "Halo Infinite"; }
        public static string xN() { return "MonsterHunterWorld"; }
        public static string xn() { return "Monster Hunter: World"; }
        public static string xO() { return "MonsterHunterRise"; }
        public static string xo() { return "Monster Hunter Rise"; }
        public static string xP() { return "ForzaHorizon5"; }
        public static string xp() { return "Forza Horizon 5"; }
        public static string xQ() { return "SonsOfTheForest"; }
        public static string xq() { return "Sons of the Forest"; }
        public static string xR() { return "DeadByDaylight-Win64-Shipping"; }
        public static string xr() { return "Dead by Daylight"; }
        public static string xS() { return "SeaOfThieves"; }
        public static string xs() { return "Sea of Thieves"; }
        public static string xT() { return "NMS"; }
        public static string xt() { return "No Man's Sky"; }
        public static string xU() { return "ArkAscended"; }
        public static string xu() { return "ARK: Survival Ascended"; }
        public static string xV() { return "Cuphead"; }
        public static string xv() { return "Cities2"; }
        public static string xW() { return "Cities: Skylines II"; }
        public static string xw() { return "eurotrucks2"; }
        public static string xX() { return "Euro Truck Simulator 2"; }
        public static string xx() { return "FC25"; }
        public static string xY() { return "EA SPORTS FC 25"; }
        public static string xy() { return "NBA2K25"; }
        public static string xZ() { return "NBA 2K25"; }
        public static string xz() { return "GoW"; }
        public static string YA() { return "God of War"; }
        public static string Ya() { return "ACValhalla"; }
        public static string YB() { return "Assassin's Creed Valhalla"; }
        public static string Yb() { return "ACMirage"; }
        public static string YC() { return "Assassin's Creed Mirage"; }
        public static string Yc() { return "HITMAN3"; }
        public static string YD() { return "Hitman: World of Assassination"; }
        public static string Yd() { return "Celeste"; }
        public static string YE() { return "Borderlands3"; }
        public static string Ye() { return "Borderlands 3"; }
        public static string YF() { return "Titanfall2"; }
        public static string Yf() { return "Titanfall 2"; }
        public static string YG() { return "DOOMEternalx64vk"; }
        public static string Yg() { return "DOOM Eternal"; }
        public static string YH() { return "ReadyOrNot-Win64-Shipping"; }
        public static string Yh() { return "Ready or Not"; }
        public static string YI() { return "EscapeFromTarkov"; }
        public static string Yi() { return "Escape from Tarkov"; }
        public static string YJ() { return "EscapeFromTarkov_BE"; }
        public static string Yj() { return "HuntGame"; }
        public static string YK() { return "Hunt: Showdown"; }
        public static string Yk() { return "Warframe.x64"; }
        public static string YL() { return "Warframe"; }
        public static string Yl() { return "Warframe"; }
        public static string YM() { return "Hearts of Iron IV"; }
        public static string Ym() { return "eu4"; }
        public static string YN() { return "Europa Universalis IV"; }
        public static string Yn() { return "ck3"; }
        public static string YO() { return "Crusader Kings III"; }
        public static string Yo() { return "stellaris"; }
        public static string YP() { return "Stellaris"; }
        public static string Yp() { return "Hades"; }
        public static string YQ() { return "Brawlhalla"; }
        public static string Yq() { return "CivilizationVI"; }
        public static string YR() { return "Sid Meier's Civilization VI"; }
        public static string Yr() { return "Unturned"; }
        public static string YS() { return "Raft"; }
        public static string Ys() { return "JediSurvivor"; }
        public static string YT() { return "Star Wars Jedi: Survivor"; }
        public static string Yt() { return "Polaris-Win64-Shipping"; }
        public static string YU() { return "Tekken 8"; }
        public static string Yu() { return "Subnautica"; }
        public static string YV() { return "StreetFighter6"; }
        public static string Yv() { return "Street Fighter 6"; }
        public static string YW() { return "MK12"; }
        public static string Yw() { return "Mortal Kombat 1"; }
        public static string YX() { return "Factorio"; }
        public static string Yx() { return "Teardown"; }
        public static string YY() { return "SkyrimSE"; }
        public static string Yy() { return "The Elder Scrolls V: Skyrim"; }
        public static string YZ() { return "Risk of Rain 2"; }
        public static string Yz() { return "PathOfExile_x64"; }
        public static string yA() { return "Path of Exile"; }
        public static string ya() { return "PathOfExile_x64Steam"; }
        public static string yB() { return "Fallout4"; }
        public static string yb() { return "Fallout 4"; }
        public static string yC() { return "HeroesOfTheStorm_x64"; }
        public static string yc() { return "Heroes of the Storm"; }
        public static string yD() { return "ffxiv_dx11"; }
        public static string yd() { return "Final Fantasy XIV"; }
        public static string yE() { return "Gw2-64"; }
        public static string ye() { return "Guild Wars 2"; }
        public static string yF() { return "Diablo IV"; }
        public static string yf() { return "LOSTARK"; }
        public static string yG() { return "Lost Ark"; }
        public static string yg() { return "BlackDesert64"; }
        public static string yH() { return "Black Desert"; }
        public static string yh() { return "Discovery"; }
        public static string yI() { return "The Finals"; }
        public static string yi() { return "NarakaBladepoint"; }
        public static string yJ() { return "Naraka: Bladepoint"; }
        public static string yj() { return "PortalWars-Win64-Shipping"; }
        public static string yK() { return "Splitgate"; }
        public static string yk() { return "InsurgencyClient-Win64-Shipping"; }
        public static string yL() { return "Insurgency: Sandstorm"; }
        public static string yl() { return "SquadGame"; }
        public static string yM() { return "Squad"; }
        public static string yR() { return "beservice"; }
        public static string yr() { return "vgc"; }
        public static string yS() { return "faceitclient"; }
        public static string ys() { return "csrss"; }
        public static string yT() { return "dwm"; }
        public static string yt() { return "audiodg"; }
        public static string yU() { return "lsass"; }
        public static string yu() { return "winlogon"; }
        public static string yV() { return "svchost"; }
        public static string wg() { return "GPU tuning applied for "; }
        public static string hm() { return "Benchmark"; }
        public static string wh() { return "GPU tuning reset to stock: no game or benchmark running"; }
        public static string wI() { return "steamworks shared"; }
        public static string wi() { return "launcher"; }
        public static string wJ() { return "_commonredist"; }
        public static string wj() { return "easyanticheat"; }
        public static string wk() { return "wallpaper_engine"; }
        public static string wL() { return "steamvr"; }
        public static string wl() { return "Game detected: "; }
        public static string wM() { return "Game closed, boost is idle"; }
        public static string wm() { return "Raised the priority of "; }
        public static string wN() { return " to "; }
        public static string wn() { return "Background limiter: lowered "; }
        public static string wO() { return " background processes"; }
        public static string wo() { return "Background limiter: restored "; }
        public static string wP() { return "Timer resolution locked at "; }
        public static string iI() { return "0.00"; }
        public static string Dh() { return " ms"; }
        public static string wp() { return "Timer resolution released ("; }
        public static string Dn() { return " ms)"; }
        public static string wq() { return "Automatic standby purge"; }
        public static string wQ() { return "Free RAM"; }
        public static string wR() { return ": freed "; }
        public static string wr() { return " MB of standby memory"; }
        public static string ws() { return "Zenith"; }
        public static string wT() { return "\" --minimized"; } // closes the quoted exe path of the Run value; an autostart opens in the tray (the window's hide switch, Strings.h())
        public static string wt() { return "Zenith starts with Windows"; }
        public static string wU() { return "Zenith no longer starts with Windows"; }
        public static string wu() { return "V-Cache CCD (CPU 0-"; }
        public static string wV() { return "P-cores (CPU 0-"; }
        public static string wv() { return "Pinned "; }
        public static string wW() { return ") to the "; }
        public static string ww() { return ", affinity mask 0x"; }
        public static string Ld() { return "."; }
        public static string wx() { return "Could not pin "; }
        public static string wY() { return " to its best cores: "; }
        public static string ym() { return "WhatsApp"; }
        public static string yN() { return "Telegram"; }
        public static string yn() { return "Skype"; }
        public static string yO() { return "EADesktop"; }
        public static string yo() { return "Overwolf"; }
        public static string yP() { return "Widgets"; }
        public static string yp() { return "SteelSeriesGG"; }
        public static string wy() { return "Launch cleaner closed "; }
        public static string wZ() { return " apps while the game runs"; }
        public static string wz() { return "Launch cleaner restarted "; }
        public static string XA() { return " apps after the game closed"; }
        public static string yv() { return "\\steamapps\\common\\"; }
        public static string yW() { return "\\epic games\\"; }
        public static string yw() { return "\\riot games\\"; }
        public static string yX() { return "\\ubisoft game launcher\\games\\"; }
        public static string yx() { return "\\ea games\\"; }
        public static string yY() { return "\\gog galaxy\\games\\"; }
        public static string yy() { return "\\xboxgames\\"; }
        public static string yZ() { return "\\games\\"; }
    }
}
