/// <summary>
/// Enumerates three bundle kinds, Level, Assets and Music, numbered from zero.
/// </summary>
public enum BundleType
{
	Level,
	Assets,
	Music
}
