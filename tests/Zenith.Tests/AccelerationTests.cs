using System;
using System.IO;
using System.Linq;
using Acceleration;
using App.Data;
using Microsoft.Win32;
using Xunit;

namespace Zenith.Tests
{
    /// <summary>AccelerationSwitcher on app settings files under the test's own AppData / LocalAppData (XDG folders on Mono) and in Mono's registry.</summary>
    [Collection("Static")]
    public class AccelerationTests
    {
        private sealed class AppFolders : IDisposable
        {
            public readonly TestFolder Folder = new TestFolder();
            public readonly string AppData, LocalAppData;
            private readonly string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME"), oldAppData = Environment.GetEnvironmentVariable("APPDATA"), oldLocal = Environment.GetEnvironmentVariable("LOCALAPPDATA");

            public AppFolders()
            {
                AppData = Path.Combine(Folder.Path, "appdata");
                LocalAppData = Path.Combine(Folder.Path, "localappdata");
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", LocalAppData);
                Environment.SetEnvironmentVariable("APPDATA", AppData);
                Environment.SetEnvironmentVariable("LOCALAPPDATA", LocalAppData);
                Assert.Equal(AppData, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            }

            // Relative paths use Windows separators: nested folders on Windows, one file name on Mono, the same as the switcher builds them.
            public string Write(string root, string relative, string text)
            {
                string path = Path.Combine(root, relative);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, text);
                return path;
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
                Environment.SetEnvironmentVariable("APPDATA", oldAppData);
                Environment.SetEnvironmentVariable("LOCALAPPDATA", oldLocal);
                Folder.Dispose();
            }
        }

        private static AccelerationTarget Target(string key)
        {
            return AccelerationSwitcher.GetAccelerationTargets().FirstOrDefault(t => t.Key == key);
        }

        [Fact]
        public void SpotifyPrefsSwitchedOffAndBackOn()
        {
            using (var apps = new AppFolders())
            {
                string original = "autologin.username=\"player\"\nui.hardware_acceleration=true\n";
                string prefs = apps.Write(apps.AppData, "Spotify\\prefs", original);
                AccelerationTarget found = Target("spotify");
                Assert.False(found.IsAccelerationOff);
                Assert.Equal("Spotify", found.ProcessName);

                Tuple<bool, string> off = AccelerationSwitcher.ApplyTargetChange("spotify", true);
                Assert.True(off.Item1, off.Item2);
                Assert.Equal(new[] { "autologin.username=\"player\"", "ui.hardware_acceleration=false" }, File.ReadAllLines(prefs));
                Assert.True(Target("spotify").IsAccelerationOff);
                Assert.Equal(new[] { "spotify" }, File.ReadAllLines(StorageLocation.ResolvePath("hwa_locked.txt")));

                // An app update turns it back on: the next start of Zenith turns it off again.
                File.WriteAllText(prefs, original);
                Assert.Equal(1, AccelerationSwitcher.RestoreLockedApps());
                Assert.True(Target("spotify").IsAccelerationOff);

                Tuple<bool, string> on = AccelerationSwitcher.ApplyTargetChange("spotify", false);
                Assert.True(on.Item1, on.Item2);
                Assert.Equal(original, File.ReadAllText(prefs));
                Assert.False(Target("spotify").IsAccelerationOff);
                Assert.False(File.Exists(StorageLocation.ResolvePath("hwa_locked.txt")));
            }
        }

        [Fact]
        public void AllFoundAppsSwitchedOffThenBackOn()
        {
            // The Game DVR target is always listed: the keys it creates are removed afterwards.
            string[] systemKeys = { "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\GameDVR", "HKCU\\System\\GameConfigStore", "HKCU\\Software\\Microsoft\\GameBar", "HKLM\\SOFTWARE\\Policies\\Microsoft\\Windows\\GameDVR" };
            using (new CreatedKeys(systemKeys))
            {
                using (var apps = new AppFolders())
                {
                    string discordOriginal = "{\n  \"IS_MAXIMIZED\": false\n}";
                    string discord = apps.Write(apps.AppData, "discord\\settings.json", discordOriginal);
                    Directory.CreateDirectory(Path.Combine(apps.AppData, "discordptb"));
                    string operaOriginal = "{\"browser\":{\"last_redirect_origin\":\"\"},\"hardware_acceleration_mode_previous\":true}";
                    string opera = apps.Write(apps.AppData, "Opera Software\\Opera Stable\\Local State", operaOriginal);
                    string gxOriginal = "{\"hardware_acceleration_mode\":{\"enabled\":true},\"intl\":{}}";
                    string operaGx = apps.Write(apps.AppData, "Opera Software\\Opera GX Stable\\Local State", gxOriginal);
                    string battleOriginal = "{\n    \"Client\": {\n        \"Sound\": {}\n    }\n}";
                    string battle = apps.Write(apps.AppData, "Battle.net\\Battle.net.config", battleOriginal);
                    string profile = Path.Combine(apps.AppData, "Mozilla\\Firefox\\Profiles", "x1.default-release");
                    Directory.CreateDirectory(profile);
                    File.WriteAllText(Path.Combine(profile, "prefs.js"), "user_pref(\"browser.startup.page\", 3);\n");
                    string userJs = Path.Combine(profile, "user.js");
                    File.WriteAllText(userJs, "user_pref(\"general.smoothScroll\", false);\n");
                    string[] keys = { "discord", "discordptb", "discord_background", "opera", "operagx", "battlenet", "firefox" };
                    Assert.All(keys, key => Assert.False(Target(key).IsAccelerationOff, key));

                    Tuple<int, int, System.Collections.Generic.List<string>> counts = AccelerationSwitcher.ReapplyAllTargets();

                    Assert.All(keys, key => Assert.True(Target(key).IsAccelerationOff, key));
                    Assert.True(counts.Item1 >= keys.Length);
                    string discordText = File.ReadAllText(discord);
                    Assert.Contains("\"enableHardwareAcceleration\": false", discordText);
                    Assert.Contains("\"OPEN_ON_STARTUP\": false", discordText);
                    Assert.Contains("\"IS_MAXIMIZED\": false", discordText);
                    Assert.Equal("{\n  \"enableHardwareAcceleration\": false\n}", File.ReadAllText(Path.Combine(apps.AppData, "discordptb\\settings.json")));
                    Assert.EndsWith("\"hardware_acceleration_mode_previous\":true,\"hardware_acceleration_mode\":{\"enabled\":false}}", File.ReadAllText(opera));
                    Assert.Equal("{\"hardware_acceleration_mode\":{\"enabled\":false},\"intl\":{}}", File.ReadAllText(operaGx));
                    Assert.Contains("\"Client\": {\n        \"HardwareAcceleration\": \"false\",\n        \"Sound\"", File.ReadAllText(battle));
                    Assert.Contains("user_pref(\"layers.acceleration.disabled\", true);", File.ReadAllText(userJs));

                    BenchmarkStore.RevertAll(new System.Collections.Generic.List<ComponentStatus>(), null); // Revert all

                    Assert.All(keys, key => Assert.False(Target(key).IsAccelerationOff, key));
                    Assert.False(File.Exists(StorageLocation.ResolvePath("hwa_locked.txt"))); // not switched off again at the next start
                    Assert.Equal(0, KeyValueStore.Count);
                    discordText = File.ReadAllText(discord);
                    Assert.DoesNotContain("enableHardwareAcceleration", discordText);
                    Assert.Contains("\"OPEN_ON_STARTUP\": true", discordText);
                    Assert.Contains("\"IS_MAXIMIZED\": false", discordText);
                    Assert.Equal(operaOriginal, File.ReadAllText(opera));
                    Assert.Equal(gxOriginal, File.ReadAllText(operaGx));
                    Assert.Equal(battleOriginal, File.ReadAllText(battle));
                    Assert.Equal("user_pref(\"general.smoothScroll\", false);\r\n", File.ReadAllText(userJs));
                    Assert.Contains("\"enableHardwareAcceleration\": true", File.ReadAllText(Path.Combine(apps.AppData, "discordptb\\settings.json")));
                }
            }
        }

        [Fact]
        public void VsCodeCommentedKeyCountsAsAbsentAndSwitchingOffWritesAnActiveLine()
        {
            using (var apps = new AppFolders())
            {
                string argv = apps.Write(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".vscode\\argv.json",
                    "// NOTE: Changing this file requires a restart of VS Code.\n{\n\t// Use software rendering instead of hardware accelerated rendering.\n\t// \"disable-hardware-acceleration\": true,\n\n\t\"enable-crash-reporter\": true\n}");
                try
                {
                    Assert.False(Target("vscode").IsAccelerationOff);

                    Tuple<bool, string> off = AccelerationSwitcher.ApplyTargetChange("vscode", true);

                    Assert.True(off.Item1, off.Item2);
                    Assert.Contains("{\n  \"disable-hardware-acceleration\": true,", File.ReadAllText(argv));
                    Assert.Contains("\t// \"disable-hardware-acceleration\": true,", File.ReadAllText(argv));
                    Assert.True(Target("vscode").IsAccelerationOff);
                }
                finally
                {
                    File.Delete(argv);
                }
            }
        }

        [Fact]
        public void SteamRegistryValuesSwitchedOffAndBackOn()
        {
            // A real Steam key is never touched: the test runs only where there is none (Mono's registry on a build machine).
            if (Registry.CurrentUser.OpenSubKey("Software\\Valve") != null) return;
            const string steam = "HKCU\\Software\\Valve\\Steam";
            using (new AppFolders())
            {
                try
                {
                    RegistryHelper.WriteValue(steam, "SteamExe", "c:/program files (x86)/steam/steam.exe", RegistryValueKind.String);
                    RegistryHelper.ApplyValue(steam, "GPUAccelWebViewsV3", 1, RegistryValueKind.DWord, false, null);
                    Assert.False(Target("steam").IsAccelerationOff);

                    Tuple<bool, string> off = AccelerationSwitcher.ApplyTargetChange("steam", true);
                    Assert.True(off.Item1, off.Item2);
                    Assert.Equal(0L, RegistryHelper.ReadLongValue(steam, "GPUAccelWebViewsV3"));
                    Assert.Equal(0L, RegistryHelper.ReadLongValue(steam, "H264HWAccel"));
                    Assert.True(Target("steam").IsAccelerationOff);

                    Tuple<bool, string> on = AccelerationSwitcher.ApplyTargetChange("steam", false);
                    Assert.True(on.Item1, on.Item2);
                    Assert.Equal(1L, RegistryHelper.ReadLongValue(steam, "GPUAccelWebViewsV3"));
                    Assert.Null(RegistryHelper.ReadValue(steam, "H264HWAccel"));
                    Assert.False(Target("steam").IsAccelerationOff);
                }
                finally { Registry.CurrentUser.DeleteSubKeyTree("Software\\Valve", false); }
            }
        }

        [Fact]
        public void BrowserPoliciesSwitchedOffAndBackOn()
        {
            string[] policies = { "HKLM\\SOFTWARE\\Policies\\Google\\Chrome", "HKLM\\SOFTWARE\\Policies\\Microsoft\\Edge", "HKLM\\SOFTWARE\\Policies\\BraveSoftware\\Brave" };
            using (new CreatedKeys(policies))
            using (var apps = new AppFolders())
            {
                apps.Write(apps.LocalAppData, "Google\\Chrome\\User Data\\Local State", "{}");
                Tuple<bool, string> off = AccelerationSwitcher.ApplyTargetChange("browser_policies", true);
                Assert.True(off.Item1, off.Item2);
                Assert.Equal(0L, RegistryHelper.ReadLongValue(policies[1], "StartupBoostEnabled"));

                Tuple<bool, string> on = AccelerationSwitcher.ApplyTargetChange("browser_policies", false);
                Assert.True(on.Item1, on.Item2);
                Assert.All(policies, key => Assert.Null(RegistryHelper.ReadValue(key, "BackgroundModeEnabled")));
                Assert.Null(RegistryHelper.ReadValue(policies[1], "StartupBoostEnabled"));
                Assert.Equal(0, KeyValueStore.Count);
            }
        }

        [Fact]
        public void WidgetsPolicySwitchedOffAndBackOn()
        {
            const string dsh = "HKLM\\SOFTWARE\\Policies\\Microsoft\\Dsh";
            using (new CreatedKeys("HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Advanced", dsh, "HKLM\\SOFTWARE\\Microsoft\\PolicyManager\\default\\NewsAndInterests\\AllowNewsAndInterests"))
            using (var apps = new AppFolders())
            {
                Directory.CreateDirectory(Path.Combine(apps.LocalAppData, "Packages\\MicrosoftWindows.Client.WebExperience_cw5n1h2txyewy"));
                Tuple<bool, string> off = AccelerationSwitcher.ApplyTargetChange("widgets", true);
                Assert.True(off.Item1, off.Item2);
                Assert.Equal(1L, RegistryHelper.ReadLongValue(dsh, "DisableWidgetsBoard"));

                Tuple<bool, string> on = AccelerationSwitcher.ApplyTargetChange("widgets", false);
                Assert.True(on.Item1, on.Item2);
                Assert.Null(RegistryHelper.ReadValue(dsh, "DisableWidgetsBoard"));
                Assert.Equal(0, KeyValueStore.Count);
            }
        }

        [Fact]
        public void StartupEntryRemovedAndPutBack()
        {
            const string run = "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Run";
            const string name = "ZenithTestOverwolf";
            const string command = "\"C:\\Program Files (x86)\\Overwolf\\OverwolfLauncher.exe\" -launchapp";
            using (new CreatedKeys(run))
            using (var apps = new AppFolders())
            {
                try
                {
                    Directory.CreateDirectory(Path.Combine(apps.LocalAppData, "Overwolf"));
                    RegistryHelper.WriteValue(run, name, command, RegistryValueKind.String);
                    Assert.False(Target("overwolf").IsAccelerationOff);

                    Tuple<bool, string> off = AccelerationSwitcher.ApplyTargetChange("overwolf", true);
                    Assert.True(off.Item1, off.Item2);
                    Assert.Null(RegistryHelper.ReadValue(run, name));

                    Tuple<bool, string> on = AccelerationSwitcher.ApplyTargetChange("overwolf", false);
                    Assert.True(on.Item1, on.Item2);
                    Assert.Equal(command, RegistryHelper.ReadString(run, name));
                    Assert.Empty(KeyValueStore.FindKeys("hwa_run|"));
                }
                finally { RegistryHelper.DeleteValue(run, name); }
            }
        }
    }
}
