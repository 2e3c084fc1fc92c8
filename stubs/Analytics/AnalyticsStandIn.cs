// Stand-in for the analytics service: there is no analytics server here, so each event the client
// reports is only written to the log.
public static class AnalyticsStandIn
{
	public static void sendEvent(string eventName, string parameters)
	{
		UnityEngine.Debug.Log("Analytics event " + eventName + ": " + parameters);
	}
}
