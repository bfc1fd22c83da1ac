/// <summary>
/// Five sound info kinds: Start, Loop, End and two breakable events.
/// </summary>
public enum SoundInfoTypeEnum
{
	Start,
	Loop,
	End,
	BreakableDestroyed,
	BreakableBounce
}
