using UnityEngine;
using UnityEngine.UI;

public class ConfirmationDialog : MonoBehaviour
{
    /// <summary>
    /// Receives true for the positive button and false for the negative one.
    /// </summary>
    public delegate void ConfirmDelegate(bool decision);

    /** The dialog title */
    [SerializeField]
    private Text titleText;

    /** A message that explains to the user what he's about to be confirmed */
    [SerializeField]
    private Text descriptionText;

    /** Change the interface button to the one that represents the negative answer */
    [SerializeField]
    private Text negativeText;

    /** Change the interface button to the one that represents the positive answer */
    [SerializeField]
    private Text positiveText;

    /** 
	 * Callback used to forward the decision to the requester.
	 */
    public ConfirmDelegate confirmDelegate;

	/** Initialize and show the dialog with the provided window title. */
	public void show(string title, string description,
	                  string negativeButton, string positiveButton,
	                  ConfirmDelegate _delegate)
	{
		// Replaces any earlier callback, so only the latest requester is answered.
		confirmDelegate = _delegate;
		titleText.text = title;
		descriptionText.text = description;
		
		negativeText.text = negativeButton;
		positiveText.text = positiveButton;

		this.gameObject.SetActive (true);
	}

	/** Triggers the confirmation delegate using the provided value and closes the dialog */
	void clickButton(bool decision) {
		// Hidden before the callback runs, so the callback may reopen this dialog with a new show
		// call without it being closed again afterwards.
		this.gameObject.SetActive(false);
		// A null delegate is allowed; the dialog then just closes.
		if (confirmDelegate != null) {
			confirmDelegate(decision);
		}
	}

	/** When the user clicks the button representing a negative action */
	public void clickNegative() {
		clickButton (false);
	}
	
	/** When the user clicks the button representing a positive action */
	public void clickPositive() {
		clickButton (true);
	}
}
