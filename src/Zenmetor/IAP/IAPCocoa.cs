using System;

namespace Zenmetor.IAP
{
	/// <summary>
	/// Stand-in for the App Store binding (the native store is not rebuilt): the store is not
	/// available here, so no product validates and every purchase fails unpaid.
	/// </summary>
	public class IAPCocoa : IIAP
	{
		/// <summary>
		/// Error code reported when a purchase is started without a store.
		/// </summary>
		private const int STORE_UNAVAILABLE = 0;

		public event Action<bool> onProductsValidated;
		public event Action<string> onTransactionCancelled;
		public event Action<string, int, string, string> onTransactionCompleted;
		public event Action<string, string, int> onTransactionFailed;

		public bool IsEnabled()
		{
			return false;
		}

		/// <summary>
		/// Without a store the products stay unvalidated and no validation is reported.
		/// </summary>
		public void ValidateProducts(string[] productIds)
		{
		}

		public int GetValidatedProductsCount()
		{
			return 0;
		}

		public IIAPProduct GetValidatedProduct(string productId)
		{
			return null;
		}

		public void StartProcessing()
		{
		}

		public void StartTransaction(string productId, int quantity)
		{
			if (onTransactionFailed != null)
			{
				onTransactionFailed(productId, "The store is not available", STORE_UNAVAILABLE);
			}
		}

		public void FinalizeTransaction(string transactionId)
		{
		}
	}
}
