/// <summary>
/// Six aim states valued 0 to 5; Count equals 6, the number of members before it.
/// </summary>
public enum WeaponAimState
{
	WeaponSelected,
	HangSecondaryArm,
	MotorcycleSecondaryArm,
	NoAim,
	GrenadeAim,
	HangPrimaryArm,
	Count
}
