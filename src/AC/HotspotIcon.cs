namespace AC;

/// <summary>
/// A hotspot icon is a texture or a use icon.
/// </summary>
public enum HotspotIcon
{
	Texture,
	UseIcon
}
