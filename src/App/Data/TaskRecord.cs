/*
 * Plain record of a vendor tool: name, launch path, page link, installed flag.
 */
namespace App.Data
{
    public class TaskRecord
    {
        public string Vendor;
        public string ToolName;
        public string LaunchPath;
        public string DriverPageUrl;
        public bool IsInstalled;
    }
}
