// Stand-in for the JSONObject library (the game's modified copy with i64): a JSON tree built by Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public float n;
	public long i64;
	public bool b;
	// the number as parsed, printed back as is
	double d;
	bool isInt;

	// Text that is not JSON gives a NULL object, as the library does outside strict mode.
	public JSONObject(string json)
	{
		if (string.IsNullOrEmpty(json)) return;
		JToken token;
		try
		{
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
			{
				token = JToken.ReadFrom(reader);
				while (reader.Read()) { if (reader.TokenType != JsonToken.Comment) throw new JsonReaderException("trailing text"); }
			}
		}
		catch (JsonException)
		{
			UnityEngine.Debug.LogWarning("JSONObject: improper JSON formatting: " + (json.Length > 200 ? json.Substring(0, 200) : json));
			return;
		}
		Fill(token);
	}

	JSONObject(JToken token) { Fill(token); }

	void Fill(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>();
				foreach (var p in ((JObject)token).Properties()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
				break;
			case JTokenType.Array:
				type = Type.ARRAY; list = new List<JSONObject>();
				foreach (var item in (JArray)token) list.Add(new JSONObject(item));
				break;
			case JTokenType.Integer:
				var v = ((JValue)token).Value;
				if (v is System.Numerics.BigInteger big) SetNumber((double)big, false);
				else SetNumber(Convert.ToInt64(v, CultureInfo.InvariantCulture), true);
				break;
			case JTokenType.Float:
				SetNumber(Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture), false);
				break;
			case JTokenType.String:
				type = Type.STRING; str = (string)token;
				break;
			case JTokenType.Boolean:
				type = Type.BOOL; b = (bool)token;
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	void SetNumber(double v, bool integer)
	{
		type = Type.NUMBER; d = v; isInt = integer; n = (float)v;
		i64 = integer ? (long)v : (double.IsNaN(v) || double.IsInfinity(v) ? 0 : (long)v);
	}

	public bool IsNull { get { return type == Type.NULL; } }
	public bool IsArray { get { return type == Type.ARRAY; } }

	public bool HasField(string name)
	{
		return type == Type.OBJECT && keys.IndexOf(name) >= 0;
	}

	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT) return null;
		int i = keys.IndexOf(name);
		return i < 0 ? null : list[i];
	}

	public string Print(bool pretty = false)
	{
		var sb = new StringBuilder();
		Write(sb, pretty, 0);
		return sb.ToString();
	}

	public override string ToString() { return Print(); }

	void Write(StringBuilder sb, bool pretty, int depth)
	{
		switch (type)
		{
			case Type.STRING: sb.Append(JsonConvert.ToString(str)); break;
			case Type.NUMBER:
				// Non-finite numbers print as null here, whereas the JSONObject library writes
				// them as quoted strings.
				if (isInt) sb.Append(i64.ToString(CultureInfo.InvariantCulture));
				else if (double.IsNaN(d) || double.IsInfinity(d)) sb.Append("null");
				else sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.OBJECT:
			case Type.ARRAY:
				bool obj = type == Type.OBJECT;
				sb.Append(obj ? '{' : '[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) sb.Append(',');
					if (pretty) sb.Append('\n').Append('\t', depth + 1);
					if (obj) sb.Append(JsonConvert.ToString(keys[i])).Append(pretty ? ": " : ":");
					list[i].Write(sb, pretty, depth + 1);
				}
				if (pretty && list.Count > 0) sb.Append('\n').Append('\t', depth);
				sb.Append(obj ? '}' : ']');
				break;
			default: sb.Append("null"); break;
		}
	}
}
