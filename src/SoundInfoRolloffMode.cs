/// <summary>
/// Three rolloff modes, Linear, Logarithmic and Custom, in the same order as SoundRolloffMode.
/// </summary>
public enum SoundInfoRolloffMode
{
	Linear,
	Logarithmic,
	Custom
}
