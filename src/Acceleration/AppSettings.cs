namespace Acceleration
{
    // What Zenith keeps between runs (settings.ini through SettingsStore). The field names are the keys written there and in
    // exported configurations, so several don't say what the field holds; what each holds is said next to it.
    public class AppSettings
    {
        public bool ShowNotifications;      // boost: limit background apps while a game runs
        public bool AllowPrerelease;        // boost: pin the game to its best cores
        public bool Verbose;                // boost: close launchers while a game runs
        public bool RunAtStartup;           // manual boost was on: switched on again at start
        public bool Enabled;                // start Zenith with Windows (tray menu); set once optimisations are applied
        public string TargetFolder = "";    // GUID of the power plan that was active when the tweaks were applied
        public string ExcludedFiles = "";   // names of applied tweaks waiting for a reboot, comma-separated
        public long LastRunTicks;           // UTC ticks of the apply that made them wait
        public bool SkipCheck;              // a benchmark report was loaded at least once
        public string Language = "";        // the mode chosen last: "gaming" or "quiet"
        public bool ApplyVrrCapInConfigs;   // write the VRR frame cap into game config files
        public int LogLevel;                // corner of the in-game HUD: 0 top left, 1 top right, 2 bottom left
    }
}
