/// <summary>
/// Three tag positions: Left is 0, Center 1, Right 2.
/// </summary>
public enum SpeechBubbleTagPosition
{
	Left,
	Center,
	Right
}
