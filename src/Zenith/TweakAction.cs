namespace Zenith
{
    /// <summary>What ZenithTweakCatalog.Control does to a tweak.</summary>
    public enum TweakAction
    {
        Apply,
        Revert
    }
}
