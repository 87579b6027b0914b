/*
 * Drives SDK purchases and product queries from scene buttons. PurchaseProduct and
 * RestoreTransactions both register the same PurchaseCallback before starting, so purchase results
 * and restored purchases end up in the same handler. RequestProductsInfo registers
 * ProductsInfoCallback and then asks for product info, which arrives as an array and is shown in a
 * popup. The remaining methods query product 0 directly and show the result.
 */
using System.Collections.Generic;
using UnityEngine;
using TalriNixSDK.API;
using System.Text;

public class Purchases : MonoBehaviour {

    public void PurchaseCallback(int product, TalriNixSDK.API.Purchases.PurchaseStates state, Dictionary<string, string> additionalParams)
    {
        // Any state other than success is ignored, so failed or cancelled purchases produce no
        // popup or log.
        if(state != TalriNixSDK.API.Purchases.PurchaseStates.PURCHASE_SUCCESS)
        {
            return;
        }

        TalriNixSDK.API.GUI.ShowPopUp("PurchaseCallback priduct = " + product + " state = " + state);
        // Extra parameters are optional; when they are null, only the popup is shown.
        if (additionalParams != null)
        {
            foreach(KeyValuePair<string, string> kvp in additionalParams)
            {
                Debug.Log("additionalParams key = " + kvp.Key + " value = " + kvp.Value);
            }
        }
    }

    public void PurchaseProduct()
    {
        TalriNixSDK.API.Purchases.RegisterPurchaseCallback(PurchaseCallback);

        Dictionary<string, string> tags = new Dictionary<string, string>();
        // Sends a single tag along with the purchase of product 0.
        tags.Add("TAG", "TestValue");

        TalriNixSDK.API.Purchases.PurchaseProduct(0, tags);
    }

    public void RestoreTransactions()
    {
        TalriNixSDK.API.Purchases.RegisterPurchaseCallback(PurchaseCallback);
        TalriNixSDK.API.Purchases.RestoreTransactions(true);
    }

    public void ProductsInfoCallback(Products.Product[] products)
    {
        // A null product array means nothing is shown; an empty array shows only the "Product
        // names: " prefix.
        if (products == null)
        {
            return;
        }

        StringBuilder strBuilder = new StringBuilder();
        foreach(Products.Product product in products)
        {
            strBuilder.Append("id = " + product.Id + " price = " + product.Name + ". ");
            Debug.Log("ProductsInfoCallback: id = " + product.Id + " price = " + product.Name);
        }
        TalriNixSDK.API.GUI.ShowPopUp("Product names: " + strBuilder);
    }

    public void RequestProductsInfo()
    {
        Products.RegisterProductInfoCallBack(ProductsInfoCallback);
        Products.RequestProductsInfo();
    }

    public void IsProductSupported()
    {
        bool result = Products.IsProductSupported(0);
        TalriNixSDK.API.GUI.ShowPopUp("IsProductSupported return " + result);
    }

    public void GetProductByName()
    {
        // Looks up product 0 by ID and then by that product's name, so the name lookup is checked
        // against a name the SDK itself returned.
        Products.Product productInfo = Products.GetProductByID(0);
        productInfo = Products.GetProductByName(productInfo.Name);
        TalriNixSDK.API.GUI.ShowPopUp("Name of product is " + productInfo.Name);
    }

    public void GetProductById()
    {
        Products.Product productInfo = Products.GetProductByID(0);
        TalriNixSDK.API.GUI.ShowPopUp("Name of product is " + productInfo.Name);
    }

    public void GetCountOfProduct()
    {
        // Asks the SDK for the count of product 0.
        int res = Products.GetProductsCount(0);
        TalriNixSDK.API.GUI.ShowPopUp("Number is " + res);
    }


}
