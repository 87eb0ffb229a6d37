// Stand-in for the game's own server: answers the game's HTTP requests with JSON built from the files in data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStub {
	public class GameServer {
		// a blank 1x1 PNG, answered for every image
		static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
		static readonly string PngMd5 = Convert.ToHexStringLower(MD5.HashData(Png));
		static readonly JsonSerializerOptions Out = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly string baseUrl, dataDir;
		readonly bool verbose = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WIC_VERBOSE"));
		readonly Dictionary<string, JsonObject> boxes = new Dictionary<string, JsonObject>();
		JsonObject tiles, top;
		HttpListener listener;
		Thread thread;

		public GameServer(string baseUrl, string dataDir) {
			this.baseUrl = baseUrl.TrimEnd('/');
			this.dataDir = dataDir;
		}

		public void Start() {
			tiles = Load("tiles.json").AsObject();
			top = Load("top.json").AsObject();
			Uri u = new Uri(baseUrl);
			listener = new HttpListener();
			listener.Prefixes.Add("http://" + u.Host + ":" + u.Port + "/");
			listener.Start();
			thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		public void Stop() {
			if (listener == null) return;
			listener.Close();
			thread.Join();
			listener = null;
		}

		void Loop() {
			while (true) {
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch { return; }
				try { Serve(ctx); } catch (Exception e) { Console.WriteLine("[GameServer] " + e.Message); }
			}
		}

		void Serve(HttpListenerContext ctx) {
			HttpListenerRequest req = ctx.Request;
			string path = req.Url.AbsolutePath, body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
			int status = 200;
			string type = "application/json; charset=utf-8";
			byte[] bytes;
			if (path.StartsWith("/images/")) {
				bytes = Png;
				type = "image/png";
			} else {
				JsonNode answer;
				try {
					lock (boxes) answer = Answer(path.Trim('/').Split('/'), Parse(body));
				} catch (Exception e) {
					answer = null;
					Console.WriteLine("[GameServer] " + path + ": " + e.Message);
				}
				if (answer == null) {
					status = 404;
					answer = new JsonObject { ["error"] = "unknown path " + path };
				}
				bytes = Encoding.UTF8.GetBytes(answer.ToJsonString(Out));
			}
			if (verbose || status != 200) Console.WriteLine("[GameServer] " + req.HttpMethod + " " + path + " " + status + (body.Length > 0 ? " " + body : ""));
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		JsonNode Answer(string[] p, JsonObject body) {
			switch (p[0]) {
			case "levels": // /levels/{puzzle}/{stage}/{lang}/{special}
				return p.Length == 5 ? Level(p[2], p[1], p[3]) : null;
			case "boost": // /boost/{puzzle}/{stage}/extra/{lang}/{special}
				return p.Length == 6 && p[3] == "extra" ? Extra(p[2], p[1], p[4], body) : null;
			case "user":
				return p.Length < 3 ? null : p[1] == "top" ? Top(p, body) : Mail(p[1], p[2], body);
			case "shop": // /shop/android_inf
				return p.Length == 2 && p[1] == "android_inf" ? Load("shop.json") : null;
			case "stages": // /stages/{lang}
				return p.Length == 2 ? Stages(p[1]) : null;
			}
			return null;
		}

		JsonNode Level(string stage, string puzzle, string lang) {
			JsonNode level = Load("levels/" + stage + "_" + puzzle + ".json");
			if (level == null) return null;
			JsonObject o = new JsonObject();
			foreach (var kv in level.AsObject()) {
				o[kv.Key] = kv.Key == "tiles" || kv.Key == "pool1" || kv.Key == "pool2" ? Tiles(kv.Value.AsArray().Select(n => (int)n), lang) : kv.Value.DeepClone();
			}
			return o;
		}

		// each stage's image gets the MD5 of the image this server sends; quest descriptions in the asked language
		JsonNode Stages(string lang) {
			JsonNode stages = Load("stages.json");
			foreach (JsonNode st in stages["stages"].AsArray()) {
				st["md5"] = PngMd5;
				foreach (JsonNode q in st["quests"].AsArray()) q["description"] = (q["description"][lang] ?? q["description"]["en"]).DeepClone();
			}
			return stages;
		}

		// the level's tiles that are not on the board (the posted list)
		JsonNode Extra(string stage, string puzzle, string lang, JsonObject body) {
			JsonNode level = Load("levels/" + stage + "_" + puzzle + ".json");
			if (level == null) return null;
			HashSet<int> onBoard = new HashSet<int>((body["tiles"] as JsonArray ?? new JsonArray()).Select(t => (int)t["id"]));
			return new JsonObject { ["tiles"] = Tiles(level["tiles"].AsArray().Select(n => (int)n).Where(id => !onBoard.Contains(id)), lang) };
		}

		JsonArray Tiles(IEnumerable<int> ids, string lang) {
			return new JsonArray(ids.Select(id => {
				JsonNode t = tiles[id.ToString()];
				JsonArray text = (t[lang] ?? t["en"]).AsArray();
				return (JsonNode)new JsonObject {
					["id"] = id, ["name"] = text[0].DeepClone(), ["image"] = t["image"].DeepClone(), ["md5"] = PngMd5,
					["attributes"] = new JsonArray(text.Skip(1).Select(a => a.DeepClone()).ToArray()), ["weights"] = t["weights"].DeepClone()
				};
			}).ToArray());
		}

		// mailbox of one user: requests [{id, item}], inbox [uid], keys [uid]; a new user starts with data/mail.json
		JsonObject Box(string uid) {
			if (!boxes.TryGetValue(uid, out JsonObject box)) {
				box = Load("mail.json").AsObject();
				Remove(box["requests"].AsArray(), r => (string)r["id"] == uid);
				Remove(box["inbox"].AsArray(), r => (string)r == uid);
				Remove(box["keys"].AsArray(), r => (string)r == uid);
				boxes[uid] = box;
			}
			return box;
		}

		JsonNode Mail(string action, string me, JsonObject body) {
			JsonObject box = Box(me);
			string item = action.EndsWith("_life") ? "life" : "key";
			switch (action) {
			case "requests": case "inbox": case "keys":
				return new JsonObject { [action] = box[action].DeepClone() };
			case "request_life": case "request_key": // ask friends: a request in each one's box
				foreach (string f in Strings(body["from"])) {
					JsonArray r = Box(f)["requests"].AsArray();
					if (!r.Any(x => (string)x["id"] == me && (string)x["item"] == item)) r.Add(new JsonObject { ["id"] = me, ["item"] = item });
				}
				break;
			case "send_life": case "send_key": // answer friends' requests: a gift in each one's box
				foreach (string f in Strings(body["to"])) {
					Box(f)[item == "life" ? "inbox" : "keys"].AsArray().Add(me);
					Remove(box["requests"].AsArray(), x => (string)x["id"] == f && (string)x["item"] == item);
				}
				break;
			case "accept_life":
				foreach (string f in Strings(body["ids"])) {
					JsonArray inbox = box["inbox"].AsArray();
					JsonNode n = inbox.FirstOrDefault(x => (string)x == f);
					if (n != null) inbox.Remove(n);
				}
				break;
			case "use_keys":
				box["keys"].AsArray().Clear();
				break;
			default:
				return null;
			}
			return new JsonObject { ["result"] = "ok" };
		}

		// /user/top/get/{uid}/{stage}/{level} and /user/top/set/{uid}/{stage}/{level}/{score}, body {friends}
		JsonNode Top(string[] p, JsonObject body) {
			if (p.Length < 6 || !(p[2] == "get" || p[2] == "set" && p.Length == 7)) return null;
			string me = p[3];
			JsonObject scores = (top[p[4] + "_" + p[5]] ??= new JsonObject()).AsObject();
			if (p[2] == "set" && int.Parse(p[6]) > ((int?)scores[me] ?? 0)) scores[me] = int.Parse(p[6]);
			HashSet<string> who = new HashSet<string>(Strings(body["friends"])) { me };
			var list = scores.Where(kv => who.Contains(kv.Key)).OrderByDescending(kv => (int)kv.Value)
				.Select((kv, i) => (JsonNode)new JsonObject { ["id"] = kv.Key, ["place"] = i + 1, ["result"] = (int)kv.Value });
			return new JsonObject { ["top"] = new JsonArray(list.ToArray()) };
		}

		JsonNode Load(string file) {
			string path = Path.Combine(dataDir, file);
			return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
		}

		static JsonObject Parse(string body) {
			try { return JsonNode.Parse(body) as JsonObject ?? new JsonObject(); } catch { return new JsonObject(); }
		}

		static IEnumerable<string> Strings(JsonNode n) {
			return n is JsonArray a ? a.Select(x => x.ToString()).ToList() : new List<string>();
		}

		static void Remove(JsonArray a, Func<JsonNode, bool> match) {
			foreach (JsonNode n in a.Where(match).ToList()) a.Remove(n);
		}
	}
}
