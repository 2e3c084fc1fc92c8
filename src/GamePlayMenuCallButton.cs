/*
 * Shows one call button whose label is set and whose sprite is loaded from Resources by id; a
 * click sends the id, prefixed with call_, as a multi-select response.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayMenuCallButton : MonoBehaviour
{
	public Image pImage;
	public Text pText;
	
	public string pId;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void show(string id, string text)
	{
		pText.text = text;
		pId = id;
		pImage.sprite = Resources.Load<Sprite> ("cardbuilder/illustration/"+id);
		this.gameObject.SetActive (true);
	}

	public void click()
	{
		DomClient.i ().uiSend.uiMultiSelectResponseButton ("call_"+pId);
	}
}
