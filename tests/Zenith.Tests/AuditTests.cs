using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Data;
using Microsoft.Win32;
using Xunit;
using ScanResult = App.Data.ScanResult;

namespace Zenith.Tests
{
    [Collection("Static")]
    public class AuditTests
    {
        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

        [Fact]
        public void InstalledAppsAreReadFromTheUninstallKeys()
        {
            string tag = Guid.NewGuid().ToString("N");
            var written = new List<string>();
            var created = new CreatedKeys("HKCU\\" + UninstallKey);
            Action<string, Dictionary<string, object>> add = (name, values) =>
            {
                string sub = UninstallKey + @"\ZenithTest" + name + tag;
                written.Add(sub);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(sub))
                    foreach (var value in values) key.SetValue(value.Key, value.Value);
            };
            try
            {
                add("App", new Dictionary<string, object> { { "DisplayName", "Test Recorder " + tag }, { "Publisher", "Test Soft" }, { "DisplayVersion", "2.1" },
                    { "EstimatedSize", 2048 }, { "InstallLocation", "\"C:\\Program Files\\Test Recorder\"" }, { "UninstallString", "\"C:\\Program Files\\Test Recorder\\uninst.exe\"" } });
                add("Bloat", new Dictionary<string, object> { { "DisplayName", "McAfee LiveSafe " + tag }, { "UninstallString", "C:\\McAfee\\remove.exe /x" } });
                add("Driver", new Dictionary<string, object> { { "DisplayName", "Realtek Audio Driver " + tag }, { "UninstallString", "C:\\Realtek\\setup.exe -u" } });
                add("NoUninstaller", new Dictionary<string, object> { { "DisplayName", "Orphan Tool " + tag } });
                add("Hidden", new Dictionary<string, object> { { "DisplayName", "Hidden Part " + tag }, { "SystemComponent", 1 }, { "UninstallString", "x.exe" } });
                add("Update", new Dictionary<string, object> { { "DisplayName", "Update for Test Recorder " + tag }, { "ParentKeyName", "ZenithTestApp" + tag }, { "UninstallString", "x.exe" } });

                List<ReportInfo> apps = UninstallCleaner.GetInstalledApps().Where(a => a.Name.EndsWith(tag)).ToList();

                Assert.Equal(new[] { "McAfee LiveSafe", "Orphan Tool", "Realtek Audio Driver", "Test Recorder" }, apps.Select(a => a.Name.Replace(" " + tag, "")).ToArray());
                ReportInfo app = apps.Single(a => a.Name.StartsWith("Test Recorder"));
                Assert.Equal(new object[] { "Test Soft", "v2.1", "C:\\Program Files\\Test Recorder", 2048L * 1024, "Low", true, false },
                    new object[] { app.Publisher, app.Version, app.LocationLabel, app.SizeBytes, app.RemovalRating, app.HasUninstaller, app.NeedsManualReview });
                ReportInfo bloat = apps.Single(a => a.Name.StartsWith("McAfee"));
                Assert.Equal("High", bloat.RemovalRating);
                Assert.False(bloat.NeedsManualReview);
                ReportInfo driver = apps.Single(a => a.Name.StartsWith("Realtek"));
                Assert.True(driver.NeedsManualReview);
                Assert.Equal("System", driver.RemovalRating);
                // Nothing to run it with: left to manual review.
                Assert.True(apps.Single(a => a.Name.StartsWith("Orphan")).NeedsManualReview);
            }
            finally
            {
                foreach (string sub in written) Registry.CurrentUser.DeleteSubKeyTree(sub, false);
                created.Dispose();
            }
        }

        [Fact]
        public void UninstallLeftoversAnotherInstalledVersionStillUsesAreKept()
        {
            string tag = Guid.NewGuid().ToString("N"), name = "Python" + tag;
            string entry = UninstallKey + @"\ZenithTestPython312" + tag, publisherKey = @"Software\Python Software Foundation\" + name;
            string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            using (var folder = new TestFolder())
            using (new CreatedKeys("HKCU\\" + entry, "HKCU\\" + publisherKey))
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder.Path);
                try
                {
                    string data = Path.Combine(folder.Path, name, "Python312", "site-packages");
                    Directory.CreateDirectory(data);
                    Registry.CurrentUser.CreateSubKey(publisherKey).Dispose();
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(entry))
                    {
                        key.SetValue("DisplayName", name + " 3.12.1 (64-bit)");
                        key.SetValue("UninstallString", "C:\\Python312\\uninstall.exe");
                    }
                    var removed = new ReportInfo { Name = name + " 3.11.4 (64-bit)", Publisher = "Python Software Foundation" };
                    var clean = typeof(UninstallCleaner).GetMethod("CleanLeftovers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

                    clean.Invoke(null, new object[] { removed, new MetricsSnapshot() });
                    Assert.True(Directory.Exists(data) && RegistryHelper.KeyExists("HKCU\\" + publisherKey)); // Python 3.12 still uses them

                    Registry.CurrentUser.DeleteSubKeyTree(entry);
                    clean.Invoke(null, new object[] { removed, new MetricsSnapshot() });
                    Assert.False(Directory.Exists(data) || RegistryHelper.KeyExists("HKCU\\" + publisherKey));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
                }
            }
        }

        [Fact]
        public void UninstallKeepsAnInstallFolderAnotherInstalledProgramLiesIn()
        {
            string tag = Guid.NewGuid().ToString("N"), entry = UninstallKey + @"\ZenithTestPaint" + tag;
            using (var folder = new TestFolder())
            using (new CreatedKeys("HKCU\\" + entry))
            {
                string vendor = Path.Combine(folder.Path, "Contoso"), paint = Path.Combine(vendor, "Paint");
                Directory.CreateDirectory(paint);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(entry))
                {
                    key.SetValue("DisplayName", "Contoso Paint " + tag);
                    key.SetValue("InstallLocation", paint);
                    key.SetValue("UninstallString", "C:\\Contoso\\Paint\\uninstall.exe");
                }
                var removed = new ReportInfo { Name = "Contoso Updater " + tag, InstallLocation = vendor };
                var clean = typeof(UninstallCleaner).GetMethod("CleanLeftovers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

                clean.Invoke(null, new object[] { removed, new MetricsSnapshot() });
                Assert.True(Directory.Exists(paint)); // Contoso Paint is still installed there

                Registry.CurrentUser.DeleteSubKeyTree(entry);
                clean.Invoke(null, new object[] { removed, new MetricsSnapshot() });
                Assert.False(Directory.Exists(vendor));
            }
        }

        [Fact]
        public void GameProfileIsSavedAndFoundForItsGameWhenSetToApplyAutomatically()
        {
            using (new TestFolder())
            {
                var games = new List<ScanResult> { new ScanResult { DisplayName = "VALORANT" }, new ScanResult { DisplayName = "Fortnite" } };
                List<ReportOptions> profiles = EntryStore.LoadEntries(games);
                Assert.Equal(new[] { "VALORANT", "Fortnite" }, profiles.Select(p => p.GameName).ToArray());
                Assert.Null(EntryStore.FindEntry(profiles, "VALORANT"));

                ReportOptions valorant = profiles[0];
                valorant.AutoApply = true;
                valorant.ShowHud = false;
                valorant.LimitBackgroundApps = true;
                EntryStore.SaveEntries(profiles);

                List<ReportOptions> reloaded = EntryStore.LoadEntries(new List<ScanResult> { games[1] });
                ReportOptions found = EntryStore.FindEntry(reloaded, "valorant");
                Assert.NotNull(found);
                Assert.Equal(new[] { true, false, true, true, true }, new[] { found.AutoApply, found.ShowHud, found.Boost, found.FreeRam, found.LimitBackgroundApps });
                Assert.Null(EntryStore.FindEntry(reloaded, "Fortnite"));
            }
        }

        [Fact]
        public void GameConfigGetsTheRecommendedSettingsAndIsRestoredByteForByte()
        {
            using (var folder = new TestFolder())
            {
                string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder.Path);
                try
                {
                    string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "FortniteGame\\Saved\\Config\\WindowsClient\\GameUserSettings.ini".Replace('\\', Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    byte[] original = System.Text.Encoding.UTF8.GetBytes(
                        "[/Script/FortniteGame.FortGameUserSettings]\r\nbMotionBlur=True\r\nFrameRateLimit=0.000000\r\nResolutionSizeX=1920\r\n\r\n" +
                        "[ScalabilityGroups]\r\nsg.ShadowQuality=3\r\nsg.ViewDistanceQuality=2\r\n");
                    File.WriteAllBytes(path, original);
                    var profile = new SystemProfile();

                    UpdateOptions config = ProfileConfigurator.GetAllProfiles(profile).Single(c => c.Game == "Fortnite");
                    Assert.True(config.IsFound);
                    Assert.False(config.IsApplied);
                    Assert.False(config.HasBackup);

                    Tuple<bool, string> applied = ProfileConfigurator.ApplyProfileSettings(config, profile, true);
                    Assert.True(applied.Item1, applied.Item2);
                    int cap = ProfileConfigurator.BuildRenderSettings(profile).FpsCap;
                    string[] lines = File.ReadAllText(path).Split(new[] { "\r\n" }, StringSplitOptions.None);
                    Assert.Equal(new[] { "[/Script/FortniteGame.FortGameUserSettings]", "bMotionBlur=False", "FrameRateLimit=" + cap + ".000000", "ResolutionSizeX=1920",
                        "bShowGrass=False", "bUseVSync=False", "", "[ScalabilityGroups]", "sg.ShadowQuality=0", "sg.ViewDistanceQuality=2", "sg.PostProcessQuality=0", "" }, lines);
                    config = ProfileConfigurator.GetAllProfiles(profile).Single(c => c.Game == "Fortnite");
                    Assert.True(config.IsApplied);
                    Assert.True(config.HasBackup);
                    string backups = StorageLocation.ResolvePath(Resources2.Strings.av()); // keeps the window's "revert all" on
                    Assert.Equal("[\"Fortnite\"]", File.ReadAllText(backups));

                    // A second apply must not replace the saved original with the changed file.
                    Assert.True(ProfileConfigurator.ApplyProfileSettings(config, profile, false).Item1);
                    Tuple<bool, string> restored = ProfileConfigurator.RestoreProfile(config);
                    Assert.True(restored.Item1, restored.Item2);
                    Assert.Equal(original, File.ReadAllBytes(path));
                    Assert.False(File.Exists(backups));
                    config = ProfileConfigurator.GetAllProfiles(profile).Single(c => c.Game == "Fortnite");
                    Assert.False(config.IsApplied);
                    Assert.False(config.HasBackup);
                    Assert.False(ProfileConfigurator.RestoreProfile(config).Item1);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
                }
            }
        }

        [Fact]
        public void BiosAutoFixSetsGamesToTheDedicatedGpuAndWritesTheBoardsUefiSteps()
        {
            using (var folder = new TestFolder())
            {
                var profile = new SystemProfile { BoardManufacturer = "ASUSTeK COMPUTER INC.", BoardModel = "ROG STRIX Z790-E", CpuName = "Intel Core i7-14700K", RamRatedMhz = 6000, RamConfiguredMhz = 4800 };
                profile.Gpus.Add(new GpuInfo { Name = "NVIDIA GeForce RTX 4070", ReBarSupported = true, VramBytes = 12884901888L, ReBarSizeMb = 256 });
                profile.Gpus.Add(new GpuInfo { Name = "Intel UHD Graphics 770", IsIntegrated = true });
                string exe = Path.Combine(folder.Path, "Game", "game.exe");
                var games = new List<ScanResult> { new ScanResult { DisplayName = "Game", FilePath = exe } };
                const string preferences = @"HKCU\Software\Microsoft\DirectX\UserGpuPreferences";
                using (new CreatedKeys(preferences))
                try
                {
                    var steps = new List<int>();
                    Acceleration.BiosFixResult result = Acceleration.BiosAutoFix.Run(profile, games, (text, percent) => steps.Add(percent));

                    Assert.Equal("GpuPreference=2;", RegistryHelper.ReadString(preferences, exe));
                    Assert.Contains("1 games set to run on NVIDIA GeForce RTX 4070", result.Changed);
                    Assert.Equal("dedicated GPU + Resizable BAR + XMP + iGPU off", result.Summary);
                    Assert.Equal(5, result.UefiSteps.Count);
                    Assert.Contains("Advanced › PCI Subsystem Settings › Above 4G Decoding: Enabled, Re-Size BAR Support: Auto", result.UefiSteps);
                    Assert.Contains("Ai Tweaker › Ai Overclock Tuner: XMP I", result.UefiSteps);
                    Assert.True(result.HasFixes && result.RestartNeeded);
                    Assert.Equal(100, steps.Last());

                    // Run again: the game is set already, and a PC with nothing to fix gets nothing to do.
                    Assert.Empty(Acceleration.BiosAutoFix.Run(profile, games, null).Changed);
                    Acceleration.BiosFixResult clean = Acceleration.BiosAutoFix.Run(new SystemProfile(), games, null);
                    Assert.False(clean.HasFixes || clean.RestartNeeded);
                }
                finally
                {
                    RegistryHelper.RestoreValue(preferences, exe);
                }
            }
        }

        [Fact]
        public void StutterScanFindsWhatTheTweaksBoostAndProfileLeaveOpenAndFixesIt()
        {
            using (new TestFolder())
            {
                bool timerSet = false;
                var tweaks = new List<ComponentStatus>
                {
                    new ComponentStatus { Name = Resources2.Strings.SC(), Description = "Precise timer for games", Category = "CPU", readyCheck = () => timerSet, onInstall = () => timerSet = true, NeedsRestart = true },
                    new ComponentStatus { Name = Resources2.Strings.Td(), Description = "Background recording off", readyCheck = () => true },
                    new ComponentStatus { Name = Resources2.Strings.RT(), Description = "Multiplane overlay off", availabilityCheck = () => false, readyCheck = () => false },
                    new ComponentStatus { Name = "unrelated", Description = "Not about stutter", readyCheck = () => false }
                };
                foreach (ComponentStatus tweak in tweaks) tweak.Refresh();
                // The constructor ends in a Windows call: its settings are set by then.
                var boost = (BoostController)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(BoostController));
                try { typeof(BoostController).GetConstructor(Type.EmptyTypes).Invoke(boost, null); } catch (System.Reflection.TargetInvocationException) { }
                boost.LockTimer = false;
                var profile = new SystemProfile { RamRatedMhz = 6000, RamConfiguredMhz = 4800 };

                Acceleration.MetricsHistory scan = Acceleration.ReportBuilder.BuildReport(profile, tweaks, boost);

                Assert.Equal(new[] { "Precise timer for games", "Timer lock off", "RAM below its rated speed" }, scan.Items.Select(f => f.Title).ToArray());
                Assert.Equal(new[] { 3, 2, 100 - 15 - 7 - 15 }, new[] { scan.IssueCount, scan.FixableCount, scan.Score });
                Assert.Equal(new[] { true, true, false }, scan.Items.Select(f => Acceleration.ReportBuilder.TryApplyFix(f, profile, tweaks, boost)).ToArray());
                Assert.True(timerSet && tweaks[0].IsReady && boost.LockTimer);
                Assert.Equal(Resources2.Strings.SC(), Acceleration.SettingsStore.Load().ExcludedFiles); // needs a restart: checked after it

                scan = Acceleration.ReportBuilder.BuildReport(profile, tweaks, boost);
                Assert.Equal(new[] { 1, 0, 85 }, new[] { scan.IssueCount, scan.FixableCount, scan.Score });
            }
        }

        [Fact]
        public void CopiedReportHoldsWhatItWasGiven()
        {
            var profile = new SystemProfile { CpuName = "AMD Ryzen 7 7800X3D", CpuCoreCount = 8, CpuThreadCount = 16, TotalRamBytes = 34359738368L, RamConfiguredMhz = 4800, RamRatedMhz = 6000, BoardModel = "B650 AORUS ELITE",
                SystemDriveFreeBytes = 200L << 30, SystemDriveTotalBytes = 1000L << 30 };
            profile.Gpus.Add(new GpuInfo { Name = "AMD Radeon RX 7800 XT", Driver = "31.0.24027" });
            var tweaks = new List<ComponentStatus>
            {
                new ComponentStatus { Name = "game_mode_on", Description = "Game Mode on", Category = "Windows", IsReady = true },
                new ComponentStatus { Name = "mpo_off", Description = "Multiplane overlay off", Category = "GPU" }
            };
            var audit = new Acceleration.ReportSummary();
            audit.Findings.Add(new Acceleration.Finding { Location = "PCI Express › Link State Power Management", CurrentValue = "AC value 2", Severity = Resources2.Strings.BJ(), Recommendation = "Set it to Off" });
            var apps = new List<Acceleration.AccelerationTarget> { new Acceleration.AccelerationTarget { DisplayName = "Discord", IsAccelerationOff = true } };
            var dpc = new Benchmarking.BenchmarkResult { MedianLatency = 38, P99Latency = 412, MaxLatency = 1890, SpikeCount = 3, DurationSeconds = 60 };
            dpc.Hotspots.Add(new Benchmarking.Hotspot { DriverName = "ndis.sys", DriverPath = "Network driver", LongestUs = 1890, Count = 5120 });

            string text = DiagnosticReport.Build(profile, tweaks, audit, apps, dpc);

            foreach (string expected in new[] { "CPU: AMD Ryzen 7 7800X3D (8 cores / 16 threads)", "GPU: AMD Radeon RX 7800 XT · driver 31.0.24027", "32 GB", "4800 MT/s (rated 6000)",
                "B650 AORUS ELITE", "1 of 2 applied", "pending: Multiplane overlay off [GPU]", "1 critical, 0 warnings",
                "PCI Express › Link State Power Management: AC value 2 — Set it to Off", "Discord: off", "median 38 µs · p99 412 µs · max 1890 µs · 3 spikes in 60 s",
                "ndis.sys (Network driver): peak 1890 µs · 5120 ints", "RAM speed 4800", "system drive 200 GB free of 1000 GB" + Environment.NewLine })
                Assert.Contains(expected, text);
            Assert.Contains("DPC LATENCY == not measured", DiagnosticReport.Build(profile, tweaks, audit, apps, null));
            Assert.Contains("12% of the time (clock 3200–4700 MHz): check the cooler mount and the PBO/PPT limits",
                DiagnosticReport.DescribeThrottling(new SessionReport { ThrottlePercent = 12, ThrottledMinClockMhz = 3200, ThrottledMaxClockMhz = 4700 }, profile));
        }

        [Fact]
        public void PowerAuditGapsAreCountedAsCriticalAndWarnings()
        {
            using (var folder = new TestFolder())
            {
                // Balanced plan; PCIe link saving 2, boost off, minimum state 5 %, no parked cores, USB suspend on.
                string fake = Path.Combine(folder.Path, "powercfg");
                File.WriteAllText(fake, "#!/bin/sh\ncase \"$4\" in\n ee12f906*) v=2;; be337238*) v=0;; 893dee8e*) v=5;; 0cc5b647*) v=64;; 48e6b7a6*) v=1;;\n"
                    + " *) echo 'Power Scheme GUID: 381b4222-f694-41f0-9685-ff5bb260df2e  (Balanced)'; exit;;\nesac\n"
                    + "printf 'Current AC Power Setting Index: 0x%08x\\nCurrent DC Power Setting Index: 0x%08x\\n' 0x$v 0x$v\n");
                System.Diagnostics.Process.Start("chmod", "+x " + fake).WaitForExit();
                string path = Environment.GetEnvironmentVariable("PATH");
                Environment.SetEnvironmentVariable("PATH", folder.Path + Path.PathSeparator + path);
                try
                {
                    Acceleration.ReportSummary audit = DiagnosticReport.AuditPowerPlan(new SystemProfile());
                    Assert.Equal(new[] { "warn", "critical", "critical", "warn", "ok", "warn" }, audit.Findings.Select(f => f.Severity).ToArray());
                    Assert.Contains("== OS POWER AUDIT == 2 critical, 3 warnings", DiagnosticReport.Build(null, null, audit, null, null));
                }
                finally { Environment.SetEnvironmentVariable("PATH", path); }
            }
        }
    }
}
