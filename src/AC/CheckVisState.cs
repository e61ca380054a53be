namespace AC;

/// <summary>
/// Visibility check scope: present in the scene or inside the camera view.
/// </summary>
public enum CheckVisState
{
	InScene,
	InCamera
}
