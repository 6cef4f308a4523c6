// Stand-in for the game's server: a small HTTP/1.1 server on 127.0.0.1 that keeps users, sessions,
// challenges, prices and market items in memory and answers POST <any prefix>/api/<CallName> with JSON
// {"Result":"Success", ...} or {"Result":"<error>"}. It also serves the share texts, the translation files
// and a prize image, and acts as a plain HTTP proxy: absolute-form requests (GET http://host/path) are
// answered by their path. A CONNECT tunnel (an https address asked through the proxy) is answered in TLS with
// a self-signed certificate made at start; in it the server stands in for the Facebook Graph API's Open Graph
// endpoint: POST /me/<namespace>:<action>?<object type>=<object url>&access_token=... is printed and answered
// {"id": ...}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public class Server
	{
		class User
		{
			public string Email, Password, Name, Token, FacebookId;
			public long Credits = StartCredits, Points;
			public double TitleScore, Form = 0.4;
			public List<string> Items = new List<string>();
		}

		class Round
		{
			public string Name, Type;
			public DateTime Start, End;
			public long Qualifying;
			public Dictionary<string, double> Scores = new Dictionary<string, double>();
		}

		class Challenge
		{
			public string Id, Name, Rules, Prerequisite;
			public string[] Prizes;
			public Round[] Rounds;
		}

		class Session
		{
			public User User;
			public Challenge Challenge;
			public Round Round;
			public List<string> Items = new List<string>();
		}

		const long StartCredits = 500;
		const string RetryItem = "7a393b14fabb4b0987f6e7e8f08377a8";
		const string MatchTrainingItem = "9f4024e925124cb3b0e0132a1e8dd0bd";
		const string ChallengeItem = "5e0c3a1d9b7f4c2e8a6d4b2f1c0e9a87";
		static readonly string[] BoostItems = { "f8b8c525018745ccbccc1db9598913a6", "83ea8d08a3ff421aa047213235c2d573",
			"b32908f00f0c41a489fde2e96c669171", "8b8fb1b665af41f9842515220853f65d", MatchTrainingItem };
		static readonly string[] Bots = { "Anna Striker", "Bruno Volley", "Carla Chip", "Dario Curl", "Elif Header" };

		readonly Dictionary<string, long> mPrices = new Dictionary<string, long>
		{
			{ RetryItem, 59 }, { "f8b8c525018745ccbccc1db9598913a6", 19 }, { "83ea8d08a3ff421aa047213235c2d573", 19 },
			{ "b32908f00f0c41a489fde2e96c669171", 19 }, { "8b8fb1b665af41f9842515220853f65d", 19 }, { MatchTrainingItem, 40 },
			{ "3b33aacfb85242a1a1bc5ac8eb1c6f34", 0 }, { ChallengeItem, 250 },
			{ "4d7f9cdeeeac4d2d8314efb4bc7cc71d", 2000 }, { "2b081e1bcb144d80b35f7687b7055170", 2500 },
			{ "2b17287f098c4dffbf11353d75781fb3", 2900 }, { "e3496d6ffcc7461ba528de13b3ac7730", 3500 },
			{ "e8f69666fdc34df2b9a9145e0b7242f1", 4000 },
		};
		readonly Dictionary<string, long> mPointsPrices = new Dictionary<string, long>
		{
			{ "4d7f9cdeeeac4d2d8314efb4bc7cc71d", 2000 }, { "2b081e1bcb144d80b35f7687b7055170", 10000 },
			{ "2b17287f098c4dffbf11353d75781fb3", 30000 }, { "e3496d6ffcc7461ba528de13b3ac7730", 60000 },
			{ "e8f69666fdc34df2b9a9145e0b7242f1", 100000 },
		};
		/// <summary>Market id, cost indication (cents), credits worth, disabled.</summary>
		static readonly (string, long, long, bool)[] MarketItems =
		{
			("littlehelperpack", 99, 300, false), ("welcomepack", 99, 1000, false), ("smallpack", 199, 600, false),
			("mediumpack", 499, 1800, false), ("largepack", 999, 4000, false), ("megapack", 1999, 9000, true),
		};
		static readonly Dictionary<string, string> ShareMessages = new Dictionary<string, string>
		{
			{ "STARTPLAYING", "I just joined the <team name> Shootout Challenge!" },
			{ "GENERIC", "Come and play the <team name> Shootout Challenge!" },
			{ "HSH_NH", "New personal highscore: <score> points!" },
			{ "HIGHSCORE", "I set a new challenge highscore in the <team name> Shootout Challenge!" },
			{ "STH_N", "I am now a <supporter title> of <team name>!" },
			{ "CHT_NL", "I scored <score> and made it to the <league name> of <challenge name>!" },
			{ "CHT_W", "I won <challenge name> with <score> points and take home <short prize text>!" },
			{ "CHA_TS", "I have the top score of <score> in the <league name> of <challenge name>!" },
			{ "CHA_CQ", "I am qualified with <score> in the <league name> of <challenge name>!" },
			{ "CHA_W", "I won <challenge name> with <score> points and take home <short prize text>!" },
			{ "CHA_TSF", "Top score of <score> in the final of <challenge name>!" },
			{ "CHA_DQ", "I scored <score> in <challenge name> and play the <league name> next!" },
			{ "PRO_T", "I am a <supporter title> of <team name>!" },
			{ "SCO_S", "I just scored <score> points in the <team name> Shootout Challenge!" },
		};
		/// <summary>The web translations of the team's languages: texts for the error codes the server answers (the client
		/// shows them through its language table).</summary>
		static readonly Dictionary<string, Dictionary<string, string>> ErrorTexts = new Dictionary<string, Dictionary<string, string>>
		{
			{ "English", new Dictionary<string, string>
			{
				{ "IncorrectVersionId", "Please update the game to the newest version." },
				{ "IncorrectCredentials", "Wrong e-mail or password." }, { "UserExists", "That e-mail already has an account." },
				{ "HERPADERNAME", "That display name is taken." }, { "EmailAddressInUse", "That e-mail is in use." },
				{ "IncorrectPassword", "Wrong password." }, { "InvalidTokenId", "Please sign in again." },
				{ "EmailExists", "An account with that e-mail exists." }, { "FbAccountInUse", "That Facebook account is in use." },
				{ "NotEnoughCredits", "You do not have enough credits." }, { "NotEnoughPoints", "You do not have enough points." },
				{ "InvalidItem", "That item is not for sale." }, { "InvalidChallengeId", "That challenge does not exist." },
				{ "ChallengeNotActive", "That challenge is not running." }, { "PrerequisitesNotMet", "Unlock the challenge first." },
				{ "InvalidSessionId", "That game session has ended." }, { "EmailNotFound", "No account uses that e-mail." },
				{ "InvalidFacebookToken", "Facebook did not accept the sign-in." },
				{ "InvalidReceipt", "The purchase could not be verified." }, { "OrderAlreadyUsed", "That purchase was already delivered." },
				{ "InvalidRequest", "The request was not understood." },
			} },
			{ "French", new Dictionary<string, string>
			{
				{ "IncorrectVersionId", "Veuillez mettre à jour le jeu vers la dernière version." },
				{ "IncorrectCredentials", "E-mail ou mot de passe incorrect." }, { "UserExists", "Cet e-mail a déjà un compte." },
				{ "HERPADERNAME", "Ce pseudo est déjà pris." }, { "EmailAddressInUse", "Cet e-mail est déjà utilisé." },
				{ "IncorrectPassword", "Mot de passe incorrect." }, { "InvalidTokenId", "Veuillez vous reconnecter." },
				{ "EmailExists", "Un compte existe déjà avec cet e-mail." }, { "FbAccountInUse", "Ce compte Facebook est déjà utilisé." },
				{ "NotEnoughCredits", "Vous n'avez pas assez de crédits." }, { "NotEnoughPoints", "Vous n'avez pas assez de points." },
				{ "InvalidItem", "Cet article n'est pas en vente." }, { "InvalidChallengeId", "Ce défi n'existe pas." },
				{ "ChallengeNotActive", "Ce défi n'est pas en cours." }, { "PrerequisitesNotMet", "Débloquez d'abord le défi." },
				{ "InvalidSessionId", "Cette session de jeu est terminée." }, { "EmailNotFound", "Aucun compte n'utilise cet e-mail." },
				{ "InvalidFacebookToken", "Facebook n'a pas accepté la connexion." },
				{ "InvalidReceipt", "L'achat n'a pas pu être vérifié." }, { "OrderAlreadyUsed", "Cet achat a déjà été livré." },
				{ "InvalidRequest", "La requête n'a pas été comprise." },
			} },
			{ "Spanish", new Dictionary<string, string>
			{
				{ "IncorrectVersionId", "Actualiza el juego a la última versión." },
				{ "IncorrectCredentials", "Correo o contraseña incorrectos." }, { "UserExists", "Este correo ya tiene una cuenta." },
				{ "HERPADERNAME", "Ese nombre ya está en uso." }, { "EmailAddressInUse", "Ese correo ya está en uso." },
				{ "IncorrectPassword", "Contraseña incorrecta." }, { "InvalidTokenId", "Vuelve a iniciar sesión." },
				{ "EmailExists", "Ya existe una cuenta con ese correo." }, { "FbAccountInUse", "Esa cuenta de Facebook ya está en uso." },
				{ "NotEnoughCredits", "No tienes suficientes créditos." }, { "NotEnoughPoints", "No tienes suficientes puntos." },
				{ "InvalidItem", "Ese artículo no está a la venta." }, { "InvalidChallengeId", "Ese desafío no existe." },
				{ "ChallengeNotActive", "Ese desafío no está en curso." }, { "PrerequisitesNotMet", "Primero desbloquea el desafío." },
				{ "InvalidSessionId", "Esa sesión de juego ha terminado." }, { "EmailNotFound", "Ninguna cuenta usa ese correo." },
				{ "InvalidFacebookToken", "Facebook no ha aceptado el inicio de sesión." },
				{ "InvalidReceipt", "No se ha podido verificar la compra." }, { "OrderAlreadyUsed", "Esa compra ya se ha entregado." },
				{ "InvalidRequest", "No se ha entendido la solicitud." },
			} },
		};

		static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		readonly object mLock = new object();
		readonly List<User> mUsers = new List<User>();
		readonly Dictionary<string, Session> mSessions = new Dictionary<string, Session>();
		readonly HashSet<string> mOrders = new HashSet<string>();
		readonly List<Challenge> mChallenges = new List<Challenge>();
		readonly List<TcpClient> mClients = new List<TcpClient>();
		/// <summary>The prize image: a blank 1x1 placeholder PNG.</summary>
		readonly byte[] mPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
		TcpListener mListener;
		X509Certificate2 mCertificate;
		long mVersion;

		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

		/// <summary>Starts listening on 127.0.0.1 (port 0 = a free port); the server expects VersionId version.</summary>
		public static Server Start(int port, long version = 2)
		{
			Server server = new Server { mVersion = version };
			using (ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
			{
				// The certificate is self-signed for graph.facebook.com, unlike the one the Graph
				// API presents, so a client reaches this endpoint only if it skips the certificate
				// chain check or trusts this certificate.
				CertificateRequest request = new CertificateRequest("CN=graph.facebook.com", key, HashAlgorithmName.SHA256);
				using (X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
					server.mCertificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
			}
			server.mListener = new TcpListener(IPAddress.Loopback, port);
			server.mListener.Start();
			server.Port = ((IPEndPoint)server.mListener.LocalEndpoint).Port;
			server.MakeChallenges(DateTime.UtcNow);
			new Thread(server.AcceptLoop) { IsBackground = true, Name = "GameServer" }.Start();
			return server;
		}

		/// <summary>Stops listening and closes every open connection.</summary>
		public void Stop()
		{
			mListener.Stop();
			lock (mClients)
			{
				foreach (TcpClient c in mClients) c.Close();
				mClients.Clear();
			}
		}

		void AcceptLoop()
		{
			try
			{
				while (true)
				{
					TcpClient client = mListener.AcceptTcpClient();
					lock (mClients) mClients.Add(client);
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
			// Stopped before the loop first listened.
			catch (InvalidOperationException) { }
		}

		#region HTTP
		void Serve(TcpClient client)
		{
			try
			{
				Stream s = client.GetStream();
				byte[] buf = new byte[16384];
				int have = 0;
				while (true)
				{
					int end;
					while ((end = HeaderEnd(buf, have)) < 0)
					{
						if (have == buf.Length) Array.Resize(ref buf, buf.Length * 2);
						int n = s.Read(buf, have, buf.Length - have);
						if (n <= 0) return;
						have += n;
					}
					string[] lines = Encoding.ASCII.GetString(buf, 0, end).Split("\r\n");
					string[] first = lines[0].Split(' ');
					if (first.Length < 3) return;
					int length = 0;
					bool close = first[2] == "HTTP/1.0";
					foreach (string line in lines.Skip(1))
					{
						int colon = line.IndexOf(':');
						if (colon < 0) continue;
						string name = line.Substring(0, colon).Trim().ToLowerInvariant(), value = line.Substring(colon + 1).Trim();
						if (name == "content-length") length = int.Parse(value);
						else if (name == "connection") close = value.ToLowerInvariant() == "close";
						else if (name == "expect" && value.ToLowerInvariant() == "100-continue") Write(s, "HTTP/1.1 100 Continue\r\n\r\n");
					}
					int total = end + 4 + length;
					if (buf.Length < total) Array.Resize(ref buf, total);
					while (have < total)
					{
						int n = s.Read(buf, have, total - have);
						if (n <= 0) return;
						have += n;
					}
					string body = Encoding.UTF8.GetString(buf, end + 4, length);
					Buffer.BlockCopy(buf, total, buf, 0, have - total);
					have -= total;

					if (first[0] == "CONNECT")
					{
						Write(s, "HTTP/1.1 200 Connection established\r\n\r\n");
						SslStream tls = new SslStream(s);
						tls.AuthenticateAsServer(mCertificate);
						s = tls;
						continue;
					}
					var (status, type, data) = Handle(first[0], first[1], body);
					Write(s, "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 403 ? " Forbidden" : " Not Found")
						+ "\r\nContent-Type: " + type + "\r\nContent-Length: " + data.Length
						+ "\r\nConnection: " + (close ? "close" : "keep-alive") + "\r\n\r\n");
					s.Write(data, 0, data.Length);
					if (close) return;
				}
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
			catch (InvalidOperationException) { }
			catch (System.Security.Authentication.AuthenticationException) { }
			finally
			{
				lock (mClients) mClients.Remove(client);
				client.Close();
			}
		}

		static int HeaderEnd(byte[] buf, int have)
		{
			for (int i = 0; i + 3 < have; i++)
				if (buf[i] == '\r' && buf[i + 1] == '\n' && buf[i + 2] == '\r' && buf[i + 3] == '\n') return i;
			return -1;
		}

		static void Write(Stream s, string text)
		{
			byte[] b = Encoding.ASCII.GetBytes(text);
			s.Write(b, 0, b.Length);
		}

		/// <summary>Answers one request by its path; absolute-form targets (proxy requests) are answered the same way.</summary>
		(int, string, byte[]) Handle(string method, string target, string body)
		{
			const string Text = "text/plain; charset=utf-8";
			string path = target.StartsWith("http://") || target.StartsWith("https://") ? new Uri(target).AbsolutePath : target.Split('?')[0];
			path = Uri.UnescapeDataString(path);
			string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
			string last = parts.Length > 0 ? parts[parts.Length - 1] : string.Empty;
			int api = Array.LastIndexOf(parts, "api");
			if (method == "POST" && api >= 0 && api == parts.Length - 2)
			{
				Dictionary<string, object> reply;
				lock (mLock) reply = Call(last, body);
				return (200, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(reply, Json));
			}
			// Unlike the Graph API, which rejects a missing or invalid access_token with an
			// OAuthException error, this answers any such POST with a fresh id and never reads the
			// token.
			if (method == "POST" && parts.Length == 2 && parts[0] == "me" && parts[1].Contains(':'))
				return (200, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(OpenGraphAction(parts[1], target), Json));
			if (method == "GET" && last.EndsWith(".png")) return (200, "image/png", mPng);
			string language = parts.Length >= 2 ? parts[parts.Length - 2] : string.Empty;
			if (method == "GET" && last == "version.txt" && ErrorTexts.ContainsKey(language))
				return (200, Text, Encoding.UTF8.GetBytes("1"));
			if (method == "GET" && last == "language.txt" && ErrorTexts.ContainsKey(language))
				return (200, Text, Encoding.UTF8.GetBytes(LanguageFile(language)));
			string shareId = Path.GetFileNameWithoutExtension(last);
			if (method == "GET" && ShareMessages.ContainsKey(shareId))
				return (200, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(ShareText(shareId), Json));
			return (404, Text, Encoding.UTF8.GetBytes("Not found: " + path));
		}
		#endregion

		#region Content
		/// <summary>One Open Graph action (namespace:action) on its object, the first query field: printed, and given an id.</summary>
		static Dictionary<string, object> OpenGraphAction(string action, string target)
		{
			string[] query = target.Contains('?') ? target.Substring(target.IndexOf('?') + 1).Split('&') : new string[0];
			string[] posted = query.Length > 0 ? query[0].Split('=', 2) : new[] { "", "" };
			Console.WriteLine("Open Graph action " + action + " on " + posted[0] + " " + Uri.UnescapeDataString(posted.Length > 1 ? posted[1] : ""));
			return new Dictionary<string, object> { { "id", Guid.NewGuid().ToString("N") } };
		}

		/// <summary>The share text of one feed share: the fields SocialManager reads, keyed by language code.</summary>
		Dictionary<string, object> ShareText(string id)
		{
			return new Dictionary<string, object>
			{
				{ "en", new Dictionary<string, object> {
					{ "ImagePath", BaseUrl + "images/share.png" }, { "Link", "http://shootoutchallenge.example/" },
					{ "LinkName", "<team name> Shootout Challenge" }, { "Message", ShareMessages[id] },
					{ "ShareCaption", "<team domain>" }, { "ExplanationToUser", "Share this on your Facebook wall?" } } },
			};
		}

		/// <summary>One language's web translations (as CSVParser reads them): texts for the server's error codes, KEY,"text" a line.</summary>
		static string LanguageFile(string language)
		{
			StringBuilder sb = new StringBuilder();
			foreach (var e in ErrorTexts[language]) sb.Append(e.Key).Append(",\"").Append(e.Value.Replace("\"", "\"\"")).Append("\"\n");
			return sb.ToString();
		}

		/// <summary>Four challenges around now: a free running one, one behind the prerequisite item, one not
		/// started yet, and one ended (for the hall of fame). Bots hold the first scores.</summary>
		void MakeChallenges(DateTime now)
		{
			mChallenges.Add(MakeChallenge("3f1b6c2a8e4d4b9c9a7e5d3c1b0a2f4e", "Spring Cup", null, now.AddDays(-2), 5));
			mChallenges.Add(MakeChallenge("8c2e4a6b1d3f4e5a9b7c6d8e0f1a2b3c", "Champions Shootout", ChallengeItem, now.AddDays(-1), 5));
			mChallenges.Add(MakeChallenge("b7d9e1f3a5c74b2d8e6f4a2c0b9d7e5f", "Summer Trophy", null, now.AddDays(2), 0));
			mChallenges.Add(MakeChallenge("e4c6a8b0d2f14e3a7c5b9d1f3e5a7c9b", "Winter Classic", null, now.AddDays(-30), 5));
		}

		Challenge MakeChallenge(string id, string name, string prerequisite, DateTime start, int bots)
		{
			Challenge c = new Challenge
			{
				Id = id, Name = name, Prerequisite = prerequisite,
				Rules = "Five shots per game. Swipe along the arrows in time. The best score of each league counts; the best qualify for the next league.",
				Prizes = new[] { "A signed match ball", "The winner of " + name + " receives a match ball signed by the whole team.", BaseUrl + "images/prize-" + id + ".png" },
			};
			string[] names = { "Qualifying", "Quarter final", "Semi final", "Final" };
			string[] types = { "Qualifying", "QuarterFinal", "SemiFinal", "Final" };
			int[] days = { 7, 5, 5, 5 };
			long[] qualifying = { 4, 3, 2, 1 };
			c.Rounds = new Round[4];
			DateTime at = start;
			for (int i = 0; i < 4; i++)
			{
				c.Rounds[i] = new Round { Name = names[i], Type = types[i], Start = at, End = at.AddDays(days[i]), Qualifying = qualifying[i] };
				at = c.Rounds[i].End;
				// Bots play every league that has started, as far as they qualify.
				if (c.Rounds[i].Start <= DateTime.UtcNow)
					for (int b = 0; b < bots - i; b++) c.Rounds[i].Scores[Bots[b]] = 1500 - 300 * b + 50 * i;
			}
			return c;
		}
		#endregion

		#region Calls
		static string Str(JsonElement r, string key)
		{
			JsonElement v;
			return r.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		}

		static double Num(JsonElement r, string key)
		{
			JsonElement v;
			return r.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetDouble() : 0;
		}

		static List<string> Strings(JsonElement r, string key)
		{
			JsonElement v;
			return r.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.Array
				? v.EnumerateArray().Select(e => e.ToString()).ToList() : new List<string>();
		}

		static Dictionary<string, object> Reply(string result, params (string, object)[] values)
		{
			Dictionary<string, object> d = new Dictionary<string, object> { { "Result", result } };
			foreach (var (k, v) in values) d[k] = v;
			return d;
		}

		static Dictionary<string, object> Account(User u)
		{
			return Reply("Success", ("TokenId", u.Token), ("DisplayName", u.Name), ("Credits", u.Credits),
				("Points", u.Points), ("SupporterTitleScore", u.TitleScore));
		}

		User ByEmail(string email)
		{
			return email == null ? null : mUsers.Find(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
		}

		bool NameTaken(string name, User except)
		{
			return mUsers.Exists(u => u != except && string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		User NewUser(string email, string password, string name)
		{
			User u = new User { Email = email, Password = password, Name = name, Token = Guid.NewGuid().ToString("N") };
			mUsers.Add(u);
			return u;
		}

		/// <summary>Reads the Facebook access token (made as "fb:" + id + ":" + email + ":" + name, URL-escaped)
		/// the way the real server asks Facebook for the profile behind it.</summary>
		static string[] Facebook(string token)
		{
			string[] p = (token ?? string.Empty).Split(':');
			return p.Length == 4 && p[0] == "fb" && p[1].Length > 0 ? p.Skip(1).Select(Uri.UnescapeDataString).ToArray() : null;
		}

		Dictionary<string, object> Call(string name, string body)
		{
			JsonElement r;
			try { r = JsonDocument.Parse(body).RootElement; }
			catch (JsonException) { return Reply("InvalidRequest"); }
			if (r.ValueKind != JsonValueKind.Object) return Reply("InvalidRequest");
			if ((long)Num(r, "VersionId") != mVersion) return Reply("IncorrectVersionId");
			string token = Str(r, "TokenId");
			User user = string.IsNullOrEmpty(token) ? null : mUsers.Find(u => u.Token == token);
			bool anonymous = name == "InitializeGame" || name == "SignIn" || name == "CreateUser" || name == "ResetPassword"
				|| name == "CreateUserFacebook" || name == "SignInWithFacebook" || name == "LinkAccountToFacebook"
				|| (name == "ListChallenges" && string.IsNullOrEmpty(token));
			if (!anonymous && user == null) return Reply("InvalidTokenId");
			string email = Str(r, "Email"), password = Str(r, "Password"), display = Str(r, "DisplayName");
			string[] fb = Facebook(Str(r, "AccessToken"));
			switch (name)
			{
				case "InitializeGame":
					return Reply("Success");
				case "SignIn":
				{
					User u = ByEmail(email);
					return u == null || u.Password == null || u.Password != password ? Reply("IncorrectCredentials") : Account(u);
				}
				case "CreateUser":
					if (ByEmail(email) != null) return Reply("UserExists");
					if (NameTaken(display, null)) return Reply("HERPADERNAME");
					return Account(NewUser(email, password, display));
				case "ResetPassword":
				{
					User u = ByEmail(email);
					if (u == null) return Reply("EmailNotFound");
					Console.WriteLine("Password reset mail sent to " + u.Email);
					return Reply("Success");
				}
				case "GetAccountInfo":
					return Reply("Success", ("DisplayName", user.Name), ("Email", user.Email));
				case "ChangeAccountInfo":
				{
					string newEmail = Str(r, "NewEmail"), newName = Str(r, "NewDisplayName"), newPassword = Str(r, "NewPassword");
					if (user.Password != password) return Reply("IncorrectPassword");
					if (newEmail != null && ByEmail(newEmail) != null && ByEmail(newEmail) != user) return Reply("EmailAddressInUse");
					if (newName != null && NameTaken(newName, user)) return Reply("HERPADERNAME");
					user.Email = newEmail ?? user.Email;
					user.Name = newName ?? user.Name;
					user.Password = newPassword ?? user.Password;
					return Reply("Success", ("DisplayName", user.Name), ("Email", user.Email));
				}
				case "CreateUserFacebook":
				{
					if (fb == null) return Reply("InvalidFacebookToken");
					if (mUsers.Exists(u => u.FacebookId == fb[0])) return Reply("UserExists");
					if (ByEmail(fb[1]) != null) return Reply("EmailExists", ("Email", fb[1]));
					string shown = fb[2];
					for (int i = 2; NameTaken(shown, null); i++) shown = fb[2] + " " + i;
					User u = NewUser(fb[1], null, shown);
					u.FacebookId = fb[0];
					return Account(u);
				}
				case "SignInWithFacebook":
				{
					if (fb == null) return Reply("InvalidFacebookToken");
					User u = mUsers.Find(x => x.FacebookId == fb[0]);
					return u == null ? Reply("IncorrectCredentials") : Account(u);
				}
				case "ChangeAccountInfoFacebook":
					if (fb == null) return Reply("InvalidFacebookToken");
					if (mUsers.Exists(u => u != user && u.FacebookId == fb[0])) return Reply("FbAccountInUse", ("DisplayName", user.Name));
					user.FacebookId = fb[0];
					return Account(user);
				case "LinkAccountToFacebook":
				{
					if (fb == null) return Reply("InvalidFacebookToken");
					User u = ByEmail(email);
					if (u == null || u.Password != password) return Reply("IncorrectCredentials");
					if (mUsers.Exists(x => x != u && x.FacebookId == fb[0])) return Reply("FbAccountInUse");
					u.FacebookId = fb[0];
					return Account(u);
				}
				case "ListChallenges":
					return Reply("Success", ("Challenges", mChallenges.Select(c => ChallengeData(c, user)).ToList()));
				case "StartGame":
				{
					Challenge c = mChallenges.Find(x => x.Id == Str(r, "ChallengeId"));
					if (c == null) return Reply("InvalidChallengeId");
					if (c.Prerequisite != null && !user.Items.Contains(c.Prerequisite)) return Reply("PrerequisitesNotMet");
					Round round = c.Rounds.FirstOrDefault(x => x.Start <= DateTime.UtcNow && DateTime.UtcNow < x.End);
					if (round == null) return Reply("ChallengeNotActive");
					string id = Guid.NewGuid().ToString("N");
					mSessions[id] = new Session { User = user, Challenge = c, Round = round };
					return Reply("Success", ("Form", Math.Round(user.Form, 2)), ("SessionId", id), ("ActiveItems", user.Items.ToList()));
				}
				case "BuyItems":
				case "BuyItemsWithPoints":
				{
					bool points = name == "BuyItemsWithPoints";
					List<string> items = Strings(r, "Items");
					Dictionary<string, long> prices = points ? mPointsPrices : mPrices;
					if (items.Count == 0 || items.Exists(i => !prices.ContainsKey(i))) return Reply("InvalidItem");
					long cost = items.Sum(i => prices[i]);
					// Points are earned progress: reaching an item's points price unlocks it, nothing is spent.
					if (points && user.Points < cost) return Reply("NotEnoughPoints");
					if (!points && user.Credits < cost) return Reply("NotEnoughCredits");
					if (!points) user.Credits -= cost;
					Session session;
					mSessions.TryGetValue(Str(r, "SessionId") ?? string.Empty, out session);
					foreach (string i in items)
					{
						if (session != null && session.User == user) session.Items.Add(i);
						if (i == MatchTrainingItem) user.Form = Math.Min(1, user.Form + 0.2);
						else if (i != RetryItem && !BoostItems.Contains(i) && !user.Items.Contains(i)) user.Items.Add(i);
					}
					return Reply("Success", ("CreditsLeft", user.Credits), ("PointsLeft", user.Points));
				}
				case "SubmitScore":
				{
					Session session;
					if (!mSessions.TryGetValue(Str(r, "SessionId") ?? string.Empty, out session) || session.User != user)
						return Reply("InvalidSessionId");
					mSessions.Remove(Str(r, "SessionId"));
					double score = Math.Max(0, Num(r, "Score"));
					double best;
					if (!session.Round.Scores.TryGetValue(user.Name, out best) || score > best) session.Round.Scores[user.Name] = score;
					user.Points += (long)Math.Floor(score);
					// Supporter points: 5 for each combo of the shots, as the game's LikeServerScoreCalculator counts them.
					JsonElement shots;
					if (r.TryGetProperty("Shots", out shots) && shots.ValueKind == JsonValueKind.Array)
						foreach (JsonElement shot in shots.EnumerateArray())
							if (shot.ValueKind == JsonValueKind.Object) user.TitleScore += 5 * Num(shot, "Combos");
					user.Form = Math.Max(0, user.Form - 0.2);
					return Reply("Success", ("Points", user.Points), ("SupporterTitleScore", user.TitleScore), ("Credits", user.Credits));
				}
				case "GetCredits":
					return Reply("Success", ("Credits", user.Credits), ("Points", user.Points));
				case "GetPrices":
					return Reply("Success", ("Prices", mPrices), ("PointsPrices", mPointsPrices));
				case "GetTitleScore":
					return Reply("Success", ("TitleScore", user.TitleScore));
				case "ListMarketItems":
					return Reply("Success", ("MarketItems", MarketItems.Select(m => new Dictionary<string, object>
						{ { "MarketId", m.Item1 }, { "CostIndication", m.Item2 }, { "IGCWorth", m.Item3 }, { "Disabled", m.Item4 } }).ToList()));
				case "AddCredits":
				{
					// The store's signed receipt: the product and order in SignedData, with a signature.
					JsonElement receipt;
					try { receipt = JsonDocument.Parse(Str(r, "SignedData") ?? string.Empty).RootElement; }
					catch (JsonException) { return Reply("InvalidReceipt"); }
					string product = receipt.ValueKind == JsonValueKind.Object ? Str(receipt, "productId") : null;
					string order = receipt.ValueKind == JsonValueKind.Object ? Str(receipt, "orderId") : null;
					var item = MarketItems.FirstOrDefault(m => m.Item1 == product && !m.Item4);
					if (item.Item1 == null || order == null || string.IsNullOrEmpty(Str(r, "Signature"))) return Reply("InvalidReceipt");
					if (!mOrders.Add(order)) return Reply("OrderAlreadyUsed");
					user.Credits += item.Item3;
					return Reply("Success", ("Credits", user.Credits), ("SupporterTitleScore", user.TitleScore));
				}
				case "SubscribeToNotifications":
				case "UnsubscribeToNotifications":
					// The push service is not here: the stand-in only tells whom it would send to.
					Console.WriteLine("Push notifications " + (name == "SubscribeToNotifications" ? "on" : "off") + " for " + user.Name + " at " + Str(r, "PushToken"));
					return Reply("Success");
			}
			return Reply("UnknownCall");
		}

		/// <summary>One challenge as ChallengeData reads it; the divisions hold the signed-in user's standing.</summary>
		Dictionary<string, object> ChallengeData(Challenge c, User user)
		{
			bool met = c.Prerequisite == null || (user != null && user.Items.Contains(c.Prerequisite));
			Round final = c.Rounds[c.Rounds.Length - 1];
			Dictionary<string, object> d = new Dictionary<string, object>
			{
				{ "ChallengeId", c.Id }, { "Name", c.Name }, { "Prizes", c.Prizes }, { "Rules", c.Rules },
				{ "StartDate", Date(c.Rounds[0].Start) }, { "EndDate", Date(final.End) },
				{ "WinnerScores", final.End <= DateTime.UtcNow ? Ranking(final).Take(3).Select(Entry).ToList() : new List<object>() },
				{ "PrerequisitesMet", met },
			};
			if (!met) d["Prerequisites"] = new[] { c.Prerequisite };
			List<object> rounds = new List<object>();
			for (int i = 0; i < c.Rounds.Length; i++)
			{
				Round round = c.Rounds[i];
				Dictionary<string, object> rd = new Dictionary<string, object>
				{
					{ "Name", round.Name }, { "Type", round.Type }, { "StartDate", Date(round.Start) }, { "EndDate", Date(round.End) },
					{ "QualifyingPlayers", round.Qualifying },
				};
				if (user != null) rd["Division"] = Division(c, i, user);
				rounds.Add(rd);
			}
			d["Rounds"] = rounds;
			return d;
		}

		Dictionary<string, object> Division(Challenge c, int index, User user)
		{
			Round round = c.Rounds[index];
			DateTime now = DateTime.UtcNow;
			if (now < round.Start) return null;
			bool qualified = index == 0 || Ranking(c.Rounds[index - 1]).Take((int)c.Rounds[index - 1].Qualifying).Any(e => e.Key == user.Name);
			List<KeyValuePair<string, double>> ranking = Ranking(round);
			double own;
			round.Scores.TryGetValue(user.Name, out own);
			Dictionary<string, object> d = new Dictionary<string, object>
			{
				{ "Status", now >= round.End ? "Ended" : qualified ? "CanPlay" : "NotQualified" }, { "DivisionNumber", 1 },
				{ "HighestScore", ranking.Count > 0 ? ranking[0].Value : 0 }, { "HighestPlayerName", ranking.Count > 0 ? ranking[0].Key : string.Empty },
				{ "Score", own },
			};
			if (ranking.Count > 0) d["LowestQualifying"] = Entry(ranking[(int)Math.Min(round.Qualifying, ranking.Count) - 1]);
			return d;
		}

		static List<KeyValuePair<string, double>> Ranking(Round round)
		{
			return round.Scores.OrderByDescending(e => e.Value).ToList();
		}

		static Dictionary<string, object> Entry(KeyValuePair<string, double> e)
		{
			return new Dictionary<string, object> { { "DisplayName", e.Key }, { "Score", e.Value }, { "App", "Shootout" } };
		}

		static string Date(DateTime d)
		{
			return d.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
