using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Acceleration;
using App.Data;
using Microsoft.Win32;
using Xunit;

namespace Zenith.Tests
{
    [Collection("Static")]
    public class BoostTests
    {
        [Fact]
        public void BoostPinsOnlyWithEnoughCoresAndLimitsOnlyBackgroundHogsUntilRestored()
        {
            var hybrid = new SystemProfile { CpuName = "13th Gen Intel(R) Core(TM) i7-13700K", CpuCoreCount = 16, CpuThreadCount = 24 };
            string description;
            IntPtr mask = BoostController.ComputeAffinityMask(hybrid, out description);
            Assert.Equal(Environment.ProcessorCount > 16 ? 0xFFFFL : 0L, mask.ToInt64());
            Assert.Equal(IntPtr.Zero, BoostController.ComputeAffinityMask(new SystemProfile { CpuName = "Intel Core i5-4460", CpuCoreCount = 4, CpuThreadCount = 4 }, out description));

            // The constructor reads the CPU load through kernel32, which Mono lacks: its field set-up has run by then.
            var boost = (BoostController)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(BoostController));
            try { typeof(BoostController).GetConstructor(Type.EmptyTypes).Invoke(boost, null); } catch (TargetInvocationException) { }
            using (var folder = new TestFolder())
            using (Process hog = StartNamed(folder.Path, "Slack"))
            using (Process game = StartNamed(folder.Path, "cs2"))
            {
                try
                {
                    typeof(BoostController).GetMethod("ThrottleBackgroundHogs", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(boost, null);
                    hog.Refresh();
                    game.Refresh();
                    Assert.Equal(ProcessPriorityClass.Idle, hog.PriorityClass);
                    Assert.Equal(ProcessPriorityClass.Normal, game.PriorityClass);
                    Assert.True(boost.ThrottledBgCount >= 1);

                    boost.RestoreThrottled();
                    hog.Refresh();
                    Assert.Equal(ProcessPriorityClass.Normal, hog.PriorityClass);
                    Assert.Equal(0, boost.ThrottledBgCount);
                }
                finally
                {
                    hog.Kill();
                    game.Kill();
                }
            }
        }

        private static Process StartNamed(string folder, string name)
        {
            string exe = Path.Combine(folder, name);
            File.Copy("/bin/sleep", exe);
            Process process = Process.Start(new ProcessStartInfo(exe, "120") { UseShellExecute = false });
            System.Threading.Thread.Sleep(300);
            return process;
        }

        [Fact]
        public void WithWindowsZenithStartsInTheTray()
        {
            const string run = "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Run";
            string old = RegistryHelper.ReadString(run, "Zenith");
            using (new TestFolder())
            using (new CreatedKeys(run))
            {
                try
                {
                    BoostController.SetAutostart(true);
                    Assert.True(BoostController.IsAutostartEnabled());
                    Assert.EndsWith("\" " + Resources2.Strings.h(), RegistryHelper.ReadString(run, "Zenith"));
                    BoostController.SetAutostart(false);
                    Assert.False(BoostController.IsAutostartEnabled());
                }
                finally { if (old != null) RegistryHelper.WriteValue(run, "Zenith", old, RegistryValueKind.String); }
            }
        }

        [Fact]
        public void BoostSwitchedOffAndSavedDoesNotComeBackAtTheNextStart()
        {
            using (new TestFolder())
            {
                var boost = (BoostController)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(BoostController));
                try { typeof(BoostController).GetConstructor(Type.EmptyTypes).Invoke(boost, null); } catch (TargetInvocationException) { }
                boost.ManualBoost = true;
                boost.PinGameCores = boost.LimitBackgroundHogs = boost.GameLaunchCleaner = true;
                boost.Save();
                Assert.True(SettingsStore.Load().RunAtStartup);

                boost.SetActive(false); // as on a revoked or deactivated licence: the Pro options go off too
                boost.Save();
                Assert.False(boost.ManualBoost);
                AppSettings saved = SettingsStore.Load();
                Assert.False(saved.RunAtStartup || saved.AllowPrerelease || saved.ShowNotifications || saved.Verbose);
            }
        }

        [Fact]
        public void PackageManagerTableBecomesUpdatesRuntimesFirstWithoutZenithItself()
        {
            string output = "\r   - \r   \\ \r" +
                "Name                            Id                            Version        Available      Source\r\n" +
                "--------------------------------------------------------------------------------------------------\r\n" +
                "Mozilla Firefox (x64 en-US)     Mozilla.Firefox               119.0          120.0.1        winget\r\n" +
                "Zenith                          Zenith.Optimizer              2.2.6          2.2.7          winget\r\n" +
                "Microsoft Visual C++ 2015-2022  Microsoft.VCRedist.2015+.x64  14.36.32532.0  14.38.33135.0  winget\r\n" +
                "7-Zip 23.01 (x64)               7zip.7zip                     23.01          24.08          winget\r\n" +
                "3 upgrades available.\r\n" +
                "\r\n" +
                "The following packages have an upgrade available, but require explicit targeting for upgrade:\r\n" +
                "Name      Id           Version Available Source\r\n" +
                "Discord   Discord.Discord 1.0  1.1      winget\r\n";
            var parse = typeof(DriverUpdateManager).GetMethod("ParseUpdateList", BindingFlags.NonPublic | BindingFlags.Static);

            var entries = (List<ServiceEntry>)parse.Invoke(null, new object[] { output });

            Assert.Equal(new[] { "Microsoft.VCRedist.2015+.x64", "Mozilla.Firefox", "7zip.7zip" }, entries.Select(e => e.Command).ToArray());
            Assert.Equal("Microsoft Visual C++ 2015-2022", entries[0].Title);
            Assert.Equal(Resources2.Strings.eb(), entries[0].Kind);
            Assert.Equal(Resources2.Strings.zT(), entries[1].Kind);
            Assert.Contains("119.0", entries[1].Details);
            Assert.Contains("120.0.1", entries[1].Details);
            Assert.True(entries.All(e => e.Enabled && e.Status == Resources2.Strings.eI()));
            Assert.Empty((List<ServiceEntry>)parse.Invoke(null, new object[] { "No installed package found matching input criteria." }));
        }

        [Fact]
        public void PackageManagerThatHangsIsStoppedAtTheTimeout()
        {
            using (var folder = new TestFolder())
            {
                string fake = Path.Combine(folder.Path, "winget");
                File.WriteAllText(fake, "#!/bin/sh\necho 'Searching'\nexec sleep 20\n");
                Process.Start("chmod", "+x " + fake).WaitForExit();
                string path = Environment.GetEnvironmentVariable("PATH");
                Environment.SetEnvironmentVariable("PATH", folder.Path + Path.PathSeparator + path);
                try
                {
                    var run = typeof(DriverUpdateManager).GetMethod("RunCommand", BindingFlags.NonPublic | BindingFlags.Static);
                    var watch = Stopwatch.StartNew();
                    Assert.Contains("Searching", (string)run.Invoke(null, new object[] { "upgrade", 1000 }));
                    Assert.True(watch.Elapsed.TotalSeconds < 10);
                }
                finally { Environment.SetEnvironmentVariable("PATH", path); }
            }
        }

        [Fact]
        public void LatestDriverBackupIsTheNewestFolderHoldingDrivers()
        {
            using (var folder = new TestFolder())
            {
                string root = Path.Combine(StorageLocation.DataFolder, "DriverBackups");
                Write(Path.Combine(root, "2024-01-05_10-00-00", "oem1.inf"), 10);
                Write(Path.Combine(root, "2024-03-02_09-30-00", "nvidia", "nv_disp.inf"), 100);
                Write(Path.Combine(root, "2024-03-02_09-30-00", "nvidia", "nvlddmkm.sys"), 250);
                Write(Path.Combine(root, "2024-03-02_09-30-00", "oem7.cat"), 5);
                Write(Path.Combine(root, "2024-06-01_08-00-00", "export.log"), 1);
                Write(Path.Combine(root, "my drivers", "oem2.inf"), 1);

                BackupInfo latest = Zenith.BackupService.FindLatestBackup();

                Assert.Equal("2024-03-02_09-30-00", latest.Name);
                Assert.Equal(3, latest.FileCount);
                Assert.Equal(355L, latest.TotalBytes);
            }
            using (new TestFolder())
            {
                Assert.Null(Zenith.BackupService.FindLatestBackup());
                Assert.False(Zenith.BackupService.RestoreLatestBackup(null).Item1);
            }
        }

        [Fact]
        public void SavedGpuTuningIsReadBackAsSaved()
        {
            using (new TestFolder())
            {
                UsageThresholds tuning = GpuTuner.BuildTuningProfile(new GpuInfo { Name = "AMD Radeon RX 7800 XT" }, "Performance", 0, 85);
                GpuTuner.SaveOcProfile(tuning);

                UsageThresholds loaded = GpuTuner.LoadSavedOcProfile();

                Assert.True(GpuTuner.HasSavedOcProfile());
                Assert.Equal(new object[] { "AMD", "AMD Radeon RX 7800 XT", "Performance", 2500, 2600, 1090, 2600, 15, true },
                    new object[] { loaded.Manufacturer, loaded.Model, loaded.Preset, loaded.CurrentValue, loaded.PeakValue, loaded.Voltage, loaded.MemoryClock, loaded.PowerLimit, loaded.CustomFanCurve });
                Assert.Equal(new[] { 30, 48, 62, 74, 82 }, loaded.FanTemperatures);
                Assert.Equal(new[] { 35, 58, 80, 95, 100 }, loaded.FanSpeeds);
                GpuTuner.ResetNvidiaOffsets();
                Assert.False(GpuTuner.HasSavedOcProfile());
                Assert.Null(GpuTuner.LoadSavedOcProfile());
            }
        }

        [Fact]
        public void GpuDriverTweaksAreWrittenReappliedAfterADriverResetAndReverted()
        {
            string key = "HKCU\\Software\\ZenithTests-" + Guid.NewGuid().ToString("N") + "\\Gpu\\0000";
            using (new TestFolder())
            using (new CreatedKeys(key))
            {
                RegistryHelper.WriteValue(key, "DriverDesc", "NVIDIA GeForce RTX 4070", RegistryValueKind.String);
                RegistryHelper.ApplyValue(key, "PowerMizerEnable", 0, RegistryValueKind.DWord, false, null);
                var profile = new SystemProfile();
                profile.Gpus.Add(new GpuInfo { Name = "NVIDIA GeForce RTX 4070", Driver = key });
                profile.Gpus.Add(new GpuInfo { Name = "AMD Radeon RX 7800 XT", Driver = key + "\\Missing" });

                Assert.Empty(SystemTweaks.ApplyOptimizations(profile, null).Messages);
                SystemTweaks.ApplyGpuDriverTweaks(profile);
                Assert.Equal(1L, RegistryHelper.ReadLongValue(key, "PowerMizerEnable"));
                Assert.Equal(0x2222L, RegistryHelper.ReadLongValue(key, "PerfLevelSrc"));
                Assert.Null(RegistryHelper.ReadValue(key, "PP_SclkDeepSleepDisable"));

                RegistryHelper.ApplyValue(key, "PowerMizerEnable", 0, RegistryValueKind.DWord, false, null);
                SystemTweaks.ApplyResult reapplied = SystemTweaks.ApplyOptimizations(profile, null);
                Assert.Single(reapplied.Messages);
                Assert.True(reapplied.RebootRequired);
                Assert.Equal(1L, RegistryHelper.ReadLongValue(key, "PowerMizerEnable"));

                foreach (string backup in KeyValueStore.FindKeys("reg|"))
                    RegistryHelper.RestoreEntry(backup);
                Assert.Equal(0L, RegistryHelper.ReadLongValue(key, "PowerMizerEnable"));
                Assert.Null(RegistryHelper.ReadValue(key, "PerfLevelSrc"));
            }
        }

        [Fact]
        public void CleaningTempAndShaderCachesEmptiesTempAndEndsTheUpdatedGameBanner()
        {
            using (var folder = new TestFolder())
            {
                string temp = Path.Combine(folder.Path, "tmp") + "/";
                Write(Path.Combine(temp, "setup.log"), 20);
                Write(Path.Combine(temp, "installer", "part.bin"), 20);
                string patched = Path.Combine(folder.Path, "games", "Patched.exe"), old = Path.Combine(folder.Path, "games", "Old.exe");
                Write(patched, 1);
                Write(old, 1);
                File.SetLastWriteTimeUtc(old, DateTime.UtcNow.AddDays(-30));
                var games = new List<global::App.Data.ScanResult>
                {
                    new global::App.Data.ScanResult { DisplayName = "Old Game", FilePath = old },
                    new global::App.Data.ScanResult { DisplayName = "Patched Game", FilePath = patched }
                };
                string label;
                Assert.True(SystemTweaks.TryFindUpdatedGame(games, out label));
                Assert.Equal("Patched Game", label);

                // Mono reads the temp folder once per process: the clean runs in a child process whose TMPDIR (and
                // home) is this test's folder, and only if the child sees that folder as its temp folder.
                string script = Path.Combine(folder.Path, "clean.cs");
                File.WriteAllText(script, "if (System.IO.Path.GetTempPath() == \"" + temp + "\") Acceleration.SystemTweaks.CleanTempFiles();");
                var start = new ProcessStartInfo("csharp", "-r:\"" + typeof(SystemTweaks).Assembly.Location + "\" \"" + script + "\"") { UseShellExecute = false };
                start.EnvironmentVariables["TMPDIR"] = temp;
                start.EnvironmentVariables["TMP"] = temp;
                start.EnvironmentVariables["HOME"] = folder.Path;
                start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(folder.Path, "home");
                using (Process child = Process.Start(start))
                    Assert.True(child.WaitForExit(120000));
                StorageLocation.DataFolder = Path.Combine(folder.Path, "home", "Zenith");

                Assert.Empty(Directory.GetFileSystemEntries(temp));
                Assert.False(SystemTweaks.TryFindUpdatedGame(games, out label));
            }
        }

        private static void Write(string path, int bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[bytes]);
        }
    }
}
