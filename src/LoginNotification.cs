/// <summary>
/// Notification dispatched under LOGIN_EVENT, carrying a result code, an error text and a
/// subscription-notice flag.
/// </summary>
public class LoginNotification : Notification {
	public static string EVENT_NAME = "LOGIN_EVENT";

	public int resultCode;
	public string error;
	public bool showSubscriptionNotice;

	public LoginNotification() : base(EVENT_NAME) {
		this.resultCode = 0;
		this.error = null;
		this.showSubscriptionNotice = false;
	}

    public LoginNotification(bool _showSubscriptionNotice) : base(EVENT_NAME) {
        this.resultCode = 0;
        this.error = null;
        this.showSubscriptionNotice = _showSubscriptionNotice;
    }

    /// <summary>
    /// This is the only constructor that sets resultCode and error; the other two leave them at 0
    /// and null.
    /// </summary>
    public LoginNotification(int _resultCode, string _error) : base(EVENT_NAME) {
		this.resultCode = _resultCode;
		this.error = _error;
		this.showSubscriptionNotice = false;
	}
}
