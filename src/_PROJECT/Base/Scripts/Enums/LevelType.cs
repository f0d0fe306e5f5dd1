/// <summary>
/// Normal aliases Default (both are 0); Mission through FinalCutScene are 1 to 4.
/// </summary>
public enum LevelType
{
	Default,
	Normal = Default,
	Mission,
	Briefing,
	Tutorial,
	FinalCutScene
}
