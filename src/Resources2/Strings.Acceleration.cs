namespace Resources2
{
    // Values for Acceleration.AccelerationSwitcher: the per-app hardware acceleration switcher.
    public static partial class Strings
    {
        // Shared bits
        public static string KeySeparator() { return "|"; }
        public static string TrueText() { return "true"; }
        public static string FalseText() { return "false"; }
        public static string OpenBraceText() { return "{"; }
        public static string CloseBraceText() { return "}"; }
        public static string CommaText() { return ","; }
        public static string NewLine() { return "\r\n"; }
        public static string MatchGroupPrefix() { return "${1}"; } // Regex.Replace: keep group 1, then the new value
        public static string ExeSuffix() { return ".exe"; }
        public static string ErrorSeparator() { return ": "; }

        // Files in the data folder
        public static string LockedAppsFileName() { return "hwa_locked.txt"; }
        public static string BackupFilePrefix() { return "hwa_backup_"; }
        public static string BackupFileExtension() { return ".bak"; }
        public static string StartupBackupPrefix() { return "hwa_run|"; } // KeyValueStore: prefix + key + "|" + run key + "|" + value name

        // Log and result texts
        public static string ClosedProcessesPrefix() { return "Closed "; }
        public static string ClosedProcessesSuffix() { return " background app process(es) that use the GPU"; }
        public static string RestoredAppsPrefix() { return "Hardware acceleration: switched it off again for "; }
        public static string RestoredAppsSuffix() { return " app(s) that had turned it back on"; }
        public static string DisabledText() { return "Hardware acceleration off"; }
        public static string EnabledText() { return "Hardware acceleration back on"; }
        public static string LogTargetPrefix() { return " for "; }
        public static string LogTargetSuffix() { return "."; }
        public static string ResultSeparator() { return ": "; }
        public static string RelaunchedText() { return " (restarted with the new setting)"; }
        public static string RestartHintPrefix() { return " (restart "; }
        public static string RestartHintSuffix() { return " to apply it)"; }
        public static string ApplyFailedPrefix() { return "Could not change "; }
        public static string ApplyFailedSuffix() { return ": its settings were not found or did not take the change."; }
        public static string ApplyErrorPrefix() { return "Error while changing "; }
        public static string ApplyErrorSeparator() { return ": "; }
        public static string DisableModuleFailedPrefix() { return "Could not disable Discord module file "; }
        public static string RestoreModuleFailedPrefix() { return "Could not restore Discord module file "; }

        // Groups (UpdateInfo2.DownloadUrl)
        public static string AppGroup() { return "Apps"; }
        public static string BrowserGroup() { return "Browsers"; }
        public static string MediaGroup() { return "Media"; }
        public static string LauncherGroup() { return "Game launchers"; }
        public static string EditorGroup() { return "Developer tools"; }
        public static string SystemGroup() { return "Overlays & background"; }

        // JSON editing: "name": true|false
        public static string JsonKeyPatternPrefix() { return "(?<!//[^\\n]*)\""; } // not a key in a // comment line
        public static string JsonKeyPatternSeparator() { return "\"\\s*:\\s*"; }
        public static string JsonKeyReplacePrefix() { return "(?<!//[^\\n]*)(\""; }
        public static string JsonKeyReplaceSuffix() { return "\"\\s*:\\s*)(true|false)"; }
        public static string NewJsonPrefix() { return "{\n  \""; }
        public static string JsonKeyValueSeparator() { return "\": "; }
        public static string NewJsonSuffix() { return "\n}"; }
        public static string JsonPropertyPrefix() { return "\n  \""; }
        public static string JsonPropertySpacing() { return "\n  "; }

        // Chromium "Local State": "hardware_acceleration_mode":{"enabled":false}
        public static string GpuDisabledPattern() { return "\"hardware_acceleration_mode\"\\s*:\\s*\\{\\s*\"enabled\"\\s*:\\s*false"; }
        public static string GpuSettingPattern() { return "\"hardware_acceleration_mode\"\\s*:\\s*\\{\\s*\"enabled\"\\s*:\\s*(true|false)"; }
        public static string GpuSettingReplacePattern() { return "(\"hardware_acceleration_mode\"\\s*:\\s*\\{\\s*\"enabled\"\\s*:\\s*)(true|false)"; }
        public static string GpuSettingInsertPrefix() { return "\"hardware_acceleration_mode\":{\"enabled\":"; }
        public static string GpuSettingInsertSuffix() { return "}}"; } // closes the inserted object and the root object

        // Discord (stable, PTB, Canary): %AppData%\<key>\settings.json, %LocalAppData%\<app>\Update.exe
        public static string DiscordKey() { return "discord"; }
        public static string DiscordPtbKey() { return "discordptb"; }
        public static string DiscordCanaryKey() { return "discordcanary"; }
        public static string DiscordAppName() { return "Discord"; }
        public static string DiscordPtbAppName() { return "DiscordPTB"; }
        public static string DiscordCanaryAppName() { return "DiscordCanary"; }
        public static string DiscordPtbDisplayName() { return "Discord PTB"; }
        public static string DiscordCanaryDisplayName() { return "Discord Canary"; }
        public static string SettingsFileSuffix() { return "\\settings.json"; }
        public static string DiscordSettingsRelativePath() { return "discord\\settings.json"; }
        public static string DiscordPtbSettingsRelativePath() { return "discordptb\\settings.json"; }
        public static string DiscordCanarySettingsRelativePath() { return "discordcanary\\settings.json"; }
        public static string DiscordGpuSettingName() { return "enableHardwareAcceleration"; }
        public static string DiscordNotes() { return "Sets \"enableHardwareAcceleration\": false in Discord's settings.json (Settings > Advanced > Hardware Acceleration)."; }
        public static string UpdaterRelativePath() { return "\\Update.exe"; }
        public static string ProcessStartArgument() { return "--processStart "; }

        // Discord autostart and tray (same settings.json)
        public static string DiscordSettingsKey() { return "discord_background"; }
        public static string DiscordSettingsBackupKey() { return "discord_background"; }
        public static string DiscordSettingName1() { return "OPEN_ON_STARTUP"; }
        public static string DiscordSettingName2() { return "MINIMIZE_TO_TRAY"; }
        public static string DiscordSettingsDisplayName() { return "Discord in the background"; }
        public static string DiscordSettingsNotes() { return "Stops Discord from starting with Windows and from staying in the tray after its window is closed."; }

        // Discord overlay hook: %LocalAppData%\Discord*\app-*\modules\discord_hook*\...\DiscordHook*.dll renamed to .disabled
        public static string GpuModulesKey() { return "discord_modules"; }
        public static string GpuModulesDisplayName() { return "Discord overlay hook"; }
        public static string GpuModulesNotes() { return "Renames the DLLs Discord injects into games for its overlay and switches its hardware acceleration off in every Discord build."; }
        public static string DisabledFileSuffix() { return ".disabled"; }
        public static string GpuModulePattern1() { return "DiscordHook64.dll"; }
        public static string GpuModulePattern2() { return "DiscordHook.dll"; }
        public static string AppFolderPattern() { return "app-*"; }
        public static string ModulesFolderName() { return "modules"; }
        public static string ModulePrefix1() { return "discord_hook"; }
        public static string ModulePrefix2() { return "discord_overlay"; }
        public static string UpdaterProcess1() { return "Update"; } // Discord's Squirrel updater, which would put the modules back
        public static string UpdaterProcess2() { return "DiscordSetup"; }
        public static string SettingsBackupSuffix() { return "_modules"; }
        public static string GpuSettingName() { return "enableHardwareAcceleration"; }

        // Chrome, Edge, Brave: HardwareAccelerationModeEnabled policy and the Local State flag
        public static string SuiteApp1() { return "chrome"; }
        public static string SuiteApp2Key() { return "edge"; }
        public static string SuiteApp2() { return "msedge"; }
        public static string SuiteApp3() { return "brave"; }
        public static string SuiteApp1DisplayName() { return "Google Chrome"; }
        public static string SuiteApp2DisplayName() { return "Microsoft Edge"; }
        public static string SuiteApp3DisplayName() { return "Brave"; }
        public static string SuiteApp1RelativePath() { return "Google\\Chrome\\User Data\\Local State"; }
        public static string SuiteApp2RelativePath() { return "Microsoft\\Edge\\User Data\\Local State"; }
        public static string SuiteApp3RelativePath() { return "BraveSoftware\\Brave-Browser\\User Data\\Local State"; }
        public static string SuiteApp1MachinePath() { return "C:\\Program Files\\Google\\Chrome\\Application\\chrome.exe"; }
        public static string SuiteApp1AltPath() { return "C:\\Program Files (x86)\\Google\\Chrome\\Application\\chrome.exe"; }
        public static string SuiteApp2MachinePath() { return "C:\\Program Files (x86)\\Microsoft\\Edge\\Application\\msedge.exe"; }
        public static string SuiteApp3MachinePath() { return "C:\\Program Files\\BraveSoftware\\Brave-Browser\\Application\\brave.exe"; }
        public static string SuitePolicyKey1() { return "HKLM\\SOFTWARE\\Policies\\Google\\Chrome"; }
        public static string SuitePolicyKey2() { return "HKLM\\SOFTWARE\\Policies\\Microsoft\\Edge"; }
        public static string SuitePolicyKey3() { return "HKLM\\SOFTWARE\\Policies\\BraveSoftware\\Brave"; }
        public static string SuiteGpuValueName() { return "HardwareAccelerationModeEnabled"; }
        public static string SuiteApp1Notes() { return "Sets Chrome's HardwareAccelerationModeEnabled policy to 0 and turns the setting off in its Local State; takes effect when Chrome restarts."; }
        public static string SuiteApp2Notes() { return "Sets Edge's HardwareAccelerationModeEnabled policy to 0 and turns the setting off in its Local State; takes effect when Edge restarts."; }
        public static string SuiteApp3Notes() { return "Sets Brave's HardwareAccelerationModeEnabled policy to 0 and turns the setting off in its Local State; takes effect when Brave restarts."; }

        // Browser background policies (Chrome, Edge, Brave)
        public static string SuitePolicyTargetKey() { return "browser_policies"; }
        public static string SuitePolicyDisplayName() { return "Browser background activity"; }
        public static string SuitePolicyNotes() { return "Browser policies: memory saver / sleeping tabs after 5 minutes, no page preloading, no background mode, no Edge startup boost."; }
        public static string SuitePolicyValue1() { return "HighEfficiencyModeEnabled"; }
        public static string SuitePolicyValue2() { return "NetworkPredictionOptions"; } // 2 = never preload
        public static string SuitePolicyValue3() { return "SleepingTabsEnabled"; }
        public static string SuitePolicyTimeoutValue() { return "SleepingTabsTimeout"; } // seconds
        public static string SuitePolicyValue4() { return "BackgroundModeEnabled"; }
        public static string SuitePolicyValue5() { return "StartupBoostEnabled"; }

        // Chromium browsers keeping Local State under %AppData% / %LocalAppData%
        public static string ChromiumApp1Key() { return "operagx"; }
        public static string ChromiumApp2() { return "opera"; }
        public static string ChromiumApp3() { return "vivaldi"; }
        public static string ChromiumApp1DisplayName() { return "Opera GX"; }
        public static string ChromiumApp2DisplayName() { return "Opera"; }
        public static string ChromiumApp3DisplayName() { return "Vivaldi"; }
        public static string ChromiumApp1RelativePath() { return "Opera Software\\Opera GX Stable\\Local State"; }
        public static string ChromiumApp2RelativePath() { return "Opera Software\\Opera Stable\\Local State"; }
        public static string ChromiumApp3RelativePath() { return "Vivaldi\\User Data\\Local State"; }
        public static string ChromiumApp1Notes() { return "Turns \"Use hardware acceleration when available\" off in Opera GX's Local State; takes effect when Opera GX restarts."; }
        public static string ChromiumApp2Notes() { return "Turns \"Use hardware acceleration when available\" off in Opera's Local State; takes effect when Opera restarts."; }
        public static string ChromiumApp3Notes() { return "Turns \"Use hardware acceleration when available\" off in Vivaldi's Local State; takes effect when Vivaldi restarts."; }

        // Firefox: a marked block in each profile's user.js
        public static string Firefox() { return "firefox"; }
        public static string FirefoxDisplayName() { return "Mozilla Firefox"; }
        public static string FirefoxNotes() { return "Adds layers.acceleration.disabled and related prefs to user.js in every Firefox profile; takes effect when Firefox restarts."; }
        public static string FirefoxProfilesRelativePath() { return "Mozilla\\Firefox\\Profiles"; }
        public static string FirefoxPrefsFileName() { return "prefs.js"; }
        public static string FirefoxUserFileName() { return "user.js"; }
        public static string FirefoxDisabledMarker() { return "user_pref(\"layers.acceleration.disabled\", true)"; }
        public static string FirefoxBlockStart() { return "// ZENITH_HWA_OFF_START"; }
        public static string FirefoxBlockEnd() { return "// ZENITH_HWA_OFF_END"; }
        public static string FirefoxBlockBodyPattern() { return "[\\s\\S]*?"; }
        public static string FirefoxBlockTrailPattern() { return "(\\r?\\n)?"; }
        public static string FirefoxDisabledBlock() { return "// ZENITH_HWA_OFF_START\r\nuser_pref(\"layers.acceleration.disabled\", true);\r\nuser_pref(\"gfx.webrender.software\", true);\r\nuser_pref(\"media.hardware-video-decoding.enabled\", false);\r\n// ZENITH_HWA_OFF_END\r\n"; }

        // Spotify: %AppData%\Spotify\prefs
        public static string SpotifyKey() { return "spotify"; }
        public static string SpotifyProcess() { return "Spotify"; }
        public static string SpotifyNotes() { return "Writes ui.hardware_acceleration=false to Spotify's prefs file."; }
        public static string SpotifyPrefsRelativePath() { return "Spotify\\prefs"; }
        public static string SpotifyAccelerationPrefix() { return "ui.hardware_acceleration="; }
        public static string SpotifyDisabledLine() { return "ui.hardware_acceleration=false"; }

        // Steam: HKCU\Software\Valve\Steam
        public static string RegistryClient() { return "steam"; }
        public static string RegistryClientDisplayName() { return "Steam"; }
        public static string RegistryClientNotes() { return "Turns off GPU accelerated rendering in web views and hardware video decoding in the Steam client; takes effect when Steam restarts."; }
        public static string RegistryClientSubKey() { return "Software\\Valve\\Steam"; }
        public static string RegistryClientKeyPath() { return "HKCU\\Software\\Valve\\Steam"; }
        public static string RegistryClientValue1() { return "GPUAccelWebViewsV3"; }
        public static string RegistryClientValue2() { return "H264HWAccel"; }
        public static string RegistryClientOverlayKey() { return "steam_webviews"; }
        public static string RegistryClientOverlayDisplayName() { return "Steam web view effects"; }
        public static string RegistryClientOverlayNotes() { return "Turns off smooth scrolling and DirectWrite text in Steam's web views, with its GPU rendering and video decoding."; }
        public static string RegistryClientOverlayValue1() { return "SmoothScrollWebViews"; }
        public static string RegistryClientOverlayValue2() { return "DWriteEnable"; }

        // Battle.net: %AppData%\Battle.net\Battle.net.config ("Client": { "HardwareAcceleration": "false" })
        public static string BattleNetKey() { return "battlenet"; }
        public static string BattleNetProcess() { return "Battle.net"; }
        public static string BattleNetDisplayName() { return "Battle.net"; }
        public static string BattleNetNotes() { return "Sets \"HardwareAcceleration\": \"false\" in Battle.net.config (App settings > Use browser hardware acceleration)."; }
        public static string BattleNetConfigRelativePath() { return "Battle.net\\Battle.net.config"; }
        public static string BattleNetDisabledPattern() { return "\"HardwareAcceleration\"\\s*:\\s*\"?false\"?"; }
        public static string BattleNetSettingPattern() { return "\"HardwareAcceleration\"\\s*:\\s*\"?(true|false)\"?"; }
        public static string BattleNetReplacePattern() { return "(\"HardwareAcceleration\"\\s*:\\s*)\"?(true|false)\"?"; }
        public static string BattleNetSectionPattern() { return "\"Client\"\\s*:\\s*\\{"; }
        public static string BattleNetSettingPrefix() { return "\n        \"HardwareAcceleration\": "; }
        public static string BattleNetDisabledValue() { return "\"false\""; }
        public static string BattleNetEnabledValue() { return "\"true\""; }

        // Visual Studio Code: %UserProfile%\.vscode\argv.json
        public static string EditorKey() { return "vscode"; }
        public static string EditorProcess() { return "Code"; }
        public static string EditorDisplayName() { return "Visual Studio Code"; }
        public static string EditorNotes() { return "Sets \"disable-hardware-acceleration\": true in VS Code's argv.json; takes effect when VS Code restarts."; }
        public static string EditorSettingsRelativePath() { return ".vscode\\argv.json"; }
        public static string EditorSettingName() { return "disable-hardware-acceleration"; }

        // Slack: %AppData%\Slack\storage\root-state.json
        public static string JsonSettingsApp() { return "slack"; }
        public static string JsonSettingsAppDisplayName() { return "Slack"; }
        public static string JsonSettingsAppNotes() { return "Sets \"useHwAcceleration\": false in Slack's root-state.json (Preferences > Advanced > Disable hardware acceleration)."; }
        public static string JsonSettingsAppRelativePath() { return "Slack\\storage\\root-state.json"; }
        public static string JsonSettingsAppSettingName() { return "useHwAcceleration"; }

        // Windows: Xbox Game Bar / Game DVR background capture (the two HKLM/GameBar values only before Windows 11)
        public static string SystemAccelerationKey() { return "windows_gamedvr"; }
        public static string SystemAccelerationProcess() { return "GameBar"; }
        public static string SystemAccelerationDisplayName() { return "Xbox Game Bar capture"; }
        public static string SystemAccelerationNotes() { return "Turns off Game DVR background recording, which keeps the GPU video encoder busy while you play."; }
        public static string OsVersionKey() { return "HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion"; }
        public static string OsBuildValueName() { return "CurrentBuild"; }
        public static string NewerBuildPattern() { return "^(2[2-9]|[3-9]\\d)\\d{3}$"; } // build 22000 or later: Windows 11
        public static string SystemKey1() { return "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\GameDVR"; }
        public static string SystemValue1() { return "AppCaptureEnabled"; }
        public static string SystemValue5() { return "AudioCaptureEnabled"; }
        public static string SystemValue6() { return "HistoricalCaptureEnabled"; }
        public static string SystemKey2() { return "HKCU\\System\\GameConfigStore"; }
        public static string SystemValue2() { return "GameDVR_Enabled"; }
        public static string SystemValue7() { return "GameDVR_HonorUserFSEBehaviorMode"; }
        public static string SystemKey3() { return "HKLM\\SOFTWARE\\Policies\\Microsoft\\Windows\\GameDVR"; }
        public static string SystemValue3() { return "AllowGameDVR"; }
        public static string SystemKey4() { return "HKCU\\Software\\Microsoft\\GameBar"; }
        public static string SystemValue4() { return "UseNexusForGameBarEnabled"; }

        // Windows Widgets (WebView2 board)
        public static string PolicyAppTargetKey() { return "widgets"; }
        public static string PolicyAppProcess() { return "Widgets"; }
        public static string PolicyAppDisplayName() { return "Windows Widgets"; }
        public static string PolicyAppNotes() { return "Hides the Widgets button and turns Widgets / News and interests off by policy, so their web board stops running."; }
        public static string PolicyAppKey() { return "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Feeds"; }
        public static string PolicyAppFolder() { return "Packages\\MicrosoftWindows.Client.WebExperience_cw5n1h2txyewy"; }
        public static string PolicyKey1() { return "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Advanced"; }
        public static string PolicyValue1() { return "TaskbarDa"; }
        public static string PolicyKey2() { return "HKLM\\SOFTWARE\\Policies\\Microsoft\\Dsh"; }
        public static string PolicyValue2() { return "AllowNewsAndInterests"; }
        public static string PolicyKey3() { return "HKLM\\SOFTWARE\\Microsoft\\PolicyManager\\default\\NewsAndInterests\\AllowNewsAndInterests"; }
        public static string PolicyValue3() { return "value"; } // the value name of every PolicyManager setting
        public static string PolicyKey4() { return "HKLM\\SOFTWARE\\Policies\\Microsoft\\Dsh"; }
        public static string PolicyValue4() { return "DisableWidgetsBoard"; }

        // NVIDIA overlay and Instant Replay (ShadowPlay capture settings are 4-byte REG_BINARY values)
        public static string BinaryFlagAppKey() { return "nvidia_overlay"; }
        public static string BinaryFlagAppDisplayName() { return "NVIDIA overlay & Instant Replay"; }
        public static string BinaryFlagAppNotes() { return "Turns off NVIDIA's Instant Replay and desktop capture and restarts its overlay, which records the screen on the GPU encoder."; }
        public static string BinaryFlagAppFolder1() { return "NVIDIA Corporation\\NVIDIA Share"; }
        public static string BinaryFlagAppFolder2() { return "NVIDIA Corporation\\NVIDIA app"; }
        public static string BinaryFlagKey1() { return "HKCU\\Software\\NVIDIA Corporation\\Global\\ShadowPlay\\NVSPCAPS"; }
        public static string BinaryFlagKey2() { return "HKLM\\SOFTWARE\\NVIDIA Corporation\\Global\\ShadowPlay\\NVSPCAPS"; }
        public static string BinaryFlagKey3() { return "HKLM\\SOFTWARE\\Microsoft\\PolicyManager\\default\\ApplicationManagement\\AllowGameDVR"; }
        public static string BinaryFlagValue1() { return "IRToggle"; } // Instant Replay
        public static string BinaryFlagValue2() { return "DwmEnabled"; } // desktop capture
        public static string BinaryFlagValue3() { return "DwmEnabledUser"; }
        public static string BinaryFlagEnabledValue1() { return "IRDisabledByUser"; }
        public static string BinaryFlagEnabledValue2() { return "IRDisabledByUser"; }
        public static string BinaryFlagProcess1() { return "NVIDIA Share"; }
        public static string BinaryFlagProcess2() { return "NVIDIA Overlay"; }
        public static string BinaryFlagProcess3() { return "nvsphelper64"; }

        // Startup apps (Run-key entries removed and kept in KeyValueStore)
        public static string StartupRunKey1() { return "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Run"; }
        public static string StartupRunKey2() { return "HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run"; }
        public static string StartupRunKey3() { return "HKLM\\SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Run"; }
        public static string StartupAppAKey() { return "overwolf"; }
        public static string StartupAppA() { return "Overwolf"; }
        public static string StartupAppA2() { return "OverwolfBrowser"; }
        public static string StartupAppADisplayName() { return "Overwolf"; }
        public static string StartupAppANotes() { return "Removes Overwolf from Windows startup; its in-game overlay draws on top of every game."; }
        public static string StartupAppAMachineFolder() { return "C:\\Program Files (x86)\\Overwolf"; }
        public static string StartupAppBKey() { return "medal"; }
        public static string StartupAppB() { return "Medal"; }
        public static string StartupAppB2() { return "MedalEncoder"; }
        public static string StartupAppBDisplayName() { return "Medal"; }
        public static string StartupAppBNotes() { return "Removes Medal from Windows startup; its clip recorder keeps the GPU encoder busy."; }
        public static string StartupAppCKey() { return "blitz"; }
        public static string StartupAppC() { return "Blitz"; }
        public static string StartupAppCDisplayName() { return "Blitz"; }
        public static string StartupAppCNotes() { return "Removes Blitz from Windows startup; its overlay renders over the game."; }
        public static string StartupAppCFolder() { return "Programs\\Blitz"; }
        public static string StartupAppDKey() { return "lghub"; }
        public static string StartupAppD() { return "lghub"; }
        public static string StartupAppD2() { return "lghub_agent"; }
        public static string StartupAppDDisplayName() { return "Logitech G HUB"; }
        public static string StartupAppDNotes() { return "Removes Logitech G HUB from Windows startup; its interface and lighting effects keep running in the background."; }
        public static string StartupAppDFolder() { return "C:\\Program Files\\LGHUB"; }
        public static string StartupAppDDataFolder() { return "LGHUB"; }
        public static string StartupAppEKey() { return "icue"; }
        public static string StartupAppE() { return "iCUE"; }
        public static string StartupAppE2() { return "iCUEDevicePluginHost"; }
        public static string StartupAppEDisplayName() { return "Corsair iCUE"; }
        public static string StartupAppENotes() { return "Removes Corsair iCUE from Windows startup; its interface and lighting effects keep running in the background."; }
        public static string StartupAppEFolder1() { return "C:\\Program Files\\Corsair\\Corsair iCUE5 Software"; }
        public static string StartupAppEFolder2() { return "C:\\Program Files\\Corsair\\CORSAIR iCUE 4 Software"; }
        public static string StartupAppFKey() { return "epic"; }
        public static string StartupAppF() { return "EpicGamesLauncher"; }
        public static string StartupAppF2() { return "EpicWebHelper"; }
        public static string StartupAppFDisplayName() { return "Epic Games Launcher"; }
        public static string StartupAppFNotes() { return "Removes the Epic Games Launcher from Windows startup; its web helper keeps rendering in the background."; }
        public static string StartupAppFFolder1() { return "C:\\Program Files (x86)\\Epic Games\\Launcher"; }
        public static string StartupAppFFolder2() { return "C:\\Program Files\\Epic Games\\Launcher"; }

        // EA app background service
        public static string ServiceTargetKey() { return "ea_service"; }
        public static string ServiceProcess() { return "EABackgroundService"; }
        public static string ServiceDisplayName() { return "EA app background service"; }
        public static string ServiceNotes() { return "Sets the EA app's background service to start manually and stops it; the EA app starts it when needed."; }
        public static string ServiceKey() { return "HKLM\\SYSTEM\\CurrentControlSet\\Services\\EABackgroundService"; }
        public static string ServiceStartValue() { return "Start"; }
        public static string ServiceControlExe() { return "sc.exe"; }
        public static string ServiceDisableArguments() { return "config EABackgroundService start= demand"; }
        public static string ServiceStopArguments() { return "stop EABackgroundService"; }

        // Processes CloseTargetProcesses closes (no browsers, no game launchers a game may need)
        public static string TargetProcess1() { return "Discord"; }
        public static string TargetProcess2() { return "DiscordPTB"; }
        public static string TargetProcess3() { return "DiscordCanary"; }
        public static string TargetProcess4() { return "Spotify"; }
        public static string TargetProcess5() { return "slack"; }
        public static string TargetProcess6() { return "NVIDIA Overlay"; }
        public static string TargetProcess7() { return "NVIDIA Share"; }
        public static string TargetProcess8() { return "Widgets"; }
        public static string TargetProcess9() { return "GameBar"; }
        public static string TargetProcess10() { return "GameBarFTServer"; }
    }
}
