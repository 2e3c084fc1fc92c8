/*
 * Cycles a button through a list of options, showing each option's text and, where one exists, its
 * sprite, with selectedValue holding the current option. clicked advances and notifies callback,
 * while setup selects without notifying.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class KingdomToggleButton : MonoBehaviour {

    [SerializeField] private Text textObject;

    [SerializeField] private Image buttonImage;

    [SerializeField] private List<string> options;

    [SerializeField] private List<Sprite> sprites;

    private int selectedIndex;

    public delegate void ToggleButtonCallback(string newOption);
    public ToggleButtonCallback callback;

    public string selectedValue;

    /// <summary>
    /// An option not in the list falls back to the first one.
    /// </summary>
    public void setup(string startingOption) {
        int index = options.IndexOf(startingOption);
        if(index >= 0) {
            selectOption(index);
        } else {
            selectOption(0);
        }
    }

    private string selectOption(int index) {
        selectedIndex = index;
        selectedValue = options[index];
        if(textObject != null) {
            textObject.text = selectedValue;
        }
        // Options beyond the sprite list keep the sprite already shown.
        if(buttonImage != null && index < sprites.Count) {
            buttonImage.sprite = sprites[index];
        }
        return selectedValue;
    }

    /// <summary>
    /// Wraps around: with three options, index 2 goes back to 0.
    /// </summary>
    public void clicked() {
        int newIndex = selectedIndex + 1;
        if(newIndex >= options.Count) {
            newIndex = 0;
        }

        string newOption = selectOption(newIndex);

        if(callback != null) {
            callback(newOption);
        }
    }
}
