using SimpleJSON;
using System.Collections.Generic;

/// <summary>
/// Pending requests are keyed by reply name, so only one request per message name can wait at a
/// time.
/// </summary>
public class MessageManager {

    private static Dictionary<string, DomClientMessage> callbacks = new Dictionary<string, DomClientMessage>();

    public static void sendMessage(string messageName, string parameters, CallbacksController.ServerResponseCallback callback, bool saveToResendOnDisconnect = false) {
        // Parameters are spliced in as raw JSON members, so they must already be valid "key":value
        // pairs.
        string message = "{\"message\":\"" + messageName + "\"";
        if (parameters != null && parameters.Length > 0) {
            message += ", " + parameters;
        }
        message += "}";

        string callbackKey = messageName + "Result";
        // A newer request with the same name replaces the older one, whose callback then never
        // runs.
        if (callbacks.ContainsKey(callbackKey)) {
            callbacks.Remove(callbackKey);
        }

        callbacks.Add(callbackKey, new DomClientMessage(message, callback, null, saveToResendOnDisconnect));

        DomClient.i().conn.sendController(message, saveToResendOnDisconnect);

    }

    public static bool handleMessage(string messageName, JSONNode json) {
        if (messageName != null) {
            // Each callback fires at most once; it is removed before it runs, so a request it
            // sends again under the same name keeps its own callback. Unknown names return false.
            if (callbacks.ContainsKey(messageName)) {
                DomClientMessage message = callbacks[messageName];
                callbacks.Remove(messageName);
                message.callback(json);
                return true;
            }
        }
        return false;
    }

}
