using System.Collections;

using UnityEngine;

public class InviteFriendsWindowItem : MonoBehaviour
{
    [SerializeField] UITexture _avatar;
    [SerializeField] UILabel _name;

    public SocialManager.FriendInfo UserInfo { get; private set; }
    public bool UserSeted { get; private set; }

    /// <summary>
    /// Clears the slot so OnButtonNext skips it; UserInfo keeps its previous value.
    /// </summary>
    public void Reset()
    {
        UserSeted = false;
        _avatar.mainTexture = null;
        _name.text = string.Empty;
    }

    public void SetupAvatar(SocialManager.FriendInfo i_)
    {
        UserInfo = i_;
        _avatar.mainTexture = null;
        _name.text = i_._userName;
        StartCoroutine(LoadImage(i_._userAvatar));
        UserSeted = true;
    }

    /// <summary>
    /// A load started for an earlier friend can finish after SetupAvatar is called again and
    /// overwrite the newer texture.
    /// </summary>
    IEnumerator LoadImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        _avatar.mainTexture = www.texture;
        _avatar.gameObject.SetActive(true);
    }
}
