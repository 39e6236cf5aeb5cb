using System;

namespace Zenith
{
    /// <summary>One action of the activity history: what was done, how it ended, and when.</summary>
    public class ActivityEntry
    {
        public DateTime Time = DateTime.Now;
        public string Title;
        public ActivityStatus Status;
        public string Detail;

        public ActivityEntry(string title, ActivityStatus status, string detail)
        {
            Title = title;
            Status = status;
            Detail = detail;
        }
    }
}
