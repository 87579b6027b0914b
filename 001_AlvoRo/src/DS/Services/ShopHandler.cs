/*
 * Wraps the native SDK's in-app purchase profile for four case-pack products, on Android only.
 * Construction either loads product info at once or waits for the SDK init callback. Loading maps
 * each store SKU to a native product index, registers static purchase and product-info callbacks,
 * and requests prices for the indices that are not negative. Purchases go through the SKU-to-index
 * map. The static callbacks route results back through the singleton Instance: price replies fill
 * the price map, and purchase replies map the index back to a SKU and raise OnProductPurchased.
 */
using TalriNix.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AOT;

namespace DS.Services
{
    //It is a singletone realisation of sdk commerce for DS project

    public class ShopHandler : Singleton<ShopHandler>
    {
        #region Products IDs consts
        public const string ProductCases1 = "com.example.alvoro.1cases";
        public const string ProductCases3 = "com.example.alvoro.3cases";
        public const string ProductCases5 = "com.example.alvoro.5cases";
        public const string ProductCases10 = "com.example.alvoro.10cases";
        #endregion
        /// <summary>
        /// Arguments are the SKU, which is empty when no SKU matched the index, and true when the
        /// purchase failed; the empty default handler means raising it needs no null check.
        /// </summary>
        public event Action<string, bool> OnProductPurchased = (a, b) => { };
        
        /// <summary>
        /// Maps SKU to native product index; it is filled only on Android after SDK init, so
        /// elsewhere every lookup misses.
        /// </summary>
        private Dictionary<string, int> productIds;

        /// <summary>
        /// Keyed by whatever ids the product-info callback reports; values are the price strings as
        /// received.
        /// </summary>
        private Dictionary<string, string> productPrices;

        public ShopHandler()
        {
            productIds = new Dictionary<string, int>();
            productPrices = new Dictionary<string, string>();
            // On other platforms both maps stay empty, so PurchaseProduct does nothing and
            // GetProductCost returns an empty string.
            if (Application.platform != RuntimePlatform.Android)
                return;
            if (Core.Initialized())
                LoadProductsCostInfo();
            else
                Core.RegisterInitCallback(SdkInitializated);
        }
        
        public void Init()
        {

        }
     
        #region Public Methods

        public void PurchaseProduct(string productID)
        {
            // Unknown SKUs, which means every SKU before loading, are ignored without raising
            // OnProductPurchased.
            if (productIds.ContainsKey(productID))
            {
                ProfileManager.purchaseProduct(productIds[productID], null);
            }
        }

        public string GetProductCost(string productID)
        {
            if (productPrices.ContainsKey(productID))
                return productPrices[productID];
            // An empty string means no price has been received for this id.
            return string.Empty;
        }
        #endregion

        #region Callbacks
        
        public void SdkInitializated(bool initResult)
        {
            if (initResult)
                LoadProductsCostInfo();
        }

        #region Information Loading

        private void LoadProductsCostInfo()
        {
            if (Application.platform != RuntimePlatform.Android)
                return;
            ProfileManager.createProfile();

            ProfileManager.registerPurchaseCallback(BuyChallBack);
            ProfileManager.registerProductInfoCallBack(ProductsInfoLoadedCallBack);

            productIds.Add(ProductCases1, Natives.profileGetProductIndexBySKU(ProductCases1));
            productIds.Add(ProductCases3, Natives.profileGetProductIndexBySKU(ProductCases3));
            productIds.Add(ProductCases5, Natives.profileGetProductIndexBySKU(ProductCases5));
            productIds.Add(ProductCases10, Natives.profileGetProductIndexBySKU(ProductCases10));

            var ids = new List<int>();
            foreach (var pair in productIds)
            {
                // Negative indices are left out of the price request, but their SKUs stay in
                // productIds, so PurchaseProduct still passes them to purchaseProduct.
                if (pair.Value >= 0)
                {
                    ids.Add(pair.Value);
                }
            }

            if (ids.Count > 0)
            {
                ProfileManager.requestProductsInfo(ids.ToArray());
            }
        }

        #endregion

        #region Purchase Callbacks

        [MonoPInvokeCallback(typeof(ProfileManager.PurchaseStateDelegate))]
        public static void BuyChallBack(int product, ProfileManager.PurchaseStates state, Dictionary<string, string> AdditionalParams)
        {
            // Any state other than PS_purchased is reported as an error.
            Instance.ProductPurchased(product, state != ProfileManager.PurchaseStates.PS_purchased);
        }

        private void ProductPurchased(int id, bool errors)
        {
            string productID = string.Empty;

            foreach (KeyValuePair<string, int> pair in productIds)
            {
                if (pair.Value == id)
                {
                    productID = pair.Key;
                    break;
                }
            }

            // For example, if ProductCases5 was stored with index 2, a purchased reply for 2 gives
            // (ProductCases5, false), while an index with no match gives (empty, true).
            OnProductPurchased(productID, (string.IsNullOrEmpty(productID) || errors));
        }

        [MonoPInvokeCallback(typeof(ProfileManager.RegisterProductsInfoLoadedDelegate))]
        public static void ProductsInfoLoadedCallBack(Dictionary<string, string> dict)
        {
            foreach (KeyValuePair<string, string> productCostPair in dict)
            {
                Instance.AddProductInfo(productCostPair.Key, productCostPair.Value);
            }
        }

        private void AddProductInfo(string id, string price)
        {
            if (productPrices.ContainsKey(id))
                productPrices[id] = price;
            else
                productPrices.Add(id, price);
        }
        #endregion
        #endregion


    }
}
