/// <summary>
/// Keeps the best score of the current round and the best score of earlier rounds; UpdateScore only
/// ever raises currentScore.
/// </summary>
public class ScoreModel
{
	public int prevRoundScore { get; private set; }
	public int currentScore { get; private set; }

	public void UpdateScore(int score)
	{
		if (score > this.currentScore)
			this.currentScore = score;
	}

	public void ResetScoreOnGameStart()
	{
		this.prevRoundScore = 0;
		this.currentScore = 0;
	}

	public void ResetScore()
	{
		// prevRoundScore becomes the larger of the two: prev 50 and current 80 give 80, then a
		// later current of 30 leaves it at 80.
		if (currentScore > prevRoundScore)
		{
			this.prevRoundScore = currentScore;
		}
		currentScore = 0;
	}
}
