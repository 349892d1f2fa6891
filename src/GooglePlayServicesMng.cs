/*
 * Reports lifetime achievements on Android. It listens for the server's round start and finish
 * events and records Time.time when a round starts. When the round finishes, it turns the elapsed
 * time into achievement reports through Unity's Social API. Every public method returns at once on
 * other platforms, and reports are skipped until the local user has authenticated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class GooglePlayServicesMng : MonoBehaviour
{
    public enum Achievement
    {
        LifeTime_1m,
        LifeTime_5m,
        LifeTime_10m,
        LifeTime_30m,
        LifeTime_60m
    }

    public static readonly Dictionary<Achievement, string> AchievementData = new Dictionary<Achievement, string>
    {
        {Achievement.LifeTime_1m, "ACHIEVEMENT_ID_LIFETIME_1M"},
        {Achievement.LifeTime_5m, "ACHIEVEMENT_ID_LIFETIME_5M"},
        {Achievement.LifeTime_10m, "ACHIEVEMENT_ID_LIFETIME_10M"},
        {Achievement.LifeTime_30m, "ACHIEVEMENT_ID_LIFETIME_30M"},
        {Achievement.LifeTime_60m, "ACHIEVEMENT_ID_LIFETIME_60M"}
    };

    private float _startGameTime;

    public void Start()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        // Subscriptions happen only on Android because of the early return above, so on other
        // platforms the round events never reach this component.
        Singleton<ServerSyncManager>.Instance.OnFinishGameEvent += OnFinishGame;
        Singleton<ServerSyncManager>.Instance.OnStartGameEvent += OnStartGame;

        // The authentication result is ignored here; CheckLifeTimeAchievents checks
        // Social.localUser.authenticated itself at report time.
        Social.localUser.Authenticate(success => { });
    }

    public void OnStartGame(object data)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        _startGameTime = Time.time;
    }

    public void OnFinishGame(object data)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        // Elapsed seconds of the round, taken as the difference between the two Time.time
        // readings.
        CheckLifeTimeAchievents(Mathf.Abs(_startGameTime - Time.time));
    }

    public void CheckLifeTimeAchievents(float lifeTimeInSeconds)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if (!Social.localUser.authenticated)
            return;

        // Thresholds are checked independently and cumulatively, so a 700-second round reports the
        // 1, 5 and 10 minute achievements in one call.
        if (lifeTimeInSeconds >= 60f) CreateAchievement(AchievementData[Achievement.LifeTime_1m]);

        if (lifeTimeInSeconds >= 300f) CreateAchievement(AchievementData[Achievement.LifeTime_5m]);

        if (lifeTimeInSeconds >= 600f) CreateAchievement(AchievementData[Achievement.LifeTime_10m]);

        if (lifeTimeInSeconds >= 1800f) CreateAchievement(AchievementData[Achievement.LifeTime_30m]);

        if (lifeTimeInSeconds >= 3600f) CreateAchievement(AchievementData[Achievement.LifeTime_60m]);
    }

    public void CreateAchievement(string achId)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        var achievement = Social.CreateAchievement();
        achievement.id = achId;
        // Each report marks the achievement fully complete and ignores the callback result.
        achievement.percentCompleted = 100;
        achievement.ReportProgress(result => { });
    }
}
