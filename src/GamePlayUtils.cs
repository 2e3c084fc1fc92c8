/*
 * Static helpers for game UI: one clones an image prefab so it sits among text, and one maps a
 * player index to a color name.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayUtils {
    public static float    pHeightText = 16f;
    /// <summary>
    /// Loads the sprite through ResourceHelper and hands it on; the result is null when no sprite
    /// comes back.
    /// </summary>
    public static Image drawImage(string path, float x, float y, Image pImgPrefab, bool centerInText)
    {
        Sprite image = ResourceHelper.getSprite(path);
        return drawImageFromSprite(image, x, y, pImgPrefab, centerInText);
    }
    public static Image drawImageFromSprite(Sprite sprite, float x, float y, Image pImgPrefab, bool centerInText)
    {        
        // The clone becomes the last child of the prefab's parent. It is offset by (x, -y) from
        // the prefab's position and resized to a square half the prefab's width.
        if (sprite != null)
        {
            Transform trans = Object.Instantiate(pImgPrefab.transform,
                                                               pImgPrefab.transform.position, pImgPrefab.transform.rotation);
            DomUtils.AddParentLast(trans, pImgPrefab.transform.parent);
            trans.localScale = pImgPrefab.transform.localScale;
            trans.name = "image: " + sprite.name;

            Image img = trans.GetComponent<Image>();
            img.sprite = sprite;
            RectTransform rT = img.GetComponent<RectTransform>();
            float w = rT.sizeDelta.x * 0.5f;
            // Centring raises the image by half the gap between its size and the text height. A
            // 64-wide prefab gives w = 32 and ypad = (32 - 16) / 2 = 8.
            float ypad = (centerInText ? (w - pHeightText) * .5f : 0);
            rT.localPosition = new Vector3(rT.localPosition.x + x, rT.localPosition.y - y + ypad, rT.localPosition.z);
            rT.sizeDelta = new Vector2(w, w);
            img.gameObject.SetActive(true);
            return img;
        }
        return null;
    }
    /// <summary>
    /// Indices 0 to 5 have fixed colors; any other index gives white or cyan depending on
    /// defaultsWhite.
    /// </summary>
    public static string getColor(int playerIndex, bool defaultsWhite)
    {
        switch (playerIndex)
        {
            case 0:
                return "red";
            case 1:
                return "cyan";
            case 2:
                return "magenta";
            case 3:
                return "orange";
            case 4:
                return "teal";
            case 5:
                return "brown";
            default:
                return defaultsWhite ? "white" : "cyan";
        }
    }
}
