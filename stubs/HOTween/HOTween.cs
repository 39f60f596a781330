// Stand-in for the HOTween tween library (own code, not the library's): tweens of a named float
// or Vector3 property, or of a position along a path, advanced every frame of the engine by one
// hidden script.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseOutSine }

	public enum LoopType { Yoyo }

	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType ease = EaseType.Linear;
		internal int loops = 1;
		internal TweenCallback onUpdate, onStepComplete, onComplete;

		/// <summary>The end value (a number or a Vector3), or a path plugin.</summary>
		public TweenParms Prop(string propertyName, object endValue) { props.Add(new KeyValuePair<string, object>(propertyName, endValue)); return this; }
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }

		/// <summary>-1 loops for ever; a Yoyo loop goes back the way the last one came.</summary>
		public TweenParms Loops(int count, LoopType loopType) { loops = count; return this; }
		public TweenParms OnUpdate(TweenCallback callback) { onUpdate = callback; return this; }
		public TweenParms OnStepComplete(TweenCallback callback) { onStepComplete = callback; return this; }
		public TweenParms OnComplete(TweenCallback callback) { onComplete = callback; return this; }
	}

	public class Tweener
	{
		private readonly object target;
		private readonly float duration;
		private readonly TweenParms parms;
		private readonly List<Action<float>> setters = new List<Action<float>>();
		private float elapsed;
		private int loopsDone;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
			foreach (KeyValuePair<string, object> prop in parms.props)
			{
				PropertyInfo property = target.GetType().GetProperty(prop.Key);
				Action<object> set = v => property.SetValue(target, v);
				object from = property.GetValue(target);
				TweenPlugin plugin = prop.Value as TweenPlugin;
				if (plugin != null) setters.Add(t => plugin.Apply(target, t, set));
				else if (from is Vector3) { Vector3 a = (Vector3)from, b = (Vector3)prop.Value; setters.Add(t => set(a + (b - a) * t)); }
				else { float a = Convert.ToSingle(from), b = Convert.ToSingle(prop.Value); setters.Add(t => set(a + (b - a) * t)); }
			}
		}

		/// <summary>False once it has ended, or its target has gone.</summary>
		internal bool Update(float deltaTime)
		{
			if (target is UnityEngine.Object o && !o) return false;
			elapsed += deltaTime;
			bool stepDone = elapsed >= duration;
			float t = stepDone || duration <= 0 ? 1 : elapsed / duration;
			if (parms.ease == EaseType.EaseOutSine) t = Sine.EaseOut(t);
			if (loopsDone % 2 == 1) t = 1 - t;
			foreach (Action<float> set in setters) set(t);
			if (parms.onUpdate != null) parms.onUpdate();
			if (!stepDone) return true;
			elapsed = 0;
			loopsDone++;
			if (parms.onStepComplete != null) parms.onStepComplete();
			if (parms.loops >= 0 && loopsDone >= parms.loops)
			{
				if (parms.onComplete != null) parms.onComplete();
				return false;
			}
			return true;
		}
	}

	public static class HOTween
	{
		private static readonly List<Tweener> tweens = new List<Tweener>();
		private static Runner runner;

		/// <summary>Tweens the target's named members from their values now to the values given,
		/// over duration seconds of frame time.</summary>
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Runner>();
			}
			Tweener tweener = new Tweener(target, duration, parms);
			tweens.Add(tweener);
			return tweener;
		}

		private static void Update(float deltaTime)
		{
			foreach (Tweener tweener in tweens.ToList())
			{
				bool running = false;
				try { running = tweener.Update(deltaTime); }
				catch (Exception e) { UnityEngine.Debug.LogException(e); }
				if (!running) tweens.Remove(tweener);
			}
		}

		private class Runner : MonoBehaviour
		{
			private void Update() { HOTween.Update(Time.deltaTime); }
		}
	}
}

namespace Holoville.HOTween.Core
{
	public delegate void TweenCallback();
}

namespace Holoville.HOTween.Core.Easing
{
	public static class Sine
	{
		public static float EaseOut(float t) { return Mathf.Sin(t * (float)Math.PI / 2); }
	}
}

namespace Holoville.HOTween.Plugins.Core
{
	/// <summary>Sets a tweened member itself, from the tween's position (0 to 1).</summary>
	public abstract class TweenPlugin
	{
		internal abstract void Apply(object target, float t, Action<object> set);
	}
}
