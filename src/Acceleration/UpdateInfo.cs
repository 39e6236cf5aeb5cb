namespace Acceleration
{
    /// <summary>The answer of an app update check: the newest version the update server offers and where to get it.</summary>
    public class UpdateInfo
    {
        public bool IsUpdateAvailable;

        public string LatestVersion;

        public string ReleaseNotes = "";

        /// <summary>Set when the check failed (no server set, server not reached, bad answer).</summary>
        public string ErrorMessage = "";

        public string DownloadUrl = "";

        public string FileName = "";

        /// <summary>SHA-256 of the installer, hex, as the server gives it; the download is checked against it.</summary>
        public string Sha256 = "";
    }
}
