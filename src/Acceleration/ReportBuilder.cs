using System;
using System.Collections.Generic;
using System.Linq;
using App.Data;

namespace Acceleration
{
    /// <summary>
    /// The stutter scan: what on this PC makes frame times uneven. The result is a MetricsHistory (IssueCount = issues found, FixableCount = issues
    /// Zenith can fix, Score = score out of 100, Items = the findings). A finding is a ProfileSettings: FixKind = kind of fix
    /// ("tweak", "boost" or "" for none), FixTarget = the tweak or boost setting, Title = title, Reason = why it stutters,
    /// Category = category, Severity = severity, IsFixable = Zenith can fix it.
    /// </summary>
    public static class ReportBuilder
    {
        private const string TweakFix = "tweak", BoostFix = "boost";

        public static MetricsHistory BuildReport(SystemProfile profile, List<ComponentStatus> tweaks, BoostController boost)
        {
            var findings = new List<ProfileSettings>();
            string critical = Resources2.Strings.BJ(), warn = Resources2.Strings.Ix();
            Action<string, string, string> tweak = (name, severity, why) =>
            {
                ComponentStatus target = (tweaks ?? new List<ComponentStatus>()).FirstOrDefault(t => t.Name == name && t.IsDetected && t.IsVisible && !t.IsReady);
                if (target != null)
                    findings.Add(Finding(TweakFix, name, target.Description, why, target.Category, severity, true));
            };

            tweak(Resources2.Strings.SC(), critical, "Games' 0.5 ms timer requests are ignored in the background: frame pacing drifts");
            tweak(Resources2.Strings.Sa(), critical, "The power plan lets the CPU clock down between frames and ramp up late");
            tweak(Resources2.Strings.Td(), critical, "Background recording encodes gameplay all the time and steals GPU time");
            tweak(Resources2.Strings.RT(), critical, "Multiplane overlays cause flicker and frame-time spikes in borderless games");
            if (profile != null && profile.HasHybridGpu)
                tweak(Resources2.Strings.RX(), critical, "Games may start on the integrated GPU");
            tweak(Resources2.Strings.TU(), warn, "Background tasks get the same scheduler priority as the game");
            tweak(Resources2.Strings.sn(), warn, "Parked cores wake late when the game's threads need them");
            tweak(Resources2.Strings.Tj(), warn, "Without Game Mode, updates and notifications run while you play");
            tweak(Resources2.Strings.rC(), warn, "Windowed games use the old presentation model with extra latency");
            tweak(Resources2.Strings.ta(), warn, "Suspended USB ports drop or delay mouse and headset input");
            tweak(Resources2.Strings.DriverTweakName(), warn, "The graphics driver lowers its clocks mid-game");
            if (profile != null && profile.IsIntelHybridCpu)
                tweak(Resources2.Strings.TL(), warn, "Windows moves game threads onto the efficiency cores");

            if (boost != null)
            {
                if (!boost.AutoBoostOnGame)
                    findings.Add(Finding(BoostFix, "AutoBoostOnGame", "Game boost off", "Games run without priority, timer lock and memory clean-up", "Boost", critical, true));
                if (!boost.LockTimer)
                    findings.Add(Finding(BoostFix, "LockTimer", "Timer lock off", "The system timer runs at 15.6 ms while you play: uneven frame pacing", "Boost", warn, true));
                if (!boost.AutoPurgeStandby && profile != null && profile.IsLowRam)
                    findings.Add(Finding(BoostFix, "AutoPurgeStandby", "Standby memory not purged", "With " + profile.RamGB + " GB of RAM the standby list crowds games out: hitches when assets load", "Boost", warn, true));
            }

            if (profile != null)
            {
                if (profile.RamBelowRated)
                    findings.Add(Finding("", "", "RAM below its rated speed", "Memory runs at " + profile.RamConfiguredMhz + " of " + profile.RamRatedMhz + " MT/s: lower 1% lows (turn on XMP/EXPO in the BIOS)", "BIOS", critical, false));
                if (profile.ReBarMissing)
                    findings.Add(Finding("", "", "Resizable BAR off", profile.MainGpu.Name + " streams textures in small windows (turn it on in the BIOS)", "BIOS", warn, false));
                if (profile.SystemDriveTotalBytes > 0 && profile.SystemDriveFreeBytes < Math.Min(profile.SystemDriveTotalBytes / 10, 21474836480L))
                    findings.Add(Finding("", "", "System drive almost full", "Only " + SystemProfile.FormatGb(profile.SystemDriveFreeBytes) + " free: the shader cache and page file stall", "Storage", warn, false));
            }

            int penalty = findings.Sum(f => f.Severity == critical ? 15 : 7);
            return new MetricsHistory
            {
                Timestamp = DateTime.Now,
                IssueCount = findings.Count,
                FixableCount = findings.Count(f => f.IsFixable),
                Score = Math.Max(0, 100 - penalty),
                Items = findings
            };
        }

        /// <summary>Applies the fix of one finding: the tweak it names, or the boost setting; false when it can't be fixed here.</summary>
        public static bool TryApplyFix(ProfileSettings finding, SystemProfile profile, List<ComponentStatus> tweaks, BoostController boost)
        {
            if (finding == null || !finding.IsFixable) return false;
            try
            {
                if (finding.FixKind == TweakFix)
                {
                    ComponentStatus target = (tweaks ?? new List<ComponentStatus>()).FirstOrDefault(t => t.Name == finding.FixTarget);
                    if (target == null || target.onInstall == null) return false;
                    target.onInstall();
                    target.Refresh();
                    if (target.IsReady && target.NeedsRestart) SettingsStore.MarkPendingReboot(new[] { target.Name }); // checked after the restart, as TweakRunner.Run notes it
                    Logger.Write("Stutter fix applied: " + target.Description);
                    return target.IsReady || target.readyCheck == null;
                }
                if (finding.FixKind == BoostFix && boost != null)
                {
                    switch (finding.FixTarget)
                    {
                        case "AutoBoostOnGame": boost.AutoBoostOnGame = true; break;
                        case "LockTimer":
                            boost.LockTimer = true;
                            boost.SetTimerLock(boost.IsBoostActive);
                            break;
                        case "AutoPurgeStandby":
                            boost.AutoPurgeStandby = true;
                            boost.PurgeStandby(false);
                            break;
                        default: return false;
                    }
                    Logger.Write("Stutter fix applied: " + finding.Title);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Stutter fix failed: " + finding.Title + " (" + ex.Message + ")");
            }
            return false;
        }

        private static ProfileSettings Finding(string fix, string key, string title, string why, string category, string severity, bool fixable)
        {
            return new ProfileSettings
            {
                FixKind = fix,
                FixTarget = key,
                Title = title,
                Reason = why,
                Category = category,
                Severity = severity,
                FixLabel = "",
                IsFixable = fixable
            };
        }
    }
}
