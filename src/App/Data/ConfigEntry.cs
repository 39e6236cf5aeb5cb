using System.Collections.Generic;

namespace App.Data
{
    public class ConfigEntry
    {
        public string LabelPrimary;
        public string LabelSecondary;
        public string ValuePrimary;
        public string ValueSecondary;
        public bool IsEnabled = true;
    }

    public class TagGroup
    {
        public bool IsLocked;
        public string Caption;
        public bool IsHidden;
        public List<string> Items = new List<string>();
        public string Identifier = Resources2.Strings.aCB();
    }
}
