using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Acceleration;
using App.Data;

namespace Benchmarking
{
    // A Zenith configuration: the applied tweaks and the user's settings as a JSON file, written for export and applied
    // on import; and the Gaming and Quiet mode presets.
    public static class ConfigExporter
    {
        // The settings a configuration carries (AppSettings fields); the rest belong to this PC or to a pending reboot.
        private static readonly string[] ExportedSettings = { "ShowNotifications", "AllowPrerelease", "Verbose", "RunAtStartup", "Enabled", "Language", "ApplyVrrCapInConfigs", "LogLevel" };

        // The configuration as JSON: the names of the applied tweaks and the exported settings.
        public static string Export(List<ComponentStatus> tweaks, AppSettings settings)
        {
            var json = new StringBuilder();
            json.Append("{\n  \"app\": \"Zenith\",\n  \"format\": 1,\n");
            json.Append("  \"exported\": \"").Append(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)).Append("\",\n");
            json.Append("  \"settings\": {\n");
            json.Append(string.Join(",\n", ExportedSettings.Select(name =>
            {
                object value = typeof(AppSettings).GetField(name).GetValue(settings);
                string text = value is string ? Quote((string)value) : value is bool ? ((bool)value ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
                return "    " + Quote(name) + ": " + text;
            }).ToArray()));
            json.Append("\n  },\n  \"tweaks\": [");
            string[] applied = tweaks.Where(t => t.IsReady && !t.IsAction).Select(t => "\n    " + Quote(t.Name)).ToArray();
            json.Append(string.Join(",", applied)).Append(applied.Length > 0 ? "\n  ]\n}\n" : "]\n}\n");
            return json.ToString();
        }

        // Applies a configuration (a file, or its JSON text): its tweaks that fit this PC and are not applied yet, then
        // its settings, the boost's included. Returns the tweaks applied, those that failed, and the message to show.
        public static Tuple<int, int, string> Import(string path, List<ComponentStatus> tweaks, BoostController boost)
        {
            string json = File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : path;
            Match list = Regex.Match(json ?? "", "\"tweaks\"\\s*:\\s*\\[(.*?)\\]", RegexOptions.Singleline);
            if (!list.Success || json.IndexOf("\"Zenith\"", StringComparison.Ordinal) < 0)
                return Tuple.Create(0, 0, "This file is not a Zenith configuration.");

            var names = new HashSet<string>(Regex.Matches(list.Groups[1].Value, "\"((?:[^\"\\\\]|\\\\.)*)\"").Cast<Match>().Select(m => Unquote(m.Groups[1].Value)), StringComparer.OrdinalIgnoreCase);
            int applied = 0, failed = 0;
            var needReboot = new List<string>();
            foreach (ComponentStatus tweak in tweaks.Where(t => names.Contains(t.Name) && !t.IsAction))
            {
                try
                {
                    tweak.Refresh();
                    if (!tweak.IsDetected || !tweak.IsVisible || tweak.IsReady)
                        continue;
                    tweak.onInstall();
                    tweak.Refresh();
                    if (!tweak.IsReady)
                    {
                        failed++;
                        continue;
                    }
                    applied++;
                    if (tweak.NeedsRestart)
                        needReboot.Add(tweak.Name);
                }
                catch (Exception ex)
                {
                    failed++;
                    Logger.Write("Import: " + tweak.Description + " failed: " + ex.Message);
                }
            }
            if (needReboot.Count > 0)
                SettingsStore.MarkPendingReboot(needReboot);

            SettingsStore.Update(settings =>
            {
                foreach (string name in ExportedSettings)
                {
                    Match value = Regex.Match(json, "\"" + name + "\"\\s*:\\s*(\"((?:[^\"\\\\]|\\\\.)*)\"|true|false|-?\\d+)");
                    if (!value.Success)
                        continue;
                    FieldInfo field = typeof(AppSettings).GetField(name);
                    string text = value.Groups[2].Success ? Unquote(value.Groups[2].Value) : value.Groups[1].Value;
                    try
                    {
                        field.SetValue(settings, Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture));
                    }
                    catch { }
                }
            });
            AppSettings loaded = SettingsStore.Load();
            if (boost != null)
            {
                boost.LimitBackgroundHogs = loaded.ShowNotifications;
                boost.PinGameCores = loaded.AllowPrerelease;
                boost.GameLaunchCleaner = loaded.Verbose;
                boost.AutoBoostOnGame = boost.LockTimer = boost.AutoPurgeStandby = boost.BoostGamePriority = !string.Equals(loaded.Language, Resources2.Strings.iz(), StringComparison.OrdinalIgnoreCase); // Quiet keeps them off
            }
            Logger.Write("Configuration imported: " + applied + " tweaks applied, " + failed + " failed");
            return Tuple.Create(applied, failed, applied + " tweak" + (applied == 1 ? "" : "s") + " applied from the configuration" + (failed > 0 ? ", " + failed + " failed" : "") + "; settings loaded.");
        }

        // The Gaming (Strings.JQ) and Quiet (Strings.iz) modes: the boost's options and the power plan for each, kept in the
        // settings with the mode's name. Returns the message to show.
        public static string ApplyMode(string name, SystemProfile profile, BoostController boost)
        {
            bool gaming = !string.Equals(name, Resources2.Strings.iz(), StringComparison.OrdinalIgnoreCase);
            boost.AutoBoostOnGame = gaming;
            boost.LockTimer = gaming;
            boost.AutoPurgeStandby = gaming;
            boost.BoostGamePriority = gaming;
            boost.LimitBackgroundHogs = gaming;
            boost.PinGameCores = gaming && profile != null && (BloatRemover.HasVCache(profile) || profile.IsIntelHybridCpu);
            if (!gaming)
            {
                boost.ManualBoost = false;
                boost.GameLaunchCleaner = false;
                boost.ResetAll();
            }
            bool planChanged = false;
            if (profile == null || !profile.IsPortable || !gaming)
                planChanged = ProcessRunner.RunProcess("powercfg", "/setactive " + (gaming ? "SCHEME_MIN" : "SCHEME_BALANCED"), 8000).Trim().Length == 0
                    && BenchmarkStore.GetActivePowerPlan().Item1.Length > 0;
            SettingsStore.Update(settings =>
            {
                settings.Language = gaming ? Resources2.Strings.JQ() : Resources2.Strings.iz();
                settings.ShowNotifications = boost.LimitBackgroundHogs;
                settings.AllowPrerelease = boost.PinGameCores;
                settings.Verbose = boost.GameLaunchCleaner;
                settings.RunAtStartup = boost.ManualBoost;
            });
            Logger.Write((gaming ? "Gaming" : "Quiet") + " mode on");
            if (gaming)
                return "Gaming mode on: game boost armed, timer locked and background apps held back while you play" + (planChanged ? ", High performance power plan." : ".");
            return "Quiet mode on: game boost off, background apps left alone" + (planChanged ? ", Balanced power plan." : ".");
        }

        private static string Quote(string text)
        {
            return "\"" + (text ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static string Unquote(string text)
        {
            return Regex.Replace(text, "\\\\(.)", "$1");
        }
    }
}
