using UnityEngine;

[System.Serializable]
public class ExpLevel
{
	public int Number { get; set; }

	/// <summary>
	/// Минимальный порог опыта уровня относительно текущего уровня. Всегда 0
	/// </summary>
	/// value
	public int MinLocalExp
	{
		get { return 0; }
	}

	/// <summary>
	/// Максимальный порог опыта уровня относительно текущего уровня
	/// </summary>
	/// value
	public int MaxLocalExp
	{
		// Global 100–250 gives a local range of 0–150.
		get { return MaxGlobalExp - MinGlobalExp; }
	}

	/// <summary>
	/// Глабальный нижний порог опыта
	/// </summary>
	/// value
	public int MinGlobalExp { get; set; }

	/// <summary>
	/// Глабальный верхний порог опыта
	/// </summary>
	/// value
	public int MaxGlobalExp { get; set; }


	/// <summary>
	/// The range is half-open. For example, 100–200 holds 100 through 199, so neighbours sharing a
	/// bound never both match.
	/// </summary>
	public bool Containes(int experience)
	{
		return MinGlobalExp <= experience && MaxGlobalExp > experience;
	}
}
