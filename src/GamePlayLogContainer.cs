/*
 * Renders log lines into a scrollable column of Text blocks cloned from a template. Lines arriving
 * while the panel is hidden are queued and laid out by show. Each line is coloured by player and
 * card category, may have a phrase swapped for an icon, and is appended to the last block until
 * that block passes 200 units of height. Only blocks inside the visible window stay active.
 * setListNames fills the card colours and icon phrases, so lines added before it get no card
 * colouring.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayLogContainer : MonoBehaviour {
	[SerializeField]
	private Image						pImgPrefab;
	[SerializeField]
	private Text						pText;
	[SerializeField]
	private Scrollbar					pScrollBarV;
	[SerializeField]
	private RectTransform				pRectContent;
	[SerializeField]
	private RectTransform				pRectParentContent;

	public bool							scrollBarEnable = true;

	/// <summary>
	/// Display card name to colour, filled by setListNames with longer names first.
	/// </summary>
	private Dictionary<string, string>	pColorCards = new Dictionary<string, string>();
	/// <summary>
	/// Phrase in a line to the sprite path drawn in its place.
	/// </summary>
	private Dictionary<string, string>	pTextToImages = new Dictionary<string, string>();
	/// <summary>
	/// Distance from the template's position down to the top of the newest block.
	/// </summary>
	private float						pLastHeight;
	/// <summary>
	/// Height of one text line, taken from the font size.
	/// </summary>
	private float						pHeightText = 16f;
	/// <summary>
	/// pListText and pListStr are paired: entry i holds block i and its text.
	/// </summary>
	private List<Text>					pListText = new List<Text>();
	private List<string>				pListStr = new List<string>();
	/// <summary>
	/// Scrollbar value at the last visibility pass, compared in Update to detect scrolling.
	/// </summary>
	public float						lastLogPosition;
	private List<string>				pendingLogLines = new List<string>();

	void Awake() {
		if(DomConfig.isPhone()) {
			pText.fontSize = 24;
			pImgPrefab.GetComponent<RectTransform>().sizeDelta = new Vector2(62, 62);
			GamePlayUtils.pHeightText = pText.fontSize;
		}
		// pHeightText always follows the final font size, including the phone size.
		pHeightText = pText.fontSize;
	}

	private Text	createText() {
		Transform		trans;

		// Each block is a clone of the template under the same parent, offset down by pLastHeight
		// and as wide as the content rect.
		trans = Instantiate(pText.transform, pText.transform.position, pText.transform.rotation);
		DomUtils.AddParentLast(trans, pText.transform.parent);
		trans.localScale = pText.transform.localScale;
		trans.localPosition = pText.transform.localPosition - new Vector3(0, pLastHeight, 0);
		trans.name = "txt";

		Text txt = trans.GetComponent<Text>();
		txt.text = string.Empty;

		RectTransform rect = txt.GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(pRectContent.sizeDelta.x, rect.sizeDelta.y);
		txt.gameObject.SetActive(true);

		return txt;
	}
	/// <summary>
	/// pLastHeight is reset too, so the first block after a clean starts at the top.
	/// </summary>
	public void	cleanText() {
		pLastHeight = 0;
		// Destroys every block, while queued lines in pendingLogLines are kept.
		pListStr.Clear();
		for (int i = 0; i < pListText.Count; i++) {
			DestroyObject(pListText[i].gameObject);
		}
		pListText.Clear();
	}
	/// <summary>
	/// Lines arriving while the object is inactive are queued and laid out when show runs.
	/// </summary>
	public void addLogLine(string str) {
		if (gameObject.activeSelf && gameObject.activeInHierarchy) {
			internalAddLogLine(str);
		} else {
			pendingLogLines.Add(str);
		}
	}
	public void	show() {
		foreach(string str in pendingLogLines) {
			internalAddLogLine(str);
		}
		pendingLogLines.Clear();
		// Set to 0 after flushing the queue, the same value each added line sets.
		pScrollBarV.value = 0;
	}
	private void	internalAddLogLine(string str) {
		int			count = pListText.Count;
		// A new block starts when there is none or the last one is over 200 units tall: a block at
		// 210 units gets no more lines.
		if (count < 1 || pListText[count - 1].preferredHeight > 200) {
			if (count > 0) {
				pLastHeight = getNextLineHeight();
			}
			pListText.Add(createText());
			pListStr.Add(string.Empty);
		}
		// Made once the block exists, since an icon in the line is placed against it.
		string		textLine = replaceColor(str) + "\n";
		Text txt = pListText[pListText.Count - 1];
		txt.text += textLine;
		pListStr[pListStr.Count - 1] = txt.text;
		setRectSize();
		// The value is set now and again after the next fixed update, which fixScroll arranges
		// only while the object is active.
		pScrollBarV.value = 0;
		visibleText();
		if (gameObject.activeSelf && gameObject.activeInHierarchy) {
			fixScroll();
		}
	}
	/// <summary>
	/// A header line starting with "-----" is coloured whole, by the player whose name follows the
	/// first space and precedes ":". Other lines get icons, card colours and a coloured player
	/// name. For example, "P1 - buys Silver" becomes "&lt;Color=c&gt;P1&lt;/Color&gt; - buys
	/// &lt;Color=yellow&gt;Silver&lt;/Color&gt;".
	/// </summary>
	private string	replaceColor(string str) {
		string		_str = str;
		if (_str.Length > 5 && _str.StartsWith("-----")) {
			int index = getPlayerIndex(_str.Substring(_str.IndexOf(" ") + 1), ":");
			string color = GamePlayUtils.getColor(index, true);
			_str = "<Color=" + color + ">" + _str + "</Color>";
			return _str;
		} else {
			_str = imageText(_str);
			// fixing certain mismatches in log messages.
			_str = _str.Replace("JackOfAllTrades", "Jack of All Trades");

			foreach(KeyValuePair<string, string> item in pColorCards) {
				_str = replaceListCardColor(_str, item.Key, item.Value);
			}

			int posPlayer = getPlayerIndex(_str, " ");
			string color = GamePlayUtils.getColor(posPlayer, true);
			if (posPlayer >= 0) {
				_str = _str.Replace(GamePlayHud.i().pPlayers[posPlayer].pName + " -", "<Color=" + color + ">" + GamePlayHud.i().pPlayers[posPlayer].pName + "</Color> -");
			}
		}
		return _str;
	}
	/// <summary>
	/// Returns the first of the first pNumPlayers players whose name plus the separator is a strict
	/// prefix of the string, or -1.
	/// </summary>
	private int getPlayerIndex(string str, string expectedChar) {
		int numPlayers = GamePlayHud.i().pNumPlayers;
		for (int i = 0; i < numPlayers; i++) {
			string player = GamePlayHud.i().pPlayers[i].pName + expectedChar;
			if (str.Length > player.Length && str.StartsWith(player)) {
				return i;
			}
		}
		return -1;
	}
	/// <summary>
	/// With an offset of 0, a last block 216 units tall and a line height of 16, the next block
	/// starts at 200.
	/// </summary>
	private float	getNextLineHeight() {
		Text		actualText = pListText[pListText.Count - 1];
		float		lastHeight = pLastHeight + actualText.preferredHeight - pHeightText;
		return lastHeight;
	}
	/// <summary>
	/// Only names preceded by a space are coloured, so a name at the very start of a line keeps its
	/// colour. Spaces inside the name get their own colour tags, and "green" is swapped for a hex
	/// value.
	/// </summary>
	private string	replaceListCardColor(string str, string name, string color) {
		string		_str = str;
		if (color == "green") {
			color = "#56ff00ff";
		}
		_str = _str.Replace(" " + name, " <Color=" + color + ">" + name.Replace(" ", "<Color=" + color + "> </Color>") + "</Color>");
		return _str;
	}
	public void		fixScroll() {
		StartCoroutine(delayScroll());
	}
	/// <summary>
	/// Waits one fixed update, then resets the scrollbar value to 0.
	/// </summary>
	private IEnumerator delayScroll() {
		yield return new WaitForFixedUpdate();
		pScrollBarV.value = 0;
	}
	/// <summary>
	/// The visible window spans 768 units below the content's top. With the content at y 0, a block
	/// whose top is at -800 lies below -768 and is deactivated.
	/// </summary>
	private void	visibleText() {
		float		topMask = -pRectContent.localPosition.y;
		float		botMask = topMask - 768;
		for (int i = 0; i < pListText.Count; i++) {
			Text txt = pListText[i];
			float top = txt.transform.localPosition.y;
			float bot = top - txt.preferredHeight;
			txt.gameObject.SetActive(bot <= topMask && top >= botMask);
		}
		lastLogPosition = pScrollBarV.value;
	}
	private void	setRectSize() {
		Text		actualText = pListText[pListText.Count - 1];
		// Content height is the newest block's offset plus its height; the scrollbar appears only
		// when that exceeds the parent height and scrollBarEnable is set.
		float		sizeY = pLastHeight + actualText.preferredHeight;
		pRectContent.sizeDelta = new Vector2(pRectContent.sizeDelta.x, sizeY);

		if (pRectContent.sizeDelta.y > pRectParentContent.sizeDelta.y && scrollBarEnable) {
			pScrollBarV.gameObject.SetActive(true);
		} else {
			pScrollBarV.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Ids are checked against the category lists in order, and the first match wins: "harem"
	/// appears in both money and victory but is coloured yellow. Colours are keyed by the card's
	/// display name from DataManager. The sort reorders the caller's list.
	/// </summary>
	public void setListNames(List<string> allCards) {
		List<string>		cardsVictory = new List<string>(
			new string[]{ "vineyard", "overgrownEstate", "estate", "greatHall", "tunnel", "feodum", "gardens", "island", "silkRoad",
				"dameJosephine", "duchy", "duke", "fairgrounds", "farmland", "harem", "nobles", "province", "colony", "distantLands" });
		List<string> 		cardsMoney = new List<string>(
			new string[]{ "copper", "diadem", "spoils", "foolsGold", "loan", "silver", "masterpiece", "philosophersStone", "potion", "quarry", "talisman",
				"cache", "contraband", "counterfeit", "hornOfPlenty", "illGottenGains", "royalSeal", "stash", "venture", "gold", "harem", "hoard",
				"bank", "platinum", "coinOfTheRealm", "relic", "treasureTrove" });
		List<string> 		cardsCurses = new List<string>(
			new string[]{"curse"});
		List<string>		cardsDuration = new List<string>(
			new string[]{"haven", "lighthouse", "fishingVillage", "caravan", "merchantShip", "outpost", "tactician", "wharf", "amulet", "caravanGuard", "dungeon", "gear", "bridgeTroll", "hauntedWoods", "swampHag", "hireling", "champion"});
		List<string>		cardsTreasures = new List<string>(
			new string[]{"ratcatcher", "guide", "duplicate", "transmogrify", "royalCarriage", "wineMerchant", "teacher"});
		List<string>		cardsEvents = new List<string>(
			new string[]{"alms", "borrow", "quest", "save", "scoutingParty", "travellingFair", "bonfire", "expedition", "ferry", "plan", "mission", "pilgrimage", "ball", "raid", "seaway", "trade", "lostArts", "training", "inheritance", "pathfinding"});

		// so that "cantrip village" matches to "cantrip", instead of "village" (colouring them differently)
		allCards.Sort(CompareListByStrLength);

		foreach (string card in allCards) {
			if(cardsMoney.Contains(card)) {
				pColorCards[DataManager.i().getDataCard(card).pName] = "yellow";
			} else if(cardsVictory.Contains(card)) {
				pColorCards[DataManager.i().getDataCard(card).pName] = "green"; // "#56ff00ff"
			}  else if(cardsCurses.Contains(card)) {
				pColorCards[DataManager.i().getDataCard(card).pName] = "magenta";
			} else if(cardsDuration.Contains(card)) {
				pColorCards[DataManager.i().getDataCard(card).pName] = "orange";
			} else if(cardsTreasures.Contains(card)) {
				pColorCards[DataManager.i().getDataCard(card).pName] = "#e5bf7fff";
			} else if(cardsEvents.Contains(card)) {
				pColorCards[DataManager.i().getDataCard(card).pName] = "#d8d8d8ff";
			} else {
				pColorCards[DataManager.i().getDataCard(card).pName] = "white";
			}
		}
		pTextToImages = new Dictionary<string, string>();
		pTextToImages.Add("victory point chip", "ui_gameplay/log/log_victory_point");
		pTextToImages.Add("coin token", "ui_gameplay/log/log_coin_token");
	}

	/// <summary>
	/// Sorts longer strings first; equal lengths compare as 0, so their relative order is not fixed
	/// by this comparer.
	/// </summary>
	private static int CompareListByStrLength(string card1, string card2) {

		int length1 = card1.Length;
		int length2 = card2.Length;

		if (card1.Length == card2.Length) {
			return 0;
		}

		return length1 < length2 ? 1 : -1;
    }
	/// <summary>
	/// Handles only the first phrase found. The template text briefly holds the part before the
	/// phrase so its width can place the icon on the last line of the newest block. For "P1 gains a
	/// coin token: 2", the result is "P1 gains a " plus four spaces plus ": 2". Without a colon
	/// after the phrase, only the part before it is returned.
	/// </summary>
	private string imageText(string str) {
		foreach(KeyValuePair<string, string> item in pTextToImages) {
			int index = str.IndexOf(item.Key);
			if (index >= 0) {
				string before = str.Substring(0, index);
				pText.text = before;
				GamePlayUtils.drawImageFromSprite(
					GamePlayHud.i().pGamePlayAssets.getSprite(item.Value),
					pText.preferredWidth,
					pLastHeight + pListText[pListText.Count - 1].preferredHeight - pHeightText,
					pImgPrefab,
					true
				);

				string after = str.Substring(index);
				index = after.IndexOf(":");
				if (index >= 0) {
					before = before + "    " + after.Substring(index);
				}
				return before;
			}
		}
		return str;
	}
	void		Update() {
		// Reruns the visibility pass only when the scrollbar has moved since the last pass.
		if (gameObject.activeSelf && lastLogPosition != pScrollBarV.value) {
			visibleText();
		}
	}
}
