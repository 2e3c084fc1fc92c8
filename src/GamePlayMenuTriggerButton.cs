using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A trigger-choice button. Its id goes to the triggers menu on click.
/// </summary>
public class GamePlayMenuTriggerButton : MonoBehaviour
{
	public GameObject pGO;
	public Text pText;
	private string pId;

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
		gameObject.SetActive(true);
	}
	
	public void click()
	{
		GamePlayHud.i().pTriggers.clickButton(pId);
	}
}
