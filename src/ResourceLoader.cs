using UnityEngine;

public class ResourceLoader : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Swaps this object's renderer texture for a fixed card image once, at start.
		this.gameObject.GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture2D> ("cards/large_governor");
	}

	// Update is called once per frame
	void Update () {
	
	}
}
