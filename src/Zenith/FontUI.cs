namespace Zenith
{
    /// <summary>Font families of the panels drawn in code.</summary>
    public static class FontUI
    {
        public static readonly string Mono = Resources2.Strings.bL();
    }
}
