using UnityEngine;
using UnityEngine.UI;

/**
 * A modal window that pops up when the connection to the server failed.
 */
public class ConnectionFailedDialog : MonoBehaviour
{
    public Text titleText;
    public Text messageText;

    /** What happens when clicking the clickTryAgain. */
    public void clickTryAgain( )
    {
        // Passing true marks the retry as started by the user.
        DomClient.i().conn.tryConnectionAgain(true);    // user is reconnecting, it probably was the connection that failed.
    }

    /** Displays the failed message. */
    public void show(string title, string message)
    {
        // Text is set before activation, so the dialog never appears with old text.
        titleText.text = title;
        messageText.text = message;
        this.gameObject.SetActive(true);
    }
}
