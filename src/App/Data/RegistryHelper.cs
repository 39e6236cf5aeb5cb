using System;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace App.Data
{
    /// <summary>Registry access over full paths ("HKLM\..." or "HKCU\..."); WriteValueWithBackup keeps the replaced value in KeyValueStore.</summary>
    public static class RegistryHelper
    {
        private const string BackupPrefix = "reg|";
        private const string Absent = "absent";

        private static RegistryKey Open(string path, bool writable, bool create)
        {
            int slash = path.IndexOf('\\');
            string hive = (slash < 0 ? path : path.Substring(0, slash)).ToUpperInvariant();
            string subPath = slash < 0 ? "" : path.Substring(slash + 1);
            RegistryKey root;
            switch (hive)
            {
                case "HKLM": case "HKEY_LOCAL_MACHINE": root = Registry.LocalMachine; break;
                case "HKCU": case "HKEY_CURRENT_USER": root = Registry.CurrentUser; break;
                case "HKCR": case "HKEY_CLASSES_ROOT": root = Registry.ClassesRoot; break;
                case "HKU": case "HKEY_USERS": root = Registry.Users; break;
                default: return null;
            }
            if (subPath.Length == 0) return root;
            return create ? root.CreateSubKey(subPath) : root.OpenSubKey(subPath, writable);
        }

        public static bool KeyExists(string path)
        {
            try { using (RegistryKey key = Open(path, false, false)) return key != null; }
            catch { return false; }
        }

        public static object ReadValue(string path, string name)
        {
            try { using (RegistryKey key = Open(path, false, false)) return key == null ? null : key.GetValue(name); }
            catch { return null; }
        }

        public static string ReadString(string path, string name)
        {
            object value = ReadValue(path, name);
            return value == null ? null : value is string[] lines ? string.Join("\n", lines) : value.ToString();
        }

        public static long? ReadLongValue(string path, string name)
        {
            object value = ReadValue(path, name);
            if (value is int i) return (uint)i;
            if (value is long l) return l;
            if (value is string s && long.TryParse(s, out long parsed)) return parsed;
            return null;
        }

        public static byte[] ReadBytes(string path, string name)
        {
            return ReadValue(path, name) as byte[];
        }

        public static string[] ListSubKeyNames(string path)
        {
            try { using (RegistryKey key = Open(path, false, false)) return key == null ? new string[0] : key.GetSubKeyNames(); }
            catch { return new string[0]; }
        }

        public static string[] ListValueNames(string path)
        {
            try { using (RegistryKey key = Open(path, false, false)) return key == null ? new string[0] : key.GetValueNames(); }
            catch { return new string[0]; }
        }

        public static void WriteValue(string path, string name, string value, RegistryValueKind kind)
        {
            Write(path, name, value, kind);
        }

        public static void DeleteValue(string path, string name)
        {
            using (RegistryKey key = Open(path, true, false))
                if (key != null) key.DeleteValue(name, false);
        }

        /// <summary>Writes a value; with backup the value it replaces is kept first. When expected is given, only a value equal to it is replaced.</summary>
        public static void ApplyValue(string path, string name, object value, RegistryValueKind kind, bool backup, object expected)
        {
            if (expected != null && !Equals(Serialize(ReadValue(path, name)), Serialize(expected))) return;
            if (backup) WriteValueWithBackup(path, name, value, kind);
            else Write(path, name, value, kind);
        }

        public static void WriteValueWithBackup(string path, string name, object value, RegistryValueKind kind)
        {
            string backupKey = BackupPrefix + path + "|" + name;
            if (!KeyValueStore.Contains(backupKey))
            {
                RegistryValueKind oldKind = RegistryValueKind.String;
                object old = null;
                try
                {
                    using (RegistryKey key = Open(path, false, false))
                        if (key != null && (old = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames)) != null)
                            oldKind = key.GetValueKind(name);
                }
                catch { }
                KeyValueStore.AddIfMissing(backupKey, old == null ? Absent : oldKind + "|" + Serialize(old));
            }
            Write(path, name, value, kind);
        }

        public static void RestoreValue(string path, string name)
        {
            RestoreEntry(BackupPrefix + path + "|" + name);
        }

        /// <summary>Puts back the value that a backup entry (a key of KeyValueStore) holds, then forgets the entry.</summary>
        public static void RestoreEntry(string backupKey)
        {
            string saved = KeyValueStore.Get(backupKey);
            if (saved == null || !backupKey.StartsWith(BackupPrefix)) return;
            string rest = backupKey.Substring(BackupPrefix.Length);
            int bar = rest.LastIndexOf('|');
            if (bar < 0) return;
            string path = rest.Substring(0, bar), name = rest.Substring(bar + 1);
            try
            {
                if (saved == Absent) DeleteValue(path, name);
                else
                {
                    int sep = saved.IndexOf('|');
                    var kind = (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), saved.Substring(0, sep));
                    Write(path, name, Deserialize(saved.Substring(sep + 1), kind), kind);
                }
                KeyValueStore.Remove(backupKey);
            }
            catch { }
        }

        private static void Write(string path, string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey key = Open(path, true, true))
            {
                if (key == null) throw new ArgumentException(path);
                if (kind == RegistryValueKind.DWord && !(value is int)) value = unchecked((int)Convert.ToUInt32(value, CultureInfo.InvariantCulture));
                else if (kind == RegistryValueKind.QWord && !(value is long)) value = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                key.SetValue(name, value, kind);
            }
        }

        private static string Serialize(object value)
        {
            if (value == null) return null;
            if (value is byte[] bytes) return BitConverter.ToString(bytes).Replace("-", "");
            if (value is string[] lines) return string.Join("\0", lines);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object Deserialize(string text, RegistryValueKind kind)
        {
            switch (kind)
            {
                case RegistryValueKind.DWord: return unchecked((int)long.Parse(text, CultureInfo.InvariantCulture));
                case RegistryValueKind.QWord: return long.Parse(text, CultureInfo.InvariantCulture);
                case RegistryValueKind.Binary: return Enumerable.Range(0, text.Length / 2).Select(i => Convert.ToByte(text.Substring(i * 2, 2), 16)).ToArray();
                case RegistryValueKind.MultiString: return text.Split('\0');
                default: return text;
            }
        }
    }
}
