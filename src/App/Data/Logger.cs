using System;
using System.IO;

namespace App.Data
{
    /// <summary>Appends timestamped lines to zenith.log in the data folder and tells the window about each one.</summary>
    public static class Logger
    {
        private static readonly object SyncRoot = new object();

        public static event Action<string> Added;

        public static void Write(string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + message;
            try
            {
                lock (SyncRoot) File.AppendAllText(StorageLocation.ResolvePath("zenith.log"), line + Environment.NewLine);
            }
            catch { }
            Action<string> added = Added;
            if (added != null) added(message);
        }
    }
}
