namespace AC;

/// <summary>
/// Nineteen action categories; Custom, last at eighteen, is the one both custom actions here set.
/// </summary>
public enum ActionCategory
{
	ActionList,
	Camera,
	Character,
	Container,
	Dialogue,
	Engine,
	Hotspot,
	Input,
	Inventory,
	Menu,
	Moveable,
	Object,
	Player,
	Save,
	Scene,
	Sound,
	ThirdParty,
	Variable,
	Custom
}
