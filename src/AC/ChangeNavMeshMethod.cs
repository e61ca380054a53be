namespace AC;

/// <summary>
/// Nav mesh change either swaps the mesh or changes its number of holes.
/// </summary>
public enum ChangeNavMeshMethod
{
	ChangeNavMesh,
	ChangeNumberOfHoles
}
