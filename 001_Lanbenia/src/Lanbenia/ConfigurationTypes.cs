/*
 * Keeps configuration keys, each with a type name and a default value, in two hashtables keyed by
 * the same name. A set can be built from, or written back to, a parameter string of
 * comma-separated entries shaped name=type#default. Sets from several sources are merged with
 * AddConfig, which rejects a name already present.
 */
using System;
using System.Collections;
using System.Text;

namespace Lanbenia
{
    public class ConfigurationTypes
    {
        /// <summary>
        /// Every add in this class writes one entry to each table under the same key.
        /// </summary>
        Hashtable types = new Hashtable();
        Hashtable defaultValues = new Hashtable();


        /// <summary>
        /// e.g. "a=UInt32#5,b=bool#true," drops the trailing comma, then yields a with type UInt32
        /// and default 5, and b with bool and true. An entry without exactly one = and one #
        /// throws, so an empty string throws too. A repeated name throws ArgumentException from
        /// Hashtable.Add.
        /// </summary>
        public ConfigurationTypes(String parameterString)
        {
            // ignore ',' at end
	        if (parameterString.EndsWith(","))
            {
	            parameterString = parameterString.Substring(0,parameterString.Length-1);
            }

	        String[] entries = parameterString.Split( new Char[] {','} );

	        for (int i=0; i<entries.Length; i++)
	        {
		        String[] nameAndValue = entries[i].Split(new Char[] { '=' });
		        if (nameAndValue.Length != 2)
		        {
                    throw new LanbeniaException("invalid parameter string: " + entries[i], LanbeniaException.ExceptionCause.Unspecified);
		        }
                String key = nameAndValue[0];
		        String value = nameAndValue[1];

		        String[] typeAndDefault = value.Split( new Char[] {'#'} );
		        if (typeAndDefault.Length != 2)
		        {
                    throw new LanbeniaException("invalid parameter string: " + entries[i], LanbeniaException.ExceptionCause.Unspecified);
		        }
		        String type = typeAndDefault[0];
		        String defaultValue = typeAndDefault[1];

                types.Add(key, type);
                defaultValues.Add(key, defaultValue);
	        }
        }


        public ConfigurationTypes()
        {
        }


        public String ToParameterString()
        {
	        StringBuilder sb = new StringBuilder();

	        // Order follows Hashtable enumeration, not insertion. The trailing comma left at the
	        // end is accepted by the parsing constructor.
	        foreach (DictionaryEntry pair in types)
	        {
		        sb.Append(pair.Key.ToString());
		        sb.Append("=");
		        sb.Append(pair.Value.ToString());
		        sb.Append("#");
		        sb.Append(defaultValues[pair.Key.ToString()]);
		        sb.Append(",");
	        }

	        return sb.ToString();
        }


        public Hashtable GetTypes()
        {
            // Returns the live table, so changes made by a caller affect this set.
            return types;
        }


        public Hashtable GetDefaultValues()
        {
            return defaultValues;
        }


        public String GetDefaultValue(String name)
        {
            // The name must be present: a missing key yields null, and ToString then throws.
            return defaultValues[name].ToString();
        }


        public void AddConfig(String name, String type, String defaultValue = "" )
        {
	        if (types.ContainsKey(name))
	        {
                throw new LanbeniaException("key \"" + name + "\" already exists!", LanbeniaException.ExceptionCause.Unspecified);
	        }
	
	        types[name] = type;
            defaultValues[name] = defaultValue;
        }


        public void AddConfig(ConfigurationTypes configurationTypes)
        {
            if (configurationTypes != null)
            {
                foreach (DictionaryEntry pair in configurationTypes.GetTypes())
                {
                    // A name shared with this set throws partway, leaving the earlier entries
                    // already added.
                    AddConfig(pair.Key.ToString(), pair.Value.ToString(), configurationTypes.GetDefaultValue(pair.Key.ToString()));
                }
            }
        }




    }
}
