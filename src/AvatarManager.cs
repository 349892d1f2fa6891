/*
 * Catalogs avatar packs and avatars configured as serialized lists, linking them through PackId.
 * Both AvatarPack.Avatars and AvatarInfo.Pack resolve their partner through the singleton Instance
 * on first access and cache the result. A pack is locked when it is unpaid, needs VIP the player
 * lacks, or requires a higher experience level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AvatarManager : Singleton<AvatarManager>
{
	public enum PackID
	{
		Free = 0,
		Country_Lvl2 = 1,
		Country_Lvl3 = 2,
		Free_Lvl4 = 3,
		Country_Lvl5 = 4,
		Free_Lvl6 = 5,
		County_Lvl7 = 6,
		Country_Lvl8 = 7,
		Others = 8,
		VIP = 9,
		Animals = 10,
		Memes = 11,
		Mult = 12,
		Monsters = 13,
		Warriors = 14
	}

	[Serializable]
	public class AvatarPack
	{
		public PackID PackId;
		public int Price;
        public bool IsVip;
        public int MinLevel;
		public string Name;

		[NonSerialized]
		List<AvatarInfo> _avatars;

		public List<AvatarInfo> Avatars
		{
			// The first access filters Instance.Avatars by PackId and caches the list, so avatars
			// added later do not appear.
			get { return _avatars == null ? _avatars = Instance.GetAvatarsForPack(PackId) : _avatars; }
		}

        public bool IsPurchased
        {
            get;
            set;
        }

        public bool IsLocked
        {
            // True if any of the three checks holds.
            get { return NeedToBePurchased() || NeedToHaveVip() || NeedHigherLevel(); }
        }

        public bool NeedToBePurchased()
        {
            // A pack with Price 0 or below never needs purchase, whatever IsPurchased says.
            return Price > 0 && !IsPurchased;
        }

        public bool NeedToHaveVip()
        {
            return IsVip && !Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive();
        }

        public bool NeedHigherLevel()
        {
            return PhotonNetwork.player.ExpLevel < MinLevel;
        }

    }

    [Serializable]
	public class AvatarInfo
	{
		public string Comment;
		public Texture Texture;
		public Material Material;
		public PackID PackId;
		public int AvatarId;
		public Color DefaultColor;

		[NonSerialized]
		AvatarPack _pack;

		public AvatarPack Pack
		{
			// If no pack matches, GetPack returns null and the lookup runs again on the next
			// access because the cache stays null.
			get { return _pack == null ? _pack = Instance.GetPack(PackId) : _pack; }
		}
	}

	public List<AvatarPack> Packs = new List<AvatarPack>();
	public List<AvatarInfo> Avatars = new List<AvatarInfo>();

	List<AvatarInfo> _avatarsForStartGameWindow;

	public List<AvatarInfo> AvatarsForStartGameWindow
	{
		get
		{
			if (_avatarsForStartGameWindow == null)
			{
				_avatarsForStartGameWindow = new List<AvatarInfo>();
				// Sorts the shared Avatars list in place by PackId before copying it. The
				// materials getter re-sorts the same list by AvatarId, so Avatars' order depends
				// on which getter ran last. The cached copies keep their own order.
				Avatars.Sort((p1, p2) => p1.PackId.CompareTo(p2.PackId));
				_avatarsForStartGameWindow.AddRange(Avatars);
			}
			return _avatarsForStartGameWindow;
		}
	}


	List<Material> _avatarMaterialsForMicrobeSkinManager;

	public List<Material> AvatarMaterialsForMicrobeSkinManager
	{
		get
		{
			if (_avatarMaterialsForMicrobeSkinManager == null)
			{
				_avatarMaterialsForMicrobeSkinManager = new List<Material>();
				// Orders materials by AvatarId, so list index equals AvatarId only when ids run
				// from 0 without gaps.
				Avatars.Sort((p1, p2) => p1.AvatarId.CompareTo(p2.AvatarId));
				foreach (var avatarInfo in Avatars)
				{
					_avatarMaterialsForMicrobeSkinManager.Add(avatarInfo.Material);
				}
			}
			return _avatarMaterialsForMicrobeSkinManager;
		}
	}

	/// <summary>
	/// Returns the first pack with a matching id, or null.
	/// </summary>
	public AvatarPack GetPack(PackID id)
	{
		foreach (var pack in Packs)
		{
			if (pack.PackId == id)
			{
				return pack;
			}
		}
		return null;
	}

	public List<AvatarInfo> GetAvatarsForPack(PackID packId)
	{
		var result = new List<AvatarInfo>();
		foreach (var avatarInfo in Avatars)
		{
			if (avatarInfo.PackId == packId)
			{
				result.Add(avatarInfo);
			}
		}

		return result;
	}

}
