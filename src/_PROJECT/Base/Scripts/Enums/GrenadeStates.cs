/// <summary>
/// Grenade state enum whose only member is NoGrenade, with value 0.
/// </summary>
public enum GrenadeStates
{
	NoGrenade
}
