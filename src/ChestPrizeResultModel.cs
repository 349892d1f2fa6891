/*
 * Maps a chest prize result from JSON; the "title" key fills image_small and "params" fills
 * contents.
 */
using Newtonsoft.Json;

[System.Serializable]
public class ChestPrizeResultModel
{
	public string id;
	[JsonProperty ("title")]
	public string image_small;
	[JsonProperty ("message")]
	public string message;
	[JsonProperty ("params")]
	public ChestContentModelParams contents = new ChestContentModelParams ();
}
