// Stand-in for the game's ranking server, not the real one: it keeps the results in memory, on
// 127.0.0.1 only, and answers just what Rankings asks of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public class RankingServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly List<Ranking> rows = new List<Ranking>();

	// The address that Rankings.serverUrl points at.
	public readonly string url;

	// Starts on a free port.
	public RankingServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		url = "http://127.0.0.1:" + port + "/api.php/SayMyName";
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve()
	{
		while (true) {
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			HttpListenerRequest request = context.Request;
			string body = "Not found";
			context.Response.StatusCode = 404;
			if (request.Url.AbsolutePath == "/api.php/SayMyName") {
				context.Response.StatusCode = 200;
				body = request.HttpMethod == "POST" ? Post(new StreamReader(request.InputStream).ReadToEnd()) : Get(request.Url.Query);
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	static Dictionary<string, List<string>> Fields(string text)
	{
		Dictionary<string, List<string>> fields = new Dictionary<string, List<string>>();
		foreach (string pair in text.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			string[] kv = pair.Split('=', 2);
			string key = WebUtility.UrlDecode(kv[0]);
			if (!fields.ContainsKey(key)) fields[key] = new List<string>();
			fields[key].Add(WebUtility.UrlDecode(kv.Length > 1 ? kv[1] : string.Empty));
		}
		return fields;
	}

	// Stores the form's fields as a new row with a new id, and answers that id.
	string Post(string form)
	{
		Dictionary<string, List<string>> f = Fields(form);
		lock (rows) {
			Ranking row = new Ranking { id = rows.Count + 1, user = f["user"][0], institute = f["institute"][0], country = f["country"][0],
				Score = int.Parse(f["Score"][0]), Time = int.Parse(f["Time"][0]), Dificulty = int.Parse(f["Dificulty"][0]) };
			rows.Add(row);
			return row.id.ToString();
		}
	}

	static IComparable Column(Ranking row, string name) { return (IComparable)typeof(Ranking).GetProperty(name).GetValue(row); }

	// The rows, filtered by filter=COLUMN,eq,VALUE, ordered by each order[]=COLUMN[,desc] and cut
	// by page=NUMBER,SIZE, as {"SayMyName":[...]}.
	string Get(string query)
	{
		Dictionary<string, List<string>> f = Fields(query);
		IEnumerable<Ranking> result;
		lock (rows) result = rows.ToList();
		foreach (string filter in f.GetValueOrDefault("filter", new List<string>())) {
			string[] p = filter.Split(',');
			if (p[1] == "eq") result = result.Where(r => Column(r, p[0]).ToString() == p[2]);
		}
		IOrderedEnumerable<Ranking> ordered = result.OrderBy(r => 0);
		foreach (string order in f.GetValueOrDefault("order[]", new List<string>())) {
			string[] p = order.Split(',');
			ordered = p.Length > 1 && p[1] == "desc" ? ordered.ThenByDescending(r => Column(r, p[0])) : ordered.ThenBy(r => Column(r, p[0]));
		}
		result = ordered;
		if (f.ContainsKey("page")) {
			int[] page = f["page"][0].Split(',').Select(int.Parse).ToArray();
			result = result.Skip((page[0] - 1) * page[1]).Take(page[1]);
		}
		return JsonSerializer.Serialize(new { SayMyName = result });
	}

	public void Dispose() { listener.Close(); }
}
