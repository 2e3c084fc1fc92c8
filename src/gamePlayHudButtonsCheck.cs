/*
 * Shows up to four buttons that each toggle a check mark, and sends the checked entries once
 * enough are chosen. setButtons shows or hides buttons by key, loads sprites the same way as the
 * other button panels, and resets every check. clickButton flips one check and calls send when the
 * checked count reaches the numCheck given to setButtons. send gathers the checked pIds, clears
 * the panel and dispatches them through DomClient.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GamePlayHudButtonsCheck : MonoBehaviour
{
	public Button button0;
	public Button button1;
	public Button button2;
	public Button button3;
	
	public Image check0;
	public Image check1;
	public Image check2;
	public Image check3;
	
	public Text txt_button0;
	public Text txt_button1;
	public Text txt_button2;
	public Text txt_button3;
	
	private Dictionary<string,Button> pButons;
	private Dictionary<string,Image> pChecks;
	/// <summary>
	/// Checked state per key; setButtons resets all four to false.
	/// </summary>
	private Dictionary<string,bool> pActive;
	
	private Dictionary<string,Text> pTxtButons;
	
	private Dictionary<string,DataButton> pDataButons;
	
	/// <summary>
	/// Number of checked buttons that triggers send.
	/// </summary>
	private int pNumCheck;
	
	public GamePlayHudButtonsCheck()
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
		
		pChecks = new Dictionary<string, Image>();
		pChecks.Add("button0",check0);
		pChecks.Add("button1",check1);
		pChecks.Add("button2",check2);
		pChecks.Add("button3",check3);
		
		pActive = new Dictionary<string, bool>();
		pActive.Add("button0",false);
		pActive.Add("button1",false);
		pActive.Add("button2",false);
		pActive.Add("button3",false);
		
		pTxtButons = new Dictionary<string, Text>();
		pTxtButons.Add("button0",txt_button0);
		pTxtButons.Add("button1",txt_button1);
		pTxtButons.Add("button2",txt_button2);
		pTxtButons.Add("button3",txt_button3);
	}
	
	public void setButtons ( Dictionary<string,DataButton> buttons , int numCheck)
	{
		pDataButons = buttons;
		pNumCheck = numCheck;
		foreach (KeyValuePair<string, Button> b in  pButons) {
			
			if (pDataButons.ContainsKey(b.Key)) {
				DataButton db = pDataButons[b.Key];
				
				string path = "ui_gameplay/buttons/ui_button_" + db.pImage;
				Sprite sp = Resources.Load<Sprite>(path);
				if (sp != null) {
					b.Value.image.sprite = sp;
					b.Value.image.SetNativeSize();
					pTxtButons[b.Key].gameObject.SetActive(false);
				}
				else {
					b.Value.image.sprite = Resources.Load<Sprite>("ui_gameplay/buttons/ui_button_ui_button_down_fade");
					// Stripping the prefix recovers the image name for use as the label.
					pTxtButons[b.Key].text = path.Replace("ui_gameplay/buttons/ui_button_","");
					pTxtButons[b.Key].gameObject.SetActive(true);
				}
				b.Value.gameObject.SetActive(true);
			}
			else {
				b.Value.gameObject.SetActive(false);
			}
			// Checks are cleared for every slot, including hidden ones, so no stale selection
			// survives a new set.
			pActive[b.Key] = false;
			pChecks[b.Key].gameObject.SetActive(false);
			
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	private int countCheck(){
		int count = 0;
		foreach (KeyValuePair<string, bool> b in pActive){
		
			if(b.Value){
				count++;				
			}
		}
		return count;
	}
	
	public void clickButton (string name)
	{
		// A second click unchecks, lowering the count again.
		pActive[name] = ! pActive[name] ;
		pChecks[name].gameObject.SetActive(pActive[name]);
		
		// With numCheck 2, the first click gives a count of 1 and waits; the second gives 2 and
		// sends. A numCheck of 0 or less sends on the first click.
		if(countCheck() >= pNumCheck){
			send();
		}
		
	}
	
	private void send(){
		
		// Ids are collected before setButtons resets pActive and swaps in an empty dictionary.
		List<string> listResponse = new List<string>();
		foreach (KeyValuePair<string, bool> b in pActive){
		
			if(b.Value){
				listResponse.Add(pDataButons[b.Key].pId);
			}
		}
		
		setButtons(new Dictionary<string,DataButton>(),0);

		// Exactly one selection uses the single-response call; zero or several go through the list
		// call.
		if(listResponse.Count == 1)
		{
			DomClient.i().uiSend.uiMultiSelectResponseButton(listResponse[0]);
		}
		else
		{
			DomClient.i().uiSend.uiMultiSelectResponseButtons(listResponse);
		}
	}
}
