// Stand-in for UnityHTTP's HTTP.Response: status, headers and body of an answered request.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace HTTP
{
	public class Response
	{
		public int status;
		public byte[] bytes;

		readonly Dictionary<string, List<string>> _headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		internal Response(HttpResponseMessage answer, byte[] body)
		{
			status = (int)answer.StatusCode;
			bytes = body;
			foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Headers)
				_headers[h.Key] = new List<string>(h.Value);
			foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Content.Headers)
				_headers[h.Key] = new List<string>(h.Value);
		}

		public string Text
		{
			get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); }
		}

		/// <summary>The first value of the header, or null when the answer has none.</summary>
		public string GetHeader(string name)
		{
			List<string> values;
			return _headers.TryGetValue(name, out values) && values.Count > 0 ? values[0] : null;
		}

		public IEnumerable<string> AvailableHeaders()
		{
			return _headers.Keys;
		}
	}
}
