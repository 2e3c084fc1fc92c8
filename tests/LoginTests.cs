/*
 * End-to-end login tests: each test drives a real client with text commands (click, type, wait,
 * quit) against a server holding a "tester" player, then checks both the frames the server
 * received and what the client's screen shows. Most checks poll with waitUntil and pass the
 * client's output as the failure message, so a failed wait shows the client's log. Covered paths
 * include the sign-in form, reconnecting after a dropped or silent socket, rejoining a game seat,
 * the saved prefs file behind remember-me and autologin, and the alternative ways in such as
 * guest, sign-up and third-party tokens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GameServer;
using Xunit;
using static Client;

public class LoginTests
{
	// The login form, as a player fills it in; waits until the client has signed in.
	static void signIn(Client client, string name, string password, bool rememberMe = false)
	{
		// The output length before the clicks is passed to waitForOutput, so an "event
		// gameStarted" left from an earlier sign-in cannot end the wait.
		int from = client.output.Length;
		client.send("click MainMenu clickLogin");
		client.send("type pLoginName " + name);
		client.send("type pLoginPassword " + password);
		// The toggle is set to the given value rather than clicked, so its previous state does not
		// matter; the bool is written as "True" or "False".
		client.send("click Toggle@pLoginRememberMe set_isOn " + rememberMe);
		client.send("click MainMenu clickLoginButton");
		Assert.True(client.waitForOutput("event gameStarted", 20, from), client.output);
	}

	[Fact]
	public void connectAnswersPingsAndReconnectsWhenTheServerDrops() => run(server =>
	{
		using (Client client = start(server, 1))
		{
			signIn(client, "tester", "password");
			Session first = sessionOf(server, "tester");
			first.Send("{\"message\":\"ping\"}");
			// Exactly one pingResult shows the client answered the server-pushed ping from this
			// session.
			Assert.True(waitUntil(() => count(server, "pingResult") == 1), client.output);

			first.Drop();
			// A new socket, the version check again, and the same login again (loginBack).
			Assert.True(waitUntil(() => count(server, "login") == 2, 30), client.output);
			// Both the version check and the login are counted twice: the reconnect repeats the
			// whole handshake, not just the login.
			Assert.Equal(2, count(server, "checkClientVersion"));
			// The reconnect must create a new Session object; finding the dropped one again would
			// not count.
			Assert.True(waitUntil(() => sessionOf(server, "tester") != null && sessionOf(server, "tester") != first));
			// The first and last login frames must be identical, so the reconnect reuses the same
			// credentials.
			Assert.Equal(server.Received.FindAll(m => m.Contains("\"login\""))[0], server.Received.FindLast(m => m.Contains("\"login\"")));
		}
	});

	[Fact]
	public void afterASilencePastTheTimeoutTheClientReconnectsAndAnswersPings() => run(server =>
	{
		using (Client client = start(server, 1))
		{
			signIn(client, "tester", "password");
			// The server stops answering; after 45 s of silence the client opens a new socket and logs in again.
			sessionOf(server, "tester").Silent = true;
			// The 80 s limit leaves room for the 45 s silence plus the time to reconnect and log
			// in.
			Assert.True(waitUntil(() => count(server, "login") == 2, 80), client.output);
			Assert.True(waitUntil(() => sessionOf(server, "tester") != null));
			// pingResults from before the silence are counted first, so the wait needs a new
			// answer from the new session.
			int pings = count(server, "pingResult");
			sessionOf(server, "tester").Send("{\"message\":\"ping\"}");
			Assert.True(waitUntil(() => count(server, "pingResult") > pings), client.output);
		}
	});

	[Fact]
	public void inAGameTheReconnectRejoinsTheSeatAndTheGameGoesOn() => run(server =>
	{
		using (Client client = start(server, 1))
		{
			signIn(client, "tester", "password");
			Session first = sessionOf(server, "tester");
			server.Game.StartGame(new List<Session> { first }, 1, null);
			// The table is taken through the first session so the new session can later be checked
			// to reach the same object.
			Table table = server.Game.TableOf(first);
			Assert.True(waitUntil(() => client.screen().Contains("txt_button0: End Turn"), 30), client.output);
			// The socket drops as the player's End Turn arrives: it is taken, but the frame it brings is lost.
			server.MessageReceived += (s, name, text) => { if (name == "uiMultiSelectResponse" && s == first) s.Drop(); };
			client.send("click GamePlayHudButtons clickButton button0");
			// The client logs in with "reconnect":true and sends the same answer again 2 s later.
			Assert.True(waitUntil(() => count(server, "uiMultiSelectResponse") == 2, 30), client.output);
			Assert.Contains("\"reconnect\":true", server.Received.FindLast(m => m.Contains("\"login\"")));
			List<string> answers = server.Received.FindAll(m => m.Contains("\"uiMultiSelectResponse\""));
			Assert.Equal(answers[0], answers[1]);
			Session second = sessionOf(server, "tester");
			Assert.NotSame(first, second);
			Assert.Same(table, server.Game.TableOf(second));
			// The lost frame reaches the new session; the next End Turn is taken there, the repeat was not.
			Assert.True(waitUntil(() => client.screen().Contains("Turn 2 - tester"), 20), client.output);
			client.send("click GamePlayHudButtons clickButton button0");
			// The wait on seat 1 comes first, so seat 0's count of 3 is read only after the other
			// seat has moved on.
			Assert.True(waitUntil(() => table.Seats[1].Turns == 2), client.output);
			Assert.Equal(3, table.Seats[0].Turns);
			Assert.True(waitUntil(() => client.screen().Contains("Turn 3 - tester"), 20), client.output);
		}
	});

	[Fact]
	public void loginShowsAWrongPasswordAndKeepsNothingWithoutRememberMe() => run(server =>
	{
		using (Client client = start(server, 1))
		{
			client.send("click MainMenu clickLogin");
			// Submitting the empty form shows a prompt without contacting the server; the login
			// count of 1 below confirms it sent nothing.
			client.send("click MainMenu clickLoginButton");
			Assert.Contains("Please enter your username and password.", client.screen());

			client.login("tester", "wrong");
			Assert.True(waitUntil(() => count(server, "login") == 1));
			client.send("wait 1");
			Assert.Contains("Incorrect user name or password.", client.screenWith("Incorrect user name or password."));
			// A refused login leaves no session for the name.
			Assert.Null(sessionOf(server, "tester"));

			signIn(client, "tester", "password");
			Assert.Contains("pPlayerName: tester", client.screen());
			// Quitting makes the client write its prefs file, which the test waits for before
			// reading it.
			client.send("quit");
			Assert.True(waitUntil(() => File.Exists(client.prefsPath)));
			Assert.DoesNotContain("user_password", File.ReadAllText(client.prefsPath));
		}
	});

	[Fact]
	public void rememberMeKeepsTheCredentialsEncryptedAndTheNextStartLogsIn() => run(server =>
	{
		string prefs;
		using (Client client = start(server, 1))
		{
			prefs = client.prefsPath;
			signIn(client, "tester", "password", true);
		}
		// The file is read after the first client is disposed; it marks autologin and holds a
		// user_password entry, yet neither the password nor the name appears as plain quoted text.
		string saved = File.ReadAllText(prefs);
		Assert.Contains("\"autologin\": \"login\"", saved);
		Assert.Contains("user_password", saved);
		Assert.DoesNotContain("\"password\"", saved);
		Assert.DoesNotContain("\"tester\"", saved);

		// Started with the saved prefs, the second client logs in by itself; the count of 2
		// includes the first client's login.
		using (Client client = start(server, 2, prefs))
		{
			Assert.True(waitUntil(() => count(server, "login") == 2), client.output);
			// The server receives the plain credentials that the client restored from the file.
			Assert.Contains("\"name\":\"tester\", \"password\":\"password\"", server.Received.FindLast(m => m.Contains("\"login\"")));
			Assert.True(waitUntil(() => sessionOf(server, "tester") != null), client.output);
		}
	});

	[Fact]
	public void aRefusedAutologinForgetsTheSavedCredentials() => run(server =>
	{
		string prefs;
		using (Client client = start(server, 1))
		{
			prefs = client.prefsPath;
			signIn(client, "tester", "password", true);
		}
		// Changing the password on the server makes the saved credentials fail on the next start.
		server.Lobby.FindPlayer("tester").Password = "changed";
		using (Client client = start(server, 2, prefs))
		{
			Assert.True(waitUntil(() => count(server, "login") == 2), client.output);
			client.send("wait 1");
			Assert.Contains("Incorrect user name or password.", client.screenWith("Incorrect user name or password."));
			// The client clears the file after the refusal, so it is polled, and its content is
			// shown if the wait fails.
			Assert.True(waitUntil(() => !File.ReadAllText(prefs).Contains("user_password")), File.ReadAllText(prefs));
			Assert.DoesNotContain("autologin", File.ReadAllText(prefs));
		}
	});

	[Fact]
	public void aNewPlayerPlaysAsAGuestFromTheWelcomePopup() => run(server =>
	{
		using (Client client = start(server, 1))
		{
			// The welcome popup's button logs in as a guest without any form; the server names
			// that guest Guest1 and the login frame carries an appleId field.
			client.send("click NotificationUI clickAdventures");
			Assert.True(waitUntil(() => sessionOf(server, "Guest1") != null), client.output);
			Assert.Contains("\"appleId\":\"", server.WaitForMessage("login", 1000));
			Assert.True(sessionOf(server, "Guest1").Player.IsGuest);
			Assert.Contains("pPlayerName: Guest1", client.screenWith("pPlayerName: Guest1"));
		}
	});

	[Fact]
	public void signOutEndsTheSession() => run(server =>
	{
		using (Client client = start(server, 1))
		{
			signIn(client, "tester", "password");
			client.send("click MainMenu clickSignOut");
			Assert.True(waitUntil(() => sessionOf(server, "tester") == null), client.output);
			client.send("wait 1");
			// Once signed out, the client shows a guest name in place of the player.
			Assert.Contains("pPlayerName: Guest", client.screen());
		}
	});

	[Fact]
	public void signingInElsewhereSignsTheFirstClientOut() => run(server =>
	{
		using (Client first = start(server, 1))
		using (Client second = start(server, 2))
		{
			signIn(first, "tester", "password");
			Session firstSession = sessionOf(server, "tester");
			signIn(second, "tester", "password");
			// The first client is told and signs out; the second one stays signed in.
			Assert.True(waitUntil(() => count(server, "logout") == 1), first.output);
			Assert.Contains("You have signed in on another device.", first.screen());
			// Its menu button closes the notice, text and all.
			first.send("click NotificationUI clickMenu");
			Assert.DoesNotContain("another device", first.screenWith("pPlayerName: Guest"));
			// Both clients keep a session, yet only one of them is found for "tester".
			Assert.Equal(2, server.Sessions.Count);
			Assert.NotNull(sessionOf(server, "tester"));
		}
	});

	[Fact]
	public void profileAndAvatarChangesAreKeptAndTheSavedSignInFollows() => run(server =>
	{
		string prefs;
		// The Player object is kept because the profile change renames it, after which looking it
		// up as "tester" would fail.
		Player tester = server.Lobby.FindPlayer("tester");
		using (Client client = start(server, 1))
		{
			prefs = client.prefsPath;
			signIn(client, "tester", "password", true);

			client.send("click MainMenu clickProfile");
			client.send("type pProfileName knight");
			client.send("type pProfileEmail knight@example.org");
			client.send("type pProfilePassword swords");
			client.send("click MainMenu clickSaveProfile");
			Assert.True(waitUntil(() => tester.Name == "knight"), client.output);
			Assert.Equal("knight@example.org", tester.Email);
			Assert.Equal("swords", tester.Password);
			client.send("wait 1");
			Assert.Contains("pPlayerName: knight", client.screen());

			client.send("click MainMenu clickChangeAvatar");
			client.send("click MenuSelectYourAvatar clickRight");
			client.send("click MenuSelectYourAvatar clickOK");
			// Stepping right once and confirming picks an avatar other than the default.
			Assert.True(waitUntil(() => tester.AvatarId != Lobby.DefaultAvatarId), client.output);
		}
		using (Client client = start(server, 2, prefs))
		{
			Assert.True(waitUntil(() => sessionOf(server, "knight") != null), client.output);
			// The saved sign-in carries the new name and password, so the file follows the profile
			// change.
			Assert.Contains("\"name\":\"knight\", \"password\":\"swords\"", server.Received.FindLast(m => m.Contains("\"login\"")));
		}
	});

	[Fact]
	public void forgotPasswordAnswersKnownAndUnknownAddresses() => run(server =>
	{
		// Only this address is known to the server, so the second request succeeds and the first
		// does not.
		server.Lobby.FindPlayer("tester").Email = "tester@example.org";
		using (Client client = start(server, 1))
		{
			client.send("click MainMenu clickForgotPassword");
			client.send("type pForgotPasswordEmail nobody@example.org");
			client.send("click MainMenu clickForgotPasswordButton");
			Assert.True(waitUntil(() => count(server, "forgotPassword") == 1));
			client.send("wait 1");
			Assert.Contains("No account uses that e-mail address.", client.screen());

			client.send("click MainMenu clickForgotPassword");
			client.send("type pForgotPasswordEmail tester@example.org");
			client.send("click MainMenu clickForgotPasswordButton");
			Assert.True(waitUntil(() => count(server, "forgotPassword") == 2));
			client.send("wait 1");
			Assert.Contains("An e-mail to reset your password has been sent.", client.screen());
		}
	});

	[Fact]
	public void signUpAsksOnceForAnEmailThenSignsTheNewPlayerIn() => run(server =>
	{
		using (Client client = start(server, 1))
		{
			client.send("click MainMenu clickSignUp");
			// "tester" already exists, so this first sign-up is refused.
			client.send("type pSignUpName tester");
			client.send("type pSignUpPassword secret");
			client.send("type pSignUpEmail x@example.org");
			client.send("click MainMenu clickSignUpButton");
			Assert.True(waitUntil(() => count(server, "signUp") == 1));
			client.send("wait 1");
			Assert.Contains("That username is taken.", client.screen());

			client.send("click MainMenu clickSignUp");
			client.send("type pSignUpName rookie");
			// An empty e-mail makes the client show the popup instead of sending; the final signUp
			// count of 2 shows the popup step sent nothing itself.
			client.send("type pSignUpEmail ");
			client.send("click MainMenu clickSignUpButton");
			// No e-mail: the popup asks for one; Add Email goes back to the form.
			client.send("click NotificationUI clickEmailIOSAddEmail");
			client.send("type pSignUpEmail rookie@example.org");
			client.send("click MainMenu clickSignUpButton");
			Assert.True(waitUntil(() => sessionOf(server, "rookie") != null), client.output);
			Assert.Equal("rookie@example.org", server.Lobby.FindPlayer("rookie").Email);
			Assert.Equal(2, count(server, "signUp"));
		}
	});

	[Fact]
	public void facebookSignInLogsInThroughLoginPlayer() => run(server =>
	{
		using (Client client = start(server, 1))
		{
			// The test token is handed to the Facebook layer before its login button is used.
			client.send("click FB SetTestLogin fb-token-1");
			client.send("click DomFacebook loginFacebook");
			// If no loginPlayer frame arrives within 20 s, the ?? makes the assertion fail with
			// the client's output.
			Assert.Contains("\"authorizationAgent\":\"facebook\", \"fbtoken\":\"fb-token-1\"", server.WaitForMessage("loginPlayer", 20000) ?? client.output);
			Assert.True(waitUntil(() => server.Sessions.Exists(s => s.Player != null && s.Player.FacebookToken == "fb-token-1")), client.output);
			client.send("quit");
			// After quitting, the prefs remember Facebook as the autologin method.
			Assert.True(waitUntil(() => File.ReadAllText(client.prefsPath).Contains("\"autologin\": \"facebook\"")));
		}
	});

	[Fact]
	public void theWebPageSignsInWithTheAuthenticatorItHandsOn() => run(server =>
	{
		// The new player's Facebook token is what the page hands on below; the prefs file is
		// written by hand under a fresh temp name so the client starts in Facebook autologin.
		Player fan = server.Lobby.AddPlayer("fan", "pw");
		fan.FacebookToken = "fb-token-2";
		string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
		File.WriteAllText(prefs, "{\"autologin\":\"facebook\"}");
		using (Client client = start(server, 1, prefs))
		{
			// Autologin asks the page, which answers through JavascriptLogin.
			Assert.True(client.waitForOutput("MF.fetchLogin"), client.output);
			client.send("click JavascriptLogin setAuthenticator , \"fbtoken\":\"fb-token-2\"");
			Assert.True(waitUntil(() => sessionOf(server, "fan") != null), client.output);
			// The token handed over by the page reaches the server as the login's secret.
			Assert.Contains("\"secret\":\"fb-token-2\"", server.WaitForMessage("login", 1000));

			// With a local auth token set, updatePlayer makes the client ask getPlayer with that
			// token.
			client.send("click JavascriptLogin setAuthToken , \"authAgent\":\"local\",\"token\":\"" + fan.Token + "\"");
			client.send("click JavascriptLogin updatePlayer x");
			Assert.Contains("\"token\":\"" + fan.Token + "\"", server.WaitForMessage("getPlayer", 20000) ?? client.output);
		}
	});
}
