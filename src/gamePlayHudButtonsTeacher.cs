/*
 * Shows up to four buttons drawn as adventure tokens, one per DataButton entry keyed "button0" to
 * "button3". Each entry's image name selects a token type that is set for player 0 and enabled. A
 * click reads the entry's pId, clears all buttons and sends that id through DomClient.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GamePlayHudButtonsTeacher : MonoBehaviour
{
	public Button button0;
	public Button button1;
	public Button button2;
	public Button button3;

	public GamePlayMenuAdventuresToken pToken0;
	public GamePlayMenuAdventuresToken pToken1;
	public GamePlayMenuAdventuresToken pToken2;
	public GamePlayMenuAdventuresToken pToken3;

	private Dictionary<string, Button> pButons;
	private Dictionary<string, GamePlayMenuAdventuresToken> pTokens;
	private Dictionary<string,DataButton> pDataButons;

	public GamePlayHudButtonsTeacher()
	{
	}

	//Use this for initialization
	void Start()
	{
		pButons = new Dictionary<string, Button>();
		pButons.Add("button0",button0);
		pButons.Add("button1",button1);
		pButons.Add("button2",button2);
		pButons.Add("button3",button3);

		pTokens = new Dictionary<string, GamePlayMenuAdventuresToken>();
		pTokens.Add("button0",pToken0);
		pTokens.Add("button1",pToken1);
		pTokens.Add("button2",pToken2);
		pTokens.Add("button3",pToken3);
	}
	
	public void setButtons ( Dictionary<string,DataButton> buttons )
	{
		pDataButons = buttons;

		foreach (KeyValuePair<string, Button> b in  pButons) {

			if (pDataButons.ContainsKey(b.Key)) {
				DataButton db = pDataButons[b.Key];
				// Four image names map to token types; any other name leaves the token as it was,
				// yet the button is still shown below.
				string key = db.pImage;
				if (key == "plus_1_card_token") {
					pTokens[b.Key].setPlayersToken(0,"+1card",true);
				}
				else if (key == "plus_1_action_token") {
					pTokens[b.Key].setPlayersToken(0,"+1action",true);
				}
				else if (key == "plus_1_buy_token") {
					pTokens[b.Key].setPlayersToken(0,"+1buy",true);
				}
				else if (key == "plus_1_coin_token") {
					pTokens[b.Key].setPlayersToken(0,"+1coin",true);
				}

				b.Value.gameObject.SetActive(true);
			}
			else {
				b.Value.gameObject.SetActive(false);
			}


		}
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void clickButton (string name)
	{
		// The id is read before setButtons swaps in an empty dictionary, which also hides every
		// button.
		string id = pDataButons[name].pId;
		setButtons(new Dictionary<string,DataButton>());
		DomClient.i().uiSend.uiMultiSelectResponseButton(id);
	}
}
