/// <summary>
/// Three sound choices, Default, Quiet and Custom, numbered from zero.
/// </summary>
public enum MUISoundType
{
	Default,
	Quiet,
	Custom
}
