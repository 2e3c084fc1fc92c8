// Stand-in for the platform billing service (the app store's in-app purchases): there is no store
// here, so every purchase is answered as not paid (cancelled). Only a test's own code may set
// answerPaidForTests; nothing in the program sets it.
using System;

public static class BillingStandIn
{
	public static bool answerPaidForTests = false;

	public class Answer
	{
		public string productId;
		public bool paid;
		public string receipt;
		public string transactionId;
	}

	public static Answer purchase(string productId)
	{
		Answer answer = new Answer();
		answer.productId = productId;
		answer.paid = answerPaidForTests;
		if (answer.paid)
		{
			answer.transactionId = Guid.NewGuid().ToString("N");
			answer.receipt = "test-receipt-" + productId + "-" + answer.transactionId;
		}
		else
		{
			answer.receipt = string.Empty;
			answer.transactionId = string.Empty;
		}
		return answer;
	}
}
