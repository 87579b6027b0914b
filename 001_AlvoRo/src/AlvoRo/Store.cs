/*
 * Loads shop products from the "store" config table and, while parsing, tracks the highest
 * per-unit USD price for Case and Dna products. Clear creates the product list and must come
 * before ParseLine, which builds each row through CreateProductInfo. The two price maxima are
 * static, so they outlive Clear and keep the largest value seen across every parse. Lookup by
 * in-app key returns the first match, or a newly constructed ProductDescription when there is
 * none.
 */
using System;
using System.Collections.Generic;
using AlvoRo;
using UnityEngine;

namespace AlvoRo
{
    public class Store : Singleton<Store>, IConfigParser
    {
        /// <summary>
        /// -1 marks that no Case row has been parsed yet, so the first Case row replaces it
        /// whatever its price.
        /// </summary>
        public static float maximalChestPrice = -1f;
        public static float maximalDnaPrice = -1f;

        public Store()
        {
            InitTableKey("store");
            Debug.Log("<color=cyan>STORE</color>");
        }

        public string TableKey { get; set; }

        private List<ProductDescription> products;

        public void Clear()
        {
            products = new List<ProductDescription>();
        }

        public static ProductDescription CreateProductInfo(int id, string key, string inapp, ProductTypes productType,
            int productCount, ProductTypes priceType, int priceCount, int USD)
        {
            ProductDescription info = new ProductDescription();
            info.id = id;
            info.key = key;
            info.inapp = inapp;
            info.productType = productType;
            info.productCount = productCount;
            info.priceType = priceType;
            info.priceCount = priceCount;
            info.USD = USD;
            return info;
        }


        public List<ProductDescription> GetProducts()
        {
            // This only logs; the null or empty list is still returned to the caller.
            if ((products == null) || (products.Count == 0))
            {
                Debug.LogError("NO PRODUCTS LOADED FROM CONFIG");
            }
            return products;
        }

        public void InitTableKey(string key)
        {
            TableKey = key;
        }

        public void ParseLine(string[] parsed, string currentHeader)
        {
            // Columns are 0 id, 1 key, 2 in-app key, 4 product type, 5 count, 6 and 7 price type
            // and count, and 8 USD; column 3 is not read.
            int id = Convert.ToInt32(parsed[0]);
            String key = parsed[1];
            String inapp = String.Empty;
            inapp = parsed[2];
            // True when the in-app key contains the "talrinix" substring; in that case the price
            // columns are not read and stay None and 0.
            bool noinpp = isPresented(inapp);

            var productType = (ProductTypes) Enum.Parse(typeof(ProductTypes), parsed[4]);
            var productCount = Convert.ToInt32(parsed[5]);

            ProductTypes priceType = ProductTypes.None;
            int priceCount = 0;

            if (!noinpp)
            {
                priceType = (ProductTypes) Enum.Parse(typeof(ProductTypes), parsed[6]);
                priceCount = Convert.ToInt32(parsed[7]);
            }
            var USD = Convert.ToInt32(parsed[8]);


            ProductDescription info = CreateProductInfo(
                id,
                key,
                inapp,
                productType,
                productCount,
                priceType,
                priceCount,
                USD);
            products.Add(info);
            // This is float division, so USD 10 for 5 units gives 2.0, and a count of 0 gives
            // infinity (NaN when USD is also 0) instead of throwing.
            var unitPrice = (float) USD / (float) productCount;
            if (productType == ProductTypes.Case)
            {
                if (maximalChestPrice == -1f || maximalChestPrice < unitPrice)
                {
                    maximalChestPrice = unitPrice;
                }
            }
            if (productType == ProductTypes.Dna)
            {
                if (maximalDnaPrice == -1f || maximalDnaPrice < unitPrice)
                {
                    maximalDnaPrice = unitPrice;
                }
            }
        }

        public static bool isPresented(string data)
        {
            if (data == string.Empty || data == string.Empty || data == "n/a")
                return false;
            if (!(data.Contains("talrinix")))
                return false;
            return true;
        }

        public ProductDescription GetProductDescriptionByInapp(string inapp)
        {
            foreach (var product in products)
            {
                if (inapp == product.inapp)
                {
                    return product;
                }
            }
            return new ProductDescription();
        }
    }
}
