/*
 * Typed reads from Hashtables such as parsed JSON. Each getter checks the key, accepts the
 * expected runtime type and sometimes a string to parse, and otherwise returns a default instead
 * of throwing. Callers cannot tell an absent key from a mismatched type.
 */
using System;
using System.Collections;
using System.Collections.Generic;


public static class HashtableUtils
{
	public static Hashtable GetHashtable(this Hashtable hashtable, string key)
	{
		if (hashtable.ContainsKey(key))
		{
			object obj = hashtable[key];
			if (obj is Hashtable)
			{
				return (Hashtable)obj;
			}
		}

		// The empty table is new and is not stored, so writes to it never reach the parent table.
		return new Hashtable();
	}

	public static ArrayList GetArrayList(this Hashtable hashtable, string key)
	{
		if (hashtable.ContainsKey(key))
		{
			object obj = hashtable[key];
			if (obj is ArrayList)
			{
				return (ArrayList)obj;
			}
		}

		return new ArrayList();
	}

    public static List<T> GetList<T>(this Hashtable hashtable, string key)
    {
        if (hashtable.ContainsKey(key))
        {
            object obj = hashtable[key];
            if (obj is ArrayList)
            {
                ArrayList list = (ArrayList)obj;
                List<T> result = new List<T>(list.Count);
                // Each element is cast to T in the foreach, so an element of another type throws.
                foreach (T value in list)
                {
                    result.Add(value);
                }
                return result;
            }
        }

        return new List<T>();
    }

	public static string GetString(this Hashtable hashtable, string key, string defaultValue = "")
	{
		if (hashtable.ContainsKey(key))
		{
			object obj = hashtable[key];
			if (obj is string)
			{
				return (string)obj;
			}
			else if (obj != null)
			{
				return obj.ToString();
			}
		}

		return defaultValue;
	}

	public static float GetFloat(this Hashtable hashtable, string key, float defaultValue = 0f)
	{
		if (hashtable.ContainsKey(key))
		{
			object obj = hashtable[key];

			// JsonFx will convert to double if the original was a float.
			if (obj is double)
			{
				return (float)(double)obj;
			}

			// Attempt to convert strings too.
			float val;
			if (obj is string && float.TryParse((string)obj, out val))
			{
				return val;
			}
		}

		return defaultValue;
	}

	public static int GetInt(this Hashtable hashtable, string key, int defaultValue = 0)
	{
		if (hashtable.ContainsKey(key))
		{
			object obj = hashtable[key];

			// JsonFx will convert to double always.
			if (obj is double)
			{
				// The cast truncates toward zero, so 2.7 gives 2 and -2.7 gives -2.
				return (int)(double)obj;
			}

			// Attempt to convert strings too.
			int val;
			if (obj is string && int.TryParse((string)obj, out val))
			{
				return val;
			}
		}

		return defaultValue;
	}

	public static bool GetBool(this Hashtable hashtable, string key, bool defaultValue = false)
	{
		if (hashtable.ContainsKey(key))
		{
			object obj = hashtable[key];

			if (obj is bool)
			{
				return (bool)obj;
			}

			// Attempt to convert strings too.
			bool val;
			// bool.TryParse ignores case, so "TRUE" reads as true.
			if (obj is string && bool.TryParse((string)obj, out val))
			{
				return val;
			}
		}
		
		return defaultValue;
	}

	public static DateTime GetDate(this Hashtable hashtable, string key)
	{
		if (hashtable.ContainsKey(key))
		{
			object obj = hashtable[key];
			if (obj is string)
			{
				string text = obj as string;

				// Everything from the first '.' onward is cut, and the rest is read as UTC. Absent
				// or unparseable values return DateTime.MinValue.
				int decimalPoint = text.IndexOf('.');
				if (decimalPoint >= 0)
				{
					text = text.Substring(0, decimalPoint);    // Remove decimal points as some dates have them when reading from file.
				}

				DateTime result;
				if (DateTime.TryParse(text, null, System.Globalization.DateTimeStyles.AssumeUniversal, out result))
				{
					return result;
				}
			}
		}

		return DateTime.MinValue;
	}

	public static void SetDate(this Hashtable hashtable, string key, DateTime date)
	{
		// The "s" pattern writes sortable date-time text without fractions, which GetDate can read
		// back.
		hashtable[key] = date.ToString("s");
	}

	public static T GetEnum<T>(this Hashtable hashtable, string key) where T: struct, IConvertible
	{
		try
		{
			// Parsing ignores case. An absent key, an unknown name or a failed parse yields the
			// first entry of Enum.GetValues, which is ordered by underlying value.
			return (T)Enum.Parse(typeof(T), GetString(hashtable, key, string.Empty), true);
		}
		catch (System.Exception)
		{
			return (T)Enum.GetValues(typeof(T)).GetValue(0);
		}
	}
}
