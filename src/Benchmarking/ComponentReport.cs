/*
 * Output of ReportBuilder.BuildReport: a one-line summary, the GPU, CPU and memory sections, and
 * their rendered text.
 */
using System.Collections.Generic;

namespace Benchmarking
{
    public class ComponentReport
    {
        public bool IsPortable;

        public string Summary = Resources2.Strings.DefaultText();

        public List<global::Acceleration.ReportSection> Sections = new List<global::Acceleration.ReportSection>();

        public string Text = Resources2.Strings.DefaultText();
    }
}
