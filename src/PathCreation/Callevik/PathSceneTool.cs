using System;
using UnityEngine;

namespace PathCreation.Callevik {
	// Base class for PathPlacer and an extended editor script used solely for testing in scene view.
	[ExecuteInEditMode]
	public abstract class PathSceneTool : MonoBehaviour {
		public PathCreator pathCreator;
		public bool autoUpdate = true;
		public event System.Action onDestroyed;

		protected VertexPath path {
			get {
				return pathCreator.path;
			}
		}

		// Call update from editor script
		public void TriggerUpdate () {
			PathUpdated();
		}

		// Called when path changes
		protected abstract void PathUpdated();

		/// <summary>
		/// Notifies subscribers such as the editor script that this tool has been removed.
		/// </summary>
		protected virtual void OnDestroy () {
			if (onDestroyed != null) {
				onDestroyed ();
			}
		}
	}
}
