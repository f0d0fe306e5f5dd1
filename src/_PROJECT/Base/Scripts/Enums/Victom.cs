/// <summary>
/// Eight VictomType kinds valued 0 to 7; Generic is the zero default and None is last at 7.
/// </summary>
public enum VictomType
{
	Generic,
	Enemy,
	EnemyHead,
	Hat,
	Chicken,
	Vehicle,
	Shield,
	None
}
