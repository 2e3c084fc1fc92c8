using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;
using static Client;

public class CampaignTests
{
	// ---- through the client ----

	/// <summary>Waits for the lobby, then signs in from the welcome popup (tester) or, with guest, opens
	/// the campaign from it (which signs in a guest).</summary>
	static void begin(Client client, Server server, bool guest = false)
	{
		// The lobby's ducat-tier request is the sign that the client process has started and
		// reached the lobby; the long timeout covers process start-up.
		Assert.NotNull(server.WaitForMessage("getDucatsTiers", 60000));
		client.send("wait 2");
		if (guest)
		{
			// A guest has no form to fill: opening the campaign from the popup signs the guest in.
			client.send("click NotificationUI clickAdventures");
		}
		else
		{
			client.send("click NotificationUI clickSignIn");
			client.login("tester", "password");
		}
		// Both paths end with a login message at the server, so the map can be awaited next.
		Assert.NotNull(server.WaitForMessage("login", 20000));
	}

	/// <summary>Opens an act's sub-map from the map and presses a level button.</summary>
	static void openLevel(Client client, Server server, string area, int level)
	{
		// The map shows only after the owned expansions are asked for; waiting for the tutorial
		// banner makes sure the area objects exist before the click. For area "base1" and level 1,
		// it clicks CampaignMapArea@base1, waits for a path holding "subMap/level1/", then clicks
		// Button@level1.
		Assert.NotNull(server.WaitForMessage("getOwnedExpansions", 20000));
		client.screenWith("tutorial1Banner");
		client.send("click CampaignMapArea@" + area + " OnMouseUpAsButton");
		client.screenWith("subMap/level" + level + "/");
		client.send("click Button@level" + level);
	}

	/// <summary>
	/// Matches by the Player object taken from server.Lobby, whereas Client.sessionOf matches by
	/// name.
	/// </summary>
	static Session sessionOf(Server server, Player p) { return server.Sessions.Find(s => s.Player == p); }

	[Fact]
	public void mapShowsOwnedAreasAndProgressFromTheServer()
	{
		run(server =>
		{
			// The server state is set before the client connects. With Seaside owned and levels 1
			// to 3 of Base act 1 won, the base banner counts 3/20 and the seaside banner 0/20.
			// Intrigue is not owned and gets no banner.
			Player p = server.Lobby.FindPlayer("tester");
			p.OwnedSets.Add("Seaside");
			for (int level = 1; level <= 3; level++) server.Campaign.LevelWon(p, "Base", 1, level);
			using (Client client = new Client(server.Port))
			{
				begin(client, server);
				client.send("click MainMenu clickAdventures");
				string screen = client.screenWith("base1Banner/progress/counter: 3/20");
				Assert.Contains("base1Banner/progress/counter: 3/20", screen);
				Assert.Contains("seaside1Banner/progress/counter: 0/20", screen);
				Assert.DoesNotContain("intrigue1Banner", screen);
				// A sub-map marks the levels done in its own act, not in the act opened before it.
				client.send("click CampaignMapArea@base1 OnMouseUpAsButton");
				client.screenWith("Base - Act 1");
				// value returns the "= ..." line printed by the get_sprite click. Base's first
				// level was won above, so it shows the complete sprite, while Seaside's shows the
				// plain one.
				Assert.Contains("= levelButtonCompleteSprite", value(client, "click Image@level_icon get_sprite"));
				client.send("click CampaignMap clickCloseSubMap");
				client.send("click CampaignMapArea@seaside1 OnMouseUpAsButton");
				client.screenWith("Seaside - Act 1");
				Assert.Contains("= levelButtonSprite", value(client, "click Image@level_icon get_sprite"));
				client.send("click CampaignMap clickCloseSubMap");
				// A locked set leads a player to its store page.
				client.send("click CampaignMap OnLockedIconClick Intrigue");
				// Intrigue is not owned by this player, so the locked icon's click shows the
				// purchase message.
				Assert.Contains("you must purchase the Intrigue set", client.screenWith("you must purchase"));
			}
		});
	}

	[Fact]
	public void guestSeesPleaseLogInForALockedSet()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				begin(client, server, true);
				// The guest's login carries an "appleId" field, unlike the tester's form login.
				Assert.Contains("\"appleId\"", server.WaitForMessage("login", 1000));
				Assert.NotNull(server.WaitForMessage("getOwnedExpansions", 20000));
				client.send("wait 2");
				string screen = client.screenWith("base1Banner");
				// A guest with no progress sees only act 1 of Base.
				Assert.Contains("pPlayerName: Guest", screen);
				Assert.DoesNotContain("base2Banner", screen);
				client.send("click CampaignMap OnLockedIconClick Intrigue");
				Assert.Contains("pPleaseLoginText: Please sign in or sign up to continue.", client.screenWith("pPleaseLoginText"));
				client.send("click MainMenu clickLogin");
				// Signing in from the main menu takes the please-login text off the screen.
				Assert.DoesNotContain("pPleaseLoginText", client.screen());
			}
		});
	}

	[Fact]
	public void levelShowsThePreScreenAndPlaysItsKingdom()
	{
		run(server =>
		{
			// Seek and challenge settings from an earlier run, whose tabs this run does not open.
			string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
			// The file is passed to the client through CLIENT_PREFS before it starts. Both values
			// are read back at the end, after the client has left the lobby and written its prefs.
			File.WriteAllText(prefs, "{\"seek_numberOfPlayers\":\"[2,0,0]\",\"ChallengePlayer.player0\":\"bob\"}");
			using (Client client = new Client(server.Port, prefs))
			{
				begin(client, server);
				client.send("click MainMenu clickAdventures");
				openLevel(client, server, "base1", 1);
				string screen = client.screenWith("CampaignPreScreen(Clone)/title");
				Assert.Contains("CampaignPreScreen(Clone)/title: Base: Act 1, Game 1", screen);
				Assert.Contains("botName: Lord Rattington", screen);
				Assert.Contains("Card: chapel", screen);
				client.send("click Button@playButton");
				// The play request names the level chosen on the sub-map.
				Assert.Contains("\"level\":1", server.WaitForMessage("playCampaign", 20000));
				Assert.Contains("GamePlayHud", client.screenWith("supply.chapel"));
				Table t = server.Game.TableOf(sessionOf(server, server.Lobby.FindPlayer("tester")));
				// Both kingdoms are joined with commas so that the server table's "kingdom" option
				// and the campaign's list for Base act 1 game 1 compare as single strings.
				Assert.Equal(string.Join(",", Campaign.Kingdom("Base", 1, 1)), string.Join(",", t.Options["kingdom"].AsArray()));
				// Leaving the lobby keeps them.
				JsonNode saved = JsonNode.Parse(File.ReadAllText(prefs));
				Assert.Equal("[2,0,0]", saved["seek_numberOfPlayers"].GetValue<string>());
				Assert.Equal("bob", saved["ChallengePlayer.player0"].GetValue<string>());
			}
		});
	}

	[Fact]
	public void refusedLevelShowsTheServersMessage()
	{
		run(server =>
		{
			Player p = server.Lobby.FindPlayer("tester");
			p.OwnedSets.Add("Seaside");
			using (Client client = new Client(server.Port))
			{
				begin(client, server);
				client.send("click MainMenu clickAdventures");
				// Act 2 before act 1 is mastered.
				openLevel(client, server, "base2", 1);
				// The server refuses act 2 while act 1 is not mastered, and the client shows its
				// text.
				Assert.Contains("Finish act 1 of Base first.", client.screenWith("Finish act 1"));
				// A set given up between the level's data and its play (code 19: "title:message").
				client.send("click NotificationUI Close");
				client.send("click CampaignMap clickCloseSubMap");
				client.send("click CampaignMapArea@seaside1 OnMouseUpAsButton");
				client.screenWith("Seaside - Act 1");
				client.send("click Button@level1");
				client.screenWith("Seaside: Act 1, Game 1");
				// The set is taken away only after the pre-screen has loaded, so the refusal comes
				// on play. The server's message is shown as title and text, and no table is made
				// for the player.
				p.OwnedSets.Remove("Seaside");
				client.send("click Button@playButton");
				string screen = client.screenWith("You do not own Seaside");
				Assert.Contains("Locked Campaign", screen);
				Assert.Contains("You do not own Seaside yet.", screen);
				Assert.Null(server.Game.TableOf(sessionOf(server, p)));
			}
		});
	}

	[Fact]
	public void wonLevelMovesProgressOnForAGuest()
	{
		run(server =>
		{
			// With one turn allowed, the game ends as soon as the player ends the first turn.
			server.Campaign.TurnLimit = 1;
			using (Client client = new Client(server.Port))
			{
				begin(client, server, true);
				openLevel(client, server, "base1", 1);
				client.screenWith("CampaignPreScreen(Clone)/title");
				client.send("click Button@playButton");
				client.screenWith("Play Treasures");
				// Two Coppers at least buy an Estate: 4 points to the bot's 3 when the one turn is up.
				client.send("click UISend uiMultiSelectResponseButton playTreasures");
				client.send("wait 1");
				client.send("click UISend uiMultiSelectResponse {\"area\":{\"name\":\"supply\",\"supplyDeck\":\"estate\"}}");
				client.send("wait 1");
				client.send("click UISend uiMultiSelectResponseButton endTurn");
				Assert.Contains("You Win!", client.screenWith("You Win!"));
				Player guest = server.Lobby.Players.Find(x => x.IsGuest);
				// Winning level 1 moves the guest's next level in Base act 1 to 2.
				Assert.Equal(2, server.Campaign.NextLevel(guest, "Base", 1));
				client.send("wait 1");
				// A guest's progress is also kept in the client's prefs file as a JSON string. The
				// preceding wait gives the client time to write it.
				string saved = JsonNode.Parse(File.ReadAllText(client.prefsPath))["CampaignProgressManager.localProgress"].GetValue<string>();
				Assert.Equal("[{\"set\":\"Base\", \"act\":1, \"level\":2}]", saved);
				// Continue returns to the map, which shows the new progress.
				client.send("click GamePlayGameOver clickContinue");
				Assert.Contains("base1Banner/progress/counter: 1/20", client.screenWith("counter: 1/20"));
			}
		});
	}

	[Fact]
	public void favorsTakeExtraTurnsAndBuyMore()
	{
		run(server =>
		{
			Player p = server.Lobby.FindPlayer("tester");
			using (Client client = new Client(server.Port))
			{
				begin(client, server);
				client.send("click MainMenu clickAdventures");
				openLevel(client, server, "base1", 1);
				// Each press of the favors button adds one extra turn. After two, the same button
				// offers to buy ten favors.
				Assert.Contains("You have 2 favors to use for extra turns", client.screenWith("favorText"));
				client.send("click CampaignPreScreen ClickFavorsButton");
				client.send("click CampaignPreScreen ClickFavorsButton");
				string screen = client.screenWith("2 Extra Turns");
				Assert.Contains("ducatsBtnText: Purchase 10 Favors", screen);
				// Buying ten goes to the billing service, which answers unpaid: nothing reaches the server.
				client.send("click CampaignPreScreen ClickFavorsButton");
				client.send("wait 1");
				Assert.DoesNotContain("verifyAppleReceipt", server.ReceivedNames);
				// What the server answers to a paid purchase of ten, and to a favor bought for a ducat.
				server.Campaign.AddFavors(p, 11);
				Session s = sessionOf(server, p);
				s.Send(new JsonObject { ["message"] = "standalonePurchaseResult", ["result"] = "OK", ["ducats"] = 4 });
				Assert.Contains("2 Extra Turns. You have 10 favors left", client.screenWith("10 favors left"));
				// One favor bought with a ducat raises the extra turns from 2 to 3.
				s.Send(new JsonObject { ["message"] = "purchaseResult", ["result"] = "OK", ["product"] = "Favor", ["ducatsPaid"] = 1, ["ducatsCost"] = 1, ["ducatsRemaining"] = 3 });
				Assert.Contains("3 Extra Turns. You have 10 favors left", client.screenWith("3 Extra Turns"));
				client.send("click Button@playButton");
				Assert.Contains("\"favors\":3", server.WaitForMessage("playCampaign", 20000));
				client.screenWith("Play Treasures");
				// The table's turn limit is the campaign limit plus the three favors sent with
				// playCampaign.
				Assert.Equal(server.Campaign.TurnLimit + 3, server.Game.TableOf(s).TurnLimit);
				Assert.Equal(10, server.Campaign.Favors(p));
			}
		});
	}

	[Fact]
	public void tutorialStepsAdvanceExitResignsAndRematchReplays()
	{
		run(server =>
		{
			using (Client client = new Client(server.Port))
			{
				begin(client, server, true);
				openLevel(client, server, "tutorial1", 1);
				client.screenWith("CampaignPreScreen(Clone)/title");
				client.send("click Button@playButton");
				client.screenWith("Play Treasures");
				// Each of the game's choices names the response the tutorial expects: each shows the next step.
				Session s = server.Sessions.Find(x => x.Player != null);
				string shown = client.screenWith("Tutorial/level1/step1");
				Assert.Contains("Tutorial/level1/step1/text: Welcome, Guest1!", shown);
				Assert.Contains("pZoomCard/pContent/Card: copper/", shown);
				// The first step goes on by itself; the next ones play a Copper, then the other treasures, then buy a Silver.
				client.send("click GamePlayHudTutorial clickContinue");
				Assert.Contains("Tutorial/level1/step2/text: Play your treasures", client.screenWith("Tutorial/level1/step2"));
				client.send("click GamePlayHudTutorial clickContinue");
				client.screenWith("Tutorial/level1/step3");
				client.send("click GamePlayHudTutorial clickContinue");
				client.screenWith("Tutorial/level1/step4");
				client.send("click GamePlayHudTutorial clickContinue");
				// A Silver in the discard shows that the tutorial's last step bought it at the
				// server. The client output is shown if it never does.
				Assert.True(waitUntil(() => server.Game.TableOf(s).Seats[0].Discard.Exists(id => id.StartsWith("silver."))), client.output);
				client.send("wait 1");
				client.send("click GamePlayHudTutorial clickExit");
				client.send("click GamePlayHudTutorial clickExitYes");
				Assert.NotNull(server.WaitForMessage("resign", 20000));
				Assert.Contains("GameOver/pTitle: Game Over", client.screenWith("GameOver/pTitle"));
				client.send("click GamePlayGameOver clickChallenge");
				// One 20-second deadline covers both loops. The rematch must send a second
				// playCampaign, with no favors, and the player's table must be a game that is not
				// over.
				DateTime end = DateTime.UtcNow.AddSeconds(20);
				while (server.ReceivedNames.FindAll(n => n == "playCampaign").Count < 2 && DateTime.UtcNow < end) Thread.Sleep(100);
				Assert.Contains("\"favors\":0", server.Received.FindLast(m => m.Contains("\"playCampaign\"")));
				while (server.Game.TableOf(s).Over && DateTime.UtcNow < end) Thread.Sleep(100);
				Assert.False(server.Game.TableOf(s).Over);
			}
		});
	}
}
