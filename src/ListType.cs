/// <summary>
/// Two list layouts, with Horizontal as zero and Vertical as one.
/// </summary>
public enum ListType
{
	Horizontal,
	Vertical
}
