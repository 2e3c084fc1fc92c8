/*
 * Bobs the arrow along local x when pIsMoveX is set and along y otherwise, between −18 and −8 at
 * sin(5t); the other axis stays as it is and z is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardHighlightZoneArrow : MonoBehaviour
{
    public bool pIsMoveX;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }


    // Update is called once per frame
    void Update()
    {
        if (pIsMoveX == true)
        {
            transform.localPosition = new Vector3(-13f - 5f * Mathf.Sin(Time.time * 5f), transform.localPosition.y, 0f);
        }
        else
        {
            transform.localPosition = new Vector3(transform.localPosition.x, -13f - 5f * Mathf.Sin(Time.time * 5f), 0f);
        }       
    }
}
