/*
 * Serializable shape of friend-invite rewards: a string-keyed map of rewards, each holding booster
 * counts by key plus coins and diamonds, filled by field name.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FriendInviteModel
{
    public Dictionary<string, FriendInviteModelReward> reward;
    
}

[Serializable]
public class FriendInviteModelReward
{
    public Dictionary<string, int> boosters;
    public FriendInviteModelResources resources;
}

[Serializable]
public class FriendInviteModelResources
{
    public int coins;
    public int diamonds;
}
