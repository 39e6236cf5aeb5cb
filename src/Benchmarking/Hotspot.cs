/*
 * One driver entry from DriverLatencyTracer.TopDrivers; BuildSummary reads the first entry.
 */
namespace Benchmarking
{
    public class Hotspot
    {
        public string DriverName = Resources2.Strings.DefaultText();

        public string DriverPath = Resources2.Strings.DefaultText();

        public double LongestUs;

        public double Share;

        public int Count;
    }
}
