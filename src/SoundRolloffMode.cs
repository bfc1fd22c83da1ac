/// <summary>
/// Linear, Logarithmic and Custom rolloff modes, numbered 0 to 2.
/// </summary>
public enum SoundRolloffMode
{
	Linear,
	Logarithmic,
	Custom
}
