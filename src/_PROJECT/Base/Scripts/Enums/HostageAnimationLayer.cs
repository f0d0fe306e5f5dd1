/// <summary>
/// Hostage animation layer ids; BaseLayer, with value 0, is the only member.
/// </summary>
public enum HostageAnimationLayer
{
	BaseLayer
}
