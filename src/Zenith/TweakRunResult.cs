namespace Zenith
{
    // What running a tweak gave: Success whether it worked, Message the message shown.
    public class TweakRunResult
    {
        public bool Success;
        public string Message;
    }
}
