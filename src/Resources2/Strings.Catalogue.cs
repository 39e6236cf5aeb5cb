namespace Resources2
{
    // Names of the tweaks of the catalogue (App.Data.BenchmarkStore) that other files look tweaks up by: the session
    // advice (SessionMonitor.BuildAdvice) and the window. A name is the tweak's key, never shown; its title is its Description.
    public static partial class Strings
    {
        // GPU
        public static string RT() { return "mpo_off"; }
        public static string RX() { return "games_on_dedicated_gpu"; }
        public static string rA() { return "gpu_hardware_scheduling"; }
        public static string rC() { return "windowed_game_optimizations"; }
        public static string rF() { return "amd_ulps_off"; }
        // CPU
        public static string SC() { return "timer_resolution"; }
        public static string Sa() { return "power_plan_performance"; }
        public static string sn() { return "core_parking_off"; }
        public static string sQ() { return "cpu_idle_off"; }
        public static string sV() { return "amd_vcache_prefer_cache"; }
        public static string TL() { return "power_throttling_off"; }
        public static string TO() { return "dynamic_tick_off"; }
        public static string TR() { return "foreground_priority"; }
        public static string TU() { return "mmcss_games"; }
        // Network
        public static string sS() { return "network_throttling_off"; }
        public static string tg() { return "nic_power_saving_off"; }
        public static string tI() { return "nic_interrupt_moderation_off"; }
        // RAM/SSD
        public static string sz() { return "search_indexing_off"; }
        public static string Tw() { return "paging_executive_off"; }
        // Windows
        public static string Td() { return "game_dvr_off"; }
        public static string Tj() { return "game_mode_on"; }
        public static string tF() { return "background_apps_off"; }
        public static string tj() { return "animations_off"; }
        // Input/Audio
        public static string Tp() { return "mouse_acceleration_off"; }
        public static string TZ() { return "input_queue_size"; }
        public static string ta() { return "usb_selective_suspend_off"; }
        public static string tC() { return "audio_mmcss"; }
    }
}
