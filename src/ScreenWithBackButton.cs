/*
 * Keeps one static list, shared by all screens, as a back stack; popStack asks the most recently
 * added screen to close.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenWithBackButton : MonoBehaviour
{
    static private List<ScreenWithBackButton> screenStack = new List<ScreenWithBackButton>();

    static public void popStack() {
        int stackSize = screenStack.Count;
        if(stackSize > 0) {
            ScreenWithBackButton topScreen = screenStack[stackSize-1];
            // The screen is not removed here; removeFromStack does that.
            topScreen.closeScreen();
        }
    }

    static public void removeFromStack(ScreenWithBackButton screen) {
        screenStack.Remove(screen);
    }

    static public void clearStack() {
        screenStack.Clear();
    }

    static public void addToStack(ScreenWithBackButton screen) {
        screenStack.Add(screen);
    }

    /// <summary>
    /// Empty here, so popStack has no effect unless a subclass overrides it.
    /// </summary>
    virtual public void closeScreen() {
    }
}
