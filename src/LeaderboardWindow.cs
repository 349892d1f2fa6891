/*
 * Fills a fixed set of leaderboard rows from parallel arrays of names and VIP flags. Rows whose
 * name is missing or empty are hidden, VIP rows get a crown, and the hero's row is recolored. A
 * heroPlace above 8 also fills a separate extra row with the hero's name, place and own VIP crown.
 * ResetLeaderboard, called from Start, hides every row by passing empty arrays.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardWindow : Singleton <LeaderboardWindow>
	{
		public GameObject _window;
		[System.Serializable]
		public class LeaderItem
		{
		public GameObject Object;
		public UILabel Name;
		public UISprite Crown;
		public UILabel Place;
		}
		public List <LeaderItem> _leaderItems = new List <LeaderItem> ();
		const string _crownSprite = "crownIco";
		const string _crownVoid = "void";
		const int _crownX = 52;
		const int _crownY = 37;

		public Color _colorLabelHero;
		public Color _colorLabelNormal;
		public Color _colorLabelVip;

		public LeaderItem _leaderExtra;
		public GameObject _leaderboardDots;
		string[] _leaders;
		void Start ()
		{
				ResetLeaderboard ();

		}

		public void UpdateLeadersBoard (string[] newLeaders, bool[] vip, int heroPlace = -1, string heroName = "")
		{
				_leaders = newLeaders;

				var arrayLenght = _leaders.Length;

				for (int i = 0; i < _leaderItems.Count; i++) {
						var l = _leaderItems [i];
						if (i < arrayLenght && _leaders [i] != null && _leaders [i].Length > 0) {
								l.Object.SetActive (true);
								// vip is indexed alongside the names, so it needs an entry for
								// every shown row.
								bool v = vip [i];
								// heroPlace is 1-based, so place 1 matches row index 0, and the
								// default -1 matches no row.
								bool h = heroPlace == i + 1;
								if (v) {
										l.Crown.width = _crownX;
										l.Crown.height = _crownY;
										l.Crown.spriteName = _crownSprite;
										l.Name.color = _colorLabelVip;
								} else {
										// Non-VIP rows keep a 2-wide placeholder sprite in place
										// of the crown.
										l.Crown.width = 2;
										l.Crown.height = _crownY;
										l.Crown.spriteName = _crownVoid;
										l.Name.color = _colorLabelNormal;
								}
								// The hero color is applied last, so it overrides the VIP or
								// normal color.
								if (h) {
										l.Name.color = _colorLabelHero;
								}
								l.Name.text = _leaders [i].Trim ();
						} else {
								l.Object.SetActive (false);
						}
				}
				if (heroPlace > 8) {
            if (PlayerModelManager.Instance.vipStatusModel.GetIsVipActive()) {
								_leaderExtra.Crown.width = _crownX;
								_leaderExtra.Crown.spriteName = _crownSprite;
						} else {
								_leaderExtra.Crown.width = 2;
								_leaderExtra.Crown.spriteName = _crownVoid;
						}
						_leaderExtra.Name.color = _colorLabelHero;
						_leaderExtra.Name.text = heroName.Trim ();
						_leaderExtra.Place.text = string.Format("{0}", heroPlace);

				}
		}

		public void ResetLeaderboard ()
		{
				_leaders = new string[0];

				UpdateLeadersBoard (_leaders, new bool[0]);
		}
}
