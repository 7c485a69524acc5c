using System;

namespace Zenmetor.IAP
{
	/// <summary>
	/// In-app purchases: products are validated with the store first, then bought; the store's
	/// answer arrives through the events, and a completed purchase is finalized once the game
	/// server has granted it.
	/// </summary>
	public interface IIAP
	{
		event Action<bool> onProductsValidated;
		event Action<string> onTransactionCancelled;
		/// <summary>
		/// productId, quantity, transactionId, base64Receipt.
		/// </summary>
		event Action<string, int, string, string> onTransactionCompleted;
		/// <summary>
		/// productId, errorMessage, errorCode.
		/// </summary>
		event Action<string, string, int> onTransactionFailed;

		bool IsEnabled();
		void ValidateProducts(string[] productIds);
		int GetValidatedProductsCount();
		/// <summary>
		/// Null for a product that is not validated.
		/// </summary>
		IIAPProduct GetValidatedProduct(string productId);
		void StartProcessing();
		void StartTransaction(string productId, int quantity);
		void FinalizeTransaction(string transactionId);
	}
}
