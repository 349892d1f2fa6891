/*
 * Shows one day of the daily award. SetupItemDay fixes the day number and its reward, and
 * SetupTodayDay then marks the day against the current one.
 */
using UnityEngine;

public class DailyAwardWindowItem : MonoBehaviour
{
	private const string _spriteCoin = "coin_nonumber";
	private const string _spriteVip = "squarebutton_vip";
	[SerializeField] private GameObject _check;
	[SerializeField] private UILabel _textDay;
	[SerializeField] private UILabel _textCoins;
	[SerializeField] private UISprite _imageCoins;
	[SerializeField] private UISprite _imageLabel;
	private int _day = 1;
	private bool _vip;

	public void SetupItemDay(int d)
	{
		_day = d;
		// Day 7 shows the VIP sprite and no coin text. Other days show the configured multiplier
		// times the day, so a multiplier of 50 on day 3 shows 150.
		_vip = (d == 7);
		_check.SetActive(false);
		_imageCoins.spriteName = _vip ? _spriteVip : _spriteCoin;
		_textCoins.text = !_vip ? string.Format("{0}", AppConfigManager.Instance.dailyAwatdWinCoinsPerDayMult * _day) : string.Empty;
	}

	public void SetupTodayDay(int d)
	{
		// Past days get a check mark, future days are dimmed to alpha 150, and the current day
		// stays opaque without a check. The day label is filled in later by replacing "#n" in the
		// translated text.
		_check.SetActive(_day < d);
		SetupColorAlpha((_day > d) ? 150 : 255);
		LangStorage.Translate("[dailyAwardWin_day]", (v) =>
			{
				_textDay.text = v.Replace("#n", string.Format("{0}", _day));
			});
	}

	private void SetupColorAlpha(float a)
	{
		_imageCoins.color = GetColorWithAlpha(_imageCoins.color, a);
		_textDay.color = GetColorWithAlpha(_textDay.color, a);
		_textCoins.color = GetColorWithAlpha(_textCoins.color, a);
	}

	private Color GetColorWithAlpha(Color c, float a)
	{
		c.a = a / 255f;
		return c;
	}
}
