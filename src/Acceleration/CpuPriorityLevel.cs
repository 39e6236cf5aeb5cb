namespace Acceleration
{
    /// <summary>Windows' PerfOptions CpuPriorityClass numbers; NoInfluence means no rule.</summary>
    public enum CpuPriorityLevel
    {
        NoInfluence = 0,
        Low = 1,
        Normal = 2,
        High = 3,
        BelowNormal = 5,
        AboveNormal = 6
    }
}
