/*
 * Keeps an ordered list of Card objects for one board area and places them by asking each card to
 * fly to the zone's RectTransform, stacking them in depth by pOffsetZ per list index. setZone must
 * run after Awake: the zone name it receives decides the ZoneArea and whether a CardSupply info
 * panel is instantiated and wired to click handlers. moveCard, remove and setInfo together keep
 * the panel's count, displayed supply face and disabled state in step with the list, always
 * treating the last list element as the top card. The remaining methods toggle particle effects on
 * the panel and route panel clicks either to a zoom view or to a destination zone chosen through
 * DomClient.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class CardZone : MonoBehaviour
{    
    /// <summary>
    /// setZoneArea chooses the value from substrings of the zone name. NONE is the field's default
    /// value until setZone runs.
    /// </summary>
    public enum ZoneArea
    {
        NONE,
        Supply,
        Deck,
        Trash,
        Discard,
        Other
    }

    /// <summary>
    /// The last element is the top card, which getLast, setInfo and the click handlers read. A
    /// card's index times pOffsetZ gives its depth offset in sortZ.
    /// </summary>
    public List<Card> pCards;
    /// <summary>
    /// Matched mostly by substring ("supply", "deck", "discard", "deck."), but exactly for "trash"
    /// and "deck.0". Awake sets it to empty so the Contains checks don't fail before setZone runs.
    /// </summary>
    protected string pNameZone;
    public ZoneArea pZoneArea;
    public RectTransform pTransForm;
    public CardSupply pCardSupply;
    /// <summary>
    /// Multiplied by a card's list index to get that card's z offset from the zone position.
    /// </summary>
    protected float pOffsetZ;
    /// <summary>
    /// For supply zones this is the part of the zone name after the first '.', for example
    /// "supply.x" gives "x". It stays empty for other zones.
    /// </summary>
    protected string pZoneNameCard;
    /// <summary>
    /// Black market zones skip restacking, always show a card back on the panel, and report
    /// outZoneCard's position from getPos.
    /// </summary>
    public bool pBlackMarketDeck;
    protected DragZoneChecker zoneChecker;
    /// <summary>
    /// CardZoneDrag.moveCard raises this only for the duration of its call to remove on the source
    /// zone.
    /// </summary>
    public bool pDrag;

    public int pPage = -1;

    /// <summary>
    /// These static lists are opened by clickButtonCard when the panel's pExpand value matches the
    /// key that the corresponding show method passes.
    /// </summary>
    public static List<string> cardsRuins = new List<string> { "abandonedMine", "ruinedLibrary", "ruinedMarket", "ruinedVillage", "survivors" };
    public static List<string> cardsKnights = new List<string> { "dameAnna", "dameJosephine", "dameMolly", "dameNatalie", "dameSylvia", "sirBailey", "sirDestry", "sirMartin", "sirMichael", "sirVander" };
    public static List<string> cardsPrizes = new List<string> { "bagOfGold", "diadem", "followers", "princess", "trustySteed" };
    public static List<string> cardsPageUpgrades = new List<string> { "treasureHunter", "warrior", "hero", "champion" };
    public static List<string> cardsPeasantUpgrades = new List<string> { "soldier", "fugitive", "disciple", "teacher" };

    /// <summary>
    /// Each show method below hands one static list and its key string to the HUD's pShowMore
    /// panel.
    /// </summary>
    public static void showCardsRuins()
    {
        GamePlayHud.i().pShowMore.show(cardsRuins, "ruins");
    }

    public static void showCardsKnights()
    {
        GamePlayHud.i().pShowMore.show(cardsKnights, "knights");
    }

    public static void showCardsPrizes()
    {
        GamePlayHud.i().pShowMore.show(cardsPrizes, "prizes");
    }

    public static void showCardsPageUpgrades()
    {
        GamePlayHud.i().pShowMore.show(cardsPageUpgrades, "pageUpgrades");
    }

    public static void showCardsPeasantUpgrades()
    {
        GamePlayHud.i().pShowMore.show(cardsPeasantUpgrades, "peasantUpgrades");
    }    

    /// <summary>
    /// Resets the state that setZone and the card methods rely on. The DragZoneChecker is the first
    /// one found in the scene, and CardZoneDrag uses it to test drop areas.
    /// </summary>
    void Awake()
    {
        pZoneNameCard = string.Empty;
        pNameZone = string.Empty;
        this.pCards = new List<Card>();
        this.zoneChecker = FindObjectOfType<DragZoneChecker>();
    }

    /// <summary>
    /// A card already in the list is not added twice, but every card is still notified through
    /// zoneUpdated.
    /// </summary>
    protected void addCard(Card c)
    {
        if (pCards.IndexOf(c) < 0)
        {
            this.pCards.Add(c);
        }
        this.zoneUpdated();
    }

    /// <summary>
    /// Removing a card that isn't in the list changes nothing, yet zoneUpdated still runs.
    /// </summary>
    protected void removeCard(Card c)
    {
        this.pCards.Remove(c);
        this.zoneUpdated();
    }

    /// <summary>
    /// z is taken before the card is added, so the new card at index Count gets pOffsetZ*Count. For
    /// example, with 3 cards and an offset of 0.5 it gets 1.5, which matches where sortZ would
    /// place it. Supply and black market zones flatten z to 0 and reactivate their GameObject.
    /// After the card is added it flies to the zone, and setInfo then refreshes the panel.
    /// </summary>
    public virtual void moveCard(Card card)
    {
        float z = pOffsetZ * this.pCards.Count;

        //Uso a carta do supply zone no inicio do round
        if (this.pNameZone.Contains("supply") && !this.pBlackMarketDeck)
        {
            z = 0f;
            // The incoming card's face becomes the panel's supply card only if the card is face
            // up, its face name is not "aceOfSpades", and its name does not contain ".999".
            if (card != null && !card.isBack() && card.getNameFace() != "aceOfSpades" && !card.getName().Contains(".999"))
            {
                pCardSupply.pHasCardBuilderCard = false;
                pCardSupply.setSupplyCard(card.getNameFace());
            }
            this.gameObject.SetActive(true);
        }
        else if (this.pBlackMarketDeck)
        {
            z = 0f;
            // Black market zones always display "back" whatever card arrives.
            pCardSupply.setSupplyCard("back");
            this.gameObject.SetActive(true);
        }

        this.addCard(card);
        // The flight target is the zone's world position plus the depth offset, scaled to the
        // zone's width and using the zone's rotation.
        card.StartFlightTo(pTransForm.position + new Vector3(0, 0, z), this.getScale(), pTransForm.eulerAngles, this);
        setInfo();
    }

    /// <summary>
    /// The base class ignores pos and always appends the card on top through moveCard. CardZoneDrag
    /// uses this to return a card to its original index.
    /// </summary>
    public virtual void moveCardPos(Card card, int pos)
    {
        this.moveCard(card);
    }

    public void setCosts(string cost, string coin)
    {
        if (pCardSupply != null)
        {
            pCardSupply.setCosts(cost, coin);
        }
    }

    /// <summary>
    /// Ratio of zone width to card width, applied to x and y. A zone 100 units wide with a card
    /// width of 200 gives (0.5, 0.5, 1).
    /// </summary>
    public Vector3 getScale()
    {
        float scale = this.pTransForm.sizeDelta.x / CardBuilderCardManager.CARD_WIDTH;
        return new Vector3(scale, scale, 1f);
    }

    /// <summary>
    /// Sends a new flight to every card so that the card at index i lands at z = pOffsetZ*i,
    /// closing gaps left by a removal.
    /// </summary>
    public void sortZ()
    {
        if (pBlackMarketDeck)
        {
            return;
        }

        for (int i = this.pCards.Count - 1; i >= 0; i--)
        {
            this.pCards[i].StartFlightTo(this.pTransForm.position + new Vector3(0, 0, pOffsetZ * i), this.getScale(), this.pTransForm.eulerAngles, this);
        }
    }

    /// <summary>
    /// Scans from the top down and returns the first card that is face down, either by name or by
    /// isBack, or whose name equals name exactly. A face-down card above a matching card is
    /// therefore returned first. Returns null if nothing matches.
    /// </summary>
    public Card getCardFromName(string name)
    {
        for (int i = this.pCards.Count - 1; i >= 0; i--)
        {
            string cardName = this.pCards[i].getName();
            if (Card.isBackName(cardName) || cardName == name || this.pCards[i].isBack())
            {
                return this.pCards[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the topmost card whose face name matches, or null.
    /// </summary>
    public Card getLastCardFace(string nameFace)
    {
        for (int i = this.pCards.Count - 1; i >= 0; i--)
        {
            string face = this.pCards[i].getNameFace();
            if (face == nameFace)
            {
                return this.pCards[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Counts every card whose face name matches. The scan direction does not affect the result.
    /// </summary>
    public int getCountCardFace(string nameFace)
    {
        int count = 0;
        for (int i = this.pCards.Count - 1; i >= 0; i--)
        {
            string face = this.pCards[i].getNameFace();
            if (face == nameFace)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns the topmost face-up card, or null if all cards are face down or the zone is empty.
    /// </summary>
    public Card getNotBack()
    {
        for (int i = this.pCards.Count - 1; i >= 0; i--)
        {
            if (!this.pCards[i].isBack())
            {
                return this.pCards[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the info panel from the card manager's prefab and makes it the last child of this
    /// zone. Its local scale, rotation and size are reset and its position is copied from the zone.
    /// The card button is sized to match the zone, the panel is given the supply name and a count
    /// of 0, and both buttons are wired. setZone calls this only for supply and deck names.
    /// </summary>
    private void createInfo()
    {
        RectTransform info = Instantiate(GamePlayHud.i().pCardManager.cardSupplyPrefab, pTransForm.position, pTransForm.rotation);
        this.pCardSupply = info.GetComponentInChildren<CardSupply>();
        info.name = "_Info";
        DomUtils.AddParentLast(info.transform, this.gameObject.transform);
        RectTransform infoRect = info.GetComponent<RectTransform>();
        infoRect.transform.localScale = new Vector3(1f, 1f, 1f);
        infoRect.transform.localRotation = Quaternion.Euler(0, 0, 0);
        infoRect.sizeDelta = new Vector2(0, 0);
        // updateTransForm later applies this same localPosition rule to a replacement transform.
        infoRect.transform.localPosition = pTransForm.localPosition;

        RectTransform btnCardRect = this.pCardSupply.btn_card.GetComponent<RectTransform>();
        btnCardRect.sizeDelta = pTransForm.sizeDelta;
        this.pCardSupply.setSupply(this.pZoneNameCard);
        this.pCardSupply.setCount(0, this.pTransForm.position);
        this.setClickButtons();
    }

    /// <summary>
    /// The panel is dereferenced without a check, so this requires a zone that has one, meaning a
    /// supply or deck name. Cards are not moved here.
    /// </summary>
    public void updateTransForm(RectTransform vTransForm)
    {
        pTransForm = vTransForm;
        pCardSupply.transform.localPosition = pTransForm.localPosition;
    }

    /// <summary>
    /// Moves the top card first and loops until getLast returns null. The loop therefore ends only
    /// once the destination's moveCard, or something it triggers, takes each card out of this
    /// zone's list.
    /// </summary>
    public void moveAllCards(CardZone zone)
    {
        Card last;
        for (last = this.getLast(); last != null; last = this.getLast())
        {
            zone.moveCard(last);
        }
    }

    public Transform getTransForm()
    {
        return this.pTransForm;
    }

    /// <summary>
    /// Black market zones report the card manager's outZoneCard position instead of their own.
    /// </summary>
    public virtual Vector3 getPos()
    {
        if (this.pBlackMarketDeck)
        {
            return GamePlayHud.i().pCardManager.outZoneCard.position;
        }
        return this.pTransForm.position;
    }

    /// <summary>
    /// Adds the parent's and the zone's local positions, then offsets by half the width to the
    /// right and half the height down. With parent (10,20), zone (5,5) and size (100,140) the
    /// result is (65,-45,0). The parent must have a RectTransform.
    /// </summary>
    public Vector3 getPosParticles()
    {
        RectTransform rectParent = this.pTransForm.parent.gameObject.GetComponent<RectTransform>();
        return new Vector3(
            rectParent.localPosition.x + pTransForm.sizeDelta.x * 0.5f + this.pTransForm.localPosition.x,
            rectParent.localPosition.y - pTransForm.sizeDelta.y * 0.5f + this.pTransForm.localPosition.y,
            0);
    }

    /// <summary>
    /// Sum of the parent's and the zone's local positions, with no size offset.
    /// </summary>
    public Vector3 getPosEmbargo()
    {
        RectTransform rectParent = this.pTransForm.parent.gameObject.GetComponent<RectTransform>();
        return new Vector3(
            rectParent.localPosition.x + this.pTransForm.localPosition.x,
            rectParent.localPosition.y + this.pTransForm.localPosition.y,
            0);
    }

    /// <summary>
    /// Offsets by the full width minus 20 to the right and the full height minus 30 down. With the
    /// same example values as getPosParticles the result is (95,-85,0).
    /// </summary>
    public Vector3 getPosParticlesPlus()
    {
        RectTransform rectParent = this.pTransForm.parent.gameObject.GetComponent<RectTransform>();
        return new Vector3(
            rectParent.localPosition.x + pTransForm.sizeDelta.x - 20f + this.pTransForm.localPosition.x,
            rectParent.localPosition.y - pTransForm.sizeDelta.y + 30f + this.pTransForm.localPosition.y,
            0);
    }

    /// <summary>
    /// Requires a panel. Turning the plus on creates its highlight particles only once, in blue or
    /// orange, and makes them active only when the parent object is. Turning it off destroys them
    /// and clears the reference, so the next call that turns it on creates them again.
    /// </summary>
    public void setPlus(bool value, bool blue = true)
    {
        pCardSupply.setViewPlus(value, blue);

        if (value)
        {
            if (pCardSupply.pParticleHighlight == null)
                pCardSupply.pParticleHighlight = ParticlesManager.i().getParticles(blue ? ParticlesManager.i().pCat3buy : ParticlesManager.i().pCat3buy_orange, getPosParticlesPlus());

            pCardSupply.pParticleHighlight.SetActive(transform.parent.gameObject.activeSelf);
        }
        else
        {
            if (pCardSupply.pParticleHighlight != null)
            {
                Destroy(pCardSupply.pParticleHighlight);
                pCardSupply.pParticleHighlight = null;
            }
        }
    }

    /// <summary>
    /// Only acts when a panel exists. It may re-enable the panel, recomputes the card count, and
    /// moves the panel back to be the last child of the zone.
    /// </summary>
    private void setInfo()
    {
        if (this.pCardSupply != null)
        {
            // This only enables the panel. Disabling an empty supply is handled by remove through
            // isDisable.
            if (this.pCards.Count > 0 && !this.getLast().getName().Contains(".999"))
            {
                this.pCardSupply.setDisable(false);
            }
            float z = 0f;
            if (this.pNameZone.Contains("supply"))
            {
                z = 0f;
            }
            Vector3 pos = this.pTransForm.position + new Vector3(0, 0, z);
            int count = 0;
            // A top card whose name contains ".999" is left out of the count. For example, 4 cards
            // with such a card on top show 3.
            if (pCards.Count > 0)
                count = (!this.getLast().getName().Contains(".999")) ? this.pCards.Count : this.pCards.Count - 1;

            // The "deck.0" zone shows 0 on its own panel and reports the real count to the HUD's
            // deck counter instead.
            if (this.pNameZone == "deck.0")
            {
                this.pCardSupply.setCount(0, pos);
                GamePlayHud.i().setCountDeck(count);
            }
            else
            {
                this.pCardSupply.setCount(count, pos);
            }
            DomUtils.AddParentLast(this.pCardSupply.transform, this.transform);
        }
    }

    /// <summary>
    /// The order of the tests matters: a name containing both "supply" and "deck" becomes Supply.
    /// "trash" must match exactly, while the other names are matched as substrings.
    /// </summary>
    private void setZoneArea()
    {
        if (this.pNameZone.Contains("supply"))
        {
            this.pZoneArea = ZoneArea.Supply;
        }
        else
        {
            if (this.pNameZone.Contains("deck"))
            {
                this.pZoneArea = ZoneArea.Deck;
            }
            else
            {
                if (this.pNameZone == "trash")
                {
                    this.pZoneArea = ZoneArea.Trash;
                }
                else
                {
                    if (this.pNameZone.Contains("discard"))
                    {
                        this.pZoneArea = ZoneArea.Discard;
                    }
                    else
                    {
                        this.pZoneArea = ZoneArea.Other;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Any earlier panel is destroyed first so that repeated calls don't pile up panels. Only
    /// supply and deck names get a new one.
    /// </summary>
    public void setZone(string name, RectTransform transform)
    {
        this.pNameZone = name;
        this.setZoneArea();
        this.pTransForm = transform;
        if (this.pCardSupply != null)
        {
            UnityEngine.Object.DestroyObject(this.pCardSupply.gameObject);
        }
        this.pCardSupply = null;
        if (name.Contains("supply") || name.Contains("deck"))
        {
            if (name.Contains("supply"))
            {
                // A supply name must contain a '.' or the [1] index throws. This value is set
                // before createInfo because createInfo passes it to the panel.
                this.pZoneNameCard = name.Split(new char[]
				{
					'.'
				})[1];
            }
            this.createInfo();
        }
    }

    public string getZoneName()
    {
        return this.pNameZone;
    }

    public string getZoneNameCard()
    {
        return this.pZoneNameCard;
    }

    /// <summary>
    /// Updates the panel, if there is one, and the stored name together.
    /// </summary>
    public void setZoneNameCard(string name)
    {
        if (this.pCardSupply != null)
        {
            this.pCardSupply.setSupplyCard(name);
        }
        this.pZoneNameCard = name;
    }

    /// <summary>
    /// Takes the top card each pass through the virtual remove, which also refreshes the panel and
    /// restacking each time. It then clears the card's render and destroys its GameObject.
    /// </summary>
    public void removeAll()
    {
        Card last;	    
        for (last = this.getLast(); last != null; last = this.getLast())
        {
            this.remove(last);
            last.removeRender(true);
            UnityEngine.Object.DestroyObject(last.gameObject);
        }
    }

    /// <summary>
    /// Clearing the reference lets the later null checks skip the destroyed panel.
    /// </summary>
    public void removeAllAndSupply()
    {
        this.removeAll();
        if (this.pCardSupply != null)
        {
            UnityEngine.Object.DestroyObject(this.pCardSupply.gameObject);
            this.pCardSupply = null;
        }
    }

    /// <summary>
    /// True only for supply zones with no cards. Deck and other zones are not reported as disabled.
    /// </summary>
    public bool isDisable()
    {
        return this.pNameZone.Contains("supply") && this.pCards.Count < 1;
    }

    /// <summary>
    /// Notifies each card currently in the list, after any add or remove.
    /// </summary>
    public void zoneUpdated()
    {        
        foreach (Card card in this.pCards)
        {
            card.setZoneUpdated();
        }
    }

    /// <summary>
    /// After the list removal, an empty supply disables its panel. Otherwise a non-black-market
    /// supply shows the removed card's face, using the same filter as moveCard, and this branch
    /// dereferences the panel unchecked. Zones whose name contains "deck." are not restacked.
    /// setInfo always runs last.
    /// </summary>
    public virtual void remove(Card card)
    {
        this.removeCard(card);
        if (this.isDisable())
        {
            if (this.pCardSupply != null)
            {
                this.pCardSupply.setDisable(true);
            }
        }
        else
        {
            //Uso a carta do supply zone caso a anterior n criada pelo jogador
            if (this.pNameZone.Contains("supply") && !this.pBlackMarketDeck)
            {
                if (card != null && !card.isBack() && card.getNameFace() != "aceOfSpades" && !card.getName().Contains(".999"))
                {
                    pCardSupply.pHasCardBuilderCard = false;
                    this.pCardSupply.setSupplyCard(card.getNameFace());
                }
                this.gameObject.SetActive(true);
            }
        }
        if (!this.pNameZone.Contains("deck."))
        {
            this.sortZ();
        }
        this.setInfo();
    }

    /// <summary>
    /// Returns the top card, or null when the zone is empty.
    /// </summary>
    public Card getLast()
    {
        if (this.pCards.Count > 0)
        {
            return this.pCards[this.pCards.Count - 1];
        }
        return null;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Does nothing when the zone has no panel.
    /// </summary>
    public void setLock(bool value)
    {
        if (this.pCardSupply != null)
        {
            this.pCardSupply.setLock(value);
        }
    }

    /// <summary>
    /// A positive value creates the embargo particles once at getPosEmbargo, active only when the
    /// parent object is. Zero or a negative value destroys them and clears the reference.
    /// </summary>
    public void setEmbargo(int value)
    {
        if (this.pCardSupply != null)
        {
            this.pCardSupply.setEmbargo(value);
            if (value > 0)
            {
                if (pCardSupply.pParticleEmbargo == null)
                    pCardSupply.pParticleEmbargo = ParticlesManager.i().getParticles(ParticlesManager.i().pParticleEmbargo, getPosEmbargo());

                pCardSupply.pParticleEmbargo.SetActive(transform.parent.gameObject.activeSelf);       
            }
            else
            {
                if (pCardSupply.pParticleEmbargo != null)
                {
                    UnityEngine.Object.Destroy(pCardSupply.pParticleEmbargo);
                    pCardSupply.pParticleEmbargo = null;
                }
            }           
        }
    }

    /// <summary>
    /// Follows the same create-once and destroy-on-false pattern as setEmbargo, placing the
    /// particles at getPosParticles.
    /// </summary>
    public void setTradeRoute(bool value)
    {
        if (this.pCardSupply != null)
        {
            this.pCardSupply.setTradeRoute(value);
            if (value)
            {
                if (pCardSupply.pParticleTrade == null)
                    pCardSupply.pParticleTrade = ParticlesManager.i().getParticles(ParticlesManager.i().pParticleTrade, getPosParticles());

                pCardSupply.pParticleTrade.SetActive(transform.parent.gameObject.activeSelf);
            }
            else
            {
                if (pCardSupply.pParticleTrade != null)
                {
                    UnityEngine.Object.Destroy(pCardSupply.pParticleTrade);
                    pCardSupply.pParticleTrade = null;
                }
            }
        }
    }
    
    /// <summary>
    /// Only applies to supply zones with a panel. Each existing particle object is moved to its
    /// local UI position scaled by ParticleCamera.SCALE.
    /// </summary>
    public void updatePosParticles()
    {
        if (pCardSupply != null && pNameZone.Contains("supply"))
        {
            if (pCardSupply.pParticleTrade != null)
            {
                pCardSupply.pParticleTrade.transform.localPosition = getPosParticles() * ParticleCamera.SCALE;
            }
            if (pCardSupply.pParticleEmbargo != null)
            {
                pCardSupply.pParticleEmbargo.transform.localPosition = getPosEmbargo() * ParticleCamera.SCALE;
            }
            if (pCardSupply.pParticleHighlight != null)
            {
                pCardSupply.pParticleHighlight.transform.localPosition = getPosParticlesPlus() * ParticleCamera.SCALE;
            }
        }
    }

     
    /// <summary>
    /// The panel is read before any other check, so this requires one, and it is wired only through
    /// createInfo. A matching pExpand key opens that list and returns. Otherwise a black market
    /// zone zooms on a card back, and a face-up top card opens the zoom view, choosing the phone
    /// view when DomConfig.getZoomCard is true. The plus flag passed on follows the plus button's
    /// visibility.
    /// </summary>
    public void clickButtonCard()
    {
        if (pCardSupply.pExpand == "ruins")
        {
            showCardsRuins();
            return;
        }
        else if (pCardSupply.pExpand == "knights")
        {
            showCardsKnights();
            return;
        }
        else if (pCardSupply.pExpand == "prizes")
        {
            showCardsPrizes();
            return;
        }
        else if (pCardSupply.pExpand == "pageUpgrades")
        {
            showCardsPageUpgrades();
            return;
        }
        else if (pCardSupply.pExpand == "peasantUpgrades")
        {
            showCardsPeasantUpgrades();
            return;
        }

        Card last = this.getLast();
        if (this.pBlackMarketDeck)
        {
            GamePlayHud.i().pZoomCard.setCardBack();
        }
        else if (last != null && !last.isBack())
        {
            bool plus = false;
            if (pCardSupply != null && pCardSupply.plus.gameObject.activeSelf)
            {

                plus = true;
            }

            if (DomConfig.getZoomCard())
                GamePlayHud.i().pZoomCardPhone.setCardAndPlus(last, this, plus);
            else
                GamePlayHud.i().pZoomCard.setCardAndPlus(last, this, plus);
        }
        else if (pCardSupply != null)
        {
            // Fallback for an empty zone or a face-down top card: the panel's own face is zoomed,
            // and nothing happens if it is null.
            string cardFace = this.pCardSupply.getCardFace();
            if (cardFace != null)
            {
                GamePlayHud.i().pZoomCard.setCardFromFace(cardFace, this, false);
            }
        }
    }

    /// <summary>
    /// A supply zone whose card name uiSend reports as clickable returns without moving anything.
    /// Otherwise the top card's destination from uiSend is mapped to a zone key by the card
    /// manager, the card's plus-fly origin is set to this zone, and the card moves unless the key
    /// is empty.
    /// </summary>
    public void clickButtonPlus()
    {
        if (pNameZone.Contains("supply"))
        {
            if (pZoneNameCard != string.Empty && DomClient.i().uiSend.isClickables(pZoneNameCard))
            {
                return;
            }
        }

        Card last = this.getLast();
        if (last != null)
        {
            string zoneMove = DomClient.i().uiSend.uiMultiSelectCardDestination(last.getName());
            zoneMove = GamePlayHud.i().pCardManager.getCardZone(zoneMove, last.getNameFace());
            last.setFlyZonePlus(pTransForm.position);

            if (zoneMove != string.Empty)
            {
                GamePlayHud.i().pCardManager.pZones[zoneMove].moveCard(last);    
            }
        }
    }

    /// <summary>
    /// Runtime listeners are cleared before adding so that this zone's handlers are not attached
    /// twice to the same buttons.
    /// </summary>
    private void setClickButtons()
    {
        this.pCardSupply.btn_plus.onClick.RemoveAllListeners();
        this.pCardSupply.btn_plus.onClick.AddListener(
            () => {
                    this.clickButtonPlus();
                }
        );
        this.pCardSupply.getBtnCard().onClick.RemoveAllListeners();
        this.pCardSupply.getBtnCard().onClick.AddListener(
            () => {
                    this.clickButtonCard();
                }
        );
    }

    /// <summary>
    /// With a panel and at least one card, the plus is shown only if nodeReceive gives the top card
    /// a non-empty destination, and it is orange when pTargetsOrange is set. Otherwise each card,
    /// if there are any, highlights itself.
    /// </summary>
    public void setHighlightDestination()
    {
        if (this.pCardSupply != null && this.pCards.Count > 0)
        {
            string cardDestination = DomClient.i().nodeReceive.getCardDestination(this.getLast().getName());
            if (cardDestination != string.Empty)
            {
                setPlus(true, !DomClient.i().nodeReceive.pTargetsOrange);
            }
        }
        else
        {
            foreach (Card card in this.pCards)
            {
                card.setHighlightDestination();
            }
        }
    }

    IEnumerator setHighlightDestinationCoroutine()
    {
        // Waits for the fly duration plus the highlight delay before applying the highlight.
        yield return new WaitForSeconds(DomSetting.getFlyDuration() + DomSetting.getHighlightDelay());
        setHighlightDestination();
    }

    /// <summary>
    /// Each call starts its own coroutine, and each one applies the highlight when its wait ends.
    /// </summary>
    public void setHighlightDestinationDelay()
    {        
        StartCoroutine("setHighlightDestinationCoroutine");
    }

    

    /// <summary>
    /// Forwards setFlySource to every card in the zone.
    /// </summary>
    public void setFlySource()
    {
        foreach (Card card in this.pCards)
        {
            card.setFlySource();
        }
    }

    /// <summary>
    /// Does nothing when the zone has no panel.
    /// </summary>
    public void setPlayersToken(int player, string type, bool enable)
    {
        if (pCardSupply != null)
        {
            pCardSupply.setPlayersToken(player, type, enable);
        }
    }
}
