/// <summary>
/// One hat of the server config; id is its key there.
/// </summary>
[System.Serializable]
public class HatDefinition
{
	public string id;
	public string title;
	public string desc;
	public string image;
	public bool soldOut;
}
