/// <summary>
/// Three hand modes valued 0 to 2; an unset field reads as OneHanded.
/// </summary>
public enum TriggerActivationType
{
	OneHanded,
	TwoHanded,
	DualWield
}
