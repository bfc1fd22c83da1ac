// Stand-in for the bike controller SDK's online service: login, leaderboard, moments and session metrics kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class BGUser
{
	public class BGUserInfo
	{
		public string userId = string.Empty;
		public string screenName = string.Empty;
		public string loginState = "logged-out";
		public string userAppProfile = string.Empty;
		public object machineType = "bike";
		public bool menuControlOnRight;
	}

	public class BGPlayMetric
	{
		public object value;
		public string units;
		public string display;

		public BGPlayMetric(object value, string units, string display)
		{
			this.value = value;
			this.units = units;
			this.display = display;
		}
	}

	public class BGCriteria
	{
		public string name;
		public bool higherIsBetter;
	}

	public enum BGCompletedMomentResult { BGCompletedMomentWin, BGCompletedMomentLose, BGCompletedMomentTie }

	public class BGCompletedMoment
	{
		public BGCompletedMomentResult result;
		public Dictionary<string, BGPlayMetric> consumerMetadata = new Dictionary<string, BGPlayMetric>();
	}

	public class BGMoment
	{
		string session;
		readonly Dictionary<string, BGPlayMetric> producer = new Dictionary<string, BGPlayMetric>();
		/// <summary>How the moment was completed; null while it is outstanding.</summary>
		public BGCompletedMoment completion;

		public void setPlaySession(string playSession) { session = playSession; }

		public string playSession() { return session; }

		public Dictionary<string, BGPlayMetric> producerMetadata() { return producer; }

		/// <summary>One criterion per recorded metric; only "time" is better when lower.</summary>
		public IEnumerable<BGCriteria> criteria()
		{
			return producer.Keys.Select(k => new BGCriteria { name = k, higherIsBetter = k != "time" }).ToList();
		}

		public void create()
		{
			outstanding.Add(this);
			Debug.Log("BGUser: moment created (" + outstanding.Count + " outstanding)");
		}

		public void completeMoment(BGCompletedMoment completed)
		{
			completion = completed;
			outstanding.Remove(this);
			Debug.Log("BGUser: moment completed: " + completed.result);
		}

		public string toJSON()
		{
			Dictionary<string, object> metrics = new Dictionary<string, object>();
			foreach (KeyValuePair<string, BGPlayMetric> kv in producer)
				metrics[kv.Key] = new Dictionary<string, object> { { "value", kv.Value.value }, { "units", kv.Value.units }, { "display", kv.Value.display } };
			List<object> crit = criteria().Select(c => (object)new Dictionary<string, object> { { "name", c.name }, { "higherIsBetter", c.higherIsBetter } }).ToList();
			return BGJson.toJSON(new Dictionary<string, object> { { "playSession", session }, { "producerMetadata", metrics }, { "criteria", crit } });
		}
	}

	public class BGLeaderboardEntry
	{
		public string userId;
		public string username;
		public double score;
		public string scoreText;
	}

	public class BGLeaderboard
	{
		public object leaderboardId;
		public bool success;
		public bool wasCancelled;
		public string errorMessage;
		public List<BGLeaderboardEntry> entries = new List<BGLeaderboardEntry>();
	}

	/// <summary>A pending leaderboard answer; Cancel makes the callback get null on the next frame instead.</summary>
	public class BGCancel
	{
		internal Action<BGLeaderboard> callback;
		internal BGLeaderboard answer;
		internal float due;
		internal bool cancelled;

		public void Cancel() { cancelled = true; }
	}

	/// <summary>Hidden object that delivers pending answers once due, as replies from the online service.</summary>
	internal sealed class Courier : MonoBehaviour
	{
		void Update()
		{
			foreach (BGCancel p in pending.Where(p => p.cancelled || p.due <= Time.realtimeSinceStartup).ToList())
			{
				pending.Remove(p);
				p.callback(p.cancelled ? null : p.answer);
			}
		}
	}

	public static BGUserInfo bgUserInfo = new BGUserInfo();
	public static string loginState { get { return bgUserInfo.loginState; } }
	public static event Action UserStatusUpdated;
	public static event Action<BGMoment> bgReplayMoment;

	// Not readonly, so that a fresh program state (the tests' restart) can put them back.
	static Dictionary<string, BGUserInfo> users = new Dictionary<string, BGUserInfo>();
	static Dictionary<string, Dictionary<string, BGLeaderboardEntry>> boards = new Dictionary<string, Dictionary<string, BGLeaderboardEntry>>();
	static List<BGCancel> pending = new List<BGCancel>();
	static List<BGMoment> outstanding = new List<BGMoment>();
	static Courier courier;
	// Seconds the online service takes to answer a score report.
	const float ReplyDelay = 1f;
	static int sessionSteps;
	static double sessionMetres, sessionSeconds;

	public static void Init() { }

	public static bool SystemSupported() { return true; }

	public static bool IsMyGojiInstalled() { return false; }

	public static int GojiPlayVersion() { return 1; }

	public static void ReadyToShowLogin() { Debug.Log("BGUser: ready to show login (" + loginState + ")"); }

	public static void ShowOverlay() { Debug.Log("BGUser: overlay shown (" + loginState + ")"); }

	public static void saveUserAppProfile(string profile) { bgUserInfo.userAppProfile = profile; }

	/// <summary>Host: logs in NAME; a name seen before gets its earlier id and profile back.</summary>
	public static void Login(string name)
	{
		BGUserInfo info;
		if (!users.TryGetValue(name, out info))
			users[name] = info = new BGUserInfo { userId = (1001 + users.Count).ToString(), screenName = name, loginState = "logged-in" };
		SetUser(info);
	}

	/// <summary>Host: logs the user out.</summary>
	public static void Logout() { SetUser(new BGUserInfo()); }

	static void SetUser(BGUserInfo info)
	{
		if (info.loginState == loginState && info.userId == bgUserInfo.userId)
			return;
		bgUserInfo = info;
		Debug.Log("BGUser: " + info.loginState + (info.userId != string.Empty ? " as " + info.screenName : ""));
		if (UserStatusUpdated != null)
			UserStatusUpdated();
	}

	/// <summary>Keeps the user's best score on the board (null id: the default board) and answers a second later.</summary>
	public static BGCancel ReportScore(int score, string scoreText, object leaderboardId, Action<BGLeaderboard> callback)
	{
		BGLeaderboard answer = new BGLeaderboard { leaderboardId = leaderboardId };
		if (loginState != "logged-in")
			answer.errorMessage = "Not logged in.";
		else
		{
			string key = leaderboardId == null ? "" : leaderboardId.ToString();
			Dictionary<string, BGLeaderboardEntry> board;
			if (!boards.TryGetValue(key, out board))
				boards[key] = board = new Dictionary<string, BGLeaderboardEntry>();
			BGLeaderboardEntry best;
			if (!board.TryGetValue(bgUserInfo.userId, out best) || score > best.score)
				board[bgUserInfo.userId] = new BGLeaderboardEntry { userId = bgUserInfo.userId, username = bgUserInfo.screenName, score = score, scoreText = scoreText ?? score.ToString() };
			answer.success = true;
			answer.entries = board.Values.OrderByDescending(e => e.score).ToList();
		}
		if (courier == null)
		{
			GameObject go = new GameObject("BGUser");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			courier = go.AddComponent<Courier>();
		}
		BGCancel request = new BGCancel { callback = callback, answer = answer, due = Time.realtimeSinceStartup + ReplyDelay };
		pending.Add(request);
		return request;
	}

	public static void ShowMoments()
	{
		if (outstanding.Count == 0)
		{
			Debug.Log("BGUser: no outstanding moments");
			return;
		}
		Debug.Log("BGUser: showing the oldest of " + outstanding.Count + " outstanding moments");
		if (bgReplayMoment != null)
			bgReplayMoment(outstanding[0]);
	}

	/// <summary>Device feed: adds pedalling to the session totals.</summary>
	internal static void AddActivity(double metres, double seconds, int steps)
	{
		sessionMetres += metres;
		sessionSeconds += seconds;
		sessionSteps += steps;
	}

	public static BGPlayMetric getSessionStepsTaken() { return new BGPlayMetric(sessionSteps, "steps", sessionSteps + " steps"); }

	public static BGPlayMetric getSessionDistanceTravelled()
	{
		double miles = sessionMetres / 1609.344;
		return new BGPlayMetric(miles, "miles", miles.ToString("0.00") + " mi");
	}

	// Effort is the work done against a constant 20 N of resistance: joules = 20 x metres pedalled.
	public static BGPlayMetric getSessionCaloriesBurned()
	{
		double joules = 20 * sessionMetres;
		return new BGPlayMetric(joules, "joules", joules.ToString("0") + " J");
	}

	public static BGPlayMetric getSessionTimeActive()
	{
		return new BGPlayMetric(sessionSeconds, "seconds", ((int)sessionSeconds / 60).ToString("D2") + ":" + ((int)sessionSeconds % 60).ToString("D2"));
	}

	public static double CastToDouble(object o) { return Convert.ToDouble(o, CultureInfo.InvariantCulture); }
}
