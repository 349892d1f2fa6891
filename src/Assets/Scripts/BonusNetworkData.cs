/*
 * Fills a bonus record from a byte-keyed network dictionary. The killer, type and owner entries
 * are optional, while the grid position is required; it is shifted into the unsigned range to
 * build both the Id and a world position scaled by GameConfig.CeilSize.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Assets.Scripts
{
	public struct BonusNetworkData
	{
		static object obj;

		public BonusType Type;
		public Vector2 Position;
		public int? KillerId;
		public int? ItemOwner;
		public uint Id;
		public int Percentage;

		public void Init(Dictionary<byte, object> info)
		{
			Type = BonusType.undef;
			KillerId = null;
			ItemOwner = null;
			try
			{
				if (info.TryGetValue((byte)Settings.HeroId, out obj))
				{
					KillerId = (int)obj;
				}
				if (info.TryGetValue((byte)Settings.BonusType, out obj))
				{
					Type = (BonusType)((byte)obj);
				}
				if (info.TryGetValue((byte)Settings.ItemOwner, out obj))
				{
					ItemOwner =(int)obj;
				}
				if (info.TryGetValue((byte)Settings.BonusZabuhaInfo, out obj))
				{
					Dictionary<byte,int> dict = (Dictionary<byte,int>)obj;
					foreach(KeyValuePair<byte,int> p in dict){
					}
				}

				// Each coordinate must be a boxed short. Inputs 1 and -2 give x 32768 and y 32765,
				// so Id is 32768*65535+32765 = 2147483645. A missing key or a wrong boxed type
				// throws, and the catch leaves the struct partly filled.
				ushort x = (ushort)((short)info[(byte)Settings.PositionX] + 32767);
				ushort y = (ushort)((short)info[(byte)Settings.PositionY] + 32767);

				float ceilSize = GameConfig.Instance.CeilSize;
				Id = (uint)x * 65535 + y;
				Position.x = x * ceilSize;
				Position.y = y * ceilSize;
			}
			catch (Exception e)
			{ }
		}
	}
}
