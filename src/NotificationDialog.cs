using System;
using UnityEngine;
using UnityEngine.UI;

public class NotificationDialog : MonoBehaviour
{
    /** The window tile (not the window's title bar/caption). */
    [SerializeField]
    private Text titleText;

    /** What the notification wants to tell the user */
    [SerializeField]
    private Text messageText;

    /** Interface button contents */
    [SerializeField]
    private Text buttonText;

    /** A reference to the global notification instance (a hyper class)
	 * so this window can be closed by clicking the little "x" button.
	 */
    [SerializeField]
    private NotificationUI notificationUIInstance;

    /// <summary>
    /// Set only by show and cleared by hide. When it is set, it replaces the default close
    /// behaviour.
    /// </summary>
    private Action closeHandler = null;

	/** Shows the notification, optionally with a custom button text and close handler. */
	public void show(string title, string message, string button = null, Action _closeHandler = null)
	{
		titleText.text = title;
		messageText.text = message;
        // A null button argument keeps whatever label the button already had.
        if(button != null)
		    buttonText.text = button;
        closeHandler = _closeHandler;
		this.gameObject.SetActive (true);
	}

    public void hide()
    {
        // Cleared so a handler from an earlier show cannot fire after hiding.
        closeHandler = null;
        this.gameObject.SetActive(false);
    }

	/** When the x button is used to close the window. */
	public void clickClose() {
        // Trigger additional listeners.
        if (closeHandler != null) {
            // The handler takes over closing; the notification UI is not destroyed in this branch.
            closeHandler();
        } else {
            // just close  when pressing x
		    notificationUIInstance.Close();

        }
	}
}
