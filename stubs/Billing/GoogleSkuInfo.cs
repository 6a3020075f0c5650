// Stand-in for the Google in-app billing plugin: GoogleSkuInfo, one product the store offers. Only the members the project's code calls.
public class GoogleSkuInfo
{
	public string productId;
	public string price;

	public GoogleSkuInfo(string productId, string price)
	{
		this.productId = productId;
		this.price = price;
	}
}
