// Stand-in for UnityHTTP's HTTP.Request: a real HTTP request through .NET's HttpClient that is done on a later frame.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient Plain = new HttpClient();
		static readonly HttpClient Gzip = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip });

		public string method;
		public string uri;
		public byte[] bytes;
		public bool acceptGzip = true;
		public Response response;
		public Exception exception;

		readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
		volatile bool _finished;
		static int _unfinished;
		int _sentFrame;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = uri;
		}

		/// <summary>The body as UTF-8 text.</summary>
		public string Text
		{
			get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); }
			set { bytes = value == null ? null : Encoding.UTF8.GetBytes(value); }
		}

		/// <summary>True once the answer (or the exception) is in, never in the frame of Send.</summary>
		public bool isDone
		{
			get { return _finished && Time.frameCount > _sentFrame; }
		}

		/// <summary>For the host and tests: how many sent requests have no answer yet.</summary>
		public static int Unfinished
		{
			get { return _unfinished; }
		}

		public void AddHeader(string name, string value)
		{
			_headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public void SetHeader(string name, string value)
		{
			_headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			AddHeader(name, value);
		}

		public void Send()
		{
			_sentFrame = Time.frameCount;
			_finished = false;
			response = null;
			exception = null;
			Interlocked.Increment(ref _unfinished);
			Task.Run(async () =>
			{
				try
				{
					HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri);
					if (bytes != null)
						message.Content = new ByteArrayContent(bytes);
					foreach (KeyValuePair<string, string> h in _headers)
						if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
							message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using (HttpResponseMessage answer = await (acceptGzip ? Gzip : Plain).SendAsync(message))
						response = new Response(answer, await answer.Content.ReadAsByteArrayAsync());
				}
				catch (Exception e)
				{
					exception = e;
				}
				_finished = true;
				Interlocked.Decrement(ref _unfinished);
			});
		}
	}
}
