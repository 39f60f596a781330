// Stand-in for the HOTween tween library (own code, not the library's): a path of points that a
// transform travels along, evenly by length, optionally facing along the path.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3Path : TweenPlugin
	{
		private readonly Vector3[] points;
		private bool orient;

		public PlugVector3Path(Vector3[] points) { this.points = points; }

		/// <summary>The transform faces along the path: its forward is the path's heading.</summary>
		public PlugVector3Path OrientToPath() { orient = true; return this; }

		internal override void Apply(object target, float t, Action<object> set)
		{
			float length = 0;
			for (int i = 1; i < points.Length; i++) length += (points[i] - points[i - 1]).magnitude;
			float left = length * t;
			int segment = 1;
			for (; segment < points.Length - 1 && left > (points[segment] - points[segment - 1]).magnitude; segment++)
				left -= (points[segment] - points[segment - 1]).magnitude;
			Vector3 heading = points[segment] - points[segment - 1];
			set(points[segment - 1] + heading * (heading.magnitude == 0 ? 0 : Mathf.Min(1, left / heading.magnitude)));
			if (orient && heading.magnitude > 0)
			{
				heading = heading / heading.magnitude;
				((Transform)target).rotation = Quaternion.Euler(-(float)Math.Asin(heading.y) * Mathf.Rad2Deg, heading.x < 0 ? -90 : 90, 0);
			}
		}
	}
}

namespace Holoville.HOTween.Path
{
	/// <summary>The script that holds a path's points, as the scene sets them.</summary>
	public class HOPath : MonoBehaviour
	{
		public List<Vector3> points = new List<Vector3>();

		public PlugVector3Path MakePlugVector3Path() { return new PlugVector3Path(points.ToArray()); }
	}
}
