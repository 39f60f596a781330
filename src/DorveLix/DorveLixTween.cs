using UnityEngine;

namespace DorveLix
{
	[RequireComponent(typeof(Bezier))]
	public class DorveLixTween : MonoBehaviour {

		public Bezier path;

		bool isActive = false;
		public bool IsActive
		{
			get
			{
				return isActive;
			}
		}
		/// <summary>
		/// velocity is the top speed and the clamp ceiling. v0 is the starting speed and a is the
		/// acceleration in units per second squared.
		/// </summary>
		public float velocity;

		public float v0;
		public float a = 0;

		float v = 0;
		float acceleratedDistance = 0;

		float length = 0;
		float time = 0;

		public float deltaAngle = 0;
		public bool useDirection = false;


		public delegate void OnCompleteAction();
		public OnCompleteAction OnComplete;

		public delegate void OnPointAction(int pointIndex);
		public OnPointAction OnPoint;


		/// <summary>
		/// Starts moving along the path.
		/// </summary>
		/// <param name="forward">Direction of the movement.</param>
		public void Go(bool forward)
		{
			isActive = true;
			path.IsForward = forward;

			time = 0;
			length = 0;
		}

		public void Pause()
		{
			isActive = false;
		}

		
		public void Update()
		{
			if(!isActive) return;
			time += Time.deltaTime;
			// Speeds up over acceleratedDistance and slows over the same distance before
			// path.length. Cruising resets time, so slowing is timed from entering the last
			// stretch.
			if(length < acceleratedDistance)
			{
				v = v0 + a * time;
			}
			else if(length > path.length - acceleratedDistance)
			{
				v = velocity - a * time;
			}
			else
			{
				time = 0;
				v = velocity;
			}

			// The 0.01 floor keeps the object creeping on to the end when deceleration reaches
			// zero.
			v = Mathf.Clamp (v, 0.01f, velocity);


			float delta = v*Time.deltaTime;

			length += delta;



			if(useDirection)
			{
				transform.position = path.PositionForDeltaPath(delta);
				// deltaAngle offsets the sprite's drawn facing from the path heading.
				transform.rotation =Quaternion.Euler(0f, 0f, path.CurrentAngle - deltaAngle);
			}
			else
			{
				transform.position = path.PositionForDeltaPath(delta);
			}



		}



		public void Start()
		{
			path = GetComponent<Bezier>();
			// Measures path.length, which the slowing down reads; the editor alone draws the path.
			path.OnDrawGizmos();
			path.OnComplete = OnMovementComplete;
			path.OnPoint = OnPointChanged;

			time = 0;
			length = 0;

			if(a == 0)
			{
				acceleratedDistance = 0;
				v = velocity;
			}
			else
			{
				// Solves t = (velocity - v0) / a and d = v0·t + a·t²/2. For example, v0 1,
				// velocity 3 and a 2 give t 1 and d 2.
				float accelerationTime = (velocity - v0) / a;
				acceleratedDistance = v0 * accelerationTime + (a * accelerationTime * accelerationTime / 2);
			}
		}
		
		public void OnMovementComplete()
		{
			isActive = false;

			if(OnComplete != null) OnComplete();
		}

		public void OnPointChanged(int pointIndex)
		{
			if(OnPoint != null) OnPoint(pointIndex);
		}
	}

}
