using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using App.Data;

namespace Zenith
{
    public static partial class LicenseManager
    {
        /// <summary>The live report: kept in live-report.json in the data folder and sent to the server's report queue.</summary>
        public static void QueueReport(string id, CloudPayloadBuilder system, ActivationFilter live)
        {
            var report = new Dictionary<string, object>
            {
                { "id", id ?? "" }, { "machine", ComputeMachineId() }, { "version", AppVersion },
                { "time", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) }, { "system", system }, { "live", live }
            };
            try
            {
                File.WriteAllText(StorageLocation.ResolvePath("live-report.json"), Json.Serialize(report));
            }
            catch { }
            try
            {
                Exchange("POST", "report", report, 10000);
            }
            catch { }
        }
    }
}
