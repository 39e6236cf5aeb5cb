using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Acceleration;
using App.Data;
using Xunit;

namespace Zenith.Tests
{
    [Collection("Static")]
    public class BoostTests
    {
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
            Assert.Equal("Microsoft Visual C++ 2015-2022", entries[0].Path);
            Assert.Equal(Resources2.Strings.eb(), entries[0].Name);
            Assert.Equal(Resources2.Strings.zT(), entries[1].Name);
            Assert.Contains("119.0", entries[1].Hint);
            Assert.Contains("120.0.1", entries[1].Hint);
            Assert.True(entries.All(e => e.Enabled && e.Category == Resources2.Strings.eI()));
            Assert.Empty((List<ServiceEntry>)parse.Invoke(null, new object[] { "No installed package found matching input criteria." }));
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

        private static void Write(string path, int bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[bytes]);
        }
    }
}
