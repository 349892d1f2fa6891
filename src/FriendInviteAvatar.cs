/*
 * Represents one friend slot in an invite list. SetupAvatar stores the friend info, shows the slot
 * with the default sprite and the name, and starts a coroutine that downloads the avatar URL and
 * swaps in the loaded texture. ResetAndHideAvatar marks the slot empty and hides it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FriendInviteAvatar : MonoBehaviour
{
	public bool _userSetted = false;
	public SocialManager.FriendInfo _userInfo;

	public Sprite _defSprite;

	public GameObject _main;
	public Toggle _toggle;
	public Image _avatar;
	public Text _name;

	
	
	public void ResetAndHideAvatar()
	{
		_userSetted = false;
		_main.SetActive(false);
	}

	public void SetupAvatar(SocialManager.FriendInfo i_)
	{
		_userSetted = true;
		_userInfo = i_;

		_main.SetActive(true);

		_avatar.sprite = _defSprite;

		_name.text = i_._userName;
		StartCoroutine(LoadImage(i_._userAvatar));
	}

	IEnumerator LoadImage(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		Texture2D t = www.texture;
		Rect rec = new Rect(0, 0, t.width, t.height);
		// Pivot at the bottom-left corner, one pixel per unit.
		_avatar.sprite = Sprite.Create(t, rec, new Vector2(0, 0),1f);
	}

	public void SetPosition(float x_)
	{
		Vector3 p = gameObject.transform.localPosition;
		p.x = x_;
		gameObject.transform.localPosition = p;
	}

	public bool GetIsChecked()
	{
		return true;
	}

	public void OnToogleChange()
	{

	}

	
}
