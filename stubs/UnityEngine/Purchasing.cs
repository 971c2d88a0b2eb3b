// Stand-in for Unity IAP (billing): the store initializes with the products the builder added,
// each priced, and answers every purchase unpaid through OnPurchaseFailed. Nothing here makes a
// purchase pay; a test may call ProcessPurchase itself with a PurchaseEventArgs it makes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get { return id; } }
		public ProductType type { get; internal set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
	}

	public class Product
	{
		public Product(string id, ProductType type)
		{
			definition = new ProductDefinition { id = id, type = type };
			// Every product reports this same fixed price string, whatever its id; Unity IAP
			// reports the price the store sends.
			metadata = new ProductMetadata { localizedPriceString = "$0.99" };
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		/// <summary>
		/// Always true here, and hasReceipt always false, whatever has been bought; Unity IAP takes
		/// both from the store.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public bool hasReceipt { get { return false; } }
	}

	public class ProductCollection
	{
		internal readonly List<Product> products = new List<Product>();

		public Product[] all { get { return products.ToArray(); } }
		public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

		public Product purchasedProduct { get; private set; }
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.products.Add(new Product(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		class Store : IStoreController, IExtensionProvider
		{
			internal IStoreListener listener;

			public ProductCollection products { get; internal set; }

			public void InitiatePurchase(Product product)
			{
				Debug.Log("store: " + product.definition.id + " not paid");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}

			/// <summary>The Android store has no platform extensions.</summary>
			public T GetExtension<T>() where T : IStoreExtension { return default(T); }
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store { listener = listener, products = builder.products };
			// OnInitialized runs before Initialize returns, so the listener must be ready to use
			// the controller at once; Unity IAP reports it later, after the store answers.
			listener.OnInitialized(store, store);
		}
	}
}
