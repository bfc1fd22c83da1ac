/// <summary>
/// Five occlusion categories: two ambiences, Hallway and two custom slots.
/// </summary>
public enum occlusionCategory
{
	ExtAmbience,
	IntAmbience,
	Hallway,
	Custom1,
	Custom2
}
