namespace Acceleration
{
    /// <summary>One app whose hardware acceleration AccelerationSwitcher can switch off and back on.</summary>
    public class AccelerationTarget
    {
        public string Key;
        public string DisplayName;
        public string Group;            // the group the app is listed under
        public string ProcessName;      // the process name of the app
        public string Notes;
        public bool IsEnabled;
        public bool IsAccelerationOff;  // acceleration is already off
        public bool IsRunning;          // the app is running now
    }
}
