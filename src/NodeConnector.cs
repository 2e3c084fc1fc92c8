/*
 * Base connection component that fans messages out to registered callbacks: sendController passes
 * each outgoing string to every send callback in registration order, and receiveController passes
 * each incoming JSON node to every receive callback. controllerConnected is raised through
 * onControllerConnect, and the connect and close members are overridable hooks that do nothing
 * here.
 */
using UnityEngine;
using SimpleJSON;

public class NodeConnector : MonoBehaviour{

	public delegate void ControllerConnect();
	public event ControllerConnect controllerConnected;

	public delegate void ReceiveControllerCallback(JSONNode data);
	public delegate void sendControllerCallback(string msg);


	/// <summary>
	/// Duplicates are kept, so a callback added twice runs twice per message, and Remove drops only
	/// its first occurrence.
	/// </summary>
	public System.Collections.Generic.List<ReceiveControllerCallback> listReceiveController = new System.Collections.Generic.List <ReceiveControllerCallback>();
	public System.Collections.Generic.List<sendControllerCallback> listSendController = new System.Collections.Generic.List <sendControllerCallback>();
	protected virtual void onControllerConnect(){
		if(controllerConnected != null){
			controllerConnected();
		}
	}

	public void addReceiveController(ReceiveControllerCallback functionReceive){
		listReceiveController.Add (functionReceive);
	}
	public void removeReceiveController(ReceiveControllerCallback functionReceive){
		listReceiveController.Remove (functionReceive);
	}
	public void addSendController(sendControllerCallback functionSend){
		listSendController.Add (functionSend);
	}
	public void removeSendController(sendControllerCallback functionSend){
		listSendController.Remove (functionSend);
	}

    public virtual void sendController(string msg, bool saveToResendOnDisconnect = false) {
        // The base ignores saveToResendOnDisconnect; Count is reread on each pass, so a callback
        // added during the loop also runs in that pass.
        for (int i = 0; i<listSendController.Count; i++) {
            listSendController [i](msg);
		}
	}
	public virtual void receiveController(JSONNode data){
		for (int i = 0; i<listReceiveController.Count; i++) {
			listReceiveController [i](data);
		}
	}


    public virtual System.Collections.IEnumerator connect () {
		return null;
	}

	public virtual void close(){

	}

	public virtual System.Collections.IEnumerator connectController (System.Action onConnect) {
		return null;
	}
	
	public virtual void closeController(){
		
	}
}
