using UnityEngine;

/// <summary>
/// Store purchases. Ducat-priced products go to the store's confirmation. For real money the
/// billing service is asked for the product; a paid purchase's receipt goes to the server, which
/// credits it and answers with standalonePurchaseResult. A purchase that is not paid ends here,
/// like a cancelled payment, and the player is told so.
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
		// A set, promo or the collection is priced in ducats: the store confirms it and the server
		// takes the ducats. Ducats, favors and subscriptions cost money: the billing service asks for it.
		StoreTopMenu top = Object.FindObjectOfType(typeof(StoreTopMenu)) as StoreTopMenu;
		if (top != null && DomUser.i().getProductPrice(productId) > 0 && !productId.StartsWith("Subscription"))
		{
			DomClient.i().pIsPurchase = false;
			top.pConfirm.setView(productId);
			return;
		}
		BillingStandIn.Answer answer = BillingStandIn.purchase(productId);
		if (answer.paid)
		{
			DomClient.i().verifyAppleReceipt(productId, productId, answer.receipt, answer.transactionId);
		}
		else
		{
			DomLog.ReleaseLog(this, "Purchase of " + productId + " was not paid.");
			DomClient.i().pIsPurchase = false;
			NotificationUI.ShowNotification("Purchase Not Completed", "The payment for " + productId + " was not made.");
		}
	}
}
