/// <summary>
/// Tiers 0 to 3 index DailyBlueprintItemsManager's tables; All is 4.
/// </summary>
public enum ItemRarity
{
	Standard,
	Heroic,
	Epic,
	Elite,
	All
}
