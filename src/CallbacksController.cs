/*
 * Unity component storing two assignable delegates, each taking a SimpleJSON node.
 */
using UnityEngine;
using SimpleJSON;
public class CallbacksController : MonoBehaviour {
	public delegate void ServerResponseCallback (JSONNode aResult);
	public ServerResponseCallback responseCallback;
	public ServerResponseCallback errorCallback;
}
