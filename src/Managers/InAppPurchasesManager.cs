/*
 * Wraps Unity IAP for one non-consumable remove-ads product. Start subscribes to remove-ads and
 * restore requests and begins asynchronous initialization, and the controller stored by
 * OnInitialized marks the manager as ready. New purchases and restored transactions both arrive in
 * ProcessPurchase, which sets GameState.IsAdsRemoved and publishes RemoveAdsPurchased. The iOS
 * restore path clears a flag beforehand and reads it in its callback to tell whether
 * ProcessPurchase delivered anything.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Assets.Scripts.Utils.GameEvents;

namespace Assets.Scripts.Managers
{
	public class InAppPurchasesManager : ManagerBase, IStoreListener
	{
        private ConfigurationBuilder _builder;
        private IStoreController _storeController;
        private IExtensionProvider _extensionProvider;
        /// <summary>
        /// Cleared when a restore starts and set by every processed purchase. Only the restore
        /// callback reads it.
        /// </summary>
        private bool _wasPurchaseDuringRestorationProcess;

        private bool IsInitialized
	    {
	        // Becomes true only after OnInitialized stores the controller. If initialization
	        // fails, it stays false.
	        get { return _storeController != null; }
	    }

		public void Start()
		{
            Debug.Log("InAppPurchasesManager.Start.");
			MetagameEvents.TryRemoveAds.Subscribe(this, OnTryRemoveAds);
            MetagameEvents.TryRestorePurchases.Subscribe(this, OnTryRestorePurchases);

            InitializePurchasing();
		}

		private void InitializePurchasing()
		{
            Debug.Log("InAppPurchasesManager.InitializePurchasing.");
            
            _builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            _builder.AddProduct(Target.InAppProductId, ProductType.NonConsumable);

            // Initialization is asynchronous, and the result arrives through OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, _builder);
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Debug.Log("InAppPurchasesManager.OnInitialized: PASS");
			_storeController = controller;
			_extensionProvider = extensions;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// After a failure the controller stays null, so buy requests return early and restore
			// requests publish NoConnection.
			Debug.Log("InAppPurchasesManager.OnInitializeFailed, reason:" + error);
		}

        private void OnTryRemoveAds()
        {
            Debug.Log("InAppPurchasesManager.OnTryRemoveAds:" + Target.InAppProductId);
            BuyProductID(Target.InAppProductId);
        }

		private void BuyProductID(string productId)
		{
            // Each of the three guards only logs and returns. None of them publishes
            // RemoveAdsPurchaseFailed, so listeners get no result for that request.
            if (!IsInitialized)
			{
				Debug.Log("InAppPurchasesManager.BuyProductID. Not initialized.");
				return;
			}

			var product = _storeController.products.WithID(productId);

			if (product == null)
			{
                Debug.Log("InAppPurchasesManager.BuyProductID: FAIL. Purchasing product is not found: " + productId);
				return;
			}

			if (!product.availableToPurchase)
			{
                Debug.Log("InAppPurchasesManager. BuyProductID: FAIL. Purchasing product is not available for purchase: " + productId);
				return;
			}

            Debug.Log("InAppPurchasesManager. Purchasing product asychronously: " + product.definition.id);
			
            // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
            _storeController.InitiatePurchase(product);
		}

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
		    if (IsInitialized)
		    {
                Debug.Log("InAppPurchasesManager. Process purchase: " + args.purchasedProduct.definition.id);
                CompletePurchase(args.purchasedProduct.definition.id);
                // This is set for ordinary purchases as well as restored ones. It only matters
                // while a restore is running.
                _wasPurchaseDuringRestorationProcess = true;
            }
		    else
		    {
                Debug.Log("InAppPurchasesManager. Process purchase when is not initilized: " + args.purchasedProduct.definition.id);
            }

		    // Complete is returned in both branches, so Unity IAP treats the transaction as
		    // finished even when it was not applied here.
		    return PurchaseProcessingResult.Complete;
		}

        private void CompletePurchase(string id)
        {
            // Any product id other than Target.InAppProductId is only logged.
            if (id == Target.InAppProductId)
            {
                Debug.Log("InAppPurchasesManager. Remove Ads purchased. Id: " + id);
                GameState.IsAdsRemoved = true;
                GameState.Save();
                MetagameEvents.RemoveAdsPurchased.Publish();
            }
            else
            {
                Debug.Log("InAppPurchasesManager. Not handled IAP product Id: " + id);
            }
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			Debug.Log(string.Format("InAppPurchasesManager. OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
            // Every purchase failure is reported as a remove-ads failure, whatever the product.
            MetagameEvents.RemoveAdsPurchaseFailed.Publish();
		}

        private void OnTryRestorePurchases()
        {
            // On other platforms the method returns without publishing any result.
            if (Target.Platform != TargetPlatform.iOS)
            {
                return;
            }

            if (!IsInitialized)
            {
                Debug.Log("InAppPurchasesManager. Restore. Not initialized.");
                MetagameEvents.GotRestorePurchasesResult.Publish(RestorePurchasesResult.NoConnection);
                return;
            }

            Debug.Log("InAppPurchasesManager. Restore for iOS.");

            _wasPurchaseDuringRestorationProcess = false;

            var apple = _extensionProvider.GetExtension<IAppleExtensions>();
            // A true callback result with no ProcessPurchase call during the restore gives
            // NoAnyPurchases. A false result is reported as NoConnection.
            apple.RestoreTransactions(bResult =>
            {
                if (bResult)
                {
                    Debug.Log("InAppPurchasesManager. Restore for iOS. Restoration process finished.");

                    var wasAnyPurchase = _wasPurchaseDuringRestorationProcess;

                    MetagameEvents.GotRestorePurchasesResult.Publish(wasAnyPurchase
                        ? RestorePurchasesResult.Success
                        : RestorePurchasesResult.NoAnyPurchases);
                }
                else
                {
                    Debug.Log("InAppPurchasesManager. Restore for iOS. Restoration process failed.");
                    MetagameEvents.GotRestorePurchasesResult.Publish(RestorePurchasesResult.NoConnection);
                }
            });
        }
	}
}
