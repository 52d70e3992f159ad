// Stand-in for Unity IAP (UnityEngine.Purchasing; no store here): initializes with the registered products and answers every purchase unpaid.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
		string GetTransactionReceiptForProduct(Product product);
	}

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> ids = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (string s in stores) ids[s] = id; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
		internal string For(string store, string fallback) => ids.TryGetValue(store, out string id) ? id : fallback;
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			// The store-specific id always comes from the GooglePlay entry, or is the product id
			// if there is none; Unity IAP takes the entry for the store the app runs on.
			products.Add(new Product(new ProductDefinition(id, storeIDs.For(GooglePlay.Name, id), type)));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; }
		public string storeSpecificId { get; }
		public ProductType type { get; }
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
	}

	public class ProductMetadata
	{
		/// <summary>
		/// Prices are always empty or zero here; in Unity IAP they come from the store.
		/// </summary>
		public string localizedPriceString => "";
		public decimal localizedPrice => 0m;
		public string isoCurrencyCode => "";
	}

	public class Product
	{
		public Product(ProductDefinition definition) { this.definition = definition; }
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase => true;
		public bool hasReceipt => false;
		public string receipt => null;
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		readonly List<Product> list;
		internal ProductCollection(List<Product> list) { this.list = list; }
		public Product[] all => list.ToArray();
		public Product WithID(string id) => list.Find(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; }
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Calls OnInitialized at once and never OnInitializeFailed; Unity IAP answers later, once
		/// the store has replied.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StoreStandIn.store = new StoreStandIn(listener, new ProductCollection(builder.products));
			listener.OnInitialized(StoreStandIn.store, StoreStandIn.store);
		}
	}

	// Stand-in only: the store behind UnityPurchasing. Only a test's own call to CompletePurchase makes a purchase succeed.
	public class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
	{
		internal static StoreStandIn store;
		readonly IStoreListener listener;
		public ProductCollection products { get; }
		internal StoreStandIn(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

		public static PurchaseProcessingResult CompletePurchase(string productId)
		{
			Product p = store.products.WithID(productId) ?? new Product(new ProductDefinition(productId, productId, ProductType.Consumable));
			p.transactionID = Guid.NewGuid().ToString("N");
			return store.listener.ProcessPurchase(new PurchaseEventArgs(p));
		}

		public void InitiatePurchase(Product product) => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;
		/// <summary>
		/// Reports success at once and restores nothing, so ProcessPurchase is not called, unlike
		/// on the App Store, where each restored purchase is passed to it.
		/// </summary>
		public void RestoreTransactions(Action<bool> callback) => callback(true);
		public string GetTransactionReceiptForProduct(Product product) => "";
	}
}
