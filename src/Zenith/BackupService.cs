using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Acceleration;
using App.Data;

namespace Zenith
{
    // Backs up the third-party drivers (pnputil, or DISM on older Windows) into the data folder and reinstalls them.
    public static class BackupService
    {
        private const string FolderFormat = "yyyy-MM-dd_HH-mm-ss";

        private static string BackupRoot
        {
            get { return Path.Combine(StorageLocation.DataFolder, "DriverBackups"); }
        }

        // The newest backup folder that holds at least one driver (.inf); null when there is none.
        public static BackupInfo FindLatestBackup()
        {
            try
            {
                if (!Directory.Exists(BackupRoot))
                    return null;
                DirectoryInfo latest = null;
                DateTime latestTime = DateTime.MinValue;
                foreach (DirectoryInfo folder in new DirectoryInfo(BackupRoot).GetDirectories())
                {
                    DateTime created;
                    if (!DateTime.TryParseExact(folder.Name, FolderFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out created))
                        continue;
                    if (created > latestTime && HasDrivers(folder.FullName))
                    {
                        latest = folder;
                        latestTime = created;
                    }
                }
                return latest == null ? null : Describe(latest);
            }
            catch (Exception ex)
            {
                Logger.Write("Driver backup: could not read the backups: " + ex.Message);
                return null;
            }
        }

        public static Tuple<bool, string, BackupInfo> CreateBackup(Action<string, int> progress)
        {
            string folder = Path.Combine(BackupRoot, DateTime.Now.ToString(FolderFormat, CultureInfo.InvariantCulture));
            try
            {
                Directory.CreateDirectory(folder);
                Report(progress, "Exporting the third-party drivers…", 10);
                string output = ProcessRunner.RunProcess("pnputil.exe", "/export-driver * \"" + folder + "\"", 900000);
                if (!HasDrivers(folder))
                {
                    Report(progress, "Exporting the drivers with DISM…", 50);
                    output = ProcessRunner.RunProcess("dism.exe", "/online /export-driver /destination:\"" + folder + "\"", 900000);
                }
                if (!HasDrivers(folder))
                {
                    try { Directory.Delete(folder, true); } catch { }
                    Logger.Write("Driver backup failed: " + output.Trim());
                    return Tuple.Create(false, "No driver could be exported. Run Zenith as administrator and try again.", (BackupInfo)null);
                }
                BackupInfo backup = Describe(new DirectoryInfo(folder));
                Report(progress, "Driver backup complete", 100);
                Logger.Write("Driver backup " + backup.Name + ": " + backup.FileCount + " files, " + StartupScanner.FormatBytes(backup.TotalBytes));
                return Tuple.Create(true, "Drivers backed up: " + backup.FileCount + " files (" + StartupScanner.FormatBytes(backup.TotalBytes) + ").", backup);
            }
            catch (Exception ex)
            {
                Logger.Write("Driver backup failed: " + ex.Message);
                return Tuple.Create(false, "Driver backup failed: " + ex.Message, (BackupInfo)null);
            }
        }

        public static Tuple<bool, string> RestoreLatestBackup(Action<string, int> progress)
        {
            BackupInfo backup = FindLatestBackup();
            if (backup == null)
                return Tuple.Create(false, "There is no driver backup to restore yet.");
            Report(progress, "Reinstalling the drivers of " + backup.Name + "…", 20);
            string inf = Path.Combine(Path.Combine(BackupRoot, backup.Name), "*.inf");
            string output = ProcessRunner.RunProcess("pnputil.exe", "/add-driver \"" + inf + "\" /subdirs /install", 1800000);
            Match added = Regex.Match(output, @"Added driver packages:\s*(\d+)", RegexOptions.IgnoreCase);
            Report(progress, "Driver restore finished", 100);
            if (!added.Success || added.Groups[1].Value == "0")
            {
                Logger.Write("Driver restore from " + backup.Name + " failed: " + output.Trim());
                return Tuple.Create(false, "The drivers could not be reinstalled. Run Zenith as administrator and try again.");
            }
            Logger.Write("Driver restore from " + backup.Name + ": " + added.Groups[1].Value + " driver packages added");
            return Tuple.Create(true, added.Groups[1].Value + " drivers reinstalled from the backup of " + backup.Name + ". Restart the PC to finish.");
        }

        private static bool HasDrivers(string folder)
        {
            return Directory.Exists(folder) && Directory.EnumerateFiles(folder, "*.inf", SearchOption.AllDirectories).Any();
        }

        private static BackupInfo Describe(DirectoryInfo folder)
        {
            FileInfo[] files = folder.GetFiles("*", SearchOption.AllDirectories);
            return new BackupInfo { Name = folder.Name, FileCount = files.Length, TotalBytes = files.Sum(f => f.Length) };
        }

        private static void Report(Action<string, int> progress, string text, int percent)
        {
            if (progress != null)
                progress(text, percent);
        }
    }
}
