// Stand-in for DOTween (DG.Tweening): tweens that move, scale, rotate and fade engine objects over game time
// with their eases, delays and loops (restart, yoyo, endless), OnComplete, Kill and Pause, and sequences that
// chain tweens, intervals and callbacks. Every live tween is advanced once a frame from Engine.AfterUpdate; a
// tween made during a frame starts counting from that frame's time, so its duration is kept in game time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Linear, InSine, InQuad, OutQuad, InOutQuad, InCirc, InBack }
	public enum LoopType { Restart, Yoyo }
	public enum RotateMode { Fast, FastBeyond360 }

	/// <summary>Runs the live tweens. Tweens are advanced in the order they were made.</summary>
	public static class DOTween
	{
		static readonly List<Tween> live = new List<Tween>();

		static DOTween()
		{
			Engine.AfterUpdate += Update;
			Engine.Resetting += () => live.Clear();
		}

		/// <summary>A new empty sequence; it plays on its own from the next frame update.</summary>
		public static Sequence Sequence() { return new Sequence(); }

		internal static void Add(Tween t) { live.Add(t); }

		internal static IEnumerable<Tween> On(object target)
		{
			foreach (Tween t in live.ToArray()) if (!t.killed && !t.nested && ReferenceEquals(t.Target, target)) yield return t;
		}

		static void Update(float dt)
		{
			int frame = Time.frameCount;
			foreach (Tween t in live.ToArray())
			{
				if (t.killed || t.nested) continue;
				try
				{
					if (t.Update(t.bornFrame == frame ? 0 : dt)) t.killed = true;
				}
				catch (Exception e)
				{
					t.killed = true;
					Engine.LogException(e);
				}
			}
			live.RemoveAll(t => t.killed || t.nested);
		}

		internal static void Call(TweenCallback callback)
		{
			if (callback == null) return;
			try { callback(); }
			catch (Exception e) { Engine.LogException(e); }
		}
	}

	/// <summary>Ease curves: each maps the elapsed fraction of a tween (0 to 1) to its eased progress.</summary>
	static class Eases
	{
		const float Back = 1.70158f;

		public static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
				case Ease.InQuad: return t * t;
				case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
				case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2;
				case Ease.InCirc: return 1 - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
				case Ease.InBack: return t * t * ((Back + 1) * t - Back);
				default: return t;
			}
		}
	}

	/// <summary>
	/// Common timing of tweens and sequences: a delay, then one or more cycles of Duration seconds. Yoyo cycles
	/// after the first alternate backwards; loops below zero repeat until killed.
	/// </summary>
	public abstract class Tween
	{
		internal Ease ease;
		internal float delay, waited, position;
		internal int loops = 1, completedLoops;
		internal LoopType loopType;
		internal TweenCallback onComplete;
		internal bool started, paused, killed, nested;
		internal readonly int bornFrame;

		internal Tween()
		{
			bornFrame = Time.frameCount;
			DOTween.Add(this);
		}

		internal virtual object Target { get { return null; } }
		internal abstract float Duration { get; }
		internal virtual bool Alive() { return true; }
		/// <summary>Called once, when the tween first starts: a tweener takes its start value here.</summary>
		internal virtual void Begin() { }
		/// <summary>Sets the state at t seconds into a cycle played forwards or backwards.</summary>
		internal abstract void Render(float t, bool forward);
		/// <summary>Goes back to the start of the timeline for a new restart cycle.</summary>
		internal virtual void Rewind() { }

		int LoopCount { get { return loops == 0 ? 1 : loops; } }
		bool Forward(int cycle) { return loopType == LoopType.Restart || cycle % 2 == 0; }

		/// <summary>Advances a tween that plays on its own; true when it has finished.</summary>
		internal bool Update(float dt)
		{
			if (killed) return true;
			if (!Alive()) return true;
			if (paused) return false;
			if (!started)
			{
				waited += dt;
				if (waited < delay) return false;
				dt = waited - delay;
				Start();
			}
			return Advance(dt);
		}

		void Start()
		{
			started = true;
			Begin();
		}

		bool Advance(float dt)
		{
			float d = Duration;
			position += dt;
			while (!killed)
			{
				bool forward = Forward(completedLoops);
				if (position < d)
				{
					Render(position, forward);
					return false;
				}
				Render(d, forward);
				if (killed) return true;
				completedLoops++;
				if (LoopCount > 0 && completedLoops >= LoopCount)
				{
					killed = true;
					DOTween.Call(onComplete);
					return true;
				}
				position = float.IsInfinity(position) ? position : position - d;
				if (loopType == LoopType.Restart) Rewind();
				if (d <= 0) return false;
			}
			return true;
		}

		/// <summary>Sets the state lt seconds into the whole run (all loops): used when a sequence drives it.</summary>
		internal void Seek(float lt)
		{
			if (!started) Start();
			float d = Duration;
			int n = Math.Max(1, loops);
			int cycle = d <= 0 ? n - 1 : Math.Min(n - 1, (int)Math.Floor(lt / d));
			while (completedLoops < cycle)
			{
				completedLoops++;
				if (loopType == LoopType.Restart) Rewind();
			}
			Render(Math.Max(0, Math.Min(d, lt - cycle * d)), Forward(cycle));
		}

		internal void Stop(bool complete)
		{
			if (killed) return;
			if (complete && !nested && Alive())
			{
				if (!started) Start();
				if (LoopCount < 0) loops = completedLoops + 1;
				Advance(float.PositiveInfinity);
			}
			killed = true;
		}
	}

	/// <summary>Moves one value of a target (a position, scale, rotation or alpha, kept as a Vector3) to an end value.</summary>
	public class Tweener : Tween
	{
		readonly Object target;
		readonly Func<Vector3> getter;
		readonly Action<Vector3> setter;
		readonly float duration;
		readonly RotateMode? rotate;
		Vector3 start, end;

		internal Tweener(Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration, RotateMode? rotate = null)
		{
			this.target = target; this.getter = getter; this.setter = setter;
			this.end = end; this.duration = Math.Max(0, duration); this.rotate = rotate;
			ease = Ease.OutQuad;
		}

		internal override object Target { get { return target; } }
		internal override float Duration { get { return duration; } }
		internal override bool Alive() { return target != null; }

		internal override void Begin()
		{
			start = getter();
			if (rotate == RotateMode.Fast)
				end = start + new Vector3(ShortAngle(start.x, end.x), ShortAngle(start.y, end.y), ShortAngle(start.z, end.z));
		}

		static float ShortAngle(float from, float to)
		{
			float d = (to - from) % 360;
			if (d > 180) d -= 360;
			if (d <= -180) d += 360;
			return d;
		}

		internal override void Render(float t, bool forward)
		{
			float f = duration <= 0 ? 1 : Math.Min(1, t / duration);
			if (!forward) f = 1 - f;
			if (f >= 1) setter(end);
			else if (f <= 0) setter(start);
			else setter(Vector3.LerpUnclamped(start, end, Eases.Evaluate(ease, f)));
		}
	}

	/// <summary>
	/// A timeline of tweens, intervals and callbacks. Append places an item at the current end, Join at the start
	/// of the item added last, AppendInterval moves the end on and AppendCallback calls at the end. Its tweens are
	/// driven by the sequence only.
	/// </summary>
	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			public float at, length;
			public Tween tween;
			public TweenCallback callback;
			public int phase;   // 0 not reached, 1 running, 2 passed
		}

		readonly List<Item> items = new List<Item>();
		float duration, lastStart;

		internal Sequence() { ease = Ease.Linear; }

		internal override float Duration { get { return duration; } }

		public Sequence Append(Tween t) { return Place(t, duration); }
		public Sequence Join(Tween t) { return Place(t, lastStart); }

		public Sequence AppendInterval(float interval)
		{
			lastStart = duration;
			duration += Math.Max(0, interval);
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			lastStart = duration;
			items.Add(new Item { at = duration, callback = callback });
			return this;
		}

		Sequence Place(Tween t, float at)
		{
			if (t == null || t.killed || t.nested || t == this) return this;
			t.nested = true;
			lastStart = at;
			var item = new Item { at = at + t.delay, length = t.Duration * Math.Max(1, t.loops), tween = t };
			items.Add(item);
			duration = Math.Max(duration, item.at + item.length);
			return this;
		}

		internal override void Rewind()
		{
			foreach (Item it in items)
			{
				it.phase = 0;
				if (it.tween == null) continue;
				it.tween.completedLoops = 0;
				it.tween.Rewind();
			}
		}

		internal override void Render(float t, bool forward)
		{
			float p = forward ? t : duration - t;
			if (ease != Ease.Linear && duration > 0) p = duration * Eases.Evaluate(ease, p / duration);
			if (forward)
			{
				for (int i = 0; i < items.Count && !killed; i++)
				{
					Item it = items[i];
					if (it.phase == 2 || p < it.at) continue;
					bool alive = Drive(it, p - it.at);
					it.phase = p >= it.at + it.length ? 2 : 1;
					if (it.phase == 2)
					{
						DOTween.Call(it.callback);
						if (alive) DOTween.Call(it.tween.onComplete);
					}
				}
			}
			else
			{
				for (int i = items.Count - 1; i >= 0 && !killed; i--)
				{
					Item it = items[i];
					if (it.phase == 0 || p > it.at + it.length) continue;
					Drive(it, p - it.at);
					it.phase = p <= it.at ? 0 : 1;
					if (it.phase == 0) DOTween.Call(it.callback);
				}
			}
		}

		/// <summary>Puts an item's tween lt seconds into its run; a tween killed or whose target is gone is skipped.</summary>
		static bool Drive(Item it, float lt)
		{
			if (it.tween == null) return false;
			if (it.tween.killed || !it.tween.Alive())
			{
				it.tween.killed = true;
				return false;
			}
			it.tween.Seek(Math.Max(0, Math.Min(it.length, lt)));
			return true;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = Math.Max(0, delay); return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class TweenExtensions
	{
		/// <summary>Stops the tween; with complete it first jumps to its end (the end of the current cycle if endless) and fires OnComplete.</summary>
		public static void Kill(this Tween t, bool complete = false) { t.Stop(complete); }
		public static T Pause<T>(this T t) where T : Tween { t.paused = true; return t; }
		public static T Play<T>(this T t) where T : Tween { t.paused = false; return t; }
	}

	/// <summary>The DO shortcuts on engine objects; each returns a tween that starts on the next frame update.</summary>
	public static class ShortcutExtensions
	{
		static Vector3 V(float x) { return new Vector3(x, 0, 0); }

		public static Tweener DOMove(this Transform t, Vector3 end, float duration)
		{
			return new Tweener(t, () => t.position, v => t.position = v, end, duration);
		}
		public static Tweener DOMoveY(this Transform t, float end, float duration)
		{
			return new Tweener(t, () => V(t.position.y), v => { Vector3 p = t.position; p.y = v.x; t.position = p; }, V(end), duration);
		}
		public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration)
		{
			return new Tweener(t, () => t.localPosition, v => t.localPosition = v, end, duration);
		}
		public static Tweener DOLocalMoveX(this Transform t, float end, float duration)
		{
			return new Tweener(t, () => V(t.localPosition.x), v => { Vector3 p = t.localPosition; p.x = v.x; t.localPosition = p; }, V(end), duration);
		}
		public static Tweener DOLocalMoveY(this Transform t, float end, float duration)
		{
			return new Tweener(t, () => V(t.localPosition.y), v => { Vector3 p = t.localPosition; p.y = v.x; t.localPosition = p; }, V(end), duration);
		}
		public static Tweener DOScale(this Transform t, Vector3 end, float duration)
		{
			return new Tweener(t, () => t.localScale, v => t.localScale = v, end, duration);
		}
		public static Tweener DOScaleX(this Transform t, float end, float duration)
		{
			return new Tweener(t, () => V(t.localScale.x), v => { Vector3 s = t.localScale; s.x = v.x; t.localScale = s; }, V(end), duration);
		}
		/// <summary>Fast turns the shortest way to the end angles; FastBeyond360 turns through every degree between.</summary>
		public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new Tweener(t, () => t.eulerAngles, v => t.eulerAngles = v, end, duration, mode);
		}
		public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new Tweener(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, duration, mode);
		}

		public static Tweener DOFade(this SpriteRenderer r, float end, float duration)
		{
			return new Tweener(r, () => V(r.color.a), v => { Color c = r.color; c.a = v.x; r.color = c; }, V(end), duration);
		}
		public static Tweener DOFade(this Image image, float end, float duration)
		{
			return new Tweener(image, () => V(image.color.a), v => { Color c = image.color; c.a = v.x; image.color = c; }, V(end), duration);
		}
		public static Tweener DOFade(this CanvasGroup group, float end, float duration)
		{
			return new Tweener(group, () => V(group.alpha), v => group.alpha = v.x, V(end), duration);
		}

		/// <summary>Kills the tweens made on this object (completing them first if asked); returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in DOTween.On(target)) { t.Stop(complete); n++; }
			return n;
		}
		/// <summary>Pauses the tweens made on this object; returns how many.</summary>
		public static int DOPause(this Component target)
		{
			int n = 0;
			foreach (Tween t in DOTween.On(target)) { t.paused = true; n++; }
			return n;
		}
	}
}
