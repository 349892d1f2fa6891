// Stand-in for UnityHTTP (namespace HTTP): real requests with System.Net.Http, answers delivered on the frame thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Response
	{
		public byte[] Bytes { get; internal set; }
		public string Text { get { return Bytes == null ? null : System.Text.Encoding.UTF8.GetString(Bytes); } }
	}

	public class Request
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		// Stand-in addition: a setting that maps the code's fixed hosts to local stand-ins (null: none).
		public static Func<Uri, Uri> Redirect;

		public string method;
		public Uri uri;
		public byte[] bytes;
		public Dictionary<string, string> headers = new Dictionary<string, string>();
		public Response response;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);
		}

		// The form goes as WWWForm gives it: its data (url-encoded) and its headers.
		public Request(string method, string uri, WWWForm form) : this(method, uri)
		{
			bytes = form.data;
			foreach (var h in form.headers) headers[h.Key] = h.Value;
		}

		public void Send(Action<Request> callback = null)
		{
			Task.Run(async () =>
			{
				try
				{
					var redirect = Redirect;
					using (var msg = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), redirect == null ? uri : redirect(uri)))
					{
						if (bytes != null) msg.Content = new ByteArrayContent(bytes);
						foreach (var h in headers)
							if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null) msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						using (var answer = await client.SendAsync(msg).ConfigureAwait(false))
						{
							response = new Response
							{
								Bytes = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false),
							};
						}
					}
				}
				catch (Exception)
				{
				}
				if (callback != null) Engine.Post(() => callback(this));
			});
		}
	}
}
