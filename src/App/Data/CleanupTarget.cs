/*
 * Plain data for one cleanup group: its folders, measured size and temporary flag.
 */
namespace App.Data
{
    public class CleanupTarget
    {
        public string Label;
        public string Description;
        public string Group;
        public string[] Paths;
        public long SizeBytes;
        public bool IsTemporary;
    }
}
