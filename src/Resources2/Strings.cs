namespace Resources2
{
    /// <summary>The program's string table: one method per text, path, pattern or name that the code asks for.</summary>
    public static partial class Strings
    {
    }
}
