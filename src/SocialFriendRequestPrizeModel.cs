/*
 * Serializable shape of a social friend-request prize: a balloon count, a vkId, and a reward
 * holding coins, diamonds and booster counts by key, filled by field name.
 */
using  System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SocialFriendRequestPrizeModel
{
    public int balloon;
    public string vkId;
    public SocialFriendRequestPrizeRewardModel reward;
}

[Serializable]
public class SocialFriendRequestPrizeRewardModel
{
    public SocialFriendRequestPrizeResourcesModel resources;
    public Dictionary<string, int> boosters;
}

[Serializable]
public class SocialFriendRequestPrizeResourcesModel
{
    public int coins;
    public int diamonds;
}
