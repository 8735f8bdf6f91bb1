using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Fabric.Answers;
using Newtonsoft.Json;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using Mellemex.EventLog.Utils;
using Mellemex.Utils;
using Kiss.Config;
using Kiss.Network;
using Kiss.Statistics;
using Kiss.Stats;
using Kiss.UI;
using Kiss.UI.CoinsStore;
using Kiss.UI.Dialogs;
using Kiss.UI.Dialogs.MagicBoxes;
using Kiss.UI.Vip;
using UnityEngine;
using UnityEngine.Purchasing;
using Product = UnityEngine.Purchasing.Product;

namespace Kiss.IAP
{
	using ProductType = UnityEngine.Purchasing.ProductType;

	public class MobilePayments : SingletonMonoBehaviour<MobilePayments>, IStoreListener
	{
		public event Action packsUpdated;
		public event Action storeInitializedAction;

		public bool verboseLogging;

		UnreleasedPayments _unreleasedPayments;
		Network.BackendConnection _backendConnection;
		UIManager _uiManager;

		bool wasShowedError;

		static IStoreController _storeController;
		static IExtensionProvider _storeExtensionProvider;

		WaitCallback _purchaseSync;
		string _purchaseError;

		const int maxAttemps = 5;

		int attempts;

		bool _failedAttempsExceeded;

		string _placeFrom;

		List<string> subscriptionSkus;

		private const float shortDelaySec = 0f;
		private const float hoverDelaySec = 1f;
		private const float longDelaySec = 60f;

		public WaitCallback storeInitialized = new WaitCallback();

		public bool isInitialized
		{
			get { return _storeController != null && _storeExtensionProvider != null; }
		}

		public bool isSaleActive
		{
			get
			{
				if (!isInitialized) return false;
				if (GameConfig.instance.products == null) return false;
				if (GameConfig.instance.products.productsIaps == null) return false;
				if (GameConfig.instance.products.productsIaps.coinsPacks == null) return false;
				foreach (var p in GameConfig.instance.products.productsIaps.coinsPacks.packs)
				{
					if (p != null && p.saleBonus != null) return true;
				}
				return false;
			}
		}

		public void SetupDependencies(BackendConnection backendConnection, UIManager uiMagager)
		{
			_backendConnection = backendConnection;
			_uiManager = uiMagager;
		}

		public int GetComission(string countryId)
		{
			if (GameConfig.instance.commissions == null) return 0;
			var comission = GameConfig.instance.commissions.regions.Find(x => x.countryId == countryId);
			if (comission != null)
				return comission.percent;
			else return 0;
		}

		public IEnumerable<BankPackData> GetPacksData()
		{
			if (!isInitialized)
			{
				Statistic.SendError(ErrorsKeys.purchasesPacksError, "not_initialized_iap");
				Debug.LogException(new Exception("Failed to get packs data: not initialized in apps"));
				return new List<BankPackData>();
			}
			if (GameConfig.instance.products == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesPacksError, "products");
				Debug.LogException(new Exception("Failed to get packs data: products is null"));
				return new List<BankPackData>();

			}
			if (GameConfig.instance.products.productsIaps == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesPacksError, "productsIaps");
				Debug.LogException(new Exception("Failed to get packs data: products.productsIaps is null"));
				return new List<BankPackData>();

			}
			if (GameConfig.instance.products.productsIaps.coinsPacks == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesPacksError, "coinsPacks");
				Debug.LogException(new Exception("Failed to get packs data: products.productsIaps.coinsPacks is null"));
				return new List<BankPackData>();
			}
			if (GameConfig.instance.products.productsIaps.coinsPacks.packs == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesPacksError, "coinsPacks.packs");
				Debug.LogException(new Exception("Failed to get packs data: products.productsIaps.coinsPacks.packs is null"));
				return new List<BankPackData>();
			}

			return GameConfig.instance.products.productsIaps.coinsPacks.packs.Select(pack =>
				{
					if (pack == null)
					{
						Statistic.SendError(ErrorsKeys.purchasesPacksError, "null_coin_pack");
						Debug.LogException(new Exception("Failed getting packs data, there is a null pack in packs array"));
						return new BankPackData(new ProductsPack(), new ProductMetadata());
					}
					var storeInfo = GetStoreProductInfoById(pack.sku);
					if (storeInfo == null)
					{
						Statistic.SendError(ErrorsKeys.purchasesPacksError, "null_store_product - "+pack.sku);
						Debug.LogException(new Exception("Failed getting packs data, can not get store product info by id "+pack.sku));
						return new BankPackData(new ProductsPack(), new ProductMetadata());
					}
					return new BankPackData(pack, storeInfo.metadata);
				});
		}

		public IEnumerable<VipPackData> GetVipPacksData()
		{
			if (!isInitialized)
			{
				Statistic.SendError(ErrorsKeys.purchasesVipPacksError, "not_initialized_iap");
				Debug.LogException(new Exception("Failed to get vip packs: not initialized in apps"));
				return new List<VipPackData>();
			}
			if (GameConfig.instance.products == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesVipPacksError, "products");
				Debug.LogException(new Exception("Failed to get vip packs: products is null"));
				return new List<VipPackData>();
			}
			if (GameConfig.instance.products.productsIaps == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesVipPacksError, "productsIaps");
				Debug.LogException(new Exception("Failed to get vip packs: products.productsIaps is null"));
				return new List<VipPackData>();
			}
			if (GameConfig.instance.products.productsIaps.vipPacks == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesVipPacksError, "vipPacks");
				Debug.LogException(new Exception("Failed to get vip packs: products.productsIaps.vipPacks is null"));
				return new List<VipPackData>();
			}

			return GameConfig.instance.products.productsIaps.vipPacks.Select(pack =>
				{
					if (pack == null)
					{
						Statistic.SendError(ErrorsKeys.purchasesVipPacksError, "null_vip_pack");
						Debug.LogException(new Exception("Failed getting vip packs data, there is a null pack in packs array"));
						return new VipPackData(new VipPacksInfo(), new ProductMetadata());
					}
					var storeInfo = GetStoreProductInfoById(pack.sku);
					if (storeInfo == null)
					{
						Statistic.SendError(ErrorsKeys.purchasesVipPacksError, "null_store_product - "+pack.sku);
						Debug.LogException(new Exception("Failed getting vip packs data, can not get store product info by id "+pack.sku));
						return new VipPackData(new VipPacksInfo(), new ProductMetadata());
					}
					return new VipPackData(pack, storeInfo.metadata);
				});
		}

		public IEnumerable<VipPackData> GetSuperVipPacksData()
		{
			if (!isInitialized)
			{
				Statistic.SendError(ErrorsKeys.purchasesSuperVipPacksError, "not_initialized_iap");
				Debug.LogException(new Exception("Failed to get super vip packs: not initialized in apps"));
				return new List<VipPackData>();
			}
			if (GameConfig.instance.products == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesSuperVipPacksError, "products");
				Debug.LogException(new Exception("Failed to get super vip packs: products is null"));
				return new List<VipPackData>();
			}
			if (GameConfig.instance.products.productsIaps == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesSuperVipPacksError, "productsIaps");
				Debug.LogException(new Exception("Failed to get super vip packs: products.productsIaps is null"));
				return new List<VipPackData>();
			}
			if (GameConfig.instance.products.productsIaps.superVipPacks == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesSuperVipPacksError, "vipPacks");
				Debug.LogException(new Exception("Failed to get super vip packs: products.productsIaps.vipPacks is null"));
				return new List<VipPackData>();
			}

			return GameConfig.instance.products.productsIaps.superVipPacks.Select(pack =>
				{
					if (pack == null)
					{
						Statistic.SendError(ErrorsKeys.purchasesSuperVipPacksError, "null_vip_pack");
						Debug.LogException(new Exception("Failed getting super vip packs data, there is a null pack in packs array"));
						return new VipPackData(new VipPacksInfo(), new ProductMetadata());
					}
					var storeInfo = GetStoreProductInfoById(pack.sku);
					if (storeInfo == null)
					{
						Statistic.SendError(ErrorsKeys.purchasesSuperVipPacksError, "null_store_product - "+pack.sku);
						Debug.LogException(new Exception("Failed getting super vip packs data, can not get store product info by id "+pack.sku));
						return new VipPackData(new VipPacksInfo(), new ProductMetadata());
					}
					return new VipPackData(pack, storeInfo.metadata);
				});
		}

		public VipPackData GetSuperVipTrialPackData()
		{
			if (!isInitialized)
			{
				Statistic.SendError(ErrorsKeys.purchasesSuperVipTrialPackError, "not_initialized_iap");
				Debug.LogException(new Exception("Failed to get super vip trial pack: not initialized in apps"));
				return new VipPackData(new VipPacksInfo(), new ProductMetadata());
			}
			if (GameConfig.instance.products == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesSuperVipTrialPackError, "products");
				Debug.LogException(new Exception("Failed to get super vip trial pack: products is null"));
				return new VipPackData(new VipPacksInfo(), new ProductMetadata());
			}
			if (GameConfig.instance.products.productsIaps == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesSuperVipTrialPackError, "productsIaps");
				Debug.LogException(new Exception("Failed to get super vip trial pack: products.productsIaps is null"));
				return new VipPackData(new VipPacksInfo(), new ProductMetadata());
			}
			if (GameConfig.instance.products.productsIaps.superVipTrialPack == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesSuperVipTrialPackError, "vipPacks");
				Debug.LogException(new Exception("Failed to get super vip trial pack: products.productsIaps.vipPacks is null"));
				return new VipPackData(new VipPacksInfo(), new ProductMetadata());
			}
			var pack = GameConfig.instance.products.productsIaps.superVipTrialPack;
			var storeInfo = GetStoreProductInfoById(pack.sku);
			if (storeInfo == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesSuperVipTrialPackError, "null_store_product - "+pack.sku);
				Debug.LogException(new Exception("Failed getting super vip trial pack data, can not get store product info by id "+pack.sku));
				return new VipPackData(new VipPacksInfo(), new ProductMetadata());
			}
				return new VipPackData(pack, storeInfo.metadata);
		}

		public IEnumerable<MagicBoxPackData> GetMagicBoxPacksData()
		{
			if (GameConfig.instance.magicBoxesConfig == null)
			{
				if (verboseLogging)
					Debug.Log("Failed to get magic box packs: GameConfig.instance.magicBoxesConfig is null");
				return new List<MagicBoxPackData>();
			}
			if (GameConfig.instance.magicBoxesConfig.magicBoxPacks == null)
			{
				if (verboseLogging)
					Debug.Log("Failed to get magic box packs: GameConfig.instance.magicBoxPacks is null");
				return new List<MagicBoxPackData>();
			}
			if (GameConfig.instance.magicBoxesConfig.magicBoxPacks.Count == 0)
			{
				if (verboseLogging)
					Debug.Log("Failed to get magic box packs: GameConfig.instance.magicBoxPacks.Count == 0");
				return new List<MagicBoxPackData>();
			}

			return GameConfig.instance.magicBoxesConfig.magicBoxPacks.Select(pack =>
				{
					if (pack == null)
					{
						Statistic.SendError(ErrorsKeys.purchasesMagicPacksError, "null_magic_pack");
						Debug.LogException(new Exception("Failed getting magic box packs data, there is a null pack in packs array"));
						return new MagicBoxPackData(new MagicBox(), new ProductMetadata());
					}
					var storeInfo = GetStoreProductInfoById(pack.sku);
					if (storeInfo == null)
					{
						Statistic.SendError(ErrorsKeys.purchasesMagicPacksError, "null_store_product - "+pack.sku);
						Debug.LogException(new Exception("Failed getting magic box packs data, can not get store product info by id "+pack.sku));
						return new MagicBoxPackData(new MagicBox(), new ProductMetadata());
					}
					return new MagicBoxPackData(pack, storeInfo.metadata);
				});
		}

		public IEnumerator InitializePurchasing(IEnumerable<string> skuIds, IEnumerable<string> skuVipIds, IEnumerable<string> skuSuperVipIds, string skuSuperTrialVipId, IEnumerable<string> skuMagicBoxIds, IEnumerable<string> niceOffers)
		{
			if (isInitialized) yield break;
			subscriptionSkus = new List<string>();
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			if (builder == null)
			{
				Statistic.SendError(ErrorsKeys.purchasesNullConfigurator);
				Debug.LogException(new Exception("Can't create ConfigurationBuilder"));
				yield break;
			}
			foreach (var sku in skuIds)
			{
				builder.AddProduct(sku, ProductType.Consumable);
				if (verboseLogging)
					Debug.Log("Sku: "+sku);
			}

			Debug.Log("initialized bank packs: "+skuIds.Count());

			foreach (var sku in skuVipIds)
			{
				builder.AddProduct(sku, ProductType.Subscription);
				subscriptionSkus.Add(sku);
				if (verboseLogging)
					Debug.Log("Sku vip: "+sku);
			}

			Debug.Log("initialized vip packs: "+skuVipIds.Count());

			foreach (var sku in skuSuperVipIds)
			{
				builder.AddProduct(sku, ProductType.Subscription);
				subscriptionSkus.Add(sku);
				if (verboseLogging)
					Debug.Log("Sku super vip: "+sku);
			}

			Debug.Log("initialized super vip packs: "+skuSuperVipIds.Count());

			builder.AddProduct(skuSuperTrialVipId, ProductType.Subscription);
			subscriptionSkus.Add(skuSuperTrialVipId);
			if (verboseLogging)
				Debug.Log("Sku super vip trial: "+skuSuperTrialVipId);

			Debug.Log("initialized vip packs: "+skuVipIds.Count());

			foreach (var sku in skuMagicBoxIds)
			{
				builder.AddProduct(sku, ProductType.Consumable);
				if (verboseLogging)
					Debug.Log("Sku magic box: "+sku);
			}

			Debug.Log("initialized magic packs: "+skuMagicBoxIds.Count());

			foreach (var sku in niceOffers)
			{
				builder.AddProduct(sku, ProductType.Consumable);
				if (verboseLogging)
					Debug.Log("Sku nice offers: "+sku);
			}

			Debug.Log("initialized nice offers packs: "+niceOffers.Count());
			UnityPurchasing.Initialize(this, builder);
		}

		public IEnumerator PurchasePack(ProgressState state, string skuId, string placeFrom, string source)
		{
			return PurchasePack(state, skuId, placeFrom, 0, source);
		}

		public IEnumerator PurchasePack(ProgressState state, string skuId, string placeFrom)
		{
			return PurchasePack(state, skuId, placeFrom, 0, string.Empty);
		}

		public IEnumerator PurchasePack(ProgressState state, string skuId, string placeFrom, int saleId)
		{
			return PurchasePack(state, skuId, placeFrom, saleId, string.Empty);
		}

		public IEnumerator PurchasePack(ProgressState state, string skuId, string placeFrom, int saleId, string source)
		{
			_placeFrom = placeFrom;

			Statistic.Send(LogKeys.purchaseInitialized, skuId, placeFrom);
			var unreleasedPayment = new UnreleasedPaymentsData();
			unreleasedPayment.sku = skuId;
			unreleasedPayment.saleId = saleId;
			unreleasedPayment.completed = new WaitCallback();
			unreleasedPayment.state = state;
			unreleasedPayment.isLocked = true;
			unreleasedPayment.source = source;
			if (_unreleasedPayments != null)
				_unreleasedPayments.AddPayment(unreleasedPayment);

			yield return state.SafeContinue(BuyProductById(state, skuId));

			if (unreleasedPayment != null)
			{
				if (state.isSuccess)
				{
					yield return unreleasedPayment.completed;
					if (state.isFailed)
						Statistic.Send(LogKeys.purchaseCompletedFailed, skuId, placeFrom);
					else Statistic.Send(LogKeys.purchaseCompletedSuccess, skuId, placeFrom);
				}
				else unreleasedPayment.completed = null;
			}

		}

		public Product GetStoreProductInfoById(string skuId)
		{
			if (_storeController == null
			    || _storeController.products == null
			    || skuId == null
			)
			{
				return null;
			}
			return _storeController.products.WithID(skuId);
		}

		public IEnumerator UpdatePacks()
		{
			var requestState = new ProgressWithResultState<GetCoinPacksResponse>();
			yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<GetCoinPacksRequest, GetCoinPacksResponse>(requestState, new GetCoinPacksRequest()));
			if (requestState.isSuccess)
			{
				if (requestState.result != null && requestState.result.packs != null)
				{
					if (GameConfig.instance.products == null
						|| GameConfig.instance.products.productsIaps == null
						|| GameConfig.instance.products.productsIaps.coinsPacks == null )
					{
						Debug.LogException(new Exception("Failed to update packs - cant set packs"));
						yield break;
					}
					GameConfig.instance.products.productsIaps.coinsPacks.SetPacks(requestState.result.packs);
					if (packsUpdated != null) packsUpdated();
				}
			}

			if (requestState.isFailed)
			{
				Statistic.SendError(ErrorsKeys.purchasesPacksUpdateError,requestState.error);
				Debug.LogError("Failed to update packs: "+requestState.error);
			}
			else if (verboseLogging) Debug.Log("Packs updated");

		}

		public void Reset()
		{
			_storeController = null;
			_storeExtensionProvider = null;
			if (storeInitialized != null) storeInitialized.Reset();
			if (_purchaseSync != null) _purchaseSync.Reset();
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Debug.Log("OnInitialized iaps");
			_storeController = controller;
			_storeExtensionProvider = extensions;
			instance.RunUnreleasedPurchasesCheck();
			storeInitialized.Continue();
			if (storeInitializedAction != null)
				storeInitializedAction();
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Statistic.SendError(ErrorsKeys.purchasesInitFailed, error.ToString());
			Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			Debug.Log("Process purchase: " + args.purchasedProduct.definition.id + " args: "+ args);
			CoroutinesHost.StartCoroutine(TryReleasePurchaseByServer(args.purchasedProduct.receipt, args.purchasedProduct.definition.id));
			if (_purchaseSync != null)
				_purchaseSync.Continue();
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			Statistic.SendError(ErrorsKeys.purchaseFailed, failureReason.ToString());
			Statistic.Send(LogKeys.purchaseFailed, product.definition.storeSpecificId);
			Statistic.Send(LogKeys.purchaseFailedReason, failureReason.ToString());
			Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

			var pays = _unreleasedPayments.GetPaymentsBySku(product.definition.id);
			foreach (var p in pays)
			{
				if (p != null && string.IsNullOrEmpty(p.filePath))
					_unreleasedPayments.RemovePayment(p);
			}

			_purchaseError = failureReason.ToString();
			_purchaseSync.Continue();
		}

		IEnumerator BuyProductById(ProgressState state, string productId)
		{
			_purchaseSync = new WaitCallback();
			_purchaseError = string.Empty;
			if (isInitialized)
			{
				Product product = _storeController.products.WithID(productId);
				if (product != null && product.availableToPurchase)
				{
					Statistic.Send(LogKeys.purchaseStoreInitialized, productId);
					Answers.LogAddToCart((decimal?)product.metadata.localizedPrice,  product.metadata.isoCurrencyCode);
					Answers.LogStartCheckout((decimal?)product.metadata.localizedPrice,  product.metadata.isoCurrencyCode);
					Debug.Log("Purchasing product asynchronously: " + product.definition.id);
					_storeController.InitiatePurchase(product);
				}
				else
				{
					Statistic.SendError(ErrorsKeys.purchaseUnavailable, productId);
					const string error = "Not purchasing product, either is not found or is not available for purchase";
					Debug.Log("BuyProductById: FAIL." + error);
					state.error = error;
					yield break;
				}
			}
			else
			{
				Statistic.SendError(ErrorsKeys.purchasesNotInitialized);
				const string error = "Unity in app isn't initialized";

				Debug.Log("BuyProductById FAIL:" + error);
				state.error = error;
				yield break;
			}

			yield return _purchaseSync;
			state.error = _purchaseError;
		}

		IEnumerator TryReleasePurchaseByServer(string receipt, string skuId)
		{
			if (verboseLogging)
				Debug.Log("Purchase "+skuId+" succeeded " + receipt);

			var unreleasedPayment = _unreleasedPayments.WritePayment(receipt, skuId);
			if (unreleasedPayment == null)
			{
				Statistic.SendError(ErrorsKeys.purchaseUnreleasedIsNull, skuId);
				Debug.LogException(new Exception("Failed to get unreleased payment: "+skuId));
				yield break;
			}

			var verifyState = unreleasedPayment.state != null ? unreleasedPayment.state : new ProgressState();

			yield return verifyState.SafeContinue(VerifyPurchase(verifyState, unreleasedPayment));
			yield return verifyState.SafeContinue(FinishVerification(verifyState, unreleasedPayment.paymentInfo));

			if (verifyState.isFailed)
			{
				string transactionID = "unknown";
				try
				{
					var paymentInfo = JsonConvert.DeserializeObject<Receipt>(unreleasedPayment.paymentInfo);
					transactionID = paymentInfo.transactionID;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}

				Statistic.SendError(ErrorsKeys.purchaseValidationFailedFirst, skuId +" - "+transactionID);
				Statistic.SendError(ErrorsKeys.purchaseValidationFailed, skuId);
				Statistic.Send(LogKeys.purchaseNotValidated, skuId);
				Debug.LogException(new Exception("Failed to verify purchase of "+skuId+" in first try:"+verifyState.error));
			}
			else
				Statistic.Send(LogKeys.purchaseValidated, skuId);
		}

		void RunUnreleasedPurchasesCheck()
		{
			_unreleasedPayments = new UnreleasedPayments(verboseLogging);
			_unreleasedPayments.CheckFilesVersion();
			
			_unreleasedPayments.ReadUnreleasedPaymentsAll();
			CoroutinesHost.StartCoroutine(UnreleasedPurchasesLoop());
		}

		IEnumerator UnreleasedPurchasesLoop()
		{
			while (true)
			{
				if (_unreleasedPayments.GetUnlockedPaymentCount() == 0)
				{
					yield return new WaitForSeconds(hoverDelaySec);
					continue;
				}
			
				var unreleasedPayment = _unreleasedPayments.GetFirstUnlockedUnreleasedPayment();
				if (unreleasedPayment == null)
				{
					yield return new WaitForSeconds(hoverDelaySec);
					continue;
				}
			
				var verifyState = new ProgressState();

				yield return verifyState.SafeContinue(VerifyPurchase(verifyState, unreleasedPayment));
				yield return verifyState.SafeContinue(FinishVerification(verifyState, unreleasedPayment.paymentInfo));
			
				if (verifyState.isFailed)
				{
					Statistic.SendError(ErrorsKeys.purchaseValidationFailed, unreleasedPayment.sku);
					Statistic.Send(LogKeys.purchaseNotValidated, unreleasedPayment.sku);
					Debug.LogException(new Exception("Failed to verify purchase "+unreleasedPayment.sku+":"+verifyState.error));
				}
				else
					Statistic.Send(LogKeys.purchaseValidated, unreleasedPayment.sku);
			
				if (_failedAttempsExceeded)
				{
					yield return new WaitForSeconds(longDelaySec);
				}
				else
				{
					yield return new WaitForSeconds(shortDelaySec);
				}
			
				_failedAttempsExceeded = false;
			}
		}

		IEnumerator VerifyPurchase(ProgressState state, UnreleasedPaymentsData payment)
		{
#if UNITY_ANDROID
			yield return state.SafeContinue(VerifyPurchaseAndroid(state, payment));
#else
			yield return state.SafeContinue(VerifyPurchaseIOS(state, payment));
#endif
		}

		IEnumerator VerifyPurchaseAndroid(ProgressState state, UnreleasedPaymentsData payment)
		{
			if (payment == null)
			{
				Statistic.SendError(ErrorsKeys.purchaseAndroidNullPayment);
				state.error = "Verify failed: payment is null";
				Debug.LogException(new Exception("Failed to verify android purchase: payment data is null"));
				yield break;
			}
			if (payment.paymentInfo == null)
			{
				Statistic.SendError(ErrorsKeys.purchaseAndroidNullPaymentInfo);
				state.error = "Verify failed: payment.paymentInfo is null";
				Debug.LogException(new Exception("Failed to verify android purchase: payment.paymentInfo is null"));
				yield break;
			}

			var purchaseInfo = payment.paymentInfo;
			var receipt = JsonConvert.DeserializeObject<Receipt>(purchaseInfo);
			if (receipt == null)
			{
				Statistic.SendError(ErrorsKeys.purchaseAndroidNullReceipt);
				state.error = "Verify failed: receipt is null";
				Debug.LogException(new Exception("Failed to verify android purchase: cant deserialize receipt"));
				yield break;
			}

			if (receipt.payload == null)
			{
				Statistic.SendError(ErrorsKeys.purchaseAndroidNullPayload);
				state.error = "Verify failed: receipt.payload is null";
				Debug.LogException(new Exception("Failed to verify android purchase: receipt.payload is null"));
				yield break;
			}

			var purchasePayload = JsonConvert.DeserializeObject<Payload>(receipt.payload);
			if (purchasePayload == null)
			{
				Statistic.SendError(ErrorsKeys.purchaseAndroidNullPayload);
				state.error = "Verify failed: cant deserialize purchasePayload";
				Debug.LogException(new Exception("Failed to verify android purchase: cant deserialize receipt.payload"));
				yield break;
			}

			var purchaseData = JsonConvert.DeserializeObject<GooglePlayPurchaseData>(purchasePayload.json);
			if (purchaseData == null)
			{
				Statistic.SendError(ErrorsKeys.purchaseAndroidNullPurchaseData);
				state.error = "Verify failed: purchaseData is null";
				Debug.LogException(new Exception("Failed to verify android purchase: cant deserialize purchaseData"));
				yield break;
			}

			var payloadData = new BuyProductGooglePlayRequest.DeveloperPayload();
			payloadData.realSku = purchaseData.productId;
			payloadData.saleId = payment.saleId;

			var payloadStr = JsonConvert.SerializeObject(payloadData);

			var requestState = state.SeparateSubProgressWithResult<BuyProductGooglePlayResponse>();
			var request = new BuyProductGooglePlayRequest();
			request.response = purchasePayload.json;
			request.sandbox = Debug.isDebugBuild;
			request.signature = purchasePayload.signature;
			request.developerPayload = payloadStr;
			request.source = payment.source;

			var product = GetStoreProductInfoById(payment.sku);
			if (product == null)
				Debug.LogException(new Exception("Can not send completed payment statistics: can not find product " + payment.sku));
			else
			{
				request.isoCurrencyCode = product.metadata.isoCurrencyCode;
				request.localizedPrice = product.metadata.localizedPrice;
			}

			yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<BuyProductGooglePlayRequest, BuyProductGooglePlayResponse>(requestState, request));
			if (requestState.isFailed)
			{
				state.error = requestState.error;
			}
			else if ( requestState.result == null || requestState.result.result == false)
			{
				if (requestState.result != null && requestState.result.duplicate)
					state.error = "Duplicate";
				else state.error = "Server didn't accept purchase";
			}
			state.Complete();
		}

		IEnumerator VerifyPurchaseIOS(ProgressState state, UnreleasedPaymentsData payment)
		{
			if (payment == null)
			{
				Statistic.SendError(ErrorsKeys.purchaseIOSNullPayment);
				state.error = "Verify failed: payment is null";
				Debug.LogException(new Exception("Failed to verify ios purchase: payment data is null"));
				yield break;
			}
			if (payment.paymentInfo == null)
			{
				Statistic.SendError(ErrorsKeys.purchaseIOSNullPaymentInfo);
				state.error = "Verify failed: payment.paymentInfo is null";
				Debug.LogException(new Exception("Failed to verify ios purchase: payment.paymentInfo is null"));
				yield break;
			}

			var purchaseInfo = payment.paymentInfo;
			var receipt = JsonConvert.DeserializeObject<Receipt>(purchaseInfo);
			if (receipt == null)
			{
				Statistic.SendError(ErrorsKeys.purchaseIOSNullReceipt);
				state.error = "Verify failed: receipt is null";
				Debug.LogException(new Exception("Failed to verify ios purchase: cant deserialize receipt"));
				yield break;
			}

			var requestState = state.SeparateSubProgressWithResult<BuyProductItunesResponse>();
			var request = new BuyProductItunesRequest();
			request.receipt = receipt.payload;
			request.sandbox = Debug.isDebugBuild;
			request.saleId = payment.saleId;
			request.place = string.Empty;

			var product = GetStoreProductInfoById(payment.sku);
			if (product == null)
				Debug.LogException(new Exception("Can not send completed payment statistics: can not find product " + payment.sku));
			else
			{
				request.isoCurrencyCode = product.metadata.isoCurrencyCode;
				request.localizedPrice = product.metadata.localizedPrice;
			}

			yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<BuyProductItunesRequest, BuyProductItunesResponse>(requestState, request));
			if (requestState.isFailed)
			{
				state.error = requestState.error;
			}
			else if ( requestState.result == null || requestState.result.result != "OK")
			{
				state.error = "Server didn't accept purchase";
			}
			state.Complete();
		}

		IEnumerator FinishVerification(ProgressState state, string purchaseInfo)
		{
			var idx = _unreleasedPayments.GetPaymentIndex(purchaseInfo);
			if (idx == -1)
			{
				Statistic.SendError(ErrorsKeys.purchaseCantFindUnreleased);
				state.error = "Can't find payment by index in FinishVerification";
				Debug.LogException(new Exception(state.error));
				yield break;
			}

			if (state.isSuccess || state.error == "Duplicate")
			{
				var payment = _unreleasedPayments.GetPayment(idx);
				if (payment == null)
				{
					state.error = "Cant get payment by idx";
					Debug.LogException(new Exception(state.error));
					yield break;
				}

				if (payment.completed != null)
					payment.completed.Continue();

				_unreleasedPayments.RemovePaymentFromUnreleased(payment);

				if (string.IsNullOrEmpty(state.error))
				{
					var product = GetStoreProductInfoById(payment.sku);
					if (product != null)
					{
						Receipt receipt = null;

						try
						{
							receipt = JsonConvert.DeserializeObject<Receipt>(payment.paymentInfo);
						}
						catch (Exception e)
						{
							Debug.LogException(new Exception("Can not send completed payment statistics: can not parse receipt "+e));
						}

						if (receipt != null)
							SendPurchaseStatistics(product.metadata.localizedPrice, product.metadata.isoCurrencyCode, payment.sku, receipt.transactionID);
						else Debug.LogException(new Exception("Can not send completed payment statistics: receipt is null"));
					}
					else
						Debug.LogException(new Exception("Can not send completed payment statistics: can not find product " + payment.sku));
				}

				CoroutinesHost.StartCoroutine(UpdatePacks());
			}
			else
			{
				var payment = _unreleasedPayments.GetPayment(idx);
				if (payment == null)
				{
					Statistic.SendError(ErrorsKeys.purchaseCantFindUnreleasedId);
					state.error = "Cant get payment by idx";
					Debug.LogException(new Exception(state.error));
					yield break;
				}
				payment.UnlockPayment();
				
				_unreleasedPayments.ReplacePaymentToEnd(payment);

				attempts++;
				if (attempts > maxAttemps)
				{
					_failedAttempsExceeded = true;
					attempts = 0;

					if (!wasShowedError)
						ShowCantPurchaseDialog(purchaseInfo, payment.sku);
				}
			}
		}

		void ShowCantPurchaseDialog(string purchaseInfo, string sku)
		{
			var info = new FailedPurchaseInfo();
			var product = GetStoreProductInfoById(sku);

			if (product != null)
				info.packName = product.metadata.localizedTitle;

			var receipt = JsonConvert.DeserializeObject<Receipt>(purchaseInfo);
			info.transactionId = receipt.transactionID;

			_uiManager.ShowDialog<CantPurchaseDialog>(info);
			Statistic.Send(LogKeys.cantPurchaseShown, sku);
			wasShowedError = true;

		}

		void SendPurchaseStatistics(decimal price, string currencyISO, string sku, string transactionID)
		{
			int regionalCommission = 0;
			int platformCommission = 0;
			if (GameConfig.instance.commissions != null)
			{
				regionalCommission = GetComission(PreciseLocale.GetRegion());

				platformCommission = Application.platform == RuntimePlatform.Android
					? GameConfig.instance.commissions.googlePlay
					: GameConfig.instance.commissions.appStore;
			}
			var percentWithComission = 100 - regionalCommission - platformCommission;

			Debug.Log("Sending purchase statistics: "+price+currencyISO+" - "+sku+" - "+transactionID + ", region commission " + regionalCommission + "% for region "+PreciseLocale.GetRegion()+", store commission "+platformCommission+"%");
			var adjustPrice = price * percentWithComission / 100;
			AdjustStatistic.SendPurchaseData(adjustPrice, currencyISO);

			var foundedSubscription = subscriptionSkus.Any(x=>x == sku);
			if (!foundedSubscription)
			{
				var cost = (float)price;
				var currency = currencyISO;
				var param = new Dictionary<string, object>();
				param.Add("user_id", PlayerStats.readOnly.profile != null?PlayerStats.readOnly.profile.userId:0ul);
				param.Add("tid", !string.IsNullOrEmpty(transactionID) ? transactionID : string.Empty);
				FB.LogPurchase(cost, currency, param);
			}

			Statistic.Send(LogKeys.purchaseSuccess, sku, _placeFrom);
			Statistic.Send(LogKeys.purchaseComission,1, sku, _placeFrom, string.Empty, new Dictionary<string, IntOrString>
				{
					{"comission", regionalCommission},
				});
			Statistic.Send(LogKeys.purchaseStats,1, sku, _placeFrom, string.Empty, null, new Dictionary<string, IntOrString>()
				{
					{"price", price.ToString()},
					{"adjustPrice", adjustPrice.ToString()},
					{"currency", currencyISO},
					{"tid", !string.IsNullOrEmpty(transactionID) ? transactionID : string.Empty},
					{"comission", regionalCommission}
				});
			if (transactionID != null)
				Statistic.Send(LogKeys.purchaseSuccessId, sku + " - " + transactionID, _placeFrom);
			Answers.LogPurchase((decimal?)price, currencyISO);
		}
	}
}
