namespace Acceleration
{
    /// <summary>The UI sounds that SoundPlayer synthesises.</summary>
    public enum LogLevel
    {
        Click,
        Select,
        ToggleOn,
        ToggleOff,
        Success,
        Error
    }
}
