/// <summary>
/// Four weapon animation types; Pistol is 0, the default.
/// </summary>
public enum HeroWeaponAnimationType
{
	Pistol,
	Rifle,
	Heavy,
	Shoulder
}
