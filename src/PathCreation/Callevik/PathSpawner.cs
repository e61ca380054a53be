/*
 * For each spawn point, creates a path at that point's position and rotation, parents the path to
 * the point so it moves with it, and spawns a follower already bound to the new path.
 */
using UnityEngine;

namespace PathCreation.Callevik {
    //放置路径
    public class PathSpawner : MonoBehaviour
    {
        public PathCreator pathPrefab;
        public PathFollower followerPrefab;
        public Transform[] spawnPoints;

		void Start() 
		{
            foreach (Transform spawnPoint in spawnPoints)
            {
                PathCreator pathCreator = Instantiate(pathPrefab, spawnPoint.position, spawnPoint.rotation);
                PathFollower follower = Instantiate(followerPrefab);
                follower.pathCreator = pathCreator;
                pathCreator.transform.parent = spawnPoint;
            }
		}
		
	}
}
