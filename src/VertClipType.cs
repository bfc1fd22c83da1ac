/// <summary>
/// Two vertical clip sides, with Bottom as zero and Top as one.
/// </summary>
public enum VertClipType
{
	Bottom,
	Top
}
