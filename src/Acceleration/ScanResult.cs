/*
 * Plain data holders with no behaviour: ScanResult carries per-category counts, a list of
 * ServiceEntry rows, a message and a package-manager flag, and Bounds carries install and failure
 * counts with a reboot flag.
 */
using System.Collections.Generic;

namespace Acceleration
{
    public class ServiceEntry
    {
        public string Kind;
        public string Title;
        public string Details;
        public string Status;
        public string Command;
        public object Payload;
        public double SizeMb;
        public bool Enabled = true;
    }

    public class ScanResult
    {
        public int DriverUpdates;
        public int WindowsUpdates;
        public int AppUpdates;
        public int DeviceIssues;
        public List<ServiceEntry> Entries = new List<ServiceEntry>();
        public string Message = Resources2.Strings.DefaultText();
        public bool HasPackageManager;
    }

    public class Bounds
    {
        public int Installed;
        public int Failed;
        public bool RebootRequired;
    }
}
