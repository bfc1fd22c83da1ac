/// <summary>
/// Enumerates three build modes, final, release and debug, numbered 0 to 2.
/// </summary>
public enum BuildMode
{
	final,
	release,
	debug
}
