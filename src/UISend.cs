using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

// This is the class that sends messages back to the controller
public class UISend : MonoBehaviour 
{
	private NodeConnector conn;
	private string lastParametersSent;
	
	void Start()
	{
		conn = DomClient.i().conn;
		NotificationManager.addListener(GameMessageReceivedNotification.EVENT_NAME, gameMessageHandler);
	}
	
	void OnDestroy()
	{
		NotificationManager.removeListener(GameMessageReceivedNotification.EVENT_NAME, gameMessageHandler);
	} 
	
	private void messageReceived()
	{		
		DomClient.i().setWaitingForResponse(false);
		DomClient.i().conn.clearLastSend();
		NotificationUI.HideLoadingIndicator(true);
	}
	
	public void gameMessageHandler(Notification notif)
	{
		messageReceived();
	}
	
	public bool isClickables(string name)
	{		
		string clickable = DomClient.i().nodeReceive.getClickables(name);
		
		if (clickable == string.Empty) return false;		
		
		uiMultiSelectResponse(clickable);
		return true;
	}

	public string uiMultiSelectCardDestination(string name)
	{
		string cardMove = DomClient.i().nodeReceive.getCardDestination(name);
		if (cardMove == string.Empty) {
			return string.Empty;
		}
		var data = JSON.Parse(cardMove);
		var destinationAreaName = data["destination"]["area"]["name"].Value;
		if (data["destination"]["area"]["playerIndex"].Value != string.Empty) {
			// The server's player index goes through the possession mapping and then the seat
			// swap, so it matches the local zone numbering.
			destinationAreaName = destinationAreaName + "." + DomClient.i().nodeReceive.getSwapPlayer(DomClient.i().nodeReceive.getPossesionPlayer(data["destination"]["area"]["playerIndex"].AsInt));
		}
		if (destinationAreaName == "supply") {
			destinationAreaName = destinationAreaName + "." + data["destination"]["area"]["supplyDeck"].Value;
		}

		// The move animation delays the paying phase when enabled.
		// However, we need the card to stay at the source position until the flight animation has begun.
		bool trashPause = DomClient.i().nodeReceive.pTrashPause;
		// The pause flag is forced on while the card flies and restored afterward by
		// delayMoveCard.
		DomClient.i().nodeReceive.pTrashPause = true;
		uiMultiSelectResponseDraggable(cardMove);
		StartCoroutine(delayMoveCard(trashPause));
		return destinationAreaName;
	}

	private IEnumerator delayMoveCard(bool trashPause)
	{
		// Waits one fly duration plus 0.1 s, so the restore comes only after the flight animation
		// has started.
		yield return new WaitForSeconds(DomSetting.getFlyDuration() + 0.1f);
		// The old value is put back only if the flag is still on, so a reset made elsewhere during
		// the wait is kept.
		if (DomClient.i().nodeReceive.pTrashPause) {
			DomClient.i().nodeReceive.pTrashPause = trashPause;
		}
	}
	
	public bool uiMultiSelectResponseCard(string name, string destination)
	{
		string cardMove = DomClient.i().nodeReceive.getCardMove(name, destination);
		
		if (cardMove == string.Empty) return false;
		
		uiMultiSelectResponseDraggable(cardMove);	
		return true;
	}
	
	public void uiMultiSelectResponseButton(string idButton)
	{
		uiMultiSelectResponse("{\"id\":\"" + idButton + "\"}");
	}
	
	public void uiMultiSelectResponseButtons(List<string> ids)
	{
		string data = "{\"ids\":[";
		int total = ids.Count;
		for (int i = 0; i < total; i++)
		{
			// Builds {"ids":["a","b"]}; an empty list gives {"ids":[]}. The ids are not escaped.
			if (i > 0) data += ",";
			data += "\"" + ids[i] + "\"";
		}
		data += "]}";
		
		uiMultiSelectResponse(data);
	}
	
	public void uiMultiSelectResponseDraggable(string data)
	{		
		uiMultiSelectResponse(data);
	}
	
	// A clickable player card is clicked, we send information back to the controller for the next action
	// This function is at UI Handle because it needs access to many components of the client
	public void uiMultiSelectResponse(string data)
	{
		// Clean up visual after selecting, so we don't see any old state after mundane combos are processed too fast
		GamePlayHud.i().pCardManager.supplyPlus(new List<string>()); // Will set all supply counters without a plus
		// Stale highlights and pending card moves are cleared before sending, so the table shows
		// no old targets while the answer is in flight.
		DomClient.i().nodeReceive.clearCardsMoves();
		GamePlayHud.i().pCardManager.pZones["hand.0"].setHighlightDestination(); // Hide all destination target
		GamePlayHud.i().pCardManager.pZones["play"].setHighlightDestination(); // Hide all destination target
		GamePlayHud.i().pCardManager.pZones["deck.0"].setHighlightDestination(); // Hide Deck target destination

		if (data.Contains("\"card\":\"borderVillage") && data.Contains("\"source\":{\"area\":{\"name\":\"globalRevealBlackMarket\"}}, \"destination\":{\"area\":{\"name\":\"discard\""))
		{
			GamePlayHud.i().clickGlobalRevealBlackMarket();
		}

		string sequenceNumberString = string.Empty;
		// The sequence number is sent only after a game message has arrived; it stays -1 until
		// then.
		if (WebSocketConnector.lastGameMessageSequenceNumber >= 0) {
			sequenceNumberString = "\"sequenceNumber\":" + WebSocketConnector.lastGameMessageSequenceNumber + ", ";
		}
		// Kept in a field so the same payload is sent by sendUIMultiSelectResponse.
		lastParametersSent = sequenceNumberString + "\"data\":" + data;
		sendUIMultiSelectResponse();
	}
	
	private void sendUIMultiSelectResponse()
	{
		// Set before sending; any game message or the reply clears it again through
		// messageReceived.
		DomClient.i().setWaitingForResponse(true);
		MessageManager.sendMessage("uiMultiSelectResponse", lastParametersSent, uiMultiSelectResponseResult, true);
	}
	
	public void uiMultiSelectResponseResult(JSONNode json)
	{
		messageReceived();
	}

	public void sendChat(string text, string context = null)
	{
		if(LoginManager.i().isLoggedIn)
		{
			// The context is inserted unescaped, while the text goes through cleanForJSON.
			string contextString = context != null ? ", \"context\":\"" + context + "\"" : string.Empty;
			string data = "{\"message\": \"sendChat\", \"text\":\"" + DomUtils.cleanForJSON(text) + "\"" + contextString + "}";
			conn.sendController(data);
		}
	}

	public void resign()
	{
		string data = "{\"message\": \"resign\"}";
		conn.sendController(data);
	}
}
