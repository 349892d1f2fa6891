using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The experience rules of the server config: {"level": global exp where that level starts, ...},
/// e.g. {"1":0,"2":100}. A level lasts until the next level's start; the highest has no end.
/// </summary>
public class UserExperienceDefinition
{
	private List<ExpLevel> _levels = new List<ExpLevel>();

	public void SetDefs(string json)
	{
		Dictionary<int, int> rules = JsonConvert.DeserializeObject<Dictionary<int, int>>(json);
		List<int> numbers = new List<int>(rules.Keys);
		numbers.Sort();

		_levels = new List<ExpLevel>();
		for (int i = 0; i < numbers.Count; i++)
		{
			ExpLevel level = new ExpLevel();
			level.Number = numbers[i];
			level.MinGlobalExp = rules[numbers[i]];
			level.MaxGlobalExp = i + 1 < numbers.Count ? rules[numbers[i + 1]] : int.MaxValue;
			_levels.Add(level);
		}
	}

	/// <summary>
	/// The level whose range holds the experience; null when none does.
	/// </summary>
	public ExpLevel FindLevelWithExp(int exp)
	{
		foreach (ExpLevel level in _levels)
		{
			if (level.Containes(exp))
			{
				return level;
			}
		}
		return null;
	}
}
