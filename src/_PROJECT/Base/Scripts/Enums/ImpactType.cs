/// <summary>
/// Seven impact kinds; Bullet is 0, so an unset field means Bullet.
/// </summary>
public enum ImpactType
{
	Bullet,
	Explosion,
	Plasma,
	Lightning,
	Flame,
	Pin,
	Lethal
}
