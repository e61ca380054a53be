/*
 * Sets what an inventory box lists; Default is zero, Container is five.
 */
namespace AC;

public enum AC_InventoryBoxType
{
	Default,
	HotspotBased,
	CustomScript,
	DisplaySelected,
	DisplayLastSelected,
	Container
}
