using System;
using System.Collections.Generic;

namespace Acceleration
{
    public class TuningSnapshot
    {
        public DateTime Timestamp;
        public bool Enabled;
        public double MinimumValue;
        public double MaximumValue;
        public double AverageValue;
        public double LowerBound;
        public double UpperBound;
        public double Weight;
        public double Ratio;
        public double Offset;
        public double Scale;
        public double Tolerance;
        public string ProfileName = Resources2.Strings.gu();
        public string Title = Resources2.Strings.aNY();
        public string Description = Resources2.Strings.DefaultText();
        public string Category = Resources2.Strings.aNy();
        public string Author = Resources2.Strings.Dp();
        public string Source = Resources2.Strings.DQ();
        public string Notes = Resources2.Strings.DefaultText();
        public string Comment = Resources2.Strings.DefaultText();
        public List<string> Tags = new List<string>();
        public List<string> Items = new List<string>();
        public string Footer = Resources2.Strings.DefaultText();
    }
}
