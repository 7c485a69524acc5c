namespace Zenmetor.IAP
{
	/// <summary>
	/// A product the store has validated, with its price in the store's currency.
	/// </summary>
	public interface IIAPProduct
	{
		double price { get; }
		string currencyCode { get; }
		string priceAsString { get; }
	}
}
