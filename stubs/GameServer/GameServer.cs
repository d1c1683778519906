// Stand-in for the game's backend server: serves /games/config from a patch file, keeps /track bodies, accepts /batch, refuses /iap/validate.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

public class GameServer
{
	public string PatchFilePath;
	/// <summary>HMAC-SHA1 key of the X-Bribetia-Signature header; empty unless set.</summary>
	public string Secret = string.Empty;
	/// <summary>When set, every request is answered 400 with {"error":{"code":ErrorCode}}.</summary>
	public int? ErrorCode;
	/// <summary>Bodies received on POST /track, in arrival order.</summary>
	public readonly ConcurrentQueue<string> Tracked = new ConcurrentQueue<string>();
	/// <summary>Every request as "METHOD /path body", in arrival order.</summary>
	public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
	public string BaseUrl { get; private set; }

	int _port;
	HttpListener _listener;

	public GameServer(string patchFilePath, int port = 0)
	{
		PatchFilePath = patchFilePath;
		_port = port;
	}

	public void Start()
	{
		if (_port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			_port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		BaseUrl = "http://127.0.0.1:" + _port;
		_listener = new HttpListener();
		_listener.Prefixes.Add(BaseUrl + "/");
		_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		_listener.Close();
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = _listener.GetContext(); }
			catch (Exception) { return; } // the listener was stopped
			try { Answer(context); }
			catch (Exception) { } // the client or the listener went away mid-answer
		}
	}

	void Answer(HttpListenerContext context)
	{
		string body = new StreamReader(context.Request.InputStream).ReadToEnd();
		Requests.Enqueue(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + body);
		int status = 200;
		string reply;
		try
		{
			switch (ErrorCode != null ? "error" : context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath)
			{
				case "error": status = 400; reply = "{\"error\":{\"code\":" + ErrorCode + "}}"; break;
				case "GET /games/config": reply = File.ReadAllText(PatchFilePath); break;
				case "POST /track": Tracked.Enqueue(body); reply = "{}"; break;
				case "POST /batch": reply = AcceptBatch(body); break;
				case "POST /iap/validate": status = 400; reply = "{\"error\":{\"code\":0,\"message\":\"purchase not verified\"}}"; break;
				default: status = 404; reply = "{\"error\":{\"code\":0,\"message\":\"not found\"}}"; break;
			}
		}
		catch (Exception e)
		{
			status = 500;
			reply = "{\"error\":{\"code\":0,\"message\":\"" + e.GetType().Name + "\"}}";
		}
		byte[] bytes = Encoding.UTF8.GetBytes(reply);
		HttpListenerResponse response = context.Response;
		response.StatusCode = status;
		response.ContentType = "application/json; charset=utf-8";
		response.Headers["Date"] = DateTime.UtcNow.ToString("r");
		response.Headers["X-Bribetia-Signature"] = Sign(reply);
		response.ContentLength64 = bytes.Length;
		response.OutputStream.Write(bytes, 0, bytes.Length);
		response.Close();
	}

	/// <summary>A transaction batch {type:[entries]} is answered {type:["OK", ...]}, one status per entry in order.</summary>
	static string AcceptBatch(string body)
	{
		var answer = new Dictionary<string, string[]>();
		foreach (JsonProperty type in JsonDocument.Parse(body).RootElement.EnumerateObject())
			answer[type.Name] = Array.ConvertAll(new string[type.Value.GetArrayLength()], _ => "OK");
		return JsonSerializer.Serialize(answer);
	}

	/// <summary>As the client checks it: lowercase hex HMAC-SHA1 of the ASCII body, keyed with the ASCII secret.</summary>
	public string Sign(string text)
	{
		return Convert.ToHexString(HMACSHA1.HashData(Encoding.ASCII.GetBytes(Secret), Encoding.ASCII.GetBytes(text))).ToLowerInvariant();
	}
}
