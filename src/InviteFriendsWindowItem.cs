/*
 * One avatar slot in the invite list. SetupAvatar shows a friend's name, marks the slot as filled
 * for the Next button, and loads the avatar image from its URL in a coroutine; Reset empties the
 * slot.
 */
using System.Collections;

using UnityEngine;

public class InviteFriendsWindowItem : MonoBehaviour
{
    [SerializeField] UITexture _avatar;
    [SerializeField] UILabel _name;

    public SocialManager.FriendInfo UserInfo { get; private set; }
    public bool UserSeted { get; private set; }

    public void Reset()
    {
        UserSeted = false;
        StopAllCoroutines();
        _avatar.mainTexture = null;
        _name.text = string.Empty;
    }

    public void SetupAvatar(SocialManager.FriendInfo i_)
    {
        UserInfo = i_;
        StopAllCoroutines();
        _avatar.mainTexture = null;
        _name.text = i_._userName;
        StartCoroutine(LoadImage(i_._userAvatar));
        // This is set just after the load starts, so the slot counts as filled before the image
        // arrives.
        UserSeted = true;
    }

    /// <summary>
    /// Stopped by Reset and SetupAvatar, so an earlier friend's load never overwrites the slot.
    /// </summary>
    IEnumerator LoadImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        _avatar.mainTexture = www.texture;
        _avatar.gameObject.SetActive(true);
    }
}
