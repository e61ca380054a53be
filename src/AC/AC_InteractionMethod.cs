/*
 * Chooses the interaction method; ContextSensitive is zero and therefore the default.
 */
namespace AC;

public enum AC_InteractionMethod
{
	ContextSensitive,
	ChooseInteractionThenHotspot,
	ChooseHotspotThenInteraction,
	CustomScript
}
