namespace Zenith
{
    // What running a tweak gave: A whether it worked, D the message shown.
    public class S
    {
        public bool A;
        public string D;
    }
}
