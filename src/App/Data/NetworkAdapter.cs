using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace App.Data
{
    internal class RegistryValueCheck
    {
        public string KeyPath;
        public string ValueName;
        public object ExpectedValue;
        public RegistryValueKind ValueKind;
        public Func<object, bool> Matcher;
        public object DefaultValue;
        public bool IsNegated;

        public RegistryValueCheck(string keyPath, string valueName, object expectedValue, RegistryValueKind valueKind = RegistryValueKind.DWord, Func<object, bool> matcher = null, object defaultValue = null, bool isNegated = false)
        {
            this.KeyPath = keyPath;
            this.ValueName = valueName;
            this.ExpectedValue = expectedValue;
            this.ValueKind = valueKind;
            this.Matcher = matcher;
            this.DefaultValue = defaultValue;
            this.IsNegated = isNegated;
        }

        public bool Matches()
        {
            object value = RegistryHelper.ReadValue(this.KeyPath, this.ValueName);
            if (Matcher != null)
            {
                return Matcher(value);
            }
            if (value == null)
            {
                return false;
            }
            if (ValueKind == RegistryValueKind.DWord)
            {
                long? number = RegistryHelper.ReadLongValue(this.KeyPath, this.ValueName);
                return number.HasValue && number.Value == (long)(uint)(int)ExpectedValue;
            }
            if (ValueKind == RegistryValueKind.Binary)
            {
                byte[] actualBytes = value as byte[];
                byte[] expectedBytes;
                return actualBytes != null && (expectedBytes = this.ExpectedValue as byte[]) != null && actualBytes.Length == expectedBytes.Length && actualBytes.SequenceEqual(expectedBytes);
            }
            return string.Equals(value.ToString(), ExpectedValue.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }

    public class NetworkAdapter
    {
        public string DescriptionPrefix;
        public string DescriptionSuffix;
        public string ProfileRoot;
        public string ProfileName;
        // The host the network test, the telemetry ping and the session monitor measure: the first line of target.txt in
        // the data folder (as server.txt is read); the public resolver (Strings.DQ) when none is set.
        public static string TargetHost
        {
            get
            {
                try
                {
                    string path = StorageLocation.ResolvePath("target.txt");
                    string host = System.IO.File.Exists(path) ? System.IO.File.ReadAllLines(path).Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) : null;
                    return string.IsNullOrEmpty(host) ? Resources2.Strings.DQ() : host;
                }
                catch
                {
                    return Resources2.Strings.DQ();
                }
            }
        }

        public bool IsWifi => Regex.IsMatch((DescriptionPrefix ?? Resources2.Strings.DefaultText()) + Resources2.Strings.go() + (DescriptionSuffix ?? Resources2.Strings.DefaultText()), Resources2.Strings.Rq(), RegexOptions.IgnoreCase);

        public string GetProfileValue(string name)
        {
            string value = RegistryHelper.ReadString(this.ProfileRoot, name);
            if (value != null)
            {
                return value;
            }
            string subKeyPath = this.ProfileRoot + Resources2.Strings.RR() + name;
            return RegistryHelper.ReadString(subKeyPath, Resources2.Strings.Rr());
        }

        public bool IsProfileValid(string value)
        {
            string subKey = ProfileRoot + Resources2.Strings.RR() + value;
            if (!RegistryHelper.KeyExists(subKey))
            {
                return false;
            }
            string subKey2 = subKey + Resources2.Strings.RS();
            if (RegistryHelper.KeyExists(subKey2))
            {
                return RegistryHelper.ReadValue(subKey2, Resources2.Strings.FN()) != null;
            }
            string text = RegistryHelper.ReadString(subKey, Resources2.Strings.Rs());
            if (!string.IsNullOrEmpty(text) && text != Resources2.Strings.FN())
            {
                return false;
            }
            return true;
        }
    }
}
