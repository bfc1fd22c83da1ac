/// <summary>
/// A number of one item, as granted by a purchase.
/// </summary>
public class ItemListing
{
	public int id;
	public int numberOfItems;
}
