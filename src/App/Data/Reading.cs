namespace App.Data
{
    // The system as the boost sees it on one tick (BoostController.UpdateBoostState): CPU load, memory, timer
    // resolution, the running game, whether the boost is on and how many processes it has throttled.
    public class Reading
    {
        public double CpuPercent;
        public MemoryInfo Memory;
        public double TimerMs;
        public double TimerMinMs;
        public string GameName;
        public bool IsBoostActive;
        public int ThrottledCount;
    }
}
