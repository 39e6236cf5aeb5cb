namespace Zenith
{
    /// <summary>How an action of the activity history ended.</summary>
    public enum ActivityStatus
    {
        Success,
        Failed
    }
}
