/*
 * Forwards analytics events, user behaviour tracks and ad impressions to the Android host
 * activity through static Java calls, as AppEventsUtil does; on any other platform each method
 * does nothing.
 */
using UnityEngine;

public class AnalyticsHelper
{
	public static void ReportPDEvent(string category, string action, string label)
	{
		CallHost("reportEvent", category, action, label);
	}

	public static void TrackUserBehavior(string category, string action)
	{
		CallHost("trackUserBehavior", category, action);
	}

	/// <summary>
	/// viewId names the ad view (ADType) and index the ad's place in its placement.
	/// </summary>
	public static void ReportPDOnImpression(string key, int viewId, int index)
	{
		CallHost("reportImpression", key, viewId, index);
	}

	static void CallHost(string method, params object[] args)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.elsafen.solitaire.UnityPlayerActivity");
			if (jc != null) {
				jc.CallStatic(method, args);
			}
		}
	}
}
