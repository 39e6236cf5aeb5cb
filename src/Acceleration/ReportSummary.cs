/*
 * Holds the data for a scan report as plain public-field classes, with ReportSummary owning one
 * options, state, batch, notice and rule object plus lists of measurements, artifacts and
 * findings. The only computed members are ReportSummary's two severity counts, which are worked
 * out from Findings each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Acceleration
{
    /// <summary>A single report line-item.</summary>
    public class Finding
    {
        /// <summary>
        /// Each of these string fields is set from its own call to Resources2.Strings.DefaultText()
        /// every time a Finding is constructed.
        /// </summary>
        public string  Title          = Resources2.Strings.DefaultText();
        public string  Description    = Resources2.Strings.DefaultText();
        public string  CurrentValue   = Resources2.Strings.DefaultText();
        /// <summary>
        /// Severity starts from Resources2.Strings.acZ() instead, so whether a new finding counts
        /// toward CriticalCount or WarnCount depends on how that value compares with BJ() and Ix().
        /// </summary>
        public string  Severity       = Resources2.Strings.acZ();
        public string  Location       = Resources2.Strings.DefaultText();
        public string  Recommendation = Resources2.Strings.DefaultText();
        public string  FixCommand     = Resources2.Strings.DefaultText();
    }

    public class ScanOptions
    {
        /// <summary>
        /// Numeric and bool fields have no initializer, so they start at 0 and false, and nothing
        /// here checks their ranges.
        /// </summary>
        public bool   Enabled;
        public int    TimeoutSeconds;
        public int    MaxDepth;
        public int    RetryCount;
        public int    BatchSize;
        public bool   Verbose;
        public bool   Recursive;
        public string Profile    = Resources2.Strings.DefaultText();
        public string OutputPath = Resources2.Strings.DefaultText();
    }

    public class ScanState
    {
        public int          FilesScanned;
        public int          FilesTotal;
        public bool         IsPaused;
        public bool         IsCancelled;
        public bool         HasErrors;
        public int          ErrorCount;
        public int          Progress;
        /// <summary>
        /// Log is created with each state, so callers can add entries without first checking for
        /// null.
        /// </summary>
        public List<string> Log         = new List<string>();
        public string       CurrentFile = Resources2.Strings.DefaultText();
    }

    public class Measurement
    {
        public int    WidthPixels;
        public int    HeightPixels;
        public long   ByteSize;
        public long   ByteLimit;
        public double Score;
        public double Weight;
        public bool   IsVisible;
        public bool   IsLocked;
        public bool   IsHidden;
        public string Name   = Resources2.Strings.DefaultText();
        public string Label  = Resources2.Strings.DefaultText();
        public string Source = Resources2.Strings.DefaultText();
        public string Notes  = Resources2.Strings.DefaultText();
        /// <summary>
        /// Scale is the only number in the file with a non-zero starting value, 100; the other
        /// numbers start at 0.
        /// </summary>
        public double Scale  = 100d;
    }

    public class Batch
    {
        public int          Index;
        public int          Size;
        public int          Offset;
        public int          Total;
        public bool         IsComplete;
        public bool         IsQueued;
        public List<string> Items = new List<string>();
        public string       Owner = Resources2.Strings.DefaultText();
    }

    public class Artifact
    {
        /// <summary>
        /// CreatedAt is nullable, so it stays null until a time is assigned.
        /// </summary>
        public DateTime? CreatedAt;
        public int       Version;
        public bool      IsPublished;
        public bool      IsArchived;
        public string    FileName = Resources2.Strings.DefaultText();
        public string    MimeType = Resources2.Strings.DefaultText();
        public string    Checksum = Resources2.Strings.DefaultText();
    }

    public class Notice
    {
        public bool         IsDismissed;
        public string       Heading = Resources2.Strings.DefaultText();
        public string       Message = Resources2.Strings.DefaultText();
        public List<string> Details = new List<string>();
        public string       Link    = Resources2.Strings.DefaultText();
    }

    public class Rule
    {
        public bool         IsEnabled;
        public bool         IsStrict;
        public bool         IsDeprecated;
        public int          Priority;
        public int          MaxViolations;
        public List<string> Exceptions = new List<string>();
        public string       Pattern    = Resources2.Strings.DefaultText();
    }
}

namespace Acceleration
{
    /// <summary>Aggregated report data.</summary>
    public class ReportSummary
    {
        /// <summary>
        /// GeneratedAt has no initializer, so it holds DateTime.MinValue until it is set.
        /// </summary>
        public DateTime GeneratedAt;

        /// <summary>
        /// Neither count is stored; every read scans Findings again with case-sensitive ordinal
        /// string equality. For example, severities matching BJ(), BJ() and Ix() give CriticalCount
        /// 2 and WarnCount 1, and a finding that matches neither is left out of both.
        /// </summary>
        public int CriticalCount => Findings.Count(e => e.Severity == Resources2.Strings.BJ());
        public int WarnCount     => Findings.Count(e => e.Severity == Resources2.Strings.Ix());

        /// <summary>
        /// Every summary builds its own sub-objects and lists, so separate summaries never share
        /// them unless a caller reassigns these public fields.
        /// </summary>
        public ScanOptions       Options   = new ScanOptions();
        public ScanState         State     = new ScanState();
        public List<Measurement> Metrics   = new List<Measurement>();
        public Batch             Batch     = new Batch();
        public List<Artifact>    Artifacts = new List<Artifact>();
        public Notice            Notice    = new Notice();
        public Rule              Rule      = new Rule();
        public List<Finding>     Findings  = new List<Finding>();
    }
}
