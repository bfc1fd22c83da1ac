/// <summary>
/// Sound categories with Default at -1; NumCategories equals 4, the count of the others.
/// </summary>
public enum SoundCategories
{
	Default = -1,
	Collectibles,
	Interface,
	Skater,
	Board,
	NumCategories
}
