/// <summary>
/// Two horizontal clip sides, Left and Right, numbered from zero.
/// </summary>
public enum HorzClipType
{
	Left,
	Right
}
