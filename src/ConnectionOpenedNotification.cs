/// <summary>
/// Notification with no extra data, dispatched under the CONNECTION_OPENED_EVENT id.
/// </summary>
public class ConnectionOpenedNotification : Notification {
	public static string EVENT_NAME = "CONNECTION_OPENED_EVENT";

	public ConnectionOpenedNotification() : base(EVENT_NAME) {}

}
