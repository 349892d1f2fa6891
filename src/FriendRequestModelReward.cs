/*
 * Serializable shapes for friend-request data: an item with level and balloon, and a reward
 * holding booster counts by key plus coins and diamonds, filled by field name.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FriendRequestModelItem
{
    public int level;
    public int balloon;
}

[Serializable]
public class FriendRequestModelReward
{
    public Dictionary<string, int> boosters;
    public FriendRequestModelResources resources;
}

[Serializable]
public class FriendRequestModelResources
{
    public int coins;
    public int diamonds;
}
