using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The wallets of the server config: {"walletId": {image}, ...}.
/// </summary>
public class WalletsDefinition
{
	public Dictionary<string, WalletDefinition> wallets = new Dictionary<string, WalletDefinition>();

	public void SetDefs(string json)
	{
		wallets = JsonConvert.DeserializeObject<Dictionary<string, WalletDefinition>>(json);
	}

	/// <summary>
	/// Null for a wallet id the config does not have.
	/// </summary>
	public string GetWalletImageUrl(string resourceId)
	{
		WalletDefinition wallet;
		return wallets.TryGetValue(resourceId, out wallet) ? wallet.image : null;
	}
}
