/*
 * Read-only registry helpers over HKEY_CLASSES_ROOT, HKEY_CURRENT_USER and HKEY_LOCAL_MACHINE. The
 * HKLM helpers open the base key in the caller's RegistryView, so the same path can be read from
 * either the 32-bit or the 64-bit view. The single-value readers return a fallback (false, an
 * empty string, null or 0) when the key is missing or the value has another type. Only
 * GetCurrentUserString and GetLocalMachineString catch exceptions; they print them in red and
 * return an empty string. The subkey collectors flatten a key tree with GetSubKeys and turn each
 * key's values into text with GetValues, producing RegistrySettings records.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Security;
using SupportToolLib.Models.Common;

namespace SupportToolLib
{
    internal static class RegKeyUtil
    {
        /// <summary>
        /// A key counts as present when it can be opened read-only; the using block disposes the
        /// key it opened.
        /// </summary>
        public static bool HKCRExists(string keyName)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(keyName, false))
            {
                return key == null ? false : true;
            }
        }
        public static bool HKCUExists(string keyName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, false))
            {
                return key == null ? false : true;
            }
        }
        /// <summary>
        /// The base key is opened in the given view, so a key under a redirected path such as
        /// SOFTWARE may exist in one view and not in the other.
        /// </summary>
        public static bool HKLMExists(string keyName, RegistryView regBitness)
        {
            using (RegistryKey hklmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regBitness))
            {
                using (RegistryKey key = hklmKey.OpenSubKey(keyName, false))
                {
                    return key == null ? false : true;
                }
            }
        }
        /// <summary>
        /// GetValue returns null for a missing value, so a value of any kind counts as present. An
        /// empty valueName tests the key's default value.
        /// </summary>
        public static bool HKCRValueExists(string keyName, string valueName)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(keyName, false))
            {
                return key == null ? false : key.GetValue(valueName) != null;
            }
        }
        public static bool HKCUValueExists(string keyName, string valueName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, false))
            {
                return key == null ? false : key.GetValue(valueName) != null;
            }
        }
        public static bool HKLMValueExists(string keyName, string valueName, RegistryView regBitness)
        {
            using (RegistryKey hklmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regBitness))
            {
                using (RegistryKey key = hklmKey.OpenSubKey(keyName, false))
                {
                    return key == null ? false : key.GetValue(valueName) != null;
                }
            }
        }
        /// <summary>
        /// The default empty valueName reads the key's default value. A missing key, a missing
        /// value and a non-string value such as a DWORD all give an empty string, because val is
        /// string is false both for null and for other types.
        /// </summary>
        public static string GetClassesRootString(string keyName, string valueName = "")
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(keyName, false))
            {
                if (key == null)
                {
                    return string.Empty;
                }

                object val = key.GetValue(valueName);
                if (!(val is string))
                {
                    return string.Empty;
                }

                return val as string;
            }
        }
        /// <summary>
        /// Same lookup as GetClassesRootString, but any exception is printed and turned into an
        /// empty string, so callers cannot tell a failure from a missing value.
        /// </summary>
        public static string GetCurrentUserString(string keyName, string valueName)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, false))
                {
                    if (key == null)
                    {
                        return string.Empty;
                    }

                    object val = key.GetValue(valueName);
                    if (!(val is string))
                    {
                        return string.Empty;
                    }

                    return val as string;
                }
            }
            catch (SecurityException se)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("\tUnauthorized Error: {0}", se.Message);
                Console.ResetColor();
                return string.Empty;
            }
            catch (Exception except)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("\tError: {0}", except.Message);
                Console.ResetColor();
                return string.Empty;
            }
        }
        /// <summary>
        /// Reads through the chosen view. A SecurityException also prints the key path, and every
        /// failure returns an empty string, the same as a missing key.
        /// </summary>
        public static string GetLocalMachineString(string keyName, string valueName, RegistryView regBitness)
        {
            try
            {
                using (RegistryKey hklmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regBitness))
                {
                    using (RegistryKey key = hklmKey.OpenSubKey(keyName, false))
                    {
                        if (key == null)
                        {
                            return string.Empty;
                        }

                        object val = key.GetValue(valueName);
                        if (!(val is string))
                        {
                            return string.Empty;
                        }

                        return val as string;
                    }
                }
            }
            catch (SecurityException se)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("\tUnauthorized Error: {0}", se.Message);
                Console.WriteLine("\tLocation: {0}\n", keyName);
                Console.ResetColor();
                return string.Empty;
            }
            catch (Exception except)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("\tError: {0}", except.Message);
                Console.ResetColor();
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns the raw bytes of a binary value, or null when the key is missing or the value is
        /// not a byte array.
        /// </summary>
        public static byte[] GetCurrentUserByte(string keyName, string valueName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, false))
            {
                if (key == null)
                {
                    return null;
                }

                object val = key.GetValue(valueName);
                if (!(val is byte[]))
                {
                    return null;
                }

                return val as byte[];
            }
        }
        /// <summary>
        /// GetValue returns a DWORD as an int, so a stored 0xFFFFFFFF comes back as -1. The result
        /// is 0 both for a stored zero and for a missing key or a value that is not a DWORD.
        /// </summary>
        public static int GetCurrentUserUInt32(string keyName, string valueName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, false))
            {
                if (key == null)
                {
                    return 0;
                }

                object val = key.GetValue(valueName);
                if (!(val is int))
                {
                    return 0;
                }

                return (int)val;
            }
        }
        /// <summary>
        /// Same rules as GetCurrentUserUInt32, read from HKLM in the given view.
        /// </summary>
        public static int GetLocalMachineUInt32(string keyName, string valueName, RegistryView regBitness)
        {
            using (RegistryKey hklmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regBitness))
            {
                using (RegistryKey key = hklmKey.OpenSubKey(keyName, false))
                {
                    if (key == null)
                    {
                        return 0;
                    }

                    object val = key.GetValue(valueName);
                    if (!(val is int))
                    {
                        return 0;
                    }

                    return (int)val;
                }
            }
        }
        /// <summary>
        /// Collects every descendant of the key that holds at least one value, in GetSubKeys order,
        /// and then adds the key itself last. A missing key gives an empty list.
        /// </summary>
        public static List<RegistrySettings> GetCurrentUserSubKeys(string keyName)
        {
            List<RegistrySettings> registries = new List<RegistrySettings>();
            using (RegistryKey resultKey = Registry.CurrentUser.OpenSubKey(keyName))
            {
                if (resultKey != null)
                {
                    
                    // GetSubKeys opens every descendant key and hands them over open. This loop
                    // disposes each one once it is read.
                    foreach (RegistryKey subkey in GetSubKeys(resultKey))
                    using (subkey)
                    {
                        // Keys without values are skipped, but their own descendants are still
                        // visited, because GetSubKeys has already flattened the tree.
                        if (subkey.ValueCount > 0)
                        {
                            RegistrySettings tmpregistry = new RegistrySettings();
                            tmpregistry.RegistryKeyName = subkey.Name;
                            tmpregistry.RegistryKeyValues = GetValues(subkey);
                            registries.Add(tmpregistry);
                        }
                    }

                     // need to get the keys in the upper level after the sub keys to not screw up root key paths
                    if (resultKey.ValueCount > 0)
                    {
                        RegistrySettings tmpregistry = new RegistrySettings();
                        tmpregistry.RegistryKeyName = resultKey.Name;
                        tmpregistry.View = resultKey.View;
                        tmpregistry.RegistryKeyValues = GetValues(resultKey);
                        registries.Add(tmpregistry);
                    }
                    
                }
            }
            return registries;
        }
        /// <summary>
        /// Reads only the key's own values, without its descendants. The result is never null: a
        /// missing key, or one with no values, gives a RegistrySettings with nothing assigned here.
        /// </summary>
        public static RegistrySettings GetLocalMachineKey(string keyName, RegistryView regBitness)
        {
            RegistrySettings registry = new RegistrySettings();
            using (RegistryKey hklmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regBitness))
            {
                using (RegistryKey resultKey = hklmKey.OpenSubKey(keyName))
                {
                    if (resultKey != null && resultKey.ValueCount > 0)
                    {
                        registry.RegistryKeyName = resultKey.Name;
                        registry.View = resultKey.View;
                        registry.RegistryKeyValues = GetValues(resultKey);
                    }
                }
            }
            return registry;
        }
        /// <summary>
        /// HKLM version of GetCurrentUserSubKeys that also records each subkey's view. A missing
        /// key reaches GetSubKeys as null and yields an empty list, so the loop does nothing and
        /// the null check below leaves the result empty.
        /// </summary>
        public static List<RegistrySettings> GetLocalMachineSubKeys(string keyName, RegistryView regBitness)
        {
            List<RegistrySettings> registries = new List<RegistrySettings>();
            using (RegistryKey hklmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regBitness))
            {
                using (RegistryKey resultKey = hklmKey.OpenSubKey(keyName))
                {
                    // Each subkey is disposed at the end of its iteration, including the ones
                    // skipped for having no values.
                    foreach (RegistryKey subkey in GetSubKeys(resultKey))
                    using (subkey)
                    {
                        if (subkey.ValueCount > 0)
                        {
                            RegistrySettings tmpregistry = new RegistrySettings();
                            tmpregistry.RegistryKeyName = subkey.Name;
                            tmpregistry.View = subkey.View;
                            tmpregistry.RegistryKeyValues = GetValues(subkey);
                            registries.Add(tmpregistry);
                        }
                    }
                    try
                    {
                        // need to get the keys in the upper level after the sub keys to not screw up root key paths
                        if (resultKey != null && resultKey.ValueCount > 0)
                        {
                            RegistrySettings tmpregistry = new RegistrySettings();
                            tmpregistry.RegistryKeyName = resultKey.Name;
                            tmpregistry.View = resultKey.View;
                            tmpregistry.RegistryKeyValues = GetValues(resultKey);
                            registries.Add(tmpregistry);
                        }
                    }
                    // this exception is hit when we look at the wrong bitness for a registry location that does not exist from the original structure.
                    catch (Exception)
                    {

                    }

                }
            }
            return registries;
        }

        /// <summary>
        /// Flattens the tree below keyParentArg depth first, listing each key before its own
        /// children. For A with children B (which has child C) and D, it returns B, C, D. Every key
        /// is returned still open, and the caller must dispose them. A null or childless key gives
        /// an empty list, and a key that fails to open is left out together with its whole branch.
        /// </summary>
        private static IEnumerable<RegistryKey> GetSubKeys(RegistryKey keyParentArg)
        {
            List<RegistryKey> keys = new List<RegistryKey>();
            try
            {
                if (keyParentArg != null && keyParentArg.SubKeyCount > 0)
                {
                    foreach (string subkeyName in keyParentArg.GetSubKeyNames())
                    {
                        try
                        {
                            // OpenSubKey without a writable flag opens the key read-only.
                            RegistryKey subkey = keyParentArg.OpenSubKey(subkeyName);
                            if (subkey != null)
                            {
                                keys.Add(subkey);
                                // Recursion goes as deep as the subtree, and every key in it is
                                // held open at once until the caller disposes them.
                                IEnumerable<RegistryKey> subkeys = GetSubKeys(subkey);
                                if (subkeys != null)
                                {
                                    keys.AddRange(subkeys);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // don't care this is just an attempt to open the registry key, must be unauthorized to look there
                        }
                    }
                }
            }
            catch (Exception)
            {
                // don't care this is just an attempt to open the registry key, must be unauthorized to look there
            }

            return keys;
        }
        /// <summary>
        /// Turns each value into text with its kind name. Kinds not handled here, such as None,
        /// are still added, but with Value and Type left unset.
        /// </summary>
        private static List<RegistryValue> GetValues(RegistryKey keyParentArg)
        {
            // Each value name becomes one RegistryValue. The empty name, which is the key's
            // default value, is included like any other.
            List<RegistryValue> results = new List<RegistryValue>();
            try
            {
                foreach (string value in keyParentArg.GetValueNames())
                {
                    RegistryValue reg = new RegistryValue{ Name = value };

                    switch (keyParentArg.GetValueKind(value))
                    {
                        // dword
                        case RegistryValueKind.DWord:
                            // GetValue returns an int, which is formatted as 8 lowercase hex
                            // digits of its bits: 16 gives 00000010 and -1 gives ffffffff.
                            reg.Value = int.Parse(keyParentArg.GetValue(value).ToString()).ToString("x8");
                            reg.Type = keyParentArg.GetValueKind(value).ToString();
                            break;
                        // qword, written as 16 hex digits like the dword above
                        case RegistryValueKind.QWord:
                            // Example: 255 gives 00000000000000ff.
                            reg.Value = long.Parse(keyParentArg.GetValue(value).ToString()).ToString("x16");
                            reg.Type = keyParentArg.GetValueKind(value).ToString();
                            break;
                        // "normal" value; an expandable string is shown expanded
                        case RegistryValueKind.String:
                        case RegistryValueKind.ExpandString:
                            reg.Value = keyParentArg.GetValue(value).ToString();
                            reg.Type = keyParentArg.GetValueKind(value).ToString();
                            break;
                        // we show these values as the hex representations of the bytes, but comma delimited
                        case RegistryValueKind.Binary:
                            // Example: the bytes 01 and AB give 01,ab; an empty array gives an
                            // empty string.
                            byte[] bvalue = (byte[])keyParentArg.GetValue(value);
                            System.Text.StringBuilder bresult = new System.Text.StringBuilder();
                            foreach (byte b in bvalue)
                            {
                                bresult.AppendFormat("{0:x2},", b);
                            }
                            // remove trailing comma
                            if (bresult.Length > 0)
                            {
                                bresult.Remove(bresult.Length - 1, 1);
                            }
                            reg.Value = bresult.ToString();
                            reg.Type = keyParentArg.GetValueKind(value).ToString();
                            break;
                        // multi strings are stored as a csv of string characters
                        case RegistryValueKind.MultiString:
                            // The strings are joined with commas and nothing is escaped, so the
                            // lists a,b plus c and a plus b plus c both give a,b,c.
                            string[] stringValues = (string[])keyParentArg.GetValue(value);
                            System.Text.StringBuilder mstrings = new System.Text.StringBuilder();
                            for (int i = 0; i < stringValues.Length; i++)
                            {
                                if (i != 0)
                                {
                                    mstrings.Append(",");
                                }
                                mstrings.Append(stringValues[i]);
                            }
                            reg.Value = mstrings.ToString();
                            reg.Type = keyParentArg.GetValueKind(value).ToString();
                            break;
                    }
                    results.Add(reg);
                }
            }
            catch (Exception)
            {
                // don't care this is just an attempt to open the registry key, must be unauthorized to look there
            }

            // The catch sits outside the loop, so a failure part way through drops the remaining
            // values of that key but keeps the values already read.
            return results;
        }
    }
}
