/*
 * Wraps GET requests to the game's web service as coroutines. Each public method builds a URL,
 * hands it to GET, and parses the response text with JsonUtility into a model passed to its
 * callback. The caller must run the returned IEnumerator, for example with StartCoroutine, because
 * no request is made until the iterator is advanced. Timestamp, GetTheme and Flag catch parse
 * errors and pass a new empty model instead.
 */
using UnityEngine;
using System.Collections;											

public class HTTPClient
{
	public const string POKER = "http://api.solitaire.zalnedor.example";
	public static IEnumerator Timestamp(TimestampCallback callback)
	{
		// After a failed parse, the empty TimeModel has code 0 and null data.
		return GET(POKER+"/config/ts", delegate(WWW www) {
			if (callback != null) {
				TimeModel model;
				try {
					model = JsonUtility.FromJson<TimeModel>(www.text);
				} catch {
					model = new TimeModel();
				}
				callback(model);
			}
		});
	}

	public static IEnumerator Challenge(string dateString, ChallengeCallback callback)
	{
		return GET(POKER + "/play/challenge?date=" + dateString, delegate(WWW www) {
			if (callback != null) {
				callback(JsonUtility.FromJson<ChallengeModel>(www.text));
			}
		});
	}

	/// <summary>
	/// Yielding the WWW suspends the coroutine until the request finishes. The callback then
	/// receives the WWW object whether the request succeeded or failed.
	/// </summary>
	public static IEnumerator GET(string url, WWWCallback callback)
	{
		WWW www = new WWW(url);
		yield return www;
		if (callback != null) {
			callback(www);
		}
	}

	public static IEnumerator GetTheme(GetThemeCallback callback)
	{
		return GET(POKER + "/theme/lists", delegate(WWW www) {
			if (callback != null) {
				ThemeModel model;
				try {
					model = JsonUtility.FromJson<ThemeModel>(www.text);
				} catch {
					model = new ThemeModel();
				}
				callback(model);
			}
		});
	}
	public static IEnumerator Flag(string flag,FlagCallback callback)
	{
		// flag goes into the name query parameter; the parsed data lists theme ids, each with a
		// background.
		return GET(POKER + "/theme/hide/lists?name=" + flag, delegate(WWW www) {
			if (callback != null) {
				FlagModel model;
				try {
					model = JsonUtility.FromJson<FlagModel>(www.text);
				} catch {
					model = new FlagModel();
				}
				callback(model);
			}
		});
	}


}

/// <summary>
/// Shared envelope fields code and msg; each subclass adds a typed data field that JsonUtility
/// fills from the same JSON object.
/// </summary>
[System.Serializable]
public class ResponseModel
{
	public int code;
	public string msg;
}

public class ChallengeModel : ResponseModel
{
	public ChallengeData data;
}

[System.Serializable]
public class ChallengeData
{
	public long id;
	public string deck;
	public ChallengeRank[] ranks;
}

[System.Serializable]
public class ChallengeRank
{
	public string name;
	public RankRecord[] rank;
}

[System.Serializable]
public class RankRecord
{
	public string nick;
	public int value;
}

public class TimeModel : ResponseModel
{
	public Timestamp data;
}

[System.Serializable]
public class Timestamp
{
	public long ts;
}

[System.Serializable]
public class ThemeModel : ResponseModel
{
	public ThemeData data;
}

[System.Serializable]
public class ThemeData{
	public Theme[] themes;
}

[System.Serializable]
public class Theme{
	public string id;
	public string thumbnail;
	public string link;
}

[System.Serializable]
public class ThemeDetails
{
	public string id;
	public Cardface cardface;
	public Cardback cardback;
	public BG bg;
}

[System.Serializable]
public class Cardface
{
	public string id;
	public string file;
}

[System.Serializable]
public class Cardback
{
	public string id;
	public string file;
}

[System.Serializable]
public class BG
{
	public string id;
	public string file;
}


public class FlagModel : ResponseModel
{
	public FlagData data;
}
[System.Serializable]
public class FlagData{
	public string id;
	public FlagThemes[] themes;
}

[System.Serializable]
public class FlagThemes
{
	public string id;
	public string background;
}
