using System.Collections.Generic;
using TalriNix.SDK;

namespace TalriNixSDK.API
{
	/// <summary>
	/// The store's products through ProfileManager: the id is the product's number in the store listing,
	/// the name its SKU. The last answer is kept for the look-ups.
	/// </summary>
	public static class Products
	{
		public struct Product
		{
			public int Id;
			public string Name;
			public string FullPrice;
		}

		public delegate void ProductInfoCallBack(Product[] products);

		private static ProductInfoCallBack productInfoCallBack;
		private static Product[] products = new Product[0];

		public static void RegisterProductInfoCallBack(ProductInfoCallBack callback)
		{
			productInfoCallBack = callback;
			ProfileManager.registerProductInfoCallBack(OnProductsInfo);
		}

		/// <summary>
		/// Asks for every product of the store listing.
		/// </summary>
		public static void RequestProductsInfo()
		{
			List<int> ids = new List<int>();
			for (int id = 0; ProfileManager.isProductSupported(id); id++)
			{
				ids.Add(id);
			}
			ProfileManager.requestProductsInfo(ids.ToArray());
		}

		public static bool IsProductSupported(int id)
		{
			return ProfileManager.isProductSupported(id);
		}

		public static int GetProductsCount(int id)
		{
			return ProfileManager.getProductsCount(id);
		}

		public static Product GetProductByID(int id)
		{
			foreach (Product product in products)
			{
				if (product.Id == id)
					return product;
			}
			return default(Product);
		}

		public static Product GetProductByName(string name)
		{
			foreach (Product product in products)
			{
				if (product.Name == name)
					return product;
			}
			return default(Product);
		}

		/// <summary>
		/// ProfileManager passes null when no product was found; the callback then gets an empty array.
		/// </summary>
		private static void OnProductsInfo(Dictionary<string, string> info)
		{
			List<Product> list = new List<Product>();
			if (info != null)
			{
				foreach (KeyValuePair<string, string> pair in info)
				{
					Product product;
					product.Id = Natives.profileGetProductIndexBySKU(pair.Key);
					product.Name = pair.Key;
					product.FullPrice = pair.Value;
					list.Add(product);
				}
			}
			products = list.ToArray();
			if (productInfoCallBack != null) productInfoCallBack(products);
		}
	}
}
