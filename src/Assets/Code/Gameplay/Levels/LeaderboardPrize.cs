/// <summary>
/// Describes a survival leaderboard prize: the case rarity won for reaching a zero-based position,
/// plus a score target that shows as "-" until it is marked valid.
/// </summary>
public class LeaderboardPrize
{
	public CaseRarity rewardCaseRarity;

	// Zero-based leaderboard position: 0 is first place, 2 is the top 3.
	public int requiredPosition;

	public int requiredScore;

	public bool requiredScoreValid;

	public LeaderboardPrize(CaseRarity rewardCaseRarity, int requiredPosition)
	{
		this.rewardCaseRarity = rewardCaseRarity;
		this.requiredPosition = requiredPosition;
	}

	public string GetTargetScoreString()
	{
		// Uses group separators, e.g. 1234567 gives "1,234,567" in a culture that groups with
		// commas.
		return requiredScoreValid ? requiredScore.ToString("#,##0") : "-";
	}

	public string GetLocalisedSurvivalMenuName()
	{
		if (requiredPosition == 0)
		{
			return LocalisationManager.GetLocalisedString("ID_SURVIVAL_FRIST_PRIZE");
		}
		// Passes the one-based rank, e.g. position 2 gives 3, converted through ToStringLookup.
		return LocalisationManager.GetLocalisedString("ID_SURVIVAL_TOP", (requiredPosition + 1).ToStringLookup());
	}
}
