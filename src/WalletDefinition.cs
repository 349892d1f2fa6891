/// <summary>
/// One wallet (collectable resource) of the server config.
/// </summary>
[System.Serializable]
public class WalletDefinition
{
	public string image;
}
