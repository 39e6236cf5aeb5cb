using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using App.Data;

namespace Zenith
{
    /// <summary>
    /// A pro game config: Changes = what the recommended settings change, IsFound = the config file is on this PC,
    /// IsApplied = the recommended settings are in it, HasBackup = the original is saved (it can be restored).
    /// </summary>
    public class UpdateOptions
    {
        public string Game, ConfigFileName, Changes, ConfigPath;
        public bool IsFound, IsApplied, HasBackup;
    }

    /// <summary>The frame cap for variable refresh rate: Hint = the hint shown, CapText = the cap in short.</summary>
    public class RenderSettings
    {
        public int RefreshHz, FpsCap;
        public string Hint, CapText;
    }

    /// <summary>Writes the recommended competitive settings into each game's own config file, keeping the original to restore.</summary>
    public static class ProfileConfigurator
    {
        private sealed class Setting
        {
            public string Section, Key, Value;
            public bool LowEndOnly;
        }

        private sealed class GameConfig
        {
            public string Game, Footer, RelativePath, LineFormat, CapSection, CapKey, CapFormat;
            public Environment.SpecialFolder? Root;
            public Setting[] Settings;
        }

        private static readonly GameConfig[] Games =
        {
            new GameConfig
            {
                Game = "Fortnite", Root = Environment.SpecialFolder.LocalApplicationData,
                RelativePath = "FortniteGame\\Saved\\Config\\WindowsClient\\GameUserSettings.ini", LineFormat = "{0}={1}",
                Footer = "Shadows and post-processing low, motion blur, grass and V-Sync off",
                CapSection = "/Script/FortniteGame.FortGameUserSettings", CapKey = "FrameRateLimit", CapFormat = "{0}.000000",
                Settings = new[]
                {
                    new Setting { Section = "/Script/FortniteGame.FortGameUserSettings", Key = "bMotionBlur", Value = "False" },
                    new Setting { Section = "/Script/FortniteGame.FortGameUserSettings", Key = "bShowGrass", Value = "False" },
                    new Setting { Section = "/Script/FortniteGame.FortGameUserSettings", Key = "bUseVSync", Value = "False" },
                    new Setting { Section = "ScalabilityGroups", Key = "sg.ShadowQuality", Value = "0" },
                    new Setting { Section = "ScalabilityGroups", Key = "sg.PostProcessQuality", Value = "0" },
                    new Setting { Section = "ScalabilityGroups", Key = "sg.TextureQuality", Value = "0", LowEndOnly = true }
                }
            },
            new GameConfig
            {
                Game = "Rocket League", Root = Environment.SpecialFolder.MyDocuments,
                RelativePath = "My Games\\Rocket League\\TAGame\\Config\\TASystemSettings.ini", LineFormat = "{0}={1}",
                Footer = "Motion blur, dynamic shadows, light shafts and V-Sync off",
                Settings = new[]
                {
                    new Setting { Section = "SystemSettings", Key = "MotionBlur", Value = "False" },
                    new Setting { Section = "SystemSettings", Key = "DynamicShadows", Value = "False" },
                    new Setting { Section = "SystemSettings", Key = "LightShafts", Value = "False" },
                    new Setting { Section = "SystemSettings", Key = "UseVsync", Value = "False" }
                }
            },
            new GameConfig
            {
                Game = "Overwatch", Root = Environment.SpecialFolder.MyDocuments,
                RelativePath = "Overwatch\\Settings\\Settings_v0.ini", LineFormat = "{0} = \"{1}\"",
                Footer = "V-Sync and triple buffering off",
                CapSection = "Render.13", CapKey = "FrameRateCap", CapFormat = "{0}",
                Settings = new[]
                {
                    new Setting { Section = "Render.13", Key = "VerticalSyncEnabled", Value = "0" },
                    new Setting { Section = "Render.13", Key = "TripleBufferingEnabled", Value = "0" }
                }
            },
            new GameConfig
            {
                Game = "League of Legends", RelativePath = "C:\\Riot Games\\League of Legends\\Config\\game.cfg", LineFormat = "{0}={1}",
                Footer = "Shadows and character inking off, V-Sync off",
                Settings = new[]
                {
                    new Setting { Section = "Performance", Key = "ShadowQuality", Value = "0" },
                    new Setting { Section = "Performance", Key = "CharacterInking", Value = "0" },
                    new Setting { Section = "General", Key = "WaitForVerticalSync", Value = "0" }
                }
            },
            new GameConfig
            {
                Game = "Minecraft", Root = Environment.SpecialFolder.ApplicationData,
                RelativePath = ".minecraft\\options.txt", LineFormat = "{0}:{1}",
                Footer = "Fast graphics, clouds, entity shadows and V-Sync off",
                CapKey = "maxFps", CapFormat = "{0}",
                Settings = new[]
                {
                    new Setting { Key = "graphicsMode", Value = "0" },
                    new Setting { Key = "renderClouds", Value = "\"false\"" },
                    new Setting { Key = "entityShadows", Value = "false" },
                    new Setting { Key = "enableVsync", Value = "false" }
                }
            }
        };

        public static List<UpdateOptions> GetAllProfiles(SystemProfile profile)
        {
            var list = new List<UpdateOptions>();
            foreach (GameConfig game in Games)
            {
                string path = ConfigPathOf(game);
                bool found = path != null && File.Exists(path);
                bool applied = false;
                try
                {
                    applied = found && IsApplied(File.ReadAllLines(path), game, profile);
                }
                catch { }
                list.Add(new UpdateOptions
                {
                    Game = game.Game,
                    ConfigFileName = Path.GetFileName(game.RelativePath.Replace('\\', Path.DirectorySeparatorChar)),
                    Changes = game.Footer,
                    ConfigPath = path,
                    IsFound = found,
                    IsApplied = applied,
                    HasBackup = File.Exists(BackupPathOf(game.Game))
                });
            }
            return list;
        }

        public static Tuple<bool, string> ApplyProfileSettings(UpdateOptions config, SystemProfile profile, bool applyVrrCap)
        {
            GameConfig game = Games.FirstOrDefault(g => g.Game == config.Game);
            string path = game == null ? null : ConfigPathOf(game);
            if (path == null || !File.Exists(path))
                return Tuple.Create(false, config.Game + ": no config file found — start the game once so it writes one");
            try
            {
                string text = File.ReadAllText(path);
                string newline = text.Contains("\r\n") ? "\r\n" : "\n";
                List<string> lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
                if (lines.Count > 0 && lines[lines.Count - 1].Length == 0) lines.RemoveAt(lines.Count - 1);

                string backup = BackupPathOf(game.Game);
                if (!File.Exists(backup))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(backup));
                    File.Copy(path, backup);
                    WriteBackupIndex();
                }
                int changes = 0;
                foreach (Setting setting in SettingsFor(game, profile))
                    if (SetValue(lines, game.LineFormat, setting.Section, setting.Key, setting.Value)) changes++;
                string capNote = "";
                if (applyVrrCap && game.CapKey != null)
                {
                    RenderSettings vrr = BuildRenderSettings(profile);
                    if (SetValue(lines, game.LineFormat, game.CapSection, game.CapKey, string.Format(game.CapFormat, vrr.FpsCap))) changes++;
                    capNote = " with a " + vrr.FpsCap + " FPS cap";
                }
                File.WriteAllText(path, string.Join(newline, lines) + newline);
                Logger.Write("Game config applied: " + game.Game + " (" + changes + " values changed)");
                return Tuple.Create(true, game.Game + ": recommended settings applied" + capNote + " (" + changes + " changed)");
            }
            catch (Exception ex)
            {
                return Tuple.Create(false, game.Game + ": config not written — " + ex.Message);
            }
        }

        /// <summary>Puts back the config file as it was before the first apply.</summary>
        public static Tuple<bool, string> RestoreProfile(UpdateOptions config)
        {
            GameConfig game = Games.FirstOrDefault(g => g.Game == config.Game);
            string backup = BackupPathOf(config.Game);
            if (game == null || !File.Exists(backup))
                return Tuple.Create(false, config.Game + ": no original config saved");
            try
            {
                string path = ConfigPathOf(game);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.Copy(backup, path, true);
                File.Delete(backup);
                WriteBackupIndex();
                Logger.Write("Game config restored: " + game.Game);
                return Tuple.Create(true, game.Game + ": original config restored");
            }
            catch (Exception ex)
            {
                return Tuple.Create(false, game.Game + ": config not restored — " + ex.Message);
            }
        }

        /// <summary>Part of revert-everything: restores every game config Zenith changed and returns how many.</summary>
        public static int RestoreAllProfiles(SystemProfile profile)
        {
            return GetAllProfiles(profile).Where(c => c.HasBackup).Count(c => RestoreProfile(c).Item1);
        }

        /// <summary>A cap a few frames under the display's refresh rate keeps G-SYNC/FreeSync engaged without V-Sync's lag.</summary>
        public static RenderSettings BuildRenderSettings(SystemProfile profile)
        {
            int hz = 60;
            try
            {
                var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
                if (EnumDisplaySettings(null, -1, ref mode) && mode.dmDisplayFrequency > 1)
                    hz = mode.dmDisplayFrequency;
            }
            catch { }
            int cap = hz - (int)Math.Ceiling(hz * hz / 3600.0);
            return new RenderSettings
            {
                RefreshHz = hz,
                FpsCap = cap,
                CapText = cap + " FPS (" + hz + " Hz)",
                Hint = "VRR cap: " + cap + " FPS on your " + hz + " Hz display keeps G-SYNC/FreeSync engaged without V-Sync input lag"
            };
        }

        private static string ConfigPathOf(GameConfig game)
        {
            string relative = game.RelativePath.Replace('\\', Path.DirectorySeparatorChar);
            if (!game.Root.HasValue) return relative;
            string root = Environment.GetFolderPath(game.Root.Value);
            return string.IsNullOrEmpty(root) ? null : Path.Combine(root, relative);
        }

        // The games whose original config is saved, in the file the window looks for to keep "revert all" on.
        private static void WriteBackupIndex()
        {
            string[] saved = Games.Where(g => File.Exists(BackupPathOf(g.Game))).Select(g => "\"" + g.Game + "\"").ToArray();
            string index = StorageLocation.ResolvePath(Resources2.Strings.av());
            if (saved.Length > 0) File.WriteAllText(index, "[" + string.Join(", ", saved) + "]");
            else File.Delete(index);
        }

        private static string BackupPathOf(string gameName)
        {
            return Path.Combine(StorageLocation.DataFolder, "game_configs", Regex.Replace(gameName ?? "", @"[^A-Za-z0-9]+", "_") + ".original");
        }

        private static IEnumerable<Setting> SettingsFor(GameConfig game, SystemProfile profile)
        {
            bool lowEnd = profile != null && (profile.IsLowRam || profile.IsLowVramGpu || profile.IsLowCoreCpu);
            return game.Settings.Where(s => lowEnd || !s.LowEndOnly);
        }

        private static bool IsApplied(string[] lines, GameConfig game, SystemProfile profile)
        {
            return SettingsFor(game, profile).All(s =>
            {
                int index = FindKey(lines.ToList(), s.Section, s.Key, out int _);
                return index >= 0 && lines[index].Trim() == string.Format(game.LineFormat, s.Key, s.Value);
            });
        }

        /// <summary>Sets key to value in its [section] (added when missing); true when the line changed.</summary>
        private static bool SetValue(List<string> lines, string format, string section, string key, string value)
        {
            string line = string.Format(format, key, value);
            int index = FindKey(lines, section, key, out int insertAt);
            if (index >= 0)
            {
                if (lines[index].Trim() == line) return false;
                lines[index] = line;
                return true;
            }
            if (insertAt < 0)
            {
                if (lines.Count > 0 && lines[lines.Count - 1].Trim().Length > 0) lines.Add("");
                lines.Add("[" + section + "]");
                insertAt = lines.Count;
            }
            lines.Insert(insertAt, line);
            return true;
        }

        /// <summary>The line holding key in section (-1 if none); insertAt = where a new key goes (-1 if the section is missing).</summary>
        private static int FindKey(List<string> lines, string section, string key, out int insertAt)
        {
            var keyPattern = new Regex("^\\s*\"?" + Regex.Escape(key) + "\"?\\s*[=:]", RegexOptions.IgnoreCase);
            bool inSection = section == null;
            insertAt = section == null ? lines.Count : -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string trimmed = lines[i].Trim();
                if (section != null && trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                {
                    inSection = string.Equals(trimmed.Substring(1, trimmed.Length - 2), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection) insertAt = i + 1;
                    continue;
                }
                if (!inSection) continue;
                if (keyPattern.IsMatch(lines[i])) return i;
                if (section != null && trimmed.Length > 0) insertAt = i + 1;
            }
            return -1;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmDeviceName;
            public short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
            public int dmFields, dmPositionX, dmPositionY, dmDisplayOrientation, dmDisplayFixedOutput;
            public short dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
            public int dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);
    }
}
