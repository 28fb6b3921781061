// Shared by the ad stand-ins (Google Mobile Ads, Audience Network, Unity Ads): the life of one placement.
// A load ends LoadSeconds of game time later: it fills, or fails with "No fill" when the GAME_AD_FILL setting
// is "off". A shown ad opens on the next frame (the impression, with a log line naming the network and the
// placement), stays up ShowSeconds (a video plays VideoSeconds, completes and rewards, then closes a frame
// later) and closes. Banners and native ads log their impression on the first frame they are on screen.
// The steps run as coroutines on a hidden object that survives scene loads, made again after an engine reset.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace AdStandIn
{
	internal sealed class AdRunner : MonoBehaviour
	{
		internal const float LoadSeconds = 0.5f, ShowSeconds = 1f, VideoSeconds = 2f;
		internal const string NoFill = "No fill";
		static AdRunner current;
		static int generation;

		/// <summary>False when the GAME_AD_FILL setting is "off": the networks have no fill.</summary>
		internal static bool Fill
		{
			get
			{
				string setting = Environment.GetEnvironmentVariable("GAME_AD_FILL");
				return setting == null || !string.Equals(setting.Trim(), "off", StringComparison.OrdinalIgnoreCase);
			}
		}

		static bool Alive { get { return current != null && Engine.AllObjects().Contains(current.gameObject); } }

		/// <summary>Whether the runner that ran generation gen still runs (an engine reset drops it and its steps).</summary>
		internal static bool Runs(int gen) { return gen == generation && Alive; }

		/// <summary>Runs routine on the runner, made on demand; answers the runner's generation.</summary>
		internal static int Start(IEnumerator routine)
		{
			if (!Alive)
			{
				var go = new GameObject("AdRunner");
				DontDestroyOnLoad(go);
				current = go.AddComponent<AdRunner>();
				generation++;
			}
			current.StartCoroutine(routine);
			return generation;
		}

		/// <summary>Calls a script's callback; what it throws is logged as the engine logs it.</summary>
		internal static void Call(Action callback)
		{
			if (callback == null) return;
			try { callback(); }
			catch (Exception e) { Engine.LogException(e); }
		}
	}

	internal sealed class Slot
	{
		enum State { Idle, Loading, Loaded, Showing, Ended }

		readonly string network, kind;
		internal string id;
		State state;
		int run, gen;
		bool hasReceiver;
		GameObject receiver;
		Action pendingLoad;

		internal Slot(string network, string kind, string id)
		{
			this.network = network;
			this.kind = kind;
			this.id = id;
		}

		State Now
		{
			get
			{
				if (state != State.Idle && state != State.Ended && !AdRunner.Runs(gen)) state = State.Idle;
				return state;
			}
		}
		internal bool Idle { get { return Now == State.Idle; } }
		internal bool Loaded { get { return Now == State.Loaded; } }
		internal bool Showing { get { return Now == State.Showing; } }

		/// <summary>Callbacks go to the script only while this object lives.</summary>
		internal void Receiver(GameObject go)
		{
			receiver = go;
			hasReceiver = true;
		}

		internal void Log(string what) { Debug.Log(network + " " + kind + " " + id + ": " + what); }

		internal void Report(string what, Action callback)
		{
			Log(what);
			if (hasReceiver && receiver == null) return;
			AdRunner.Call(callback);
		}

		/// <summary>Starts a load (again); one asked for while the ad shows starts when it closes.</summary>
		internal void Load(Action filled, Action<string> failed)
		{
			State now = Now;
			if (now == State.Ended) return;
			if (now == State.Showing)
			{
				pendingLoad = () => Load(filled, failed);
				return;
			}
			state = State.Loading;
			int my = ++run;
			gen = AdRunner.Start(LoadSteps(my, filled, failed));
		}

		IEnumerator LoadSteps(int my, Action filled, Action<string> failed)
		{
			yield return new WaitForSeconds(AdRunner.LoadSeconds);
			if (my != run) yield break;
			if (AdRunner.Fill)
			{
				state = State.Loaded;
				Report("loaded", filled);
			}
			else
			{
				state = State.Idle;
				Report("failed to load: " + AdRunner.NoFill, failed == null ? null : (Action)(() => failed(AdRunner.NoFill)));
			}
		}

		/// <summary>Shows a loaded ad: opened next frame, closed after seconds (completed first, if given).</summary>
		internal bool Show(float seconds, Action opened, Action completed, Action closed)
		{
			if (Now != State.Loaded)
			{
				Log("not loaded, nothing to show");
				return false;
			}
			state = State.Showing;
			int my = ++run;
			gen = AdRunner.Start(ShowSteps(my, seconds, opened, completed, closed));
			return true;
		}

		IEnumerator ShowSteps(int my, float seconds, Action opened, Action completed, Action closed)
		{
			yield return null;
			if (my != run) yield break;
			Report("opened, impression logged", opened);
			yield return new WaitForSeconds(seconds);
			if (my != run) yield break;
			if (completed != null)
			{
				Report("completed, reward granted", completed);
				yield return null;
				if (my != run) yield break;
			}
			Action next = pendingLoad;
			pendingLoad = null;
			state = State.Idle;
			Report("closed", closed);
			if (next != null && state == State.Idle) next();
		}

		/// <summary>From the next frame on, logs the impression once, on the first frame that seen answers true.</summary>
		internal void Watch(Func<bool> seen, Action impression)
		{
			AdRunner.Start(WatchSteps(run, seen, impression));
		}

		IEnumerator WatchSteps(int my, Func<bool> seen, Action impression)
		{
			while (true)
			{
				yield return null;
				if (my != run || state != State.Loaded) yield break;
				if (seen())
				{
					Report("on screen, impression logged", impression);
					yield break;
				}
			}
		}

		internal void End()
		{
			run++;
			state = State.Ended;
			pendingLoad = null;
		}
	}
}
