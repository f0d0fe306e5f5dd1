/// <summary>
/// Three trigger conditions valued 0 to 2; the default value is TriggerPressedAndHeld.
/// </summary>
public enum TriggerType
{
	TriggerPressedAndHeld,
	TriggerPressed,
	TriggerReleased
}
