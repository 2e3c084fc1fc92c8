/// <summary>
/// Real-money purchases. The billing service is asked for the product; a paid purchase's receipt
/// goes to the server, which credits it and answers with standalonePurchaseResult. A purchase that
/// is not paid ends here, like a cancelled payment.
/// </summary>
public class IAPManager
{
	private static IAPManager pInstance;

	public static IAPManager i()
	{
		if (pInstance == null)
		{
			pInstance = new IAPManager();
		}
		return pInstance;
	}

	public void purchase(string productId)
	{
		BillingStandIn.Answer answer = BillingStandIn.purchase(productId);
		if (answer.paid)
		{
			DomClient.i().verifyAppleReceipt(productId, productId, answer.receipt, answer.transactionId);
		}
		else
		{
			DomLog.ReleaseLog(this, "Purchase of " + productId + " was not paid.");
			DomClient.i().pIsPurchase = false;
		}
	}
}
