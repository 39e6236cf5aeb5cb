using System;
using System.Collections.Generic;
using App.Data;

namespace Zenith
{
    public static partial class LicenseManager
    {
        /// <summary>
        /// Runs when the server revokes the licence, before Zenith closes: undoes the Pro changes (as Revert all does),
        /// removes the stored licence and returns how many settings were restored.
        /// </summary>
        public static int StartSession(string reason, List<ComponentStatus> tweaks, SystemProfile profile)
        {
            Logger.Write("Licence revoked by the server: " + (string.IsNullOrEmpty(reason) ? "no reason given" : reason));
            int restored = 0;
            try
            {
                if (tweaks != null) restored = BenchmarkStore.RevertAll(tweaks, profile);
            }
            catch (Exception ex)
            {
                Logger.Write("Restoring the Pro changes failed: " + ex.Message);
            }
            DeactivateLicense();
            return restored;
        }
    }
}
