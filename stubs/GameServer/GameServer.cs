/*
 * Stand-in for the game's online server (a plain replacement: the real one can't be had). An
 * HTTP server on 127.0.0.1 that answers every URL the OnlineTask_* classes call, in the protocol
 * OnlineClient reads: JSON {"result": ...} replies, the x-game-error-reason header and HTTP
 * status for errors, a session cookie from /login, and binary save games with the
 * x-game-save-token header. It keeps what the game sends in memory (players by device id,
 * linked accounts, saves with their tokens, the scores submitted to each leaderboard, mission
 * ratings per player, support tickets); news, events and the login config come from
 * GameServerData.json.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OnlineServer
{
	public static class GameServer
	{
		public const string DataFileName = "GameServerData.json";

		class Player
		{
			public string id;
			public JObject profile = new JObject();
			public Dictionary<string, KeyValuePair<string, string>> accounts = new Dictionary<string, KeyValuePair<string, string>>();
			public byte[] save = new byte[0];
			public string saveToken = string.Empty;
		}

		class ServerError : Exception
		{
			public int status;
			public string reason;
			public ServerError(int status, string reason) : base(reason) { this.status = status; this.reason = reason; }
		}

		class Reply
		{
			public JToken result;
			public byte[] binary;
			public Dictionary<string, string> headers = new Dictionary<string, string>();
		}

		static readonly object s_lock = new object();
		static HttpListener s_listener = null;
		static Thread s_thread = null;
		static JObject s_data = new JObject();
		static Dictionary<string, Player> s_players = new Dictionary<string, Player>();
		static Dictionary<string, Player> s_playersByDevice = new Dictionary<string, Player>();
		static Dictionary<string, Player> s_sessions = new Dictionary<string, Player>();
		static Dictionary<string, Dictionary<string, JObject>> s_scores = new Dictionary<string, Dictionary<string, JObject>>();
		static Dictionary<string, int> s_ratings = new Dictionary<string, int>();

		/// <summary>Every support ticket received, as sent (with the sender's player id).</summary>
		public static List<JObject> SupportTickets = new List<JObject>();

		/// <summary>When set, every request answers "maintenance" (for the error paths).</summary>
		public static bool Maintenance = false;

		public static bool IsRunning { get { return s_listener != null; } }

		/// <summary>Starts answering on http://127.0.0.1:port/ with empty player, save and score tables.</summary>
		public static void Start(int port)
		{
			Stop();
			lock (s_lock)
			{
				s_data = LoadData();
				s_players.Clear();
				s_playersByDevice.Clear();
				s_sessions.Clear();
				s_scores.Clear();
				s_ratings.Clear();
				SupportTickets.Clear();
				Maintenance = false;
			}
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			s_listener = listener;
			s_thread = new Thread(() => Serve(listener)) { IsBackground = true, Name = "GameServer" };
			s_thread.Start();
		}

		public static void Stop()
		{
			if (s_listener == null)
			{
				return;
			}
			HttpListener listener = s_listener;
			s_listener = null;
			listener.Close();
			s_thread.Join(2000);
			s_thread = null;
		}

		static void Serve(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Handle(context);
				}
				catch (Exception)
				{
				}
			}
		}

		static void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			byte[] body;
			using (MemoryStream stream = new MemoryStream())
			{
				request.InputStream.CopyTo(stream);
				body = stream.ToArray();
			}

			Reply reply = null;
			try
			{
				lock (s_lock)
				{
					reply = Route(request, body);
				}
			}
			catch (ServerError e)
			{
				response.StatusCode = e.status;
				response.Headers["x-game-error-reason"] = e.reason;
			}
			catch (Exception e)
			{
				response.StatusCode = 500;
				response.Headers["x-status-reason"] = e.Message;
			}

			byte[] output = new byte[0];
			if (reply != null)
			{
				foreach (KeyValuePair<string, string> header in reply.headers)
				{
					response.Headers[header.Key] = header.Value;
				}
				if (reply.binary != null)
				{
					response.ContentType = "application/octet-stream";
					output = reply.binary;
				}
				else
				{
					response.ContentType = "application/json; charset=utf-8";
					output = Encoding.UTF8.GetBytes(new JObject { { "result", reply.result } }.ToString(Formatting.None));
				}
			}
			response.ContentLength64 = output.Length;
			response.OutputStream.Write(output, 0, output.Length);
			response.Close();
		}

		static Reply Route(HttpListenerRequest request, byte[] body)
		{
			if (Maintenance)
			{
				throw new ServerError(503, "err_maintenance");
			}

			string path = Regex.Replace(request.Url.AbsolutePath, "/+", "/");
			switch (path)
			{
			case "/status":
				return Json(new JObject { { "status", "ok" } });
			case "/login":
				return Login(ReadJson(body));
			case "/news/combined":
				return Json(News(request.QueryString["lang"]));
			case "/events/current":
				return Json(Events(DateTime.UtcNow));
			}

			Player player = SessionPlayer(request);
			switch (path)
			{
			case "/device/update":
				s_playersByDevice[(string)ReadJson(body)["dev_id"] ?? string.Empty] = player;
				return Json(new JObject { { "updated", true } });
			case "/player/update":
				return UpdateProfile(player, ReadJson(body));
			case "/savegame/load":
				return new Reply { binary = player.save, headers = { { "x-game-save-token", player.saveToken } } };
			case "/savegame/save":
				return SaveGame(player, request.QueryString["token"] ?? string.Empty, body);
			case "/players/lookup":
				return Json(PlayerList(Ids(ReadJson(body)["player_ids"]).Select(id => Find(id)).Where(p => p != null)));
			case "/players/lookup_accounts":
				return Json(PlayerList(LookupAccounts(ReadJson(body)["accounts"] as JObject)));
			case "/linkaccount":
				return LinkAccount(request, player, ReadJson(body));
			case "/scores/submit":
				return SubmitScore(player, request.QueryString["lb_id"], ReadJson(body));
			case "/missions/rate":
				JObject rating = ReadJson(body);
				s_ratings[(string)rating["mission_id"] + "/" + player.id] = (int)rating["rating"];
				return Json(new JObject { { "rated", true } });
			case "/scores/list/global":
				return Json(Scores(request.QueryString["lb_id"], null));
			case "/scores/list/friends":
				List<string> friends = Ids(ReadJson(body)["player_ids"]);
				friends.Add(player.id);
				return Json(Scores(request.QueryString["lb_id"], friends));
			case "/support/submit":
				JObject ticket = ReadJson(body);
				ticket["player_id"] = player.id;
				if (string.IsNullOrEmpty((string)ticket["ticket_id"]))
				{
					ticket["ticket_id"] = "t" + (SupportTickets.Count + 1);
				}
				SupportTickets.Add(ticket);
				return Json(new JObject { { "ticket_id", ticket["ticket_id"] } });
			}
			throw new ServerError(404, "err_unknown");
		}

		static Reply Json(JToken result)
		{
			return new Reply { result = result };
		}

		static JObject ReadJson(byte[] body)
		{
			if (body.Length == 0)
			{
				return new JObject();
			}
			try
			{
				return JObject.Parse(Encoding.UTF8.GetString(body));
			}
			catch (JsonException)
			{
				throw new ServerError(400, "err_validation_failed");
			}
		}

		static List<string> Ids(JToken token)
		{
			return token is JArray ? token.Values<string>().ToList() : new List<string>();
		}

		static Player Find(string id)
		{
			Player player;
			return id != null && s_players.TryGetValue(id, out player) ? player : null;
		}

		static Player SessionPlayer(HttpListenerRequest request)
		{
			Match match = Regex.Match(request.Headers["cookie"] ?? string.Empty, "session=([^;]+)");
			Player player;
			if (!match.Success || !s_sessions.TryGetValue(match.Groups[1].Value, out player))
			{
				throw new ServerError(401, "game_not_logged_in");
			}
			return player;
		}

		static Reply Login(JObject data)
		{
			string deviceId = (string)data["dev_id"];
			if (string.IsNullOrEmpty(deviceId))
			{
				throw new ServerError(400, "err_validation_failed");
			}
			Player player;
			if (!s_playersByDevice.TryGetValue(deviceId, out player))
			{
				string lastDeviceId = (string)data["last_dev_id"];
				if (string.IsNullOrEmpty(lastDeviceId) || !s_playersByDevice.TryGetValue(lastDeviceId, out player))
				{
					player = new Player { id = "p" + (s_players.Count + 1) };
					s_players[player.id] = player;
				}
				s_playersByDevice[deviceId] = player;
			}

			string session = Guid.NewGuid().ToString("N");
			s_sessions[session] = player;

			Reply reply = Json(new JObject
			{
				{ "player", PlayerData(player) },
				{ "config", s_data["config"] ?? new JObject() }
			});
			reply.headers["Set-Cookie"] = "session=" + session + "; Path=/";
			return reply;
		}

		static JObject PlayerData(Player player)
		{
			JObject data = (JObject)player.profile.DeepClone();
			data["player_id"] = player.id;
			foreach (KeyValuePair<string, KeyValuePair<string, string>> account in player.accounts)
			{
				data["acc_" + account.Key + "_id"] = account.Value.Key;
				data["acc_" + account.Key + "_name"] = account.Value.Value;
			}
			return data;
		}

		static JObject PlayerList(IEnumerable<Player> players)
		{
			return new JObject { { "players", new JArray(players.Distinct().Select(p => PlayerData(p))) } };
		}

		static Reply UpdateProfile(Player player, JObject data)
		{
			foreach (JProperty property in data.Properties())
			{
				if (property.Name != "player_id" && !property.Name.StartsWith("acc_"))
				{
					player.profile[property.Name] = property.Value;
				}
			}
			return Json(new JObject { { "player", PlayerData(player) } });
		}

		static Reply SaveGame(Player player, string token, byte[] body)
		{
			if (player.saveToken != token)
			{
				throw new ServerError(409, "game_data_conflict");
			}
			player.save = body;
			player.saveToken = Guid.NewGuid().ToString("N");
			return new Reply { result = new JObject { { "saved", true } }, headers = { { "x-game-save-token", player.saveToken } } };
		}

		/// <summary>A submitted score becomes the player's entry on that leaderboard.</summary>
		static Reply SubmitScore(Player player, string leaderboardId, JObject data)
		{
			if (string.IsNullOrEmpty(leaderboardId))
			{
				throw new ServerError(404, "err_leaderboard_not_found");
			}
			Dictionary<string, JObject> board;
			if (!s_scores.TryGetValue(leaderboardId, out board))
			{
				board = new Dictionary<string, JObject>();
				s_scores[leaderboardId] = board;
			}
			board[player.id] = new JObject { { "score", data["score"] }, { "difficulty", data["difficulty"] ?? 0 } };
			return Json(new JObject { { "submitted", true } });
		}

		static JObject Scores(string leaderboardId, List<string> playerIds)
		{
			if (string.IsNullOrEmpty(leaderboardId))
			{
				throw new ServerError(404, "err_leaderboard_not_found");
			}
			string sorting = (string)s_data.SelectToken("leaderboards." + leaderboardId) ?? "DESC";
			Dictionary<string, JObject> board;
			s_scores.TryGetValue(leaderboardId, out board);
			IEnumerable<KeyValuePair<string, JObject>> entries = board ?? new Dictionary<string, JObject>();
			if (playerIds != null)
			{
				entries = entries.Where(e => playerIds.Contains(e.Key));
			}
			entries = sorting == "ASC" ? entries.OrderBy(e => (double)e.Value["score"]) : entries.OrderByDescending(e => (double)e.Value["score"]);

			JArray scores = new JArray();
			foreach (KeyValuePair<string, JObject> entry in entries)
			{
				Player player = Find(entry.Key);
				scores.Add(new JObject
				{
					{ "player_id", player.id },
					{ "player_name", player.profile["player_name"] ?? string.Empty },
					{ "player_avatar", player.profile["player_avatar"] ?? string.Empty },
					{ "score", entry.Value["score"] },
					{ "difficulty", entry.Value["difficulty"] }
				});
			}
			return new JObject { { "scores", scores }, { "lb_sorting", sorting } };
		}

		static IEnumerable<Player> LookupAccounts(JObject accounts)
		{
			List<Player> found = new List<Player>();
			foreach (JProperty accountType in (accounts ?? new JObject()).Properties())
			{
				List<string> ids = Ids(accountType.Value);
				found.AddRange(s_players.Values.Where(p => p.accounts.ContainsKey(accountType.Name) && ids.Contains(p.accounts[accountType.Name].Key)));
			}
			return found;
		}

		/// <summary>
		/// Links an account to the session's player. An account already linked to another player is
		/// a conflict: answered with both players until the game resends with resolve_use_mine
		/// (the account moves to this player) or resolve_use_other (the session becomes the other
		/// player).
		/// </summary>
		static Reply LinkAccount(HttpListenerRequest request, Player player, JObject data)
		{
			string type = ((string)data["acc_type"] ?? string.Empty).ToLower();
			string accountId = (string)data["acc_id"];
			if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(accountId))
			{
				throw new ServerError(400, "err_validation_failed");
			}
			string accountName = (string)data["acc_name"] ?? string.Empty;
			Player other = s_players.Values.FirstOrDefault(p => p != player && p.accounts.ContainsKey(type) && p.accounts[type].Key == accountId);

			if (other != null)
			{
				if ((bool?)data["resolve_use_other"] == true)
				{
					Match match = Regex.Match(request.Headers["cookie"] ?? string.Empty, "session=([^;]+)");
					s_sessions[match.Groups[1].Value] = other;
					foreach (string device in s_playersByDevice.Where(d => d.Value == player).Select(d => d.Key).ToList())
					{
						s_playersByDevice[device] = other;
					}
					return Json(new JObject { { "player", PlayerData(other) } });
				}
				if ((bool?)data["resolve_use_mine"] != true)
				{
					return Json(new JObject
					{
						{ "error", "account_linked_to_other_player" },
						{ "player", PlayerData(player) },
						{ "other_player", PlayerData(other) }
					});
				}
				other.accounts.Remove(type);
			}
			player.accounts[type] = new KeyValuePair<string, string>(accountId, accountName);
			return Json(new JObject { { "player", PlayerData(player) } });
		}

		static JArray News(string language)
		{
			JArray news = new JArray();
			foreach (JToken item in (s_data["news"] as JArray) ?? new JArray())
			{
				string itemLanguage = (string)item["lang"];
				if (string.IsNullOrEmpty(itemLanguage) || itemLanguage == language)
				{
					news.Add(item);
				}
			}
			return news;
		}

		/// <summary>
		/// Each event repeats every period_hours and is open for its first open_hours, counted
		/// from offset_hours after the Unix epoch (UTC).
		/// </summary>
		static JArray Events(DateTime now)
		{
			JArray events = new JArray();
			double hoursSinceEpoch = (now - DateTime.UnixEpoch).TotalHours;
			foreach (JToken item in (s_data["events"] as JArray) ?? new JArray())
			{
				double period = (double)item["period_hours"];
				double open = (double)item["open_hours"];
				double intoPeriod = ((hoursSinceEpoch - ((double?)item["offset_hours"] ?? 0)) % period + period) % period;
				bool isOpen = intoPeriod < open;
				events.Add(new JObject
				{
					{ "id", item["id"] },
					{ "is_open", isOpen },
					{ "hours_until_open", isOpen ? 0 : (int)Math.Ceiling(period - intoPeriod) },
					{ "hours_until_close", isOpen ? (int)Math.Ceiling(open - intoPeriod) : 0 }
				});
			}
			return events;
		}

		static JObject LoadData()
		{
			string path = Path.Combine(AppContext.BaseDirectory, DataFileName);
			if (File.Exists(path))
			{
				return JObject.Parse(File.ReadAllText(path));
			}
			using (Stream stream = typeof(GameServer).Assembly.GetManifestResourceStream(DataFileName))
			{
				if (stream == null)
				{
					return new JObject();
				}
				using (StreamReader reader = new StreamReader(stream))
				{
					return JObject.Parse(reader.ReadToEnd());
				}
			}
		}
	}
}
