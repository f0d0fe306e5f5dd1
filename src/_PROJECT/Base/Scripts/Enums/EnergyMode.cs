/// <summary>
/// Two energy modes; StandardEnergy is 0, the default.
/// </summary>
public enum EnergyMode
{
	StandardEnergy,
	NoEnergy
}
