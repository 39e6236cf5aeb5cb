using System.Collections.Generic;

namespace Acceleration
{
    public class ServiceEntry
    {
        public string Name;
        public string Path;
        public string Hint;
        public string Category;
        public string Command;
        public object Payload;
        public double Delay;
        public bool Enabled = true;
    }

    public class ScanResult
    {
        public int Found;
        public int Checked;
        public int Failed;
        public int Skipped;
        public List<ServiceEntry> Entries = new List<ServiceEntry>();
        public string Message = Resources2.Strings.DefaultText();
        public bool IsComplete;
    }

    public class Bounds
    {
        public int Minimum;
        public int Maximum;
        public bool IsActive;
    }
}
