using Newtonsoft.Json;

public static class JsonUtils
{
	/// <summary>
	/// Newtonsoft deserialization; an empty or null payload gives default(T).
	/// </summary>
	public static T GetObjectFromJson<T>(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return default(T);
		}
		return JsonConvert.DeserializeObject<T>(json);
	}
}
