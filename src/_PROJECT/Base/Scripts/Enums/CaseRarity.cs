/// <summary>
/// Five case rarity values numbered 0 (Training) to 4 (Elite).
/// </summary>
public enum CaseRarity
{
	Training,
	Common,
	Heroic,
	Epic,
	Elite
}
