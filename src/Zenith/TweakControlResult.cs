using System.Collections.Generic;

namespace Zenith
{
    /// <summary>The outcome of ZenithTweakCatalog.Control: whether the tweak reached the state asked for, the changes that
    /// undo it (UndoSnapshot) and the tweaks it changed (RealizedSnapshot: "tweak|name" and the state before).</summary>
    public class TweakControlResult
    {
        public bool Success;
        public List<UnifiedChangeSnapshot> UndoSnapshot = new List<UnifiedChangeSnapshot>();
        public List<UnifiedChangeSnapshot> RealizedSnapshot = new List<UnifiedChangeSnapshot>();
    }
}
