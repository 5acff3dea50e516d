// Stand-in for the GG billing service (the GG-coin wallet, the payment gateway and its IP echo): a small HTTP server on
// 127.0.0.1, started with its price plan. It answers unpaid: a zero balance, so deductions fail, and DLP results that
// fail. Only AnswerPaid, which a test calls itself, lets payments through. It keeps every request's fields (requests).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class GGBilling
{
	public List<Dictionary<string, string>> requests = new List<Dictionary<string, string>>();
	string m_plan;
	int m_balance;
	int m_paid;
	int m_next = 1;
	Dictionary<string, JsonObject> m_done = new Dictionary<string, JsonObject>();
	Dictionary<string, JsonObject> m_dlp = new Dictionary<string, JsonObject>();
	HttpListener m_listener;

	public GGBilling(string planJson)
	{
		m_plan = planJson;
	}

	/// <summary>
	/// Starts serving on a free loopback port, or the given one, and returns the port.
	/// </summary>
	public int Start(int port = 0)
	{
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		m_listener = new HttpListener();
		m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		m_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
		return port;
	}

	public void Stop()
	{
		m_listener.Close();
	}

	/// <summary>
	/// For tests only: the player has paid for coins GG coins, so the balance holds them and DLP results pass.
	/// </summary>
	public void AnswerPaid(int coins)
	{
		lock (this)
		{
			m_paid = coins;
			m_balance += coins;
		}
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext c;
			try
			{
				c = m_listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			byte[] reply;
			try
			{
				Dictionary<string, string> q = new Dictionary<string, string>();
				q["page"] = c.Request.Url.Segments[c.Request.Url.Segments.Length - 1].ToLowerInvariant();
				foreach (string key in c.Request.QueryString.AllKeys) if (key != null) q[key] = c.Request.QueryString[key];
				string body = new StreamReader(c.Request.InputStream).ReadToEnd();
				if (body.StartsWith("{"))
				{
					foreach (KeyValuePair<string, JsonNode> f in JsonNode.Parse(body).AsObject()) q[f.Key] = f.Value?.ToString();
				}
				lock (this)
				{
					requests.Add(q);
					reply = Encoding.UTF8.GetBytes(Answer(q, c.Request.RemoteEndPoint.Address.ToString()));
				}
			}
			catch (Exception e)
			{
				c.Response.StatusCode = 400;
				reply = Encoding.UTF8.GetBytes(e.Message);
			}
			c.Response.OutputStream.Write(reply, 0, reply.Length);
			c.Response.Close();
		}
	}

	string Answer(Dictionary<string, string> q, string ip)
	{
		string id;
		JsonObject row;
		switch (q["page"])
		{
		case "getip.php":
			return ip;
		case "getcoinbalanceapi":
			return new JsonObject { ["resp_msg"] = "success", ["coin_balance"] = m_balance }.ToJsonString();
		case "getpriceplan.ashx":
			return new JsonObject { ["result"] = "true", ["data"] = JsonNode.Parse(m_plan) }.ToJsonString();
		case "deductcoinapi.ashx":
			int charge;
			int.TryParse(Field(q, "charge_amount"), out charge);
			if (charge <= 0 || charge > m_balance) return Fail("Not enough GG coin.");
			m_balance -= charge;
			id = "C" + m_next++;
			m_done[id] = Row(q, id, "charged_amount", charge, "coin_balance", m_balance, "game_money_amount", Field(q, "game_money_amount"), "game_currency", Field(q, "game_currency"));
			return Reply("Deducted.", new JsonArray(new JsonObject { ["transaction_id"] = id }));
		case "getdeductresultapi.ashx":
			return m_done.TryGetValue(Field(q, "transaction_id"), out row) ? Reply("Coin deducted.", new JsonArray(row.DeepClone())) : Fail("Transaction not found.");
		case "requestdlptransactionid.ashx":
			id = "D" + m_next++;
			m_dlp[id] = Row(q, id, "payment_code", "DLP", "currency", "GGCOIN");
			return Reply("OK", new JsonObject { ["transaction_id"] = id });
		case "requestdlpresult.ashx":
			if (m_paid == 0 || !m_dlp.TryGetValue(Field(q, "transaction_id"), out row)) return Fail("Payment not completed.");
			row = (JsonObject)row.DeepClone();
			row["price"] = m_paid;
			row["ggcoin_amount"] = m_paid;
			return Reply("Payment completed.", new JsonArray(row));
		default:
			return Fail("Unknown service.");
		}
	}

	static string Field(Dictionary<string, string> q, string key)
	{
		string value;
		return q.TryGetValue(key, out value) ? value : "";
	}

	static JsonObject Row(Dictionary<string, string> q, string id, params object[] fields)
	{
		JsonObject row = new JsonObject { ["transaction_id"] = id, ["reference_id"] = Field(q, "reference_id"), ["other"] = Field(q, "other"), ["unixtimestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() };
		for (int i = 0; i < fields.Length; i += 2) row[(string)fields[i]] = fields[i + 1].ToString();
		return row;
	}

	static string Reply(string remark, JsonNode data)
	{
		return new JsonObject { ["result"] = "true", ["remark"] = remark, ["data"] = data }.ToJsonString();
	}

	static string Fail(string remark)
	{
		return new JsonObject { ["result"] = "false", ["remark"] = remark }.ToJsonString();
	}
}
