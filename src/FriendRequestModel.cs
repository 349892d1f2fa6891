/*
 * Serializable data holder for friend request counts, a reward and entries keyed by string.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FriendRequestModel
{
  public int success;
	public int requests;
	public int requestsForReward;
	public FriendRequestModelReward reward;
	public Dictionary<string, FriendRequestModelItem> vkIds;
}
