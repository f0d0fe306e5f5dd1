/// <summary>
/// Two anchoring choices; AnchorToContent is 0, the default value.
/// </summary>
public enum AnchorType
{
	AnchorToContent,
	AnchorOnBackground
}
