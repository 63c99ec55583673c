/*
 * Stand-in for Prime31's JSON helpers: a JSON object to Dictionary<string, object>. Nested
 * objects keep their JSON form (their ToString is JSON text, which callers parse again); other
 * values are plain strings, numbers and bools. A stand-in over Newtonsoft.Json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Prime31
{
	public static class JsonExtensions
	{
		public static Dictionary<string, object> dictionaryFromJson(this string json)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			if (string.IsNullOrEmpty(json))
			{
				return result;
			}
			foreach (JProperty property in JObject.Parse(json).Properties())
			{
				JValue value = property.Value as JValue;
				result[property.Name] = value != null ? value.Value : property.Value.ToString(Formatting.None);
			}
			return result;
		}
	}
}
