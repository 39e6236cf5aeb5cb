namespace App.Data
{
    public class TaskRecord
    {
        public string Name;
        public string Path;
        public string Command;
        public string Arguments;
        public bool IsDisabled;
    }
}
