using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace App.Data
{
    /// <summary>The last benchmark or session with frame data, kept as the baseline the next one is compared with:
    /// Name = the game, Distance = average FPS, ElevationGain = 1 % low FPS, Effort = peak GPU hotspot temperature (°C).</summary>
    public class ActivitySummary
    {
        public string Name;

        public double Distance;

        public double ElevationGain;

        public int Effort;

        private static string FilePath
        {
            get { return StorageLocation.ResolvePath("bench_baseline.txt"); }
        }

        /// <summary>The saved baseline, or null when there is none.</summary>
        public static ActivitySummary Load()
        {
            try
            {
                if (!File.Exists(FilePath)) return null;
                string[] parts = File.ReadAllText(FilePath, Encoding.UTF8).Trim().Split('\t');
                if (parts.Length < 4) return null;
                return new ActivitySummary
                {
                    Name = parts[0],
                    Distance = double.Parse(parts[1], CultureInfo.InvariantCulture),
                    ElevationGain = double.Parse(parts[2], CultureInfo.InvariantCulture),
                    Effort = int.Parse(parts[3], CultureInfo.InvariantCulture)
                };
            }
            catch
            {
                return null;
            }
        }

        public static ActivitySummary FromActivity(SessionReport report)
        {
            return new ActivitySummary { Name = report.Label ?? "", Distance = report.AverageFps, ElevationGain = report.OnePercentLowFps, Effort = report.MaxGpuHotspot };
        }

        /// <summary>Makes a run with frame data the new baseline.</summary>
        public static void Save(SessionReport report)
        {
            if (report == null || !report.HasFps) return;
            ActivitySummary summary = FromActivity(report);
            try
            {
                string line = string.Join("\t", summary.Name.Replace('\t', ' '), summary.Distance.ToString("0.###", CultureInfo.InvariantCulture),
                    summary.ElevationGain.ToString("0.###", CultureInfo.InvariantCulture), summary.Effort.ToString(CultureInfo.InvariantCulture));
                File.WriteAllText(FilePath, line, new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                Logger.Write("Could not save the benchmark baseline: " + ex.Message);
            }
        }
    }
}
