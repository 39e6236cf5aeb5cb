using System;
using System.Collections.Generic;
using System.Linq;
using App.Data;

namespace Zenith
{
    /// <summary>Applies and reverts the tweaks of the catalogue (BenchmarkStore.BuildCatalog) by name, keeping what each change replaced
    /// so that a batch can be undone.</summary>
    public static class ZenithTweakCatalog
    {
        private const string RegistryPrefix = "reg|", TweakPrefix = "tweak|";
        private const string Applied = "applied", NotApplied = "not applied";
        private static readonly object Sync = new object();
        private static SystemProfile profile;
        private static List<ComponentStatus> catalog;

        /// <summary>The catalogue for this PC with each tweak's state read; Control acts on the last one built.</summary>
        public static List<ComponentStatus> BuildDefaultCatalog()
        {
            lock (Sync)
            {
                profile = profile ?? SystemProfile.Collect();
                List<ComponentStatus> tweaks = BenchmarkStore.BuildCatalog(profile);
                foreach (ComponentStatus tweak in tweaks)
                    tweak.Refresh();
                return catalog = tweaks;
            }
        }

        public static TweakControlResult Control(string key, TweakAction action)
        {
            var result = new TweakControlResult();
            ComponentStatus tweak;
            lock (Sync)
                tweak = (catalog ?? BuildDefaultCatalog()).FirstOrDefault(t => t.Name == key);
            if (tweak == null)
                return result;
            tweak.Refresh();
            bool apply = action == TweakAction.Apply;
            if (!tweak.IsDetected || tweak.IsAction || (apply ? tweak.onInstall : tweak.onRemove) == null)
                return result;
            if (tweak.IsReady == apply)
            {
                result.Success = true;
                return result;
            }

            // The row's own runner applies or reverts it (and notes the tweaks that wait for a restart).
            var before = new HashSet<string>(KeyValueStore.FindKeys(""), StringComparer.OrdinalIgnoreCase);
            TweakRunResult outcome = TweakRunner.Run(tweak);
            List<string> added = KeyValueStore.FindKeys("").Where(k => !before.Contains(k)).ToList();
            foreach (string backup in added.Where(k => k.StartsWith(RegistryPrefix, StringComparison.OrdinalIgnoreCase)))
                result.UndoSnapshot.Add(new UnifiedChangeSnapshot { Key = backup, OriginalStateDescription = KeyValueStore.Get(backup) });
            // What the registry backups don't cover (a revert, a setting kept elsewhere, a change with no backup) is
            // undone by the opposite action.
            if (!apply || result.UndoSnapshot.Count == 0 || added.Count > result.UndoSnapshot.Count)
                result.UndoSnapshot.Add(new UnifiedChangeSnapshot { Key = TweakPrefix + tweak.Name, OriginalStateDescription = apply ? NotApplied : Applied });
            result.RealizedSnapshot.Add(new UnifiedChangeSnapshot { Key = TweakPrefix + tweak.Name, OriginalStateDescription = apply ? NotApplied : Applied });
            result.Success = outcome.Success && tweak.IsReady == apply;
            return result;
        }

        /// <summary>Puts back what a snapshot recorded, the last change first.</summary>
        public static void Undo(List<UnifiedChangeSnapshot> snapshot)
        {
            if (snapshot == null)
                return;
            for (int i = snapshot.Count - 1; i >= 0; i--)
            {
                UnifiedChangeSnapshot change = snapshot[i];
                if (change.Key.StartsWith(RegistryPrefix, StringComparison.OrdinalIgnoreCase))
                    RegistryHelper.RestoreEntry(change.Key);
                else if (change.Key.StartsWith(TweakPrefix, StringComparison.OrdinalIgnoreCase))
                    Control(change.Key.Substring(TweakPrefix.Length), change.OriginalStateDescription == Applied ? TweakAction.Apply : TweakAction.Revert);
            }
        }
    }
}
