using GameServer;
using Xunit;

public class ConnectTests
{
	[Fact]
	public void startConnectsAndPassesTheVersionCheck()
	{
		Server server = new Server();
		server.Start(0);
		try
		{
			using (Client client = new Client(server.Port))
			{
				Assert.Contains("\"clientVersion\":\"2.1.7.5\"", server.WaitForMessage("checkClientVersion", 60000) ?? client.output);
				// The ducat tiers are asked for only after the version check has passed.
				Assert.NotNull(server.WaitForMessage("getDucatsTiers", 30000));
			}
		}
		finally { server.Stop(); }
	}
}
