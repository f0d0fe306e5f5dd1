/// <summary>
/// Nine categories: None is 0 and All is 1, ahead of the specific weapon kinds at 2 to 8.
/// </summary>
public enum WeaponCategory
{
	None,
	All,
	Pistol,
	SubMachineGun,
	Shotgun,
	Assault,
	Sniper,
	Heavy,
	Hunting
}
