/// <summary>
/// One element of a shop list row (buy or sell tab).
/// </summary>
public interface IShopListItem
{
	/// <summary>
	/// Key of the entry shown, or null while the element shows none.
	/// </summary>
	string GetiKey();

	/// <summary>
	/// Shows the given entry (a ShopDataEntry on the buy tab, an inventory item on the sell tab).
	/// </summary>
	void SetupDisplay(object item);
}
