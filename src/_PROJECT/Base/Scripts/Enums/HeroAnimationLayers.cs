/// <summary>
/// Hero animation layer ids: BaseLayer 0, Weapon 1, AimMixer 2.
/// </summary>
public enum HeroAnimationLayers
{
	BaseLayer,
	Weapon,
	AimMixer
}
