// Stand-in for the store's billing service (UnityEngine.Purchasing), which cannot be had here:
// a purchase answers unpaid on a later frame, unless a test has called AnswerPaidForTest(true).
using System;

namespace UnityEngine.Purchasing
{
	public static class Billing
	{
		static bool paid;
		static readonly LaterQueue later = new LaterQueue(() => paid = false);

		public static void Purchase(string productId, Action<bool> onResult)
		{
			bool answer = paid;
			later.Add(0f, () => onResult(answer));
		}

		public static void AnswerPaidForTest(bool paid)
		{
			Billing.paid = paid;
		}
	}
}
