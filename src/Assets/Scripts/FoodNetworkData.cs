/*
 * Decodes the killer and position the same way as the bonus record. KillerId is not cleared first,
 * so it keeps its old value when the key is absent, and a missing or mistyped entry ends the work
 * in the catch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Assets.Scripts
{
	public struct FoodNetworkData
	{
		static object obj;

		public Vector2 Position;
		public int? KillerId;
		public uint Id;

		public void Init(Dictionary<byte, object> info)
		{
			try
			{
				if (info.TryGetValue((byte)Settings.HeroId, out obj))
				{
					KillerId = (int)obj;
				}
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
