/*
 * Connects the game to Android in-app billing through the SA Android plugin and applies what is
 * bought. SetupPurchaseCallbacks first registers products in the plugin settings (the energy
 * product, presented store products and every offer), then connects. On success,
 * OnBillingConnected caches server prices in the static serverInApps and calls Init, which runs
 * RestorePurchases. A purchase goes from PurchaseProduct to OnProductPurchaseResult to
 * OnProcessingPurchasedProduct. The energy product is kept owned and re-read from the inventory,
 * while every other product is granted through processProduct and then consumed so it can be
 * bought again. Price lookups and purchases read AN_Billing.Inventory, which the connection fills,
 * so SetupPurchaseCallbacks has to run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SA.Foundation.Templates;
using SA.Foundation.Patterns;
using SA.Android;
using SA.Android.Manifest;
using SA.Android.Vending.Billing;
using AlvoRo.Analytics;

namespace AlvoRo
{
  public class ShopHandler : Singleton<ShopHandler>
  {
        /// <summary>
        /// A cached server-side price for one product, filled from the billing inventory on
        /// connect.
        /// </summary>
        private class ProductInfo
        {
            public int Id { get; set; }

            public string Name { get; set; }
            public double Price { get; set; }

            public string Currency { get; set; }
            public string FullPrice { get; set; }
        }

        /// <summary>
        /// The energy product is never passed to Consume in the purchase flow, so ownership
        /// persists and grants endless energy and no ads whenever it appears in the inventory.
        /// </summary>
        public const string ProductEnergy = "com.talrinix.alvoro.energy";

        List<ProductDescription> configProducts = null;
        bool inited = false;

        /// <summary>
        /// These are static so the static billing callbacks can fill them. The constructor resets
        /// the list, so pricesAquired stays false until a connection delivers products.
        /// </summary>
        static List<ProductInfo> serverInApps;
        static bool productsReceived = false;

        /// <summary>
        /// Optional hooks raised from the purchase handlers. Null means none is called.
        /// </summary>
        public Action extraCallbackOnCancel;
        public Action extraCallbackOnPurchase;
        public Action extraCallbackOnConsume;

        public ShopHandler() {
      serverInApps = new List<ProductInfo>();
      Debug.Log("!!!  ShopHandler() -------------------");
    }

    /// <summary>
    /// Rebuilds the plugin's product list on each call. The list is replaced by a new one that
    /// holds the energy product first. Store products follow, but only those for which
    /// Store.isPresented returns true, and then every offer. Titles come from the store key or the
    /// offer's mercenary type, and prices are left empty.
    /// </summary>
    void AddProducts()
    {
      // 1. Pick your ScriptableSingleton.
      var settings = SA_ScriptableSingleton<AN_Settings>.Instance;

      // 2. Clear all InAppProducts
      settings.InAppProducts.Clear();

      configProducts = Singleton<Store>.Instance.GetProducts();

      // Create an AN_InAppProduct, set all the properties.
      AN_Product product = new AN_Product(ProductEnergy, AN_ProductType.Item);
      product.Title = "Energy";
      settings.InAppProducts = new List<AN_Product>();
      settings.InAppProducts.Add(product);
      // 3. Add inapp products from json file
      foreach (var d in configProducts)
      {
        if (Store.isPresented(d.inapp))
        {
          AN_Product inappProduct = new AN_Product(d.inapp, AN_ProductType.Item);
          inappProduct.Price = string.Empty;
          inappProduct.Title = d.key;
          settings.InAppProducts.Add(inappProduct);
        }
      }

      // 4. Add inapp offers
      foreach (var o in Singleton<Offers>.Instance.offerInfos)
      {

        AN_Product inappProduct = new AN_Product(o.inapp, AN_ProductType.Item);
        inappProduct.Price = string.Empty;
        inappProduct.Title = o.mercType.ToString();
        settings.InAppProducts.Add(inappProduct);
      }
    }

        public void SetupPurchaseCallbacks()
        {
            Debug.Log("(SetupPurchaseCallbacks)");
            // Products are registered before Connect so that the connection queries them.
            AddProducts();
            
            // 6. Connect billing
            AN_Billing.Connect((AN_BillingConnectionResult result) => {
                // 7. Confirm that connection was successful.
                Debug.Log("Connect result.IsSucceeded: " + result.IsSucceeded);
                // Owning the energy product sets the endless-energy and no-ads flags as soon as
                // the connection succeeds.
                if (result.IsSucceeded){
                  Debug.Log("AN_Billing.Inventory.Purchases.Count: " + AN_Billing.Inventory.Purchases.Count);
                  Debug.Log("AN_Billing.Inventory.Products.Count: " + AN_Billing.Inventory.Products.Count);

                  foreach(AN_Purchase p in AN_Billing.Inventory.Purchases)
                  {
                    if(p.ProductId == ShopHandler.ProductEnergy)
                    {
                      DSPopup.CreateSystem("Already bought", ShopHandler.ProductEnergy, true);
                      PlayerProfile.EndlessEnergy = true;
                      PlayerProfile.AdsLocked = true;
                    }
                  }

                  foreach (AN_Product product in AN_Billing.Inventory.Products) {

                    Debug.Log("product.ProductId" + product.ProductId);
                    Debug.Log("product.Price" + product.Price);
                    Debug.Log("----------------------------------------------------");
                  }
                  // 8. Process result
                  OnBillingConnected(result);

                } else {
                    Debug.Log("Billing service connection failed: " + result.Error.FullMessage);
                }
            });

            // This is set right after the connection is started, not when it succeeds, so it does
            // not mean billing is ready.
            inited = true;
        }

        //------------------------------------------
        // Private Methods
        //------------------------------------------

        static void OnBillingConnected(AN_BillingConnectionResult result) {
            Debug.Log("OnBillingConnected result.IsSuccess " + result.IsSucceeded);

            // A fresh list on every connect keeps a reconnect from adding duplicates.
            // productsReceived becomes true even with an empty inventory, but pricesAquired also
            // needs at least one entry.
            serverInApps = new List<ProductInfo>();
            productsReceived = true;

            foreach (AN_Product product in AN_Billing.Inventory.Products)
            {
                var newProd = new ProductInfo();
                newProd.Name = product.ProductId;
                newProd.Currency = product.PriceCurrencyCode;
                // Micros are millionths of the currency unit, so 990000 becomes 0.99.
                newProd.Price = product.PriceAmountMicros / 1000000.0f;
                newProd.FullPrice = product.Price;

                serverInApps.Add(newProd);
            }

            Singleton<ShopHandler>.Instance.Init();
        }

        public void Init() {
            Debug.Log("!!!  ShopHandler Init   --  получены ли цены? : " + Singleton<ShopHandler>.Instance.pricesAquired);

            RestorePurchases();
    }

    public static void RestorePurchases() {
      // Nothing is restored while InternetChecker reports offline.
      if(InternetChecker.InternetIsON)
      {
        bool endless = AN_Billing.Inventory.IsProdcutPurchased(ShopHandler.ProductEnergy);
        if (endless) {
            PlayerProfile.EndlessEnergy = true;
            PlayerProfile.AdsLocked = true;
        }

        // Any purchase other than energy still in the inventory was never consumed. ConsumeProduct
        // grants its goods and then consumes it.
        foreach (AN_Purchase p in AN_Billing.Inventory.Purchases)
        {
          if(p.ProductId != ProductEnergy)
          {
            string msg = ("ВНИМАНИЕ! Товар " + p.ProductId + " был приобретен, но не был consumed!! Завершаем покупку.");
            DSPopup.CreateSystem("Attenton", msg, true);
            ShopHandler.ConsumeProduct(p);
          }
        }
      }
    }

    public bool pricesAquired {
        get {
            return productsReceived && serverInApps.Count > 0;
        }
    }

    /// <summary>
    /// Returns the store's formatted price string. It returns empty when the plugin marks the
    /// product invalid, when no prices are cached, or when the id is not in the cache, so callers
    /// should treat empty as "no price".
    /// </summary>
    public string GetProductCost(string productName)
    {
      foreach (AN_Product p in AN_Billing.Inventory.Products) {
        if(p.ProductId == productName) {
          if (!p.IsValid)
            return string.Empty;
        }
      }
      
      if (serverInApps == null || serverInApps.Count == 0)
      {
        return string.Empty;
      }
      var product = serverInApps.Find(p => p.Name == productName);
      if (product == null)
        return string.Empty;
      return product.FullPrice;
    }

    public void PurchaseEndlessEnergy() {
      // Purchase takes the plugin's product object rather than an id, so it is looked up in the
      // connected inventory.
      AN_Product product = AN_Billing.Inventory.Products.Find(p => p.ProductId == ProductEnergy);
      PurchaseProduct(product);
    }

    public void ConsumeEndlessEnergy()
    {
      string msg = ("");
      foreach (AN_Purchase p in AN_Billing.Inventory.Purchases)
      {
        if(p.ProductId == ProductEnergy)
        {
          msg = (p.ProductId + " сейчас будет поглощен. (покупка навсегда пропадет из аккаунта)");
          DSPopup.CreateSystem("Attenton", msg, true);
          ShopHandler.ConsumeProduct(p);
        }
      }
    }

    public void PurchaseInappByDescription(ProductDescription description)
    {
      Debug.Log("!!! ShopHandler::PurchaseProduct() <" + description.inapp + ">");
      // Checking the cached server list first means an id the store never returned is logged and
      // dropped before billing is called.
      var product = serverInApps.Find(p => p.Name == description.inapp);
              
      if (product == null) {
        UnityEngine.Debug.LogErrorFormat("ShopHandler: product with id '{0}' not exist.", description.inapp);
        return;
      }
      
      AN_Product inappProduct = AN_Billing.Inventory.Products.Find(p => p.ProductId == description.inapp);
      PurchaseProduct(inappProduct);

      return;
    }

    public void PurchaseInappByOfferInfo(Offers.OfferInfo info)
    {
      Debug.Log("!!! ShopHandler::PurchaseProduct() <" + info.inapp + ">");
      var product = serverInApps.Find(p => p.Name == info.inapp);
      
      if (product == null) {
        UnityEngine.Debug.LogErrorFormat("ShopHandler: product with id '{0}' not exist.", info.inapp);
        return;
      }
      
      AN_Product inappProduct = AN_Billing.Inventory.Products.Find(p => p.ProductId == product.Name);
      PurchaseProduct(inappProduct);
    }

    /// <summary>
    /// Asynchronous: this returns at once, and the outcome arrives in the callback, which always
    /// ends in OnProductPurchaseResult.
    /// </summary>
    void PurchaseProduct(AN_Product an_prod)
    {
      // Покупка
      AN_Billing.Purchase(an_prod, (AN_BillingPurchaseResult result) => {
          Debug.Log("Purchase result.IsSucceeded: " + result.IsSucceeded);
          if (result.IsSucceeded) {
            
            AN_Purchase purchase = result.Purchase;

            Debug.Log("purchase.OrderId" + purchase.OrderId);
            Debug.Log("purchase.ProductId" + purchase.ProductId);
            Debug.Log("purchase.PackageName" + purchase.PackageName);
            Debug.Log("purchase.PurchaseState" + purchase.PurchaseState);
            Debug.Log("purchase.PurchaseTime" + purchase.PurchaseTime);
            Debug.Log("purchase.Signature" + purchase.Signature);
            Debug.Log("purchase.Token" + purchase.Token);
            Debug.Log("purchase.Type" + purchase.Type);            
            Debug.Log("purchase.DeveloperPayload" + purchase.DeveloperPayload);
            Debug.Log("purchase.AutoRenewing" + purchase.AutoRenewing);
            Debug.Log("purchase.OriginalJson" + purchase.OriginalJson);
            Debug.Log("----------------------------------------------------");

          } else {
              Debug.Log("Purchase failed: " + result.Error.FullMessage);
          }
          OnProductPurchaseResult(result);
      });

      return;
    }

    /// <summary>
    /// On success the goods are granted before validation, whatever the validation result.
    /// Validation and analytics run only for ids for which Store.isPresented returns true.
    /// Analytics is logged only on a GOOD result and never for the energy product, using the cached
    /// price and currency.
    /// </summary>
    static void OnProductPurchaseResult(AN_BillingPurchaseResult result) {
        if (result.IsSucceeded) {
          DSPopup.CreateSystem("Product Purchased", result.Purchase.ProductId + "\n OrderId: " + result.Purchase.OrderId, false);

          OnProcessingPurchasedProduct(result.Purchase);
          var info = Singleton<Offers>.Instance.GetOfferByInapp(result.Purchase.ProductId);
          var description = Singleton<Store>.Instance.GetProductDescriptionByInapp(result.Purchase.ProductId);
          string currency = string.Empty;
          double price = 0;
          // Takes the larger USD value of the offer and the store description, so an offer with 0
          // and a description with 5 gives 5.
          int USD = Math.Max(info.USD, description.USD);

          // validation
          if(Store.isPresented(result.Purchase.ProductId))
          {
            IAPvalidator.Data inAppData = new IAPvalidator.Data();

            var purchase = result.Purchase;
            inAppData.timeUTC = purchase.PurchaseTime.ToString();
            inAppData.productID = purchase.ProductId;
            inAppData.token = purchase.Token;
            inAppData.storeID = IAPvalidator.StoreID.Android_Google;
            inAppData.packageName = Application.identifier;
            inAppData.appID = "YOUR_VALIDATOR_APP_ID";
            inAppData.cb = (IAPvalidator.Result res, string productId) => {
                
              DSPopup.CreateSystem("TALRINIX VALUDATION RESULT", (res.ToString() + "\nToken:" + inAppData.token), true);
                if (res == IAPvalidator.Result.GOOD)
                {
                  // The last cached entry with a matching name wins. With no match, price stays 0
                  // and currency stays empty.
                  foreach (var prod in serverInApps)
                  {
                    if(prod.Name == result.Purchase.ProductId)
                    {
                      currency = prod.Currency;
                      price = prod.Price;
                    }
                  }
                  if(result.Purchase.ProductId != ShopHandler.ProductEnergy)
                    Singleton<AnalyticsWrapper>.Instance.LogPurchase(result.Purchase.ProductId, 1, USD, price, currency, result.Purchase.Token);
                  
                  PlayerProfile.AdsLocked = true;
                } else if (res == IAPvalidator.Result.BAD)
                {
                } else if (res == IAPvalidator.Result.UGLY)
                {
                }
              };

            IAPvalidator.Instance().Validate(inAppData);
          }
          
        } else {
          DSPopup.CreateSystem(result.Error.Code + ": Product Purchase Failed", result.Error.Message, true);
          // Error code 7 is treated as an already-owned item, so the inventory is restored to
          // re-grant energy or finish unconsumed items.
          if (result.Error.Code == 7)
          {
            Debug.Log("ALREADY OWNED, NEED TO UPDATE");
            ShopHandler.RestorePurchases();
            DSPopup.CreateSystem("ALREADY OWNED", "NEED TO UPDATE " + result.Error.Code + " ..................................................... ", true);
          }
          

          // The cancel hook runs for every failed purchase, not only when the user cancels.
          if (Singleton<ShopHandler>.Instance.extraCallbackOnCancel != null)
          {
            Debug.Log("extraCallbackOnCancel");
            Singleton<ShopHandler>.Instance.extraCallbackOnCancel();
          }
        }
    }

    /// <summary>
    /// extraCallbackOnPurchase runs before the goods are granted, so it sees the balances from
    /// before the purchase.
    /// </summary>
    static void OnProcessingPurchasedProduct(AN_Purchase purchase) {
 
        Debug.Log("OnProcessingPurchasedProduct purchase.SKU " + purchase.ProductId);
        
        if (Singleton<ShopHandler>.Instance.extraCallbackOnPurchase != null)
        {
          Singleton<ShopHandler>.Instance.extraCallbackOnPurchase();
        }

        // Energy is not consumed. RestorePurchases reads its ownership from the inventory and sets
        // the flags.
        if(purchase.ProductId == ShopHandler.ProductEnergy)
        {
            RestorePurchases();
        }
        else
        {
            ConsumeProduct(purchase);
        }
    }

    /// <summary>
    /// The id is looked up both among store products and among offers, and each processProduct
    /// overload returns early when the entry's inapp is null. The cloud save and the consume hook
    /// run before Consume is even requested, so the granted goods are saved whether or not
    /// consuming succeeds.
    /// </summary>
    static void ConsumeProduct(AN_Purchase purchase)
    {
      Debug.Log("ConsumeProduct " + purchase.ProductId);
      ProductDescription product =
          Singleton<Store>.Instance.GetProducts().Find(p => p.inapp == purchase.ProductId);
      Singleton<ShopHandler>.Instance.processProduct(product);

      Offers.OfferInfo offer = 
          Singleton<Offers>.Instance.offerInfos.Find(p => p.inapp == purchase.ProductId);
      Singleton<ShopHandler>.Instance.processProduct(offer);

      Singleton<CloudSaver>.Instance.Save();
      if (Singleton<ShopHandler>.Instance.extraCallbackOnConsume != null)
      {
        Singleton<ShopHandler>.Instance.extraCallbackOnConsume();
      }
        // После покупки нужно потратить, чтобы можно было купить еще раз
        AN_Billing.Consume(purchase, (SA_Result result) => {
            Debug.Log("Consume result.IsSucceeded: " + result.IsSucceeded);
            if (result.IsSucceeded) {
            }
            else {
                Debug.LogError("Error consuming");
            }
        });
    }

      /// <summary>
      /// Credits and DNA add to their balances. A case adds the same count to both the premium
      /// gold-box counter and the inventory, and plays the box sound.
      /// </summary>
      private void processProduct(ProductDescription product) {
          if (product.inapp == null)
              return;
        Debug.Log(product.productType + "+" + product.productCount);
          if (product.productType == ProductTypes.Credits)
              Singleton<Credits>.Instance.Value += product.productCount;

          if (product.productType == ProductTypes.Dna)
              Singleton<DNAs>.Instance.Value += product.productCount;


          else if (product.productType == ProductTypes.Case) {
              PlayerProfile.PremuimGoldBoxes += product.productCount;
              Singleton<GlobalInventory>.Instance.GoldBoxes += product.productCount;
              SingletonMonoBehaviour<SoundManager>.Instance.GoldboxOpen();
          }
      }

    /// <summary>
    /// An offer grants credits, experience for its mercenary type, ammo and each weapon with its
    /// count (X is the weapon, Y the count). Weapons are saved once after the loop. The mercenary's
    /// unlock time is then set to DateTime.MinValue, the earliest possible time.
    /// </summary>
    private void processProduct(Offers.OfferInfo info)
    {
      if (info.inapp == null)
        return;
      
      Singleton<Credits>.Instance.Value += info.credits;
      Singleton<Mercenaries>.Instance.increaseExpForMercType(info.mercType, info.exp);
      
      Singleton<GlobalInventory>.Instance.AddAmmo(info.ammoType, info.ammoCount);

      foreach (var weapWithCount in info.weaponsCounts)
        Singleton<GlobalInventory>.Instance.AddWeapon(weapWithCount.X, false, weapWithCount.Y);

      Singleton<GlobalInventory>.Instance.SaveWeapon();

      Singleton<Timers>.Instance.setUnlockTime(info.mercType, DateTime.MinValue);
      Audio.PlaySound("UI/boost", SingletonMonoBehaviour<SoundManager>.Instance.SoundVolume, 0f, 1f);
    }
}
}
