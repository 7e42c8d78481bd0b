/// <summary>
/// Kind of an item. The first eight are the server's types ("item", "hair", "face", "tops",
/// "bottoms", "shoes", "propMainHand", "ticket"); the value is saved with ItemData and
/// ItemDataInstance, so members must not be reordered.
/// </summary>
public enum ItemType
{
	Item,
	Hair,
	Face,
	Tops,
	Bottoms,
	Shoes,
	PropMainHand,
	Ticket,
	Misc,
	Other,
	Head,
	Hands
}
