/// <summary>
/// Two avatar styles; Default is 0.
/// </summary>
public enum PopupAvatarType
{
	Default,
	Distressed
}
