using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using Xunit;
using static Client;

/// <summary>The game: seek, table, choices, bot turns, game over, rematch, game messages, chat, save kingdom.</summary>
public class GameTests
{
	static void openPlay(Server server, Client client)
	{
		Assert.NotNull(server.WaitForMessage("getDucatsTiers", 60000));
		Thread.Sleep(2000);
		client.login("tester", "password");
		Assert.NotNull(server.WaitForMessage("login", 20000));
		Thread.Sleep(1000);
		client.send("click MainMenu clickPlay");
		Assert.NotNull(server.WaitForMessage("subscribeToSeekInfo", 20000));
	}

	// Logs in, seeks a bot game and waits until the table shows the player's prompt; returns the table.
	static Table botGame(Server server, Client client)
	{
		openPlay(server, client);
		client.send("click SeekGame clickBots");
		client.send("click SeekGame clickSeekGame");
		Assert.Contains("txt_button0: End Turn", client.screenWith("txt_button0: End Turn", 60));
		return server.Game.TableOf(session(server));
	}

	static Session session(Server server) { return server.Sessions.First(s => s.Player != null); }

	static int count(List<string> received, string name) { return received.Count(x => x == name); }

	[Fact]
	public void botSeekStartsAGameAndTheTableShowsHandAndSupply()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				Table table = botGame(server, client);
				Assert.Contains("\"humansBots\":\"bots\"", server.WaitForMessage("seekGame", 1000));
				Assert.Equal(2, table.Seats.Count);
				Assert.Equal(5, table.Seats[0].Hand.Count);
				string screen = client.screen();
				foreach (string id in table.Seats[0].Hand) Assert.Contains("hand.0/content: Card: " + id + "/", screen);
				// The phone card browser stays closed until a card is zoomed.
				Assert.DoesNotContain("pZoomCardPhone/", screen);
				// The seek's sets (Adventures by default) bring Teacher, which the table shows in the Peasant upgrades' pile.
				foreach (string pile in table.PileNames) Assert.Contains("supply." + (pile == "teacher" ? "peasantUpgrades" : pile) + "/_Info/txt_count: ", screen);
				// The debug overlay is at the table too.
				client.send("click NodeConnectorTest showTriggers");
				Assert.Contains("pTriggers/pTitle: text", client.screen());
				// Its Facebook sign-in works here too, where the lobby's DomFacebook is gone.
				client.send("click FB SetTestLogin fb-token-1");
				client.send("click NodeConnectorTest loginiOS");
				Assert.True(server.WaitForMessage("loginPlayer", 20000) != null, client.output);
			}
		});
	}

	[Fact]
	public void seekGoesOutOnceTheDownloadsEndThoughSomeFail()
	{
		run(server =>
		{
			// The bundle manifest fails once, and one bundle on its first try and all three retries.
			server.Failing["/bundles/Android/Android"] = 1;
			server.Failing["/bundles/Android/avatarhead"] = 4;
			using (Client client = new Client(server.Port))
			{
				// The manifest is asked for again, and the bundle until its retries end.
				Assert.True(waitUntil(() => server.Failing["/bundles/Android/avatarhead"] == 0, 60), client.output);
				openPlay(server, client);
				client.send("click SeekGame clickBots");
				client.send("click SeekGame clickSeekGame");
				Assert.True(server.WaitForMessage("seekGame", 60000) != null, client.output);
			}
		});
	}

	[Fact]
	public void humanSeekIsCountedAndCancelled()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				openPlay(server, client);
				client.send("click SeekGame clickHumans");
				// Its toggles, each clicked, change what is sought.
				client.send("click Toggle@pSetIntrigue");
				client.send("click Toggle@pCompatibleRatingToggle");
				client.send("click Toggle@pAllow");
				client.send("click SeekGame clickSeekGame");
				string seek = server.WaitForMessage("seekGame", 20000);
				Assert.Contains("\"humansBots\":\"humans\", \"opponentRatings\":\"minimum\"", seek);
				Assert.Contains("\"allowUnownedExpansions\": true", seek);
				Assert.Contains("\"Intrigue\"", seek);
				Assert.Contains("1 players online. 0 games in progress. 1 active seek", client.screenWith("1 active seek"));
				Assert.Equal(1, server.Game.ActiveSeeks);
				client.send("click SeekGame clickCancelSeek");
				Assert.NotNull(server.WaitForMessage("cancelSeek", 20000));
				waitUntil(() => server.Game.ActiveSeeks == 0);
				Assert.Equal(0, server.Game.ActiveSeeks);
				Assert.Null(server.Game.TableOf(session(server)));
			}
		});
	}

	[Fact]
	public void playingTreasuresAndBuyingChangesTheServerState()
	{
		run(server =>
		{
			// The seek asks for VP counters, which the table tallies from the log's lines.
			string prefs = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(prefs, "{\"seek_vpCounters\":\"always\"}");
			using (Client client = new Client(server.Port, prefs))
			{
				Table table = botGame(server, client);
				Seat me = table.Seats[0];
				// A card clicked in the hand is played (the draggable echoed with its destination).
				string copper = me.Hand.First(id => id.StartsWith("copper."));
				client.send("click Card@\"Card: " + copper + "\" clickButton");
				Assert.Contains("pCoins: 1\n", client.screenWith("txt_button1: Play Treasures"));
				Assert.Contains(copper, table.Play);
				// The server's move of the card already played locally moves that card: play holds one Copper.
				Assert.Equal("= 1", value(client, "click CardZonePlay@play getCountCardFace copper"));
				Assert.Equal(1, table.Coins);
				// Play Treasures plays the rest; an Estate pile that the coins cover is bought.
				int coppers = me.Hand.Count(id => id.StartsWith("copper."));
				client.send("click GamePlayHudButtons clickButton button1");
				Assert.Contains("pCoins: " + (1 + coppers) + "\n", client.screenWith("txt_button0: End Turn"));
				Assert.Equal(1 + coppers, table.Coins);
				client.send("click CardZone@supply.estate clickButtonPlus");
				waitUntil(() => table.Buys == 0);
				Assert.Equal(7, table.Piles["estate"].Count);
				Assert.Single(me.Discard, id => id.StartsWith("estate."));
				Assert.Equal(coppers - 1, table.Coins);
				Assert.Contains("player0/pCounters/vpCounter: 4\n", client.screenWith("tester</Color> - gains Estate"));
			}
		});
	}

	[Fact]
	public void endTurnLetsTheBotPlayThenTheTurnLimitEndsTheGame()
	{
		run(server =>
		{
			server.Game.TurnLimit = 2;
			using (Client client = new Client(server.Port))
			{
				Table table = botGame(server, client);
				client.send("click GamePlayHudButtons clickButton button0");
				Assert.Contains("Turn 2 - tester", client.screenWith("Turn 2 - tester"));
				Assert.Equal(1, table.Seats[1].Turns);
				Assert.Equal(0, table.Current);
				Assert.Equal(5, table.Seats[0].Hand.Count);
				Assert.Contains("Bot 1</Color> - plays Copper", client.screen());
				client.send("click GamePlayHudButtons clickButton button0");
				string screen = client.screenWith("GameOver/pTitle");
				Assert.True(table.Over);
				Assert.Equal(2, table.Seats[1].Turns);
				Assert.Contains("GameOver/player1/pName: Bot 1", screen);
				Assert.Contains("GameOver/player0/pVP: " + table.VictoryPoints(0), screen);
			}
		});
	}

	[Fact]
	public void resignShowsGameOverAndContinueGoesBackToTheLobby()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				Table table = botGame(server, client);
				client.send("click GamePlayMenuResign clickYes");
				Assert.Contains("GameOver/pTitle: Game Over", client.screenWith("GameOver/pTitle"));
				Assert.True(table.Over);
				Assert.True(table.Seats[0].Resigned);
				client.send("click GamePlayGameOver clickContinue");
				Assert.NotNull(server.WaitForMessage("joinConversation", 20000));
				Assert.Contains("MainMenu/pPlayerName: tester", client.screenWith("MainMenu/pPlayerName"));
			}
		});
	}

	[Fact]
	public void rematchStartsTheSameGameAgain()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				Table first = botGame(server, client);
				client.send("click GamePlayMenuResign clickYes");
				client.screenWith("GameOver/pTitle");
				client.send("click GamePlayGameOver clickChallenge");
				Assert.Contains("\"names\":[\"Bot 1\"]", server.WaitForMessage("rematch", 20000));
				waitUntil(() => server.Game.TableOf(session(server)) != first);
				Table second = server.Game.TableOf(session(server));
				Assert.NotSame(first, second);
				Assert.Equal(first.PileNames, second.PileNames);
				string card = "hand.0/content: Card: " + second.Seats[0].Hand[0] + "/";
				Assert.Contains(card, client.screenWith(card, 60));
			}
		});
	}

	static string log(string screen)
	{
		return screen.Split('\n').FirstOrDefault(l => l.StartsWith("GamePlayHud/pLog/logContainer/txt: ")) ?? "";
	}

	static int occurrences(string text, string part) { return text.Split(part).Length - 1; }

	[Fact]
	public void gameMessagesPollOnAGapAndDropRepeats()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				botGame(server, client);
				Session s = session(server);
				int next = s.NextSequenceNumber;
				// Every frame again (as a poll answers from the start): all are repeats, none is applied twice.
				s.SendPollGameMessagesResult(-1);
				Thread.Sleep(1500);
				Assert.Equal(1, occurrences(log(client.screen()), "Turn 1 - tester"));
				// A frame past the next number is not applied; the client asks for what it missed.
				int polls = count(server.ReceivedNames, "pollGameMessages");
				s.Send(MessageGroups.Envelope(next + 1, new[] { MessageGroups.Entry("addLog", new JsonObject { ["text"] = "second line" }) }));
				waitUntil(() => count(server.ReceivedNames, "pollGameMessages") > polls);
				Assert.Contains("\"sequenceNumber\":" + (next - 1), server.Received.Last(x => x.Contains("pollGameMessages")));
				s.SendGameMessage(new[] { MessageGroups.Entry("addLog", new JsonObject { ["text"] = "first line" }) });
				s.SendGameMessage(new[] { MessageGroups.Entry("addLog", new JsonObject { ["text"] = "second line" }) });
				string text = log(client.screenWith("second line"));
				Assert.True(text.IndexOf("first line") < text.IndexOf("second line"));
				Assert.Equal(1, occurrences(text, "second line"));
			}
		});
	}

	[Fact]
	public void sideLogAndChatOpenAndCloseAndTheGameGoesOn()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				botGame(server, client);
				// The log button opens the side log; the game's messages go on once it is open.
				client.send("click GamePlayLog setLog");
				client.send("wait 2");
				client.send("click GamePlayHudButtons clickButton button1");
				Assert.Contains("tester</Color> - plays Copper", client.screenWith("tester</Color> - plays Copper"));
				// The chat (open with the bot's greeting) closes and opens again.
				client.send("click GamePlayHud showChat");
				client.send("click GamePlayHud showChat");
				Assert.Contains("GamePlayHud/pChat/txt: <color=#ffffffff>Good luck, have fun!", client.screen());
				client.send("click GamePlayLog setLog");
				client.send("wait 2");
				client.send("click GamePlayMenuResign clickYes");
				Assert.Contains("GameOver/pTitle: Game Over", client.screenWith("GameOver/pTitle"));
				Assert.DoesNotContain("\n! ", client.output);
			}
		});
	}

	[Fact]
	public void chatInTheGameGoesToTheTable()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				botGame(server, client);
				client.send("type pInputField hello table");
				Assert.Contains("\"context\":\"gameConversation\"", server.WaitForMessage("sendChat", 20000));
				Assert.Contains("tester: </color><color=white>hello table</color>", client.screenWith("hello table</color>"));
			}
		});
	}

	[Fact]
	public void saveKingdomChecksTheCardsOwnership()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				openPlay(server, client);
				// Owned cards (the base set): the save dialog opens with the game's kingdom.
				string[] kingdom = { "cellar", "chapel", "moat", "village", "workshop", "smithy", "militia", "market", "mine", "witch" };
				JsonArray cards = new JsonArray();
				foreach (string c in kingdom) cards.Add(c);
				server.Game.StartGame(new List<Session> { session(server) }, 1, new JsonObject { ["kingdom"] = cards });
				client.screenWith("txt_button0: End Turn", 60);
				client.send("click GamePlayMenuResign clickYes");
				client.screenWith("GameOver/pTitle");
				client.send("click GamePlayGameOver clickSaveKingdom");
				string check = server.WaitForMessage("checkCardsOwnership", 20000);
				foreach (string c in kingdom) Assert.Contains("\"" + c + "\"", check);
				Assert.Contains("kingdomSaveDialog/kingdomGrid/halfCard(Clone)/Card: witch/", client.screenWith("kingdomSaveDialog/kingdomGrid"));
				// A promo card the player does not own: the dialog names it instead, and its store button opens the promo page.
				cards[9] = "stash";
				server.Game.StartGame(new List<Session> { session(server) }, 1, new JsonObject { ["kingdom"] = cards.DeepClone() });
				Assert.True(waitUntil(() => { string shown = client.screen(); return !shown.Contains("GameOver/pTitle") && shown.Contains("txt_button0: End Turn"); }, 60));
				client.send("click GamePlayMenuResign clickYes");
				client.screenWith("GameOver/pTitle");
				client.send("click GamePlayGameOver clickSaveKingdom");
				Assert.Contains("This kingdom contains the Stash card from Promos", client.screenWith("Stash card from"));
				client.send("click GamePlayGameOver clickUnownedCardStoreButton");
				Assert.Contains("pPromoCards/Stash/price: Unlock for $", client.screenWith("pPromoCards/Stash/price"));
				client.send("click StoreTopPromoCards clickBuy 3");
				client.send("click StoreTopConfirmPurchase clickAgree");
				Assert.Contains("\"Stash\"", server.WaitForMessage("purchase", 20000));
			}
		});
	}

	// ---- choices that kingdom cards ask ----

	static JsonArray array(params string[] items)
	{
		JsonArray a = new JsonArray();
		foreach (string i in items) a.Add(i);
		return a;
	}

	/// <summary>A game against a bot with the given kingdom cards, starting decks (the bot's null: the usual one) and
	/// turns each; waits for the player's first prompt.</summary>
	static Table choiceGame(Server server, Client client, string[] kingdom, string[] mine, string[] bot, int turns)
	{
		openPlay(server, client);
		server.Game.StartGame(new List<Session> { session(server) }, 1, new JsonObject { ["kingdom"] = array(kingdom),
			["startingDecks"] = new JsonArray { array(mine), array(bot ?? new string[0]) }, ["turnLimit"] = turns });
		Assert.Contains("txt_button0: End Turn", client.screenWith("txt_button0: End Turn", 60));
		return server.Game.TableOf(session(server));
	}

	[Fact]
	public void pawnChecksTwoButtonsAndWorkshopChoosesACard()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				Table table = choiceGame(server, client, new[] { "pawn", "workshop" }, new[] { "pawn", "workshop", "copper", "copper", "copper" }, null, 2);
				Seat me = table.Seats[0];
				// Pawn: four check buttons, the answer goes when two are checked.
				client.send("click Card@\"Card: " + card(me, "pawn") + "\" clickButton");
				Assert.Contains("pMessage: Choose two", client.screenWith("pMessage: Choose two"));
				client.send("click GamePlayHudButtonsCheck clickButton button1");
				client.send("click GamePlayHudButtonsCheck clickButton button2");
				waitUntil(() => table.Buys == 2);
				Assert.True(received(server, "\"data\":{\"ids\":[\"action\",\"buy\"]}"));
				Assert.Equal(1, table.Actions);
				Assert.Equal(0, table.Coins);
				// Workshop (once the turn's prompt, which clears the status line, is back): a list of the cards costing
				// up to 4; the one clicked is gained.
				// The list is the show-more popup, whose cards show only while it is open.
				waitUntil(() => !client.screen().Contains("pMessage: Choose two"));
				Assert.DoesNotContain("showMore/", client.screen());
				client.send("click Card@\"Card: " + card(me, "workshop") + "\" clickButton");
				string screen = client.screenWith("pMessage: Gain a card");
				Assert.Contains("pShowMore/pZone/showMore/content: Card: copper/Card: silver/", screen);
				client.send("click Card@\"Card: silver\" clickButton");
				waitUntil(() => me.Discard.Count == 1);
				Assert.DoesNotContain("showMore/", client.screen());
				Assert.True(received(server, "\"data\":{\"chooseCard\":\"silver\"}"));
				Assert.StartsWith("silver.", me.Discard[0]);
			}
		});
	}

	[Fact]
	public void teacherIsCalledFromTheTavernMatAndMovesAToken()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				Table table = choiceGame(server, client, new[] { "teacher", "pawn" }, new[] { "teacher", "copper", "copper", "copper", "copper" }, null, 3);
				Seat me = table.Seats[0];
				client.send("click Card@\"Card: " + card(me, "teacher") + "\" clickButton");
				waitUntil(() => me.Tavern.Count == 1);
				Assert.Contains("tester</Color> - plays Teacher", client.screenWith("plays Teacher"));
				// The turn's prompt comes again after the card's flight; End Turn answers that one.
				client.send("wait 2");
				client.send("click GamePlayHudButtons clickButton button0");
				// Next turn: the Teacher is called with its call button, a token is picked, then its pile.
				Assert.Contains("pMessage: Call Teacher?", client.screenWith("Call Teacher?"));
				client.send("click GamePlayMenuCallButton click");
				client.screenWith("pMessage: Choose a token");
				Assert.True(received(server, "\"data\":{\"id\":\"call_teacher\"}"));
				Assert.Empty(me.Tavern);
				client.send("click GamePlayHudButtonsTeacher clickButton button1");
				client.screenWith("pMessage: Choose a pile");
				client.send("click CardZone@supply.pawn clickButtonPlus");
				waitUntil(() => me.Tokens.Count == 1);
				Assert.Equal("pawn", me.Tokens["+1action"]);
				Assert.Contains("tester</Color> - puts the +1action token on Pawn", client.screenWith("token on Pawn"));
			}
		});
	}

	[Fact]
	public void stashIsPlacedInTheDeckOnAShuffle()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				string[] deck = { "stash", "copper", "copper", "copper", "copper", "copper", "copper", "copper", "copper", "copper" };
				Table table = choiceGame(server, client, new[] { "stash" }, deck, null, 3);
				Seat me = table.Seats[0];
				client.send("click GamePlayHudButtons clickButton button0");
				client.screenWith("Turn 2 - tester");
				client.screenWith("txt_button0: End Turn");
				client.send("click GamePlayHudButtons clickButton button0");
				// The second clean-up shuffles all ten: the Stash goes below the nine others.
				Assert.Contains("pMessage: Place your Stash", client.screenWith("Place your Stash"));
				client.send("click GamePlayMenuStashes clickRight");
				waitUntil(() => me.Hand.Count == 5);
				Assert.True(received(server, "\"data\":{\"stashLocations\":[9]}"));
			}
		});
	}
}
