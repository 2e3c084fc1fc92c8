using System;
using UnityEngine;

/// <summary>
/// Card script for the specific card in unity
/// </summary>
public class CardBehaviour : MonoBehaviour
{
    /// <summary>
    /// The name of the card face as defined in the SWF
    /// </summary>
    private String cardFace;

    /// <summary>
    /// The name of the card instance
    /// </summary>
    private String cardName;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
    }
}
