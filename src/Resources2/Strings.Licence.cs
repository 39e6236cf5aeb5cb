namespace Resources2
{
    // Values of the licence, update and broadcast code (issue 11).
    public static partial class Strings
    {
        // Licence window and licence panel (Zenith/MainWindow.AgentAndTweaksBehaviorUI.cs, MainWindow.xaml.cs)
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

        // Revocation by the licence server (SDL-Https/PC.Control.SDL/MainWindow.xaml.cs)
        public static string BGq() { return "Licence revoked: restoring the settings Zenith Pro changed..."; }
        public static string f() { return "The licence server no longer accepts this licence key."; }
        public static string i() { return "\n\nZenith restored "; } // + number of settings restored
        public static string J() { return " settings to their state before Pro and will now close."; }
        public static string j() { return "Zenith Pro licence revoked"; }

        // Server broadcast banner (My-Own-Tweaker/Zenith/Zenith/MainWindow.cs)
        public static string ht() { return "broadcast.dismissed"; } // id of the broadcast the user closed
        public static string hU() { return "https://"; } // only such links get an Open button
        public static string hu() { return "Opened in your browser."; }
    }
}
