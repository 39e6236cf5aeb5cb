using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using App.Data;

namespace Acceleration
{
    // AppSettings in settings.ini of the data folder, one "Field=value" line per field.
    public static class SettingsStore
    {
        private static readonly object SyncRoot = new object();

        private static string FilePath
        {
            get { return StorageLocation.ResolvePath("settings.ini"); }
        }

        public static AppSettings Load()
        {
            lock (SyncRoot)
            {
                var settings = new AppSettings();
                try
                {
                    if (!File.Exists(FilePath))
                        return settings;
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.IndexOf('=');
                        if (eq <= 0)
                            continue;
                        FieldInfo field = typeof(AppSettings).GetField(line.Substring(0, eq).Trim());
                        if (field == null)
                            continue;
                        try
                        {
                            field.SetValue(settings, Convert.ChangeType(line.Substring(eq + 1), field.FieldType, CultureInfo.InvariantCulture));
                        }
                        catch { }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write("Settings could not be read: " + ex.Message);
                }
                return settings;
            }
        }

        // Loads the settings, lets the caller change them and writes them back.
        public static void Update(Action<AppSettings> change)
        {
            lock (SyncRoot)
            {
                AppSettings settings = Load();
                change(settings);
                Save(settings);
            }
        }

        // Notes tweaks just applied that only take effect after a reboot, for the check after it.
        public static void MarkPendingReboot(IEnumerable<string> tweakNames)
        {
            Update(settings =>
            {
                var names = (settings.ExcludedFiles ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToList();
                foreach (string name in tweakNames)
                {
                    if (!names.Contains(name, StringComparer.OrdinalIgnoreCase))
                        names.Add(name);
                }
                settings.ExcludedFiles = string.Join(",", names.ToArray());
                settings.LastRunTicks = DateTime.UtcNow.Ticks;
            });
        }

        private static void Save(AppSettings settings)
        {
            try
            {
                var lines = typeof(AppSettings).GetFields().Select(f => f.Name + "=" + Convert.ToString(f.GetValue(settings), CultureInfo.InvariantCulture).Replace("\r", " ").Replace("\n", " "));
                string temp = FilePath + ".tmp";
                File.WriteAllLines(temp, lines.ToArray());
                if (File.Exists(FilePath))
                    File.Delete(FilePath);
                File.Move(temp, FilePath);
            }
            catch (Exception ex)
            {
                Logger.Write("Settings could not be saved: " + ex.Message);
            }
        }
    }
}
