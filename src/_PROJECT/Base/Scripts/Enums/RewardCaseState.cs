/// <summary>
/// Three case states numbered 0 (Locked) to 2 (Unlocked).
/// </summary>
public enum RewardCaseState
{
	Locked,
	Unlocking,
	Unlocked
}
