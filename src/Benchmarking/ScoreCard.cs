/*
 * Frame-rate result record: IsValid rejects runs with too few frames or a zero average, and Mode
 * and GameName start from resource defaults.
 */
using System;

namespace Benchmarking
{
    public class ScoreCard
    {
        public DateTime Recorded;

        public int Seconds;

        public int FrameCount;

        public double AverageFps;

        public double OnePercentLowFps;

        public double PointOnePercentLowFps;

        public double AverageFrameMs;

        public double MaxFrameMs;

        public int StutterCount;

        /// <summary>
        /// Both conditions must hold. For example, 19 frames is invalid even at 144 FPS average.
        /// </summary>
        public bool IsValid { get { return FrameCount >= 20 && AverageFps > 0; } }

        public string Mode = Resources2.Strings.iW();

        public string GameName = Resources2.Strings.DefaultText();
    }
}
