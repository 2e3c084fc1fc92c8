/*
 * Checks the store screens against a server whose tester player is seeded with ducats and owned
 * sets, covering set prices and cards, ducat purchases and money purchases. Each test opens the
 * sets list through openStore and then compares the client's screen text with the player's state
 * on the server. Purchases are checked on both sides: the server's Player fields and the names of
 * the requests it received.
 */
using System;
using GameServer;
using Xunit;
using static Client;

public class StoreTests
{
	// Logs in and opens the store's sets list; returns the client.
	static Client openStore(Server server)
	{
		Client client = new Client(server.Port);
		Assert.NotNull(server.WaitForMessage("getDucatsTiers", 60000));
		client.send("wait 2");
		client.login("tester", "password");
		// Each step waits for the server to receive the matching request, so a broken step fails
		// here rather than in a later screen check.
		Assert.NotNull(server.WaitForMessage("login", 20000));
		client.send("wait 2");
		client.send("click MainMenu clickStore");
		Assert.NotNull(server.WaitForMessage("getProducts", 20000));
		client.send("wait 2");
		client.send("click StoreTopSubscriptions clickSets");
		return client;
	}

	[Fact]
	public void storeListsProductsWithThePlayersDucats()
	{
		run(server =>
		{
			Player tester = server.Lobby.FindPlayer("tester");
			// The 120 balance is the number pDucats must show.
			tester.Ducats = 120;
			tester.OwnedSets.Add("Seaside");
			using (Client client = openStore(server))
			{
				client.send("click StoreTopSets@pSetsSubscriptions setInfo Alchemy");
				string screen = client.screen();
				Assert.Contains("pDucats: 120", screen);
				Assert.Contains("pSetInfo/pTitle: Alchemy", screen);
				Assert.Contains("pTextUnlock: Unlock for $4.99", screen); // 75 ducats: the 80-ducat bundle's price
				// Its cards, laid out in columns.
				client.send("click StoreTopSetInfo clickSeeCards");
				// screenWith is given the card's path, and the check reads that card's nested
				// text.
				Assert.Contains("pSetInfoCards/card13 - vineyard/Card: vineyard/content/txt: Vineyard", client.screenWith("card13 - vineyard/Card"));
				client.send("click StoreTopSetInfoCards clickBack");
				client.send("click StoreTopSetInfo clickBack");
				client.send("click StoreTopSets@pSetsSubscriptions setInfo Seaside");
				Assert.DoesNotContain("pTextUnlock", client.screen()); // owned: no unlock button
			}
		});
	}

	[Fact]
	public void ducatBuyIsRefusedWhenShortAndPaidWhenCovered()
	{
		run(server =>
		{
			Player tester = server.Lobby.FindPlayer("tester");
			// 100 ducats is 50 short, so the refusal puts Seaside's price at 150.
			tester.Ducats = 100;
			using (Client client = openStore(server))
			{
				client.send("click StoreTopSets@pSetsSubscriptions setInfo Seaside");
				client.send("click StoreTopSetInfo clickBuy");
				client.send("click StoreTopConfirmPurchase clickAgree");
				Assert.NotNull(server.WaitForMessage("purchase", 20000));
				client.send("wait 1");
				Assert.Contains("requires at least 50 more Ducats", client.screen());
				// The refusal leaves the balance and the owned sets unchanged.
				Assert.Equal(100, tester.Ducats);
				Assert.DoesNotContain("Seaside", tester.OwnedSets);

				// The refusal left the ducats screen open, so two back steps return to the sets
				// list.
				client.send("click StoreTopDucats clickBack");
				client.send("click StoreTopSetInfo clickBack");
				client.send("click StoreTopSets@pSetsSubscriptions setInfo Alchemy");
				client.send("click StoreTopSetInfo clickBuy");
				client.send("click StoreTopConfirmPurchase clickAgree");
				client.send("wait 2");
				string screen = client.screen();
				Assert.Contains("Alchemy", tester.OwnedSets);
				// 100 less Alchemy's 75 ducats leaves 25.
				Assert.Equal(25, tester.Ducats);
				// The client asked for the products again (after the sign-in's and the store's): the balance and the owned set show.
				Assert.Equal(3, server.ReceivedNames.FindAll(n => n == "getProducts").Count);
				Assert.Contains("pDucats: 25", screen);
				Assert.Contains("pSetInfo/pTitle: Alchemy", screen);
				Assert.DoesNotContain("pTextUnlock", screen);
			}
		});
	}

	[Fact]
	public void moneyBuyGoesToBillingAndShowsUnpaid()
	{
		run(server =>
		{
			using (Client client = openStore(server))
			{
				client.send("click StoreTopSubscriptions clickSubscription2016");
				Assert.Contains("The payment for Subscription 2016 was not made.", client.screen());
				client.send("click StoreTopMenu clickAdd_currency");
				// Tier 1 is ducats_80, as the payment message shows.
				client.send("click StoreTopDucats clickBuy 1");
				Assert.Contains("The payment for ducats_80 was not made.", client.screen());
				// Neither a receipt check nor a purchase request reached the server for these
				// unpaid buys.
				Assert.DoesNotContain("verifyAppleReceipt", server.ReceivedNames);
				Assert.DoesNotContain("purchase", server.ReceivedNames);
			}
		});
	}
}
