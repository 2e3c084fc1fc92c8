using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using Xunit;
using static Client;

public class LobbyTests
{
	// Signs in through the login form and opens the play view.
	static void signIn(Client client, string name)
	{
		int from = client.output.Length;
		client.login(name, "pw");
		Assert.True(client.waitForOutput("event gameStarted", 20, from), client.output);
		client.send("click MainMenu clickPlay");
	}

	// A server with players ann and bob, and a client in the play view for each name given.
	static void run(string[] names, Action<Server, Client[]> test)
	{
		Server server = new Server();
		server.Start(0);
		server.Lobby.AddPlayer("ann", "pw");
		server.Lobby.AddPlayer("bob", "pw");
		Client[] clients = new Client[names.Length];
		try
		{
			for (int i = 0; i < names.Length; i++) clients[i] = new Client(server.Port);
			Assert.True(waitUntil(() => count(server, "getDucatsTiers") >= names.Length, 60), clients[0].output);
			for (int i = 0; i < names.Length; i++)
			{
				clients[i].send("wait 2");
				signIn(clients[i], names[i]);
			}
			test(server, clients);
		}
		finally
		{
			foreach (Client c in clients) if (c != null) c.Dispose();
			server.Stop();
		}
	}

	static bool shows(Client client, string text, int seconds = 15) { return client.screenWith(text, seconds).Contains(text); }

	// ann names players in the challenge tab's first field and sends the challenge.
	static void challenge(Client ann, string name)
	{
		ann.send("click PlayView clickChallenge");
		ann.send("type textField " + name);
		ann.send("click ChallengePlayers clickChallenge");
	}

	[Fact]
	public void humanSeeksOfTwoClientsStartOneGame() => run(new[] { "ann", "bob" }, (server, c) =>
	{
		foreach (Client client in c)
		{
			client.send("click PlayView clickSeekGame");
			client.send("click SeekGame clickHumans");
			client.send("click SeekGame clickSeekGame");
		}
		Assert.True(waitUntil(() => server.Game.TableOf(sessionOf(server, "ann")) != null), c[0].output);
		Assert.Same(server.Game.TableOf(sessionOf(server, "ann")), server.Game.TableOf(sessionOf(server, "bob")));
		// Both clients get the game's set-up and show its table.
		Assert.True(shows(c[0], "GamePlayHud/"), c[0].output);
		Assert.True(shows(c[1], "GamePlayHud/"), c[1].output);
	});

	[Fact]
	public void acceptedChallengeStartsAGameOnTheChosenKingdom() => run(new[] { "ann", "bob" }, (server, c) =>
	{
		string[] cards = { "workshop", "throneRoom", "market", "councilRoom", "smithy", "moneylender", "festival", "witch", "library", "adventurer" };
		JsonArray kingdom = new JsonArray();
		foreach (string card in cards) kingdom.Add(card);
		Assert.Equal("OK", server.Kingdoms.Save(server.Lobby.FindPlayer("ann"), new JsonObject { ["name"] = "Smithies", ["cards"] = kingdom }));
		c[0].send("click PlayView clickChallenge");
		c[0].send("wait 1");
		// The kingdom list comes from getDecks; picking it is what its combo box option does.
		c[0].send("click ChallengeKingdomManager comboBoxOptionSelected Smithies");
		Assert.True(shows(c[0], "kingdomButtonText: Smithies"), c[0].output);
		challenge(c[0], "bob");
		Assert.True(shows(c[1], "descriptionText: ann challenges you to a game."), c[1].output);
		c[1].send("click ChallengeDialogue acceptChallenge");
		Assert.True(waitUntil(() => server.Game.TableOf(sessionOf(server, "bob")) != null), c[1].output);
		Table table = server.Game.TableOf(sessionOf(server, "ann"));
		Assert.Same(table, server.Game.TableOf(sessionOf(server, "bob")));
		Assert.Equal(kingdom.ToJsonString(), table.Options["kingdom"].ToJsonString());
		Assert.Empty(server.Challenges.Open);
	});

	[Fact]
	public void militiaGivesAMoatTriggerAndDiscardsByDragOrClick() => run(new[] { "ann", "bob" }, (server, c) =>
	{
		// ann draws her Militia each turn, bob his Moat.
		server.Game.StartGame(new List<Session> { sessionOf(server, "ann"), sessionOf(server, "bob") }, 0, new JsonObject {
			["kingdom"] = new JsonArray { "militia", "moat" }, ["startingDecks"] = new JsonArray {
				new JsonArray { "militia", "copper", "copper", "copper", "copper" }, new JsonArray { "moat", "copper", "copper", "copper", "copper" } } });
		Table table = server.Game.TableOf(sessionOf(server, "ann"));
		Seat bob = table.Seats[1];
		Assert.True(shows(c[0], "txt_button0: End Turn", 60), c[0].output);
		// ann's Militia: bob's Moat in hand is a trigger; Done declines it, then two cards are discarded (dragged, clicked).
		c[0].send("click Card@\"Card: " + card(table.Seats[0], "militia") + "\" clickButton");
		Assert.True(shows(c[1], "pTitle: Militia: reveal a reaction?"), c[1].output);
		c[1].send("click GamePlayMenuTriggerButton@pDone click");
		Assert.True(shows(c[1], "pMessage: Discard 2 cards"), c[1].output);
		Assert.True(received(server, "\"data\":{\"id\":\"done\"}"));
		string dragged = bob.Hand[1];
		c[1].send("drag Card@\"Card: " + dragged + "\" rectDrag_discard.0");
		Assert.True(shows(c[1], "pMessage: Discard 1 card"), c[1].output);
		Assert.Equal(new[] { dragged }, bob.Discard);
		c[1].send("click Card@\"Card: " + bob.Hand[1] + "\" clickButton");
		Assert.True(waitUntil(() => bob.Discard.Count == 2), c[1].output);
		Assert.Equal(3, bob.Hand.Count);
		// With nothing left to answer, bob's status line is cleared while ann plays on.
		Assert.True(waitUntil(() => !c[1].screen().Contains("pMessage: Discard")), c[1].output);
		// ann's log (and side log) shows both discards before she ends her turn.
		Assert.True(waitUntil(() => c[0].screen().Split("bob</Color> - discards").Length == 5), c[0].output);
		// ann's next Militia (after bob's turn): the trigger's own button reveals the Moat, and nothing is discarded.
		c[0].send("click GamePlayHudButtons clickButton button0");
		Assert.True(shows(c[1], "txt_button0: End Turn"), c[1].output);
		c[1].send("click GamePlayHudButtons clickButton button0");
		Assert.True(shows(c[0], "Turn 2 - ann"), c[0].output);
		c[0].send("click Card@\"Card: " + card(table.Seats[0], "militia") + "\" clickButton");
		Assert.True(shows(c[1], "reveal a reaction?"), c[1].output);
		c[1].send("click GamePlayMenuTriggerButton@pButton0 click");
		Assert.True(shows(c[0], "bob</Color> - reveals Moat"), c[0].output);
		Assert.True(received(server, "\"data\":{\"id\":\"moat\"}"));
		Assert.Equal(5, bob.Hand.Count);
	});

	[Fact]
	public void declinedChallengeTellsTheChallengerAndLobbyChatReachesTheOther() => run(new[] { "ann", "bob" }, (server, c) =>
	{
		challenge(c[0], "bob");
		Assert.True(shows(c[1], "descriptionText: ann challenges you to a game."), c[1].output);
		c[1].send("click ChallengeDialogue declineChallenge");
		Assert.True(shows(c[0], "cancelReasonText: bob declined the challenge."), c[0].output);
		Assert.Empty(server.Challenges.Open);

		// Lobby chat: the play view's chat input sends in the lobby's context.
		c[1].send("type pInputField hello lobby");
		Assert.True(shows(c[0], "bob: </color><color=white>hello lobby"), c[0].output);
		Assert.Contains("\"context\":\"globalChat\"", server.WaitForMessage("sendChat", 1000));
	});

	[Fact]
	public void aChallengerWhoDisconnectsCancelsTheChallenge() => run(new[] { "ann", "bob" }, (server, c) =>
	{
		challenge(c[0], "bob");
		Assert.True(shows(c[1], "descriptionText: ann challenges you to a game."), c[1].output);
		sessionOf(server, "ann").Drop();
		Assert.True(shows(c[1], "cancelReasonText: ann has disconnected."), c[1].output);
		Assert.Empty(server.Challenges.Open);
	});

	[Fact]
	public void challengeNamesThatCannotPlayAreShownAtTheirField() => run(new[] { "ann" }, (server, c) =>
	{
		challenge(c[0], "nobody");
		Assert.True(shows(c[0], "userField0/errorLabel: There is no player with that name."), c[0].output);
		Assert.Empty(server.Challenges.Open);
	});

	[Fact]
	public void kingdomIsCreatedRenamedListedAndDeleted() => run(new[] { "ann" }, (server, c) =>
	{
		Player ann = server.Lobby.FindPlayer("ann");
		c[0].send("click PlayView clickChallenge");
		c[0].send("click ChallengeKingdomManager createKingdom");
		c[0].send("wait 1");
		// The grid shows the cards' faces; its search field narrows them as it is typed in.
		Assert.True(shows(c[0], "cardsGrid/contentRect/storeCardPrefab(Clone)/Card: cellar/"), c[0].output);
		c[0].send("type searchField vill");
		Assert.True(shows(c[0], "cardsGrid/title: Search Results"), c[0].output);
		c[0].send("type nameField Mine");
		c[0].send("click KingdomBuilder clickSave");
		Assert.True(waitUntil(() => server.Kingdoms.Decks(ann).Count == 1), c[0].output);
		// The builder's randomizer starts with every owned set allowed.
		Assert.Equal("[\"Base\"]", server.Kingdoms.Decks(ann)[0]["expansions"].ToJsonString());

		// Editing under a new name replaces the kingdom instead of adding one.
		c[0].send("click ChallengeKingdomManager editKingdom");
		c[0].send("wait 1");
		c[0].send("type nameField Ours");
		c[0].send("click KingdomBuilder clickSave");
		Assert.True(waitUntil(() => server.Kingdoms.Decks(ann).Count == 1 && server.Kingdoms.Decks(ann)[0]["name"].ToString() == "Ours"), c[0].output);

		// Signed in again, the tab asks getDecks and keeps the kingdom chosen only when it is listed.
		c[0].send("click MainMenu clickSignOut");
		c[0].send("wait 1");
		signIn(c[0], "ann");
		Assert.True(waitUntil(() => count(server, "getDecks") == 2), c[0].output);
		Assert.True(shows(c[0], "kingdomButtonText: Ours"), c[0].output);

		c[0].send("click ChallengeKingdomManager deleteKingdom");
		c[0].send("click ConfirmationDialog clickPositive");
		Assert.True(waitUntil(() => server.Kingdoms.Decks(ann).Count == 0), c[0].output);
		Assert.True(shows(c[0], "kingdomButtonText: Standard Random"), c[0].output);
	});
}
