using UnityEngine;
using UnityEngine.UI;

public class CardHighlightZone : MonoBehaviour
{
    public Image pImg;//set arrow for first 
    public CardHighlightZoneArrow pArrow;   

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }
    public void setArrow(bool value)
    {
        pArrow.gameObject.SetActive(value);
    }

    // Update is called once per frame
    void Update()
    {
        // Alpha moves in steps of 0.2 from 0 to 1, giving a stepped blink rather than a smooth
        // one.
        float alpha = Mathf.RoundToInt (Mathf.Abs(Mathf.Sin(Time.time * 3f)) * 5f) / 5f;
        pImg.color = new Color(pImg.color.r, pImg.color.g, pImg.color.b, alpha);
    }
}
