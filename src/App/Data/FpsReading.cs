namespace App.Data
{
    /// <summary>The tracked game's frame rate right now (last second), with the 1 % low of the last seconds and the
    /// average since the capture started. default(FpsReading) means no frames.</summary>
    public struct FpsReading
    {
        public bool HasData;

        public double Fps;

        public double AverageFps;

        public double OnePercentLow;

        public double FrameTimeMs;
    }
}
