/*
 * Tints an image green without changing its alpha, shows or hides the highlight object, and pulses
 * the alpha every frame.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class StorePackHighlight : MonoBehaviour
{
    public Image pImg;
    public GameObject particle;

    public void setState(bool isHighlightLayer)
    {
        Color rgb = Color.green;
        // The current alpha is kept so the Update pulse continues smoothly.
        pImg.color = new Color(rgb.r, rgb.g, rgb.b, pImg.color.a);
        gameObject.SetActive(isHighlightLayer);
    }

    private Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    private void Update()
    {
        // |sin(3t)| runs from 0 to 1, so alpha runs from 0.5 to 1 and repeats about every 1.05
        // seconds (π/3).
        float alpha = Mathf.Abs(Mathf.Sin(Time.time * 3)) * .5f + .5f;
        pImg.color = new Color(pImg.color.r, pImg.color.g, pImg.color.b, alpha);
    }
}
