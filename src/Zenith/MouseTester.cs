using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Benchmarking;

namespace Zenith
{
    /// <summary>Mouse polling-rate test: registers the window for raw mouse input, stamps every report (WM_INPUT) the
    /// window hands over, and from the gaps between reports while the mouse moves works out the rate and its steadiness.</summary>
    public class MouseTester
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct RawInputDevice
        {
            public ushort UsagePage;
            public ushort Usage;
            public uint Flags;
            public IntPtr Target;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RawInputHeader
        {
            public uint Type;
            public uint Size;
            public IntPtr Device;
            public IntPtr WParam;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterRawInputDevices(RawInputDevice[] devices, uint count, uint size);

        [DllImport("user32.dll")]
        private static extern uint GetRawInputData(IntPtr rawInput, uint command, out RawInputHeader data, ref uint size, uint headerSize);

        private const uint InputSink = 0x00000100;
        private const uint Remove = 0x00000001;
        private const uint HeaderCommand = 0x10000005;
        private const uint MouseType = 0;
        private const double PauseMs = 50;
        private static readonly int[] StandardRates = { 125, 250, 500, 1000, 2000, 4000, 8000 };

        private readonly List<long> stamps = new List<long>();

        public bool IsActive;

        public int PacketCount;

        public bool Start(IntPtr window)
        {
            stamps.Clear();
            PacketCount = 0;
            try
            {
                RawInputDevice[] mouse = { new RawInputDevice { UsagePage = 0x01, Usage = 0x02, Flags = InputSink, Target = window } };
                IsActive = RegisterRawInputDevices(mouse, 1, (uint)Marshal.SizeOf(typeof(RawInputDevice)));
            }
            catch
            {
                IsActive = false;
            }
            return IsActive;
        }

        /// <summary>Called with the lParam of each WM_INPUT message.</summary>
        public void HandleRawInput(IntPtr rawInput)
        {
            if (!IsActive) return;
            long now = Stopwatch.GetTimestamp();
            RawInputHeader header;
            uint size = (uint)Marshal.SizeOf(typeof(RawInputHeader));
            if (GetRawInputData(rawInput, HeaderCommand, out header, ref size, size) == uint.MaxValue || header.Type != MouseType) return;
            stamps.Add(now);
            PacketCount++;
        }

        /// <summary>Ends the test of the given length (s): RateHz = rate while moving (from the median gap), ReportsPerSecond =
        /// reports per second over the whole test, StandardRateHz = the standard rate it matches, MedianGapMs / P99GapMs /
        /// MaxGapMs = the median, 99th percentile and longest gap, SpreadPercent = the gaps' spread in % of their mean,
        /// ReportCount = reports. HasEnoughReports tells that there were enough reports for these figures.</summary>
        public MetricSample Finish(int seconds)
        {
            if (IsActive)
            {
                try
                {
                    RawInputDevice[] mouse = { new RawInputDevice { UsagePage = 0x01, Usage = 0x02, Flags = Remove, Target = IntPtr.Zero } };
                    RegisterRawInputDevices(mouse, 1, (uint)Marshal.SizeOf(typeof(RawInputDevice)));
                }
                catch { }
            }
            IsActive = false;
            List<double> gaps = new List<double>();
            for (int index = 1; index < stamps.Count; index++)
            {
                double ms = (stamps[index] - stamps[index - 1]) * 1000.0 / Stopwatch.Frequency;
                if (ms > 0 && ms < PauseMs) gaps.Add(ms);
            }
            MetricSample result = new MetricSample { ReportCount = PacketCount, GapCount = gaps.Count };
            if (gaps.Count < 100)
            {
                result.Label = "Too few mouse reports (" + PacketCount + "): keep moving the mouse in circles for the whole test.";
                return result;
            }
            gaps.Sort();
            double mean = gaps.Average();
            result.HasEnoughReports = true;
            result.MedianGapMs = gaps[gaps.Count / 2];
            result.P99GapMs = gaps[Math.Min(gaps.Count - 1, (int)Math.Ceiling(gaps.Count * 0.99) - 1)];
            result.MaxGapMs = gaps[gaps.Count - 1];
            result.RateHz = 1000.0 / result.MedianGapMs;
            result.ReportsPerSecond = PacketCount / (double)Math.Max(1, seconds);
            result.StandardRateHz = StandardRates.OrderBy(rate => Math.Abs(rate - result.RateHz)).First();
            result.SpreadPercent = 100.0 * Math.Sqrt(gaps.Sum(ms => (ms - mean) * (ms - mean)) / gaps.Count) / mean;
            result.Label = result.SpreadPercent < 5
                ? "Mouse polls steadily at about " + result.StandardRateHz + " Hz."
                : "Mouse polls at about " + result.StandardRateHz + " Hz but unevenly (spread " + result.SpreadPercent.ToString("0") + " %): try another USB port (on the board, not a hub) and close the mouse software's extras.";
            return result;
        }
    }
}
