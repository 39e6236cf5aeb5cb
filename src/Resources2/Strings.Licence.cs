namespace Resources2
{
    // Values of the licence, update and broadcast code.
    public static partial class Strings
    {
        // Licence window and licence panel (Zenith/MainWindow.LicenceCloudAndPageActions.cs, MainWindow.LifecycleAndHome.cs)
        public static string gv() { return "This needs Zenith Pro: "; } // + the reason + Gj(), shown in the licence window
        public static string gX() { return "activate your licence key to unlock every Pro feature"; }
        public static string gW() { return "Licence activated: Zenith "; } // + edition + Gj()
        public static string gw() { return "Pro"; }
        public static string aT() { return "FREE"; } // edition badge without a licence
        public static string gx() { return "Licence: "; } // + key, or + hardware ID + gy()
        public static string gY() { return " · registered to "; }
        public static string gy() { return " (this PC's hardware ID; no key activated, Free Basic license)"; }
        public static string Ha() { return "Hardware ID copied to the clipboard: "; }
        public static string HB() { return "Deactivate the Zenith Pro licence on this PC?\n\nThe Pro features lock again until a key is activated. The tweaks already applied stay as they are."; }
        public static string Hb() { return "Deactivate licence"; }
        public static string HC() { return "Licence deactivated: Zenith runs as the Free Basic license."; }
    }
}
