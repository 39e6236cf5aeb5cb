/*
 * Compares registry values with expected values and reads driver settings for a network adapter.
 * RegistryValueCheck reads one value through RegistryHelper and decides a match by one of four
 * routes: a custom matcher, a numeric DWord compare, a byte-by-byte Binary compare, or a
 * case-insensitive text compare. NetworkAdapter holds identifying strings and a driver registry
 * key set by its callers. From that key it reads advanced properties and decides whether a
 * property accepts zero. It also classifies Wi-Fi adapters by regex and resolves the host to
 * measure.
 */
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

        /// <summary>
        /// A matcher takes precedence and receives the raw value even when it is null, so it can
        /// treat a missing value as a match; without a matcher, a missing value never matches.
        /// </summary>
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
                // ExpectedValue must be a boxed int or the cast throws; it is reinterpreted as
                // unsigned before comparing, so -1 matches a stored 4294967295 (0xFFFFFFFF).
                return number.HasValue && number.Value == (uint)(int)ExpectedValue;
            }
            if (ValueKind == RegistryValueKind.Binary)
            {
                byte[] actualBytes = value as byte[];
                byte[] expectedBytes;
                // Both sides must be byte arrays, so a non-array expected value makes the check
                // fail instead of throwing.
                return actualBytes != null && (expectedBytes = this.ExpectedValue as byte[]) != null && actualBytes.Length == expectedBytes.Length && actualBytes.SequenceEqual(expectedBytes);
            }
            // A null ExpectedValue would throw here.
            return string.Equals(value.ToString(), ExpectedValue.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }

    public class NetworkAdapter
    {
        public string ConnectionName;
        public string Description;
        public string DriverKey;
        public string InterfaceId;
        // The host the network test, the telemetry ping and the session monitor measure: the first line of target.txt in
        // the data folder (as server.txt is read); the public resolver (Strings.DQ) when none is set.
        public static string TargetHost
        {
            get
            {
                try
                {
                    string path = StorageLocation.ResolvePath("target.txt");
                    // Whitespace around each line is trimmed and blank lines are skipped; a read
                    // error lands in the catch below.
                    string host = System.IO.File.Exists(path) ? System.IO.File.ReadAllLines(path).Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) : null;
                    return string.IsNullOrEmpty(host) ? Resources2.Strings.DQ() : host;
                }
                catch
                {
                    return Resources2.Strings.DQ();
                }
            }
        }

        /// <summary>
        /// Null name or description is replaced with default text, and the two are joined with a
        /// separator before the pattern is applied to both.
        /// </summary>
        public bool IsWifi => Regex.IsMatch((ConnectionName ?? Resources2.Strings.DefaultText()) + Resources2.Strings.go() + (Description ?? Resources2.Strings.DefaultText()), Resources2.Strings.Rq(), RegexOptions.IgnoreCase);

        /// <summary>
        /// Reads the value named by the property directly under the driver key first; only when
        /// that is absent does it read from the property's own subkey.
        /// </summary>
        public string GetPropertyValue(string name)
        {
            string value = RegistryHelper.ReadString(this.DriverKey, name);
            if (value != null)
            {
                return value;
            }
            string paramsKey = this.DriverKey + Resources2.Strings.RR() + name;
            return RegistryHelper.ReadString(paramsKey, Resources2.Strings.Rr());
        }

        /// <summary>
        /// Returns false when the property's subkey is missing. When an enumeration subkey exists,
        /// zero is allowed only if that subkey has a value named by Strings.FN(). Otherwise the
        /// declared type must be empty or equal that same name.
        /// </summary>
        public bool CanSetToZero(string property)
        {
            string paramsKey = DriverKey + Resources2.Strings.RR() + property;
            if (!RegistryHelper.KeyExists(paramsKey))
            {
                return false;
            }
            string enumKey = paramsKey + Resources2.Strings.RS();
            if (RegistryHelper.KeyExists(enumKey))
            {
                return RegistryHelper.ReadValue(enumKey, Resources2.Strings.FN()) != null;
            }
            string type = RegistryHelper.ReadString(paramsKey, Resources2.Strings.Rs());
            if (!string.IsNullOrEmpty(type) && type != Resources2.Strings.FN())
            {
                return false;
            }
            return true;
        }
    }
}
