using System;
using System.Collections.Generic;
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
    public class ProfileTests
    {
        private const string Ifeo = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Image File Execution Options\\";

        [Theory]
        [InlineData("F5-6000J3038F16G", 6000, 5)]
        [InlineData("CMK32GX5M2B6000C36", 6000, 5)]
        [InlineData("PSD416G320081", 3200, 4)]
        [InlineData("Kit DDR4-3600 CL16", 3600, 4)]
        [InlineData("M378A1K43EB2-CWE 3200", 3200, 0)]
        [InlineData("HMCG88AGBUA081N", 0, 0)]
        public void RatedRamSpeedIsReadOffThePartNumber(string partNumber, int ratedMhz, int generation)
        {
            var profile = new SystemProfile { RamDescription = partNumber };
            typeof(SystemProfile).GetMethod("ParseRamSpec", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { profile });
            Assert.Equal(ratedMhz, profile.RamRatedMhz);
            Assert.Equal(generation, profile.RamGeneration);
        }

        [Fact]
        public void WarningsAndSummaryFollowTheHardware()
        {
            var profile = new SystemProfile
            {
                CpuName = "AMD Ryzen 9 7950X3D 16-Core Processor",
                CpuCoreCount = 16,
                BoardManufacturer = "Micro-Star International Co., Ltd.",
                TotalRamBytes = 32L << 30,
                RamConfiguredMhz = 4800,
                RamRatedMhz = 6000
            };
            profile.Gpus.Add(new GpuInfo { Name = "NVIDIA GeForce RTX 4080", VramBytes = 16L << 30, ReBarSupported = true, ReBarSizeMb = 256, RefreshRateHz = 60, MaxRefreshRateHz = 144 });
            profile.Gpus.Add(new GpuInfo { Name = "AMD Radeon Graphics", VramBytes = 512L << 20, IsIntegrated = true });

            List<HardwareAlert> warnings = profile.GetWarnings();

            Assert.Equal(new[] { "RAM speed 4800 → 6000 MT/s", "Resizable BAR is off", "Integrated graphics is enabled", "Monitor runs at 60 Hz of 144 Hz" },
                warnings.Select(w => w.Title).ToArray());
            Assert.Contains("EXPO", warnings[0].Advice);
            Assert.All(warnings.Take(3), w => Assert.Equal("Open MSI BIOS guide", w.LinkText));
            Assert.False(warnings[2].IsWarning);
            Assert.Equal("Desktop · 16-core X3D CPU (V-Cache) · 32 GB RAM", profile.HardwareProfileTag);
            Assert.Contains("X3D V-Cache CPU", profile.HardwareProfileSummary);

            profile.RamConfiguredMhz = 6000;
            profile.Gpus.RemoveAt(1);
            profile.MainGpu.ReBarSizeMb = 16384;
            profile.MainGpu.RefreshRateHz = 144;
            profile.IsPortable = true;
            Assert.Empty(profile.GetWarnings());
        }

        [Fact]
        public void CpuPriorityIsSetReadBackAndCleared()
        {
            string exe = "zgame" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".exe";
            using (new TestFolder())
            using (new CreatedKeys("HKLM\\" + Ifeo.TrimEnd('\\')))
            {
                try
                {
                    Assert.True(PriorityManager.ApplyPriority(exe, CpuPriorityLevel.High));
                    Assert.Equal(3L, RegistryHelper.ReadLongValue("HKLM\\" + Ifeo + exe + "\\PerfOptions", "CpuPriorityClass"));
                    Assert.Equal(3L, RegistryHelper.ReadLongValue("HKLM\\" + Ifeo + exe + "\\PerfOptions", "IoPriority"));
                    Assert.Equal(CpuPriorityLevel.High, PriorityManager.ReadSavedPriority(exe));
                    Assert.Equal(CpuPriorityLevel.High, PriorityManager.LoadRules()[exe]);
                    Assert.False(PriorityManager.ApplyPriority("explorer.exe", CpuPriorityLevel.High));

                    // Something removed the Windows setting: the next start of Zenith writes it again from the saved rules.
                    Registry.LocalMachine.DeleteSubKeyTree(Ifeo + exe, false);
                    PriorityManager.RestorePriorities();
                    Assert.Equal(CpuPriorityLevel.High, PriorityManager.ReadSavedPriority(exe));

                    Assert.Equal(1, PriorityManager.ClearAllRules());
                    Assert.Equal(CpuPriorityLevel.NoInfluence, PriorityManager.ReadSavedPriority(exe));
                    Assert.Null(RegistryHelper.ReadValue("HKLM\\" + Ifeo + exe + "\\PerfOptions", "IoPriority"));
                    Assert.Empty(PriorityManager.LoadRules());
                }
                finally { Registry.LocalMachine.DeleteSubKeyTree(Ifeo + exe, false); }
            }
        }

        [Fact]
        public void DefaultPrioritiesRaiseGamesAndLowerBackgroundApps()
        {
            string game = "zgame" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".exe";
            var games = new List<global::App.Data.ScanResult> { new global::App.Data.ScanResult { DisplayName = "Game", FilePath = "/games/" + game } };
            using (new TestFolder())
            using (new CreatedKeys("HKLM\\" + Ifeo.TrimEnd('\\')))
            {
                string[] existing = RegistryHelper.ListSubKeyNames("HKLM\\" + Ifeo);
                List<string> written = new List<string>();
                try
                {
                    int count = PriorityManager.ApplyDefaultPriorities(new SystemProfile { CpuCoreCount = 4 }, games);
                    written = PriorityManager.LoadRules().Keys.ToList();
                    Assert.Equal(written.Count, count);
                    Assert.Equal(CpuPriorityLevel.AboveNormal, PriorityManager.ReadSavedPriority(game));
                    Assert.Equal(CpuPriorityLevel.Low, PriorityManager.ReadSavedPriority("chrome.exe"));
                    Assert.Equal(CpuPriorityLevel.BelowNormal, PriorityManager.ReadSavedPriority("Discord.exe"));

                    Assert.Equal(count, PriorityManager.ClearAllRules());
                    Assert.Equal(CpuPriorityLevel.NoInfluence, PriorityManager.ReadSavedPriority("chrome.exe"));
                }
                finally
                {
                    foreach (string exe in written.Except(existing, StringComparer.OrdinalIgnoreCase))
                        Registry.LocalMachine.DeleteSubKeyTree(Ifeo + exe, false);
                }
            }
        }

        [Fact]
        public void BloatListShowsInstalledCatalogueAppsAndTheRecommendationKeepsTheGameBarOnX3D()
        {
            using (var folder = new TestFolder())
            {
                string fake = Path.Combine(folder.Path, "powershell.exe");
                File.WriteAllText(fake, "#!/bin/sh\nprintf 'Microsoft.BingNews\\nSome.Other.App\\nMicrosoft.XboxGamingOverlay\\n'\n");
                System.Diagnostics.Process.Start("chmod", "+x " + fake).WaitForExit();
                string path = Environment.GetEnvironmentVariable("PATH");
                Environment.SetEnvironmentVariable("PATH", folder.Path + Path.PathSeparator + path);
                try
                {
                    List<ConfigEntry> items = BloatRemover.LoadItems();
                    Assert.Equal(new[] { "Microsoft.BingNews", "Microsoft.XboxGamingOverlay" }, items.Select(i => i.PackageName).ToArray());
                    Assert.Equal(new[] { true, false }, items.Select(i => i.IsEnabled).ToArray());
                    Assert.False(BloatRemover.IsApplied());

                    var x3dLowRam = new SystemProfile { CpuName = "AMD Ryzen 9 7950X3D", CpuCoreCount = 16, TotalRamBytes = 8L << 30 };
                    var lowRam = new SystemProfile { CpuName = "Intel Core i5-9400F", CpuCoreCount = 6, TotalRamBytes = 8L << 30 };
                    Assert.Equal(new[] { "Microsoft News" }, BloatRemover.GetRecommendation(x3dLowRam, null).Items.ToArray());
                    TagGroup plan = BloatRemover.GetRecommendation(lowRam, null);
                    Assert.True(plan.HasAppsToRemove);
                    Assert.Equal(new[] { "Microsoft News", "Xbox Game Bar" }, plan.Items.ToArray());
                }
                finally { Environment.SetEnvironmentVariable("PATH", path); }
            }
        }

        [Fact]
        public void RemovalRunsOneCommandPerChosenAppAndReportsFailureWhereItCannotRun()
        {
            var items = new List<ConfigEntry>
            {
                new ConfigEntry { Name = "Microsoft News", Kind = "Bloatware", PackageName = "Microsoft.BingNews", IsEnabled = true },
                new ConfigEntry { Name = "Weather", Kind = "Bloatware", PackageName = "Microsoft.BingWeather", IsEnabled = false },
                new ConfigEntry { Name = "Candy Crush Saga", Kind = "Bloatware", PackageName = "king.com.CandyCrushSaga", IsEnabled = true }
            };
            var logged = new List<string>();
            var percents = new List<int>();
            Action<string> listen = line => logged.Add(line);
            using (new TestFolder())
            {
                Logger.Added += listen;
                try
                {
                    Tuple<int, int, List<string>> result = BloatRemover.RemoveSelected(items, (text, percent) => percents.Add(percent));
                    Assert.Equal(0, result.Item1);
                    Assert.Equal(2, result.Item2);
                    Assert.Equal(new[] { "Microsoft News", "Candy Crush Saga" }, result.Item3.ToArray());
                }
                finally { Logger.Added -= listen; }
            }
            List<string> commands = logged.Where(line => line.Contains("Remove-AppxPackage")).ToList();
            Assert.Equal(2, commands.Count);
            Assert.Contains("-Name 'Microsoft.BingNews' | Remove-AppxPackage -AllUsers", commands[0]);
            Assert.Contains("DisplayName -eq 'king.com.CandyCrushSaga' | Remove-AppxProvisionedPackage -Online", commands[1]);
            Assert.DoesNotContain(logged, line => line.Contains("BingWeather"));
            Assert.Equal(new[] { 0, 50, 100 }, percents.ToArray());
        }
    }
}
