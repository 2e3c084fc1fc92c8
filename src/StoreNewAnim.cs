/*
 * Fades the pNew image in from transparent white, adding 0.05 alpha per frame, and resets it to
 * transparent when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreNewAnim : MonoBehaviour {

    public Image pNew;

	void Start ()
    {
        pNew.color = new Color(1, 1, 1, 0);
	}

    private void OnDisable()
    {
        pNew.color = new Color(1, 1, 1, 0);
    }

    void Update ()
    {
        if (pNew.color.a < 1)
        {
            pNew.color = new Color(1, 1, 1, pNew.color.a + 0.05f);
        }
    }
}
