// Stand-in for the Google in-app billing plugin: GooglePurchase, one owned product. Only the members the project's code calls.
public class GooglePurchase
{
	public string productId;

	public GooglePurchase(string productId)
	{
		this.productId = productId;
	}

	public override string ToString()
	{
		return "<GooglePurchase> productId: " + productId;
	}
}
