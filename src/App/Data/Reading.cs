namespace App.Data
{
    // A summarized measurement with its range, average and sample count.
    public class Reading
    {
        public double Minimum;
        public MemoryInfo Source;
        public double Maximum;
        public double Average;
        public string Label;
        public bool IsValid;
        public int Count;
    }
}
