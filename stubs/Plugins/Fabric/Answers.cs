// Stands in for Fabric Answers: the analytics calls are logged.
using UnityEngine;

namespace Fabric.Answers
{
	public static class Answers
	{
		/// <summary>
		/// Nothing reaches Fabric; null price or currency logs blank.
		/// </summary>
		public static void LogAddToCart(decimal? itemPrice = null, string currency = null)
		{
			Debug.Log("Answers: LogAddToCart " + itemPrice + " " + currency);
		}

		public static void LogStartCheckout(decimal? totalPrice = null, string currency = null)
		{
			Debug.Log("Answers: LogStartCheckout " + totalPrice + " " + currency);
		}

		public static void LogPurchase(decimal? price = null, string currency = null)
		{
			Debug.Log("Answers: LogPurchase " + price + " " + currency);
		}
	}
}
