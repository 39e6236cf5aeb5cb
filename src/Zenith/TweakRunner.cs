using System;
using Acceleration;
using App.Data;

namespace Zenith
{
    // Runs one tweak from its row: an action tweak is run, a toggle is applied when off and reverted when on.
    public static class TweakRunner
    {
        public static TweakRunResult Run(ComponentStatus tweak)
        {
            try
            {
                bool wasReady = tweak.IsReady;
                if (tweak.IsAction || !wasReady)
                    tweak.onInstall();
                else
                    tweak.onRemove();
                tweak.Refresh();
                bool done = tweak.IsAction || tweak.IsReady != wasReady;
                if (done && tweak.IsReady && !wasReady && tweak.NeedsRestart)
                    SettingsStore.MarkPendingReboot(new[] { tweak.Name });
                Logger.Write((done ? (tweak.IsAction ? "Ran: " : tweak.IsReady ? "Applied: " : "Reverted: ") : "No effect: ") + tweak.Description);
                return new TweakRunResult
                {
                    Success = done,
                    Message = tweak.Description + (!done ? " did not take effect" : tweak.NeedsRestart && !tweak.IsAction ? " (restart Windows to finish)" : "")
                };
            }
            catch (Exception ex)
            {
                Logger.Write("Tweak failed: " + tweak.Description + ": " + ex.Message);
                return new TweakRunResult { Success = false, Message = tweak.Description + ": " + ex.Message };
            }
        }
    }
}
