/*
 * Chooses whether alignment copies only the Y axis or the full rotation.
 */
namespace AC;

public enum AlignType
{
	YAxisOnly,
	CopyFullRotation
}
