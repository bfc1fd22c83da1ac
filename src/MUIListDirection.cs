/// <summary>
/// Two list directions, with Vertical first, the reverse of ListType's order.
/// </summary>
public enum MUIListDirection
{
	Vertical,
	Horizontal
}
