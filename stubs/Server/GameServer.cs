// Stand-in for the game's online event server: answers UCivNetwork's ?act= requests and serves the event packages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LitJson;

public class GameServer
{
    class Ev
    {
        public string id, open, end, description, checksum;
        public DateTime o, e;
        public byte[] zip;
    }

    class R
    {
        public string pid, civ;
        public int score, b;
        public long seq;
    }

    static readonly string[] MedalNames = { "gold", "silver", "bronze" };

    readonly List<string> mCompatible = new List<string>();
    readonly List<Ev> mTours = new List<Ev>(), mChals = new List<Ev>();
    // event id -> player id -> best result (b = turns for tournaments, stars for challenges)
    readonly Dictionary<string, Dictionary<string, R>> mTourRes = new Dictionary<string, Dictionary<string, R>>();
    readonly Dictionary<string, Dictionary<string, R>> mChalRes = new Dictionary<string, Dictionary<string, R>>();
    const string Prefix = "http://127.0.0.1:8080/";
    long mSeq;
    HttpListener mListener;

    public GameServer(string dataDir)
    {
        JsonData d = JsonMapper.ToObject(File.ReadAllText(Path.Combine(dataDir, "events.json")));
        foreach (JsonData v in d["compatible"])
        {
            mCompatible.Add((string)v);
        }
        Load(d, "tournments", mTours, dataDir);
        Load(d, "challenges", mChals, dataDir);
    }

    static void Load(JsonData d, string key, List<Ev> list, string dataDir)
    {
        foreach (JsonData j in d[key])
        {
            Ev e = new Ev { id = (string)j["id"], open = (string)j["open"], end = (string)j["end"], description = S(j, "description") };
            e.o = Time(e.open);
            e.e = Time(e.end);
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipArchive za = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (string f in Directory.GetFiles(Path.Combine(dataDir, e.id)).OrderBy(x => x, StringComparer.Ordinal))
                    {
                        ZipArchiveEntry ze = za.CreateEntry(Path.GetFileName(f));
                        ze.LastWriteTime = new DateTimeOffset(e.o);
                        using (Stream s = ze.Open())
                        {
                            s.Write(File.ReadAllBytes(f));
                        }
                    }
                }
                e.zip = ms.ToArray();
            }
            e.checksum = Convert.ToHexStringLower(MD5.HashData(e.zip));
            list.Add(e);
        }
    }

    static DateTime Time(string s)
    {
        return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
    }

    public void Start()
    {
        mListener = new HttpListener();
        mListener.Prefixes.Add(Prefix);
        mListener.Start();
        new Thread(Loop) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        mListener.Close();
    }

    void Loop()
    {
        while (true)
        {
            HttpListenerContext c;
            try
            {
                c = mListener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Handle(c);
            }
            catch (Exception ex)
            {
                try
                {
                    Send(c, 500, Err(ex.Message), "application/json");
                }
                catch (Exception)
                {
                }
            }
        }
    }

    void Handle(HttpListenerContext c)
    {
        string path = c.Request.Url.AbsolutePath;
        if (path.StartsWith("/packages/") && path.EndsWith(".zip"))
        {
            string id = path.Substring(10, path.Length - 14);
            Ev e = mTours.Concat(mChals).FirstOrDefault(x => x.id == id);
            if (e == null)
            {
                Send(c, 404, Err("no package " + id), "application/json");
            }
            else
            {
                Send(c, 200, e.zip, "application/zip");
            }
            return;
        }
        string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
        JsonData q = body.Trim().Length > 0 ? JsonMapper.ToObject(body) : null;
        string reply;
        lock (this)
        {
            reply = Answer(c.Request.QueryString["act"] ?? "", q);
        }
        Send(c, 200, reply, "application/json");
    }

    static void Send(HttpListenerContext c, int status, object data, string type)
    {
        byte[] b = data as byte[] ?? Encoding.UTF8.GetBytes((string)data);
        c.Response.StatusCode = status;
        c.Response.ContentType = type;
        c.Response.ContentLength64 = b.Length;
        c.Response.OutputStream.Write(b, 0, b.Length);
        c.Response.Close();
    }

    static double Delta()
    {
        return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
    }

    static string J(object o)
    {
        return JsonMapper.ToJson(o);
    }

    static string Err(string msg)
    {
        return J(new { error = msg, delta = Delta() });
    }

    static string S(JsonData d, string k)
    {
        return d != null && d.IsObject && d.ContainsKey(k) && d[k] != null && d[k].IsString ? (string)d[k] : null;
    }

    static int I(JsonData d, string k)
    {
        return d != null && d.IsObject && d.ContainsKey(k) && d[k] != null && d[k].IsInt ? (int)d[k] : 0;
    }

    static IEnumerable<string> Strings(JsonData d, string k)
    {
        if (d != null && d.IsObject && d.ContainsKey(k) && d[k] != null && d[k].IsArray)
        {
            foreach (JsonData v in d[k])
            {
                if (v != null && v.IsString)
                {
                    yield return (string)v;
                }
            }
        }
    }

    object Res(Ev e)
    {
        return new { id = e.id, url = Prefix + "packages/" + e.id + ".zip", checksum = e.checksum, open = e.open, end = e.end };
    }

    static bool IsOpen(Ev e)
    {
        DateTime now = DateTime.UtcNow;
        return e.o <= now && now < e.e;
    }

    /// <summary>The open tournament, else the latest one that has started.</summary>
    Ev CurTour()
    {
        return mTours.FirstOrDefault(IsOpen) ?? mTours.Where(x => x.o <= DateTime.UtcNow).OrderBy(x => x.e).LastOrDefault();
    }

    // Score first; then fewer turns (tournament) or more stars/challenges (challenge); then the earlier post.
    static int Cmp(R x, R y, bool fewer)
    {
        if (x.score != y.score)
        {
            return y.score.CompareTo(x.score);
        }
        if (x.b != y.b)
        {
            return fewer ? x.b.CompareTo(y.b) : y.b.CompareTo(x.b);
        }
        return x.seq.CompareTo(y.seq);
    }

    static List<R> Board(IEnumerable<R> rs, bool fewer)
    {
        List<R> l = rs.ToList();
        l.Sort((x, y) => Cmp(x, y, fewer));
        return l;
    }

    List<R> TourBoard()
    {
        Ev t = CurTour();
        return Board(t != null && mTourRes.ContainsKey(t.id) ? mTourRes[t.id].Values : Enumerable.Empty<R>(), true);
    }

    /// <summary>Challenge board: per player the sum of best scores over all challenges and the number finished.</summary>
    List<R> ChalBoard()
    {
        return Board(mChalRes.Values.SelectMany(x => x.Values).GroupBy(x => x.pid)
            .Select(g => new R { pid = g.Key, score = g.Sum(x => x.score), b = g.Count(), seq = g.Min(x => x.seq) }), false);
    }

    void Post(Dictionary<string, Dictionary<string, R>> store, string eid, string pid, int score, int b, string civ, bool fewer)
    {
        if (!store.ContainsKey(eid))
        {
            store[eid] = new Dictionary<string, R>();
        }
        R r = new R { pid = pid, score = score, b = b, civ = civ, seq = ++mSeq };
        R old;
        if (!store[eid].TryGetValue(pid, out old) || Cmp(r, old, fewer) < 0)
        {
            store[eid][pid] = r;
        }
    }

    static object Row(R r, int rank, bool tour)
    {
        return tour ? (object)new { rank = rank, player_id = r.pid, score = r.score, turns = r.b, civ = r.civ }
            : new { rank = rank, player_id = r.pid, score = r.score, count = r.b };
    }

    string Answer(string act, JsonData q)
    {
        double delta = Delta();
        switch (act)
        {
            case "version":
                return J(new { compatible = mCompatible.Contains(S(q, "version")), version = mCompatible.LastOrDefault(), delta = delta });
            case "events_available":
                return J(new { challenges = mChals.Where(IsOpen).Select(Res).ToArray(), delta = delta, tournments = mTours.Where(IsOpen).Take(1).Select(Res).ToArray() });
            case "challenge_info":
            {
                Ev e = mChals.FirstOrDefault(x => x.id == S(q, "challenge_id"));
                if (e == null)
                {
                    return Err("unknown challenge");
                }
                return J(new { url = Prefix + "packages/" + e.id + ".zip", checksum = e.checksum, open = e.open, end = e.end, description = e.description, delta = delta });
            }
            case "multi_challenge_info":
            {
                HashSet<string> ids = new HashSet<string>(Strings(q, "challenge_id_list"));
                return J(new { challenges = mChals.Where(x => ids.Contains(x.id)).Select(Res).ToArray(), delta = delta });
            }
            case "challenge_history":
                return J(new { challenges = mChals.Where(x => x.e <= DateTime.UtcNow).Select(Res).ToArray(), delta = delta });
            case "time_sync":
                return J(new { time = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture), delta = delta });
            case "participants_tournment":
            case "participants_challenge":
            {
                bool tour = act == "participants_tournment";
                string id = S(q, tour ? "tournment_id" : "challenge_id");
                if (!(tour ? mTours : mChals).Any(x => x.id == id))
                {
                    return Err("unknown event");
                }
                Dictionary<string, R> rs;
                int n = (tour ? mTourRes : mChalRes).TryGetValue(id, out rs) ? rs.Count : 0;
                return tour ? J(new { tournment_id = id, participants = n, delta = delta }) : J(new { challenge_id = id, participants = n, delta = delta });
            }
        }
        if (!act.EndsWith("_completed") && !act.StartsWith("ranking_") && !act.StartsWith("leaderboard_") && act != "event_data")
        {
            return Err("unknown act " + act);
        }
        string pid = S(q, "player_id");
        if (string.IsNullOrEmpty(pid) || string.IsNullOrEmpty(S(q, "session_id")))
        {
            return Err("invalid session");
        }
        switch (act)
        {
            case "tournment_completed":
            {
                Ev e = mTours.FirstOrDefault(x => x.id == S(q, "tournment_id"));
                if (e == null || !IsOpen(e))
                {
                    return Err("tournament not open");
                }
                Post(mTourRes, e.id, pid, I(q, "score"), I(q, "turns"), S(q, "civ"), true);
                return J(new { delta = delta });
            }
            case "challenge_completed":
            {
                Ev e = mChals.FirstOrDefault(x => x.id == S(q, "challenge_id"));
                if (e == null || !IsOpen(e))
                {
                    return Err("challenge not open");
                }
                Post(mChalRes, e.id, pid, I(q, "score"), I(q, "star"), null, false);
                return J(new { delta = delta });
            }
            case "multi_challenge_completed":
                if (q.ContainsKey("challenges") && q["challenges"] != null && q["challenges"].IsArray)
                {
                    foreach (JsonData c in q["challenges"])
                    {
                        Ev e = mChals.FirstOrDefault(x => x.id == S(c, "challenge_id"));
                        // results of events no longer open are dropped, so the client can clear its pending file
                        if (e != null && IsOpen(e))
                        {
                            Post(mChalRes, e.id, pid, I(c, "score"), I(c, "star"), null, false);
                        }
                    }
                }
                return J(new { delta = delta });
            case "ranking_tournment":
            case "ranking_challenge":
            {
                bool tour = act == "ranking_tournment";
                List<R> l = tour ? TourBoard() : ChalBoard();
                int i = l.FindIndex(x => x.pid == pid);
                R r = i >= 0 ? l[i] : new R { pid = pid };
                return tour ? J(new { rank = i + 1, score = r.score, turns = r.b, civ = r.civ, total = l.Count, delta = delta })
                    : J(new { rank = i + 1, score = r.score, count = r.b, total = l.Count, delta = delta });
            }
            case "leaderboard_tournment":
            case "leaderboard_challenge":
            {
                bool tour = act == "leaderboard_tournment";
                List<R> l = tour ? TourBoard() : ChalBoard();
                int b = Math.Max(1, I(q, "begin")), end = Math.Min(l.Count, I(q, "end"));
                object[] rows = Enumerable.Range(b, Math.Max(0, end - b + 1)).Select(k => Row(l[k - 1], k, tour)).ToArray();
                return J(new { begin = b, end = end, total = l.Count, entries = rows, delta = delta });
            }
            case "leaderboard_tournment_friends":
            case "leaderboard_challenge_friends":
            {
                bool tour = act == "leaderboard_tournment_friends";
                JsonData f = q.ContainsKey("friends") ? q["friends"] : null;
                HashSet<string> ids = new HashSet<string>(Strings(f, "gamecenter").Concat(Strings(f, "facebook"))) { pid };
                List<R> l = (tour ? TourBoard() : ChalBoard()).Where(x => ids.Contains(x.pid)).ToList();
                return J(new { total = l.Count, entries = l.Select((x, k) => Row(x, k + 1, tour)).ToArray(), delta = delta });
            }
            case "event_data":
            {
                Ev t = CurTour();
                R tr = null;
                if (t != null && mTourRes.ContainsKey(t.id))
                {
                    mTourRes[t.id].TryGetValue(pid, out tr);
                }
                Dictionary<string, object> finished = new Dictionary<string, object>();
                int sum = 0;
                foreach (KeyValuePair<string, Dictionary<string, R>> kv in mChalRes)
                {
                    R r;
                    if (kv.Value.TryGetValue(pid, out r))
                    {
                        finished[kv.Key] = new { score = r.score, star = r.b };
                        sum += r.score;
                    }
                }
                Dictionary<string, string> medals = new Dictionary<string, string>();
                foreach (Ev e in mTours.Where(x => x.e <= DateTime.UtcNow && mTourRes.ContainsKey(x.id)))
                {
                    int i = Board(mTourRes[e.id].Values, true).FindIndex(x => x.pid == pid);
                    if (i >= 0 && i < MedalNames.Length)
                    {
                        medals[e.id] = MedalNames[i];
                    }
                }
                return J(new
                {
                    tournment = tr == null ? null : new { alias = pid, civ = tr.civ, id = t.id, score = tr.score, turns = tr.b },
                    challenge = new { alias = pid, finished = finished },
                    general = new { alias = pid, count = finished.Count, medals = medals, score = sum },
                    delta = delta
                });
            }
        }
        return Err("unknown act " + act);
    }
}
