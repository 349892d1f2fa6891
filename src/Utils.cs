using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;

public static class Utils
{
	private static readonly Regex UnicodeEscape = new Regex(@"\\u([0-9a-fA-F]{4})");

	/// <summary>
	/// Turns \uXXXX escapes left in server text into their characters; other text is unchanged.
	/// </summary>
	public static string DecodeUTF(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		return UnicodeEscape.Replace(text, m => ((char)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber)).ToString());
	}

	/// <summary>
	/// A flat JSON object of string values, e.g. {"user_id":"42"}.
	/// </summary>
	public static string FromDictionaryToJson(Dictionary<string, string> values)
	{
		return JsonConvert.SerializeObject(values);
	}

	/// <summary>
	/// A JSON array of strings, e.g. ["1","2"].
	/// </summary>
	public static string FromListToJsonArray(List<string> values)
	{
		return JsonConvert.SerializeObject(values);
	}

	/// <summary>
	/// Tablet-shaped screens are the squarer ones: long side at most 1.5 times the short side
	/// (4:3 and 3:2 screens count, 16:9 phones do not).
	/// </summary>
	public static bool IsTabletByProportions()
	{
		float longSide = Mathf.Max(Screen.width, Screen.height);
		float shortSide = Mathf.Min(Screen.width, Screen.height);
		return shortSide > 0 && longSide / shortSide <= 1.5f;
	}
}
