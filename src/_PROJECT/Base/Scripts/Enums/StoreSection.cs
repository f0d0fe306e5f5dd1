/// <summary>
/// Seven store sections numbered 0 to 6 in declaration order, with DailyBlueprints as the zero
/// default.
/// </summary>
public enum StoreSection
{
	DailyBlueprints,
	SpecialOffers,
	Gems,
	Coins,
	Energy,
	GemsAd,
	SuperCases
}
