using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using App.Data;

namespace Zenith
{
    /// <summary>
    /// The Pro licence: the machine id, the offline check of a key, the licence stored on this PC, and the exchanges with
    /// the licence server (licence check, live reports, the broadcast it sends back). A key is
    /// "base64url(edition|holder|machine id or empty).base64url(RSA-SHA256 signature of the first part)".
    /// </summary>
    public static partial class LicenseManager
    {
        // The public half of the key pair licence keys are signed with (RSA-2048, PKCS#1 v1.5, SHA-256, exponent 65537).
        // The private half is not part of this project: no key can be made from what is here.
        private const string PublicModulus = "uOBcCUeylSh4LP3FfLFW2qNVl3IG1oiNQ6PHMr11eCCSIOm89orfm2sqIGcoaaI9O0uWcQ+49Xh8hvdyXhvdlhiY8SkFRPe7PBCxT3hlFOFCr+uQCaiSPv26ivwuSIj998luWezbpUBYe9Z1+yWkVUyZdmpu6ZXg2mJEZ8QT3A2mZFWCAbABAwaT4LQqIkHC203DQFBCuFRnQd4NhEGK7g54EIGgygcwZHNxraxTEKcvO67v5AE6cMsVyoM0DNd1RMNUmm5FkgH/ZhFT+solqC4REWwFHz3mjcQmk5D+i82jDAJG1lNswPZGe1QemYLAL46o/CkO6xl96BPlzt+iZw==";

        private const string LicenseFile = "license.key";
        private const string BroadcastFile = "broadcast.txt";
        private const string ServerFile = "server.txt";

        private static readonly object SyncRoot = new object();
        private static readonly JavaScriptSerializer Json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        private static Badge activeLicense;
        private static string activeLicenseFrom;
        private static string machineId;

        /// <summary>This build's version, "2.2.7".</summary>
        public static string AppVersion
        {
            get { return typeof(LicenseManager).Assembly.GetName().Version.ToString(3); }
        }

        /// <summary>The licence stored on this PC, checked again as it is read; null when none is stored.</summary>
        public static Badge ActiveLicense
        {
            get
            {
                lock (SyncRoot)
                {
                    string path = StorageLocation.ResolvePath(LicenseFile);
                    if (activeLicenseFrom != path)
                    {
                        activeLicense = null;
                        try
                        {
                            if (File.Exists(path)) activeLicense = ParseLicense(File.ReadAllText(path));
                        }
                        catch { }
                        activeLicenseFrom = path;
                    }
                    return activeLicense;
                }
            }
        }

        /// <summary>"ZEN-XXXX-XXXX-XXXX-XXXX": a hash of this Windows installation's MachineGuid and the processor.</summary>
        public static string ComputeMachineId()
        {
            if (machineId != null) return machineId;
            string identity = RegistryHelper.ReadString(@"HKLM\SOFTWARE\Microsoft\Cryptography", "MachineGuid");
            if (string.IsNullOrEmpty(identity)) identity = Environment.MachineName;
            identity += "|" + Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") + "|" + Environment.ProcessorCount;
            byte[] hash;
            using (SHA256 sha = SHA256.Create()) hash = sha.ComputeHash(Encoding.UTF8.GetBytes(identity.ToUpperInvariant()));
            string hex = BitConverter.ToString(hash, 0, 8).Replace("-", "");
            machineId = "ZEN-" + hex.Substring(0, 4) + "-" + hex.Substring(4, 4) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4);
            return machineId;
        }

        /// <summary>The offline check of a key: its form, its signature and, when it names one, this PC's machine id.</summary>
        public static Badge ParseLicense(string text)
        {
            var badge = new Badge { Subtitle = Regex.Replace(text ?? "", @"\s+", "") };
            if (badge.Subtitle.Length == 0)
            {
                badge.Description = "Paste your licence key first.";
                return badge;
            }
            string[] parts = badge.Subtitle.Split('.');
            byte[] body = parts.Length == 2 ? FromBase64Url(parts[0]) : null;
            byte[] signature = parts.Length == 2 ? FromBase64Url(parts[1]) : null;
            string[] fields = body != null ? Encoding.UTF8.GetString(body).Split('|') : null;
            if (signature == null || fields == null || fields.Length != 3 || fields[0].Trim().Length == 0)
            {
                badge.Description = "This is not a Zenith licence key. Check that the whole key was pasted.";
                return badge;
            }
            if (!VerifySignature(Encoding.ASCII.GetBytes(parts[0]), signature))
            {
                badge.Description = "This licence key is not genuine: its signature does not verify.";
                return badge;
            }
            if (fields[2].Length > 0 && !string.Equals(fields[2], ComputeMachineId(), StringComparison.OrdinalIgnoreCase))
            {
                badge.Description = "This licence key belongs to another PC (" + fields[2] + "). This PC's hardware ID is " + ComputeMachineId() + ".";
                return badge;
            }
            badge.IsPinned = true;
            badge.BadgeText = fields[0].Trim();
            badge.Hint = fields[1].Trim();
            return badge;
        }

        /// <summary>Checks the key and, when it verifies, stores it on this PC as the active licence.</summary>
        public static Badge ActivateLicense(string text)
        {
            Badge badge = ParseLicense(text);
            if (!badge.IsPinned) return badge;
            lock (SyncRoot)
            {
                string path = StorageLocation.ResolvePath(LicenseFile);
                try
                {
                    File.WriteAllText(path, badge.Subtitle);
                }
                catch (Exception ex)
                {
                    return new Badge { Subtitle = badge.Subtitle, Description = "The licence could not be saved: " + ex.Message };
                }
                activeLicense = badge;
                activeLicenseFrom = path;
            }
            Logger.Write("Licence activated: " + badge.BadgeText + (badge.Hint.Length > 0 ? " (" + badge.Hint + ")" : ""));
            return badge;
        }

        /// <summary>Removes the stored licence: Zenith runs as the Free Basic license again.</summary>
        public static void DeactivateLicense()
        {
            lock (SyncRoot)
            {
                string path = StorageLocation.ResolvePath(LicenseFile);
                try
                {
                    File.Delete(path);
                }
                catch { }
                activeLicense = null;
                activeLicenseFrom = path;
            }
            Logger.Write("Licence deactivated on this PC.");
        }

        /// <summary>The last broadcast the licence server sent (id, text, link), or null.</summary>
        public static Tuple<string, string, string> ReadBroadcast()
        {
            try
            {
                string path = StorageLocation.ResolvePath(BroadcastFile);
                if (!File.Exists(path)) return null;
                string[] lines = File.ReadAllLines(path);
                if (lines.Length < 2) return null;
                return Tuple.Create(lines[0], lines[1], lines.Length > 2 ? lines[2] : "");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The licence, report and update server: the first line of server.txt in the data folder (e.g. the stand-in's
        /// "http://127.0.0.1:8750/"); null when none is set, and then Zenith works offline.
        /// </summary>
        public static string ServerUrl
        {
            get
            {
                try
                {
                    string path = StorageLocation.ResolvePath(ServerFile);
                    string url = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) : null;
                    if (string.IsNullOrEmpty(url)) return null;
                    return url.EndsWith("/") ? url : url + "/";
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>Sends a request to the server (a JSON body when one is given) and reads its JSON answer; null when no server is set.</summary>
        internal static Dictionary<string, object> Exchange(string method, string path, object body, int timeoutMs)
        {
            string server = ServerUrl;
            if (server == null) return null;
            var request = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(server), path));
            request.Method = method;
            request.Timeout = timeoutMs;
            request.ReadWriteTimeout = timeoutMs;
            request.UserAgent = "Zenith/" + AppVersion;
            if (body != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(Json.Serialize(body));
                request.ContentType = "application/json";
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream()) stream.Write(data, 0, data.Length);
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return Json.Deserialize<Dictionary<string, object>>(reader.ReadToEnd()) ?? new Dictionary<string, object>();
        }

        internal static string Text(Dictionary<string, object> answer, string name)
        {
            object value;
            return answer != null && answer.TryGetValue(name, out value) && value != null ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : "";
        }

        /// <summary>Keeps the broadcast of a server answer for ReadBroadcast; an answer without one clears it.</summary>
        private static void SaveBroadcast(string id, string text, string url)
        {
            try
            {
                string path = StorageLocation.ResolvePath(BroadcastFile);
                if (string.IsNullOrWhiteSpace(text))
                    File.Delete(path);
                else
                    File.WriteAllLines(path, new[] { id, text, url }.Select(s => Regex.Replace(s ?? "", @"[\r\n]+", " ")).ToArray());
            }
            catch { }
        }

        private static bool VerifySignature(byte[] data, byte[] signature)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(new RSAParameters { Modulus = Convert.FromBase64String(PublicModulus), Exponent = new byte[] { 1, 0, 1 } });
                    return rsa.VerifyData(data, "SHA256", signature);
                }
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        private static byte[] FromBase64Url(string text)
        {
            if (text.Length == 0 || !Regex.IsMatch(text, "^[A-Za-z0-9_-]+$")) return null;
            string padded = text.Replace('-', '+').Replace('_', '/');
            padded += new string('=', (4 - padded.Length % 4) % 4);
            try
            {
                return Convert.FromBase64String(padded);
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
