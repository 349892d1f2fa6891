/*
 * Runs the screens after a round ends: a loading window while the server syncs, then at most one
 * promo or social window, then the round results window, then the start game window. The State
 * enum is a rotation, and _currentState carries over between rounds, so each round resumes
 * checking from the state after the one last shown. pass_1 always launches the results window, so
 * the chain never stalls. Promo and social tasks hand off to the results task whether they
 * complete or fail.
 */
using UnityEngine;
using Core;
using Debug = UnityEngine.Debug;

public class RoundEndWindowManager : Singleton<RoundEndWindowManager>
{
    /// <summary>
    /// Member order is the rotation order, because NextState steps by adding one. eof must stay
    /// last for the wrap check.
    /// </summary>
    enum State
    {
        promo_gamesPlayed,
        promo_discount,
        social_vkInvite,
        social_vkRequest,
		social_inviteForCoins,
		social_invoteForMass,
		promo_freeCoins,
		social_auth,
		pass_1,
		eof,
    }

	/// <summary>
	/// Starts at the first member and stays one past the last state shown, between rounds.
	/// </summary>
	State _currentState;
    /// <summary>
    /// Set once CanShowPromoDoubleCoins grants a showing; nothing in this class clears it, so that
    /// check passes at most once per instance.
    /// </summary>
    bool _flagPromoDoubleCoinOutOfTurn;

    public void OnRoundEnd()
    {
        Singleton<UIManager>.Instance.ShowWindow<LoadingWindow>(null, false);

        // The window choice waits for OnServerSynced, the sync callback.
        Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer(OnServerSynced);
    }

    void OnServerSynced(ServerRequestArgs c_)
    {
        Singleton<UIManager>.Instance.HideWindow<LoadingWindow>(false);

        ChosePromoOrResultWindow();
    }

	void ChosePromoOrResultWindow()
	{
	    // eof means the last rotation ended on the results window, so checking starts over.
	    if (_currentState == State.eof)
		{
			_currentState = State.promo_gamesPlayed;
		}

		while (_currentState != State.eof && !ShowEndRoundWindows()) NextState();

	    // Steps past the state just shown. Example: if gamesPlayed fails and discount shows, the
	    // next round starts at social_vkInvite; if pass_1 shows, the state becomes eof and the
	    // next round restarts. The loop above stops by pass_1 at the latest, since it returns true
	    // unconditionally.
	    NextState();
	}

	void NextState()
	{
		_currentState = _currentState + 1;

		if (_currentState > State.eof)
			_currentState =  State.promo_gamesPlayed;
	}

	/// <summary>
	/// Returns true once a window task is launched, or false when this state's condition fails so
	/// the caller moves on. Some checks record a showing as a side effect.
	/// </summary>
	bool ShowEndRoundWindows()
	{
		Task task = null;

		switch (_currentState)
		{
			case State.promo_gamesPlayed: // promo GamesPlayed
                if (CanShowPromoGamesPlayed()) { task = CreatePromoTask(ShowPromoWindowTask.Type.gamesPlayed); }
				  break;

			case State.promo_discount: // promo discount
                if (CanShowPromoDiscount()) { task = CreatePromoTask(ShowPromoWindowTask.Type.discount); }
				  break;

            case State.social_vkInvite:
                if (CanShowSocialVKInvites()) { task = CreateSocialTask(ShowSocialWindowTask.Type.vkInvite); }
                  break;

            case State.social_vkRequest:
                if (CanShowSocialVKRequests()) { task = CreateSocialTask(ShowSocialWindowTask.Type.vkRequest); }
                  break;

            case State.social_inviteForCoins:
                if (CanShowSocialInviteForCoins()) { task = CreateSocialTask(ShowSocialWindowTask.Type.inviteForCoins); }
                  break;

            case State.social_invoteForMass:
                if (CanShowSocialInviteForMass()) { task = CreateSocialTask(ShowSocialWindowTask.Type.inviteForMass); }
				  break;

            case State.promo_freeCoins:
                if (CanShowPromoFreeCoins()){ task = CreatePromoTask(ShowPromoWindowTask.Type.freeCoinsMini);}
				  break;

            case State.social_auth:
                if (CanShowPromoSocialAuth()) { task = CreateSocialTask(ShowSocialWindowTask.Type.simpleAuth); }
                break;

			case State.pass_1:
				  // Fallback that launches the results window directly, with no condition.
				  var passTask_1 = new ShowRoundResultsWindowTask();
				  passTask_1.AddOnComplete(OnResultWindowTaskDone);
				  passTask_1.AddOnFail(OnResultWindowTaskDone);
				  passTask_1.Launch();
				  return true;

            case State.eof:
                  var passTask_2 = new ShowRoundResultsWindowTask();
                  passTask_2.AddOnComplete(OnResultWindowTaskDone);
                  passTask_2.AddOnFail(OnResultWindowTaskDone);
                  passTask_2.Launch();
                  return true;

            default:
				throw new System.ArgumentOutOfRangeException();
		}

		if (task != null)
		{
			task.Launch();
			return true;
		}

		return false;
	}

    /// <summary>
    /// Completion and failure share one handler, so the results window follows even a failed social
    /// window.
    /// </summary>
    ShowSocialWindowTask CreateSocialTask(ShowSocialWindowTask.Type t)
    {
        var task = new ShowSocialWindowTask(t);
        task.AddOnComplete(OnPromoSocialWindowTaskDone);
        task.AddOnFail(OnPromoSocialWindowTaskDone);
        return task;
    }

    ShowPromoWindowTask CreatePromoTask(ShowPromoWindowTask.Type t)
    {
        var task = new ShowPromoWindowTask(t);
        task.AddOnComplete(OnPromoSocialWindowTaskDone);
        task.AddOnFail(OnPromoSocialWindowTaskDone);
        return task;
    }

    /// <summary>
    /// Follow-up shared by promo and social windows: launches the round results window.
    /// </summary>
    void OnPromoSocialWindowTaskDone(Task t)
    {
		var passTask = new ShowRoundResultsWindowTask();
		passTask.AddOnComplete(OnResultWindowTaskDone);
		passTask.AddOnFail(OnResultWindowTaskDone);
		passTask.Launch();
	}

    void OnResultWindowTaskDone(Task t)
    {
        Singleton<UIManager>.Instance.ShowWindow<StartGameWindow>(null, false);
    }

    void OnWindowEvents(BaseWindow w)
    {
        Debug.LogError(w.GetType());
    }

    /// <summary>
    /// Matches normal-length rounds played against the configured milestones, and marks a new match
    /// as shown before returning true. Example: milestones {5, 10} with 10 played returns true
    /// once; later calls at 10 return false.
    /// </summary>
    bool CanShowPromoGamesPlayed()
    {
        int gamesPlayed = PlayerProfile.GetNormalLenghtRoundGamesPlayed();
        for (int i = 0; i < AppConfigManager.Instance.gamesAwardWinShowOn.Length; i++) {
            if (gamesPlayed == AppConfigManager.Instance.gamesAwardWinShowOn[i]) {
                if (!PlayerProfile.GetRoundGamesPlayedShowed(gamesPlayed)) {
                    PlayerProfile.SetRoundGamesPlayedShowed(gamesPlayed);
                    return true;
                }
                break;
            }
        }
        return false;
    }

    public bool CanShowPromoDiscount()
    {
        return AppConfigManager.Instance.CanShowDiscountAfterRound();
    }

    public bool CanShowPromoDoubleCoins()
    {
        // A win means a valid round money value above zero. The stored show count must also stay
        // under the remote config daily limit.
        bool wasGameWin = Singleton<Hero>.Instance.RoundMoney.IsValid && Singleton<Hero>.Instance.RoundMoney.GetValue() > 0;
        bool notShowdTooManyTimes = PlayerProfile.GetSocialDoubleCoinsShowdTime() < AppConfigManager.Instance.remoteConfig.shares.vk.coins2xWnd.daylimit;

        if (!_flagPromoDoubleCoinOutOfTurn && wasGameWin && notShowdTooManyTimes)
        {
            _flagPromoDoubleCoinOutOfTurn = true;
            return true;
        }

        return false;
    }

    public bool CanShowSocialVKInvites()
    {
        return (AppConfigManager.Instance.vkRequestEnabled && SocialManager.FriendsRequestCountInvites > 0);
    }

    public bool CanShowSocialVKRequests()
    {
        return (AppConfigManager.Instance.vkRequestEnabled && SocialManager.FriendsRequestCountRequest > 0);
    }

    public bool CanShowSocialInviteForCoins()
    {
        // not auth - ok, show 
        // authed - check show counter and show social window immediately
        bool showTest = (AppConfigManager.Instance.NoSocialWinCanShowTime() && !SocialManager.GetIsSocialAuthed())
                      || SocialManager.GetIsSocialAuthed();

		// showTest reduces to: authed, or the no-social timing allows it. The stored show count
		// must also stay under the daily limit.
		return showTest && PlayerProfile.GetSocialInviteCoinsShowdTime() 
				< AppConfigManager.Instance.remoteConfig.shares.vk.friendsInviteWnd.daylimit;
    }

    public bool CanShowSocialInviteForMass()
    {
        // Same rule as CanShowSocialInviteForCoins, with the mass window's counter and limit.
        bool showTest = (AppConfigManager.Instance.NoSocialWinCanShowTime() && !SocialManager.GetIsSocialAuthed())
                      || SocialManager.GetIsSocialAuthed();

        return showTest && PlayerProfile.GetSocialInviteMassShowdTime()
                < AppConfigManager.Instance.remoteConfig.shares.vk.mass400Wnd.daylimit;
    }

    public bool CanShowPromoFreeCoins()
    {
		// if config show_free_coins_win value - true
		// and player hasn't purchase any item
		// and is avalible watch ads without wait
		// and there are no ads avalible
        return AppConfigManager.Instance.FreeCoinsWinIsUsualPrize()
			   && !PlayerProfile.GetHasAnyItemPurchased()
			   && !AdsManager.Instance.CanShowNormalAds()
			   && AdsManager.GetIsAvalibleForCoins();
    }

	public bool CanShowPromoSocialAuth()
	{
		// not auth - ok, show
		return AppConfigManager.Instance.NoSocialWinCanShowTime() && !SocialManager.GetIsSocialAuthed();
	}
}
