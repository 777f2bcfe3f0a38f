// Stand-in for Simple Waypoint System: while moving, it walks its object round its waypoints (offsets
// from where the walk started) at its speed.
using UnityEngine;

namespace SWS
{
	public class splineMove : MonoBehaviour
	{
		public Vector3[] waypoints;
		public float speed = 2f;
		bool isMoving;
		int next;
		Vector3 start;

		public void StartMove()
		{
			start = transform.position;
			next = 0;
			isMoving = waypoints.Length > 0;
		}

		public void Stop()
		{
			isMoving = false;
		}

		void Update()
		{
			if (isMoving)
			{
				Vector3 target = start + waypoints[next];
				Vector3 step = target - transform.position;
				if (step.magnitude <= speed * Time.deltaTime)
				{
					transform.position = target;
					next = (next + 1) % waypoints.Length;
				}
				else
				{
					transform.forward = step;
					transform.position += step.normalized * speed * Time.deltaTime;
				}
			}
		}
	}
}
