/// <summary>
/// Four prize cases numbered 0 (StandardCase) to 3 (EliteCase).
/// </summary>
public enum HeroRatingPrizes
{
	StandardCase,
	HeroicCase,
	EpicCase,
	EliteCase
}
