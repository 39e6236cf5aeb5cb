using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Acceleration;
using Microsoft.Win32;

namespace App.Data
{
    // The tweak catalogue: every tweak Zenith offers, with whether it fits this PC, whether it is applied, and how it is
    // applied and reverted; its score. Also the active power plan, the network adapter and the games cache the tweaks use.
    public static class BenchmarkStore
    {
        // When set, DriverSettings.RestoreSettings leaves the NVIDIA driver profile alone if Zenith recorded nothing there:
        // the user has NVIDIA's own tools, and the settings there may be theirs.
        public static bool HasNvidiaTools;

        // The network adapter in use (FindNetworkAdapter()), for the network tweaks and the window.
        public static NetworkAdapter Adapter;

        // The games found, for the tweaks made per game.
        public static List<ScanResult> Games = new List<ScanResult>();

        // Categories, as the window's tabs and filters name them.
        private static readonly string Cpu = Resources2.Strings.o(), Gpu = Resources2.Strings.bD(), RamSsd = Resources2.Strings.bd(), InputAudio = Resources2.Strings.bE(), Windows = Resources2.Strings.dB(), Network = Resources2.Strings.ss();

        private const string SystemProfileKey = "HKLM\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Multimedia\\SystemProfile";
        private const string GpuPreferenceKey = "HKCU\\Software\\Microsoft\\DirectX\\UserGpuPreferences";
        private const string GameConfigStoreKey = "HKCU\\System\\GameConfigStore";
        private const string NicClassKey = "HKLM\\SYSTEM\\CurrentControlSet\\Control\\Class\\{4d36e972-e325-11ce-bfc1-08002be10318}";
        private const string TcpInterfacesKey = "HKLM\\SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters\\Interfaces\\";
        private const string HighPerformancePlan = "8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c", UltimatePlan = "e9a42b02-d5df-448d-aa00-03f14749eb61", BalancedPlan = "381b4222-f694-41f0-9685-ff5bb260df2e";
        private const string GuidPattern = "[0-9a-f]{8}-[0-9a-f]{4}-[0-9a-f]{4}-[0-9a-f]{4}-[0-9a-f]{12}";

        // Provider, primary and secondary address of the resolvers the DNS tweak chooses from.
        private static readonly string[][] DnsResolvers =
        {
            new[] { "Cloudflare", "1.1.1.1", "1.0.0.1" },
            new[] { "Google", "8.8.8.8", "8.8.4.4" },
            new[] { "Quad9", "9.9.9.9", "149.112.112.112" }
        };

        [Flags]
        private enum Kind { None = 0, Reboot = 1, Recommended = 2, Action = 4 }

        // Builds the catalogue for this PC. Call Refresh() on each tweak to know where it stands.
        public static List<ComponentStatus> BuildCatalog(SystemProfile profile)
        {
            profile = profile ?? new SystemProfile();
            HasNvidiaTools = profile.HasNvidiaTools;
            NetworkAdapter adapter = Adapter ?? (Adapter = FindNetworkAdapter());
            GpuInfo mainGpu = profile.MainGpu;
            bool dedicatedGpu = profile.Gpus.Any(g => !g.IsIntegrated && (g.IsNvidia || g.IsAmd));
            string tcpKey = adapter == null || string.IsNullOrEmpty(adapter.InterfaceId) ? null : TcpInterfacesKey + adapter.InterfaceId;
            string gamesTask = SystemProfileKey + "\\Tasks\\Games";

            return new List<ComponentStatus>
            {
                // CPU
                RegistryTweak(Resources2.Strings.TR(), Cpu, "Foreground priority boost", "Gives the window you play in longer, higher-priority CPU time slices than background programs.", RowKind.Low, Kind.Recommended, true,
                    Dword("HKLM\\SYSTEM\\CurrentControlSet\\Control\\PriorityControl", "Win32PrioritySeparation", 0x26)),
                RegistryTweak(Resources2.Strings.TU(), Cpu, "Games scheduled first", "Raises the multimedia scheduler's CPU and GPU priority for games above background tasks.", RowKind.Low, Kind.Recommended, true,
                    Dword(gamesTask, "GPU Priority", 8), Dword(gamesTask, "Priority", 6), Text(gamesTask, "Scheduling Category", "High"), Text(gamesTask, "SFIO Priority", "High")),
                RegistryTweak(Resources2.Strings.SC(), Cpu, "Precise timer for games", "Lets a game's 0.5 ms timer request hold for the whole system, even when its window is in the background.", RowKind.Low, Kind.Recommended | Kind.Reboot, true,
                    Dword("HKLM\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\kernel", "GlobalTimerResolutionRequests", 1)),
                RegistryTweak(Resources2.Strings.TL(), Cpu, "Power throttling off", "Stops Windows from parking background game threads on the efficiency cores of hybrid Intel CPUs.", RowKind.Low, Kind.None, profile.IsIntelHybridCpu,
                    Dword("HKLM\\SYSTEM\\CurrentControlSet\\Control\\Power\\PowerThrottling", "PowerThrottlingOff", 1)),
                RegistryTweak(Resources2.Strings.sV(), Cpu, "X3D cache cores first", "Tells AMD's V-Cache driver to run games on the CCD with the extra cache.", RowKind.Low, Kind.None,
                    BloatRemover.HasVCache(profile) && RegistryHelper.KeyExists("HKLM\\SYSTEM\\CurrentControlSet\\Services\\amd3dvcache"),
                    Dword("HKLM\\SYSTEM\\CurrentControlSet\\Services\\amd3dvcache\\Preferences", "DefaultType", 1)),
                PowerPlanTweak(!profile.IsPortable),
                PowerSettingTweak(Resources2.Strings.sn(), "Core parking off", "Keeps every CPU core awake so a game's threads never wait for one to wake up.", RowKind.Medium, !profile.IsLowCoreCpu, "sub_processor", "CPMINCORES", 100),
                PowerSettingTweak(Resources2.Strings.sQ(), "CPU idle states off", "Keeps the CPU out of its sleep states for the lowest latency, at the cost of heat and power.", RowKind.High, !profile.IsPortable, "sub_processor", "IDLEDISABLE", 1),
                Tweak(Resources2.Strings.TO(), Cpu, "Dynamic tick off", "Keeps the kernel's timer ticking at a steady rate instead of pausing it when idle.", RowKind.High, Kind.Reboot, true, null,
                    () => Regex.IsMatch(ProcessRunner.RunProcess("bcdedit", "/enum {current}", 8000), "disabledynamictick\\s+Yes", RegexOptions.IgnoreCase),
                    () => ProcessRunner.RunProcess("bcdedit", "/set disabledynamictick yes", 8000),
                    () => ProcessRunner.RunProcess("bcdedit", "/deletevalue disabledynamictick", 8000)),

                // GPU
                Tweak(Resources2.Strings.JM(), Gpu, "GPU driver power tweaks", "Keeps the graphics driver at full clocks while a game runs and turns on MSI interrupts for the GPU.", RowKind.Medium, Kind.Recommended | Kind.Reboot, dedicatedGpu, null,
                    () => DriverTweakGpus(profile).Any() && DriverTweakGpus(profile).All(g => KeyValueStore.FindKeys("reg|" + g.Driver + "|").Any()),
                    () => SystemTweaks.ApplyGpuDriverTweaks(profile),
                    () =>
                    {
                        foreach (GpuInfo gpu in DriverTweakGpus(profile))
                            foreach (string key in KeyValueStore.FindKeys("reg|" + gpu.Driver + "|").Concat(KeyValueStore.FindKeys("reg|HKLM\\SYSTEM\\CurrentControlSet\\Enum\\" + gpu.PnpDeviceId + "\\")))
                                RegistryHelper.RestoreEntry(key);
                    }),
                Tweak(Resources2.Strings.Jm(), Gpu, "NVIDIA driver profile", "Sets the NVIDIA driver's global profile for games: low latency, maximum performance power, no V-Sync forced.", RowKind.Low, Kind.Recommended, profile.Gpus.Any(g => g.IsNvidia),
                    DriverSettings.IsSupported, DriverSettings.AreSettingsApplied, DriverSettings.ApplySettings, DriverSettings.RestoreSettings),
                RegistryTweak(Resources2.Strings.rA(), Gpu, "Hardware-accelerated GPU scheduling", "Lets " + (mainGpu.Name.Length > 0 ? mainGpu.Name : "the GPU") + " schedule its own frames, which lowers the latency between CPU and GPU.", RowKind.Low, Kind.Recommended | Kind.Reboot, dedicatedGpu,
                    Dword("HKLM\\SYSTEM\\CurrentControlSet\\Control\\GraphicsDrivers", "HwSchMode", 2)),
                WindowedOptimizationsTweak(),
                RegistryTweak(Resources2.Strings.RT(), Gpu, "Multiplane overlay off", "Stops the desktop compositor's overlay planes, a common cause of flicker and stutter in borderless games.", RowKind.Medium, Kind.Reboot, true,
                    Dword("HKLM\\SOFTWARE\\Microsoft\\Windows\\Dwm", "OverlayTestMode", 5)),
                RegistryTweak(Resources2.Strings.rF(), Gpu, "AMD ULPS off", "Keeps AMD graphics cards out of their ultra-low power state, which can cause stutter and black screens.", RowKind.Low, Kind.Reboot, profile.Gpus.Any(g => g.IsAmd && !g.IsIntegrated),
                    profile.Gpus.Where(g => g.IsAmd && !g.IsIntegrated && !string.IsNullOrEmpty(g.Driver)).Select(g => Dword(g.Driver, "EnableUlps", 0)).ToArray()),
                Tweak(Resources2.Strings.RX(), Gpu, "Games on the dedicated GPU", "Makes Windows start every detected game on the fast graphics card instead of the integrated one.", RowKind.Low, Kind.Recommended, profile.HasHybridGpu,
                    () => GameFiles().Any(),
                    () => GameFiles().All(file => string.Equals(RegistryHelper.ReadString(GpuPreferenceKey, file), "GpuPreference=2;", StringComparison.OrdinalIgnoreCase)),
                    () => { foreach (string file in GameFiles()) RegistryHelper.WriteValueWithBackup(GpuPreferenceKey, file, "GpuPreference=2;", RegistryValueKind.String); },
                    () => { foreach (string key in KeyValueStore.FindKeys("reg|" + GpuPreferenceKey + "|").Where(k => !k.EndsWith("|DirectXUserGlobalSettings"))) RegistryHelper.RestoreEntry(key); }), // the windowed optimizations' value is its own tweak
                Tweak(Resources2.Strings.Ji(), Gpu, "Clear shader caches", "Empties the temporary files and the DirectX and driver shader caches, so games rebuild shaders that match their current version.", RowKind.Low, Kind.Action, true, null,
                    () => { string game; return !SystemTweaks.TryFindUpdatedGame(Games, out game); },
                    SystemTweaks.CleanTempFiles, null),

                // RAM/SSD
                RegistryTweak(Resources2.Strings.Tw(), RamSsd, "Kernel kept in RAM", "Stops Windows from paging its own drivers and kernel out to disk; worth it with 16 GB of RAM or more.", RowKind.Low, Kind.Reboot, profile.RamGB >= 16,
                    Dword("HKLM\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Memory Management", "DisablePagingExecutive", 1)),
                ServiceTweak(Resources2.Strings.sz(), "Search indexing off", "Stops the Windows Search indexer from reading the disks in the background while you play.", "WSearch"),
                RegistryTweak("last_access_off", RamSsd, "Last-access time stamps off", "Stops NTFS from writing a time stamp each time a file is read.", RowKind.Low, Kind.Reboot, true,
                    Dword("HKLM\\SYSTEM\\CurrentControlSet\\Control\\FileSystem", "NtfsDisableLastAccessUpdate", unchecked((int)0x80000001))),

                // Input/Audio
                RegistryTweak(Resources2.Strings.Tp(), InputAudio, "Mouse acceleration off", "Turns off \"Enhance pointer precision\", so the pointer moves exactly as far as your hand does. Takes effect at the next sign-in.", RowKind.Low, Kind.Recommended | Kind.Reboot, true,
                    Text("HKCU\\Control Panel\\Mouse", "MouseSpeed", "0"), Text("HKCU\\Control Panel\\Mouse", "MouseThreshold1", "0"), Text("HKCU\\Control Panel\\Mouse", "MouseThreshold2", "0")),
                RegistryTweak(Resources2.Strings.TZ(), InputAudio, "Short input queues", "Shortens the mouse and keyboard drivers' data queues, so input reaches the game sooner.", RowKind.Medium, Kind.Reboot, true,
                    Dword("HKLM\\SYSTEM\\CurrentControlSet\\Services\\mouclass\\Parameters", "MouseDataQueueSize", 20), Dword("HKLM\\SYSTEM\\CurrentControlSet\\Services\\kbdclass\\Parameters", "KeyboardDataQueueSize", 20)),
                RegistryTweak(Resources2.Strings.ta(), InputAudio, "USB selective suspend off", "Stops Windows from suspending USB ports, which can drop or delay mouse, keyboard and headset input.", RowKind.Low, Kind.Reboot, true,
                    Dword("HKLM\\SYSTEM\\CurrentControlSet\\Services\\USB", "DisableSelectiveSuspend", 1)),
                Tweak(Resources2.Strings.tC(), InputAudio, "Audio scheduled first", "Gives the audio engine high multimedia-scheduler priority and keeps network interrupts off its core, against crackling.", RowKind.Low, Kind.Recommended, RegistryHelper.ListSubKeyNames("HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\MMDevices\\Audio\\Render").Length > 0, null,
                    AudioRegistry.IsAudioConfigured, () => AudioRegistry.ApplyAudioTweaks(), AudioRegistry.ResetAudioTweaks),

                // Windows
                RegistryTweak(Resources2.Strings.Tj(), Windows, "Game Mode on", "Lets Windows give games priority and hold back updates and notifications while one runs.", RowKind.Low, Kind.Recommended, true,
                    Dword("HKCU\\Software\\Microsoft\\GameBar", "AutoGameModeEnabled", 1), Dword("HKCU\\Software\\Microsoft\\GameBar", "AllowAutoGameMode", 1)),
                RegistryTweak(Resources2.Strings.Td(), Windows, "Background recording off", "Stops Game Bar from recording the last minutes of gameplay in the background.", RowKind.Low, Kind.Recommended, true,
                    Dword(GameConfigStoreKey, "GameDVR_Enabled", 0), Dword("HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\GameDVR", "AppCaptureEnabled", 0)),
                RegistryTweak("fullscreen_optimizations_off", Windows, "Fullscreen optimizations off", "Runs fullscreen games in true exclusive fullscreen instead of Windows' borderless mode.", RowKind.Medium, Kind.None, true,
                    Dword(GameConfigStoreKey, "GameDVR_FSEBehaviorMode", 2), Dword(GameConfigStoreKey, "GameDVR_HonorUserFSEBehaviorMode", 1), Dword(GameConfigStoreKey, "GameDVR_DXGIHonorFSEWindowsCompatible", 1)),
                RegistryTweak(Resources2.Strings.tF(), Windows, "Background apps off", "Stops Store apps from running in the background.", RowKind.Low, Kind.Recommended, true,
                    Dword("HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\BackgroundAccessApplications", "GlobalUserDisabled", 1)),
                RegistryTweak("transparency_off", Windows, "Transparency effects off", "Turns off the blur behind the taskbar, Start and windows.", RowKind.Low, Kind.None, true,
                    Dword("HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize", "EnableTransparency", 0)),
                Tweak(Resources2.Strings.tj(), Windows, "Animations off", "Turns off window, menu and list animations, so the desktop responds at once.", RowKind.Low, Kind.None, true, null,
                    () => !NativeSystemInfo.IsAnimationEnabled(), () => NativeSystemInfo.ApplyAnimationSettings(true), () => NativeSystemInfo.ApplyAnimationSettings(false)),
                Tweak("telemetry_services_off", Windows, "Telemetry and bloat services off", "Disables and stops the telemetry, diagnostics and rarely used services that run in the background.", RowKind.Medium, Kind.Recommended | Kind.Reboot, true,
                    () => ServiceManager.GetServices().Count > 0, () => ServiceManager.GetServices().All(s => s.IsDisabled),
                    () => ServiceManager.CleanUpServices(), ServiceManager.RestoreServices),

                // Network
                RegistryTweak(Resources2.Strings.sS(), Network, "Network throttling off", "Stops Windows from limiting network packet processing while media plays, and keeps less CPU for background tasks.", RowKind.Low, Kind.Recommended | Kind.Reboot, true,
                    Dword(SystemProfileKey, "NetworkThrottlingIndex", unchecked((int)0xFFFFFFFF)), Dword(SystemProfileKey, "SystemResponsiveness", 10)),
                RegistryTweak("nagle_off", Network, "Nagle's algorithm off", "Sends small game packets at once instead of batching them, for a lower ping.", RowKind.Low, Kind.Recommended | Kind.Reboot, tcpKey != null && RegistryHelper.KeyExists(tcpKey),
                    tcpKey == null ? new RegistryValueCheck[0] : new[] { Dword(tcpKey, "TcpAckFrequency", 1), Dword(tcpKey, "TCPNoDelay", 1) }),
                AdapterTweak(Resources2.Strings.tI(), "Interrupt moderation off", "Makes the network card signal every packet at once instead of grouping them.", RowKind.Medium, adapter, adapter != null && !adapter.IsWifi, "*InterruptModeration"),
                AdapterTweak(Resources2.Strings.tg(), "Network card power saving off", "Turns off the energy-saving features of the network card that add delay when traffic starts.", RowKind.Low, adapter, adapter != null,
                    "*EEE", "EEELinkAdvertisement", "EnableGreenEthernet", "GigaLite", "PowerSavingMode", "AutoPowerSaveModeEnabled", "ULPMode"),
                DnsTweak(adapter, tcpKey)
            };
        }

        // The score, 0 to 100: the share of the tweaks that fit this PC that are applied.
        public static int Score(List<ComponentStatus> tweaks)
        {
            List<ComponentStatus> applicable = tweaks.Where(t => t.IsDetected && t.IsVisible).ToList();
            if (applicable.Count == 0)
                return 0;
            return (int)Math.Round(100.0 * applicable.Count(t => t.IsReady) / applicable.Count);
        }

        // Reverts everything Zenith applied: every applied tweak, the NVIDIA driver profile entries Zenith recorded, the
        // startup items, tasks and services it switched off, apps' hardware acceleration, CPU priorities and game configs.
        // Returns how many tweaks and game configs were reverted.
        public static int RevertAll(List<ComponentStatus> tweaks, SystemProfile profile)
        {
            int reverted = 0;
            foreach (ComponentStatus tweak in tweaks)
            {
                if (tweak.onRemove == null || !tweak.IsDetected)
                    continue;
                try
                {
                    tweak.Refresh();
                    if (!tweak.IsReady)
                        continue;
                    tweak.onRemove();
                    reverted++;
                    Logger.Write("Reverted: " + tweak.Description);
                }
                catch (Exception ex)
                {
                    Logger.Write("Revert failed: " + tweak.Description + ": " + ex.Message);
                }
            }
            if (profile != null && profile.Gpus.Any(g => g.IsNvidia))
                DriverSettings.RestoreSettings();
            StartupScanner.RestoreDisabledEntries(); // the startup tasks and services switched off in the startup manager
            AccelerationSwitcher.ResetLockedTargets(); // apps' hardware acceleration, no longer re-applied at start
            PriorityManager.ClearAllRules(); // the CPU priority rules, no longer re-applied at start
            reverted += Zenith.ProfileConfigurator.RestoreAllProfiles(profile); // the game configs
            foreach (string key in KeyValueStore.FindKeys("reg|")) RegistryHelper.RestoreEntry(key); // the other values kept (startup items switched off)
            SettingsStore.Update(settings => { settings.ExcludedFiles = ""; settings.LastRunTicks = 0L; }); // reverted tweaks no longer wait for a reboot: the check after it would call them lost
            return reverted;
        }

        // A game added by hand gets the per-game tweaks already applied to the others.
        public static void ApplyToCustomGame(string customGamePath)
        {
            if (string.IsNullOrEmpty(customGamePath) || !KeyValueStore.FindKeys("reg|" + GpuPreferenceKey + "|").Any(k => !k.EndsWith("|DirectXUserGlobalSettings")))
                return;
            try
            {
                RegistryHelper.WriteValueWithBackup(GpuPreferenceKey, customGamePath, "GpuPreference=2;", RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                Logger.Write("GPU preference for " + customGamePath + " failed: " + ex.Message);
            }
        }

        // The active power plan: its GUID and its name.
        public static Tuple<string, string> GetActivePowerPlan()
        {
            Match match = Regex.Match(PowerCfg("/getactivescheme"), "(" + GuidPattern + ")\\s*\\(([^)]*)\\)", RegexOptions.IgnoreCase);
            return match.Success ? Tuple.Create(match.Groups[1].Value.ToLowerInvariant(), match.Groups[2].Value.Trim()) : Tuple.Create("", "Unknown");
        }

        // The network adapter in use: up, not a loopback or tunnel, with a gateway first, then the fastest; with its
        // driver key (the network class key whose NetCfgInstanceId is the interface's id).
        public static NetworkAdapter FindNetworkAdapter()
        {
            try
            {
                NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                    .OrderByDescending(n => n.GetIPProperties().GatewayAddresses.Any(g => !g.Address.Equals(IPAddress.Any) && !g.Address.Equals(IPAddress.IPv6Any)))
                    .ThenByDescending(n => n.Speed)
                    .FirstOrDefault();
                if (nic == null)
                    return null;
                var adapter = new NetworkAdapter { ConnectionName = nic.Name, Description = nic.Description, InterfaceId = nic.Id, DriverKey = "" };
                foreach (string sub in RegistryHelper.ListSubKeyNames(NicClassKey))
                {
                    if (string.Equals(RegistryHelper.ReadString(NicClassKey + "\\" + sub, "NetCfgInstanceId"), nic.Id, StringComparison.OrdinalIgnoreCase))
                    {
                        adapter.DriverKey = NicClassKey + "\\" + sub;
                        break;
                    }
                }
                return adapter;
            }
            catch (Exception ex)
            {
                Logger.Write("Network adapter not found: " + ex.Message);
                return null;
            }
        }

        private static ComponentStatus Tweak(string name, string category, string title, string text, RowKind risk, Kind kind, bool visible, Func<bool> available, Func<bool> ready, Action install, Action remove)
        {
            return new ComponentStatus
            {
                Name = name,
                Category = category,
                Description = title,
                Explanation = text,
                Risk = risk,
                NeedsRestart = (kind & Kind.Reboot) != 0,
                IsRecommended = (kind & Kind.Recommended) != 0,
                IsFlagged = risk == RowKind.High, // flagged: a category batch asks before applying it
                IsAction = (kind & Kind.Action) != 0,
                IsVisible = visible,
                availabilityCheck = available,
                readyCheck = ready,
                onInstall = install,
                onRemove = remove
            };
        }

        // A tweak made of registry values: applied when every value is as listed; applying keeps the values it replaces,
        // reverting puts them back.
        private static ComponentStatus RegistryTweak(string name, string category, string title, string text, RowKind risk, Kind kind, bool visible, params RegistryValueCheck[] values)
        {
            return Tweak(name, category, title, text, risk, kind, visible, null,
                () => values.Length > 0 && values.All(v => v.Matches()),
                () =>
                {
                    foreach (RegistryValueCheck value in values)
                        RegistryHelper.WriteValueWithBackup(value.KeyPath, value.ValueName, value.ExpectedValue, value.ValueKind);
                },
                () =>
                {
                    foreach (RegistryValueCheck value in values)
                        RegistryHelper.RestoreValue(value.KeyPath, value.ValueName);
                });
        }

        private static RegistryValueCheck Dword(string key, string name, int value)
        {
            return new RegistryValueCheck(key, name, value);
        }

        private static RegistryValueCheck Text(string key, string name, string value)
        {
            return new RegistryValueCheck(key, name, value, RegistryValueKind.String);
        }

        // A Windows service set to disabled (Start = 4); it stops at the next start of Windows.
        private static ComponentStatus ServiceTweak(string name, string title, string text, string service)
        {
            string key = "HKLM\\SYSTEM\\CurrentControlSet\\Services\\" + service;
            ComponentStatus tweak = RegistryTweak(name, RamSsd, title, text, RowKind.Low, Kind.Reboot, true, Dword(key, "Start", 4));
            tweak.availabilityCheck = () => RegistryHelper.KeyExists(key);
            return tweak;
        }

        // DirectX's global settings string gets SwapEffectUpgradeEnable=1 among the settings it already holds.
        private static ComponentStatus WindowedOptimizationsTweak()
        {
            const string name = "DirectXUserGlobalSettings";
            return Tweak(Resources2.Strings.rC(), Gpu, "Optimizations for windowed games", "Gives borderless and windowed DirectX games the flip presentation model: lower latency, and VRR and Auto HDR work.", RowKind.Low, Kind.Recommended, true, null,
                () => Regex.IsMatch(RegistryHelper.ReadString(GpuPreferenceKey, name) ?? "", "SwapEffectUpgradeEnable=1;"),
                () =>
                {
                    string settings = Regex.Replace(RegistryHelper.ReadString(GpuPreferenceKey, name) ?? "", "SwapEffectUpgradeEnable=\\d;", "");
                    RegistryHelper.WriteValueWithBackup(GpuPreferenceKey, name, settings + "SwapEffectUpgradeEnable=1;", RegistryValueKind.String);
                },
                () => RegistryHelper.RestoreValue(GpuPreferenceKey, name));
        }

        // The fastest power plan Windows has: Ultimate Performance where it can be added, High performance otherwise.
        // The plan that was active is kept and made active again on revert.
        private static ComponentStatus PowerPlanTweak(bool visible)
        {
            return Tweak(Resources2.Strings.Sa(), Cpu, "High-performance power plan", "Switches to the Ultimate Performance power plan: no clock ramp-up delay, no sleeping devices.", RowKind.Medium, Kind.Recommended, visible, null,
                () =>
                {
                    string active = GetActivePowerPlan().Item1;
                    return active.Length > 0 && active == KeyValueStore.Get("powerplan|zenith"); // only the plan Zenith set
                },
                () =>
                {
                    string previous = GetActivePowerPlan().Item1;
                    if (previous.Length > 0 && previous != KeyValueStore.Get("powerplan|zenith"))
                        KeyValueStore.AddIfMissing("powerplan|previous", previous);
                    string plan = KeyValueStore.Get("powerplan|zenith");
                    if (plan == null || PowerCfg("/list").IndexOf(plan, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        Match created = Regex.Match(PowerCfg("/duplicatescheme " + UltimatePlan), GuidPattern, RegexOptions.IgnoreCase);
                        plan = created.Success ? created.Value.ToLowerInvariant() : HighPerformancePlan;
                        KeyValueStore.Remove("powerplan|zenith");
                        KeyValueStore.AddIfMissing("powerplan|zenith", plan);
                    }
                    PowerCfg("/setactive " + plan);
                },
                () =>
                {
                    string plan = KeyValueStore.Get("powerplan|zenith");
                    PowerCfg("/setactive " + (KeyValueStore.Get("powerplan|previous") ?? BalancedPlan));
                    if (plan != null && plan != HighPerformancePlan)
                        PowerCfg("/delete " + plan);
                    KeyValueStore.Remove("powerplan|previous");
                    KeyValueStore.Remove("powerplan|zenith");
                });
        }

        // A setting of the active power plan (plugged in); the value it had is kept for the revert.
        private static ComponentStatus PowerSettingTweak(string name, string title, string text, RowKind risk, bool visible, string subgroup, string setting, int value)
        {
            string saved = "powercfg|" + subgroup + "|" + setting;
            Action<int> write = index =>
            {
                PowerCfg("/setacvalueindex scheme_current " + subgroup + " " + setting + " " + index);
                PowerCfg("/setactive scheme_current");
            };
            return Tweak(name, Cpu, title, text, risk, Kind.None, visible,
                () => ReadPowerSetting(subgroup, setting).HasValue,
                () => ReadPowerSetting(subgroup, setting) == value,
                () =>
                {
                    int? old = ReadPowerSetting(subgroup, setting);
                    if (old.HasValue)
                        KeyValueStore.AddIfMissing(saved, old.Value.ToString());
                    write(value);
                },
                () =>
                {
                    int old;
                    if (int.TryParse(KeyValueStore.Get(saved), out old))
                        write(old);
                    KeyValueStore.Remove(saved);
                });
        }

        private static int? ReadPowerSetting(string subgroup, string setting)
        {
            Match match = Regex.Match(PowerCfg("/query scheme_current " + subgroup + " " + setting), "Current AC Power Setting Index:\\s*0x([0-9a-f]+)", RegexOptions.IgnoreCase);
            return match.Success ? Convert.ToInt32(match.Groups[1].Value, 16) : (int?)null;
        }

        // Advanced properties of the network card (its driver key) set to 0, where the driver offers them.
        private static ComponentStatus AdapterTweak(string name, string title, string text, RowKind risk, NetworkAdapter adapter, bool visible, params string[] properties)
        {
            Func<string[]> offered = () => adapter == null || string.IsNullOrEmpty(adapter.DriverKey) ? new string[0] : properties.Where(adapter.CanSetToZero).ToArray();
            return Tweak(name, Network, title, text, risk, Kind.Reboot, visible && offered().Length > 0,
                () => adapter != null && RegistryHelper.KeyExists(adapter.DriverKey),
                () => offered().Length > 0 && offered().All(p => adapter.GetPropertyValue(p) == "0"),
                () => { foreach (string property in offered()) RegistryHelper.WriteValueWithBackup(adapter.DriverKey, property, "0", RegistryValueKind.String); },
                () => { foreach (string property in properties) RegistryHelper.RestoreValue(adapter.DriverKey, property); });
        }

        // The resolver that answers fastest from here becomes the adapter's DNS; the servers it had are put back on revert.
        private static ComponentStatus DnsTweak(NetworkAdapter adapter, string tcpKey)
        {
            string saved = "dns|" + (adapter == null ? "" : adapter.InterfaceId);
            Func<string, string> netsh = arguments => ProcessRunner.RunProcess("netsh", "interface ipv4 " + arguments, 15000);
            return Tweak(Resources2.Strings.DnsTweakName(), Network, "Fastest DNS", "Measures Cloudflare, Google and Quad9 from your connection and uses the fastest to look up game servers.", RowKind.Low, Kind.None, tcpKey != null,
                () => tcpKey != null && RegistryHelper.KeyExists(tcpKey),
                () =>
                {
                    string servers = RegistryHelper.ReadString(tcpKey, "NameServer") ?? "";
                    return KeyValueStore.Contains(saved) && DnsResolvers.Any(r => servers.StartsWith(r[1])); // only servers Zenith set
                },
                () =>
                {
                    string[] best = null;
                    long bestMs = long.MaxValue;
                    foreach (string[] resolver in DnsResolvers)
                    {
                        long ms = PingMs(resolver[1]);
                        if (ms >= 0 && ms < bestMs)
                        {
                            best = resolver;
                            bestMs = ms;
                        }
                    }
                    if (best == null)
                        throw new InvalidOperationException("no DNS resolver answered");
                    KeyValueStore.AddIfMissing(saved, RegistryHelper.ReadString(tcpKey, "NameServer") ?? "");
                    netsh("set dnsservers name=\"" + adapter.ConnectionName + "\" static " + best[1] + " primary validate=no");
                    netsh("add dnsservers name=\"" + adapter.ConnectionName + "\" " + best[2] + " index=2 validate=no");
                    SystemTweaks.FastestDnsSummary = best[0] + " (" + best[1] + ", " + bestMs + " ms)";
                },
                () =>
                {
                    string[] previous = (KeyValueStore.Get(saved) ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (previous.Length == 0)
                        netsh("set dnsservers name=\"" + adapter.ConnectionName + "\" source=dhcp");
                    else
                        for (int i = 0; i < previous.Length; i++)
                            netsh((i == 0 ? "set dnsservers name=\"" + adapter.ConnectionName + "\" static " : "add dnsservers name=\"" + adapter.ConnectionName + "\" ") + previous[i] + (i == 0 ? " primary" : " index=" + (i + 1)) + " validate=no");
                    KeyValueStore.Remove(saved);
                });
        }

        // Average round trip of three pings, or -1 when none came back.
        private static long PingMs(string address)
        {
            var times = new List<long>();
            try
            {
                using (var ping = new Ping())
                    for (int i = 0; i < 3; i++)
                    {
                        PingReply reply = ping.Send(address, 1000);
                        if (reply != null && reply.Status == IPStatus.Success)
                            times.Add(reply.RoundtripTime);
                    }
            }
            catch { }
            return times.Count == 0 ? -1 : (long)times.Average();
        }

        private static IEnumerable<GpuInfo> DriverTweakGpus(SystemProfile profile)
        {
            return profile.Gpus.Where(g => (g.IsNvidia || g.IsAmd) && !string.IsNullOrEmpty(g.Driver) && RegistryHelper.KeyExists(g.Driver));
        }

        private static IEnumerable<string> GameFiles()
        {
            return (Games ?? new List<ScanResult>()).Where(g => !string.IsNullOrEmpty(g.FilePath)).Select(g => g.FilePath).Distinct(StringComparer.OrdinalIgnoreCase);
        }

        private static string PowerCfg(string arguments)
        {
            return ProcessRunner.RunProcess("powercfg", arguments, 8000);
        }
    }
}
