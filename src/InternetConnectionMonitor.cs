/*
 * Tracks whether the internet is reachable by requesting one of a fixed list of test URLs on a
 * timer, from a coroutine started in OnEnable. It raises events when connectivity flips, when a
 * check starts and ends, and when a server Date header is parsed. A URL that fails or returns no
 * plausible date moves a PlayerPrefs-stored index on, so the next check tries the next URL. Pause
 * and focus changes mark the request in flight as stale and schedule a retry after the init delay.
 * The server time and the first measured local-minus-server offset live in static fields.
 */
using UnityEngine;
using System.Collections;
using System;
using SimpleJSON;
using System.Collections.Generic;

public class InternetConnectionMonitor : SingletonBehaviour<InternetConnectionMonitor> {
	[SerializeField] private float timeoutSeconds = 10;
	[SerializeField] private float normalTestIntervalSeconds = 60;
	[SerializeField] private float fasterTestIntervalSeconds = 10;
	[SerializeField] private float initDelaySeconds = 1;

	public event Action GoneOffline;
	public event Action GoneOnline;
	public event Action StartPing;
	public event Action PingDone;
	public event Action<DateTime> OnServerTime;

	public bool IsConnected {
		get {
			// The stored flag is combined with the platform's reachability, so this reads false
			// when there is no network even if the last check succeeded.
			return _isConnected && Application.internetReachability != NetworkReachability.NotReachable;
		}
		set {
			// Setting the current value again returns early, so GoneOnline and GoneOffline fire
			// only on a real change.
			if(value == _isConnected) {
				return;
			}
			_isConnected = value;
			if(_isConnected && GoneOnline != null) {
				GoneOnline();
			} else if(!_isConnected && GoneOffline != null) {
				GoneOffline();
			}
		}
	}

	public DateTime LastServerTime { get { return s_lastServerTime; }
		private set {
			s_lastServerTime = value;
			// double.MinValue means the offset has not been measured yet, so only the first server
			// time sets it; e.g. local 12:00:05 against server 12:00:00 stores 5, and later server
			// times leave it unchanged.
			if(s_secondsAheadOfServer == double.MinValue) {
				s_secondsAheadOfServer = (DateTime.Now - value).TotalSeconds;
			}
		}
	}

	/// <summary>
	/// Uses the realtime clock, so time spent with the game paused or at zero timescale still
	/// counts.
	/// </summary>
	public float TimeSinceLastSuccessfulCheck { get { return Time.realtimeSinceStartup - lastSuccessfulCheckTime; } }
	public double InitialSecondsAheadOfServer { get { return s_secondsAheadOfServer; } }

	/// <summary>
	/// Alphabet of 39 characters used for the random query suffix.
	/// </summary>
	private static readonly string s_suffixChars = "~_-" + "abcdefghijklmnopqrstuvwxyz" + "0123456789";
	/// <summary>
	/// One static buffer is reused on every call, and each call returns a new string built from it.
	/// </summary>
	private static char[] s_suffixBuffer = new char[32];


	private float nextTestTime = 0;
	private bool _isConnected = true;
	private float lastSuccessfulCheckTime;
	/// <summary>
	/// Cleared by pause or focus changes so that the result of a request spanning those events does
	/// not update the connection state.
	/// </summary>
	private bool isRequestStillValid = true;
	private bool fasterTestInterval = false;
	private System.Random rng;


	private static readonly Dictionary<string, string> s_cachebustingHeader  = new Dictionary<string, string>() {
		{ "Cache-Control", "no-cache" }
	};
	private static DateTime s_lastServerTime = DateTime.MinValue;
	private static double s_secondsAheadOfServer = double.MinValue;
	/// <summary>
	/// DateTime.MinValue is the sentinel for no server time received yet.
	/// </summary>
	public bool IsLastServerTimeAvailable { get { return LastServerTime != DateTime.MinValue; } }
	private bool firstCatch = true;

	/// <summary>
	/// PlayerPrefs key for the index of the URL to test next, so the choice carries over between
	/// sessions.
	/// </summary>
	private static readonly string s_nextURLKey = "internet_last_successful_url";
	private static readonly string[] s_testURLs = new string[] {
		"https://www.google.com/blank.html",
		"https://data.game.example/events-data.json",
		"https://clients3.google.com/generate_204",
		"https://www.gstatic.com/generate_204"
	};

	[SerializeField] private bool connectionDebugOverride = true;

	public void RequestRetry() {
		// MonitorNetwork's wait loop rereads nextTestTime every frame, so this replaces whatever
		// wait is pending.
		nextTestTime = Time.unscaledTime + initDelaySeconds;
	}

	public void SetFasterTestInterval(bool value) {
		fasterTestInterval = value;
	}

	public int NextTestURLIndex {
		get {
			// Clamped to the last index, so a stored 7 with four URLs gives 3.
			return Mathf.Min(s_testURLs.Length - 1, PlayerPrefs.GetInt(s_nextURLKey, 0));
		}
		private set {
			// Out-of-range values are logged and not stored.
			if(value >= 0 && value < s_testURLs.Length) {
				PlayerPrefs.SetInt(s_nextURLKey, value);
			} else {
				Debug.LogError("NextTestURLIndex out of range: " + value);
			}
		}
	}

	public string CreateRandomSuffix() {
		if(rng == null) {
            int hash = 17;
            // & binds after +, so the seed is (527 + ticks) masked to its low 16 bits, a value
            // from 0 to 65535.
            hash = hash * 31 + (int)DateTime.Now.Ticks & 0xFFFF;
            rng = new System.Random(hash);
		}
		for(int i = 0; i < s_suffixBuffer.Length; ++i) {
			// Each of the 32 characters is drawn from the 39-character alphabet.
			s_suffixBuffer[i] = s_suffixChars[rng.Next(s_suffixChars.Length)];
		}
		return new string(s_suffixBuffer);
	}

	protected override void Awake() {
		base.Awake();
		// Baseline for TimeSinceLastSuccessfulCheck until a check succeeds.
		lastSuccessfulCheckTime = Time.realtimeSinceStartup;
	}

	void OnEnable() {
		// Initial state comes from platform reachability and fires GoneOffline if it differs from
		// the stored flag.
		IsConnected = Application.internetReachability != NetworkReachability.NotReachable;
		StartCoroutine(MonitorNetwork());
	}

	void OnApplicationPause(bool pauseStatus) {
		isRequestStillValid = false;
		RequestRetry();
	}

	void OnApplicationFocus(bool focusStatus) {
		isRequestStillValid = false;
		RequestRetry();
	}

	IEnumerator MonitorNetwork() {
		// The first check comes after initDelaySeconds, and each check sets the interval before
		// the next one.
		float nextTestInterval = initDelaySeconds;
		while(true) {
			nextTestTime = Time.unscaledTime + nextTestInterval;
			while(Time.unscaledTime < nextTestTime) {
				yield return null;
			}
			// Reset for each new request, so only a pause or focus change during this request
			// invalidates it.
			isRequestStillValid = true;
			WWW netRequest;
			try {
				string baseURL = s_testURLs[NextTestURLIndex];
				// A random query value makes every request URL unique, and together with the
				// no-cache header it keeps cached responses from counting as online.
				string cachelessURL = string.Format("{0}?rndxkcdllv={1}", baseURL, CreateRandomSuffix());
				netRequest = new WWW(cachelessURL, null, s_cachebustingHeader);
				if(StartPing != null) {
					StartPing();
				}
			} catch(Exception e) {
				if(firstCatch) {
					firstCatch = false;
					Debug.LogError("InternetConnectionMonitor catch 1: " + e.Message);
				}
				// If building the request throws, the loop waits the same interval again; only the
				// first exception across both catch blocks is logged.
				continue;
			}
			float timeoutTime = Time.unscaledTime + timeoutSeconds;
			// Waits until the request finishes or timeoutSeconds pass; an unfinished request
			// counts as offline below.
			while(Time.unscaledTime < timeoutTime && !netRequest.isDone) {
				yield return null;
			}
			try {
				// When invalidated, the state, the events and the URL index are left as they are,
				// but the next interval is still chosen.
				if(isRequestStillValid) {
					IsConnected = netRequest.isDone && string.IsNullOrEmpty(netRequest.error);
					if(PingDone != null) {
						PingDone();
					}
					bool gotServerTimeAndItMakesSense = false;
					if(IsConnected) {
						lastSuccessfulCheckTime = Time.realtimeSinceStartup;
						DateTime parsedServerTime;
						if(
							netRequest.responseHeaders.ContainsKey("DATE") &&
							DateTime.TryParse(netRequest.responseHeaders["DATE"], out parsedServerTime)
						) {
							LastServerTime = parsedServerTime;
							TimeSpan diff = DateTime.Now - InternetConnectionMonitor.Instance.LastServerTime;
							float hoursDif = (float)diff.TotalHours;
							// A Date within 26 hours of local time keeps the current URL; a
							// 30-hour gap rotates to the next URL even though the request
							// succeeded, and OnServerTime still fires.
							if(Mathf.Abs(hoursDif) <= 26) {
								gotServerTimeAndItMakesSense = true;
							}
							if(OnServerTime != null) {
								OnServerTime(LastServerTime);
							}
						}
					}
					if(!IsConnected || !gotServerTimeAndItMakesSense) {
						// Wraps around the list: index 3 of four becomes 0.
						NextTestURLIndex = (NextTestURLIndex + 1) % s_testURLs.Length;
					}
				}

				// Checks run at the faster interval while offline or while
				// SetFasterTestInterval(true) is in effect.
				bool isHightenedIntervalUsed = fasterTestInterval || !IsConnected;
				nextTestInterval = isHightenedIntervalUsed ? fasterTestIntervalSeconds : normalTestIntervalSeconds;
			} catch(Exception e) {
				if(firstCatch) {
					firstCatch = false;
					Debug.LogError("InternetConnectionMonitor catch 2: " + e.Message);
				}
			}
			// Each request, including a timed-out one, is disposed before the next loop.
			netRequest.Dispose();
		}
	}
}
