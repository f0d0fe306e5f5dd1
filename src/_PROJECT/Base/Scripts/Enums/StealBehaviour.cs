/// <summary>
/// Three steal options valued 0 to 2; an unassigned value reads as Oldest.
/// </summary>
public enum StealBehaviour
{
	Oldest,
	LowestPriority,
	DoNotPlay
}
