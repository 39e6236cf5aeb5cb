using System;
using System.Collections.Generic;
using App.Data;

namespace Zenith
{
    public static partial class LicenseManager
    {
        /// <summary>
        /// The one licence-server call: the key and this PC's machine id, with the telemetry the caller gives (the light
        /// heartbeat sends none). Responded stays false when no server answered: then Valid stays true and nothing is revoked.
        /// </summary>
        public static LicenseCheckResult RequestLicense(string key, CloudPayloadBuilder system, ActivationFilter live, ActivitySummary benchmark, HistoryEntry session, List<HistoryEntry> history, bool light)
        {
            var result = new LicenseCheckResult();
            var body = new Dictionary<string, object> { { "key", key ?? "" }, { "machine", ComputeMachineId() }, { "version", AppVersion }, { "light", light } };
            if (!light)
            {
                body["system"] = system;
                body["live"] = live;
                body["benchmark"] = benchmark;
                body["session"] = session;
                body["history"] = history;
            }
            try
            {
                Dictionary<string, object> answer = Exchange("POST", "license", body, 15000);
                if (answer == null) return result;
                object valid;
                result.Responded = true;
                result.Valid = !(answer.TryGetValue("valid", out valid) && false.Equals(valid));
                result.Message = Text(answer, "message");
                if (Text(answer, "plan").Length > 0) result.PlanName = Text(answer, "plan");
                object broadcast;
                var fields = answer.TryGetValue("broadcast", out broadcast) ? broadcast as Dictionary<string, object> : null;
                result.Reference = Text(fields, "id");
                result.Note = Text(fields, "text");
                result.Detail = Text(fields, "url");
                SaveBroadcast(result.Reference, result.Note, result.Detail);
            }
            catch { }
            return result;
        }
    }
}
