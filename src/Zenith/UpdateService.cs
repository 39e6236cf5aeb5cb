using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using Acceleration;
using App.Data;

namespace Zenith
{
    /// <summary>App updates: asks the update server for its newest installer, downloads it with progress, checks it and starts it.</summary>
    public static class UpdateService
    {
        public static UpdateInfo CheckForUpdate()
        {
            var info = new UpdateInfo { LatestVersion = LicenseManager.AppVersion };
            try
            {
                Dictionary<string, object> answer = LicenseManager.Exchange("GET", "update?current=" + LicenseManager.AppVersion, null, 15000);
                if (answer == null)
                {
                    info.ErrorMessage = "No update server is set.";
                    return info;
                }
                Version latest;
                string offered = LicenseManager.Text(answer, "version");
                if (!Version.TryParse(offered, out latest)) return info;
                info.LatestVersion = offered;
                info.ReleaseNotes = LicenseManager.Text(answer, "notes");
                info.FileName = Path.GetFileName(LicenseManager.Text(answer, "file"));
                info.Sha256 = LicenseManager.Text(answer, "sha256");
                info.DownloadUrl = new Uri(new Uri(LicenseManager.ServerUrl), LicenseManager.Text(answer, "url")).AbsoluteUri;
                info.IsUpdateAvailable = latest > typeof(LicenseManager).Assembly.GetName().Version && info.FileName.Length > 0;
            }
            catch (Exception ex)
            {
                info.ErrorMessage = ex.Message;
            }
            return info;
        }

        /// <summary>Downloads the installer into the data folder's "updates", checks its SHA-256 and starts it; (false, why) when any step fails.</summary>
        public static Tuple<bool, string> DownloadAndInstall(UpdateInfo update, Action<string, int> progress)
        {
            if (update == null || !update.IsUpdateAvailable) return Tuple.Create(false, "No update to install.");
            string path = Path.Combine(StorageLocation.ResolvePath("updates"), update.FileName);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var request = (HttpWebRequest)WebRequest.Create(update.DownloadUrl);
                request.Timeout = 30000;
                request.ReadWriteTimeout = 30000;
                using (var response = (HttpWebResponse)request.GetResponse())
                using (Stream source = response.GetResponseStream())
                using (FileStream target = File.Create(path))
                {
                    long total = response.ContentLength, done = 0;
                    var buffer = new byte[65536];
                    int read, shown = -1;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        target.Write(buffer, 0, read);
                        done += read;
                        int pct = total > 0 ? (int)(done * 100 / total) : 0;
                        if (pct != shown && progress != null) progress("Downloading Zenith v" + update.LatestVersion, pct);
                        shown = pct;
                    }
                }
            }
            catch (Exception ex)
            {
                return Tuple.Create(false, "The update could not be downloaded: " + ex.Message);
            }
            string hash;
            using (SHA256 sha = SHA256.Create())
            using (FileStream file = File.OpenRead(path))
                hash = BitConverter.ToString(sha.ComputeHash(file)).Replace("-", "");
            if (!string.Equals(hash, update.Sha256, StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(path);
                return Tuple.Create(false, "The downloaded update is damaged (its checksum does not match) and was deleted.");
            }
            if (progress != null) progress("Starting the Zenith v" + update.LatestVersion + " installer", 100);
            try
            {
                bool msi = path.EndsWith(".msi", StringComparison.OrdinalIgnoreCase);
                Process.Start(new ProcessStartInfo(msi ? "msiexec" : path, msi ? "/i \"" + path + "\"" : "") { UseShellExecute = true });
                Logger.Write("Update v" + update.LatestVersion + " downloaded, installer started: " + path);
                return Tuple.Create(true, path);
            }
            catch (Exception ex)
            {
                return Tuple.Create(false, "The installer could not be started: " + ex.Message);
            }
        }
    }
}
