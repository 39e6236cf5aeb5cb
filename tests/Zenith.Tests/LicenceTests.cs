using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Acceleration;
using App.Data;
using Xunit;

namespace Zenith.Tests
{
    [Collection("Static")]
    public class LicenceTests
    {
        private static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        [Fact]
        public void AMalformedKeyIsRefusedAndNotStored()
        {
            using (new TestFolder())
            {
                Badge badge = LicenseManager.ActivateLicense("ZEN-PRO-1234-5678");

                Assert.False(badge.IsPinned);
                Assert.Contains("not a Zenith licence key", badge.Description);
                Assert.Null(LicenseManager.ActiveLicense);
            }
        }

        [Fact]
        public void AWellFormedKeyWithABadSignatureIsRefused()
        {
            using (new TestFolder())
            {
                var signature = new byte[256];
                new Random(7).NextBytes(signature);
                string key = Base64Url(Encoding.UTF8.GetBytes("PRO|Tester|")) + ".\r\n" + Base64Url(signature);

                Badge badge = LicenseManager.ActivateLicense(key);

                Assert.False(badge.IsPinned);
                Assert.Contains("signature does not verify", badge.Description);
                Assert.Equal(key.Replace("\r\n", ""), badge.Subtitle);
                Assert.Null(LicenseManager.ActiveLicense);
            }
        }

        [Fact]
        public void AForgedStoredLicenceIsNotActive()
        {
            using (new TestFolder())
            {
                File.WriteAllText(StorageLocation.ResolvePath("license.key"), Base64Url(Encoding.UTF8.GetBytes("PRO|Tester|")) + "." + Base64Url(new byte[256]));

                Assert.False(LicenseManager.ActiveLicense.IsPinned);
            }
        }

        [Fact]
        public void DeactivatingRemovesTheStoredLicence()
        {
            using (new TestFolder())
            {
                string stored = StorageLocation.ResolvePath("license.key");
                File.WriteAllText(stored, "stored key");
                Assert.NotNull(LicenseManager.ActiveLicense);

                LicenseManager.DeactivateLicense();

                Assert.False(File.Exists(stored));
                Assert.Null(LicenseManager.ActiveLicense);
            }
        }

        [Fact]
        public void RevocationRestoresTheGameConfigsAndEmptiesTheRestartPendingList()
        {
            using (var folder = new TestFolder())
            {
                string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder.Path);
                try
                {
                    string path = Path.Combine(folder.Path, "FortniteGame\\Saved\\Config\\WindowsClient\\GameUserSettings.ini".Replace('\\', Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, "[ScalabilityGroups]\r\nsg.ShadowQuality=3\r\n");
                    var profile = new SystemProfile();
                    Assert.True(ProfileConfigurator.ApplyProfileSettings(ProfileConfigurator.GetAllProfiles(profile).Single(c => c.Game == "Fortnite"), profile, false).Item1);
                    SettingsStore.MarkPendingReboot(new[] { "timer_resolution" });

                    Assert.Equal(1, LicenseManager.StartSession("revoked", new List<ComponentStatus>(), profile));
                    Assert.Equal("[ScalabilityGroups]\r\nsg.ShadowQuality=3\r\n", File.ReadAllText(path));
                    Assert.Equal("", SettingsStore.Load().ExcludedFiles);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
                }
            }
        }

        [Fact]
        public void TheMachineIdHasTheFormTheLicenceWindowCopies()
        {
            Assert.Matches("^ZEN-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}$", LicenseManager.ComputeMachineId());
        }

        [Fact]
        public void TheLiveReportIsQueuedToTheServer()
        {
            using (var folder = new TestFolder())
            using (var server = new StubServer(folder.Path))
            {
                var profile = new SystemProfile { CpuName = " AMD Ryzen 7 7800X3D ", TotalRamBytes = 32L << 30 };
                profile.Gpus.Add(new GpuInfo { Name = "NVIDIA GeForce RTX 4070", Vendor = "NVIDIA" });
                CloudPayloadBuilder payload = CloudPayloadBuilder.Build(profile, new List<ComponentStatus>(), "Ultimate Performance");

                LicenseManager.QueueReport("ZEN-TEST", payload, new ActivationFilter { Text1 = "Cyberpunk 2077", Metric1 = 41.5 });

                string received = File.ReadAllText(server.Reports);
                Assert.Contains("\"kind\": \"report\"", received);
                Assert.Contains("\"id\": \"ZEN-TEST\"", received);
                Assert.Contains("\"CpuName\": \"AMD Ryzen 7 7800X3D\"", received);
                Assert.Contains("Cyberpunk 2077", received);
            }
        }

        [Fact]
        public void TheNewestInstallerOfferedIsFoundNewerDownloadedAndChecked()
        {
            using (var folder = new TestFolder())
            using (var server = new StubServer(folder.Path))
            {
                File.WriteAllText(Path.Combine(server.Updates, "Zenith-Setup-2.2.5.exe"), "older");
                Assert.False(UpdateService.CheckForUpdate().IsUpdateAvailable);
                File.WriteAllText(Path.Combine(server.Updates, "Zenith-Setup-2.2.7.0.exe"), "this build");
                Assert.False(UpdateService.CheckForUpdate().IsUpdateAvailable);

                byte[] installer = Encoding.ASCII.GetBytes("not a real installer, only bytes to download");
                File.WriteAllBytes(Path.Combine(server.Updates, "Zenith-Setup-2.3.0.exe"), installer);
                UpdateInfo update = UpdateService.CheckForUpdate();
                Assert.True(update.IsUpdateAvailable);
                Assert.Equal("2.3.0", update.LatestVersion);

                int lastPct = -1;
                Tuple<bool, string> result = UpdateService.DownloadAndInstall(update, (msg, pct) => lastPct = pct);
                string downloaded = Path.Combine(StorageLocation.DataFolder, "updates", "Zenith-Setup-2.3.0.exe");
                Assert.Equal(100, lastPct);
                Assert.Equal(installer, File.ReadAllBytes(downloaded));
                Assert.False(result.Item1); // a Linux test machine can't start a Windows installer
                Assert.Contains("installer could not be started", result.Item2);

                update.Sha256 = new string('0', 64);
                result = UpdateService.DownloadAndInstall(update, null);
                Assert.False(result.Item1);
                Assert.Contains("checksum does not match", result.Item2);
                Assert.False(File.Exists(downloaded));
            }
        }
    }

    /// <summary>stubs/zenith_server.py on a free loopback port, written into server.txt of the test's data folder.</summary>
    internal sealed class StubServer : IDisposable
    {
        public readonly string Updates;
        public readonly string Reports;
        private readonly Process process;

        public StubServer(string folder, string broadcast = "")
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "zenith_server.py"))) root = Path.GetDirectoryName(root);
            Updates = Directory.CreateDirectory(Path.Combine(folder, "installers")).FullName;
            Reports = Path.Combine(folder, "reports.jsonl");
            var info = new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "zenith_server.py") + "\" --port 0 --reports \"" + Reports
                + "\" --updates \"" + Updates + "\" --broadcast \"" + broadcast + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true };
            process = Process.Start(info);
            string line = process.StandardOutput.ReadLine() ?? "";
            Assert.StartsWith("listening on http://127.0.0.1:", line);
            File.WriteAllText(StorageLocation.ResolvePath("server.txt"), line.Substring("listening on ".Length));
        }

        public void Dispose()
        {
            try { process.Kill(); } catch { }
            process.Dispose();
        }
    }
}
