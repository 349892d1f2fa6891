// Stand-in for the game's lobby server host: Kestrel on 127.0.0.1, the lobby endpoints, static images and the room server.
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public class ServerHost
	{
		public string BaseUrl { get; private set; }
		public LobbyState State { get; private set; }
		WebApplication app;

		/// <summary>Starts the server on 127.0.0.1:port (0 = any free port). configPath null = the built-in config.json.</summary>
		public static async Task<ServerHost> StartAsync(int port = 0, string configPath = null)
		{
			var config = LobbyConfig.Load(configPath);
			if (port == 0)
			{
				// The room addresses and the static URL need the port before the routes are mapped.
				var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
				probe.Start();
				port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			var baseUrl = "http://127.0.0.1:" + port + "/";
			var builder = WebApplication.CreateSlimBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.UseKestrel(o => o.Listen(System.Net.IPAddress.Loopback, port));
			var app = builder.Build();
			app.UseWebSockets();
			// The client glues lobbyServerURL and paths with or without a leading '/': fold doubled slashes.
			app.Use((ctx, next) =>
			{
				var p = ctx.Request.Path.Value ?? "/";
				while (p.Contains("//")) p = p.Replace("//", "/");
				ctx.Request.Path = p;
				return next(ctx);
			});
			app.UseRouting();
			var host = new ServerHost { app = app, BaseUrl = baseUrl, State = new LobbyState(config, baseUrl) };
			host.State.Rooms = () => Room.RoomServer.Rooms;
			Endpoints.Map(app, host.State);
			Room.RoomServer.Map(app, baseUrl, host.State);
			await app.StartAsync();
			return host;
		}

		/// <summary>Until Ctrl+C or SIGTERM.</summary>
		public Task WaitForShutdownAsync() => app.WaitForShutdownAsync();

		public async Task StopAsync()
		{
			await app.StopAsync();
			await app.DisposeAsync();
		}
	}

	public static class Program
	{
		/// <summary>Settings: --port N or GAMESERVER_PORT (default 8080, 0 = any free port); --config FILE or GAMESERVER_CONFIG.</summary>
		public static async Task Main(string[] args)
		{
			string Arg(string name, string env, string def)
			{
				int i = Array.IndexOf(args, name);
				if (i >= 0 && i + 1 < args.Length) return args[i + 1];
				return Environment.GetEnvironmentVariable(env) ?? def;
			}
			var host = await ServerHost.StartAsync(int.Parse(Arg("--port", "GAMESERVER_PORT", "8080")), Arg("--config", "GAMESERVER_CONFIG", null));
			Console.WriteLine("GameServer listening on " + host.BaseUrl);
			await host.WaitForShutdownAsync();
			await host.StopAsync();
		}
	}
}
