using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GameServer;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The start program (Host) run as its own process against a server stand-in, fed typed
/// commands on its standard input; its output is kept for the test to read.</summary>
public sealed class Client : IDisposable
{
	readonly Process pProcess;
	readonly StringBuilder pOutput = new StringBuilder();
	public readonly string prefsPath;

	public Client(int port, string prefs = null)
	{
		prefsPath = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
		};
		info.Environment["GAME_SERVER"] = "127.0.0.1:" + port;
		info.Environment["CLIENT_PREFS"] = prefsPath;
		pProcess = Process.Start(info);
		pProcess.OutputDataReceived += (s, e) => { if (e.Data != null) lock (pOutput) pOutput.Append(e.Data).Append('\n'); };
		pProcess.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (pOutput) pOutput.Append(e.Data).Append('\n'); };
		pProcess.BeginOutputReadLine();
		pProcess.BeginErrorReadLine();
	}

	public string output { get { lock (pOutput) return pOutput.ToString(); } }

	public void send(string command)
	{
		pProcess.StandardInput.WriteLine(command);
		pProcess.StandardInput.Flush();
	}

	/// <summary>Waits until the output holds the text (after the given offset); returns whether it did.</summary>
	public bool waitForOutput(string text, int seconds = 30, int from = 0)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (output.IndexOf(text, Math.Min(from, output.Length), StringComparison.Ordinal) < 0)
		{
			if (DateTime.UtcNow > end || pProcess.HasExited) return false;
			Thread.Sleep(50);
		}
		return true;
	}

	/// <summary>Fills in and sends the lobby's login form, as a player would.</summary>
	public void login(string name, string password)
	{
		send("click MainMenu clickLogin");
		send("type pLoginName " + name);
		send("type pLoginPassword " + password);
		send("click MainMenu clickLoginButton");
	}

	/// <summary>What the client's screen shows now.</summary>
	public string screen()
	{
		int from = output.Length;
		send("screen");
		waitForOutput("\n---\n", 10, from);
		string text = output.Substring(from);
		int start = text.IndexOf("--- screen\n", StringComparison.Ordinal);
		int end = text.IndexOf("\n---\n", StringComparison.Ordinal);
		return start < 0 || end < start ? text : text.Substring(start + 11, end - start - 10);
	}

	/// <summary>The screen once it shows the text, or the last one seen when the time is up.</summary>
	public string screenWith(string text, int seconds = 30)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		string shown;
		while (!(shown = screen()).Contains(text) && DateTime.UtcNow < end) Thread.Sleep(300);
		return shown;
	}

	// ---- shared by the test classes (using static Client) ----

	public static int count(Server server, string name) { return server.ReceivedNames.FindAll(n => n == name).Count; }

	public static bool waitUntil(Func<bool> condition, int seconds = 20)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!condition())
		{
			if (DateTime.UtcNow > end) return false;
			Thread.Sleep(50);
		}
		return true;
	}

	/// <summary>Starts a client (the n-th of this server) and waits until it shows the lobby.</summary>
	public static Client start(Server server, int n, string prefs = null)
	{
		Client client = new Client(server.Port, prefs);
		Assert.True(waitUntil(() => count(server, "getDucatsTiers") >= n, 60), client.output);
		client.send("wait 2");
		return client;
	}

	public static Session sessionOf(Server server, string name)
	{
		return server.Sessions.Find(s => s.Player != null && s.Player.Name == name);
	}

	/// <summary>The id of a card of this face in the seat's hand.</summary>
	public static string card(Seat seat, string face) { return seat.Hand.First(id => id.StartsWith(face + ".")); }

	/// <summary>The "= value" line that a click on a method printed.</summary>
	public static string value(Client client, string command)
	{
		int from = client.output.Length;
		client.send(command);
		string line = null;
		waitUntil(() => (line = client.output.Substring(from).Split('\n').FirstOrDefault(l => l.StartsWith("= "))) != null, 10);
		return line;
	}

	/// <summary>Whether the server received a message holding this text.</summary>
	public static bool received(Server server, string part) { return server.Received.Any(m => m.Contains(part)); }

	/// <summary>Runs the test against a server stand-in of its own.</summary>
	public static void run(Action<Server> test)
	{
		Server server = new Server();
		server.Start(0);
		try { test(server); }
		finally { server.Stop(); }
	}

	public void Dispose()
	{
		try { if (!pProcess.HasExited) { send("quit"); if (!pProcess.WaitForExit(3000)) pProcess.Kill(true); } } catch (Exception) { }
		pProcess.Dispose();
	}
}
