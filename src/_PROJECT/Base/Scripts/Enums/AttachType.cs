/// <summary>
/// Two attachment modes; Global is 0, the default for unset fields.
/// </summary>
public enum AttachType
{
	Global,
	Attached
}
