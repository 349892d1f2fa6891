using System.Text.RegularExpressions;

/// <summary>
/// Masks banned words in player names with asterisks, one per letter, whatever their case.
/// </summary>
public static class CensorMng
{
	private static readonly string[] BannedWords = { "idiot", "stupid", "moron" };

	public static string Censore(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		foreach (string word in BannedWords)
		{
			text = Regex.Replace(text, Regex.Escape(word), m => new string('*', m.Length), RegexOptions.IgnoreCase);
		}
		return text;
	}
}
