/*
 * Renders the leaderboard in a fixed list of labels, with crown objects for VIP players. An extra
 * row shows the hero when the hero ranks below the list. UpdateLeadersBoard rebuilds everything
 * from its arrays. Awake and ResetLeaderboard clear the board by passing empty arrays. Awake also
 * saves the extra row's default position so it can be moved back.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class LeaderboardController : Singleton<LeaderboardController>
{
	public Color _colorLabelHero;
	public Color _colorLabelNormal;
	public Color _colorLabelVip;

	public List<Text> _leaderboardLabels = new List<Text>();
	public List<GameObject> _leaderboardCrows = new List<GameObject>();

	public Text _leaderboardExtraLabel;
	public GameObject _leaderboardExtraCrow1;
	public GameObject _leaderboardExtraCrow2;
	public GameObject _leaderboardExtraCrow3;
	public GameObject _leaderboardDots;

	Vector3 _extraLabelPos = new Vector3();

	string[] _leaders;

	void Awake()
	{
		_leaders = new string[0];
		_extraLabelPos = _leaderboardExtraLabel.transform.localPosition;
		UpdateLeadersBoard(_leaders, new bool[0]);
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// newLeaders and vip are indexed from 0, while heroPlace is 1-based. vip needs an entry for
	/// each non-empty leader within the label count. _leaderboardCrows must be at least as long as
	/// _leaderboardLabels.
	/// </summary>
	public void UpdateLeadersBoard(string[] newLeaders, bool[] vip, int heroPlace = -1, string heroName = "")
	{
		_leaders = newLeaders;

		int count = _leaders.Count();

		for (int i = 0; i < _leaderboardLabels.Count; i++)
		{
			Text label = _leaderboardLabels[i];
			GameObject crow = _leaderboardCrows[i];

			if (i < count && _leaders[i]!=null && _leaders[i].Length != 0)
			{
				bool isVip = vip[i];
				bool isHero = heroPlace == i + 1;

				if (!label.gameObject.GetActive())
				{
					label.gameObject.SetActive(true);
				}

				crow.gameObject.SetActive(isVip);

				string vipStr = isVip ? "    " : string.Empty;
				label.text = (i + 1).ToString() + ". " + vipStr + _leaders[i].Trim();

				if (isHero)
					label.color = _colorLabelHero;
				else if (isVip)
					label.color = _colorLabelVip;
				else
					label.color = _colorLabelNormal;
			}
			else
			{
				label.gameObject.SetActive(false);
				crow.gameObject.SetActive(false);
			}
		}

		bool isVipHero = Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive();
		_leaderboardExtraCrow1.SetActive(false);
		_leaderboardExtraCrow2.SetActive(false);
		_leaderboardExtraCrow3.SetActive(false);
		_leaderboardExtraLabel.gameObject.SetActive(false);
		_leaderboardDots.SetActive(false);

		// The hero row appears only when the list is full and heroPlace is past the last label. A
		// place inside the list is marked by label colour instead.
		if (newLeaders.Count() < _leaderboardLabels.Count)
		{
			_leaderboardExtraLabel.gameObject.SetActive(false);
			_leaderboardDots.SetActive(false);
		}
		else if (heroPlace > _leaderboardLabels.Count)
		{
			string vipStr = isVipHero ? "   " : string.Empty;
			// True for places ending in 1 or from 10 to 19, which use the third crown. Other
			// places up to 10 use the first crown, and higher ones the second. With 5 labels,
			// place 7 uses crown 1, 11 uses crown 3, and 25 uses crown 2.
			bool russianPalcesFix = (heroPlace % 10) == 1 || (heroPlace < 20 && heroPlace > 9);
			
			_leaderboardExtraCrow1.SetActive(!russianPalcesFix && isVipHero && !(heroPlace > 10));
			_leaderboardExtraCrow2.SetActive(!russianPalcesFix && isVipHero && heroPlace > 10);
			_leaderboardExtraCrow3.SetActive(russianPalcesFix && isVipHero);

			_leaderboardExtraLabel.gameObject.SetActive(true);
			_leaderboardExtraLabel.text = heroPlace + ". " + vipStr + heroName.Trim();
			_leaderboardExtraLabel.color = _colorLabelHero;		

			// If the hero comes right after the last label, the dots are hidden and the row moves
			// one label spacing past the last label. That spacing is measured from the last two
			// labels, so at least two are needed. Otherwise the dots show and the row returns to
			// its saved position.
			if (_leaderboardLabels.Count + 1 == heroPlace)
			{
				_leaderboardDots.SetActive(false);
				int c = _leaderboardLabels.Count;
				float lableH = _leaderboardLabels[c - 1].transform.localPosition.y - _leaderboardLabels[c - 2].transform.localPosition.y;
				Vector3 pos = _leaderboardLabels[c - 1].transform.localPosition;
				pos.y += lableH;
				_leaderboardExtraLabel.transform.localPosition = pos;
			}
			else
			{
				_leaderboardDots.SetActive(true);
				_leaderboardExtraLabel.transform.localPosition = _extraLabelPos;
			}

			// Only the first two extra crowns follow the row's height; the third is not moved.
			Vector3 pos3 = _leaderboardExtraCrow1.transform.localPosition;
			pos3.y = _leaderboardExtraLabel.transform.localPosition.y;
			_leaderboardExtraCrow1.transform.localPosition = pos3;

			pos3 = _leaderboardExtraCrow2.transform.localPosition;
			pos3.y = _leaderboardExtraLabel.transform.localPosition.y;
			_leaderboardExtraCrow2.transform.localPosition = pos3;
		}
	}

	public void ResetLeaderboard()
	{
		UpdateLeadersBoard(new string[0], new bool[0]);
	}

	#region DEbug
	public void DebugT1()
	{
	}


	#endregion


}
