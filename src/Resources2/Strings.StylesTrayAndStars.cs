namespace Resources2
{
    // The window: style keys in App.xaml, the tray icon and menu, the star field's settings.
    public static partial class Strings
    {
        public static string az() { return "BtnReset"; } // secondary button style (App.xaml)
        public static string aZ() { return "BtnPrimary"; } // call-to-action button style (App.xaml)
        public static string cm() { return "CheckBoxDark"; } // on/off toggle style (App.xaml)
        public static string R() { return "pack://application:,,,/Assets/zenith.ico"; }
        public static string r() { return "Zenith"; } // tray tooltip; the program's own process name
        public static string S() { return "Open Zenith"; }
        public static string t() { return "Move HUD to next corner"; }
        public static string U() { return "Free RAM now"; }
        public static string u() { return "Start with Windows"; }
        public static string V() { return "Exit"; }
        public static string N() { return "SpringGreen"; } // star colours: WPF colour names the star field draws with
        public static string Jq() { return "DeepSkyBlue"; }
        public static string JR() { return "MediumPurple"; }
        public static string Jr() { return "White"; }
        public static string JT() { return "Slow"; } // star speeds: Slow, Normal (n()), Fast
        public static string Jt() { return "Fast"; }
    }
}
