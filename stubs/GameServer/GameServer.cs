// Stand-in for the game server: answers the client's requests on 127.0.0.1 from a data file and keeps no game rules.
// Its payment paths answer unpaid; only AnswerPaid, which a test calls itself, makes them answer paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

/// <summary>
/// Data file: {"player": {the player's property tree}, "global_data": {shared data such as
/// "nation"}, "replies": {"/path": reply}}. A request is a POST of a JSON body to the path; the
/// reply is {"error":"ok","res":{...},"props":{...},"sync":{...}}, taken from "replies" ({} when
/// the path is not listed), with "error" "ok" and "res.server_time" (UTC now) filled in when the
/// listed reply lacks them. The login path also gets "res.player" and "res.global_data". A listed
/// string is the whole reply, as plain text (e.g. to a GET). The payment paths (/pay/...) answer
/// unpaid whatever the data file lists: the verification GET with the text Unpaid, the others with
/// Unpaid as their error; after AnswerPaid the verification answers "success" and the others as listed.
/// </summary>
public class GameServer
{
	public const string LoginPath = "/user/login";
	public const string Unpaid = "Payment not completed.";

	public readonly List<string> log = new List<string>();
	public readonly string address;

	JsonObject m_data;
	volatile bool m_paid;
	HttpListener m_listener = new HttpListener();

	public GameServer(string dataJson, int port)
	{
		m_data = JsonNode.Parse(dataJson).AsObject();
		address = "http://127.0.0.1:" + port;
		m_listener.Prefixes.Add(address + "/");
	}

	public void Start()
	{
		m_listener.Start();
		Task.Run(Serve);
	}

	public void Stop()
	{
		m_listener.Close();
	}

	/// <summary>
	/// For tests only: the player has paid, so the payment paths answer paid.
	/// </summary>
	public void AnswerPaid()
	{
		m_paid = true;
	}

	async Task Serve()
	{
		while (m_listener.IsListening)
		{
			HttpListenerContext ctx;
			try
			{
				ctx = await m_listener.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
			byte[] reply = Encoding.UTF8.GetBytes(Reply(ctx.Request.Url.AbsolutePath, body));
			ctx.Response.ContentType = "application/json";
			ctx.Response.OutputStream.Write(reply, 0, reply.Length);
			ctx.Response.Close();
		}
	}

	/// <summary>
	/// Logs the request and gives the reply listed for its path.
	/// </summary>
	public string Reply(string path, string body)
	{
		string line = path + " " + body;
		lock (log) log.Add(line);
		Console.WriteLine(line);

		JsonNode listed = m_data["replies"]?[path];
		if (path.StartsWith("/pay/"))
		{
			if (path == "/pay/verify") listed = m_paid ? "success" : Unpaid;
			else if (!m_paid) listed = new JsonObject { ["error"] = Unpaid };
		}
		if (listed is JsonValue) return listed.GetValue<string>();
		JsonObject reply = (listed?.DeepClone() as JsonObject) ?? new JsonObject();
		if (reply["error"] == null) reply["error"] = "ok";
		JsonObject res = reply["res"] as JsonObject;
		if (res == null) reply["res"] = res = new JsonObject();
		if (res["server_time"] == null) res["server_time"] = DateTime.UtcNow.ToString("o");
		if (path == LoginPath)
		{
			res["player"] = m_data["player"]?.DeepClone();
			res["global_data"] = m_data["global_data"]?.DeepClone();
		}
		return reply.ToJsonString();
	}
}
