/// <summary>
/// Notification dispatched under GAME_MESSAGE_RECEIVED_EVENT, carrying the sequence number passed
/// to its constructor.
/// </summary>
public class GameMessageReceivedNotification : Notification {

	public static string EVENT_NAME = "GAME_MESSAGE_RECEIVED_EVENT";

	public int sequenceNumber;

	public GameMessageReceivedNotification(int _sequenceNumber) : base(EVENT_NAME) {
		this.sequenceNumber = _sequenceNumber;
	}
}
