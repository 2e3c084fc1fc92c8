/*
 * Puts a two-value enum of native dialog modes in its own namespace.
 */
namespace NativeDialogModes
{
	public enum eModes
	{ 
		WEBVIEW_DIALOG_MODE,
		FAST_APP_SWITCH_SHARE_DIALOG
	}
}
