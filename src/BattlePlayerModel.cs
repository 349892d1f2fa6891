/*
 * Plain data for one battle player: identity, appearance, level, clan and boosts.
 */
using System.Collections.Generic;

public class BattlePlayerModel
{
	public byte playerId;
	public byte emotion;
	public byte avatar;
	public ushort level;
	public byte hat;
	public byte side;
	public byte bottom;
	public string name;
	public string clan;
	public bool hasVip;
	public List<int> boosts;
	/// <summary>
	/// Name "Rex" at level 7 yields "Rex [7]".
	/// </summary>
	public string nameWithLevel { get { return string.Format("{0} [{1}]", this.name, this.level); } }
}
