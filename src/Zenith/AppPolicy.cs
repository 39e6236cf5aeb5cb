using App.Data;

namespace Zenith
{
    /// <summary>Which tweaks a panel or a batch of the window takes.</summary>
    public static class AppPolicy
    {
        /// <summary>A network tweak that fits this PC: what the network test recommends and its batch applies.</summary>
        public static bool IsNetTweak(ComponentStatus tweak)
        {
            return tweak.Location == Resources2.Strings.NetworkCategory() && tweak.IsDetected && tweak.IsVisible;
        }
    }
}
