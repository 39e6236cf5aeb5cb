/*
 * Plain data holder for one report block; the text fields start at
 * Resources2.Strings.DefaultText() and the three lists start empty, so builders can add entries
 * without null checks.
 */
using System.Collections.Generic;

namespace Acceleration
{
    public class ReportSection
    {
        public string Heading = Resources2.Strings.DefaultText();

        public string Subheading = Resources2.Strings.DefaultText();

        public string Label = Resources2.Strings.DefaultText();

        public string Value = Resources2.Strings.DefaultText();

        public string Status = Resources2.Strings.DefaultText();

        public List<string> Notes = new List<string>();

        public List<string> Items = new List<string>();

        public List<string> Advice = new List<string>();
    }
}
