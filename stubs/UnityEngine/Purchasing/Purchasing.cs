// Stands in for Unity IAP (UnityEngine.Purchasing): a billing stand-in where every purchase is declined unless a test allows it.
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }

		public ProductDefinition(string id, string storeSpecificId)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }

		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
			isoCurrencyCode = currencyCode;
			this.localizedPrice = localizedPrice;
		}

		public ProductMetadata()
		{
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}
	}

	public class ProductCollection
	{
		readonly List<Product> _all = new List<Product>();

		internal ProductCollection(IEnumerable<Product> products)
		{
			_all.AddRange(products);
		}

		public Product WithID(string id)
		{
			return _all.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> _products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule first)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!_products.Exists(p => p.id == id))
				_products.Add(new ProductDefinition(id, id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var products = new List<Product>();
			foreach (ProductDefinition definition in builder._products)
				products.Add(new Product(definition, new ProductMetadata(Billing.priceString, definition.id, "", Billing.currency, Billing.price)) { availableToPurchase = true });
			if (products.Count == 0)
			{
				Engine.Post(() => listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
				return;
			}
			var store = new Billing.Store(listener, new ProductCollection(products));
			Engine.Post(() => listener.OnInitialized(store, store));
		}
	}
}

namespace UnityStandIn
{
	using UnityEngine.Purchasing;

	public static class Billing
	{
		internal const decimal price = 0.99m;
		internal const string currency = "USD";
		internal const string priceString = "$0.99";

		static string _nextReceipt;

		public static void AllowNextPurchase(string receipt)
		{
			System.Threading.Volatile.Write(ref _nextReceipt, receipt);
		}

		internal class Store : IStoreController, IExtensionProvider
		{
			readonly IStoreListener _listener;

			public ProductCollection products { get; private set; }

			public Store(IStoreListener listener, ProductCollection products)
			{
				_listener = listener;
				this.products = products;
			}

			public void InitiatePurchase(Product product)
			{
				if (product == null || !product.availableToPurchase)
				{
					Engine.Post(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
					return;
				}
				string receipt = System.Threading.Interlocked.Exchange(ref _nextReceipt, null);
				Engine.Post(() =>
				{
					if (receipt == null)
						_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					else
					{
						product.receipt = receipt;
						// Its result is ignored, so returning Pending changes nothing, unlike
						// Unity IAP, which keeps such a purchase open until it is confirmed.
						_listener.ProcessPurchase(new PurchaseEventArgs(product));
					}
				});
			}
		}
	}
}
