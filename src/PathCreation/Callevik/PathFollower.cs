/*
 * Moves this object along a PathCreator path at a speed that can be raised or lowered for short
 * bursts. Each frame, Update adds speed times the frame time to distanceTravelled and places and
 * turns the object at that distance, so its position depends only on the accumulated distance.
 * SetPath picks a path by index when none is set. AddSpeed and RetardSpeed change speed, and a
 * coroutine restores initSpeed after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation.Callevik {
	// A simple example showing how a GameObject can be moved along a path at constant speed.
	public class PathFollower : MonoBehaviour 
	{
		public int pathIndex;
		public PathCreator pathCreator;
		public EndOfPathInstruction endOfPathInstruction;
		public float speed;
		public float initSpeed = 50;
		float distanceTravelled;
		private float speed_up;
		void Start() 
		{
			speed = initSpeed;
			speed_up = initSpeed;
		}

		void Update()
		{
			if (pathCreator != null)
			{
				// Distance drives placement, not time. At speed 50 with 0.02 s frames the object
				// advances 1 unit per frame.
				distanceTravelled += speed * Time.deltaTime;
				transform.position = pathCreator.path.GetPointAtDistance(distanceTravelled, endOfPathInstruction);
				transform.rotation = pathCreator.path.GetRotationAtDistance(distanceTravelled, endOfPathInstruction);
			}
		}

		void OnPathChanged() 
		{
			distanceTravelled = pathCreator.path.GetClosestDistanceAlongPath(transform.position);
		}

		//设置路径
		public void SetPath(int index)
		{
			if(pathCreator==null)
			{
				Debug.Log("index: "+index);
				// An index of 2 looks up the object at "Path/path2".
				pathCreator=GameObject.Find("Path/path"+index).GetComponent<PathCreator>();
				distanceTravelled += speed * Time.deltaTime;
				transform.position = pathCreator.path.GetPointAtDistance(distanceTravelled, endOfPathInstruction);
				transform.rotation = pathCreator.path.GetRotationAtDistance(distanceTravelled, endOfPathInstruction);
			}
		}

		//加速
		public void AddSpeed()
		{
			speed=60f;
			StartCoroutine(AccelerateTime());
		}
		//减速
		public void RetardSpeed()
		{
			speed=40f;
			StartCoroutine(AccelerateTime());
		}
		//加减速
		public void ChangeSpeed(string change)
		{
			if(change=="down")
			{
				speed=initSpeed;
			}
			else if(change=="up")
			{
				speed=speed_up;
			}
		}

		private IEnumerator AccelerateTime()
		{
			yield return new WaitForSeconds(3);
			speed=initSpeed;
		}
		public float GetDistance()
		{
			return distanceTravelled;
		}
	}
}
