using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Acceleration;
using App.Data;
using Microsoft.Win32;
using Xunit;
using ScanResult = App.Data.ScanResult;

namespace Zenith.Tests
{
    [Collection("Static")]
    public class GamesTests
    {
        [Fact]
        public void HistoryEntryReadsBackWhatItWrites()
        {
            using (new TestFolder())
            {
                var entry = new HistoryEntry
                {
                    Id = "20250101-1200-cs2", Path = "cs2", Title = "shooter|x\r\nline", Author = "2025-01-01T12:00:00Z", Description = "2025-01-01T12:30:00Z",
                    Hits = 1800, Progress = 143.5, Speed = 240.1, Distance = 98.2, Duration = 71.4, Volume = 12.3, Rating = 96.5,
                    Page = 2610, Zoom = 84, Rotation = 310, Tags = new List<int> { 7, 8, 9 }, Bookmarks = new List<int> { 10 }, Notes = new List<int>(), Links = new List<int> { 55, 60 }
                };
                HistoryEntry.Remember(entry);

                HistoryEntry read = HistoryEntry.Load().Single();
                Assert.Equal("shooter / x  line", read.Title);
                Assert.Equal(new object[] { entry.Id, entry.Path, entry.Author, entry.Description, 1800, 143.5, 240.1, 98.2, 71.4, 12.3, 96.5, 2610, 84, 310 },
                    new object[] { read.Id, read.Path, read.Author, read.Description, read.Hits, read.Progress, read.Speed, read.Distance, read.Duration, read.Volume, read.Rating, read.Page, read.Zoom, read.Rotation });
                Assert.Equal(new[] { 7, 8, 9 }, read.Tags);
                Assert.Equal(new[] { 10 }, read.Bookmarks);
                Assert.Empty(read.Notes);
                Assert.Equal(new[] { 55, 60 }, read.Links);
            }
        }

        [Fact]
        public void HistoryKeepsTheNewestFifteenOnePerSessionAndNamesUntitledGames()
        {
            using (new TestFolder())
            {
                for (int i = 0; i < 20; i++) HistoryEntry.Remember(new HistoryEntry { Id = "s" + i, Path = "game" + i });
                HistoryEntry.Remember(new HistoryEntry { Id = "S19", Path = "VALORANT-Win64-Shipping", Title = "" });

                List<HistoryEntry> history = HistoryEntry.Load();
                Assert.Equal(15, history.Count);
                Assert.Equal("S19", history[0].Id);
                Assert.Equal("shooter", history[0].Title);
                Assert.Equal("s18", history[1].Id);
                Assert.Equal("s5", history[14].Id);
            }
        }

        [Fact]
        public void GamesAreFoundInALauncherLibraryAndAddedByHand()
        {
            using (var folder = new TestFolder())
            {
                string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder.Path);
                try
                {
                    // Roblox keeps each version in its own folder: the newest one is the game.
                    string versions = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Resources2.Strings.Pc());
                    string oldExe = Path.Combine(versions, "version-1", "RobloxPlayerBeta.exe");
                    string newExe = Path.Combine(versions, "version-2", "RobloxPlayerBeta.exe");
                    Directory.CreateDirectory(Path.GetDirectoryName(oldExe));
                    Directory.CreateDirectory(Path.GetDirectoryName(newExe));
                    File.WriteAllText(oldExe, "old");
                    File.WriteAllText(newExe, "new");
                    File.SetLastWriteTime(oldExe, DateTime.Now.AddDays(-3));

                    string custom = Path.Combine(folder.Path, "My Games", "Indie.exe");
                    Directory.CreateDirectory(Path.GetDirectoryName(custom));
                    File.WriteAllText(custom, "x");
                    InstallLocator.AddCustomEntry(custom);
                    InstallLocator.AddCustomEntry(custom);

                    List<ScanResult> games = InstallLocator.FindInstallations();
                    ScanResult roblox = games.Single(g => g.Source == "Roblox");
                    Assert.Equal(Path.GetFullPath(newExe), roblox.FilePath);
                    Assert.False(roblox.IsCustom);
                    ScanResult indie = games.Single(g => g.Source == "Custom");
                    Assert.Equal("Indie", indie.DisplayName);
                    Assert.True(indie.IsCustom);
                    Assert.Single(InstallLocator.LoadCustomEntries());
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
                }
            }
        }

        [Fact]
        public void TheMainExecutableIsTheShippingBuildOutsideRedistFolders()
        {
            using (var folder = new TestFolder())
            {
                string game = Path.Combine(folder.Path, "Some Game");
                Write(Path.Combine(game, "unins000.exe"), 5000);
                Write(Path.Combine(game, "GameLauncher.exe"), 4000);
                Write(Path.Combine(game, "_CommonRedist", "vcredist_x64.exe"), 9000);
                Write(Path.Combine(game, "Game", "Binaries", "Win64", "Game-Win64-Shipping.exe"), 100);
                Write(Path.Combine(game, "Game", "Binaries", "Win64", "Game.exe"), 300);

                var find = typeof(InstallLocator).GetMethod("FindMainExecutable", BindingFlags.NonPublic | BindingFlags.Static);
                Assert.Equal(Path.Combine(game, "Game", "Binaries", "Win64", "Game-Win64-Shipping.exe"), find.Invoke(null, new object[] { game }));
                File.Delete(Path.Combine(game, "Game", "Binaries", "Win64", "Game-Win64-Shipping.exe"));
                Assert.Equal(Path.Combine(game, "Game", "Binaries", "Win64", "Game.exe"), find.Invoke(null, new object[] { game }));
            }
        }

        [Fact]
        public void TweakRowStatusFollowsItsChecks()
        {
            var row = new ComponentStatus { availabilityCheck = () => true, readyCheck = () => { throw new InvalidOperationException(); } };
            row.Refresh();
            Assert.Equal("Available", row.Status);
            row.readyCheck = () => true;
            row.Refresh();
            Assert.Equal("Optimized", row.Status);
            row.availabilityCheck = () => false;
            row.Refresh();
            Assert.False(row.IsReady);
            Assert.Equal("N/A", row.Status);
        }

        [Fact]
        public void ABackgroundServiceIsDisabledThenRestored()
        {
            using (new TestFolder())
            {
                const string sub = "SYSTEM\\CurrentControlSet\\Services\\RetailDemo";
                string key = "HKLM\\" + sub;
                Assert.False(RegistryHelper.KeyExists(key));
                using (new CreatedKeys(key))
                try
                {
                    RegistryHelper.WriteValue(key, "Start", "3", RegistryValueKind.DWord);

                    Tuple<int, int> result = ServiceManager.CleanUpServices();
                    Assert.Equal(1, result.Item1);
                    Assert.Equal(4L, RegistryHelper.ReadLongValue(key, "Start"));
                    Assert.Equal(0, ServiceManager.CleanUpServices().Item1);

                    ServiceManager.RestoreServices(); // puts the saved Start values back
                    Assert.Equal(3L, RegistryHelper.ReadLongValue(key, "Start"));
                    Assert.Equal(0, KeyValueStore.Count);
                }
                finally
                {
                    Registry.LocalMachine.DeleteSubKeyTree(sub, false);
                }
            }
        }

        [Fact]
        public void ARunKeyStartupItemIsDisabledAndEnabledAgain()
        {
            using (new TestFolder())
            {
                string name = "StartupTest_" + Guid.NewGuid().ToString("N");
                const string run = "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Run";
                const string approved = "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\StartupApproved\\Run";
                using (new CreatedKeys(run, approved))
                try
                {
                    RegistryHelper.WriteValue(run, name, "\"C:\\Users\\me\\AppData\\Local\\Discord\\Update.exe\" --processStart Discord.exe", RegistryValueKind.String);
                    StartupEntry entry = StartupScanner.CollectEntries().Single(e => e.Name == name);
                    Assert.True(entry.IsEnabled);
                    Assert.Equal(StartupSource.Registry, entry.Kind);
                    Assert.Equal("Chat", entry.Category);

                    Assert.True(StartupScanner.SetEntryEnabled(entry, false, out string error));
                    Assert.Null(error);
                    Assert.Equal(3, RegistryHelper.ReadBytes(approved, name)[0]);
                    Assert.False(StartupScanner.CollectEntries().Single(e => e.Name == name).IsEnabled);

                    StartupScanner.SetEntryEnabled(entry, true);
                    Assert.True(StartupScanner.CollectEntries().Single(e => e.Name == name).IsEnabled);
                    Assert.NotNull(RegistryHelper.ReadValue(run, name));
                }
                finally
                {
                    RegistryHelper.DeleteValue(run, name);
                    RegistryHelper.DeleteValue(approved, name);
                }
            }
        }

        [Fact]
        public void JunkIsCleanedFromTheTargetFolders()
        {
            using (var folder = new TestFolder())
            {
                string oldTmp = Environment.GetEnvironmentVariable("TMP"), oldTmpDir = Environment.GetEnvironmentVariable("TMPDIR");
                Environment.SetEnvironmentVariable("TMP", folder.Path);
                Environment.SetEnvironmentVariable("TMPDIR", folder.Path);
                try
                {
                    string junk = Path.Combine(folder.Path, "junk");
                    Write(Path.Combine(junk, "a.tmp"), 1000);
                    Write(Path.Combine(junk, "cache", "deep", "b.bin"), 2048);
                    Write(Path.Combine(junk, "locked.tmp"), 24);
                    File.SetAttributes(Path.Combine(junk, "locked.tmp"), FileAttributes.ReadOnly);
                    var target = new CleanupTarget { Label = "Test", Description = "test junk", Paths = new[] { junk, Path.Combine(folder.Path, "missing") } };

                    Assert.Equal(3072L, StartupScanner.CleanTarget(target));
                    Assert.True(Directory.Exists(junk));
                    Assert.Empty(Directory.GetFileSystemEntries(junk));
                    Assert.Equal(0L, target.SizeBytes);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("TMP", oldTmp);
                    Environment.SetEnvironmentVariable("TMPDIR", oldTmpDir);
                }
            }
        }

        [Fact]
        public void JunkCleaningLeavesTheFilesOfALinkedFolder()
        {
            using (var folder = new TestFolder())
            {
                string junk = Path.Combine(folder.Path, "junk"), documents = Path.Combine(folder.Path, "documents");
                Write(Path.Combine(junk, "a.tmp"), 100);
                Write(Path.Combine(documents, "thesis.docx"), 5000);
                System.Diagnostics.Process.Start("ln", "-s " + documents + " " + Path.Combine(junk, "link")).WaitForExit();

                Assert.Equal(100L, StartupScanner.CleanTarget(new CleanupTarget { Label = "Test", Description = "test junk", Paths = new[] { junk } }));
                Assert.True(File.Exists(Path.Combine(documents, "thesis.docx")));
            }
        }

        [Fact]
        public void SizesAreShownInTheLargestFittingUnit()
        {
            Assert.Equal("512 B", StartupScanner.FormatBytes(512));
            Assert.Equal("2 KB", StartupScanner.FormatBytes(2048));
            Assert.Equal("1.5 MB", StartupScanner.FormatBytes(1572864));
            Assert.Equal("2.25 GB", StartupScanner.FormatBytes(2415919104L));
        }

        private static void Write(string path, int size)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[size]);
        }
    }
}
