/*
 * Makes an input field's caret child carry a fully transparent Image. Each time focus begins, it
 * looks up that child once and adds the Image only if the child has none.
 */
using UnityEngine;
using UnityEngine.UI;
public class InputFieldFixedCaret : MonoBehaviour {
	public InputField input;
	private Image pImage;
	private bool _previouslyFocused  ;

	void OnEnable() {
	
		_previouslyFocused = false;
	}
	void Update() {
		
		if (!input.isFocused) {
			_previouslyFocused = false;
			return;
		}
		
		// The flag limits the lookup to the first focused frame, and losing focus resets it.
		if (_previouslyFocused) {
			return;  
		}
		
		_previouslyFocused = true;
		
		
		string caretName = gameObject.name + " Input Caret";

		Transform t= gameObject.transform;
		// This expects a child named after this object plus " Input Caret" to exist.
		GameObject caret = t.Find (caretName).gameObject;

		if (caret.GetComponent<Image>()==null) {
			pImage = caret.AddComponent<Image>();
			pImage.color = new Color(0, 0, 0, 0);
		}

	}	
}
