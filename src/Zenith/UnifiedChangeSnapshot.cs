namespace Zenith
{
    /// <summary>One change a tweak made: the KeyValueStore backup key of a registry value ("reg|path|name") or "tweak|name"
    /// for a tweak undone through the catalogue, with the state it had before.</summary>
    public class UnifiedChangeSnapshot
    {
        public string Key;
        public string OriginalStateDescription;
    }
}
