/// <summary>
/// Game modes, with None at 0 ahead of Story and Survival.
/// </summary>
public enum GameMode
{
	None,
	Story,
	Survival
}
