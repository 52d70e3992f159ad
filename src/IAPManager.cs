using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : IStoreListener
{
	/// <summary>
	/// None is never registered with the store. It marks a product id that could not be parsed.
	/// </summary>
	public enum ProductIdsInternal { None, LivesPack1, LivesPack2, LivesPack3, WildcardsPack1, WildcardsPack2, WildcardsPack3, Unlock, RemoveAds, UnlockSpecial, UnlockAndRemoveAds, UnlockSpecialDiscount}
    public delegate void PurchaseSuccessEventHandler(ProductIdsInternal productId, bool isNewPurchase);
    public delegate void PurchaseFailedEventHandler();
    public delegate void RestorePurchaseFinishedEventHandler(bool success);
    public delegate void ProductListReceivedEventHandler();

    public event ProductListReceivedEventHandler ProductListReceivedEvent;
    public event PurchaseSuccessEventHandler PurchaseSuccessEvent;
    public event PurchaseFailedEventHandler PurchaseFailedEvent;
    public event RestorePurchaseFinishedEventHandler RestorePurchaseFinishedEvent;

    static Dictionary<ProductIdsInternal, string> defaultProductPrices = new Dictionary<ProductIdsInternal, string>()
    {
        { ProductIdsInternal.LivesPack1, "$0.99"},
        { ProductIdsInternal.LivesPack2, "$1.99"},
        { ProductIdsInternal.LivesPack3, "$3.99"},
        { ProductIdsInternal.WildcardsPack1, "$0.99"},
        { ProductIdsInternal.WildcardsPack2, "$1.99"},
        { ProductIdsInternal.WildcardsPack3, "$3.99"},
        { ProductIdsInternal.Unlock, "$9.99"},
        { ProductIdsInternal.RemoveAds, "$1.99"},
        { ProductIdsInternal.UnlockSpecial, "$6.99"},
        { ProductIdsInternal.UnlockAndRemoveAds, "$10.99"},
        { ProductIdsInternal.UnlockSpecialDiscount, "$4.99"}
    };
    /// <summary>
    /// Only members listed here make DoesPurchaseRemoveAds return true.
    /// </summary>
    public static ProductIdsInternal[] purchasesThatRemoveAds = new ProductIdsInternal[] { 
        ProductIdsInternal.UnlockAndRemoveAds
    };
    public static bool DoesPurchaseRemoveAds(ProductIdsInternal pType)
    {
        for (int i = 0; i < purchasesThatRemoveAds.Length; i++)
        {
            if (purchasesThatRemoveAds[i] == pType)
            {
                return true;
            }
        }
        return false;
    }

    bool requestProductsAtInit = true;
    /// <summary>
    /// Units granted per purchase, for example 335 for LivesPack2. Non-consumable unlocks hold 0.
    /// </summary>
    Dictionary<ProductIdsInternal, int> quantitiesForProducts = new Dictionary<ProductIdsInternal, int>()
    {
        { ProductIdsInternal.LivesPack1, 100},
        { ProductIdsInternal.LivesPack2, 335},
        { ProductIdsInternal.LivesPack3, 600},
        { ProductIdsInternal.WildcardsPack1, 5},
        { ProductIdsInternal.WildcardsPack2, 17},
        { ProductIdsInternal.WildcardsPack3, 30},
        { ProductIdsInternal.Unlock, 0},
        { ProductIdsInternal.RemoveAds, 0},
        { ProductIdsInternal.UnlockSpecial, 0},
        { ProductIdsInternal.UnlockAndRemoveAds, 0},
        { ProductIdsInternal.UnlockSpecialDiscount, 0}
    };
    /// <summary>
    /// Store-side product ids for the App Store. They are paired with AppleAppStore.Name when
    /// products are registered.
    /// </summary>
    private static Dictionary<IAPManager.ProductIdsInternal, string> productIdsApple = new Dictionary<ProductIdsInternal, string>()
    {
        { ProductIdsInternal.LivesPack1, "GyroSphere_Spheres_Pack_1"},
        { ProductIdsInternal.LivesPack2, "GyroSphere_Spheres_Pack_2"},
        { ProductIdsInternal.LivesPack3, "GyroSphere_Spheres_Pack_3"},
        { ProductIdsInternal.WildcardsPack1, "GyroSphere_Wildcards_Pack_1"},
        { ProductIdsInternal.WildcardsPack2, "GyroSphere_Wildcards_Pack_2"},
        { ProductIdsInternal.WildcardsPack3, "GyroSphere_Wildcards_Pack_3"},
        { ProductIdsInternal.Unlock, "GyroSphere_Unlock_All_Levels"},
        { ProductIdsInternal.RemoveAds, "GyroSphere_Remove_Ads"},
        { ProductIdsInternal.UnlockSpecial, "GyroSphere_Unlock_All_Levels_Special"},
        { ProductIdsInternal.UnlockAndRemoveAds, "GyroSphere_Unlock_All_Levels_Remove_Ads"},
        { ProductIdsInternal.UnlockSpecialDiscount, "GyroSphere_Unlock_All_Levels_Special_Discount"}
    };
    /// <summary>
    /// Store-side product ids for Google Play. They are paired with GooglePlay.Name when products
    /// are registered.
    /// </summary>
    private static Dictionary<IAPManager.ProductIdsInternal, string> productIdsGoogle = new Dictionary<ProductIdsInternal, string>()
    {
        { ProductIdsInternal.LivesPack1, "gyrosphere_spheres_pack_1"},
        { ProductIdsInternal.LivesPack2, "gyrosphere_spheres_pack_2"},
        { ProductIdsInternal.LivesPack3, "gyrosphere_spheres_pack_3"},
        { ProductIdsInternal.WildcardsPack1, "gyrosphere_wildcards_pack_1"},
        { ProductIdsInternal.WildcardsPack2, "gyrosphere_wildcards_pack_2"},
        { ProductIdsInternal.WildcardsPack3, "gyrosphere_wildcards_pack_3"},
        { ProductIdsInternal.Unlock, "gyrosphere_unlock_all_levels"},
        { ProductIdsInternal.RemoveAds, "gyrosphere_remove_ads"},
        { ProductIdsInternal.UnlockSpecial, "gyrosphere_unlock_all_levels_special"},
        { ProductIdsInternal.UnlockAndRemoveAds, "gyrosphere_unlock_all_levels_remove_ads_2"},
        { ProductIdsInternal.UnlockSpecialDiscount, "gyrosphere_unlock_all_levels_special_discount"}
    };

    /// <summary>
    /// These are static so the static price and currency getters can reach them. Both are null
    /// until OnInitialized runs.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    private IAppleExtensions m_AppleExtensions;

    private List<string> trackedIAPList;

    public IAPManager()
    {
        trackedIAPList = new List<string>();
        // UnityPurchasing.Initialize is asynchronous, so IsInitialized stays false until
        // OnInitialized runs. The store controller is static, so a second IAPManager skips
        // registration. Only the first instance receives store callbacks and raises these events.
        InitializePurchasing();
    }

    /// <summary>
    /// Returns -1 for any member without an entry, such as None.
    /// </summary>
    public int GetQuantityForProductId(ProductIdsInternal pType)
    {
        if (!quantitiesForProducts.ContainsKey(pType))
        {
            return -1;
        }
        return quantitiesForProducts[pType];
    }

    /// <summary>
    /// Returns an empty string when not initialized, when the id is unknown, or when the product is
    /// not available to purchase.
    /// </summary>
    public static string GetLocalizedPrice(ProductIdsInternal pType)
    {
        if (!IsInitialized())
        {
            LogTypeAndMessage(LogType.Warning, "Cannot Get Price. Not initialized.");
            return string.Empty;
        }
       
        Product product = m_StoreController.products.WithID(pType.ToString());
        if (product == null)
        {
            LogTypeAndMessage(LogType.Warning, "Cannot Get Price. No product found for this id (" + pType + ")");
            return string.Empty;
        }
        if (!product.availableToPurchase)
        {
            LogTypeAndMessage(LogType.Warning, "CanPurchase FALSE. Product not available for purchase (" + pType + ")");
            return string.Empty;
        }
        return product.metadata.localizedPriceString;
    }


    //firebase can track decimal or currency types only, use this instead of GetLocalizedPrice if that is a Decimal
    public static Decimal GetLocalizedPriceDecimal(ProductIdsInternal pType)
    {
        if (!IsInitialized())
        {
            LogTypeAndMessage(LogType.Warning, "Cannot Get Price. Not initialized.");
            Debug.LogException(new Exception("IAP Manager: Cannot Get Localized Price. Not initialized."));
            return decimal.Zero;
        }
        
        Product product = m_StoreController.products.WithID(pType.ToString());
        if (product == null)
        {
            LogTypeAndMessage(LogType.Warning, "Cannot Get Price. No product found for this id (" + pType + ")");
            Debug.LogException(new Exception("IAP Manager: Cannot Get Price. No product found for this id (" + pType + ")"));
            return decimal.Zero;
        }
        if (!product.availableToPurchase)
        {
            LogTypeAndMessage(LogType.Warning, "CanPurchase FALSE. Product not available for purchase (" + pType + ")");
            Debug.LogException(new Exception("IAP Manager: CanPurchase FALSE. Product not available for purchase (" + pType + ")"));
            return decimal.Zero;
        }
        return product.metadata.localizedPrice;
    }

    /// <summary>
    /// Returns the ISO currency code, or an empty string on the same failures as GetLocalizedPrice.
    /// </summary>
    public static string GetPriceCurrency(ProductIdsInternal pType)
    {
        if (!IsInitialized())
        {
            LogTypeAndMessage(LogType.Warning, "Cannot Get Currency. Not initialized.");
            return string.Empty;
        }
       
        Product product = m_StoreController.products.WithID(pType.ToString());
        if (product == null)
        {
            LogTypeAndMessage(LogType.Warning, "Cannot Get Currency. No product found for this id (" + pType + ")");
            return string.Empty;
        }
        if (!product.availableToPurchase)
        {
            LogTypeAndMessage(LogType.Warning, "Product not available for purchase (" + pType + ")");
            return string.Empty;
        }
        return product.metadata.isoCurrencyCode;
    }

    private static string productIdInternalToCurrentStoreName(ProductIdsInternal pIdInternal)
	{
		return productIdsGoogle[pIdInternal].ToString();
    }
        
    //Call this on initialize so that you are able to get product data afterwards.
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //Add All the Products you want to be able to purchase here
        builder.AddProduct(ProductIdsInternal.LivesPack1.ToString(), ProductType.Consumable, new IDs{ { productIdsApple[ProductIdsInternal.LivesPack1], AppleAppStore.Name }, { productIdsGoogle[ProductIdsInternal.LivesPack1], GooglePlay.Name }});
        builder.AddProduct(ProductIdsInternal.LivesPack2.ToString(), ProductType.Consumable, new IDs{ { productIdsApple[ProductIdsInternal.LivesPack2], AppleAppStore.Name }, { productIdsGoogle[ProductIdsInternal.LivesPack2], GooglePlay.Name }});
        builder.AddProduct(ProductIdsInternal.LivesPack3.ToString(), ProductType.Consumable, new IDs{ { productIdsApple[ProductIdsInternal.LivesPack3], AppleAppStore.Name }, { productIdsGoogle[ProductIdsInternal.LivesPack3], GooglePlay.Name }});
        builder.AddProduct(ProductIdsInternal.WildcardsPack1.ToString(), ProductType.Consumable, new IDs{ { productIdsApple[ProductIdsInternal.WildcardsPack1], AppleAppStore.Name }, { productIdsGoogle[ProductIdsInternal.WildcardsPack1], GooglePlay.Name }});
        builder.AddProduct(ProductIdsInternal.WildcardsPack2.ToString(), ProductType.Consumable, new IDs{ { productIdsApple[ProductIdsInternal.WildcardsPack2], AppleAppStore.Name }, { productIdsGoogle[ProductIdsInternal.WildcardsPack2], GooglePlay.Name }});
        builder.AddProduct(ProductIdsInternal.WildcardsPack3.ToString(), ProductType.Consumable, new IDs{ { productIdsApple[ProductIdsInternal.WildcardsPack3], AppleAppStore.Name }, { productIdsGoogle[ProductIdsInternal.WildcardsPack3], GooglePlay.Name }});
        // Non-consumables are the entitlements the store keeps and can restore. The packs above
        // are consumable and can be bought repeatedly.
        builder.AddProduct(ProductIdsInternal.RemoveAds.ToString(), ProductType.NonConsumable, new IDs{ { productIdsApple[ProductIdsInternal.RemoveAds], AppleAppStore.Name }, { productIdsGoogle[ProductIdsInternal.RemoveAds], GooglePlay.Name }});
        builder.AddProduct(ProductIdsInternal.Unlock.ToString(), ProductType.NonConsumable, new IDs{ { productIdsApple[ProductIdsInternal.Unlock], AppleAppStore.Name }, { productIdsGoogle[ProductIdsInternal.Unlock], GooglePlay.Name }});
        builder.AddProduct(ProductIdsInternal.UnlockSpecial.ToString(), ProductType.NonConsumable, new IDs{ { productIdsApple[ProductIdsInternal.UnlockSpecial], AppleAppStore.Name }, { productIdsGoogle[ProductIdsInternal.UnlockSpecial], GooglePlay.Name }});
        builder.AddProduct(ProductIdsInternal.UnlockAndRemoveAds.ToString(), ProductType.NonConsumable, new IDs{ { productIdsApple[ProductIdsInternal.UnlockAndRemoveAds], AppleAppStore.Name }, { productIdsGoogle[ProductIdsInternal.UnlockAndRemoveAds], GooglePlay.Name }});
        builder.AddProduct(ProductIdsInternal.UnlockSpecialDiscount.ToString(), ProductType.NonConsumable, new IDs{ { productIdsApple[ProductIdsInternal.UnlockSpecialDiscount], AppleAppStore.Name }, { productIdsGoogle[ProductIdsInternal.UnlockSpecialDiscount], GooglePlay.Name } });

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Both references are assigned together in OnInitialized, so a failed initialization leaves
    /// this false.
    /// </summary>
    private static bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Applies the same checks as Purchase, so a true result means Purchase will reach
    /// InitiatePurchase.
    /// </summary>
    public bool CanPurchase(ProductIdsInternal productId)
    {
        if (!IsInitialized())
        {
            LogTypeAndMessage(LogType.Warning, "CanPurchase FALSE. Not initialized.");
            return false;
        }
       
        Product product = m_StoreController.products.WithID(productId.ToString());
        if (product == null)
        {
            LogTypeAndMessage(LogType.Warning, "CanPurchase FALSE. No product found for this id (" + productId + ")");
            return false;
        }            
        if (!product.availableToPurchase)
        {
            LogTypeAndMessage(LogType.Warning, "CanPurchase FALSE. Product not available for purchase (" + productId + ")");
            return false;
        }
        return true;
    }

    public void Purchase(ProductIdsInternal productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId.ToString());
            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                LogTypeAndMessage(LogType.Warning, string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // The purchase is tracked before InitiatePurchase, so whenever the store callback
                // arrives the entry is already present.
                startTrackingIAP(productId.ToString());
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                // A missing product and an unavailable product both end here and raise
                // PurchaseFailedEvent without starting a store call.
                LogTypeAndMessage(LogType.Warning, "Purchase: FAIL. Not purchasing product, either is not found or is not available for purchase");
                if (PurchaseFailedEvent != null)
                {
                    PurchaseFailedEvent();
                }
            }
        }
        else
        {
            LogTypeAndMessage(LogType.Warning, "Purchase FAIL. Not initialized.");

            if (PurchaseFailedEvent != null)
            {
                PurchaseFailedEvent();
            }
        }
    }

	// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
	// Apple currently requires explicit purchase restoration for IAP.
	public void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			// ... report the situation and stop restoring.
			LogTypeAndMessage(LogType.Warning, "RestorePurchases FAIL. Not initialized.");

			if (RestorePurchaseFinishedEvent != null)
			{
				RestorePurchaseFinishedEvent(true);
			}
			return;
		}

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
			LogTypeAndMessage(LogType.Warning, "RestorePurchases started ...");

			// Fetch the Apple store-specific subsystem.

			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
			m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) => 
            {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				LogTypeAndMessage(LogType.Warning, "RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

				if (RestorePurchaseFinishedEvent != null)
				{
					// This reports only whether the restore request finished. Each restored item
					// arrives separately through ProcessPurchase with isNewPurchase false.
					RestorePurchaseFinishedEvent(result);
				}
			});
		}
		// Otherwise ...
		else
		{
			// We are not running on an Apple device. No work is necessary to restore purchases.
			LogTypeAndMessage(LogType.Warning, "RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);

			if (RestorePurchaseFinishedEvent != null)
			{
				RestorePurchaseFinishedEvent(true);
			}
		}
	}

    void startTrackingIAP(string productID)
    {
        trackedIAPList.Add(productID);
    }

    bool stopTrackingIAP(string productID)
    {
        if (trackedIAPList.Contains(productID))
        {
            // List.Remove drops a single entry. If Purchase is called twice for one product, each
            // later ProcessPurchase or OnPurchaseFailed clears one of those entries.
            trackedIAPList.Remove(productID);
            return true;
        }
        return false;
    }

    //
    // --- IStoreListener
    //
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        LogTypeAndMessage(LogType.Warning, "OnInitialized: PASS");

        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // On iOS keep the Apple store-specific subsystem for receipt lookups.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Cached only on iPhonePlayer. ProcessPurchase checks the same platform before using
            // it.
            m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. 
        LogTypeAndMessage(LogType.Warning, "OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Unlock the appropriate content here.
        //For some reason cant switch over these Strings. They are returned from IAP tool as strings.
        ProductIdsInternal internalProductId = ProductIdsInternal.None;
		try
		{
			// Definition ids are the enum member names, because every product is registered under
			// ProductIdsInternal.X.ToString(). Enum.Parse is case-sensitive and throws on an
			// unknown name, which leaves internalProductId at None.
			internalProductId = (ProductIdsInternal)Enum.Parse(typeof(ProductIdsInternal), args.purchasedProduct.definition.id);
		}
		catch (Exception e)
		{
            LogTypeAndMessage(LogType.Warning, string.Format("ProcessPurchase: Exception. Product: '{0}'", e.Message));
            internalProductId = ProductIdsInternal.None;
		}

		if (internalProductId != ProductIdsInternal.None)
        {
            LogTypeAndMessage(LogType.Warning, string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // isNewPurchase is true only when Purchase started this product in the current
            // session. Restored purchases, and transactions delivered at launch from an earlier
            // session, report false.
            bool wasTrackedPurchase = stopTrackingIAP(internalProductId.ToString());

            if (PurchaseSuccessEvent != null)
            {
                PurchaseSuccessEvent(internalProductId, wasTrackedPurchase);
            }

            // When not running on iOS, m_AppleExtensions will be null.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // This is guarded by the same platform test that set m_AppleExtensions, so it
                // never runs when the field is null.
                m_AppleExtensions.GetTransactionReceiptForProduct(args.purchasedProduct);
            }
        }
        else
        {
			// Product ids come from the builder, so this is reached only for an id that does not
			// name an enum member.
			LogTypeAndMessage(LogType.Warning, string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));

            //Likely unlikely, if we are purchasing a product we didn't make, and got it sucessfully but then we didn't see it we could have an error.
            if (PurchaseFailedEvent != null)
            {
                // Although the store reported success, listeners see a failure here and no content
                // is granted.
                PurchaseFailedEvent();
            }
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user.
        LogTypeAndMessage(LogType.Warning, string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        //unity purchasing has a store ID, which is what i was seeing, but really i formed them in the app store so the actual ID want to see is the one found in product.definition.ID


        ProductIdsInternal internalProductId = ProductIdsInternal.None;
        try
        {
            // The same parse as in ProcessPurchase, applied to the registered definition id rather
            // than storeSpecificId.
            internalProductId = (ProductIdsInternal)Enum.Parse(typeof(ProductIdsInternal), product.definition.id);
        }
        catch (Exception e)
        {
            LogTypeAndMessage(LogType.Warning, string.Format("ProcessPurchase: Exception. Product: '{0}'", e.Message));
            internalProductId = ProductIdsInternal.None;
        }

        // When the id failed to parse, this looks up "None". Purchase never adds "None", so the
        // call changes nothing.
        stopTrackingIAP(internalProductId.ToString());

        if (PurchaseFailedEvent != null)
        {
            PurchaseFailedEvent();
        }
    }

    private static void LogTypeAndMessage(LogType logType, string message)
    {
    }
}
