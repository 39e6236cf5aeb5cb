namespace App.Data
{
    // Shared state of the tweak catalogue. The rest of the class comes with the tweak catalogue.
    public static class BenchmarkStore
    {
        // When set, DriverSettings.SyncSettings leaves the NVIDIA driver profile alone if Zenith recorded nothing there.
        public static bool cla;
    }
}
