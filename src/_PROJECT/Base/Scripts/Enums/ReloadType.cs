/// <summary>
/// Two reload styles; Clip is 0, the default.
/// </summary>
public enum ReloadType
{
	Clip,
	SingleShell
}
