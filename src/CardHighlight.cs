/*
 * Marks a card's state with a pulsing coloured frame and, for some states, a particle layer drawn
 * through a state-specific camera. setState maps a state string to a frame colour, a particle
 * camera and whether the particle layer shows. Update pulses the frame's alpha while the
 * application has focus. Start sizes both parts from the card dimensions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardHighlight : MonoBehaviour
{
    public Image pImg; //debug for touch device (move to card)
    public ParticleLayer highlightLayer;
    static Dictionary<string, int> ed;

    bool enableEffect = true;

    void Awake()
    {
        highlightLayer.SetParticleCamera(CardFXParticlesManager.i().cardFXCamera);
    }

    // Use this for initialization
    void Start()
    {
        pImg.GetComponent<RectTransform>().sizeDelta = new Vector2(CardBuilderCardManager.CARD_WIDTH, CardBuilderCardManager.CARD_HEIGHT);
        // The particle area is 300×400 in base-art units, scaled by the card size relative to
        // 212×320.
        highlightLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(300 * (CardBuilderCardManager.CARD_WIDTH / 212f), 400 * (CardBuilderCardManager.CARD_HEIGHT / 320f));
    }
    public void setState(string state)
    {
        Color lColor = Color.white;
        bool lActive = false;
        Camera lCam = CardFXParticlesManager.i().cardFXCamera;
        // An unknown state gives a white frame, no particles and the default camera.
        switch (state)
        {
            case "highlightSource":
            case "highlightActive":
            case "highlightSolid":
                lColor = Color.green;
                lCam = CardFXParticlesManager.i().cardFXCamera_green;
                lActive = true;
                break;
            case "highlightBlue":
                lColor = Color.blue;
                // For blue, red, orange and pink, whether particles show is the value
                // CardFXParticlesManager.setHighlight returns.
                lActive = CardFXParticlesManager.i().setHighlight("blue");
                break;
            case "highlightSource2":
            case "highlightLtBlue":
                lColor = HexToColor("87cefa");
                lCam = CardFXParticlesManager.i().cardFXCamera_ltBlue;
                lActive = true;
                break;
            case "highlightRed":
                // HexToColor reads only the first six digits, so "ff000000" gives opaque red, the
                // same as "ff0000".
                lColor = HexToColor("ff000000");
                lActive = CardFXParticlesManager.i().setHighlight("red");
                break;
            case "highlightOrange":
            case "highlightDestination"://always old version proper color orange
                lColor = HexToColor("ffa500");
                lActive = CardFXParticlesManager.i().setHighlight("orange");
                break;
            case "highlightPink":
                lColor = HexToColor("ff1493");
                lActive = CardFXParticlesManager.i().setHighlight("pink");
                break;
        }
        //if setColor opacity = 0. different colors alphas - compensate later
        pImg.color = new Color(lColor.r, lColor.g, lColor.b, pImg.color.a);
        pImg.enabled = true;
        highlightLayer.gameObject.SetActive(lActive);
        highlightLayer.SetParticleCamera(lCam);
    }
    Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    // Update is called once per frame
    void Update()
    {
        if (enableEffect)
        {
            // Alpha runs between 0.5 and 1, repeating about every 1.05 s, since |sin(3t)| has a
            // period of π/3.
            float a = Mathf.Abs(Mathf.Sin(Time.time * 3f)) * 0.5f + 0.5f;
            pImg.color = new Color(pImg.color.r, pImg.color.g, pImg.color.b, a);
        }

    }
    public void OnApplicationFocus(bool focusStatus)//effect html on background idle
    {
        // Losing focus freezes the alpha at its last value.
        enableEffect = focusStatus;
    }
}
