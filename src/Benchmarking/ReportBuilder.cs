/*
 * Turns a SystemProfile into a three-section hardware report, in GPU, CPU and memory order, and
 * renders it as plain text. Each section builder chooses a label, status, notes, numbered items
 * and advice from resource strings by branching on vendor, model-name regexes and portability
 * flags. BuildReport then walks the sections in order and formats them into report.Text. An
 * optional ReportSummary can override how the memory section is classified.
 */
using System;
using System.Text.RegularExpressions;
using App.Data;

namespace Benchmarking
{
    public static class ReportBuilder
    {
        /// <summary>
        /// A null profile yields a report whose fields keep their initial values and whose section
        /// list is empty.
        /// </summary>
        public static ComponentReport BuildReport(SystemProfile profile, global::Acceleration.ReportSummary summary = null)
        {
            ComponentReport report = new ComponentReport();
            if (profile == null)
            {
                return report;
            }
            report.IsPortable = profile.IsPortable;
            // When MainGpu is null, the null name concatenates as nothing, leaving the two
            // separators side by side.
            report.Summary = profile.CpuName + Resources2.Strings.Nb() + (profile.MainGpu != null ? profile.MainGpu.Name : null) + Resources2.Strings.Nb() + profile.RamGB + Resources2.Strings.BAL() + profile.RamConfiguredMhz + Resources2.Strings.gp();
            report.Sections.Add(BuildGpuSection(profile));
            report.Sections.Add(BuildCpuSection(profile));
            report.Sections.Add(BuildMemorySection(profile, summary));
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.AppendLine(Resources2.Strings.Bag());
            builder.AppendLine(Resources2.Strings.BaH() + report.Summary);
            builder.AppendLine();
            // Declared once and reset to 0 for each section, so item numbering restarts at 1 in
            // every section.
            int index;
            foreach (global::Acceleration.ReportSection section in report.Sections)
            {
                builder.AppendLine(Resources2.Strings.LD() + section.Subheading + Resources2.Strings.akN() + section.Label + Resources2.Strings.cP() + section.Value + Resources2.Strings.aY());
                builder.AppendLine(Resources2.Strings.iB() + section.Status);
                builder.AppendLine(Resources2.Strings.Bah());
                foreach (string note in section.Notes)
                {
                    builder.AppendLine(Resources2.Strings.BaI() + note);
                }
                builder.AppendLine(Resources2.Strings.Bai());
                for (index = 0; index < section.Items.Count; index++)
                {
                    // Items are printed 1-based. For example, the third item is shown as number 3.
                    builder.AppendLine(Resources2.Strings.EX() + (index + 1) + Resources2.Strings.iD() + section.Items[index]);
                }
                builder.AppendLine(Resources2.Strings.BaJ());
                foreach (string advice in section.Advice)
                {
                    builder.AppendLine(Resources2.Strings.Baj() + advice);
                }
                builder.AppendLine();
            }
            report.Text = builder.ToString();
            return report;
        }
        private static global::Acceleration.ReportSection BuildGpuSection(SystemProfile profile)
        {
            // A missing or integrated GPU returns early with no items, so only notes and advice
            // appear for it.
            GpuInfo gpu = profile.MainGpu;
            global::Acceleration.ReportSection section = new global::Acceleration.ReportSection
            {
                Heading = Resources2.Strings.BaK(),
                Subheading = Resources2.Strings.bD()
            };
            if (gpu == null || gpu.IsIntegrated)
            {
                section.Label = Resources2.Strings.Bak();
                section.Value = ((gpu != null) ? gpu.Name : Resources2.Strings.BaL());
                section.Status = Resources2.Strings.Bal();
                section.Notes.Add(Resources2.Strings.BaM());
                section.Advice.Add(Resources2.Strings.Bam());
                return section;
            }
            // This combined name-and-VRAM value is kept by the Nvidia and AMD branches; the
            // other-vendor branch replaces it with the bare name.
            section.Value = gpu.Name + Resources2.Strings.cP() + profile.MainGpuVramGB + Resources2.Strings.ab() + Resources2.Strings.aY();
            // Null names are replaced before matching because Regex.IsMatch throws on a null
            // input.
            string gpuName = gpu.Name ?? Resources2.Strings.DefaultText();
            // Nvidia is tested before AMD, so a GPU flagged as both follows the Nvidia path.
            if (gpu.IsNvidia)
            {
                bool firstTier = Regex.IsMatch(gpuName, Resources2.Strings.BaN(), RegexOptions.IgnoreCase);
                bool secondTier = Regex.IsMatch(gpuName, Resources2.Strings.Ban(), RegexOptions.IgnoreCase);
                bool thirdTier = Regex.IsMatch(gpuName, Resources2.Strings.BaO(), RegexOptions.IgnoreCase);
                section.Label = (profile.IsPortable ? Resources2.Strings.BaP() : Resources2.Strings.Bao());
                section.Status = (profile.IsPortable ? Resources2.Strings.BaQ() : Resources2.Strings.Bap());
                // The tier tests run in order and the first match decides the notes. A name
                // matching both the first and second tier patterns gets only the first tier's
                // notes.
                if (firstTier)
                {
                    section.Notes.Add(Resources2.Strings.Baq());
                    section.Notes.Add(Resources2.Strings.BaR());
                }
                else if (secondTier)
                {
                    section.Notes.Add(Resources2.Strings.Bar());
                    section.Notes.Add(Resources2.Strings.BaS());
                }
                else if (thirdTier)
                {
                    section.Notes.Add(Resources2.Strings.Bas());
                    section.Notes.Add(Resources2.Strings.BaT());
                }
                else
                {
                    section.Notes.Add(Resources2.Strings.Bat());
                    section.Notes.Add(Resources2.Strings.BaU());
                }
                section.Items.Add(Resources2.Strings.Bau());
                section.Items.Add(Resources2.Strings.BaV());
                section.Items.Add(Resources2.Strings.Bav());
                section.Items.Add(Resources2.Strings.BaW());
                section.Advice.Add(Resources2.Strings.Baw());
                section.Advice.Add(Resources2.Strings.BaX());
                section.Advice.Add(Resources2.Strings.Bax());
            }
            else if (gpu.IsAmd)
            {
                // Same tier scheme as the Nvidia branch. The second and third AMD tiers add three
                // notes instead of two, while items and advice are the same across all tiers.
                bool firstTier = Regex.IsMatch(gpuName, Resources2.Strings.BaY(), RegexOptions.IgnoreCase);
                bool secondTier = Regex.IsMatch(gpuName, Resources2.Strings.Bay(), RegexOptions.IgnoreCase);
                bool thirdTier = Regex.IsMatch(gpuName, Resources2.Strings.BaZ(), RegexOptions.IgnoreCase);
                section.Label = (profile.IsPortable ? Resources2.Strings.BBA() : Resources2.Strings.Baz());
                section.Status = (profile.IsPortable ? Resources2.Strings.BBB() : Resources2.Strings.BBa());
                if (firstTier)
                {
                    section.Notes.Add(Resources2.Strings.BBb());
                    section.Notes.Add(Resources2.Strings.BBC());
                }
                else if (secondTier)
                {
                    section.Notes.Add(Resources2.Strings.BBc());
                    section.Notes.Add(Resources2.Strings.BBD());
                    section.Notes.Add(Resources2.Strings.BBd());
                }
                else if (thirdTier)
                {
                    section.Notes.Add(Resources2.Strings.BBE());
                    section.Notes.Add(Resources2.Strings.BBe());
                    section.Notes.Add(Resources2.Strings.BBF());
                }
                else
                {
                    section.Notes.Add(Resources2.Strings.BBf());
                    section.Notes.Add(Resources2.Strings.BBG());
                }
                section.Items.Add(Resources2.Strings.BBg());
                section.Items.Add(Resources2.Strings.BBH());
                section.Items.Add(Resources2.Strings.BBh());
                section.Items.Add(Resources2.Strings.BBI());
                section.Advice.Add(Resources2.Strings.BBi());
                section.Advice.Add(Resources2.Strings.BBJ());
                section.Advice.Add(Resources2.Strings.BBj());
            }
            else
            {
                section.Label = Resources2.Strings.BBK();
                section.Value = gpu.Name;
                section.Status = Resources2.Strings.BBk();
                section.Notes.Add(Resources2.Strings.BBL());
                section.Items.Add(Resources2.Strings.BBl());
                section.Items.Add(Resources2.Strings.BBM());
                section.Advice.Add(Resources2.Strings.BBm());
            }
            return section;
        }

        private static global::Acceleration.ReportSection BuildCpuSection(SystemProfile profile)
        {
            global::Acceleration.ReportSection section = new global::Acceleration.ReportSection
            {
                Heading = Resources2.Strings.BBN(),
                Subheading = Resources2.Strings.o(),
                Value = profile.CpuName + Resources2.Strings.cP() + profile.CpuCoreCount + Resources2.Strings.BAI() + profile.CpuThreadCount + Resources2.Strings.BBn()
            };
            // Guards the substring and regex checks against a null CPU name.
            string cpuName = profile.CpuName ?? Resources2.Strings.DefaultText();
            if (profile.IsAmdCpu)
            {
                // Ordinal, case-insensitive substring test on the CPU name, separate from the
                // BloatRemover.HasVCache flag that follows.
                bool hasMarker = cpuName.IndexOf(Resources2.Strings.BBO(), StringComparison.OrdinalIgnoreCase) >= 0;
                bool flagged = BloatRemover.HasVCache(profile);
                bool firstSeries = Regex.IsMatch(cpuName, Resources2.Strings.BBo(), RegexOptions.IgnoreCase);
                bool secondSeries = Regex.IsMatch(cpuName, Resources2.Strings.BBP(), RegexOptions.IgnoreCase);
                section.Label = (hasMarker ? Resources2.Strings.BBQ() : Resources2.Strings.BBp());
                // Status priority is: the marker first, then either series pattern, then the
                // default status.
                section.Status = (hasMarker ? Resources2.Strings.BBr() : (secondSeries || firstSeries ? Resources2.Strings.BBR() : Resources2.Strings.BBq()));
                section.Notes.Add(Resources2.Strings.BBS());
                // The HasVCache flag takes precedence over the marker for notes, even though the
                // marker alone decides the label and status.
                if (flagged)
                {
                    section.Notes.Add(Resources2.Strings.BBs() + cpuName + Resources2.Strings.BBT());
                    section.Notes.Add(Resources2.Strings.BBt());
                }
                else if (hasMarker)
                {
                    section.Notes.Add(Resources2.Strings.BBU());
                    section.Notes.Add(Resources2.Strings.BBu());
                }
                else
                {
                    section.Notes.Add(Resources2.Strings.BBV());
                    section.Notes.Add(Resources2.Strings.BBv());
                }
                section.Items.Add(Resources2.Strings.BBW());
                section.Items.Add(Resources2.Strings.BBw());
                section.Items.Add(Resources2.Strings.BBX());
                section.Items.Add(Resources2.Strings.BBx());
                section.Advice.Add(Resources2.Strings.BBY());
                section.Advice.Add(Resources2.Strings.BBy());
                section.Advice.Add(Resources2.Strings.BBZ());
                section.Advice.Add(Resources2.Strings.BBz());
            }
            else if (profile.IsIntelCpu)
            {
                // Hybrid Intel CPUs change the label and add one extra note; status, items and
                // advice stay the same.
                bool hybrid = profile.IsIntelHybridCpu;
                section.Label = (hybrid ? Resources2.Strings.Bba() : Resources2.Strings.BbA());
                section.Status = Resources2.Strings.BbB();
                section.Notes.Add(Resources2.Strings.Bbb());
                section.Notes.Add(Resources2.Strings.BbC());
                if (hybrid)
                {
                    section.Notes.Add(Resources2.Strings.Bbc());
                }
                section.Items.Add(Resources2.Strings.BbD());
                section.Items.Add(Resources2.Strings.Bbd());
                section.Items.Add(Resources2.Strings.BbE());
                section.Items.Add(Resources2.Strings.Bbe());
                section.Advice.Add(Resources2.Strings.BbF());
                section.Advice.Add(Resources2.Strings.Bbf());
                section.Advice.Add(Resources2.Strings.BbG());
            }
            else
            {
                // CPUs from neither vendor get a section with no items.
                section.Label = Resources2.Strings.Bbg();
                section.Status = Resources2.Strings.BbH();
                section.Notes.Add(Resources2.Strings.Bbh());
                section.Advice.Add(Resources2.Strings.BbI());
            }
            return section;
        }

        private static global::Acceleration.ReportSection BuildMemorySection(SystemProfile profile, global::Acceleration.ReportSummary summary)
        {
            // When a summary has scanned at least one file, its State.IsPaused alone decides the
            // classification. Otherwise the higher of configured and rated speed must reach 4,400
            // MHz; for example, configured 3,600 and rated 4,800 counts as fast.
            bool fastMemory = (summary != null && summary.State.FilesScanned > 0) ? summary.State.IsPaused : (Math.Max(profile.RamConfiguredMhz, profile.RamRatedMhz) >= 4400);
            // A missing part number falls back to the same resource used for the subheading.
            string partNumber = string.IsNullOrEmpty(profile.RamPartNumber) ? Resources2.Strings.Bbi() : profile.RamPartNumber;
            string description = string.IsNullOrEmpty(profile.RamDescription) ? Resources2.Strings.DefaultText() : (Resources2.Strings.go() + profile.RamDescription);
            global::Acceleration.ReportSection section = new global::Acceleration.ReportSection
            {
                Heading = Resources2.Strings.BbJ(),
                Subheading = Resources2.Strings.Bbi(),
                Value = (fastMemory ? Resources2.Strings.aYI() : Resources2.Strings.aYh()) + Resources2.Strings.aF() + profile.RamGB + Resources2.Strings.BAL() + profile.RamConfiguredMhz + Resources2.Strings.Bbj() + partNumber + description + Resources2.Strings.aY()
            };
            // The fast branch adds four items and the slow branch three. Both then receive the
            // same four advice lines below.
            if (fastMemory)
            {
                // Label and status switch on AMD versus everything else, not on Intel
                // specifically.
                section.Label = (profile.IsAmdCpu ? Resources2.Strings.Bbk() : Resources2.Strings.BbK());
                section.Status = (profile.IsAmdCpu ? Resources2.Strings.Bbl() : Resources2.Strings.BbL());
                if (profile.IsAmdCpu)
                {
                    section.Notes.Add(Resources2.Strings.BbM());
                    section.Notes.Add(Resources2.Strings.Bbm());
                }
                else
                {
                    section.Notes.Add(Resources2.Strings.BbN());
                }
                section.Notes.Add(Resources2.Strings.Bbn());
                section.Notes.Add(Resources2.Strings.BbO());
                section.Notes.Add(Resources2.Strings.Bbo());
                section.Items.Add(Resources2.Strings.BbP());
                section.Items.Add(Resources2.Strings.Bbp());
                section.Items.Add(Resources2.Strings.BbQ());
                section.Items.Add(Resources2.Strings.Bbq());
            }
            else
            {
                section.Label = (profile.IsAmdCpu ? Resources2.Strings.Bbr() : Resources2.Strings.BbR());
                section.Status = Resources2.Strings.BbS();
                if (profile.IsAmdCpu)
                {
                    section.Notes.Add(Resources2.Strings.Bbs());
                }
                else
                {
                    section.Notes.Add(Resources2.Strings.BbT());
                }
                section.Notes.Add(Resources2.Strings.Bbt());
                section.Notes.Add(Resources2.Strings.BbU());
                section.Notes.Add(Resources2.Strings.Bbu());
                section.Items.Add(Resources2.Strings.BbV());
                section.Items.Add(Resources2.Strings.Bbv());
                section.Items.Add(Resources2.Strings.BbW());
            }
            // Added after either branch, so the advice is identical whatever the memory
            // classification.
            section.Advice.Add(Resources2.Strings.Bbw());
            section.Advice.Add(Resources2.Strings.BbX());
            section.Advice.Add(Resources2.Strings.Bbx());
            section.Advice.Add(Resources2.Strings.BbY());
            return section;
        }
    }
}
