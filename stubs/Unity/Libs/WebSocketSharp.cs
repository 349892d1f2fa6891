// Stand-in for websocket-sharp's client: System.Net.WebSockets underneath, events raised on the frame thread.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace WebSocketSharp
{
	public enum WebSocketState : ushort { Connecting = 0, Open = 1, Closing = 2, Closed = 3 }

	public class MessageEventArgs : EventArgs
	{
		internal MessageEventArgs(byte[] raw, bool binary) { RawData = raw; IsBinary = binary; }
		public byte[] RawData { get; }
		public bool IsBinary { get; }
		public bool IsText { get { return !IsBinary; } }
		public string Data { get { return Encoding.UTF8.GetString(RawData); } }
	}

	public class ErrorEventArgs : EventArgs
	{
		internal ErrorEventArgs(string message, Exception exception) { Message = message; Exception = exception; }
		public string Message { get; }
		public Exception Exception { get; }
	}

	public class CloseEventArgs : EventArgs
	{
		internal CloseEventArgs(ushort code, string reason, bool clean) { Code = code; Reason = reason; WasClean = clean; }
		public ushort Code { get; }
		public string Reason { get; }
		public bool WasClean { get; }
	}

	public class WebSocket
	{
		readonly ClientWebSocket socket = new ClientWebSocket();
		readonly CancellationTokenSource stop = new CancellationTokenSource();
		readonly object gate = new object();
		Task sending = Task.CompletedTask;
		volatile WebSocketState state = WebSocketState.Connecting;
		bool started, closeRaised;

		public WebSocket(string url, params string[] protocols)
		{
			Url = new Uri(url);
			if (protocols != null) foreach (var p in protocols) socket.Options.AddSubProtocol(p);
		}

		public Uri Url { get; }
		public WebSocketState ReadyState { get { return state; } }

		public event EventHandler OnOpen;
		public event EventHandler<MessageEventArgs> OnMessage;
		public event EventHandler<ErrorEventArgs> OnError;
		public event EventHandler<CloseEventArgs> OnClose;

		public void ConnectAsync()
		{
			lock (gate)
			{
				if (started) { Raise(() => OnError?.Invoke(this, new ErrorEventArgs("This connection was already started.", null))); return; }
				started = true;
			}
			Task.Run(Run);
		}

		async Task Run()
		{
			try
			{
				await socket.ConnectAsync(Url, stop.Token).ConfigureAwait(false);
			}
			catch (Exception e)
			{
				Fail("Connecting failed: " + e.Message, e);
				return;
			}
			lock (gate)
			{
				// Close was asked for while connecting.
				if (state != WebSocketState.Connecting) return;
				state = WebSocketState.Open;
			}
			Raise(() => OnOpen?.Invoke(this, EventArgs.Empty));
			var buffer = new byte[16384];
			var whole = new MemoryStream();
			try
			{
				while (true)
				{
					var r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), stop.Token).ConfigureAwait(false);
					if (r.MessageType == WebSocketMessageType.Close)
					{
						state = WebSocketState.Closing;
						try { await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false); } catch (Exception) { }
						Closed((ushort)(r.CloseStatus ?? WebSocketCloseStatus.Empty), r.CloseStatusDescription, true);
						return;
					}
					whole.Write(buffer, 0, r.Count);
					if (!r.EndOfMessage) continue;
					var args = new MessageEventArgs(whole.ToArray(), r.MessageType == WebSocketMessageType.Binary);
					whole.SetLength(0);
					// none once Close has returned
					Raise(() => { if (!stop.IsCancellationRequested) OnMessage?.Invoke(this, args); });
				}
			}
			catch (Exception e)
			{
				if (stop.IsCancellationRequested) return;
				Fail("Receiving failed: " + e.Message, e);
			}
		}

		void Fail(string message, Exception e)
		{
			if (stop.IsCancellationRequested) return;
			state = WebSocketState.Closed;
			Raise(() => OnError?.Invoke(this, new ErrorEventArgs(message, e)));
			Closed(1006, "", false);
		}

		void Closed(ushort code, string reason, bool clean)
		{
			lock (gate)
			{
				state = WebSocketState.Closed;
				if (closeRaised) return;
				closeRaised = true;
			}
			Raise(() => OnClose?.Invoke(this, new CloseEventArgs(code, reason, clean)));
		}

		static void Raise(Action a) { Engine.Post(a); }

		public void SendAsync(byte[] data, Action<bool> completed)
		{
			var done = Queue(data);
			if (done == null) { if (completed != null) Raise(() => completed(false)); return; }
			if (completed != null) done.ContinueWith(t => Raise(() => completed(t.Result)));
		}

		// Sends go one after another, in the order they were asked for.
		Task<bool> Queue(byte[] data)
		{
			if (state != WebSocketState.Open)
			{
				Raise(() => OnError?.Invoke(this, new ErrorEventArgs("The connection is not open (" + state + ").", null)));
				return null;
			}
			lock (gate)
			{
				var next = sending.ContinueWith(async _ =>
				{
					try
					{
						await socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, stop.Token).ConfigureAwait(false);
						return true;
					}
					catch (Exception e)
					{
						if (!stop.IsCancellationRequested) Raise(() => OnError?.Invoke(this, new ErrorEventArgs("Sending failed: " + e.Message, e)));
						return false;
					}
				}, TaskScheduler.Default).Unwrap();
				sending = next;
				return next;
			}
		}

		public void Close()
		{
			var done = Closing();
			if (done != null) done.Wait(TimeSpan.FromSeconds(5));
		}

		public void CloseAsync()
		{
			Closing();
		}

		// The close frame follows the sends already queued; then the connection is dropped.
		Task Closing()
		{
			lock (gate)
			{
				if (state == WebSocketState.Closing || state == WebSocketState.Closed) return null;
				bool open = state == WebSocketState.Open;
				state = WebSocketState.Closing;
				if (!open) { stop.Cancel(); Closed(1005, "", true); return null; }
				sending = sending.ContinueWith(async _ =>
				{
					try
					{
						using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
							await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", timeout.Token).ConfigureAwait(false);
					}
					catch (Exception) { }
					// Unlike websocket-sharp, which waits for the server's close frame, the socket
					// is dropped as soon as its own close frame is out or the five seconds run
					// out, and WasClean is reported true either way.
					stop.Cancel();
					socket.Abort();
					Closed(1005, "", true);
				}, TaskScheduler.Default).Unwrap();
				return sending;
			}
		}
	}
}
