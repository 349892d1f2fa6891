/// <summary>
/// The reward of one games-played tier of the remote config: {"reward": {"resources": {"coins": n}}}.
/// </summary>
public class AppRemoteConfigNoobAssistRewards
{
	public class RewardResources
	{
		public int coins;
	}

	public class RewardData
	{
		public RewardResources resources = new RewardResources();
	}

	public RewardData reward = new RewardData();
}
