/*
 * Holds plain data: configuration entries and tag groups that list item strings, with flags for
 * callers to set. No logic runs beyond the field defaults.
 */
using System.Collections.Generic;

namespace App.Data
{
    public class ConfigEntry
    {
        public string Name;
        public string Kind;
        public string PackageName;
        public string ValueSecondary;
        /// <summary>
        /// Each new entry starts enabled unless a caller clears this flag.
        /// </summary>
        public bool IsEnabled = true;
    }

    public class TagGroup
    {
        public bool HasAppsToRemove;
        public string Caption;
        public bool IsHidden;
        public List<string> Items = new List<string>();
        public string Identifier = Resources2.Strings.aCB();
    }
}
