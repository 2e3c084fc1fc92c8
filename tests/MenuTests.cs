/*
 * Scripts a client against a test server through lobby and menu flows, then checks the client's
 * screen dump, its output text or the requests the server received. Most tests run inside run,
 * which supplies a server whose lobby players can be seeded before a client connects. The lobby
 * helper starts each client and waits for its first server request, so later commands reach a
 * loaded lobby. Tests that restart the client reuse the first client's prefs file to check what
 * was stored.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;
using static Client;

public class MenuTests
{
	// A client that has reached the lobby (scene 1), optionally logged in.
	static Client lobby(Server server, string name = null, string password = null, string prefs = null)
	{
		Client client = new Client(server.Port, prefs);
		// Blocks up to 60 seconds for the client's first request, and a null result fails the test
		// before any command is sent.
		Assert.NotNull(server.WaitForMessage("getDucatsTiers", 60000));
		client.send("wait 2");
		// With no name the client stays signed out, which the welcome-popup and startup-message
		// tests need.
		if (name != null)
		{
			client.login(name, password);
			client.send("wait 2");
		}
		return client;
	}

	[Fact]
	public void leaderboardShowsTheOwnPageAndPagesToTheTop()
	{
		run(server =>
		{
			// Ratings 100 to 1100 fill the first page with p11 down to p2 and push p1 to rank 11.
			for (int i = 1; i <= 11; i++) server.Lobby.AddPlayer("p" + i, "pw").Rating = i * 100;
			using (Client client = lobby(server, "tester", "password"))
			{
				client.send("click MainMenu clickLeaderboardView True");
				client.send("wait 1");
				string screen = client.screen();
				// tester (rating 0) is 12th: the second page of ten, with its own row.
				Assert.Contains("pLeaderboard/row1/rank: 12", screen);
				Assert.Contains("pLeaderboard/row1/playerName: tester", screen);
				// The second page holds only ranks 11 and 12, so tester's row is row1 and there is
				// no row2.
				Assert.DoesNotContain("row2/", screen);
				client.send("click Leaderboard clickToTop");
				client.send("wait 1");
				screen = client.screen();
				Assert.Contains("pLeaderboard/row0/playerName: p11", screen);
				// row9 is the tenth entry, p2 at 200, since p1 at 100 falls to the next page.
				Assert.Contains("pLeaderboard/row9/rating: 200", screen);
				// The header's own name is removed first, so any tester match left would mean the
				// own row showed on the top page.
				Assert.DoesNotContain("tester", screen.Replace("pPlayerName: tester", ""));
			}
		});
	}

	[Fact]
	public void lobbyAndGameSettingsAreReadBackAtTheNextStart()
	{
		run(server =>
		{
			string prefs;
			using (Client first = lobby(server, "tester", "password"))
			{
				// The prefs path is kept so the second client starts from the same stored
				// settings.
				prefs = first.prefsPath;
				first.send("click MainMenuOptions toggleSoundFX True");
				first.send("click MainMenu clickPlay");
				first.send("wait 1");
				first.send("click SeekGame clickBots");
				first.send("click SeekGame clickSeekGame");
				Assert.NotNull(server.WaitForMessage("seekGame", 20000));
				first.send("wait 10");
				// The game's settings panel shows the lobby's choice and keeps its own.
				int from = first.output.Length;
				first.send("click GamePlayMenuSetting setSetting");
				first.send("click Toggle@soundFXToggle get_isOn");
				// Sound effects were toggled in the lobby before the game, so True here shows that
				// choice reached the game panel.
				Assert.True(first.waitForOutput("= True\n", 20, from), first.output.Substring(from));
				// Music is set on the toggle and then the panel's handler is called, before the
				// game is left.
				first.send("click Toggle@musicToggle set_isOn True");
				first.send("click GamePlayMenuSetting onMusicToggle");
				first.send("click GamePlayMenuSetting clickExit");
			}
			using (Client second = lobby(server, null, null, prefs))
			{
				int from = second.output.Length;
				second.send("click Toggle@musicToggle get_isOn");
				second.send("click Toggle@soundFXToggle get_isOn");
				// Both toggles reading True after a restart shows the lobby change and the in-game
				// change were both stored.
				Assert.True(second.waitForOutput("= True\n= True\n", 20, from), second.output.Substring(from));
			}
		});
	}

	[Fact]
	public void startupMessageIsShownOnceAndNotToPayingPlayers()
	{
		run(server =>
		{
			server.Lobby.AddPlayer("payer", "pw").Paid = true;
			string prefs;
			using (Client first = lobby(server))
			{
				prefs = first.prefsPath;
				// The first run of an install asks for no message.
				first.send("click AATKitController mContinue");
				first.send("wait 2");
				// The first client is signed out on a fresh prefs file, so no titleText appears.
				Assert.DoesNotContain("titleText:", first.screen());
			}
			// Two days later.
			JsonNode saved = JsonNode.Parse(File.ReadAllText(prefs));
			// Moving the stored last date back two days makes the next start fall on a later day.
			saved["startupManager.lastDate"] = DateTime.Today.AddDays(-2).ToBinary().ToString();
			File.WriteAllText(prefs, saved.ToJsonString());
			using (Client client = lobby(server, "payer", "pw", prefs))
			{
				client.send("click AATKitController mContinue");
				client.send("click MainMenu clickSignOut");
				client.send("wait 2");
				client.login("tester", "password");
				client.send("wait 2");
				client.send("click AATKitController mContinue");
				client.send("wait 1");
				Assert.Contains("titleText: Welcome Back", client.screen());
				client.send("click AATKitController mContinue");
				client.send("wait 1");
				client.screen();
				// One request in all shows that neither the paying login nor the second mContinue
				// asked for a message.
				Assert.Equal(1, count(server, "getStartupMessage"));
				// The request has already arrived, so a short wait is enough to read it, and
				// firstRun false shows the saved prefs were reused.
				Assert.Contains("\"firstRun\":false", server.WaitForMessage("getStartupMessage", 1));
			}
		});
	}

	[Fact]
	public void noConnectionShowsTheEndOfServiceDialog()
	{
		// Port 0 picks a free loopback port, and stopping the listener leaves nothing listening
		// there, so the client cannot connect.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		using (Client client = new Client(port))
		{
			client.send("wait 4");
			Assert.Contains("pEndOfLifeDialog_title: ", client.screen());
			Assert.Contains("Service Has Ended", client.screen());
		}
	}

	[Fact]
	public void welcomePopupLeadsToSignInAndPlatformsPopupSavesItsChoice()
	{
		run(server =>
		{
			using (Client client = lobby(server))
			{
				int from = client.output.Length;
				// A first start with no stored sign-in welcomes the new user.
				client.send("click RectTransform@pNewUserWelcomePopup get_name");
				client.send("click NotificationUI clickSignIn");
				client.send("click RectTransform@pLoginView get_name");
				// Each get_name prints its object's name, so this exact sequence shows the welcome
				// popup first and the login view after the sign-in click.
				Assert.True(client.waitForOutput("= pNewUserWelcomePopup\n= pLoginView\n", 20, from), client.output.Substring(from));
				client.login("tester", "password");
				client.send("click NodeConnectorTest showMobilePlatformsPopup");
				client.send("click NotificationUI closeMobilePlatformsPopup");
				// Closing the popup sends a crossDevicePlayerPref request that carries
				// showMobilePlatformsPopup:0.
				Assert.Contains("showMobilePlatformsPopup:0", server.WaitForMessage("crossDevicePlayerPref", 20000));
			}
		});
	}

	[Fact]
	public void backButtonClosesTheTopScreenFirst()
	{
		run(server =>
		{
			using (Client client = lobby(server, "tester", "password"))
			{
				client.send("click MainMenu clickStore");
				client.send("wait 1");
				client.send("click StoreTopSubscriptions clickSets");
				client.send("click StoreTopSets@pSetsSubscriptions setInfo Guilds");
				Assert.Contains("pSetInfo/pTitle: Guilds", client.screen());
				client.send("click NodeConnectorTest simulateBackButton");
				string screen = client.screen();
				// The first back press closes only the set info, leaving the store menu with its
				// ducat count.
				Assert.DoesNotContain("pSetInfo/pTitle", screen);
				Assert.Contains("StoreTopMenu(Clone)/pDucats: 0", screen);
				client.send("click NodeConnectorTest simulateBackButton");
				client.send("click NodeConnectorTest simulateBackButton");
				// After two more presses no ducat count remains, so the store itself has closed.
				Assert.DoesNotContain("pDucats", client.screen());
			}
		});
	}

	[Fact]
	public void debugOverlayButtonsDriveTheClient()
	{
		run(server =>
		{
			using (Client client = lobby(server, "tester", "password"))
			{
				client.send("click NodeConnectorTest showStore");
				Assert.NotNull(server.WaitForMessage("getProducts", 20000));
				client.send("wait 1");
				client.send("click NodeConnectorTest showNotification");
				string screen = client.screen();
				Assert.Contains("StoreTopMenu(Clone)/pDucats: 0", screen);
				// The store's balance and the notification text show together, so the notification
				// opens over the store.
				Assert.Contains("messageText: asdfasdf", screen);
			}
		});
	}
}
