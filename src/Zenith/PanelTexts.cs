using System.Collections.Generic;
using System.Globalization;
using Resources2;

namespace Zenith
{
    /// <summary>Texts and colours of the app uninstaller, GPU, 3D benchmark and updates panels (MainWindow.UninstallerDriversAndBench.cs) by
    /// key; the markers and tags they compare with are the ones the rest of Zenith writes. Get formats {0}… with the arguments.</summary>
    public static class PanelTexts
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            // App uninstaller
            { "activation_gate_app", "Deep uninstall of apps" },
            { "applist_scanning", "Scanning the installed apps …" },
            { "applist_none_checked", "Tick the apps to uninstall first." },
            { "applist_confirm_more", "… and {0} more" },
            { "applist_confirm_reclaim", " and free about " },
            { "applist_confirm_names_delim", "\n• " },
            { "applist_bench_confirm_body", "Uninstall {0} apps{1}?\n\n• {2}\n\nZenith runs each app's own uninstaller, then removes what the {3} apps leave behind in files and the registry." },
            { "bench_start_title", "Deep uninstall" },
            { "applist_preparing_header", "Preparing to uninstall {0} apps …" },

            // GPU
            { "gpu_driver_dated", " · driver of {0}" },
            { "gpu_driver_line", "{0} · {1}" },
            { "gpu_installed_suffix", " installed" },
            { "gpu_not_installed", " not installed" },
            { "gpu_open_app", "Open {0}" },
            { "gpu_btn_update", "Update the driver ({0})" },
            { "gpu_btn_install", "Install {0}" },
            { "gpu_sync_reset", "Re-apply the saved GPU tuning" },
            { "gpu_sync_apply", "Apply the GPU tuning" },
            { "gpu_oc_bench_flag", Strings.EF() },
            { "gpu_oc_game_flag", Strings.Ef() },
            { "gpu_oc_status_armed", "TUNING ACTIVE" },
            { "gpu_oc_status_idle", "STOCK" },
            { "gpu_sync_apply_body", "Zenith will set a tuned clock, voltage and power limit on the AMD graphics card through its driver. You can reset it to stock at any time. Continue?" },
            { "gpu_sync_confirm_title", "GPU tuning" },
            { "gpu_sync_cs_apply", "Applying the GPU tuning …" },
            { "gpu_download_confirm_body", "Download and install the latest driver for {0}? The screen may go black for a moment during the install." },
            { "gpu_download_confirm_title", "GPU driver" },
            { "gpu_download_progress", "Downloading the GPU driver …" },
            { "gpu_app_opened", "{0} opened" },
            { "gpu_app_open_fail", "The vendor app could not be opened: {0}" },

            // 3D benchmark
            { "bench_hero_card_title", "3D stress benchmark" },
            { "bench_min_short", " MIN" },
            { "bench_start_btn_prefix", "Start the " },
            { "bench_start_btn_suffix", "-minute benchmark" },
            { "common_3d", "-minute 3D benchmark" },
            { "bench_warn", "The PC runs at full load for {0} minutes: keep a laptop plugged in and leave the PC alone until the end." },
            { "bench_start_body", "The 3D benchmark runs for {0} minute{1} at full load on the GPU and the CPU. Close games and heavy apps first. Start the {2}-minute run?" },
            { "bench_starting3d", "3D benchmark started: {0} minutes" },

            // Updates: the tags are the names DriverUpdateManager gives its entries
            { "update_tag_update", Strings.ea() },
            { "update_tag_wsa", Strings.eB() },
            { "update_tag_chocolatey", Strings.zT() },
            { "update_tag_error", Strings.eA() },
            { "update_tag_pending", "Not installed" },
            { "updater_nothing_title", "No scan yet" },
            { "updater_nothing_body", "Scan for driver and Windows updates, and for the apps the package manager can update." },
            { "updater_nothing_short", "Nothing to update" },
            { "updater_nothing_error_fallback", "The scan found no driver, Windows or app update." },
            { "updater_pill_available_suffix", " updates available" },
            { "updater_pill_all_current", "Up to date" },
            { "updater_strip_text_format", "{0} driver updates · {1} Windows updates · {2} app updates{3}" },
            { "updater_strip_last_run_prefix", " · " },
            { "updater_install_found_format", "Install {0} updates" },
            { "updater_progress_running", "Scanning for updates …" },
            { "updater_no_selection_install", "Tick the updates to install first." },
            { "updater_install_header", "Installing {0} updates …" },

            // Colours of those panels
            { "clr_accent", Strings.Cb() },
            { "clr_idle", Strings.cF() },
            { "clr_card_bg", Strings.bX() },
            { "clr_card_border", Strings.bx() },
            { "clr_error_border", Strings.Gn() },
            { "clr_text", "#E8F0EA" },
            { "clr_text_dim", Strings.bu() },
            { "clr_text_sub", Strings.cy() },
            { "clr_tag_text", Strings.bk() },
            { "clr_tag_bg", Strings.cW() },
            { "clr_strong_bg", Strings.Cz() },
            { "clr_current_text", Strings.Cb() },
            { "clr_current_bg", Strings.Cy() },
            { "clr_status_text", Strings.cy() }
        };

        public static string Get(string key, params object[] args)
        {
            string text;
            if (!Texts.TryGetValue(key, out text))
                return key;
            return args == null || args.Length == 0 ? text : string.Format(CultureInfo.CurrentCulture, text, args);
        }
    }
}
