using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Acceleration;
using App.Data;
using Benchmarking;
using Microsoft.Win32;
using Xunit;

namespace Zenith.Tests
{
    [Collection("Static")]
    public class CatalogueTests
    {
        private const string GameBarKey = "Software\\Microsoft\\GameBar";
        private const string BackgroundAppsKey = "Software\\Microsoft\\Windows\\CurrentVersion\\BackgroundAccessApplications";

        // Runs the test, then deletes the catalogue's registry keys the test created.
        private static void WithKeys(Action test)
        {
            using (new CreatedKeys("HKCU\\" + GameBarKey, "HKCU\\" + BackgroundAppsKey))
                test();
        }

        private static ComponentStatus Find(List<ComponentStatus> tweaks, string name)
        {
            ComponentStatus tweak = tweaks.Single(t => t.Name == name);
            tweak.Refresh();
            return tweak;
        }

        private static BoostController NewBoost()
        {
            var boost = (BoostController)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(BoostController));
            try { typeof(BoostController).GetConstructor(Type.EmptyTypes).Invoke(boost, null); } catch (TargetInvocationException) { }
            return boost;
        }

        [Fact]
        public void ATweakTogglesOnAndOffFromItsRow()
        {
            using (new TestFolder())
                WithKeys(() =>
                {
                    ComponentStatus gameMode = Find(BenchmarkStore.BuildCatalog(new SystemProfile()), Resources2.Strings.Tj());
                    Assert.Equal(Resources2.Strings.dB(), gameMode.Category);
                    Assert.False(gameMode.IsReady);

                    TweakRunResult on = TweakRunner.Run(gameMode);
                    Assert.True(on.Success);
                    Assert.True(gameMode.IsReady);
                    Assert.Equal(1L, RegistryHelper.ReadLongValue("HKCU\\" + GameBarKey, "AutoGameModeEnabled"));

                    TweakRunResult off = TweakRunner.Run(gameMode);
                    Assert.True(off.Success);
                    Assert.False(gameMode.IsReady);
                    Assert.Null(RegistryHelper.ReadValue("HKCU\\" + GameBarKey, "AutoGameModeEnabled"));
                });
        }

        [Fact]
        public void RevertEverythingPutsBackWhatWasApplied()
        {
            using (new TestFolder())
                WithKeys(() =>
                {
                    var profile = new SystemProfile();
                    List<ComponentStatus> tweaks = BenchmarkStore.BuildCatalog(profile);
                    RegistryHelper.WriteValue("HKCU\\" + BackgroundAppsKey, "GlobalUserDisabled", "0", RegistryValueKind.DWord);
                    Find(tweaks, Resources2.Strings.Tj()).onInstall();
                    Find(tweaks, Resources2.Strings.tF()).onInstall();
                    KeyValueStore.AddIfMissing(Resources2.Strings.ZU() + "ZenithTestService", "3"); // switched off in the startup manager
                    string approved = Resources2.Strings.aaK(), perf = Resources2.Strings.Wh() + "quake.exe" + Resources2.Strings.WI();
                    using (new CreatedKeys(approved, perf))
                    {
                        Assert.True(StartupScanner.SetEntryEnabled(new StartupEntry { Kind = StartupSource.Registry, Name = "ZenithTestApp", Id = "ZenithTestApp", KeyPath = approved }, false, out string error));
                        Assert.True(PriorityManager.ApplyPriority("quake.exe", CpuPriorityLevel.High));
                        SettingsStore.MarkPendingReboot(new[] { Resources2.Strings.Tj() }); // waits for a restart

                        Assert.Equal(2, BenchmarkStore.RevertAll(tweaks, profile));
                        Assert.Null(RegistryHelper.ReadValue(approved, "ZenithTestApp"));
                        Assert.Null(RegistryHelper.ReadValue(perf, "CpuPriorityClass"));
                        Assert.Empty(PriorityManager.LoadRules()); // not set again at the next start
                        Assert.Equal("", SettingsStore.Load().ExcludedFiles);
                    }
                    Assert.False(Find(tweaks, Resources2.Strings.Tj()).IsReady);
                    Assert.False(Find(tweaks, Resources2.Strings.tF()).IsReady);
                    Assert.Null(RegistryHelper.ReadValue("HKCU\\" + GameBarKey, "AllowAutoGameMode"));
                    Assert.Equal(0L, RegistryHelper.ReadLongValue("HKCU\\" + BackgroundAppsKey, "GlobalUserDisabled"));
                    Assert.Equal(0, KeyValueStore.Count);
                });
        }

        [Fact]
        public void RevertingDedicatedGpuGamesKeepsWindowedOptimizations()
        {
            const string preferences = "HKCU\\Software\\Microsoft\\DirectX\\UserGpuPreferences";
            List<global::App.Data.ScanResult> games = BenchmarkStore.Games;
            using (new TestFolder())
            using (new CreatedKeys(preferences))
                try
                {
                    BenchmarkStore.Games = new List<global::App.Data.ScanResult> { new global::App.Data.ScanResult { DisplayName = "Quake", FilePath = "C:\\Games\\quake.exe" } };
                    var profile = new SystemProfile { Gpus = { new GpuInfo { Name = "NVIDIA GeForce RTX 4070" }, new GpuInfo { Name = "Intel UHD Graphics 770", IsIntegrated = true } } };
                    List<ComponentStatus> tweaks = BenchmarkStore.BuildCatalog(profile);
                    Find(tweaks, Resources2.Strings.rC()).onInstall();
                    ComponentStatus dedicated = Find(tweaks, Resources2.Strings.RX());
                    dedicated.onInstall();

                    dedicated.onRemove();
                    Assert.Null(RegistryHelper.ReadValue(preferences, "C:\\Games\\quake.exe"));
                    Assert.True(Find(tweaks, Resources2.Strings.rC()).IsReady);
                }
                finally
                {
                    BenchmarkStore.Games = games;
                }
        }

        [Fact]
        public void TheUsersOwnDnsIsNotCountedAsAppliedNorReverted()
        {
            NetworkAdapter adapter = BenchmarkStore.Adapter;
            string tcpKey = "HKLM\\SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters\\Interfaces\\{zenith-test}";
            using (new TestFolder())
            using (new CreatedKeys(tcpKey))
                try
                {
                    BenchmarkStore.Adapter = new NetworkAdapter { InterfaceId = "{zenith-test}", ConnectionName = "Test" };
                    RegistryHelper.WriteValue(tcpKey, "NameServer", "1.1.1.1", RegistryValueKind.String);
                    List<ComponentStatus> tweaks = BenchmarkStore.BuildCatalog(new SystemProfile());
                    Assert.False(Find(tweaks, Resources2.Strings.DnsTweakName()).IsReady);

                    KeyValueStore.AddIfMissing("dns|{zenith-test}", ""); // set by Zenith, which kept the servers it replaced
                    Assert.True(Find(tweaks, Resources2.Strings.DnsTweakName()).IsReady);
                }
                finally
                {
                    BenchmarkStore.Adapter = adapter;
                }
        }

        [Fact]
        public void SettingsAreWrittenAndLoadedBack()
        {
            using (new TestFolder())
            {
                SettingsStore.Update(s => { s.LogLevel = 2; s.Language = "quiet"; s.ShowNotifications = true; });
                SettingsStore.MarkPendingReboot(new[] { "a", "b" });
                SettingsStore.MarkPendingReboot(new[] { "B", "c" });

                AppSettings loaded = SettingsStore.Load();
                Assert.Equal(2, loaded.LogLevel);
                Assert.Equal("quiet", loaded.Language);
                Assert.True(loaded.ShowNotifications);
                Assert.False(loaded.Enabled);
                Assert.Equal("a,b,c", loaded.ExcludedFiles);
                Assert.True(loaded.LastRunTicks > 0);
                Assert.True(File.Exists(StorageLocation.ResolvePath("settings.ini")));
            }
        }

        [Fact]
        public void AnExportedConfigurationIsImportedAndApplied()
        {
            using (var folder = new TestFolder())
                WithKeys(() =>
                {
                    List<ComponentStatus> tweaks = BenchmarkStore.BuildCatalog(new SystemProfile());
                    ComponentStatus gameMode = Find(tweaks, Resources2.Strings.Tj());
                    gameMode.onInstall();
                    gameMode.Refresh();
                    SettingsStore.Update(s => { s.ShowNotifications = true; s.Language = "quiet"; });
                    string file = Path.Combine(folder.Path, "zenith-config.json");
                    File.WriteAllText(file, ConfigExporter.Export(tweaks, SettingsStore.Load()));

                    gameMode.onRemove();
                    SettingsStore.Update(s => { s.ShowNotifications = false; s.Language = "gaming"; });
                    BoostController boost = NewBoost();

                    Tuple<int, int, string> result = ConfigExporter.Import(file, tweaks, boost);
                    Assert.Equal(1, result.Item1);
                    Assert.Equal(0, result.Item2);
                    Assert.True(gameMode.IsReady);
                    Assert.True(SettingsStore.Load().ShowNotifications);
                    Assert.Equal("quiet", SettingsStore.Load().Language);
                    Assert.True(boost.LimitBackgroundHogs);
                    Assert.False(boost.AutoBoostOnGame || boost.LockTimer || boost.AutoPurgeStandby || boost.BoostGamePriority); // the quiet configuration is in force
                    gameMode.onRemove();

                    Assert.Equal(0, ConfigExporter.Import("{\"tweaks\": []}", tweaks, boost).Item1);
                });
        }

        [Fact]
        public void QuietAndGamingModesSetTheBoostAndAreRemembered()
        {
            using (new TestFolder())
            {
                BoostController boost = NewBoost();
                ConfigExporter.ApplyMode("quiet", new SystemProfile(), boost);
                Assert.False(boost.AutoBoostOnGame);
                Assert.False(boost.LimitBackgroundHogs);
                Assert.Equal("quiet", SettingsStore.Load().Language);

                ConfigExporter.ApplyMode("gaming", new SystemProfile(), boost);
                Assert.True(boost.AutoBoostOnGame && boost.LockTimer && boost.LimitBackgroundHogs);
                Assert.Equal("gaming", SettingsStore.Load().Language);
                Assert.True(SettingsStore.Load().ShowNotifications);
            }
        }
    }
}
