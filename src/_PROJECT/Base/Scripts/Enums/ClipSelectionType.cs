/// <summary>
/// Three clip selection modes; RandomNoRepeat is 0, the default.
/// </summary>
public enum ClipSelectionType
{
	RandomNoRepeat,
	Sequential,
	SequentialManualReset
}
