namespace Acceleration
{
    public class ServiceRecord
    {
        public string Name;
        public string DisplayName;
        public string Description;
        public bool IsRunning;
        public bool IsDisabled;
    }
}
