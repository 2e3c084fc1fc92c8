using System;
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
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
			tester.Ducats = 100;
			using (Client client = openStore(server))
			{
				client.send("click StoreTopSets@pSetsSubscriptions setInfo Seaside");
				client.send("click StoreTopSetInfo clickBuy");
				client.send("click StoreTopConfirmPurchase clickAgree");
				Assert.NotNull(server.WaitForMessage("purchase", 20000));
				client.send("wait 1");
				Assert.Contains("requires at least 50 more Ducats", client.screen());
				Assert.Equal(100, tester.Ducats);
				Assert.DoesNotContain("Seaside", tester.OwnedSets);

				client.send("click StoreTopDucats clickBack");
				client.send("click StoreTopSetInfo clickBack");
				client.send("click StoreTopSets@pSetsSubscriptions setInfo Alchemy");
				client.send("click StoreTopSetInfo clickBuy");
				client.send("click StoreTopConfirmPurchase clickAgree");
				client.send("wait 2");
				string screen = client.screen();
				Assert.Contains("Alchemy", tester.OwnedSets);
				Assert.Equal(25, tester.Ducats);
				// The client asked for the products again: the balance and the owned set show.
				Assert.Equal(2, server.ReceivedNames.FindAll(n => n == "getProducts").Count);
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
				client.send("click StoreTopDucats clickBuy 1");
				Assert.Contains("The payment for ducats_80 was not made.", client.screen());
				Assert.DoesNotContain("verifyAppleReceipt", server.ReceivedNames);
				Assert.DoesNotContain("purchase", server.ReceivedNames);
			}
		});
	}

	/// <summary>A bare socket to the server, for its rules without a client.</summary>
	public sealed class Raw : IDisposable
	{
		readonly WebSocketSharp.WebSocket pSocket;
		readonly BlockingCollection<JsonObject> pReplies = new BlockingCollection<JsonObject>();

		public Raw(Server server)
		{
			pSocket = new WebSocketSharp.WebSocket("wss://127.0.0.1:" + server.Port + Server.ControllerPath + "/");
			pSocket.SslConfiguration.ServerCertificateValidationCallback = (a, b, c, d) => true;
			pSocket.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;
			pSocket.OnMessage += (s, e) => { JsonObject m = JsonNode.Parse(e.Data) as JsonObject; if (m["message"].ToString() != "ping") pReplies.Add(m); };
			pSocket.Connect();
			// websocket-sharp's server loses (and closes on) a message that comes in while it still opens
			// the session on this runtime, so the first one waits a moment.
			System.Threading.Thread.Sleep(300);
		}

		public JsonObject ask(string json)
		{
			pSocket.Send(json);
			JsonObject reply;
			Assert.True(pReplies.TryTake(out reply, 10000));
			return reply;
		}

		public void Dispose() { pSocket.Close(); }
	}

	[Fact]
	public void collectionPriceFollowsOwnedSetsAndPurchaseRulesHold()
	{
		run(server =>
		{
			Player tester = server.Lobby.FindPlayer("tester");
			using (Raw raw = new Raw(server))
			{
				// Not signed in: prices are listed, nothing can be bought.
				Assert.Equal("1280", raw.ask("{\"message\":\"getProducts\"}")["products"]["Complete My Collection"].ToString());
				Assert.NotEqual("OK", raw.ask("{ \"message\":\"purchase\", \"product\":\"Guilds\" }")["result"].ToString());

				raw.ask("{\"message\":\"login\",\"name\":\"tester\",\"password\":\"password\"}");
				tester.OwnedSets.Add("Dark Ages");
				tester.Ducats = 1000;
				JsonObject products = raw.ask("{\"message\":\"getProducts\"}");
				Assert.Equal("1080", products["products"]["Complete My Collection"].ToString());
				Assert.Equal("owned", products["products"]["Dark Ages"].ToString());

				// An owned product is not sold again; a short balance is told what is missing and its price.
				Assert.Equal(0, (int)raw.ask("{ \"message\":\"purchase\", \"product\":\"Dark Ages\" }")["ducatsPaid"]);
				JsonObject shortOf = raw.ask("{ \"message\":\"purchase\", \"product\":\"Complete My Collection\" }");
				Assert.Equal(80, (int)shortOf["ducatsToBuy"]);
				Assert.Equal(499, (int)shortOf["penniesNeeded"]);
				Assert.Equal(1000, tester.Ducats);

				tester.Ducats = 1100;
				JsonObject paid = raw.ask("{ \"message\":\"purchase\", \"product\":\"Complete My Collection\" }");
				Assert.Equal("OK", paid["result"].ToString());
				Assert.Equal(20, (int)paid["ducatsRemaining"]);
				products = raw.ask("{\"message\":\"getProducts\"}")["products"] as JsonObject;
				Assert.Equal("owned", products["Complete My Collection"].ToString());
				Assert.Equal("owned", products["Summon"].ToString());

				// A store receipt credits ducats_<n>; an empty receipt credits nothing.
				Assert.NotEqual("OK", raw.ask("{\"message\":\"verifyAppleReceipt\", \"productId\":\"ducats_160\", \"product\":\"ducats_160\", \"receipt\":\"\", \"transactionId\":\"\"}")["result"].ToString());
				Assert.Equal(180, (int)raw.ask("{\"message\":\"verifyAppleReceipt\", \"productId\":\"ducats_160\", \"product\":\"ducats_160\", \"receipt\":\"r\", \"transactionId\":\"t\"}")["ducats"]);
				Assert.True(tester.Paid);
			}
		});
	}
}
