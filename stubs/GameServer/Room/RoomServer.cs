// Stand-in for the game's room (battle) servers: the room list and one binary WebSocket per room on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebSockets;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace GameServer.Room
{
	/// <summary>One entry of the login's "servers" list, with the names ServerRoomModel reads.</summary>
	public class RoomInfo
	{
		public string id;
		public string address;
		public int level;
		public int type;
		public int playersCount;
		public string geoCity;
	}

	public static class RoomServer
	{
		static List<Arena> arenas = new List<Arena>();
		static readonly HashSet<WebSocket> open = new HashSet<WebSocket>();
		static readonly HashSet<WebSocket> closing = new HashSet<WebSocket>();

		/// <summary>While set, the frames wait in their queues, as on a stalled network (tests).</summary>
		public static volatile bool Stalled;

		/// <summary>Cuts every room connection, as a lost network does (tests).</summary>
		public static void Drop() { lock (open) foreach (var s in open) s.Abort(); }

		/// <summary>Closes every room connection cleanly, with a close frame in place of the next frame, as a server going down does (tests).</summary>
		public static void Close() { lock (open) closing.UnionWith(open); }

		public static IReadOnlyList<RoomInfo> Rooms => arenas.Select(a => a.Info).ToList();

		/// <summary>Maps ws://.../room/{id} for two rooms. lobby: the state whose /api/start keys the spawn
		/// packet carries (quests, avatar, start mass, boosters).</summary>
		public static void Map(WebApplication app, string baseUrl, LobbyState lobby)
		{
			string ws = "ws" + baseUrl.TrimEnd('/').Substring(4) + "/room/";
			var list = new List<Arena>();
			for (int i = 1; i <= 2; i++)
				list.Add(new Arena(new RoomInfo { id = i.ToString(), address = ws + i, level = 1, type = i - 1, geoCity = "Local" }, lobby));
			arenas = list;
			var stopping = app.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping;
			stopping.Register(() => { foreach (var a in list) a.Stop(); });
			// The WebSocket middleware is run from the endpoint itself, so mapping works before or after the host starts.
			WebSocketMiddleware upgrade = null;
			upgrade = new WebSocketMiddleware(async ctx =>
			{
				var arena = list.FirstOrDefault(a => a.Info.id == (string)ctx.Request.RouteValues["id"]);
				if (arena == null || !ctx.WebSockets.IsWebSocketRequest) { ctx.Response.StatusCode = 400; return; }
				using var socket = await ctx.WebSockets.AcceptWebSocketAsync();
				await Serve(arena, socket, stopping);
			}, Options.Create(new WebSocketOptions()), NullLoggerFactory.Instance);
			app.Map("/room/{id}", (HttpContext ctx) => upgrade.Invoke(ctx));
		}

		/// <summary>One connection: binary messages in, each a command; frames out through a queue.</summary>
		static async Task Serve(Arena arena, WebSocket socket, CancellationToken stopping)
		{
			var player = new RoomPlayer { Out = Channel.CreateUnbounded<byte[]>() };
			lock (open) open.Add(socket);
			arena.Join(player);
			var sender = Task.Run(async () =>
			{
				try
				{
					await foreach (var msg in player.Out.Reader.ReadAllAsync(stopping))
					{
						while (Stalled) await Task.Delay(10, stopping);
						bool close;
						lock (open) close = closing.Remove(socket);
						if (close) { await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", stopping); break; }
						await socket.SendAsync(msg, WebSocketMessageType.Binary, true, stopping);
					}
				}
				catch (Exception) { }
			});
			try
			{
				var buffer = new byte[4096];
				var message = new MemoryStream();
				while (socket.State == WebSocketState.Open)
				{
					var r = await socket.ReceiveAsync(buffer, stopping);
					if (r.MessageType == WebSocketMessageType.Close) break;
					message.Write(buffer, 0, r.Count);
					if (!r.EndOfMessage) continue;
					arena.Handle(player, message.ToArray());
					message.SetLength(0);
				}
			}
			catch (Exception) { }
			lock (open) open.Remove(socket);
			arena.Leave(player);
			player.Out.Writer.TryComplete();
			await sender;
			// The close handshake is answered once the queued frames are out (one send at a time).
			if (socket.State == WebSocketState.CloseReceived && !stopping.IsCancellationRequested)
				await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
			else socket.Abort();
		}
	}
}
