// Stand-in for the app store behind Unity IAP (UnityEngine.Purchasing): it answers unpaid unless a test marks a product paid.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class AppStore
	{
		static List<string> paid = new List<string>();

		public static bool Buy(string productId) { return paid.Contains(productId); }
		public static List<string> Restore() { return new List<string>(paid); }
		public static void MarkPaid(string productId) { if (!paid.Contains(productId)) paid.Add(productId); }
		public static void Reset() { paid.Clear(); }
	}
}
