/// <summary>
/// Hero gameplay states; None is 0 and PreviousState sits at 8.
/// </summary>
public enum HeroGamePlayState
{
	None,
	RunNGun,
	Vehicle,
	ZeroG,
	Sneak,
	Climbing,
	Podium,
	Revive,
	PreviousState,
	BattleOfHatArms,
	Mission
}
