using UnityEngine;

namespace PathCreation.Callevik {
	// A script for generating a path, and then spawning/moving a set of objects along the path.
	// This is actually based on the script used in the example scene.
	
	[ExecuteInEditMode]
	public class PathPlacer : PathSceneTool {
		public GameObject prefab;
		public GameObject holder;
		public float spacing = 3;

		const float minSpacing = .1f;
		void Generate()
		{
			if (pathCreator != null && prefab != null && holder != null)
			{
				DestroyObjects();

				VertexPath path = pathCreator.path;
				
				// The floor stops zero or negative spacing from looping forever.
				spacing = Mathf.Max(minSpacing, spacing);
				float dst = 0;

				// Objects are placed from distance 0 up to, but not including, the path length.
				// Length 10 with spacing 3 gives objects at 0, 3, 6 and 9.
				while (dst < path.length)
				{
					Vector3 point = path.GetPointAtDistance(dst);
					Quaternion rot = path.GetRotationAtDistance(dst);
					Instantiate(prefab, point, rot, holder.transform);
					dst += spacing;
				}
			}
		}

		void DestroyObjects() 
		{
			int numChildren = holder.transform.childCount;
			// Iterates backwards because each removal shifts the child indices. DestroyImmediate
			// is used because this runs in edit mode.
			for (int i = numChildren - 1; i >= 0; i--) 
			{
				DestroyImmediate(holder.transform.GetChild(i).gameObject, false);
			}
		}

		protected override void PathUpdated() 
		{
			if (pathCreator != null)
			{
				Generate();
			}
		}
	}
}
