/// <summary>
/// Notification dispatched under LOGOUT_EVENT, with a flag saying whether another client caused the
/// sign-out.
/// </summary>
public class LogoutNotification : Notification {
	public static string EVENT_NAME = "LOGOUT_EVENT";

	public bool signedOutByAnotherClient;

	public LogoutNotification(bool _signedOutByAnotherClient) : base(EVENT_NAME) {
		this.signedOutByAnotherClient = _signedOutByAnotherClient;
	}
}
