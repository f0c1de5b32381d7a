/*
 * Turns an argument array into a case-insensitive map from switch to optional value and answers
 * lookups on it. The constructor parses once, and Contains, the indexer and GetValue all read that
 * one dictionary. The indexer's setter can add or overwrite entries afterwards.
 */
using System;
using System.Collections.Generic;

namespace SupportTool
{
    class CmdParser
    {
        /// <summary>
        /// Keys compare ordinally and ignore case, so "-Out" and "-out" share one entry, and a
        /// later duplicate overwrites the earlier value.
        /// </summary>
        protected Dictionary<string, string> Parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public const string KEY_CHARACTER = "-";

        public CmdParser(string[] args)
        {
            if (null != args && 0 < args.Length)
                ParseParameters(args);
        }

        public bool Contains(string key)
        {
            string adjustedKey;
            return ContainsKey(key, out adjustedKey);
        }

        public string this[string key]
        {
            get 
            {
                return GetValue(key);
            }
            set
            {
                if (null != key)
                {
                    Parameters[key] = value;
                }
            }
        }

        public bool IsKey(string str)
        {
            // Any string that starts with a hyphen counts as a key, including "-" on its own.
            return str.StartsWith(KEY_CHARACTER);
        }

        protected void ParseParameters(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (null != args[i])
                {
                    string key = null;
                    string value = null;
                    if (IsKey(args[i]))
                    {
                        key = args[i];
                        // A following non-key is consumed as this key's value, so "-o out.txt x"
                        // yields -o=out.txt, then x with a null value.
                        if ((i + 1 < args.Length) && !IsKey(args[i + 1]))
                        {
                            value = args[i + 1];
                            i++;
                        }
                    }
                    else
                        value = args[i];
                    // A bare argument with no key becomes a key of its own, with a null value.
                    if (null == key)
                    {
                        key = value;
                        value = null;
                    }
                    Parameters[key] = value;
                }
            }
        }

        protected string GetValue(string key)
        {
            string adjustedKey;
            if (ContainsKey(key, out adjustedKey))
                return Parameters[adjustedKey];
            // Null comes back both for an absent key and for a key given without a value; use
            // Contains to tell the two apart.
            return null;
        }

        protected bool ContainsKey(string key, out string adjustedKey)
        {
            adjustedKey = key;
            if (Parameters.ContainsKey(key))
                return true;

            return false;
        }

    }
}
