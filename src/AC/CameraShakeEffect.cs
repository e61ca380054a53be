namespace AC;

/// <summary>
/// Camera shake translates, rotates, or does both.
/// </summary>
public enum CameraShakeEffect
{
	Translate,
	Rotate,
	TranslateAndRotate
}
