// Stand-in for the Prime31 Google in-app billing plug-in's GooglePurchase and GoogleSkuInfo (global namespace),
// written for this project: the purchase record and the store listing of one product, as the billing events hand
// them to the game.

public class GooglePurchase
{
	public string packageName;
	public string orderId;
	public string productId;
	public string developerPayload;
	public string type;
	public string purchaseToken;
	public string signature;
	public string originalJson;

	public override string ToString()
	{
		return "GooglePurchase " + productId + " (order " + orderId + ")";
	}
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;

	public override string ToString()
	{
		return "GoogleSkuInfo " + productId + " " + price;
	}
}
