// Stand-in for the game's room (battle) server world: cells, food, bonuses and a bot, ticked every 50 ms, spoken in the client's binary frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace GameServer.Room
{
	class Cell
	{
		public uint Id;
		public float X, Y, Mass, Vx, Vy;
		public RoomPlayer Owner;    // null: ejected mass
		public long MergeTick;      // own cells: may merge from; ejected mass: may be eaten from
		public ushort Color;
		public float Size => 10f * MathF.Sqrt(Mass);   // the client's mass = size^2 / 100
	}

	class Food
	{
		public uint Id;
		public float X, Y;
		public byte Kind;    // 0 food, else the bonus type (31 diamond, 32 coin)
		public ushort Color;
	}

	/// <summary>A connection's player, or the bot (Out == null).</summary>
	class RoomPlayer
	{
		public Channel<byte[]> Out;
		public readonly List<byte[]> Pending = new List<byte[]>();  // frames that leave before the next update
		public readonly HashSet<uint> Known = new HashSet<uint>();  // food and bonuses this client was sent
		public bool Playing;
		public RoundTicket Ticket;
		public string Name = "";
		public int Avatar, Level = 1, Hat, Tie;
		public bool Vip;
		public readonly List<Cell> Cells = new List<Cell>();
		public float Tx, Ty;
		public byte Emotion;
		public int EmotionTicks, TurboTicks, BotWait;
		public bool TurboOn;
		public readonly Dictionary<uint, int> Boosts = new Dictionary<uint, int>();  // booster id -> ticks left
		public int Coins, Diamonds, FoodEaten, Kills;
		public float Gained, Best;
		public readonly Dictionary<string, int> QuestSent = new Dictionary<string, int>();

		public float Mass => Cells.Sum(c => c.Mass);
		public int Exp => (int)(Gained / 10);
		public bool Shielded => Boosts.ContainsKey(27) || Boosts.ContainsKey(28);
		public bool Invisible => Boosts.ContainsKey(3);
		public bool Fast => TurboOn || Boosts.ContainsKey(7);
	}

	class Arena
	{
		const float W = 2000, H = 2000, Dt = 0.05f;
		const int Foods = 250, CoinBonuses = 8, DiamondBonuses = 2, TicksPerSecond = 20;
		public readonly RoomInfo Info;
		readonly LobbyState lobby;
		readonly object sync = new object();
		readonly List<RoomPlayer> players = new List<RoomPlayer>();
		readonly RoomPlayer bot = new RoomPlayer { Name = "Bot", Level = 3 };
		readonly List<Cell> cells = new List<Cell>();
		readonly Dictionary<uint, Food> food = new Dictionary<uint, Food>();
		readonly List<(uint eater, uint eaten)> eaten = new List<(uint, uint)>();
		readonly List<uint> removed = new List<uint>();
		readonly HashSet<uint> deadFood = new HashSet<uint>();
		readonly Random rnd = new Random();
		uint nextId = 1;
		long tick;
		CancellationTokenSource run;

		public Arena(RoomInfo info, LobbyState lobby)
		{
			Info = info;
			this.lobby = lobby;
			// The bot wears the first free avatar: the client draws a player's cell with its avatar definition.
			bot.Avatar = int.Parse((string)lobby.Config["configurations.avatarPacks.open.avatars[0]"] ?? "1");
		}

		public void Join(RoomPlayer p)
		{
			lock (sync)
			{
				players.Add(p);
				Info.playersCount = players.Count;
				if (run != null) return;
				run = new CancellationTokenSource();
				var token = run.Token;
				Task.Run(() => Loop(token));
			}
		}

		public void Leave(RoomPlayer p)
		{
			lock (sync)
			{
				EndRound(p);
				players.Remove(p);
				Info.playersCount = players.Count;
				if (players.Count == 0) Stop();
			}
		}

		public void Stop()
		{
			lock (sync)
			{
				run?.Cancel();
				run = null;
			}
		}

		async Task Loop(CancellationToken token)
		{
			using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(1000 / TicksPerSecond));
			try
			{
				while (await timer.WaitForNextTickAsync(token))
					lock (sync) if (!token.IsCancellationRequested) Tick();
			}
			catch (OperationCanceledException) { }
			catch (Exception e) { Console.Error.WriteLine("room " + Info.id + ": " + e); }
		}

		/// <summary>One client command: [code][payload], no length prefix.</summary>
		public void Handle(RoomPlayer p, byte[] m)
		{
			lock (sync)
			{
				switch (m[0])
				{
					case 0xFF:   // map size request
						p.Out.Writer.TryWrite(Frame(64, w => { w.Write(0.0); w.Write(0.0); w.Write((double)W); w.Write((double)H); }));
						break;
					case 0x00:
						Spawn(p, m);
						break;
					case 0x10:   // move target, world coordinates
						if (m.Length >= 17) { p.Tx = (float)BitConverter.ToDouble(m, 1); p.Ty = (float)BitConverter.ToDouble(m, 9); }
						break;
					case 0x11:
						Split(p);
						break;
					case 0x15:
						Eject(p);
						break;
					case 0x16:
						Turbo(p);
						break;
					case 0x02:   // emote: smile id + 1
						if (m.Length >= 2 && p.Playing) { p.Emotion = m[1]; p.EmotionTicks = 3; }
						break;
					case 0x04:
						if (m.Length >= 2) UseSlot(p, m[1]);
						break;
				}
			}
		}

		/// <summary>00 + nick (UTF-16LE) + U+FFFF + key (UTF-16LE): the key is the one /api/start handed out.</summary>
		void Spawn(RoomPlayer p, byte[] m)
		{
			string text = Encoding.Unicode.GetString(m, 1, (m.Length - 1) & ~1);
			int cut = text.IndexOf('\uFFFF');
			if (cut < 0) return;
			var t = lobby.FindTicket(text.Substring(cut + 1));
			if (t == null || t.Reported) return;
			EndRound(p);
			p.Ticket = t;
			p.Name = text.Substring(0, cut);
			p.Coins = p.Diamonds = p.FoodEaten = p.Kills = 0;
			p.Gained = 0;
			p.QuestSent.Clear();
			float mass;
			lock (lobby.Lock)
			{
				p.Avatar = t.Avatar;
				p.Level = lobby.Level(t.Player);
				p.Hat = t.Player.Hat;
				p.Tie = t.Player.Tie;
				p.Vip = lobby.IsVip(t.Player);
				mass = t.VeryBig ? 400 : t.Big ? 200 : 10;
			}
			p.TurboTicks = p.Vip ? Duration(7) : 0;
			var (x, y) = FreeSpot();
			var c = NewCell(p, mass, x, y);
			p.Tx = x;
			p.Ty = y;
			p.Best = mass;
			p.Playing = true;
			p.Pending.Add(Frame(32, w => w.Write(c.Id)));
			p.Pending.Add(Slots(p));
		}

		/// <summary>Takes the player's cells out of the world and reports a played round to the lobby.</summary>
		void EndRound(RoomPlayer p)
		{
			foreach (var c in p.Cells)
			{
				cells.Remove(c);
				removed.Add(c.Id);
			}
			p.Cells.Clear();
			if (p.Playing)
			{
				var r = new RoundResult { Score = (int)p.Best, Coins = p.Coins, Diamonds = p.Diamonds, Exp = p.Exp };
				foreach (var q in Quests(p)) r.QuestProgress[q.Id] = Progress(p, q);
				lobby.ReportRound(p.Ticket.Key, r);
			}
			p.Playing = p.TurboOn = false;
			p.Boosts.Clear();
		}

		void Split(RoomPlayer p)
		{
			var ids = new List<uint>();
			foreach (var c in p.Cells.ToList())
			{
				// The client allows a split from mass 36 and below 16 cells.
				if (p.Cells.Count >= 16 || c.Mass + 0.5f < 36) continue;
				var (dx, dy) = Aim(c, p);
				c.Mass /= 2;
				var n = NewCell(p, c.Mass, c.X + dx * c.Size, c.Y + dy * c.Size);
				n.Vx = dx * 450;
				n.Vy = dy * 450;
				c.MergeTick = n.MergeTick = tick + 10 * TicksPerSecond;
				ids.Add(n.Id);
			}
			if (ids.Count > 0) p.Pending.Add(Frame(32, w => ids.ForEach(w.Write)));
		}

		void Eject(RoomPlayer p)
		{
			foreach (var c in p.Cells.ToList())
			{
				// The client allows an eject from mass 32; the pellet is an ownerless cell.
				if (c.Mass + 0.5f < 32) continue;
				var (dx, dy) = Aim(c, p);
				c.Mass -= 14;
				var pellet = NewCell(null, 12, c.X + dx * (c.Size + 20), c.Y + dy * (c.Size + 20));
				pellet.Vx = dx * 600;
				pellet.Vy = dy * 600;
				pellet.MergeTick = tick + TicksPerSecond / 2;   // flies free for half a second before anyone may eat it
			}
		}

		/// <summary>VIP turbo: toggles, spending the round's turbo time (the Turbo item's duration).</summary>
		void Turbo(RoomPlayer p)
		{
			if (!p.Playing || !p.Vip) return;
			if (p.TurboOn)
			{
				p.TurboOn = false;
				p.Pending.Add(RemoveBoost(7, p.TurboTicks));
			}
			else if (p.TurboTicks > 0)
			{
				p.TurboOn = true;
				p.Pending.Add(AddBoost(7, p.TurboTicks));
			}
		}

		/// <summary>A booster from the battle slots (the player's pockets): one is used up from the inventory.</summary>
		void UseSlot(RoomPlayer p, byte slot)
		{
			var owner = p.Ticket?.Player;
			if (!p.Playing || owner == null) return;
			int item;
			lock (lobby.Lock)
			{
				if (slot >= owner.OpenPockets || !owner.PocketItems.TryGetValue(slot, out item)
					|| owner.Items.GetValueOrDefault(item) <= 0 || p.Boosts.ContainsKey((uint)item)) return;
				owner.Items[item]--;
			}
			int ticks = Duration(item);
			p.Boosts[(uint)item] = ticks;
			p.Pending.Add(AddBoost((uint)item, ticks));
			p.Pending.Add(Slots(p));
		}

		/// <summary>An item's duration from the lobby's inventory configuration, in 50 ms ticks (10 s if none).</summary>
		int Duration(int item)
		{
			var def = lobby.Config["inventory.items"]?.FirstOrDefault(i => (int)i["id"] == item);
			return (def?.Value<int?>("duration") ?? 10) * TicksPerSecond;
		}

		void Tick()
		{
			tick++;
			foreach (var p in players.Append(bot))
			{
				if (p.EmotionTicks > 0) p.EmotionTicks--;
				if (p.TurboOn && --p.TurboTicks <= 0)
				{
					p.TurboOn = false;
					p.Pending.Add(RemoveBoost(7, 0));
				}
				foreach (var id in p.Boosts.Keys.ToList())
					if (--p.Boosts[id] <= 0)
					{
						p.Boosts.Remove(id);
						p.Pending.Add(RemoveBoost(id, 0));
					}
			}
			Refill();
			SteerBot();
			Move();
			Eat();
			foreach (var p in players)
				if (p.Playing)
				{
					p.Best = Math.Max(p.Best, p.Mass);
					if (p.Cells.Count == 0) EndRound(p);
				}
			Send();
			eaten.Clear();
			removed.Clear();
			deadFood.Clear();
		}

		void Refill()
		{
			int foods = food.Values.Count(f => f.Kind == 0), coins = food.Values.Count(f => f.Kind == 32), diamonds = food.Count - foods - coins;
			for (; foods < Foods; foods++) NewFood(0);
			for (; coins < CoinBonuses; coins++) NewFood(32);
			for (; diamonds < DiamondBonuses; diamonds++) NewFood(31);
			if (bot.Cells.Count == 0 && players.Any(p => p.Playing) && --bot.BotWait <= 0)
			{
				// The bot starts four times a new player's mass, so it can eat one.
				var (x, y) = FreeSpot();
				NewCell(bot, 40, x, y);
				bot.BotWait = 3 * TicksPerSecond;
			}
		}

		/// <summary>The bot heads for the nearest visible cell it can eat, else for the nearest food it can eat.</summary>
		void SteerBot()
		{
			if (bot.Cells.Count == 0) return;
			var b = bot.Cells[0];
			var prey = cells.Where(c => c.Owner != bot && !(c.Owner?.Invisible ?? false) && b.Mass >= 1.25f * c.Mass)
				.OrderBy(c => Dist(b, c.X, c.Y)).FirstOrDefault();
			if (prey != null) { bot.Tx = prey.X; bot.Ty = prey.Y; return; }
			var f = food.Values.Where(o => MayEat(bot, o)).OrderBy(o => Dist(b, o.X, o.Y)).FirstOrDefault();
			if (f != null) { bot.Tx = f.X; bot.Ty = f.Y; }
		}

		/// <summary>Owned cells go toward the owner's target at a speed that falls with mass; launched ones glide.</summary>
		void Move()
		{
			foreach (var c in cells)
			{
				if (c.Owner != null)
				{
					var (dx, dy, d) = Toward(c, c.Owner.Tx, c.Owner.Ty);
					float step = Math.Min(d, 300f * MathF.Pow(c.Mass, -0.18f) * (c.Owner.Fast ? 1.6f : 1f) * Dt);
					c.X += dx * step;
					c.Y += dy * step;
					if (c.Mass > 50) c.Mass -= c.Mass * 0.002f * Dt;
				}
				c.X = Math.Clamp(c.X + c.Vx * Dt, 0, W);
				c.Y = Math.Clamp(c.Y + c.Vy * Dt, 0, H);
				c.Vx *= 0.85f;
				c.Vy *= 0.85f;
			}
			// A player's own cells push apart until both may merge.
			foreach (var p in players.Append(bot))
				for (int i = 0; i < p.Cells.Count; i++)
					for (int j = i + 1; j < p.Cells.Count; j++)
					{
						Cell a = p.Cells[i], b = p.Cells[j];
						if (tick >= a.MergeTick && tick >= b.MergeTick) continue;
						var (dx, dy, d) = Toward(a, b.X, b.Y);
						float overlap = a.Size + b.Size - d;
						if (overlap <= 0) continue;
						if (d < 0.01f) { dx = 1; dy = 0; }
						a.X -= dx * overlap / 2; a.Y -= dy * overlap / 2;
						b.X += dx * overlap / 2; b.Y += dy * overlap / 2;
					}
		}

		/// <summary>As the client has it (CollisionMng): a diamond is not for a cell without a hat.</summary>
		static bool MayEat(RoomPlayer p, Food f) => f.Kind != 31 || p.Hat != 0;

		void Eat()
		{
			foreach (var c in cells.Where(c => c.Owner != null))
				foreach (var f in food.Values.Where(f => Dist(c, f.X, f.Y) < c.Size && MayEat(c.Owner, f)).ToList())
				{
					food.Remove(f.Id);
					deadFood.Add(f.Id);
					eaten.Add((c.Id, f.Id));
					removed.Add(f.Id);
					c.Mass += f.Kind == 0 ? 1 : 2;
					c.Owner.Gained += f.Kind == 0 ? 1 : 2;
					if (f.Kind == 0) c.Owner.FoodEaten++;
					if (f.Kind == 32) c.Owner.Coins++;
					if (f.Kind == 31) c.Owner.Diamonds++;
				}
			// A cell eats another it covers when it is 25% heavier; own cells only merge once both may.
			foreach (var a in cells.OrderByDescending(c => c.Mass).ToList())
			{
				if (a.Owner == null || !cells.Contains(a)) continue;
				foreach (var b in cells.Where(b => b != a && a.Mass >= b.Mass).ToList())
				{
					bool own = b.Owner == a.Owner;
					if (b.Owner == null && tick < b.MergeTick) continue;
					if (own ? tick < a.MergeTick || tick < b.MergeTick || Dist(a, b.X, b.Y) > a.Size
						: a.Mass < 1.25f * b.Mass || (b.Owner?.Shielded ?? false) || Dist(a, b.X, b.Y) > a.Size - 0.4f * b.Size) continue;
					cells.Remove(b);
					b.Owner?.Cells.Remove(b);
					eaten.Add((a.Id, b.Id));
					removed.Add(b.Id);
					a.Mass += b.Mass;
					if (!own) a.Owner.Gained += b.Mass;
					if (!own && b.Owner != null) a.Owner.Kills++;
				}
			}
		}

		/// <summary>Each connection, spawned or not, gets its pending frames, then a world update; a leaderboard every second.</summary>
		void Send()
		{
			byte[] board = tick % TicksPerSecond == 0 ? Leaderboard() : null;
			foreach (var p in players)
			{
				foreach (var q in Quests(p))
				{
					int progress = Progress(p, q);
					if (p.Playing && p.QuestSent.GetValueOrDefault(q.Id, -1) != progress && byte.TryParse(q.Id, out byte step))
					{
						p.QuestSent[q.Id] = progress;
						// 74: quest step, then typed values: action 0 (progress), progress, goal.
						p.Pending.Add(Frame(74, w => { w.Write(step); w.Write((byte)1); w.Write((byte)0); w.Write((byte)3); w.Write((uint)progress); w.Write((byte)3); w.Write((uint)q.Goal); }));
					}
				}
				p.Pending.Add(Update(p));
				if (board != null) p.Pending.Add(board);
				p.Out.Writer.TryWrite(p.Pending.SelectMany(f => f).ToArray());
				p.Pending.Clear();
			}
			bot.Pending.Clear();
		}

		/// <summary>16: round score and earnings, eaten pairs, every cell, the food this client has not had, the remove list.</summary>
		byte[] Update(RoomPlayer p)
		{
			return Frame(16, w =>
			{
				w.Write((ushort)Math.Min(65535, (int)p.Mass));
				w.Write((ushort)Math.Min(65535, p.Exp));
				w.Write((byte)Math.Min(255, p.Coins));
				w.Write((byte)Math.Min(255, p.Diamonds));
				w.Write((byte)0);
				var pairs = eaten.Where(e => !deadFood.Contains(e.eaten) || p.Known.Contains(e.eaten)).ToList();
				w.Write((ushort)pairs.Count);
				foreach (var e in pairs) { w.Write(e.eater); w.Write(e.eaten); }
				foreach (var c in cells) WriteCell(w, c);
				foreach (var f in food.Values.Where(f => p.Known.Add(f.Id)))
				{
					w.Write(f.Id); w.Write((short)f.X); w.Write((short)f.Y); w.Write((short)(f.Kind == 0 ? 10 : 15));
					w.Write(f.Color); w.Write((byte)0); w.Write((byte)0); w.Write(f.Kind); w.Write((ushort)0);
				}
				w.Write(0u);
				var gone = removed.Where(id => !deadFood.Contains(id) || p.Known.Remove(id)).ToList();
				w.Write((uint)gone.Count);
				gone.ForEach(w.Write);
			});
		}

		static void WriteCell(BinaryWriter w, Cell c)
		{
			var o = c.Owner;
			w.Write(c.Id); w.Write((short)MathF.Round(c.X)); w.Write((short)MathF.Round(c.Y));
			w.Write((short)Math.Min(32767, MathF.Round(c.Size)));
			w.Write(c.Color); w.Write((byte)0);
			if (o == null) { w.Write((byte)0); w.Write((byte)0); w.Write((ushort)0); return; }   // flags, kind, 2 padding
			w.Write((byte)(2 | (o.Vip ? 4 : 0) | (o.Shielded ? 128 : 0)));
			w.Write(o.EmotionTicks > 0 ? o.Emotion : (byte)0);
			w.Write((byte)o.Avatar); w.Write((ushort)o.Level); w.Write((byte)o.Hat); w.Write((byte)0); w.Write((byte)o.Tie);
			var boosts = o.Boosts.Keys.Concat(o.TurboOn ? new uint[] { 7 } : new uint[0]).Distinct().ToList();
			w.Write((byte)boosts.Count);
			foreach (var b in boosts) w.Write((byte)b);
			w.Write(0);
			Str(w, "");
			Str(w, o.Name);
		}

		/// <summary>49: the seven heaviest players; id = one of their cells, flag bit 0 = VIP, then the level.</summary>
		byte[] Leaderboard()
		{
			var top = players.Append(bot).Where(p => p.Cells.Count > 0).OrderByDescending(p => p.Mass).Take(7).ToList();
			return Frame(49, w =>
			{
				w.Write((uint)top.Count);
				foreach (var p in top)
				{
					w.Write(p.Cells[0].Id);
					Str(w, p.Name);
					w.Write((byte)(p.Vip ? 1 : 0));
					w.Write(0L);
					w.Write((ushort)p.Level);
				}
			});
		}

		/// <summary>76: the open pockets holding a booster: slot, booster id, amount owned, 2 unused bytes.</summary>
		byte[] Slots(RoomPlayer p)
		{
			var owner = p.Ticket?.Player;
			return Frame(76, w =>
			{
				if (owner == null) return;
				lock (lobby.Lock)
					foreach (var kv in owner.PocketItems.Where(kv => kv.Key < owner.OpenPockets).OrderBy(kv => kv.Key))
					{
						w.Write((byte)kv.Key); w.Write((uint)kv.Value);
						w.Write((byte)Math.Min(255, owner.Items.GetValueOrDefault(kv.Value))); w.Write((ushort)0);
					}
			});
		}

		/// <summary>70: booster id, its length and its time left, in 50 ms ticks (sent when it starts, so both are equal).</summary>
		static byte[] AddBoost(uint id, int ticks) => Frame(70, w => { w.Write(id); w.Write((uint)ticks); w.Write((uint)ticks); });

		/// <summary>71: booster id and the ticks left (the client shows ticks / 20 seconds).</summary>
		static byte[] RemoveBoost(uint id, int ticks) => Frame(71, w => { w.Write(id); w.Write((uint)ticks); });

		IEnumerable<Quest> Quests(RoomPlayer p) => p.Ticket?.Quests?.Values ?? Enumerable.Empty<Quest>();

		/// <summary>Progress reached: food eaten, players' cells eaten, or the best mass ("mass").</summary>
		static int Progress(RoomPlayer p, Quest q)
		{
			switch (q.Type)
			{
				case "food": return q.Progress + p.FoodEaten;
				case "eat": return q.Progress + p.Kills;
				case "mass": return Math.Max(q.Progress, (int)p.Best);
				default: return q.Progress;
			}
		}

		Cell NewCell(RoomPlayer owner, float mass, float x, float y)
		{
			var c = new Cell { Id = nextId++, Owner = owner, Mass = mass, X = Math.Clamp(x, 0, W), Y = Math.Clamp(y, 0, H) };
			c.Color = owner?.Cells.FirstOrDefault()?.Color ?? (ushort)rnd.Next(65536);
			cells.Add(c);
			owner?.Cells.Add(c);
			return c;
		}

		void NewFood(byte kind)
		{
			var f = new Food { Id = nextId++, Kind = kind, X = rnd.Next(10, (int)W - 10), Y = rnd.Next(10, (int)H - 10), Color = (ushort)rnd.Next(65536) };
			food.Add(f.Id, f);
		}

		/// <summary>A random spot at least 400 away from any cell (or the best of 20 tries).</summary>
		(float, float) FreeSpot()
		{
			(float x, float y) best = (W / 2, H / 2);
			float bestDist = -1;
			for (int i = 0; i < 20 && bestDist < 400; i++)
			{
				float x = rnd.Next(100, (int)W - 100), y = rnd.Next(100, (int)H - 100);
				float d = cells.Select(c => MathF.Sqrt((c.X - x) * (c.X - x) + (c.Y - y) * (c.Y - y)) - c.Size).DefaultIfEmpty(W).Min();
				if (d > bestDist) { best = (x, y); bestDist = d; }
			}
			return best;
		}

		static float Dist(Cell c, float x, float y) => MathF.Sqrt((c.X - x) * (c.X - x) + (c.Y - y) * (c.Y - y));

		static (float, float, float) Toward(Cell c, float x, float y)
		{
			float d = Dist(c, x, y);
			return d < 0.01f ? (0, 0, 0) : ((x - c.X) / d, (y - c.Y) / d, d);
		}

		/// <summary>Where a split or eject goes: toward the target, or any way when the cell sits on it.</summary>
		(float, float) Aim(Cell c, RoomPlayer p)
		{
			var (dx, dy, d) = Toward(c, p.Tx, p.Ty);
			if (d >= 1) return (dx, dy);
			double a = rnd.NextDouble() * 2 * Math.PI;
			return ((float)Math.Cos(a), (float)Math.Sin(a));
		}

		static void Str(BinaryWriter w, string s)
		{
			foreach (char ch in s) w.Write((ushort)ch);
			w.Write((ushort)0);
		}

		/// <summary>A server frame: u32 length (code + payload), the code, the payload; little-endian.</summary>
		internal static byte[] Frame(byte code, Action<BinaryWriter> body)
		{
			var ms = new MemoryStream();
			using (var w = new BinaryWriter(ms))
			{
				w.Write(0u);
				w.Write(code);
				body(w);
			}
			var b = ms.ToArray();
			BitConverter.TryWriteBytes(b.AsSpan(0, 4), (uint)(b.Length - 4));
			return b;
		}
	}
}
