/*
 * Holds string key/value configuration parameters in a Hashtable, filled either by parsing a
 * comma-separated key=value string or through AddParameter and AddDefaultValues. ToParameterString
 * writes the same format back with a trailing comma, which the parsing constructor strips, so the
 * two round-trip apart from entry order. The typed getters look up a key and throw
 * LanbeniaException when it is missing. They also wrap any conversion failure in a
 * LanbeniaException that names the key and value. Keys are matched exactly except in the two
 * Replace methods, which select keys by suffix.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace Lanbenia
{
    public class ConfigurationValues
    {
        /// <summary>
        /// Keys and values are strings, and Hashtable enumeration order is unspecified, so
        /// ToParameterString and the suffix searches see entries in no fixed order.
        /// </summary>
        private Hashtable hashtable = new Hashtable();

        /// <summary>
        /// Parses "a=1,b=2" or "a=1,b=2," into two entries. Pieces are not trimmed, so "a = 1"
        /// gives key "a " and value " 1". These inputs throw: an empty string, a doubled comma, or
        /// a piece with no '=' or more than one. A repeated key makes Hashtable.Add throw
        /// ArgumentException, not LanbeniaException.
        /// </summary>
        public ConfigurationValues(string parameterString)
        {
            //delete a comma if last sign
            if (parameterString.EndsWith(","))
            {
                // Only one trailing comma is removed, so with "a=1,," the remaining empty piece
                // fails the pair check below.
                parameterString = parameterString.Substring(0, parameterString.Length - 1);
            }

            string[] parameters = parameterString.Split(',');

            for (int i = 0; i < parameters.Length; i++)
            {
                string[] pair = parameters[i].Split('=');

                if (pair.Length != 2)
                    throw new LanbeniaException("invalid parameter string: " + parameters[i]);

                hashtable.Add(pair[0], pair[1]);
            }
        }

        public ConfigurationValues()
        {
        }

        /// <summary>
        /// AddParameter rejects existing keys, so a default whose key is already present throws,
        /// and the defaults enumerated before it stay added.
        /// </summary>
        public void AddDefaultValues(ConfigurationTypes config)
        {
            foreach (DictionaryEntry de in config.GetDefaultValues())
                AddParameter(de.Key.ToString(), de.Value.ToString());
        }

        public void AddParameter(string key, string value)
        {
            if (hashtable.ContainsKey(key))
            {
                throw new LanbeniaException("key \"" + key + "\" already exists!");
            }

            hashtable[key] = value;
        }

        /// <summary>
        /// Writes each entry as key=value followed by a comma, e.g. "a=1,b=2,"; an empty table
        /// gives an empty string.
        /// </summary>
        public string ToParameterString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (DictionaryEntry de in hashtable)
            {
                sb.Append(de.Key.ToString());
                sb.Append("=");
                sb.Append(de.Value.ToString());
                sb.Append(",");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Throws on the first entry whose value is empty or null; which entry is reported depends
        /// on enumeration order.
        /// </summary>
        public void CheckConfigurationValues()
        {
            foreach (DictionaryEntry de in hashtable)
            {
                if ((string)de.Value == "" || de.Value == null)
                {
                    throw new LanbeniaException("parameter \"" + de.Key + "\" has no value!");
                }
            }
        }

        /// <summary>
        /// Finds the single key ending with the suffix, stores the new value and returns the old
        /// one. With keys "x.port" and "y.port", the suffix "port" throws as ambiguous while
        /// "x.port" replaces one entry. No match also throws.
        /// </summary>
        public string ReplaceParameter(string parameterNameEndsWith, string newValue)
        {
            int count = 0;
            string parameterKey = "";

            foreach (DictionaryEntry de in hashtable)
            {
                if (de.Key.ToString().EndsWith(parameterNameEndsWith))
                {
                    count++;

                    if (count > 1)
                    {
                        throw new LanbeniaException("there is more that one parameter that ends with " + parameterNameEndsWith + "(" + parameterKey + ", " + de.Key.ToString() + ")");
                    }

                    parameterKey = de.Key.ToString();
                }
            }

            if (count < 1)
            {
                throw new LanbeniaException("there is no parameter that ends with " + parameterNameEndsWith);
            }

            if (!hashtable.ContainsKey(parameterKey))
            {
                throw new LanbeniaException("parameter \"" + parameterKey + "\" does not exist and can not be replaced!");
            }

            {
                string oldValue = hashtable[parameterKey].ToString();

                hashtable[parameterKey] = newValue;

                return oldValue;
            }
        }

        public void ReplaceAllParameters(string parameterNamesEndWith, string newValue)
        {
            int count = 0;
            List<string> parameterKeys = new List<string>();
            foreach (DictionaryEntry de in hashtable)
            {
                if (de.Key.ToString().EndsWith(parameterNamesEndWith))
                {
                    count++;
                    parameterKeys.Add(de.Key.ToString());
                }
            }

            if (count < 1)
            {
                throw new LanbeniaException("there is no parameter that ends with " + parameterNamesEndWith);
            }

            // The keys were collected first, so the hashtable is not written to while the loop
            // above is still enumerating it.
            for (int inParameterKeys = 0; inParameterKeys < parameterKeys.Count; inParameterKeys++)
            {
                hashtable[parameterKeys[inParameterKeys]] = newValue;
            }
        }

        public string GetAsString(string key)
        {
            if (!hashtable.ContainsKey(key))
            {
                throw new LanbeniaException("parameter \"" + key + "\" does not exist!");
            }

            return hashtable[key].ToString();
        }

        /// <summary>
        /// Text that is not a number or is out of range, such as "-1" or "4294967296", is rethrown
        /// as a LanbeniaException carrying the key, the value and the original message.
        /// </summary>
        public uint GetAsUInt32(string key)
        {
            if (!hashtable.ContainsKey(key))
            {
                throw new LanbeniaException("parameter \"" + key + "\" does not exist!");
            }

            try
            {
                return Convert.ToUInt32(hashtable[key]);
            }
            catch (Exception exception)
            {
                throw new LanbeniaException("could not convert parameter \"" + key + "\" with value \"" + hashtable[key] + "\" to UInt32: " + exception.Message);
            }
        }

        public int GetAsInt32(string key)
        {
            if (!hashtable.ContainsKey(key))
            {
                throw new LanbeniaException("parameter \"" + key + "\" does not exist!");
            }

            try
            {
                return Convert.ToInt32(hashtable[key]);
            }
            catch (Exception exception)
            {
                throw new LanbeniaException("could not convert parameter \"" + key + "\" with value \"" + hashtable[key] + "\" to Int32: " + exception.Message);
            }
        }

        public ushort GetAsUInt16(string key)
        {
            if (!hashtable.ContainsKey(key))
            {
                throw new LanbeniaException("parameter \"" + key + "\" does not exist!");
            }

            try
            {
                return Convert.ToUInt16(hashtable[key]);
            }
            catch (Exception exception)
            {
                throw new LanbeniaException("could not convert parameter \"" + key + "\" with value \"" + hashtable[key] + "\" to UInt16: " + exception.Message);
            }
        }

        /// <summary>
        /// Accepts "true" or "false" in any letter case, so "TRUE" gives true. Anything else,
        /// including "1", raises an exception that the catch wraps.
        /// </summary>
        public bool GetAsBool(string key)
        {
            if (!hashtable.ContainsKey(key))
            {
                throw new LanbeniaException("parameter \"" + key + "\" does not exist!");
            }

            try
            {
                if (hashtable[key].ToString().ToLower() != "true" && hashtable[key].ToString().ToLower() != "false")
                {
                    throw new System.Exception("invalid value");
                }

                return (hashtable[key].ToString().ToLower() == "true" ? true : false);
            }
            catch (Exception exception)
            {
                throw new LanbeniaException("could not convert parameter \"" + key + "\" with value \"" + hashtable[key] + "\" to bool: " + exception.Message);
            }
        }

        public long GetAsInt64(string key)
        {
            if (!hashtable.ContainsKey(key))
            {
                throw new LanbeniaException("parameter \"" + key + "\" does not exist!");
            }

            try
            {
                return Convert.ToInt64(hashtable[key]);
            }
            catch (Exception exception)
            {
                throw new LanbeniaException("could not convert parameter \"" + key + "\" with value \"" + hashtable[key] + "\" to Int64: " + exception.Message);
            }
        }
    }
}
