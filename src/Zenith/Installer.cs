using System;
using System.Collections.Generic;
using App.Data;

namespace Zenith
{
    /// <summary>Registers this installation: Zenith starts with Windows, and the server is told which version and edition run here.</summary>
    public static class Installer
    {
        public static void ReportInstallation(string source)
        {
            try
            {
                BoostController.SetAutostart(true);
            }
            catch (Exception ex)
            {
                Logger.Write("Zenith could not be set to start with Windows: " + ex.Message);
            }
            try
            {
                Badge license = LicenseManager.ActiveLicense;
                LicenseManager.Exchange("POST", "install", new Dictionary<string, object>
                {
                    { "machine", LicenseManager.ComputeMachineId() }, { "version", LicenseManager.AppVersion },
                    { "edition", license != null && license.IsPinned ? license.BadgeText : new LicenseCheckResult().PlanName },
                    { "source", source ?? "app" }, { "os", Environment.OSVersion.VersionString }
                }, 10000);
            }
            catch { }
        }
    }
}
