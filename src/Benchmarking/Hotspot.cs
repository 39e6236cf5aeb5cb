namespace Benchmarking
{
    public class Hotspot
    {
        public string ProcessName = Resources2.Strings.DefaultText();

        public string ProcessPath = Resources2.Strings.DefaultText();

        public double ElapsedMs;

        public double Share;

        public int Count;
    }
}
