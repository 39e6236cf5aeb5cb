using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Acceleration;
using App.Data;
using Benchmarking;

namespace Zenith
{
    /// <summary>The hardware (OS power) audit, the copyable diagnostic report and a benchmark's throttling text.</summary>
    public static class DiagnosticReport
    {
        private const string HighPerformance = "8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c";
        private const string UltimatePerformance = "e9a42b02-d5df-448d-aa00-03f14749eb61";
        private const string PowerSaver = "a1841308-3541-4fab-bc81-f71556f20b4a";

        // Sub-group, setting, name, the value High performance has ("!0": anything but 0), severity when it differs, why, the value to set.
        private static readonly string[][] PowerChecks =
        {
            new[] { "501a4d13-42af-4429-9fd1-a8218c268e20", "ee12f906-d277-404b-b6da-e5fa1a576df5", "PCI Express › Link State Power Management", "0", "critical",
                "The GPU's PCIe link sleeps between frames and wakes late: set it to Off", "0" },
            new[] { "54533251-82be-4824-96c1-47b60b740d00", "be337238-0d82-4146-a960-4f3749d470c7", "Processor › Performance boost mode", "!0", "critical",
                "CPU boost is disabled: the cores stay at base clock", "2" },
            new[] { "54533251-82be-4824-96c1-47b60b740d00", "893dee8e-2bef-41e0-89c6-b55d0929964c", "Processor › Minimum processor state", "100", "warn",
                "The CPU idles down between frames and ramps up late: set it to 100%", "100" },
            new[] { "54533251-82be-4824-96c1-47b60b740d00", "0cc5b647-c1df-4637-891a-dec35c318583", "Processor › Core parking (minimum cores)", "100", "warn",
                "Parked cores wake with a delay when a game's threads need them: keep 100% unparked", "100" },
            new[] { "2a737441-1930-4402-8d77-b2bebba308a3", "48e6b7a6-50f5-4782-a5d4-53bb8f07e226", "USB › Selective suspend", "0", "warn",
                "USB mice, keyboards and headsets can be put to sleep and drop inputs: set it to Disabled", "0" }
        };

        /// <summary>The OS power audit: the active plan and the settings where it differs from High performance.</summary>
        public static ReportSummary AuditPowerPlan(SystemProfile profile)
        {
            var summary = new ReportSummary { GeneratedAt = DateTime.Now };
            string active = ProcessRunner.RunProcess("powercfg", "/getactivescheme", 15000);
            Match plan = Regex.Match(active, @"([0-9a-fA-F]{8}-[0-9a-fA-F-]{27})\s*\((.+)\)");
            if (plan.Success)
            {
                string guid = plan.Groups[1].Value.ToLowerInvariant();
                bool fast = guid == HighPerformance || guid == UltimatePerformance || plan.Groups[2].Value.IndexOf("performance", StringComparison.OrdinalIgnoreCase) >= 0;
                summary.Findings.Add(new Finding
                {
                    Title = "Power plan",
                    Location = "Power plan",
                    CurrentValue = plan.Groups[2].Value.Trim(),
                    Severity = fast ? Resources2.Strings.acZ() : guid == PowerSaver ? Resources2.Strings.BJ() : Resources2.Strings.Ix(),
                    Recommendation = fast ? "High performance plan active" : "Switch to the High performance (or Ultimate Performance) plan",
                    FixCommand = fast ? "" : "powercfg /setactive " + HighPerformance
                });
            }
            foreach (string[] check in PowerChecks)
            {
                string output = ProcessRunner.RunProcess("powercfg", "/q SCHEME_CURRENT " + check[0] + " " + check[1], 15000);
                MatchCollection values = Regex.Matches(output, @":\s*0x([0-9a-fA-F]{8})");
                if (values.Count < 2) continue;
                int ac = int.Parse(values[values.Count - 2].Groups[1].Value, NumberStyles.HexNumber);
                bool ok = check[3].StartsWith("!") ? ac.ToString() != check[3].Substring(1) : ac.ToString() == check[3];
                summary.Findings.Add(new Finding
                {
                    Title = check[2],
                    Location = check[2],
                    CurrentValue = "AC value " + ac,
                    Severity = ok ? Resources2.Strings.acZ() : check[4],
                    Recommendation = ok ? "Matches High performance" : check[5],
                    FixCommand = ok ? "" : "powercfg /setacvalueindex SCHEME_CURRENT " + check[0] + " " + check[1] + " " + check[6]
                });
            }
            return summary;
        }

        /// <summary>The CPU-throttling line of a benchmark report: how far the clock fell and what to look at on this CPU.</summary>
        public static string DescribeThrottling(SessionReport report, SystemProfile profile)
        {
            string advice = profile == null ? "check the CPU cooler and case airflow"
                : profile.IsPortable ? "use the performance power mode, keep the vents clear and the laptop on a hard surface"
                : profile.IsAmdCpu ? "check the cooler mount and the PBO/PPT limits in the BIOS"
                : profile.IsIntelCpu ? "check the cooler and the PL1/PL2 power limits in the BIOS"
                : "check the CPU cooler and case airflow";
            return "CPU throttled " + report.ThrottlePercent + "% of the time (clock " + report.ThrottledMinClockMhz + "–" + report.ThrottledMaxClockMhz + " MHz): " + advice;
        }

        /// <summary>The full diagnostic report as plain text, to paste where help is asked.</summary>
        public static string Build(SystemProfile profile, List<ComponentStatus> tweaks, ReportSummary audit, List<AccelerationTarget> hwaApps, BenchmarkResult dpc)
        {
            var text = new StringBuilder();
            text.AppendLine("ZENITH DIAGNOSTIC REPORT · " + DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
            text.AppendLine();
            text.AppendLine("== SYSTEM ==");
            if (profile != null)
            {
                text.AppendLine("CPU: " + profile.CpuName + " (" + profile.CpuCoreCount + " cores / " + profile.CpuThreadCount + " threads)");
                foreach (GpuInfo gpu in profile.Gpus)
                    text.AppendLine("GPU: " + gpu.Name + (gpu.IsIntegrated ? " (integrated)" : "") + " · driver " + gpu.Driver
                        + (gpu.DriverDate.HasValue ? " (" + gpu.DriverDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ")" : "")
                        + (gpu.IsIntegrated ? "" : " · ReBAR " + (gpu.ReBarEnabled ? "on" : "off")));
                text.AppendLine("RAM: " + profile.RamGB + " GB · " + profile.RamModuleCount + " modules · " + profile.RamConfiguredMhz + " MT/s (rated " + profile.RamRatedMhz + ") · " + profile.RamPartNumber);
                text.AppendLine("Board: " + profile.BoardModel + " · BIOS " + profile.BiosVersion
                    + (profile.BiosDate.HasValue ? " (" + profile.BiosDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ")" : ""));
                text.AppendLine("Storage: " + profile.DiskModel + " (" + profile.DiskType + ") · system drive " + SystemProfile.FormatGb(profile.SystemDriveFreeBytes) + " free of " + SystemProfile.FormatGb(profile.SystemDriveTotalBytes));
                text.AppendLine("Profile: " + profile.HardwareProfileTag);
                List<HardwareAlert> warnings = profile.GetWarnings();
                if (warnings.Count > 0)
                {
                    text.AppendLine();
                    text.AppendLine("== HARDWARE WARNINGS ==");
                    foreach (HardwareAlert warning in warnings)
                        text.AppendLine("[" + warning.Badge + "] " + warning.Title + " — " + warning.Advice);
                }
            }
            if (tweaks != null)
            {
                List<ComponentStatus> available = tweaks.Where(t => t.IsDetected && t.IsVisible).ToList();
                text.AppendLine();
                text.AppendLine("== TWEAKS == " + available.Count(t => t.IsReady) + " of " + available.Count + " applied");
                foreach (ComponentStatus tweak in available.Where(t => !t.IsReady))
                    text.AppendLine("  pending: " + (string.IsNullOrEmpty(tweak.Description) ? tweak.Name : tweak.Description) + (string.IsNullOrEmpty(tweak.Category) ? "" : " [" + tweak.Category + "]"));
            }
            if (audit != null)
            {
                text.AppendLine();
                text.AppendLine("== OS POWER AUDIT == " + audit.CriticalCount + " critical, " + audit.WarnCount + " warnings");
                foreach (Finding finding in audit.Findings)
                    text.AppendLine("[" + finding.Severity + "] " + finding.Location + ": " + finding.CurrentValue + " — " + finding.Recommendation);
            }
            if (hwaApps != null && hwaApps.Count > 0)
            {
                text.AppendLine();
                text.AppendLine("== HARDWARE ACCELERATION ==");
                foreach (AccelerationTarget app in hwaApps)
                    text.AppendLine(app.DisplayName + ": " + (app.IsAccelerationOff ? "off" : "on") + (app.IsRunning ? " (running)" : ""));
            }
            text.AppendLine();
            if (dpc == null)
                text.AppendLine("== DPC LATENCY == not measured");
            else
            {
                text.AppendLine("== DPC LATENCY == median " + dpc.MedianLatency.ToString("0", CultureInfo.InvariantCulture) + " µs · p99 " + dpc.P99Latency.ToString("0", CultureInfo.InvariantCulture)
                    + " µs · max " + dpc.MaxLatency.ToString("0", CultureInfo.InvariantCulture) + " µs · " + dpc.SpikeCount + " spikes in " + dpc.DurationSeconds + " s");
                foreach (Hotspot hotspot in dpc.Hotspots.Take(5))
                    text.AppendLine("  " + hotspot.DriverName + " (" + hotspot.DriverPath + "): peak " + hotspot.LongestUs.ToString("0", CultureInfo.InvariantCulture) + " µs · " + hotspot.Count + " ints");
            }
            return text.ToString();
        }
    }
}
