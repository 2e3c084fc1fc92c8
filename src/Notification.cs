/*
 * Base event type whose id string selects which handlers NotificationManager.dispatch invokes.
 */
using System;

public class Notification : System.Object {

	public String id = string.Empty;

	public Notification(String aId) {
		id = aId;
	}
}
