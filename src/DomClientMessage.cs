/// <summary>
/// A request MessageManager keeps until its "&lt;name&gt;Result" reply arrives.
/// </summary>
public class DomClientMessage
{
	public string message;
	public CallbacksController.ServerResponseCallback callback;
	public CallbacksController.ServerResponseCallback errorCallback;
	public bool saveToResendOnDisconnect;

	/// <summary>
	/// Copies each argument into its field unchanged and checks nothing, so a null message,
	/// callback or error callback is stored as null; any check on these values must happen where
	/// they are read.
	/// </summary>
	public DomClientMessage(string message, CallbacksController.ServerResponseCallback callback,
		CallbacksController.ServerResponseCallback errorCallback, bool saveToResendOnDisconnect)
	{
		this.message = message;
		this.callback = callback;
		this.errorCallback = errorCallback;
		this.saveToResendOnDisconnect = saveToResendOnDisconnect;
	}
}
