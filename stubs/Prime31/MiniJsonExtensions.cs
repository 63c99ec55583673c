/*
 * Stand-in for Prime31's MiniJSON extension methods: JSON text to and from Hashtable/ArrayList,
 * with every number read as a double, as HashtableUtils and the other callers expect.
 * A stand-in over Newtonsoft.Json.
 */
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJsonExtensions
{
	/// <summary>Parses a JSON object; null when the text is empty or not an object.</summary>
	public static Hashtable hashtableFromJson(this string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}
		return ToPlain(ParseToken(json)) as Hashtable;
	}

	public static string toJson(this Hashtable obj)
	{
		return toJson((object)obj);
	}

	public static string toJson(this object obj)
	{
		return JsonConvert.SerializeObject(obj);
	}

	static JToken ParseToken(string json)
	{
		using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
		{
			return JToken.ReadFrom(reader);
		}
	}

	static object ToPlain(JToken token)
	{
		switch (token.Type)
		{
		case JTokenType.Object:
			Hashtable table = new Hashtable();
			foreach (JProperty property in ((JObject)token).Properties())
			{
				table[property.Name] = ToPlain(property.Value);
			}
			return table;
		case JTokenType.Array:
			ArrayList list = new ArrayList();
			foreach (JToken item in (JArray)token)
			{
				list.Add(ToPlain(item));
			}
			return list;
		case JTokenType.Integer:
		case JTokenType.Float:
			return System.Convert.ToDouble(((JValue)token).Value);
		case JTokenType.Null:
		case JTokenType.Undefined:
			return null;
		default:
			return ((JValue)token).Value;
		}
	}
}
