using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App.Data;
using Microsoft.Win32;

namespace Acceleration
{
    /// <summary>
    /// What the BIOS auto-fix did and left to do: Changed = changed in Windows, FirmwareNotes = notes on what needs the firmware, UefiSteps = the steps to take
    /// in the UEFI setup, Summary = the fixes in short ("Resizable BAR + XMP"), FirmwareRestartCommand = the command that restarts into the UEFI setup,
    /// HasFixes = something was changed or is to be done, RestartNeeded = a restart is needed.
    /// </summary>
    public class BiosFixResult
    {
        public List<string> Changed = new List<string>(), FirmwareNotes = new List<string>(), UefiSteps = new List<string>();
        public string Summary = "", FirmwareRestartCommand = "shutdown /r /fw /t 0";
        public bool HasFixes, RestartNeeded;
    }

    /// <summary>The BIOS auto-fix: sets what Windows can set for the hardware and writes the UEFI steps for the rest.</summary>
    public static class BiosAutoFix
    {
        private const string HighPerformance = "8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c";
        private const string UltimatePerformance = "e9a42b02-d5df-448d-aa00-03f14749eb61";
        private const string GpuPreferences = @"HKCU\Software\Microsoft\DirectX\UserGpuPreferences";

        public static BiosFixResult Run(SystemProfile profile, List<App.Data.ScanResult> games, Action<string, int> progress)
        {
            var result = new BiosFixResult();
            var names = new List<string>();
            Action<string, int> report = (text, percent) => { if (progress != null) progress(text, percent); };

            report("Checking the power plan…", 20);
            if (!profile.IsPortable)
            {
                Match active = Regex.Match(ProcessRunner.RunProcess("powercfg", "/getactivescheme", 15000), @"([0-9a-fA-F]{8}-[0-9a-fA-F-]{27})\s*\((.+)\)");
                string guid = active.Success ? active.Groups[1].Value.ToLowerInvariant() : null;
                if (guid != null && guid != HighPerformance && guid != UltimatePerformance)
                {
                    ProcessRunner.RunProcess("powercfg", "/setactive " + HighPerformance, 15000);
                    if (ProcessRunner.RunProcess("powercfg", "/getactivescheme", 15000).IndexOf(HighPerformance, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        result.Changed.Add("Power plan switched from " + active.Groups[2].Value.Trim() + " to High performance");
                        names.Add("High performance plan");
                    }
                    else result.FirmwareNotes.Add("The High performance power plan could not be turned on: pick it in Control Panel › Power Options");
                }
            }

            report("Checking the boot timer…", 40);
            if (Regex.IsMatch(ProcessRunner.RunProcess("bcdedit", "/enum {current}", 15000), @"useplatformclock\s+Yes", RegexOptions.IgnoreCase))
            {
                ProcessRunner.RunProcess("bcdedit", "/deletevalue {current} useplatformclock", 15000);
                result.Changed.Add("Forced HPET (useplatformclock) removed from the boot configuration");
                names.Add("HPET");
                result.RestartNeeded = true;
            }

            if (profile.HasHybridGpu && games != null)
            {
                report("Setting games to the dedicated GPU…", 55);
                int set = 0;
                foreach (App.Data.ScanResult game in games.Where(g => !string.IsNullOrEmpty(g.FilePath)))
                {
                    if (RegistryHelper.ReadString(GpuPreferences, game.FilePath) == "GpuPreference=2;") continue;
                    try
                    {
                        RegistryHelper.WriteValueWithBackup(GpuPreferences, game.FilePath, "GpuPreference=2;", RegistryValueKind.String);
                        set++;
                    }
                    catch { result.FirmwareNotes.Add(game.DisplayName + " could not be set to run on " + profile.MainGpu.Name + ": pick it in Settings › Display › Graphics"); }
                }
                if (set > 0)
                {
                    result.Changed.Add(set + " games set to run on " + profile.MainGpu.Name);
                    names.Add("dedicated GPU");
                }
            }

            report("Checking firmware settings…", 75);
            string vendor = (profile.BoardManufacturer + " " + profile.BoardModel).ToUpperInvariant();
            bool asus = vendor.Contains("ASUS"), msi = vendor.Contains("MSI") || vendor.Contains("MICRO-STAR"), gigabyte = vendor.Contains("GIGABYTE"), asrock = vendor.Contains("ASROCK");
            if (profile.ReBarMissing)
            {
                string feature = profile.MainGpu.IsAmd && profile.IsAmdCpu ? "Smart Access Memory" : "Resizable BAR";
                result.FirmwareNotes.Add(feature + " is off: " + profile.MainGpu.Name + " can only reach its memory in 256 MB windows");
                result.UefiSteps.Add("Boot › CSM (Compatibility Support Module): Disabled — Resizable BAR needs pure UEFI boot");
                result.UefiSteps.Add(asus ? "Advanced › PCI Subsystem Settings › Above 4G Decoding: Enabled, Re-Size BAR Support: Auto"
                    : msi ? "Settings › Advanced › PCI Subsystem Settings › Above 4G memory/Crypto Currency mining: Enabled, Re-Size BAR Support: Enabled"
                    : gigabyte ? "Settings › IO Ports › Above 4G Decoding: Enabled, Re-Size BAR Support: Auto"
                    : asrock ? "Advanced › Chipset Configuration › Above 4G Decoding: Enabled, C.A.M. (Clever Access Memory): Enabled"
                    : "Find Above 4G Decoding and Re-Size BAR Support (under PCI Subsystem or Chipset settings) and enable both");
                names.Add(feature);
            }
            if (profile.RamBelowRated)
            {
                string memoryProfile = profile.IsAmdCpu ? "EXPO" : "XMP";
                result.FirmwareNotes.Add("RAM runs at " + profile.RamConfiguredMhz + " MT/s of its rated " + profile.RamRatedMhz + " MT/s: " + memoryProfile + " is off");
                result.UefiSteps.Add(asus ? "Ai Tweaker › Ai Overclock Tuner: " + memoryProfile + " I"
                    : msi ? "OC › Extreme Memory Profile (" + memoryProfile + "): Enabled, Profile 1"
                    : gigabyte ? "Tweaker › Extreme Memory Profile (X.M.P.): Profile1"
                    : asrock ? "OC Tweaker › DRAM Configuration › Load XMP/EXPO Setting: Profile 1"
                    : "Find the memory profile setting (" + memoryProfile + ", often under OC or Tweaker) and select Profile 1");
                names.Add(memoryProfile);
            }
            if (profile.HasHybridGpu && !profile.IsPortable)
            {
                result.FirmwareNotes.Add("Integrated graphics is on next to " + profile.MainGpu.Name + ": keep the monitor on the graphics card");
                result.UefiSteps.Add(asus ? "Advanced › System Agent (SA) Configuration › Graphics Configuration › Primary Display: PEG, iGPU Multi-Monitor: Disabled"
                    : msi ? "Settings › Advanced › Integrated Graphics Configuration › Initiate Graphic Adapter: PEG, Integrated Graphics Share Memory: Auto"
                    : gigabyte ? "Settings › IO Ports › Initial Display Output: PCIe 1 Slot, Internal Graphics: Disabled"
                    : asrock ? "Advanced › Chipset Configuration › Primary Graphics Adapter: PCI Express, IGPU Multi-Monitor: Disabled"
                    : "Set the primary display adapter to PCIe (PEG) and disable the integrated graphics");
                names.Add("iGPU off");
            }
            if (result.UefiSteps.Count > 0)
            {
                result.UefiSteps.Add("Press F10 to save and exit: Windows starts with the new settings");
                result.RestartNeeded = true;
            }

            result.Summary = string.Join(" + ", names);
            result.HasFixes = result.Changed.Count > 0 || result.UefiSteps.Count > 0;
            Logger.Write("BIOS auto-fix: " + (result.HasFixes ? result.Summary : "nothing to change"));
            report("Done", 100);
            return result;
        }
    }
}
