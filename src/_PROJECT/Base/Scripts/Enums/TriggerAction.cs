/// <summary>
/// Pressed, Released and Held take values 0, 1 and 2, so an unset value reads as Pressed.
/// </summary>
public enum TriggerAction
{
	Pressed,
	Released,
	Held
}
