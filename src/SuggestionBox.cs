/*
 * Places the list so its center sits half of both widths to the right of the origin, at the
 * origin's height.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuggestionBox : ComboBoxSelector
{
    protected override void showFromOrigin() {
        float posX = origin.position.x + (origin.sizeDelta.x + scrollRect.sizeDelta.x) / 2f;
        float posY = origin.position.y;
        float posZ = scrollRect.position.z;
        scrollRect.position = new Vector3(posX, posY, posZ);
    }
}
