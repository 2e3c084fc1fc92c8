/*
 * Shows one player's token counters and a running victory-point total on the HUD. setCounters
 * gives each incoming counter name the next free slot in the paired background and text lists and
 * records that slot in pMapCounters, so setCounters must run before setCounterValue or
 * getPosEffect look a counter up. addVictoryPointCard keeps per-card and per-category counts as
 * cards are gained or trashed. addVictoryPointsToCounter sums base points, token points and the
 * points getVPFromSpecialCards derives from those counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayHudPlayerCounters : MonoBehaviour {
	/// <summary>
	/// pBgCounters and pCounters are paired by index: slot i uses background i and text i, so both
	/// lists need at least as many entries as counters set up.
	/// </summary>
	public List<Image>					pBgCounters;
	public List<Text>					pCounters;
	/// <summary>
	/// Number of slots handed out so far, which is also the index the next counter receives; it is
	/// never reset.
	/// </summary>
	private int							pMaxCounters;
	public Text							vpCounter;
	/// <summary>
	/// Points added through addVictoryPointsToCounter, kept apart from token points and card
	/// bonuses, which are added only when the total is displayed.
	/// </summary>
	private int							vpCount;
	private int							vpTokenCounter;
	/// <summary>
	/// Maps a counter id such as "coinTokens" to its slot index.
	/// </summary>
	private Dictionary<string, int> 	pMapCounters = new Dictionary<string, int>();
	/// <summary>
	/// Copies of each card name currently owned; an entry is removed when its count drops below 1,
	/// so the key count equals the number of different names owned.
	/// </summary>
	private Dictionary<string, int> 	cardsCount = new Dictionary<string, int>();
	private int numOfDifferentCards;
	private int numVictoryCards;
	private int numActionCards;
	private int numDuchiesCards;
	private int numSilvers;
	private int numCards;
	private int numFairgrounds;
	private int numSilkroads;
	private int numVineyards;
	private int numDukes;
	private int numGardens;
	private int numFeodums;

	/// <summary>
	/// Lower-case names counted as action cards when the counts are rescanned; a name may also
	/// appear in victoryCardNames and then counts toward both totals.
	/// </summary>
	private List<string> actionCardNames = new List<string>(new string[]{
		"adventurer", "ambassador", "baron", "bazaar", "bishop", "black market", "bridge", "bureaucrat", "caravan", "cellar",
		"chancellor", "chapel", "city", "conspirator", "coppersmith", "council room", "counting house", "courtyard", "cutpurse", "embargo", "envoy",
		"expand", "explorer", "feast", "festival", "fishing village", "forge", "ghost ship", "governor",
        "great hall", "goons", "grand market", "haven", "ironworks", "island", "king's court", "laboratory",
		"library", "lighthouse", "lookout", "market", "masquerade", "merchant ship", "militia", "mine",
		"mining village", "minion", "mint", "moat", "moneylender", "monument", "mountebank", "native village", "navigator",
		"nobles", "outpost", "pawn", "pearl diver", "peddler", "pirate ship", "prince", "rabble", "remodel", "saboteur", "salvager",
		"scout", "sea hag", "secret chamber", "shanty town", "smithy", "smugglers", "spy",
		"steward", "swindler", "tactician", "thief", "throne room", "torturer", "trade route", "trading post",
		"treasure map", "treasury", "tribute", "upgrade", "vault", "village", "walled village", "warehouse",
		"wharf", "wishing well", "witch", "woodcutter", "worker's village", "workshop",
		"abandoned mine", "altar", "armory", "band of misfits", "bandit camp", "beggar", "catacombs", "count", "cultist",
		"death cart", "forager", "fortress", "graverobber", "hermit", "hovel", "hunting grounds", "ironmonger", "junk dealer",
		"madman", "marauder", "market square", "mercenary", "mystic", "necropolis", "pillage", "poor house", "procession",
		"rats", "rebuild", "rogue", "ruined library", "ruined market", "ruined village", "sage", "scavenger", "squire",
		"storeroom", "survivors", "urchin", "vagrant", "wandering minstrel",
		"dame anna", "dame josephine", "dame molly", "dame natalie", "dame sylvia", "sir bailey", "sir destry", "sir martin", "sir michael", "sir vander",
		"farming village", "fortune teller", "hamlet", "harvest", "horse traders", "hunting party", "jester", "menagerie", "remake", "tournament", "young witch",
		"bag of gold", "followers", "princess", "trusty steed",
		"border village", "develop", "duchess", "haggler", "mandarin", "nomad camp", "oasis", "scheme", "spice merchant", "stables",
		"trader", "crossroads", "oracle", "jack of all trades", "noble brigand", "cartographer", "embassy", "highway", "inn", "margrave",
		"alchemist", "apothecary", "familiar", "golem", "herbalist", "possession", "scrying pool", "transmute", "university",
		"advisor", "baker", "butcher", "candlestick maker", "doctor", "herald", "journeyman", "merchant guild", "plaza",
		"soothsayer", "stonemason", "taxman", "watchtower",
		"apprentice", "guide", "distant lands", "caravan guard", "amulet", "artificer", "bridge troll", "champion", "disciple",
		"dungeon", "duplicate", "fugitive", "gear", "giant", "haunted woods", "hero", "hireling", "lost city", "magpie", "messenger",
		"miser", "page", "peasant", "port", "ranger", "ratcatcher", "raze", "royal carriage", "soldier", "storyteller", "swamp hag",
		"teacher", "transmogrify", "treasure hunter", "warrior", "wine merchant"
		});
	/// <summary>
	/// Lower-case names counted as victory cards for the silk road bonus.
	/// </summary>
	private List<string> victoryCardNames = new List<string>(new string[]{
		"colony", "duchy", "duke", "estate", "gardens", "great hall", "harem", "island", "nobles", "province",
		"feodum", "overgrown estate",
		"dame josephine",
		"fairgrounds", "tunnel", "silk road", "farmland",
		"vineyard",
		"distant lands"
	});

	/// <summary>
	/// In debug configuration, pressing T calls DebugSpecialCards.
	/// </summary>
	void	Update() {

		if (DomConfig.isDebug() && Input.GetKeyDown(KeyCode.T)) {
    		DebugSpecialCards();
		}
	}
	public void setVPCounterEnabled(bool enabled) {
		// Toggles the parent object, so the text is hidden or shown together with everything else
		// under that parent.
		vpCounter.transform.parent.gameObject.SetActive(enabled);
	}
	/// <summary>
	/// Takes the mapped id (for example "victoryPointTokens"), not the raw counter name; an id with
	/// no slot throws KeyNotFoundException.
	/// </summary>
	public void setCounterValue(string id, int value) {
		pCounters[pMapCounters[id]].text = string.Empty + value;
		if (id == "victoryPointTokens") {
			vpTokenCounter = value;
			// Passing 0 redraws the total with the new token value without changing vpCount.
			addVictoryPointsToCounter(0);
		}
		else if (id == "tradeRouteTokens") {
			// Trade route tokens show the same value on every player's counter, so each instance
			// in the scene is updated; each one needs a tradeRouteTokens slot or its lookup
			// throws.
			var allCounters = UnityEngine.Object.FindObjectsOfType<GamePlayHudPlayerCounters>();
			foreach (GamePlayHudPlayerCounters counter in allCounters)
			{
				counter.pCounters[counter.pMapCounters[id]].text = string.Empty + value;
			}
 		}
	}
	/// <summary>
	/// Takes the raw counter name such as "coinTokenCount", maps it to an id and returns that
	/// slot's background position; unknown names give the zero vector.
	/// </summary>
	public Vector3 getPosEffect(string id) {
		string idCounter = getNameId(id);

		if (idCounter != string.Empty) {
			return pBgCounters[pMapCounters[getNameId(id)]].transform.localPosition;
		}

		return new Vector3(0f, 0f, 0f);
	}
	public void	setCounters(List<string> counters) {
		// Dictionary.Add throws on a repeated id. Every unknown name maps to the same empty key,
		// so a second unknown name also throws.
		foreach(string counter in counters) {
			pMapCounters.Add(getNameId(counter), pMaxCounters);
			setImage(pBgCounters[pMaxCounters], getNameImage(counter));
			pCounters[pMaxCounters].text = "0";
			pBgCounters[pMaxCounters].gameObject.SetActive(true);
			pMaxCounters++;
		}
	}
	/// <summary>
	/// Returns the value stored in pMapCounters for victoryPointTokens, which is the slot index
	/// setCounters assigned, or 0 when that counter was never set up.
	/// </summary>
	public int	getVictoryPointToken() {
		if (pMapCounters.ContainsKey("victoryPointTokens")) {
			return pMapCounters["victoryPointTokens"];
		}
		return 0;
	}
	/// <summary>
	/// getNameId and getNameImage map the same four raw counter names; any other name yields an
	/// empty string.
	/// </summary>
	private string	getNameId(string nameCounter) {
		if (nameCounter == "pirateCoinCount") {
			return "pirateCoins";
		}
		if (nameCounter == "coinTokenCount") {
			return "coinTokens";
		}
		if (nameCounter == "victoryPointTokenCount") {
			return "victoryPointTokens";
		}
		if (nameCounter == "tradeRouteTokenCount") {
			return "tradeRouteTokens";
		}
		return string.Empty;
	}
	private string	getNameImage(string nameCounter) {
		if (nameCounter == "pirateCoinCount") {
			return "ui_pirate_counter_background";
		}
		if (nameCounter == "coinTokenCount") {
			return "ui_coin_token_counter_background";
		}
		if (nameCounter == "victoryPointTokenCount") {
			return "ui_victory_point_counter_background";
		}
		if (nameCounter == "tradeRouteTokenCount") {
			return "ui_trade_route_token_counter_background";
		}
		return string.Empty;
	}
	private void		setImage(Image img, string name) {
		string		pathImg	= "ui_gameplay/backgroundZones/" + name;

		Sprite		sprite = GamePlayHud.i().pGamePlayAssets.getSprite(pathImg);
		// When the sprite lookup returns null, the image keeps whatever sprite it already had.
		if (sprite != null) {
			img.sprite = sprite;
		}
	}
	/// <summary>
	/// Shows vpCount + vpTokenCounter + card bonus: with 3 base points, 2 tokens and 4 bonus points
	/// the text reads 9. When vpCounter is null, the amount is not added at all.
	/// </summary>
	public void addVictoryPointsToCounter(int amount) {
		if (vpCounter != null) {
			vpCount += amount;
			vpCounter.text = (vpCount + vpTokenCounter + getVPFromSpecialCards()).ToString();
		} else {
			Debug.LogError("vpCounter is null");
		}
	}
	/// <summary>
	/// Only updates counts and does not redraw the total; a later addVictoryPointsToCounter call
	/// shows the effect.
	/// </summary>
	public void addVictoryPointCard(string cardName, CardMethod method) {
		switch (method) {
		case CardMethod.Gaining:
			numCards++;
			if (cardsCount.ContainsKey(cardName)) {
                int value = cardsCount[cardName];
                value++;
                cardsCount[cardName] = value;
            } else {
                cardsCount[cardName] = 1;
			}
			break;
		case CardMethod.Thrashing:
			// numCards and the named counters below drop even when the name had no entry in
			// cardsCount.
			numCards--;
			if (cardsCount.ContainsKey(cardName)) {
				int value = cardsCount[cardName];
				value--;
				if (value < 1) {
					cardsCount.Remove(cardName);
				} else {
					cardsCount[cardName] = value;
				}
			}
			break;
		}
		if (cardName == "silver") {
			if (method == CardMethod.Gaining) {
				numSilvers++;
			} else if (method == CardMethod.Thrashing) {
				numSilvers--;
			}
		} else if (cardName == "duchy") {
			if (method == CardMethod.Gaining) {
				numDuchiesCards++;
			} else if (method == CardMethod.Thrashing) {
				numDuchiesCards--;
			}
		} else if (cardName == "fairgrounds") {
			if (method == CardMethod.Gaining) {
				numFairgrounds++;
			} else if (method == CardMethod.Thrashing) {
				numFairgrounds--;
			}
		} else if (cardName == "silk road") {
			if (method == CardMethod.Gaining) {
				numSilkroads++;
			} else if (method == CardMethod.Thrashing) {
				numSilkroads--;
			}
		} else if (cardName == "vineyard") {
			if (method == CardMethod.Gaining) {
				numVineyards++;
			} else if (method == CardMethod.Thrashing) {
				numVineyards--;
			}
		} else if (cardName == "duke") {
			if (method == CardMethod.Gaining) {
				numDukes++;
			} else if (method == CardMethod.Thrashing) {
				numDukes--;
			}
		} else if (cardName == "gardens") {
			if (method == CardMethod.Gaining) {
				numGardens++;
			} else if (method == CardMethod.Thrashing) {
				numGardens--;
			}
		} else if (cardName == "feodum") {
			if (method == CardMethod.Gaining) {
				numFeodums++;
			} else if (method == CardMethod.Thrashing) {
				numFeodums--;
			}
		}
		// Category totals are rebuilt from cardsCount after every change, not adjusted step by
		// step.
		numOfDifferentCards = 0;
		numActionCards = 0;
		numVictoryCards = 0;
		foreach(String key in cardsCount.Keys) {
			numOfDifferentCards++;
			if (actionCardNames.FindIndex(x => x.ToString() == key) != -1) {
                numActionCards += cardsCount[key];
            }
			if (victoryCardNames.FindIndex(y => y.ToString() == key) != -1) {
                numVictoryCards += cardsCount[key];
            }
        }
	}
	/// <summary>
	/// Each bonus uses integer division, so partial sets score nothing. Examples: 2 gardens with 23
	/// cards give 2 * (23 / 10) = 4; 1 fairgrounds with 12 different names gives 1 * 2 * (12 / 5) =
	/// 4; 2 feodums with 7 silvers give 2 * (7 / 3) = 4; dukes score one point per duchy.
	/// </summary>
	private int getVPFromSpecialCards() {
        int totalVP = 0;
		if (numFairgrounds > 0) {
			totalVP += numFairgrounds * 2 * (numOfDifferentCards / 5);
		}
		if (numSilkroads > 0) {
			totalVP += numSilkroads * (numVictoryCards / 4);
		}
		if (numVineyards > 0) {
			totalVP += numVineyards * (numActionCards / 3);
		}
		if (numDukes > 0) {
			totalVP += numDukes * numDuchiesCards;
		}
		if (numGardens > 0) {
			totalVP += numGardens * (numCards / 10);
		}
		if (numFeodums > 0) {
			totalVP += numFeodums * (numSilvers / 3);
		}
        return totalVP;
    }
	private void DebugSpecialCards() {
    }
}
