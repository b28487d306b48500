// Stand-in for the billing plug-in's product record: the store id and the display price string, the two fields
// StoreKitListener reads. Filled in by the IAP stand-in.
public class IAPProduct
{
	public string productId;
	public string price;

	public override string ToString()
	{
		return productId + " " + price;
	}
}
