// Stand-in for the Android Native plugin's Google Play billing: products from billing_catalogue.json beside it; purchases answer unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using SA.Foundation.Templates;
using UnityEngine;

namespace SA.Android.Vending.Billing
{
	public class AN_Product
	{
		public string ProductId { get; set; }
		public string Price { get; set; }
	}

	public class AN_Inventory
	{
		public List<AN_Product> Products { get; set; } = new List<AN_Product>();
	}

	public class AN_BillingConnectionResult : SA_Result
	{
		public AN_Inventory Inventory { get; private set; }

		public AN_BillingConnectionResult(AN_Inventory inventory)
		{
			Inventory = inventory;
		}
	}

	public class AN_BillingPurchaseResult : SA_Result
	{
		public AN_Product Product { get; private set; }

		public AN_BillingPurchaseResult(AN_Product product)
		{
			Product = product;
		}

		public AN_BillingPurchaseResult(AN_Product product, SA_Error error) : base(error)
		{
			Product = product;
		}
	}

	public static class AN_Billing
	{
		public static readonly string cataloguePath = Path.Combine(AppContext.BaseDirectory, "Plugins", "SA", "billing_catalogue.json");

		static AN_Inventory inventory;
		static bool testPurchaseAnswer;

		static AN_Inventory Inventory
		{
			get
			{
				if (inventory == null)
					inventory = JsonSerializer.Deserialize<AN_Inventory>(File.ReadAllText(cataloguePath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
				return inventory;
			}
		}

		public static void Connect(Action<AN_BillingConnectionResult> callback)
		{
			callback(new AN_BillingConnectionResult(Inventory));
		}

		/// <summary>
		/// Null when the catalogue lacks the id.
		/// </summary>
		public static AN_Product GetProductById(string productId)
		{
			foreach (AN_Product product in Inventory.Products)
			{
				if (product.ProductId == productId)
					return product;
			}
			return null;
		}

		/// <summary>
		/// No payment is taken, so the purchase fails; only a test's SetTestPurchaseAnswer(true) makes it succeed.
		/// </summary>
		public static void Purchase(AN_Product product, Action<AN_BillingPurchaseResult> callback)
		{
			if (product == null)
			{
				callback(new AN_BillingPurchaseResult(null, new SA_Error(4, "Item unavailable")));
				return;
			}
			if (!testPurchaseAnswer)
			{
				Debug.Log("Billing: purchase of " + product.ProductId + " not paid");
				callback(new AN_BillingPurchaseResult(product, new SA_Error(6, "Purchase not paid: the store stand-in takes no payment")));
				return;
			}
			Debug.Log("Billing: purchase of " + product.ProductId + " succeeded (test answer)");
			callback(new AN_BillingPurchaseResult(product));
		}

		/// <summary>
		/// For tests only: true makes purchases succeed.
		/// </summary>
		public static void SetTestPurchaseAnswer(bool paid)
		{
			testPurchaseAnswer = paid;
		}

		public static void ResetForTests()
		{
			testPurchaseAnswer = false;
		}
	}
}
