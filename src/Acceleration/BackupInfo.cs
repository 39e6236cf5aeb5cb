namespace Acceleration
{
    // One driver backup: its folder name under the backup folder, and what it holds.
    public class BackupInfo
    {
        public string Name;
        public int FileCount;
        public long TotalBytes;
    }
}
