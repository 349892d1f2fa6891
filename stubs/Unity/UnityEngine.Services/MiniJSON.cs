// Stand-in for the MiniJSON bundled with Unity Ads: JSON text to Dictionary/List trees, through Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Advertisements.MiniJSON
{
	public static class Json
	{
		// Objects become Dictionary<string, object>, arrays List<object>, numbers long or double; bad text gives null.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
					return Convert(JToken.ReadFrom(reader));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Convert(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var dict = new Dictionary<string, object>();
					foreach (var p in ((JObject)token).Properties()) dict[p.Name] = Convert(p.Value);
					return dict;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (var item in (JArray)token) list.Add(Convert(item));
					return list;
				case JTokenType.Integer:
					var v = ((JValue)token).Value;
					return v is System.Numerics.BigInteger big ? (object)(double)big : System.Convert.ToInt64(v);
				case JTokenType.Float: return System.Convert.ToDouble(((JValue)token).Value);
				case JTokenType.String: return (string)token;
				case JTokenType.Boolean: return (bool)token;
				default: return null;
			}
		}
	}
}
