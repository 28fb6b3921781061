// Stand-in for Unity Ads (UnityEngine.Advertisements): video placements that load and show as AdRuntime.cs
// describes. The first IsReady for a placement starts its load (it answers false until the load fills; a load
// that finds no fill is tried again at the next IsReady). Show plays a ready video, which completes and closes
// with ShowResult.Finished through ShowOptions.resultCallback, and then loads the placement's next video.
// Show on a placement that is not ready does nothing.
using System;
using System.Collections.Generic;
using AdStandIn;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static readonly Dictionary<string, Slot> placements = new Dictionary<string, Slot>();

		static Slot Placement(string placementId)
		{
			string id = placementId ?? string.Empty;
			Slot slot;
			if (!placements.TryGetValue(id, out slot)) placements[id] = slot = new Slot("Unity Ads", "video", id);
			return slot;
		}

		public static bool IsReady(string placementId)
		{
			Slot slot = Placement(placementId);
			if (slot.Idle) slot.Load(null, null);
			return slot.Loaded;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			Slot slot = Placement(placementId);
			Action<ShowResult> result = options == null ? null : options.resultCallback;
			slot.Show(AdRunner.VideoSeconds, null, () => { }, () =>
			{
				slot.Load(null, null);
				if (result != null) result(ShowResult.Finished);
			});
		}
	}
}
