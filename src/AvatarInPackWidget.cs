/*
 * Drives one avatar tile in a pack. Setup stores the avatar id and press callback, gates the
 * change button by the hero's level and by availability, and keeps the "worn" marker in sync with
 * the player's current avatar. It does that through a change subscription, which OnDestroy
 * removes. LoadAvatar must come after Setup because it reads the stored id; it fetches the remote
 * sprite and reports back once the texture is shown and the loader hidden.
 */
using UnityEngine;
using System;


using Random = UnityEngine.Random;

public class AvatarInPackWidget : MonoBehaviour
{
    [SerializeField] UITexture texture;
    [SerializeField] UISprite loader;
    [SerializeField] UIButton changeAvatarButton;
    [SerializeField] GameObject isWearedLable;
    [SerializeField] GameObject needLevelGO;
    [SerializeField] UILabel needLevelLable;

    Action<string> onPressChangeAvatar;
    string avatarId;

    UIActionsHelper actionsHelper = new UIActionsHelper();

    void Awake()
    {
        actionsHelper.SubscribeToOnPressEvent(changeAvatarButton, OnPressChangeAvatarButton);
    }

    void OnDestroy()
    {
        actionsHelper.UnSubscribeToOnPressEvent(changeAvatarButton, OnPressChangeAvatarButton);
        // If the manager singleton is already null during teardown, the model unsubscribe is
        // skipped.
        if(Singleton<PlayerModelManager>.Instance == null)
            return;
        Singleton<PlayerModelManager>.Instance.skinPacksModel.curAvatarId.Changed -= OnChangeCurAvatarModel;
    }

    public void Setup(string _avatarId, bool isAvailable, Action<string> onChangeCallback)
    {
        avatarId = _avatarId;

        // Clearing before adding keeps a single callback when a pooled tile is set up again, so
        // only the latest owner is notified on press.
        onPressChangeAvatar = null;
        onPressChangeAvatar += onChangeCallback;

        texture.mainTexture = null;
        NGUITools.SetActive(loader.gameObject, true);
        // A hero below the avatar's needLevel gets the level badge and a disabled button whatever
        // isAvailable says; for example, level 4 against needLevel 5 shows "5".
        if (Singleton<Hero>.Instance.CurrentLevel.Number < Singleton<DefinitionsManager>.Instance.avatarsDefinition.avatars[_avatarId].needLevel)
        {
            NGUITools.SetActive(needLevelGO, true);
            needLevelLable.text = Singleton<DefinitionsManager>.Instance.avatarsDefinition.avatars[_avatarId].needLevel.ToString();
            SetAvailable(false);
        }
        else
        {
            NGUITools.SetActive(needLevelGO, false);
            SetAvailable(isAvailable);
        }

        // Passing the current id as both old and new value sets the worn marker at once, before
        // any change event arrives.
        OnChangeCurAvatarModel(new ExtendedInteger.ExtendedIntegerEventArgs(Singleton<PlayerModelManager>.Instance.skinPacksModel.curAvatarId.Value,
            Singleton<PlayerModelManager>.Instance.skinPacksModel.curAvatarId.Value));
        Singleton<PlayerModelManager>.Instance.skinPacksModel.curAvatarId.Changed += OnChangeCurAvatarModel;
    }
    public void UpdateState(bool isAvailable)
    {

        // Applies the same level rule as Setup, folded into one condition; the level badge itself
        // is not touched here.
        SetAvailable(isAvailable && Singleton<Hero>.Instance.CurrentLevel.Number >= Singleton<DefinitionsManager>.Instance.avatarsDefinition.avatars[avatarId].needLevel);
        OnChangeCurAvatarModel(new ExtendedInteger.ExtendedIntegerEventArgs(Singleton<PlayerModelManager>.Instance.skinPacksModel.curAvatarId.Value,
          Singleton<PlayerModelManager>.Instance.skinPacksModel.curAvatarId.Value));
    }
    Action OnTextureLoadedCallback;
    public void LoadAvatar(Action _OnTextureLoadedCallback)
    {
        OnTextureLoadedCallback = _OnTextureLoadedCallback;
        AvatarDefinition avatardef = Singleton<DefinitionsManager>.Instance.avatarsDefinition.avatars[avatarId];
        // OnTextureLoaded runs when the sprite at the device-specific URL arrives; the loader
        // Setup turned on stays visible until then.
        SpriteRemoteManager.SetupRemoteSprite(avatardef.GetAvatarUrlByDevice(), OnTextureLoaded);
    }
    void OnTextureLoaded(Sprite tex, string url)
    {
        texture.mainTexture = tex.texture;
        NGUITools.SetActive(loader.gameObject, false);
        if(OnTextureLoadedCallback != null)
            OnTextureLoadedCallback();
    }

    void SetAvailable(bool isAvailable)
    {
        // Only the button component's enabled flag changes; the tile itself stays visible.
        changeAvatarButton.enabled = isAvailable;
    }

    void OnPressChangeAvatarButton()
    {
        if (onPressChangeAvatar != null)
        {
            onPressChangeAvatar(avatarId);
        }
    }

    void OnChangeCurAvatarModel(ExtendedInteger.ExtendedIntegerEventArgs newAvatarId)
    {
        // curAvatarId holds an integer while avatar ids are strings, so the match goes through
        // ToString: value 7 marks the tile whose id is "7".
        NGUITools.SetActive(isWearedLable, newAvatarId.NewValue.ToString() == avatarId);
    }
}
