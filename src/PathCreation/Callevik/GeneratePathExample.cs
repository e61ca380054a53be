using UnityEngine;

namespace PathCreation.Callevik
{
	// A simple example that generates a path from a set of waypoints.
	[RequireComponent(typeof (PathCreator))]
	public class GeneratePathExample : MonoBehaviour
	{
		public bool closedLoop = true;
		public Transform[] waypoints;

		void Start() 
		{
			// With no waypoints, the path already on the PathCreator is kept. The new path uses
			// full 3D space.
			if (waypoints.Length != 0)
			{
				BezierPath bezierPath = new BezierPath (waypoints, closedLoop,PathSpace.xyz);
				GetComponent<PathCreator>().bezierPath = bezierPath;
			}
		}
	}
}
