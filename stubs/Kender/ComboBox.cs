// Replacement for Kender's uGUI ComboBox control (namespace Kender.uGUI): the options screen only
// holds the component and hides its GameObject, so the control carries no behaviour of its own here.
using UnityEngine;

namespace Kender.uGUI
{
	public class ComboBox : MonoBehaviour
	{
	}
}
