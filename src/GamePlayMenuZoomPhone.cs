/*
 * Shows a horizontal strip of zoomed cards that can be filtered to the "plus" cards. setCards must
 * run first: it splits card names into events and regular cards and sorts each group. On the first
 * setPlus or setCardAndPlus, setSupplys builds the display order pListAll and creates one zoom
 * card per name, laid out left to right. setPlus marks the cards whose zones it receives. viewAll
 * and viewPlus lay the strip out again with all cards or only the marked ones. A card is centred
 * by setting pContent's x to the negative of that card's x.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GamePlayMenuZoomPhone : MonoBehaviour
{
    public RectTransform    pContent;
    public CardBuildCardZoom pPrefabCard;
    public Toggle           pPlusToggle;

    /// <summary>
    /// Display order, built once by setSupplys and used by every later layout.
    /// </summary>
    private List<string>    pListAll;
    /// <summary>
    /// Names of cards whose zones were last passed to setPlus, in zone order.
    /// </summary>
    private List<string>    pListPlus = new List<string>();
    /// <summary>
    /// Zoom cards keyed by card name, filled once in setSupplys; every later lookup indexes into it
    /// directly.
    /// </summary>
    private Dictionary<string, CardBuildCardZoom> pCards =
        new Dictionary<string, CardBuildCardZoom>();
    private List<string> pCardsNames;
    private List<string> pEventsNames;
    private Dictionary<string, CardZone> pSupplys;

    public void setCards(List<string> cards)
    {
        pCardsNames = new List<string>();
        pEventsNames = new List<string>();
        foreach (string cardName in cards)
        {
             if(DataManager.i().getDataCard(cardName).isEvent()) {
                 pEventsNames.Add(cardName);
             } else {
                 pCardsNames.Add(cardName);
             }
        }

        pCardsNames.Sort(delegate (string dc1, string dc2)
        {
            return DataManager.i().getDataCard(dc1).CompareTo(DataManager.i().getDataCard(dc2));
        });
        pEventsNames.Sort(delegate (string dc1, string dc2)
        {
            return DataManager.i().getDataCard(dc1).CompareTo(DataManager.i().getDataCard(dc2));
        });
    }

    /// <summary>
    /// All plus flags are cleared first, so cards missing from pZones lose their mark. Zones whose
    /// card has no zoom card are skipped.
    /// </summary>
    public void setPlus(List<CardZone> pZones)
    {
        pListPlus.Clear();
        if (pSupplys == null)
        {
            setSupplys();
        }
        foreach(KeyValuePair<string, CardBuildCardZoom> card in pCards)
        {
            card.Value.setPlus(false);
        }
        foreach (CardZone zone in pZones)
        {
            string name = zone.getZoneNameCard();
            if (pCards.ContainsKey(name))
            {
                pCards[name].setPlus(true);
                pCards[name].setZone(zone);
                pListPlus.Add(name);
            }
        }
    }

    /// <summary>
    /// Lays out the strip and centres the zone's card. The zone's card name must be in pCards, or
    /// the last line throws.
    /// </summary>
    public void setCardAndPlus(Card card, CardZone zone, bool plus)
    {
        if (pSupplys == null)
        {
            setSupplys();
        }
        base.gameObject.SetActive(true);

        // When the toggle is on but plus is not wanted, only the toggle is switched off; neither
        // view method is called here.
        if (pPlusToggle.isOn && !plus)
        {
            pPlusToggle.isOn = !pPlusToggle.isOn;
        }
        else
        if (plus && pPlusToggle.isOn)
        {
            viewPlus();
        }
        else
        {
            viewAll();
        }

        pContent.localPosition = new Vector3(-pCards[zone.getZoneNameCard()].transform.localPosition.x, pContent.localPosition.y, pContent.localPosition.z);
    }

    private void setSupplys()
    {
        pSupplys = GamePlayHud.i().pCardManager.getZonesSupplys();

        List <string> supplys = new List<string>();
        foreach (string cardName in pCardsNames) //We use pCardsNames here because it doesn't include events.
        {
            if (pSupplys.ContainsKey(cardName))
            {
                supplys.Add(cardName);
            }
        }
        
        // Without the events-before setting, events are sorted in among the supply cards. With it,
        // the sorted events come first and the sorted supplies follow.
        if(!DomSetting.isEventsBefore()) {
            foreach (string cardName in pEventsNames) //We use pEventsNames here because it doesn't include cards.
            {
                supplys.Add(cardName);
            }
        }
        supplys.Sort(delegate (string dc1, string dc2)
        {
            return DataManager.i().getDataCard(dc1).CompareTo(DataManager.i().getDataCard(dc2));
        });
        pListAll = supplys;
        if (DomSetting.isEventsBefore()){
            pListAll = new List<string>();
            foreach (string cardName in pEventsNames)
            {
                pListAll.Add(cardName);
            }

            foreach (string cardName in supplys)
            {
                pListAll.Add(cardName);
            }
        }

        CardBuildCardZoom card;
        // Layout starts half a screen width in. An event card gets 200 extra before it and takes
        // 700; a regular card takes 500. At width 1366: regular at 683, then an event at
        // 683+500+200 = 1383, then the next card at 2083.
        float posX = getWidth() / 2;
        foreach (string cardName in pListAll)
        {
            Transform cardTransform = Instantiate(pPrefabCard.transform,
                            pPrefabCard.transform.position, pPrefabCard.transform.rotation);
            DomUtils.AddParentLast(cardTransform, pContent);
            cardTransform.localScale = pPrefabCard.transform.localScale;

            card = cardTransform.GetComponent<CardBuildCardZoom>();
            card.createCard(cardName);
            // Adding a duplicate name throws, so pListAll must hold each name only once.
            pCards.Add(cardName, card);
            
            if (card.pPrefabCard.isCardEvent())
            {
                posX += 200;
            }
            cardTransform.localPosition = new Vector3(posX, cardTransform.localPosition.y, cardTransform.localPosition.z);

            if (card.pPrefabCard.isCardEvent())
				posX += 700;
			else
				posX += 500;
            card.gameObject.SetActive(true);
        }
        // The final posX, including the gap after the last card, becomes the scrollable width.
        pContent.sizeDelta = new Vector2(posX, pContent.sizeDelta.y);
    }

    /// <summary>
    /// Uses the same spacing as setSupplys and reactivates any cards that viewPlus hid.
    /// </summary>
    private void viewAll()
    {        
        float posX = getWidth() / 2;
        foreach (string cardName in pListAll)
        {
            CardBuildCardZoom card = pCards[cardName];
            if (card.pPrefabCard.isCardEvent())
            {
                posX += 200;
            }
            RectTransform rT = card.gameObject.GetComponent<RectTransform>();
            rT.localPosition = new Vector3(posX, rT.localPosition.y, rT.localPosition.z);
            if (card.pPrefabCard.isCardEvent())
                posX += 700;
            else
                posX += 500;
            card.gameObject.SetActive(true);
        }
        pContent.sizeDelta = new Vector2(posX, pContent.sizeDelta.y);
    }
    /// <summary>
    /// Only marked cards use space and stay active, so the marked cards close up with no gaps.
    /// </summary>
    private void viewPlus()
    {
        float posX = getWidth() / 2;
        foreach (string cardName in pListAll)
        {
            CardBuildCardZoom card = pCards[cardName];
            if (pListPlus.IndexOf(cardName) >= 0)
            {
                if (card.pPrefabCard.isCardEvent())
                {
                    posX += 200;
                }
                RectTransform rT = card.gameObject.GetComponent<RectTransform>();
                rT.localPosition = new Vector3(posX, rT.localPosition.y, rT.localPosition.z);
                if (card.pPrefabCard.isCardEvent())
                    posX += 700;
                else
                    posX += 500;
                card.gameObject.SetActive(true);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
        }
        pContent.sizeDelta = new Vector2(posX, pContent.sizeDelta.y);
    }

    /// <summary>
    /// Picks a reference width from the camera aspect: 16:9 (about 1.78) gives 1366, 3:2 (1.5)
    /// gives 1230, and 4:3 gives 1024.
    /// </summary>
    public float getWidth()
    {
        if(Camera.main.aspect >= 1.71)
            return 1366;
        if(Camera.main.aspect >= 1.70)
            return 1310;
        else if(Camera.main.aspect >= 1.50)
            return 1230;
        else
            return 1024;
    }

    public void clickClose()
    {
        base.gameObject.SetActive(false);
    }

    public void clickNext()
    {

    }

    public void clickBack()
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    
    /// <summary>
    /// Returns the first card in the chosen list whose position, offset by the content, lies within
    /// 500 of the centre spot; returns an empty string if none does.
    /// </summary>
    private string getCenterCard(bool plus)
    {
        List<string> list = pListAll;
        if (plus)
            list = pListPlus;
        foreach (string cardName in list)
        {
            CardBuildCardZoom card = pCards[cardName];
            RectTransform rT = card.gameObject.GetComponent<RectTransform>();
            if (Mathf.Abs(pContent.localPosition.x + rT.localPosition.x) < 500)
            {
                return cardName;
            }
        }
        return string.Empty;
    }

    public void onPlusToggle()
    {
        // The toggle has already changed, so passing !isOn searches the list that matched the view
        // shown before the change.
        string center = getCenterCard(!pPlusToggle.isOn);

        if (!pPlusToggle.isOn)
        {
            viewAll();
            if (center == string.Empty && pListAll.Count > 0)
                center = pListAll[0];
        }
        else
        {
            viewPlus();
            if (center == string.Empty)
            {
                if (pListPlus.Count > 0)
                {
                    center = pListPlus[0];
                }
            }
            else
            {
                // Walks forward in pListAll to the next marked card. With pListAll [A,B,C,D], plus
                // [B,D] and centre C, it lands on D. If it runs past the end, it falls back to the
                // last marked card, or to none.
                int index = pListAll.IndexOf(center);
                bool pass = false;
                while (!pListPlus.Contains(center) && !pass)
                {
                    index++;
                    if (pListAll.Count > index)
                    {
                        center = pListAll[index];
                    }
                    else
                    {
                        pass = true;
                        if (pListPlus.Count > 0)
                        {
                            center = pListPlus[pListPlus.Count - 1];
                        }
                        else
                        {
                            center = string.Empty;
                        }
                    }
                }
            }
        }

        // With nothing to centre, the strip returns to its start.
        if (center == string.Empty)
        {
            pContent.localPosition = new Vector3(0f, pContent.localPosition.y, pContent.localPosition.z);
        }
        else
        {
            pContent.localPosition = new Vector3(-pCards[center].transform.localPosition.x, pContent.localPosition.y, pContent.localPosition.z);
        }
    }
}
