/// <summary>
/// Four slide directions, Bottom, Top, Left and Right, numbered 0 to 3.
/// </summary>
public enum MUISlideDirection
{
	Bottom,
	Top,
	Left,
	Right
}
