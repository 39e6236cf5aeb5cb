namespace App.Data
{
    /// <summary>Physical memory in MB, as NativeSystemInfo.GetMemoryInfo reads it.</summary>
    public struct MemoryInfo
    {
        public ulong TotalMb;
        public ulong AvailableMb;
        public ulong UsedMb;
        public ulong StandbyMB;
        public int LoadPercent;
    }
}
