/*
 * Wraps the platform purchase API for five products. The constructor registers the purchase and
 * product-info callbacks, then requests product info. ProductsInfoCallback later fills products by
 * name; until then, PurchaseProduct only logs an error and GetProductCost returns an empty string.
 * PurchaseCallback maps the numeric product id back to its name and reports the outcome through
 * OnProductPurchased.
 */
using System;
using System.Collections.Generic;
using TalriNixSDK.API;
using UnityEngine;
using AlvoRo.BusinessLogic;

namespace AlvoRo.Client
{
    public class ShopHandler: Singleton<ShopHandler>
    {
        public const string ProductCases1  = "com.talrinix.alvoro.1cases";
        public const string ProductCases3  = "com.talrinix.alvoro.3cases";
        public const string ProductCases5  = "com.talrinix.alvoro.5cases";
        public const string ProductCases10 = "com.talrinix.alvoro.10cases";
        public const string ProductEnergy  = "com.talrinix.alvoro.energy";
            
        /// <summary>
        /// Keyed by product name, which the constants above are compared against; filled only by
        /// ProductsInfoCallback.
        /// </summary>
        private Dictionary<string, Products.Product> products;
        
        public event Action<string, bool> OnProductPurchased = (a, b) => {};
        
        public ShopHandler()
        {
            products = new Dictionary<string, Products.Product>();
            Purchases.RegisterPurchaseCallback(PurchaseCallback);
            Products.RegisterProductInfoCallBack(ProductsInfoCallback);
            Products.RequestProductsInfo();
        }
        
        public void Init()
        {
        }
        
        public void PurchaseProduct(string productName)
        {
            if (!products.ContainsKey(productName))
            {
                Debug.LogErrorFormat("ShopHandler: product with id '{0}' not exist.", productName);
                return;
            }
            
            if (!Purchases.PurchaseProduct(products[productName].Id, null))
            {
                Debug.LogErrorFormat("ShopHandler: unknown error occuried on purchase product '{0}'", productName);
            }
        }
        
        public void PurchaseCallback(int product, Purchases.PurchaseStates state, Dictionary<string, string> additionalParams)
        {
            // Any state other than the enum default (PURCHASE_SUCCESS) is an error.
            bool result = state != default(Purchases.PurchaseStates);
            
            string itemName = String.Empty;
            // Reverse lookup by numeric Id; itemName stays empty if no stored product matches.
            foreach (var pair in products)
            {
                if (pair.Value.Id == product)
                {
                    itemName = pair.Key;
                    break;
                }
            }
            
            // Only the energy product has a side effect here; other items are left to
            // OnProductPurchased listeners.
            if (itemName == ProductEnergy && !result)
            {
                EnergyManager.Instance.Disable();
            }
            
            // An unknown product is reported as failed, so listeners always receive a callback.
            OnProductPurchased(itemName, string.IsNullOrEmpty(itemName) || result);
        }

        public void ProductsInfoCallback(Products.Product[] productsInfo)
        {
            if (products == null)
                return;
            
            foreach (var product in productsInfo)
            {
                // Add rejects a name that is already present, so each product name is expected
                // only once.
                products.Add(product.Name, product);
            }
        }
        
        public string GetProductCost(string productName)
        {
            return products.ContainsKey(productName) ? products[productName].FullPrice : String.Empty;
        }
    }
}
