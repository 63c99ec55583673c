/*
 * Stand-in for the Yodo1 SDK's JSON reader: objects become Dictionary<string, object>, arrays
 * List<object>, whole numbers long and other numbers double, as the callers cast them.
 * A stand-in over Newtonsoft.Json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Yodo1JSON
{
	public class JSONObject
	{
		public static object Deserialize(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			try
			{
				return ToPlain(JToken.Parse(json));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
			case JTokenType.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JProperty property in ((JObject)token).Properties())
				{
					dict[property.Name] = ToPlain(property.Value);
				}
				return dict;
			case JTokenType.Array:
				List<object> list = new List<object>();
				foreach (JToken item in (JArray)token)
				{
					list.Add(ToPlain(item));
				}
				return list;
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return ((JValue)token).Value;
			}
		}
	}
}
