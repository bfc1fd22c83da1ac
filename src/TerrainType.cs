/// <summary>
/// Nine terrain kinds, with Default as zero, then Rock through Banner.
/// </summary>
public enum TerrainType
{
	Default,
	Rock,
	MetalPipe,
	Powder,
	SheetMetal,
	Plywood,
	Tree,
	PlasticBarrel,
	Banner
}
