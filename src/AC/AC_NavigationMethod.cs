/*
 * Selects the navigation method from four options, with Custom last at three.
 */
namespace AC;

public enum AC_NavigationMethod
{
	UnityNavigation,
	meshCollider,
	PolygonCollider,
	Custom
}
