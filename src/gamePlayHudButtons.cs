/*
 * Shows up to three action buttons built from a dictionary of DataButton entries keyed "button0"
 * to "button2". Each button gets a sprite loaded from its image name, or a faded fallback sprite
 * labelled with that name when none loads. Start must run before setButtons because it builds the
 * key-to-widget maps. With three entries, swapId exchanges the second and third slots both when
 * drawing and when resolving a click, so a click always maps back to the entry it shows. A click
 * clears the buttons and sends the chosen entry's pId through DomClient.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GamePlayHudButtons : MonoBehaviour
{
	public Button button0;
	public Button button1;
	public Button button2;
	
	public Text txt_button0;
	public Text txt_button1;
	public Text txt_button2;
	
	private Dictionary<string, Button> pButons;
	private Dictionary<string, Text> pTxtButons;
	private Dictionary<string,DataButton> pDataButons;

	/// <summary>
	/// Set by setButtons when more than two entries arrive; read by swapId to decide whether slots
	/// 1 and 2 are exchanged.
	/// </summary>
	private bool is3Buttons;
	/// <summary>
	/// True while the buttons carry the -80 vertical offset, so the offset is added or removed only
	/// when the layout changes.
	/// </summary>
	private bool pIsFixPosButton;

	public GamePlayHudButtons()
	{
	}

	//Use this for initialization
	void Start()
	{
		pButons = new Dictionary<string, Button>();
		pButons.Add("button0",button0);
		pButons.Add("button1",button1);
		pButons.Add("button2",button2);

		pTxtButons = new Dictionary<string, Text>();
		pTxtButons.Add("button0",txt_button0);
		pTxtButons.Add("button1",txt_button1);
		pTxtButons.Add("button2",txt_button2);
	}

	public void setButtons ( Dictionary<string,DataButton> buttons )
	{
		pDataButons = buttons;

		is3Buttons = buttons.Count > 2;

		bool fix = fixPosButton (buttons);

		foreach (KeyValuePair<string, Button> b in  pButons) {

			// The offset only moves on a change: going from false to true moves each button's y
			// from, say, 0 to -80, and a later false moves it back to 0, while repeated calls with
			// the same layout leave positions alone.
			if (fix != pIsFixPosButton ) {
				if ( fix ) {
					b.Value.transform.localPosition = b.Value.transform.localPosition + new Vector3(0,-80,0);
				}
				else {
					b.Value.transform.localPosition = b.Value.transform.localPosition + new Vector3(0,80,0);
				}
			}

			// With three entries the widget "button1" shows data "button2" and the reverse; with
			// one or two entries keys match directly.
			if (pDataButons.ContainsKey(swapId(b.Key))) {
				DataButton db = pDataButons[swapId (b.Key)];
				string path = "ui_gameplay/buttons/ui_button_" + db.pImage;

				Sprite sp = Resources.Load<Sprite>(path);
				if (sp != null) {
					b.Value.image.sprite = sp;
					b.Value.image.SetNativeSize();
					// Label text is shown only when pText is non-empty, lifted 4 units above the
					// sprite's centre.
					if (db.pText != string.Empty) {
						pTxtButons[b.Key].text = db.pText;
						pTxtButons[b.Key].rectTransform.localPosition = new Vector3(0,4,0);
						pTxtButons[b.Key].gameObject.SetActive(true);
					}
					else {
						pTxtButons[b.Key].gameObject.SetActive(false);

					}
				}
				else {
					// No sprite was found, so the faded sprite is used and the raw image name
					// becomes the label, centred.
					b.Value.image.sprite = Resources.Load<Sprite>("ui_gameplay/buttons/ui_button_ui_button_down_fade");
					pTxtButons[b.Key].text = db.pImage;
					pTxtButons[b.Key].rectTransform.localPosition = new Vector3(0,0,0);
					pTxtButons[b.Key].gameObject.SetActive(true);
				}
				b.Value.gameObject.SetActive(true);
			}
			else {
				b.Value.gameObject.SetActive(false);
			}

			
		}

		// Stored after the loop so every button compared against the previous layout, not the new
		// one.
		pIsFixPosButton = fix;
	}


	/// <summary>
	/// Returns true only for these exact count and image-name combinations, e.g. a single "button0"
	/// with image "end_turn", or "end_turn" plus "play_all"; any other set, including an empty one,
	/// returns false.
	/// </summary>
	private bool fixPosButton (Dictionary<string,DataButton> buttons)
	{
		if (buttons.Count == 1) {
			if (buttons.ContainsKey("button0")) {
				if (buttons["button0"].pImage == "done_playing_actions" || buttons["button0"].pImage == "end_turn" ) {
					return true;
				}
			}
		} 
		else if (buttons.Count == 2 ) {
			if (buttons.ContainsKey("button0") && buttons.ContainsKey("button1") && buttons["button0"].pImage == "end_turn" && (buttons["button1"].pImage == "play_all" || buttons["button1"].pImage == "use_a_coin_token" )){
				return true;
			}
		} 
		else if (buttons.Count == 3 ) {
			if(buttons.ContainsKey("button0") && buttons.ContainsKey("button1") && buttons.ContainsKey("button2") && buttons["button0"].pImage == "end_turn_size3"  && buttons["button1"].pImage == "use_a_coin_token_size3" && buttons["button2"].pImage == "play_treasures_size3" ){
				return true;
			}
		}
		return false;

	}



	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// The swap is its own inverse, so the same function maps widget keys to data keys and back.
	/// </summary>
	private string swapId(string id)
	{
		if (is3Buttons) {
			if (id == "button1"){
				return "button2";
			}
			else if (id == "button2"){
				return "button1";
			}
		}
		return id;
	}
	
	public void clickButton (string name)
	{
		string key = swapId (name);
		// The id is read before setButtons replaces pDataButons; the key must exist or the
		// dictionary indexer throws.
		string id = pDataButons[key].pId;
		// An empty set hides every button, turns swapping off and removes the -80 offset if it was
		// applied.
		setButtons(new Dictionary<string,DataButton>());
		DomClient.i().uiSend.uiMultiSelectResponseButton(id);
	}
}
