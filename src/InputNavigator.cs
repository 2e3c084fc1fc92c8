/*
 * Moves keyboard focus between UI selectables with Tab. Focus goes down the navigation graph
 * normally and up while either Shift key is held. When the target is an input field, the caret is
 * placed in it too.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputNavigator : MonoBehaviour
{
    EventSystem system;

    // Use this for initialization
    void Start()
    {
        system = EventSystem.current;
    }

    public static void selectNextSelectable(EventSystem system)
    {
        // Expects a selected object that carries a Selectable. Update calls this only when
        // something is selected.
        Selectable selectable = system.currentSelectedGameObject.GetComponent<Selectable>();

        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            selectable = selectable.FindSelectableOnUp();
        }
        else
        {
            selectable = selectable.FindSelectableOnDown();
        }

        // At the end of the navigation chain nothing is found, and focus stays where it is.
        if (selectable != null)
        {
            InputField inputfield = selectable.GetComponent<InputField>();
            if (inputfield != null)
            {
                inputfield.OnPointerClick(new PointerEventData(system));  //if it's an input field, also set the text caret
            }

            system.SetSelectedGameObject(selectable.gameObject, new BaseEventData(system));
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (system.currentSelectedGameObject != null && Input.GetKeyDown(KeyCode.Tab))
        {
            selectNextSelectable(system);
        }
    }
}
