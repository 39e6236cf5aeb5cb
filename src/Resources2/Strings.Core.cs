namespace Resources2
{
    // Values of the shared core files.
    public static partial class Strings
    {
        public static string DefaultText() { return ""; }
        public static string go() { return " "; }
        public static string cP() { return " ("; }
        public static string aY() { return ")"; }
        public static string Q() { return "1"; }
        public static string FN() { return "0"; }
        public static string n() { return "Normal"; }
        public static string CX() { return "High"; }
        public static string aKE() { return "RealTime"; }
        public static string aKe() { return "AboveNormal"; }
        public static string iW() { return "before"; }
        public static string aCB() { return "general"; }

        // NativeSystemInfo
        public static string mJ() { return "WindowMetrics"; }
        public static string mj() { return "Policy"; }
        public static string mK() { return "SeProfileSingleProcessPrivilege"; }
        public static string mk() { return "\""; }
        public static string mL() { return "\\\""; }
        public static string ml() { return "powershell.exe -NoProfile -NonInteractive -ExecutionPolicy Bypass -Command \""; }
        public static string mM() { return "\""; }
        public static string mm() { return "AMD|Radeon|ATI "; }
        public static string mN() { return "NVIDIA|GeForce|Quadro|RTX|GTX"; }
        public static string mn() { return "Intel"; }
        public static string mO() { return "Intel.*Arc|Arc\\s*A\\d{3}|Arc\\s*B\\d{3}"; }

        // ReportSummary severities
        public static string acZ() { return "ok"; }
        public static string BJ() { return "critical"; }
        public static string Ix() { return "warn"; }

        // ProcessSampler
        public static string aKg() { return "pid_(\\d+)_"; }
        public static string aIj() { return "Idle"; }
        public static string aIK() { return "System"; }
        public static string aIk() { return "Registry"; }
        public static string aIL() { return "Memory Compression"; }
        public static string aKH() { return "Secure System"; }
        public static string aKB() { return "GPU Engine"; }
        public static string aKb() { return "engtype_3D"; }
        public static string aKC() { return "engtype_Compute"; }
        public static string aKc() { return "engtype_VideoDecode"; }
        public static string aKD() { return "engtype_VideoEncode"; }
        public static string aKd() { return "Utilization Percentage"; }
        public static string pB() { return "explorer"; }
        public static string aKF() { return "^(obs64|obs32|blender|resolve|premiere|afterfx|handbrake|vlc|mpv)$"; }
        public static string aKf() { return "^(chrome|msedge|firefox|opera|brave|vivaldi)$"; }
        public static string aIo() { return "dwm"; }
        public static string aKG() { return "^(discord|spotify|steamwebhelper|epicgameslauncher|ms-teams|teams|slack)$"; }

        // SoundPlayer: the marker file that turns the UI sounds off
        public static string akF() { return "sound_off.flag"; }

        // TuningSnapshot (a network test result) defaults
        public static string gu() { return "Network"; }
        public static string aNY() { return "Network test"; }
        public static string aNy() { return "Not graded"; }
        public static string Dp() { return "Unknown adapter"; }
        public static string DQ() { return "1.1.1.1"; }

        // MMCss audio tweaks
        public static string aSk() { return "audio_tweaks_applied"; }
        public static string akT() { return "HKLM\\"; }
        public static string amm() { return "SYSTEM\\CurrentControlSet\\Control\\Class\\{4d36e972-e325-11ce-bfc1-08002be10318}"; }
        public static string amQ() { return "HKLM\\SYSTEM\\CurrentControlSet\\Control\\Class\\{4d36e972-e325-11ce-bfc1-08002be10318}\\"; }
        public static string amN() { return "\\Parameters"; }
        public static string aSM() { return "Audio tweaks applied: "; }
        public static string aSm() { return " audio adapter(s) pinned, "; }
        public static string aSN() { return " network adapter(s) tuned"; }
        public static string aSn() { return "reg|HKLM\\SYSTEM\\CurrentControlSet\\Control\\Class\\{4d36e96c-e325-11ce-bfc1-08002be10318}\\"; }
        public static string amp() { return "reg|HKLM\\SYSTEM\\CurrentControlSet\\Control\\Class\\{4d36e972-e325-11ce-bfc1-08002be10318}\\"; }

        // NetworkAdapter: the adapter's driver key and its advanced properties
        public static string Rq() { return "wi-?fi|wireless|wlan|802\\.11"; }
        public static string RR() { return "\\Ndi\\Params\\"; }
        public static string Rr() { return "default"; }
        public static string RS() { return "\\Enum"; }
        public static string Rs() { return "type"; }
    }
}
