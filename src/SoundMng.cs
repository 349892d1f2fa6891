/*
 * Plays sound effects and fades the background music between a menu track and a game track. The
 * static event methods pick a clip and pass it to PlayInQuoue, which rotates through a pool of
 * audio sources so several effects can overlap. OnGameStarted and OnGameFinished only set a shared
 * static target clip. Update then fades the current music out, swaps in the target and fades it
 * back up. Configure turns the profile's sound and music switches into mute flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundMng : Singleton<SoundMng>
{
    /// <summary>
    /// Ceiling for the fade-in in Update: the music volume stops rising once it reaches this value.
    /// </summary>
    const float _maxBackgroundVolume = 0.6f;

    public AudioSource _auidoSourceBackground;
    public AudioClip _eatDot;
    public AudioClip _eatPlayer;
    public AudioClip _playerEject;
    public AudioClip _playerDevide;
    public AudioClip _buttonTap;
    public AudioClip _playerExplode;
    public AudioClip _playerCoin;
    public AudioClip _bgMenu;
    public AudioClip _bgGame;

    public float _volumeChangeSpeed = 1f;


    public List<AudioSource> _auidoSourceQuoue = new List<AudioSource>();
    public List<AudioClip> _eatBonus = new List<AudioClip>();

    int _quoueIndex;
    static AudioClip _nextBackgroundSound = null;


    /// <summary>
    /// The index is advanced before use. With three sources the first effect plays on source 1,
    /// then 2, then 0, and a source still playing is cut off when its turn comes round again.
    /// </summary>
    void PlayInQuoue(AudioClip _c)
    {
        _quoueIndex++;
        if(_quoueIndex >= _auidoSourceQuoue.Count)
        {
            _quoueIndex = 0;    
        }
        _auidoSourceQuoue[_quoueIndex].clip = _c;
        _auidoSourceQuoue[_quoueIndex].Play();

    }

    protected override void Awake()
    {
        base.Awake();
        // Mute flags are set only here and in Configure, so Configure has to run again before
        // changed profile switches take effect.
        SoundMng.Instance.Configure();
    }

	public void Configure( )
    {
        for(int i = 0; i < _auidoSourceQuoue.Count; i++)
        {
            _auidoSourceQuoue[i].mute = !PlayerProfile.GetSoundIsEnabled();
        }
        _auidoSourceBackground.mute = !PlayerProfile.GetMusicIsEnabled();

	}


    void Update()
    {

        if(_nextBackgroundSound != null && _auidoSourceBackground.clip != _nextBackgroundSound)
        {
           // At speed 1, a volume of 0.6 takes about 0.6 seconds to fall below 0.01. The clip is
           // then swapped and started at that low volume, and the branch below fades it back up.
           if(_auidoSourceBackground.volume > 0.01f)
            {
                  _auidoSourceBackground.volume -= Time.deltaTime*_volumeChangeSpeed;
            }
            else
            {
                _auidoSourceBackground.clip = _nextBackgroundSound;
                _auidoSourceBackground.Play();
            }
        }
        else if(_auidoSourceBackground.clip == _nextBackgroundSound && _auidoSourceBackground.volume < _maxBackgroundVolume)
        {
            _auidoSourceBackground.volume += Time.deltaTime * _volumeChangeSpeed;
        }
    }

    public static void OnGameStarted()
    {
        _nextBackgroundSound = SoundMng.Instance._bgGame;
    }
    public static void OnGameFinished()
    {
        _nextBackgroundSound = SoundMng.Instance._bgMenu;
    }

    public static void OnPlayerEatBonus()
    {
        int index = UnityEngine.Random.Range(0,SoundMng.Instance._eatBonus.Count);
        SoundMng.Instance.PlayInQuoue(SoundMng.Instance._eatBonus[index]);
    }

	public static void OnPlayerEatFood()
	{
		SoundMng.Instance.PlayInQuoue(SoundMng.Instance._eatDot);
	}

    public static void OnPlayerEatSpike()
    {
        SoundMng.Instance.PlayInQuoue(SoundMng.Instance._eatPlayer);
    }

	public static void OnPlayerEatBurp()
	{
		SoundMng.Instance.PlayInQuoue(SoundMng.Instance._eatDot);
	}

	public static void OnPlayerEatPlayer()
	{
		SoundMng.Instance.PlayInQuoue(SoundMng.Instance._eatPlayer);
	}

    public static void OnPlayerShoot()
    {
        SoundMng.Instance.PlayInQuoue(SoundMng.Instance._playerEject);
    }

    public static void OnPlayerCoin()
    {
        SoundMng.Instance.PlayInQuoue(SoundMng.Instance._playerCoin);
    }

    public static void OnPlayerSplit()
    {
        SoundMng.Instance.PlayInQuoue(SoundMng.Instance._playerDevide);
    }
    public void OnPlayerButtonTap()
    {
        PlayInQuoue(_buttonTap);
    }

    public static void OnPlayerExplode()
    {
        SoundMng.Instance.PlayInQuoue(SoundMng.Instance._playerExplode);
    }


}
