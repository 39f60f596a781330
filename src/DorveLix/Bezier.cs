/*
 * Holds a path made of cubic Bezier segments, with each run of four nodes as one segment (nodes
 * 0–3, 4–7, …), so the node count must be a multiple of four. Each segment is sampled at
 * pathResolution points, which gives pathResolution−1 straight chords. PositionForDeltaPath walks
 * these chords from a saved cursor to move a given distance further, and raises OnPoint at segment
 * boundaries and OnComplete at the end. Evaluate reads the shared p0–p3 fields, which each loop
 * sets before calling it.
 */
using System.Collections.Generic;
using UnityEngine;


namespace DorveLix
{
	public class Bezier : MonoBehaviour 
	{


		public List<Vector3> nodes;



		public bool showPath = true;
		public bool showHandles = true;
		public Color pathColor = Color.magenta;
		public int pathResolution = 50;
		/// <summary>
		/// Set in OnDrawGizmos, which Unity calls in the editor and DorveLixTween calls at its start.
		/// </summary>
		[HideInInspector]
		public float length = 0;


		
		/// <summary>
		/// The cursor: the first node of the current segment and the current chord (1 to
		/// pathResolution−1). It is kept between calls so a walk resumes where it stopped.
		/// </summary>
		int currentSegmentIndex = 0;
		int currentIndex = 1;

		/// <summary>
		/// currentLength is the distance walked up to the start of the current chord, and
		/// neededLength is the total distance requested since the last reset.
		/// </summary>
		float currentLength = 0;
		float neededLength = 0;

		bool isForward = true;
		public bool IsForward
		{
			get
			{
				return isForward;
			}
			set
			{
				// Only the lengths are cleared; the cursor stays, so the walk goes on from the
				// same chord in the other direction.
				currentLength = 0;
				neededLength = 0;
				isForward = value;
			}
		}

		Vector3 p0,p1,p2,p3;



		public delegate void OnCompleteAction();
		public OnCompleteAction OnComplete;

		public delegate void OnPointAction(int pointIndex);
		public OnPointAction OnPoint;

		/// <summary>
		/// -1 until the first report; repeats of the same index are not reported again.
		/// </summary>
		int lastPointIndex = -1;

		float currentAngle;
		public float CurrentAngle
		{
			get
			{
				return currentAngle;
			}
		}



		/// <summary>
		/// Cubic Bernstein form on p0–p3: t=0 gives p0 and t=1 gives p3.
		/// </summary>
		public Vector3 Evaluate(float t)
		{
			float oneMinusT = (1 - t);

			return oneMinusT * oneMinusT * oneMinusT * p0 + 3 * t * oneMinusT * oneMinusT * p1 + 3 * t * t * oneMinusT * p2 + t * t * t * p3;
		}

		public void Reset()
		{
			currentSegmentIndex = 0;
			currentIndex = 1;
			currentLength = 0;
			neededLength = 0;
		}

		public Vector3 PositionForDeltaPath(float deltaPath)
		{
			neededLength += deltaPath;

			// A negative deltaPath can pull the target behind the distance already walked; the
			// object then stays where it is.
			if(currentLength > neededLength) return transform.position;

			Vector3 v1 = transform.position;
			Vector3 v2;
			int segmentIndex = currentSegmentIndex;
			int index = currentIndex;
			int nodesCount = nodes.Count;
			while (isForward ? segmentIndex < nodesCount : segmentIndex >= 0)
			{
				while (isForward ? index < pathResolution : index > 0)
				{
					// Forward, chord index runs from t=(index−1)/(res−1) to index/(res−1), and
					// backward it runs the other way. With res 50 and index 3, forward goes
					// 2/49→3/49 and backward goes 3/49→2/49.
					float t1 = (index - (isForward ? 1f : 0f)) / (pathResolution - 1f);
					float t2 = (index - (isForward ? 0f : 1f)) / (pathResolution - 1f);

					p0 = nodes[segmentIndex];
					p1 = nodes[segmentIndex+1];
					p2 = nodes[segmentIndex+2];
					p3 = nodes[segmentIndex+3];
					v1 = Evaluate(t1);
					v2 = Evaluate(t2);

					Vector3 delta = v2 - v1;
					float currentEvaluationLength = delta.magnitude;

					// The target lies on this chord. The cursor and heading are saved, and the
					// point is interpolated linearly; currentLength is left at the chord start so
					// the next call measures from there.
					if(currentLength + currentEvaluationLength > neededLength)
					{
						currentSegmentIndex = segmentIndex;
						currentIndex = index;
						currentAngle = Mathf.Atan2(delta.y,delta.x) * Mathf.Rad2Deg;
						return v1 + delta * (neededLength - currentLength) / currentEvaluationLength;
					}

					currentLength += currentEvaluationLength;
					index += isForward ? 1 : -1;
				}

				// Moves to the next four-node segment and its first chord in the walking
				// direction.
				segmentIndex += isForward ? 4 : -4;
				index = isForward ? 1 : pathResolution - 1;

				if(OnPoint != null)
				{
					// This reports the node between the segments just left and entered. For
					// example, forward from segment 0 to segment 4 gives 4/4 = 1, and backward
					// from segment 4 to segment 0 gives 0/4 + 1 = 1.
					int pointIndex = isForward ? segmentIndex /4 : (segmentIndex / 4 +1);

					if(pointIndex != lastPointIndex)
					{
						bool wasForward = isForward;
						OnPoint(pointIndex);
						lastPointIndex = pointIndex;
						// A callback that turned the walk round ends this frame's walk where the
						// object is; the next frame walks back from the current piece.
						if(isForward != wasForward) return transform.position;
					}
				}

			}

			// The path has run out. The cursor is parked on the last chord, the end node is
			// reported (the last segment's end going forward, 0 going backward), and OnComplete
			// fires.
			Vector3 lastPoint = isForward ? nodes[nodesCount - 1] : nodes[0];

			currentSegmentIndex = isForward ? nodesCount - 4 : 0;
			currentIndex = isForward ? pathResolution - 1 : 1;

			if(OnPoint != null)
			{
				int pointIndex = isForward ? segmentIndex /4 : (segmentIndex / 4 +1);

				if(pointIndex != lastPointIndex)
				{
					OnPoint(pointIndex);
					lastPointIndex = pointIndex;
				}
			}


			if(OnComplete != null) OnComplete();

			

			return lastPoint;
		}



		/// <summary>
		/// Draws the path of the bezier curve
		/// </summary>
		public void OnDrawGizmos()
		{
			// Without nodes, a single default segment is made around the object.
			if(nodes == null)
				nodes = new List<Vector3>() {
					transform.position,
					transform.position + new Vector3( 0,1,0),
					transform.position + new Vector3( 1,0,0),
					transform.position + new Vector3( 1,1,0)
				};
			
			Gizmos.color = pathColor;

			// Sums the same chords that PositionForDeltaPath walks, so length matches the walked
			// distance.
			length = 0;

			for (int segmentIndex = 0; segmentIndex < nodes.Count; segmentIndex+=4)
			{
				for (int index = 1; index < pathResolution; index++)
				{
					float t1 = (index - 1f) / (pathResolution - 1f);
					float t2 = index / (pathResolution - 1f);

					p0 = nodes[segmentIndex];
					p1 = nodes[segmentIndex+1];
					p2 = nodes[segmentIndex+2];
					p3 = nodes[segmentIndex+3];

					Vector3 v1 = Evaluate(t1);
					Vector3 v2 = Evaluate(t2);
					if (showPath) Gizmos.DrawLine(v1, v2);

					length += (v2-v1).magnitude;
				}
			}
		}
	

	}

}
