namespace Resources2
{
    // Values of game detection, session history, background services and the startup manager.
    public static partial class Strings
    {
        // Shared small pieces
        public static string aa() { return " / "; }
        public static string jC() { return "\r"; }
        public static string dV() { return "\n"; }
        public static string hS() { return "|"; }
        public static string jc() { return ","; }
        public static string et() { return "/"; }
        public static string Z() { return "0.0"; }
        public static string aB() { return "F0"; }
        public static string FF() { return "0.00"; }
        public static string Gj() { return "."; }
        public static string aAS() { return ": "; }
        public static string LB() { return "\\"; }
        public static string Lb() { return "\\\\"; }
        public static string LC() { return "\""; }
        public static string kN() { return "Name"; }
        public static string os() { return "DisplayName"; }

        // HistoryEntry: the finished game sessions
        public static string jb() { return "session_history.txt"; }
        public static string jD() { return "other"; }

        // ComponentStatus: a tweak row's status
        public static string Rp() { return "Available"; }
        public static string aG() { return "Optimized"; }
        public static string RQ() { return "N/A"; }

        // InstallLocator: custom games file and sources
        public static string oN() { return "custom_games.txt"; }
        public static string Pq() { return "Custom"; }
        public static string qz() { return "-Win64-Shipping.exe"; }
        public static string qw() { return "*.exe"; }
        public static string qZ() { return "RobloxPlayerBeta.exe"; }
        // folders skipped while looking for a game's main exe (qy only below the top level)
        public static string qX() { return "_commonredist"; }
        public static string qx() { return "redist"; }
        public static string qY() { return "directx"; }
        public static string qy() { return "engine"; }

        // Riot Games
        public static string on() { return "C:\\Riot Games"; }
        public static string oO() { return "Riot Games\\RiotClientInstalls.json"; }
        public static string oo() { return "\"rc_default\"\\s*:\\s*\"([^\"]+?)/Riot Client/"; }
        public static string oP() { return "VALORANT"; }
        public static string op() { return "VALORANT\\live\\VALORANT.exe"; }
        public static string oQ() { return "Riot Games"; }
        public static string oq() { return "League of Legends"; }
        public static string oR() { return "C:\\Riot Games\\League of Legends\\Game\\League of Legends.exe"; }

        // Epic Games manifests
        public static string @or() { return "Epic\\EpicGamesLauncher\\Data\\Manifests"; }
        public static string oS() { return "*.item"; }
        public static string oT() { return "InstallLocation"; }
        public static string ot() { return "LaunchExecutable"; }
        public static string oU() { return "\"AppCategories\"\\s*:\\s*\\[[^\\]]*\"games\""; }
        public static string ou() { return "®"; }
        public static string oV() { return "™"; }
        public static string BO() { return "Fortnite"; }
        public static string ov() { return "FortniteGame\\Binaries\\Win64\\FortniteClient-Win64-Shipping.exe"; }
        public static string oW() { return "Epic Games"; }
        public static string ow() { return "Rocket League"; }
        public static string oX() { return "Binaries\\Win64\\RocketLeague.exe"; }
        public static string qW() { return "\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\""; }

        // Steam libraries
        public static string ox() { return "HKCU\\Software\\Valve\\Steam"; }
        public static string oY() { return "SteamPath"; }
        public static string oy() { return "Steam"; }
        public static string oZ() { return "steamapps\\libraryfolders.vdf"; }
        public static string oz() { return "\"path\"\\s+\"([^\"]+)\""; }
        public static string PA() { return "steamapps"; }
        public static string Pa() { return "appmanifest_*.acf"; }
        public static string PB() { return "\"name\"\\s+\"([^\"]+)\""; }
        public static string Pb() { return "\"installdir\"\\s+\"([^\"]+)\""; }
        public static string PC() { return "common"; }

        // Roblox keeps each version in its own folder
        public static string Pc() { return "Roblox\\Versions"; }
        public static string PD() { return "Roblox"; }

        // Battle.net games in Program Files
        public static string Pd() { return "Call of Duty"; }
        public static string PE() { return "Call of Duty\\_retail_\\cod.exe"; }
        public static string Pe() { return "Overwatch"; }
        public static string PF() { return "Overwatch\\_retail_\\Overwatch.exe"; }
        public static string Pf() { return "World of Warcraft"; }
        public static string PG() { return "World of Warcraft\\_retail_\\Wow.exe"; }
        public static string Pg() { return "StarCraft II"; }
        public static string PH() { return "StarCraft II\\StarCraft II.exe"; }
        public static string Ph() { return "Diablo III"; }
        public static string PI() { return "Diablo III\\x64\\Diablo III64.exe"; }
        public static string Pi() { return "Hearthstone"; }
        public static string PJ() { return "Hearthstone\\Hearthstone.exe"; }
        public static string Pj() { return "Battle.net"; }

        // Game folders at the root of the drives
        public static string PK() { return "C:\\"; }
        public static string Pk() { return "D:\\"; }
        public static string PL() { return "E:\\"; }
        public static string Pl() { return "F:\\"; }
        public static string PM() { return "Games"; }
        public static string Pm() { return "Games folder"; }
        public static string PN() { return "XboxGames"; }
        public static string PO() { return "Program Files\\ModifiableWindowsApps"; }
        public static string Pn() { return "Xbox"; }
        public static string Po() { return "Program Files\\EA Games"; }
        public static string PP() { return "EA app"; }
        public static string Pp() { return "Program Files (x86)\\Ubisoft\\Ubisoft Game Launcher\\games"; }
        public static string PQ() { return "Ubisoft Connect"; }

        // Parts of exe names that are not the game itself
        public static string RA() { return "unins"; }
        public static string Ra() { return "crash"; }
        public static string en() { return "setup"; }
        public static string RB() { return "launcher"; }
        public static string Rb() { return "update"; }
        public static string RC() { return "install"; }
        public static string Rc() { return "helper"; }
        public static string RD() { return "report"; }
        public static string Rd() { return "overlay"; }
        public static string RE() { return "service"; }
        public static string Re() { return "config"; }
        public static string RF() { return "settings"; }
        public static string Rf() { return "benchmark"; }
        public static string RG() { return "editor"; }
        public static string Rg() { return "anticheat"; }
        public static string RH() { return "battleye"; }
        public static string Rh() { return "server"; }
        public static string RI() { return "uploader"; }
        public static string Ri() { return "prereq"; }
        public static string RJ() { return "dotnet"; }

        // Library folders and names that are tools, not games
        public static string Rj() { return "Steamworks"; }
        public static string RK() { return "Steam Linux Runtime"; }
        public static string Rk() { return "Proton"; }
        public static string RL() { return "DirectX"; }
        public static string Rl() { return "SteamVR"; }
        public static string RM() { return "Wallpaper Engine"; }
        public static string Rm() { return "Soundpad"; }
        public static string RN() { return "Lossless Scaling"; }
        public static string Rn() { return "Spacewar"; }
        public static string RO() { return "Launcher"; }
        public static string Ro() { return "Steamworks Common Redistributables"; }
        public static string RP() { return "OBS Studio"; }

        // Process names that are never a game (lower case)
        public static string PR() { return "steam"; }
        public static string Pr() { return "steamwebhelper"; }
        public static string PS() { return "taskmgr"; }
        public static string Ps() { return "searchhost"; }
        public static string PT() { return "shellexperiencehost"; }
        public static string Pt() { return "applicationframehost"; }
        public static string PU() { return "epicgameslauncher"; }
        public static string Pu() { return "eadesktop"; }
        public static string PV() { return "upc"; }
        public static string Pv() { return "riotclientservices"; }
        public static string PW() { return "obs64"; }
        public static string Pw() { return "nvidia overlay"; }
        public static string PX() { return "startmenuexperiencehost"; }
        public static string Px() { return "spotify"; }
        public static string PY() { return "chrome"; }
        public static string Py() { return "msedge"; }
        public static string Pz() { return "firefox"; }
        public static string PZ() { return "opera"; }
        public static string pA() { return "textinputhost"; }
        public static string pa() { return "zenith"; }

        // Game kinds (GetProductCategory): keywords, then the kind
        public static string pb() { return "fortnite"; }
        public static string pC() { return "apex"; }
        public static string pc() { return "pubg"; }
        public static string pD() { return "warzone"; }
        public static string pd() { return "battlegrounds"; }
        public static string pE() { return "naraka"; }
        public static string pe() { return "battle-royale"; }
        public static string pF() { return "valorant"; }
        public static string pf() { return "counter-strike"; }
        public static string pG() { return "cs2"; }
        public static string pg() { return "csgo"; }
        public static string pH() { return "overwatch"; }
        public static string ph() { return "rainbow six"; }
        public static string pI() { return "r6"; }
        public static string pi() { return "siege"; }
        public static string pJ() { return "call of duty"; }
        public static string pj() { return "modern warfare"; }
        public static string pK() { return "battlefield"; }
        public static string pk() { return "halo"; }
        public static string pL() { return "destiny"; }
        public static string pl() { return "the finals"; }
        public static string pM() { return "escape from tarkov"; }
        public static string pm() { return "tarkov"; }
        public static string pN() { return "team fortress"; }
        public static string pn() { return "tf2"; }
        public static string pO() { return "doom"; }
        public static string po() { return "quake"; }
        public static string pP() { return "titanfall"; }
        public static string pp() { return "marvel rivals"; }
        public static string pQ() { return "ready or not"; }
        public static string pq() { return "insurgency"; }
        public static string pR() { return "shooter"; }
        public static string pr() { return "riot"; }
        public static string pS() { return "league of legends"; }
        public static string ps() { return "dota"; }
        public static string pT() { return "smite"; }
        public static string pt() { return "heroes of the storm"; }
        public static string pU() { return "deadlock"; }
        public static string pu() { return "predecessor"; }
        public static string pV() { return "pokemon unite"; }
        public static string pv() { return "mobile legends"; }
        public static string pW() { return "honor of kings"; }
        public static string pw() { return "moba"; }
        public static string pX() { return "world of warcraft"; }
        public static string px() { return "wow"; }
        public static string pY() { return "final fantasy"; }
        public static string py() { return "ffxiv"; }
        public static string pZ() { return "guild wars"; }
        public static string pz() { return "elder scrolls online"; }
        public static string QA() { return "maplestory"; }
        public static string Qa() { return "lost ark"; }
        public static string QB() { return "black desert"; }
        public static string Qb() { return "new world"; }
        public static string QC() { return "runescape"; }
        public static string Qc() { return "throne and liberty"; }
        public static string QD() { return "albion"; }
        public static string Qd() { return "path of exile"; }
        public static string QE() { return "diablo"; }
        public static string Qe() { return "warframe"; }
        public static string QF() { return "mmo"; }
        public static string Qf() { return "civilization"; }
        public static string QG() { return "age of empires"; }
        public static string Qg() { return "starcraft"; }
        public static string QH() { return "hearts of iron"; }
        public static string Qh() { return "hoi4"; }
        public static string QI() { return "total war"; }
        public static string Qi() { return "stellaris"; }
        public static string QJ() { return "europa universalis"; }
        public static string Qj() { return "crusader kings"; }
        public static string QK() { return "company of heroes"; }
        public static string Qk() { return "xcom"; }
        public static string QL() { return "anno 1800"; }
        public static string Ql() { return "cities skylines"; }
        public static string QM() { return "command & conquer"; }
        public static string Qm() { return "warhammer"; }
        public static string QN() { return "frostpunk"; }
        public static string Qn() { return "homeworld"; }
        public static string QO() { return "manor lords"; }
        public static string Qo() { return "rimworld"; }
        public static string QP() { return "factorio"; }
        public static string Qp() { return "northgard"; }
        public static string QQ() { return "they are billions"; }
        public static string Qq() { return "strategy"; }
        public static string QR() { return "forza"; }
        public static string Qr() { return "gran turismo"; }
        public static string QS() { return "need for speed"; }
        public static string Qs() { return "assetto corsa"; }
        public static string QT() { return "iracing"; }
        public static string Qt() { return "euro truck"; }
        public static string QU() { return "project cars"; }
        public static string Qu() { return "rocket league"; }
        public static string QV() { return "dirt rally"; }
        public static string Qv() { return "wrc"; }
        public static string QW() { return "the crew"; }
        public static string Qw() { return "trackmania"; }
        public static string QX() { return "beamng"; }
        public static string Qx() { return "racing"; }
        public static string QY() { return "grand theft auto"; }
        public static string Qy() { return "gta"; }
        public static string QZ() { return "red dead"; }
        public static string Qz() { return "cyberpunk"; }
        public static string qA() { return "elden ring"; }
        public static string qa() { return "dark souls"; }
        public static string qB() { return "sekiro"; }
        public static string qb() { return "witcher"; }
        public static string qC() { return "skyrim"; }
        public static string qc() { return "fallout"; }
        public static string qD() { return "starfield"; }
        public static string qd() { return "baldur"; }
        public static string qE() { return "hogwarts"; }
        public static string qe() { return "god of war"; }
        public static string qF() { return "spider-man"; }
        public static string qf() { return "assassin"; }
        public static string qG() { return "far cry"; }
        public static string qg() { return "monster hunter"; }
        public static string qH() { return "resident evil"; }
        public static string qh() { return "horizon"; }
        public static string qI() { return "ghost of tsushima"; }
        public static string qi() { return "the last of us"; }
        public static string qJ() { return "black myth"; }
        public static string qj() { return "stalker"; }
        public static string qK() { return "hades"; }
        public static string qk() { return "armored core"; }
        public static string qL() { return "mass effect"; }
        public static string ql() { return "dragon age"; }
        public static string qM() { return "action-rpg"; }
        public static string qm() { return "minecraft"; }
        public static string qN() { return "roblox"; }
        public static string qn() { return "terraria"; }
        public static string qO() { return "stardew"; }
        public static string qo() { return "among us"; }
        public static string qP() { return "fall guys"; }
        public static string qp() { return "stumble guys"; }
        public static string qQ() { return "geometry dash"; }
        public static string qq() { return "osu!"; }
        public static string qR() { return "beat saber"; }
        public static string qr() { return "hollow knight"; }
        public static string qS() { return "celeste"; }
        public static string qs() { return "cuphead"; }
        public static string qT() { return "vampire survivors"; }
        public static string qt() { return "balatro"; }
        public static string qU() { return "lethal company"; }
        public static string qu() { return "phasmophobia"; }
        public static string qV() { return "brawlhalla"; }
        public static string qv() { return "casual"; }

        // ServiceManager: the services it sets to Disabled (name, display name, description)
        public static string aAs() { return "HKLM\\SYSTEM\\CurrentControlSet\\Services\\"; }
        public static string vs() { return "Start"; }
        public static string mG() { return "reg|"; }  // a hand-written RegistryHelper backup record: reg|<key>|Start = DWord|<old>
        public static string aiE() { return "|Start"; }
        public static string aie() { return "DWord|"; }
        public static string uR() { return "sc.exe"; }
        public static string aAU() { return "config \""; }
        public static string aiF() { return "\" start= disabled"; }
        public static string aiG() { return "Background services lowered: "; }
        public static string aig() { return " services disabled, "; }
        public static string aiH() { return " processes stopped"; }
        public static string aih() { return "DiagTrack"; }
        public static string aiI() { return "Connected User Experiences and Telemetry"; }
        public static string aii() { return "Sends usage and diagnostic data to Microsoft in the background."; }
        public static string aiJ() { return "dmwappushservice"; }
        public static string aij() { return "Device Management WAP Push"; }
        public static string aiK() { return "Routes push messages that feed the telemetry service."; }
        public static string aik() { return "diagnosticshub.standardcollector.service"; }
        public static string aiL() { return "Diagnostics Hub Standard Collector"; }
        public static string ail() { return "Collects diagnostic traces; only developers need it."; }
        public static string aiM() { return "WerSvc"; }
        public static string aim() { return "Windows Error Reporting"; }
        public static string aiN() { return "Uploads crash reports after a program fails."; }
        public static string ain() { return "wercplsupport"; }
        public static string aiO() { return "Problem Reports Control Panel Support"; }
        public static string aio() { return "Shows and manages the problem reports list."; }
        public static string aiP() { return "PcaSvc"; }
        public static string aip() { return "Program Compatibility Assistant"; }
        public static string aiQ() { return "Watches programs you run for known compatibility problems."; }
        public static string aiq() { return "DPS"; }
        public static string aiR() { return "Diagnostic Policy Service"; }
        public static string air() { return "Runs problem detection and troubleshooting in the background."; }
        public static string aiS() { return "WdiServiceHost"; }
        public static string ais() { return "Diagnostic Service Host"; }
        public static string aiT() { return "Hosts diagnostics run by the Diagnostic Policy Service."; }
        public static string ait() { return "WdiSystemHost"; }
        public static string aiU() { return "Diagnostic System Host"; }
        public static string aiu() { return "Hosts system-level diagnostics."; }
        public static string aiV() { return "diagsvc"; }
        public static string aiv() { return "Diagnostic Execution Service"; }
        public static string aiW() { return "Runs diagnostic actions for troubleshooting support."; }
        public static string aiw() { return "TrkWks"; }
        public static string aiX() { return "Distributed Link Tracking Client"; }
        public static string aix() { return "Keeps shortcuts to files on network drives up to date."; }
        public static string aiY() { return "SysMain"; }
        public static string aiy() { return "SysMain (Superfetch)"; }
        public static string aiZ() { return "Preloads apps into memory; causes disk and memory activity while gaming."; }
        public static string aiz() { return "WSearch"; }
        public static string aJA() { return "Windows Search"; }
        public static string aJa() { return "Indexes files in the background for the search box."; }
        public static string aJB() { return "MapsBroker"; }
        public static string aJb() { return "Downloaded Maps Manager"; }
        public static string aJC() { return "Updates offline maps in the background."; }
        public static string aJc() { return "lfsvc"; }
        public static string aJD() { return "Geolocation Service"; }
        public static string aJd() { return "Tracks the PC's location for apps."; }
        public static string aJE() { return "RetailDemo"; }
        public static string aJe() { return "Retail Demo Service"; }
        public static string aJF() { return "Store demo mode; never needed at home."; }
        public static string aJf() { return "Fax"; }
        public static string aJG() { return "Fax Service"; }
        public static string aJg() { return "Sends and receives faxes."; }
        public static string aJH() { return "WpcMonSvc"; }
        public static string aJh() { return "Parental Controls"; }
        public static string aJI() { return "Enforces family safety limits; not needed without a child account."; }
        public static string aJi() { return "PhoneSvc"; }
        public static string aeD() { return "Phone Service"; }
        public static string aJJ() { return "Manages the telephony state of the device."; }
        public static string aJj() { return "RemoteRegistry"; }
        public static string aJK() { return "Remote Registry"; }
        public static string aJk() { return "Lets remote users change the registry; a security risk at home."; }
        public static string aJL() { return "WMPNetworkSvc"; }
        public static string aJl() { return "Windows Media Player Network Sharing"; }
        public static string aJM() { return "Shares your media library with other devices."; }
        public static string aJm() { return "wisvc"; }
        public static string aJN() { return "Windows Insider Service"; }
        public static string aJn() { return "Only needed for Windows Insider preview builds."; }
        public static string aJO() { return "SEMgrSvc"; }
        public static string aJo() { return "Payments and NFC/SE Manager"; }
        public static string aJP() { return "Handles NFC payments; desktops have no NFC."; }
        public static string aJp() { return "icssvc"; }
        public static string aJQ() { return "Windows Mobile Hotspot Service"; }
        public static string aJq() { return "Shares the PC's connection as a hotspot."; }
        public static string aJR() { return "WalletService"; }
        public static string aJr() { return "Wallet Service"; }
        public static string aJS() { return "Hosts objects used by wallet apps."; }
        public static string aJs() { return "AJRouter"; }
        public static string aJT() { return "AllJoyn Router Service"; }
        public static string aJt() { return "Routes messages for AllJoyn smart-home devices."; }
        public static string aJU() { return "ALG"; }
        public static string aJu() { return "Application Layer Gateway Service"; }
        public static string aJV() { return "Plug-in support for the old Internet Connection Sharing."; }
        public static string aJv() { return "lltdsvc"; }
        public static string aJW() { return "Link-Layer Topology Discovery Mapper"; }
        public static string aJw() { return "Draws the network map; rarely used."; }
        public static string aJX() { return "NetTcpPortSharing"; }
        public static string aJx() { return "Net.Tcp Port Sharing Service"; }
        public static string aJY() { return "Shares TCP ports for WCF server apps."; }
        public static string aJy() { return "SharedAccess"; }
        public static string aJZ() { return "Internet Connection Sharing (ICS)"; }
        public static string aJz() { return "Shares this PC's internet connection with other devices."; }
        public static string ajA() { return "Wecsvc"; }
        public static string aja() { return "Windows Event Collector"; }
        public static string ajB() { return "Collects events from remote computers."; }
        public static string ajb() { return "SensorDataService"; }
        public static string ajC() { return "Sensor Data Service"; }
        public static string ajc() { return "Delivers data from sensors; desktops have none."; }
        public static string ajD() { return "SensrSvc"; }
        public static string ajd() { return "Sensor Monitoring Service"; }
        public static string ajE() { return "Adjusts the screen from light sensors."; }
        public static string aje() { return "SensorService"; }
        public static string ajF() { return "Sensor Service"; }
        public static string ajf() { return "Manages sensors such as orientation and light."; }
        public static string ajG() { return "uhssvc"; }
        public static string ajg() { return "Microsoft Update Health Service"; }
        public static string ajH() { return "Checks and repairs the Windows Update components."; }
        public static string ajh() { return "PerfHost"; }
        public static string ajI() { return "Performance Counter DLL Host"; }
        public static string aji() { return "Lets remote users query performance counters."; }
        public static string ajJ() { return "NvTelemetryContainer"; }
        public static string ajj() { return "NVIDIA Telemetry Container"; }
        public static string ajK() { return "Sends NVIDIA usage data; the driver works without it."; }
        public static string zn() { return "edgeupdate"; }
        public static string Zr() { return "Microsoft Edge Update"; }
        public static string ajk() { return "Checks for Edge updates in the background; Edge still updates when opened."; }
        public static string ajL() { return "edgeupdatem"; }
        public static string ajl() { return "Microsoft Edge Update (on demand)"; }
        public static string ajM() { return "Second Edge update service, started on demand."; }
        public static string ajm() { return "gupdate"; }
        public static string ajN() { return "Google Update"; }
        public static string ajn() { return "Checks for Google updates in the background."; }
        public static string ajO() { return "gupdatem"; }
        public static string ajo() { return "Google Update (on demand)"; }
        public static string ajP() { return "Second Google update service, started on demand."; }
        public static string ajp() { return "MozillaMaintenance"; }
        public static string ajQ() { return "Mozilla Maintenance Service"; }
        public static string ajq() { return "Installs Firefox updates in the background."; }
        public static string ajR() { return "AdobeARMservice"; }
        public static string ajr() { return "Adobe Acrobat Update Service"; }
        public static string ajS() { return "Keeps Adobe Reader up to date in the background."; }
        public static string ajs() { return "MessagingService"; }
        public static string ajT() { return "Messaging Service"; }
        public static string ajt() { return "Syncs text messages for Phone Link."; }
        public static string ajU() { return "TroubleshootingSvc"; }
        public static string aju() { return "Recommended Troubleshooting Service"; }
        public static string ajV() { return "Runs recommended troubleshooters automatically."; }

        // ServiceManager: helper processes it stops (RuntimeBroker is listed but always spared)
        public static string ajv() { return "CompatTelRunner"; }
        public static string XF() { return "OneDrive"; }
        public static string aGS() { return "YourPhone"; }
        public static string aGs() { return "PhoneExperienceHost"; }
        public static string ajW() { return "GameBarPresenceWriter"; }
        public static string aGt() { return "Widgets"; }
        public static string aGT() { return "WidgetService"; }
        public static string ajw() { return "SkypeApp"; }
        public static string ajX() { return "SkypeBackgroundHost"; }
        public static string ajx() { return "Cortana"; }
        public static string aif() { return "RuntimeBroker"; }
        public static string XG() { return "Teams"; }
        public static string Xg() { return "ms-teams"; }
        public static string XH() { return "MicrosoftEdgeUpdate"; }
        public static string aGV() { return "GoogleUpdate"; }
        public static string aGv() { return "jusched"; }
        public static string ajY() { return "AdobeARM"; }
        public static string ajy() { return "SearchApp"; }
        public static string ajZ() { return "NVIDIA Share"; }
        public static string ajz() { return "EpicWebHelper"; }
        public static string aKA() { return "OfficeC2RClient"; }
        public static string aKa() { return "YourPhoneServer"; }

        // StartupScanner: Run keys (key, StartupApproved key, source label)
        public static string wS() { return "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Run"; }
        public static string aaK() { return "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\StartupApproved\\Run"; }
        public static string aak() { return "Registry (this user)"; }
        public static string aaL() { return "HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run"; }
        public static string aal() { return "HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\StartupApproved\\Run"; }
        public static string aaM() { return "Registry (all users)"; }
        public static string aam() { return "HKLM\\SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Run"; }
        public static string aaN() { return "HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\StartupApproved\\Run32"; }
        public static string aan() { return "Registry (all users, 32-bit)"; }
        public static string aaO() { return "HKCU\\Software\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Run"; }
        public static string aao() { return "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\StartupApproved\\Run32"; }
        public static string aaP() { return "Registry (this user, 32-bit)"; }
        // services that are never listed: security, anti-cheat, GPU and audio drivers
        public static string aap() { return "^(WinDefend|WdNisSvc|Sense|SecurityHealthService|wscsvc|EasyAntiCheat(_EOS)?|BEService|FACEITService|NVDisplay\\.ContainerLocalSystem|AMD External Events Utility|RtkAudioUniversalService|Audiosrv|AudioEndpointBuilder)$"; }
        // keys that keep an item from being listed twice
        public static string yz() { return "run|"; }
        public static string Ze() { return "folder|"; }
        public static string Zh() { return "appx|"; }
        public static string Zj() { return "task|"; }
        public static string Zx() { return "svc|"; }
        // Zenith itself and parts of Windows never shown
        public static string ZC() { return "securityhealthsystray.exe"; }
        public static string Zc() { return "ctfmon.exe"; }
        public static string ZD() { return "userinit.exe"; }
        public static string Zd() { return "sihost.exe"; }

        // Startup folders
        public static string ZA() { return "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\StartupApproved\\StartupFolder"; }
        public static string Za() { return "Startup folder (this user)"; }
        public static string ZB() { return "HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\StartupApproved\\StartupFolder"; }
        public static string Zb() { return "Startup folder (all users)"; }
        public static string ZE() { return "desktop.ini"; }

        // Store apps' startup tasks
        public static string ZF() { return "Software\\Classes\\Local Settings\\Software\\Microsoft\\Windows\\CurrentVersion\\AppModel\\SystemAppData"; }
        public static string ZH() { return "HKCU\\Software\\Classes\\Local Settings\\Software\\Microsoft\\Windows\\CurrentVersion\\AppModel\\SystemAppData\\"; }
        public static string Zf() { return "State"; }
        public static string ZG() { return "Microsoft."; }
        public static string Zg() { return "^Microsoft\\.(YourPhone|SkypeApp|Todos|GamingApp|XboxApp|OutlookForWindows|549981C3F5F10)$"; }
        public static string ZI() { return " (Store)"; }
        public static string Zi() { return "Store app"; }

        // Scheduled tasks that start at logon or boot, outside \Microsoft\: "State|\Path\Name|command"
        public static string ZJ() { return "powershell.exe -NoProfile -NonInteractive -ExecutionPolicy Bypass -Command \"Get-ScheduledTask | Where-Object { $_.TaskPath -notlike '\\Microsoft\\*' -and ($_.Triggers | Where-Object { $_.CimClass.CimClassName -match 'Logon|Boot' }) } | ForEach-Object { '{0}|{1}{2}|{3} {4}' -f $_.State, $_.TaskPath, $_.TaskName, $_.Actions[0].Execute, $_.Actions[0].Arguments }\""; }
        public static string ZK() { return "Disabled"; }
        public static string uf() { return "Enabled"; }
        public static string Zk() { return "Scheduled task"; }
        // task names shown by what they are
        public static string ZL() { return "nvidia"; }
        public static string Zl() { return "NVIDIA"; }
        public static string ZM() { return "StartCN"; }
        public static string Zm() { return "AMD Software"; }
        public static string ZN() { return "StartDVR"; }
        public static string Zn() { return "AMD ReLive recording"; }
        public static string ZO() { return "StartAUEP"; }
        public static string Zo() { return "AMD User Experience Program"; }
        public static string ZP() { return "AMDLinkUpdate"; }
        public static string Zp() { return "AMD Link update"; }
        public static string ZQ() { return "googleupdate"; }
        public static string Zq() { return "Google Update task"; }
        public static string ZR() { return "microsoftedgeupdate"; }
        public static string ZS() { return "onedrive"; }
        public static string Zs() { return "skydrive"; }
        public static string ZT() { return "Microsoft OneDrive"; }
        // GUIDs and user SIDs at the end of task names
        public static string Zt() { return "\\{?[0-9A-Fa-f]{8}(-[0-9A-Fa-f]{4}){3}-[0-9A-Fa-f]{12}\\}?|S-1-5-21(-\\d+)+"; }

        // Services that start automatically (WMI)
        public static string ZU() { return "startup|svc|"; }  // 12 characters: the service name follows
        public static string Zu() { return "SELECT Name, DisplayName, StartMode, PathName FROM Win32_Service"; }
        public static string ZV() { return "StartMode"; }
        public static string Zv() { return "PathName"; }
        public static string ZW() { return "Auto"; }
        public static string Zw() { return "^\"?[A-Za-z]:\\\\"; }
        public static string ZX() { return "\\\\Windows\\\\|\\\\Windows Defender\\\\|\\\\Windows Defender Advanced Threat Protection\\\\"; }
        public static string ZY() { return "Service"; }
        public static string Zy() { return "vgc"; }
        public static string ZZ() { return "Riot Vanguard"; }
        public static string Zz() { return "Steam Client Service"; }
        public static string zA() { return "Steam Client"; }
        public static string za() { return "ClickToRunSvc"; }
        public static string zB() { return "Microsoft Office Click-to-Run"; }
        public static string zb() { return "\\s*\\([^)]*\\)\\s*$|\\s+Service$"; }

        // Startup item kinds: keywords, kind, advice
        public static string zC() { return "defender"; }
        public static string yq() { return "ctfmon"; }
        public static string zc() { return "realtek"; }
        public static string zD() { return "synaptics"; }
        public static string zd() { return "Security & drivers"; }
        public static string zE() { return "Needed by Windows security, anti-cheat or your hardware. Keep it enabled."; }
        public static string ze() { return "Cloud sync"; }
        public static string zF() { return "Syncs OneDrive files in the background. Disable it if you don't need files synced all the time."; }
        public static string zf() { return "geforce"; }
        public static string zG() { return "radeon"; }
        public static string zg() { return "amd software"; }
        public static string zH() { return "intel graphics"; }
        public static string zh() { return "Graphics software"; }
        public static string zI() { return "Overlay and updater of the graphics driver. The driver keeps working without it."; }
        public static string zi() { return "discord"; }
        public static string zJ() { return "teams"; }
        public static string zj() { return "skype"; }
        public static string Hv() { return "Chat"; }
        public static string zK() { return "Chat apps don't need to open at sign-in. Safe to disable: start it when you need it."; }
        public static string zk() { return "icue"; }
        public static string zL() { return "razer"; }
        public static string zl() { return "lghub"; }
        public static string zM() { return "armoury"; }
        public static string zm() { return "steelseries"; }
        public static string Hw() { return "Peripheral software"; }
        public static string zN() { return "Only needed for RGB lighting and macros. Mouse and keyboard work without it."; }
        public static string zO() { return "updater"; }
        public static string zo() { return "adobe"; }
        public static string zP() { return "arm"; }
        public static string HX() { return "Updater"; }
        public static string zp() { return "Checks for updates in the background. Safe to disable: the app still updates when you open it."; }
        public static string zQ() { return "battle.net"; }
        public static string zq() { return "origin"; }
        public static string zR() { return "ubisoft"; }
        public static string zr() { return "galaxyclient"; }
        public static string HW() { return "Game launcher"; }
        public static string zS() { return "Launchers only need to run when you play. Safe to disable."; }
        public static string zs() { return "itunes"; }
        public static string zT() { return "App"; }
        public static string zt() { return "Starts with Windows only for convenience. Safe to disable."; }
        public static string zU() { return "dropbox"; }
        public static string zu() { return "googledrive"; }
        public static string zV() { return "icloud"; }
        public static string zv() { return "megasync"; }
        public static string zW() { return "Cloud storage"; }
        public static string zw() { return "Syncs files in the background. Disable it if you can sync by hand."; }
        public static string zX() { return "obs"; }
        public static string zx() { return "medal"; }
        public static string zY() { return "overwolf"; }
        public static string zy() { return "outplayed"; }
        public static string zZ() { return "streamlabs"; }
        public static string zz() { return "xsplit"; }
        public static string aAA() { return "nvidia share"; }
        public static string aAa() { return "Recording & overlay"; }
        public static string aAB() { return "Records or overlays your games and costs FPS. Start it only when you record."; }
        public static string aAb() { return "afterburner"; }
        public static string aAC() { return "rivatuner"; }
        public static string wK() { return "hwinfo"; }
        public static string aAc() { return "Monitoring tool"; }
        public static string aAD() { return "Shows sensors or an FPS overlay. Keep it if you rely on its fan curve; otherwise safe to disable."; }
        public static string aAd() { return "Other"; }
        public static string aAF() { return "A third-party service that starts with Windows. Set it to manual if you don't need it running all the time."; }
        public static string aAe() { return "Runs at sign-in. Disable it if you don't know what it is for."; }
        public static string aAE() { return "Starts with Windows. Disable it if you don't need it right after sign-in."; }

        // Enabling and disabling items
        public static string aAf() { return " startup item: "; }
        public static string aAG() { return "Windows did not accept the change for "; }
        public static string aAg() { return "Could not change"; }
        public static string aAH() { return " startup task of "; }
        public static string aAI() { return "Enable-ScheduledTask"; }
        public static string aAh() { return "Disable-ScheduledTask"; }
        public static string aAi() { return "startup|task|"; }  // 13 characters: the task path follows
        public static string aAJ() { return "powershell.exe -NoProfile -ExecutionPolicy Bypass -Command \""; }
        public static string aAj() { return " -TaskPath '"; }
        public static string aAK() { return "' -TaskName '"; }
        public static string aAk() { return "' -ErrorAction Stop | Out-Null; (Get-ScheduledTask -TaskPath '"; }
        public static string aAL() { return "').State\""; }
        public static string aAM() { return "Ready"; }
        public static string aAm() { return "Running"; }
        public static string aAl() { return "DISABLED"; }
        public static string aAN() { return "schtasks.exe"; }
        public static string aAn() { return "/Change /TN \""; }
        public static string aAO() { return "\" "; }
        public static string aAP() { return "/ENABLE"; }
        public static string aAo() { return "/DISABLE"; }
        public static string aAp() { return "SUCCESS"; }
        public static string aAQ() { return " scheduled task: "; }
        public static string aAq() { return "Could not change the task "; }
        public static string aAR() { return ". Run Zenith as administrator and try again."; }
        public static string aAr() { return "Task change failed for "; }
        public static string aAt() { return "auto"; }
        public static string aAT() { return "demand"; }
        public static string aAu() { return "\" start= "; }
        public static string WT() { return "2"; }  // saved when a service had no Start value: it was automatic
        public static string aAZ() { return "4"; }
        public static string aAz() { return "disabled"; }
        public static string aAv() { return "Service set to automatic: "; }
        public static string aAV() { return "Service set to manual: "; }
        public static string aAW() { return "Riot Vanguard protects its own service: change it from the Vanguard tray icon or uninstall Valorant."; }
        public static string aAw() { return " could not be changed. Run Zenith as administrator and try again."; }
        public static string aAX() { return "Could not change the start type of service "; }
        public static string aAx() { return "powershell.exe -NoProfile -NonInteractive -ExecutionPolicy Bypass -Command \"Enable-ScheduledTask -TaskPath '"; }
        public static string aAY() { return "' | Out-Null\""; }
        public static string aAy() { return "\" /ENABLE"; }

        // Junk files
        public static string aaA() { return "Temporary files"; }
        public static string aaa() { return "temporary files of Windows and apps"; }
        public static string aaB() { return "Windows"; }
        public static string aab() { return "C:\\Windows\\Temp"; }
        public static string aaC() { return "Shader and crash caches"; }
        public static string aac() { return "shader caches, crash dumps and error reports"; }
        public static string aaD() { return "Graphics"; }
        public static string aad() { return "D3DSCache"; }
        public static string aaE() { return "NVIDIA\\DXCache"; }
        public static string aae() { return "NVIDIA\\GLCache"; }
        public static string aaF() { return "AMD\\DxCache"; }
        public static string aaf() { return "AMD\\GLCache"; }
        public static string aaG() { return "CrashDumps"; }
        public static string aag() { return "AppData\\LocalLow\\NVIDIA\\PerDriverVersion\\DXCache"; }
        public static string aaH() { return "Microsoft\\Windows\\WER\\ReportArchive"; }
        public static string aah() { return "Cleaned "; }
        public static string aaI() { return ": freed "; }
        public static string Fk() { return " GB"; }
        public static string aai() { return " MB"; }
        public static string aaJ() { return " KB"; }
        public static string aaj() { return " B"; }
    }
}
