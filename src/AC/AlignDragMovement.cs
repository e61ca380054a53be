/*
 * Aligns drag movement either to the camera or to a plane.
 */
namespace AC;

public enum AlignDragMovement
{
	AlignToCamera,
	AlignToPlane
}
