using App.Data;

namespace Zenith
{
    /// <summary>Which tweaks a panel or a batch of the window takes.</summary>
    public static class AppPolicy
    {
        /// <summary>A network tweak that fits this PC: what the network test recommends and its batch applies.</summary>
        public static bool IsNetTweak(ComponentStatus tweak)
        {
            return tweak.Category == Resources2.Strings.NetworkCategory() && tweak.IsDetected && tweak.IsVisible;
        }

        /// <summary>A tweak of the "fewer processes and services" panel (Apps/Debloat tab): it stops background services or apps.</summary>
        public static bool IsBackgroundServicesTweak(string name)
        {
            return name == "telemetry_services_off" || name == Resources2.Strings.sz() || name == Resources2.Strings.tF() || name == Resources2.Strings.Td();
        }
    }
}
