namespace Zenith
{
    /// <summary>A licence as Zenith read it: IsPinned when its signature verified for this PC; otherwise Description says why not.</summary>
    public class Badge
    {
        /// <summary>The key verified and belongs to this PC.</summary>
        public bool IsPinned;

        /// <summary>The licence key as sent to the licence server (whitespace removed).</summary>
        public string Subtitle = "";

        /// <summary>The edition the key unlocks, e.g. "PRO".</summary>
        public string BadgeText = "";

        /// <summary>The holder's name written into the key.</summary>
        public string Hint = "";

        /// <summary>Why the key was refused.</summary>
        public string Description = "";
    }
}
