/*
 * Shows one card on screen, moves it between zones with an animated flight, and passes its clicks
 * and drags on to the game HUD. StartFlightTo sets the flight targets and sets cardState to 0;
 * each frame, Update then calls Fly, which may first pause at a zoom spot and then eases to the
 * target, sets cardState to 1, moves the card into its content holder, and hides it if asked.
 * Changing zone sets zoneUpdated, so the next Update either drops or rebuilds the pooled render
 * taken from CardBuilderCardManager. setName splits the name into a face that picks the render and
 * the turnCard flag.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Card : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler 
{
    /// <summary>
    /// The callback receives the face name, not the full instance name.
    /// </summary>
    public delegate void clickCardPlusCallback(string card);

    private const float FlyTime = 0f;
    public clickCardPlusCallback pClickCardPlusCallback;
    public UnityEngine.UI.Button pBtnPlus;
    public UnityEngine.UI.Image pColl;
    public UnityEngine.UI.Image pShadow;
    public UnityEngine.UI.Image pImgCount;
    public UnityEngine.UI.Text pCount;
    public UnityEngine.UI.Image pImgOUICoin;
    public UnityEngine.UI.Text pOUICoin;
    public CardHighlight pHighlight;

    /// <summary>
    /// Render taken from CardBuilderCardManager.getCard; null when none is held, and it must be
    /// handed back through removeCard before another is taken.
    /// </summary>
    private CardBuilderCard pRender;
    /// <summary>
    /// Time.time at the start of the current flight leg; it restarts when the zoom pause ends.
    /// </summary>
    private float flyTime;
    /// <summary>
    /// Length of a flight leg in seconds; zero makes Fly land on its first frame.
    /// </summary>
    private float flyDuration;
    public Vector3 flySource;
    private Vector3 flyTarget;
    private Vector3 pZoomPos = new Vector3(0, 0, 0);
    public Vector3 flySourceScale;
    private Vector3 flyTargetScale;
    private Vector3 pZoomScale = new Vector3(1, 1, 1);
    public Vector3 flySourceRot;
    private Vector3 flyTargetRot;
    private Vector3 pZoomRot = new Vector3(0, 0, 0); 
    public bool turnCard;
    public Transform target;
    /// <summary>
    /// 0 while flying and 1 at rest; Update calls Fly only in state 0.
    /// </summary>
    public int cardState = 1;
    public string pName;
    /// <summary>
    /// The part of pName before the first '.', except that "back.stash" is kept whole.
    /// </summary>
    private string pNameFace;
    private Button pButton;
    public CardZone pZone;
    public bool pVisibleEndFly = true;
    /// <summary>
    /// Set by a zone change; the next Update re-evaluates the render and clears it.
    /// </summary>
    private bool zoneUpdated = false;
    /// <summary>
    /// Holder created lazily under the destination zone; the card is moved into it on landing and
    /// it is destroyed with the card.
    /// </summary>
    private RectTransform pContent;
    public BoxCollider2D coll;
    /// <summary>
    /// True while the current flight first visits the zoomPurchases spot before heading to
    /// flyTarget.
    /// </summary>
    private bool pZoomMove = false;
    /// <summary>
    /// Marks a render fetched under a "setCardCostGraphic_" key, so removeRender hands it back
    /// under that same key.
    /// </summary>
    private bool pIsSetCostGraphic = false;
    /// <summary>
    /// Remembered by showGroup so that checkShowGroup can show the stack overlays again after a
    /// flight.
    /// </summary>
    private bool pShowGroup = false;

    //input
    public void setClickPlus(clickCardPlusCallback callback)
    { 
        pClickCardPlusCallback = callback;
        // The plus button shows only while a callback is set; passing null hides it.
        pBtnPlus.gameObject.SetActive(callback != null);
        DomUtils.AddParentLast(pBtnPlus.transform, transform );

        if (callback != null) 
        {
            // Uses the orange sprite when nodeReceive.pTargetsOrange is true and blue otherwise.
            bool isBlue = !DomClient.i().nodeReceive.pTargetsOrange;
            if (isBlue)
            {
                setPlusBlue();
            }
            else
            {
                setPlusOrange();
            }
        }
    }
    public void setPlusBlue()
    {
        pBtnPlus.gameObject.GetComponent<UnityEngine.UI.Image>().sprite = GamePlayHud.i().pGamePlayAssets.getSprite("supply/ui_button_preview_plus");
    }
    public void setPlusOrange()
    {
        pBtnPlus.gameObject.GetComponent<UnityEngine.UI.Image>().sprite = GamePlayHud.i().pGamePlayAssets.getSprite("supply/ui_button_preview_plus_orange");
    }
    public void clickPlus()
    {
        if (pClickCardPlusCallback != null) 
        {
            // For a name like "village.12" this passes "village".
            pClickCardPlusCallback.Invoke(getNameFace());
        }
    }
    public Vector3 getPosEffect()
    {
        return transform.localPosition;
    }
    public void OnDrop(PointerEventData eventData)
    {
    }
    public void OnEndDrag(PointerEventData eventData) 
    {
        (GamePlayHud.i().pCardManager.pZones["drag"] as CardZoneDrag).endDragCard(this, eventData);
    }
    public void OnDrag(PointerEventData eventData)
    {
        (GamePlayHud.i().pCardManager.pZones["drag"] as CardZoneDrag).dragCard(this, eventData);
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        // A drag starts only while the highlight is visible, which setHighlight turns on only for
        // a non-empty state.
        if (pHighlight.gameObject.activeSelf == false)
            return;

        Dictionary<string, string> drags = DomClient.i().nodeReceive.getCardDestinations(getName());
        // A null destination map means this card has nowhere to go, so no drag begins.
        if (drags != null)
        {
            (GamePlayHud.i().pCardManager.pZones["drag"] as CardZoneDrag).beginDragCard(this, drags, eventData);
        }
    }
    //output

    public void setOUICoin(int value)
    {
        // Zero or a negative value hides the coin badge.
        if (value > 0)
        {
            pOUICoin.text = "" + value;
            pImgOUICoin.gameObject.SetActive(true);
            DomUtils.AddParentLast(pImgOUICoin.transform, transform);
        }
        else
        {
            pImgOUICoin.gameObject.SetActive(false);
        }
    }

    private void setShadow(int count)
    {
        // Counts 2–3 use sprite 2, 4–5 use 4, 6–7 use 6, and 8 or more use 8; a count of 5, for
        // example, loads "ui_large_card_stack_4".
        int stackSize = 2;
        if (count >= 8)
            stackSize = 8;
        else if (count >= 6)
            stackSize = 6;
        else if (count >= 4)
            stackSize = 4;
        var sprite = GamePlayHud.i().pGamePlayAssets.getSprite("ui_gameplay/ui_large_card_stack_" + stackSize);
        pShadow.sprite = sprite;
    }

    public void showGroup(int count) 
    {
        // A count of 0 or 1 clears the group flag and hides both overlays.
        if(count < 2){
            pShowGroup = false;
            pShadow.gameObject.SetActive(false);
            pImgCount.gameObject.SetActive(false);
        }else {
            // While the card is flying (cardState 0), the overlays stay hidden; Fly calls
            // checkShowGroup when it lands.
            pShowGroup = true;
            pCount.text = "" + count;
            pImgCount.transform.SetAsLastSibling();
            setShadow(count);
            //hide group
            pShadow.gameObject.SetActive(cardState != 0);
            pImgCount.gameObject.SetActive(cardState != 0);
        }
    }
    public void checkShowGroup()
    {
        // This only shows the overlays and never hides them.
        if (pShowGroup)
        {
            pShadow.gameObject.SetActive(true);
            pImgCount.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Shows the count badge without the shadow and without setting pShowGroup, for any count.
    /// </summary>
    public void showCountPrizes(int count) 
    {
        pCount.text = "" + count;
        pImgCount.transform.SetAsLastSibling();
        pImgCount.gameObject.SetActive(true);
    }
    private void setContent(Transform aTransform) 
    {
        if (pContent == null) 
        {            
            // Built once with a RectTransform and a CanvasRenderer, then reused on later flights.
            GameObject lContent = new GameObject("content", new System.Type[] { typeof(RectTransform), typeof(CanvasRenderer) });
            pContent = lContent.GetComponent<RectTransform>();                         
        }
        DomUtils.AddParentLast(pContent, aTransform);
        // Resets the holder to unit scale, no rotation, zero size and the zone's origin, so a card
        // moved into it sits relative to the zone.
        pContent.localScale = new Vector3(1, 1, 1);
        pContent.localRotation = UnityEngine.Quaternion.Euler(0f, 0f, 0f);
        pContent.sizeDelta = new Vector2(0, 0);
        pContent.localPosition = new Vector3(0, 0, 0);
        pContent.name = "content: " + name;
    }
    // Use this for initialization
    void Start () 
    {
        // Records the starting transform as the source of the first flight.
        setFlySource();
        // The Button is added at runtime with no visual transition, and its clicks go to
        // clickButton.
        pButton = gameObject.AddComponent<Button>(); 
        pButton.transition = Selectable.Transition.None;
        pButton.onClick.RemoveAllListeners();
        pButton.onClick.AddListener(() => { clickButton(); });
        // Scale factors compared with the 212×320 base art; a CARD_WIDTH of 106, for example,
        // gives lScaleX = 0.5.
        float lScaleX = CardBuilderCardManager.CARD_WIDTH / 212f;
        float lScaleY = CardBuilderCardManager.CARD_HEIGHT / 320f;
        pColl.transform.localScale = new Vector3(lScaleX, lScaleY, 1);
        // Moves the collider image half a card right and half a card down, to the card's centre.
        pColl.transform.localPosition = new Vector3(CardBuilderCardManager.CARD_WIDTH * 0.5f, -CardBuilderCardManager.CARD_HEIGHT * 0.5f, 0);
        pImgOUICoin.transform.localScale = new Vector3(lScaleX, lScaleY, 1);
        pImgOUICoin.transform.localPosition = new Vector3(CardBuilderCardManager.CARD_WIDTH * 0.5f, -CardBuilderCardManager.CARD_HEIGHT * 0.5f, 0);
        //stack
        pShadow.transform.localPosition = new Vector3(pShadow.transform.localPosition.x * lScaleX, pShadow.transform.localPosition.y * lScaleY, 0);
        // The shadow keeps its offset from the line above, scaled by the same factors as its size.
        pShadow.transform.localScale = new Vector3(lScaleX, lScaleY, 1);
    }
    public void setFlySource()
    {
        // Records world position but local scale and local Euler angles, the same spaces Fly
        // writes back.
        flySource = transform.position;
        flySourceScale = transform.localScale;
        flySourceRot = transform.localEulerAngles;
    }
    /// <summary>
    /// Moves the card at once and makes that spot the source of its next flight.
    /// </summary>
    public void setFlyZonePlus(Vector3 pos)
    {
        transform.position = pos;
        setFlySource();
    }
    public void setFlySourceOut()
    {
        transform.position = GamePlayHud.i().pCardManager.outZoneCard.position + new Vector3(0, 0, 0);
        setFlySource();
    }
    public void setFlyTagetOut()
    {
        // Changes only the target position; scale and rotation targets stay as they were.
        flyTarget = GamePlayHud.i().pCardManager.outZoneCard.position + new Vector3(0, 0, 0);
    }
    public void activeDragZone(bool value)
    {
    }
    public void setGrayScale(bool value)
    {
        // Does nothing while no render is held.
        if (pRender != null)
        {
            pRender.setGrayScale(value);
        }
    }
    public void clickButton()
    { 
        // Clicks are ignored with no zone, in NONE or Trash areas, and in the drag zone.
        if (pZone != null && pZone.pZoneArea != CardZone.ZoneArea.NONE && pZone.pZoneArea != CardZone.ZoneArea.Trash && pZone.getZoneName() != "drag")
        {
            string lZone = pZone.getZoneName();            
            if (lZone == "showMore")
            {
                GamePlayHud.i().pShowMore.clickCard(this);                
            }
            else if (lZone == "stashes")
            {
                GamePlayHud.i().pStashes.clickCard(this);                
            }            
            else if (lZone.Contains("nativeVillageMat") || lZone.Contains("islandMat") || lZone.Contains("durationMat") || lZone.Contains("tavernMat") || lZone.Contains("inheritanceMat"))
            {
                GamePlayHud.i().pMats.showCards(lZone);
            }
            else if (lZone.Contains("revealMat") && pHighlight.gameObject.activeSelf)
            {
                GamePlayHud.i().pMats.clickCard(getNameFace());
            }
            else
            {
                //check return card destination
                string lMyDestination = DomClient.i().uiSend.uiMultiSelectCardDestination(getName());
                lMyDestination = GamePlayHud.i().pCardManager.getCardZone(lMyDestination, getNameFace()); //search space in zoneDestination
                if (lMyDestination != string.Empty)
                {
                    GamePlayHud.i().pCardManager.pZones[lMyDestination].moveCard(this);
                    //see card out
                    if (GamePlayHud.i().pCardManager.isPage(lMyDestination) == false)
                        setFlyTagetOut();
                }
                else
                {
                    // With no destination, a face-up card outside hand zones opens the zoom view;
                    // a cost-graphic render zooms by its render id.
                    if (isBackName(getNameFace()) == false && pZone.getZoneName().Contains("hand") == false)
                    {
                        if (pRender.pIsSetCostGraphic)
                        {
                            GamePlayHud.i().pZoomCard.setCostGraphic("setCardCostGraphic_" + getNameFace() + "_" + pRender.pId);
                        }else
                        {
                            GamePlayHud.i().pZoomCard.setCard(this);
                        }                        
                    }                    
                }                
            }
        }      
    }

    public void setDownCard(bool value)
    { 
        turnCard = value;
    }

    private void setScaleCount()
    {
        float lScaleX = CardBuilderCardManager.CARD_WIDTH / 212f;
        float lScaleY = CardBuilderCardManager.CARD_HEIGHT / 320f;
        // Above a scale of 0.6 the badge scale is divided by the card's scale to keep its
        // on-screen size: with lScaleX 0.5 and a card scale of 0.8 it becomes 0.625.
        if (transform.localScale.x > 0.6f)
        {
            pImgCount.transform.localScale = new Vector3(lScaleX / transform.localScale.x, lScaleY / transform.localScale.y, 1);
        }
        else
        {
            pImgCount.transform.localScale = new Vector3(lScaleX, lScaleY, 1);
        }        
        pImgCount.transform.localPosition = new Vector3(25 * lScaleX, -25 * lScaleY, 0);
    }
    // Update is called once per frame
    void Update () 
    {
    if (cardState == 0)//is fly
        {          
            Fly();
        }
        else if (zoneUpdated) 
        {            
            //visible            
            if (pZone != null && (pZone.pZoneArea == CardZone.ZoneArea.NONE || (pZone.getLast().isFly() == false && this != pZone.getLast() && (pZone.pZoneArea == CardZone.ZoneArea.Deck || pZone.pZoneArea == CardZone.ZoneArea.Discard)))) 
            {//for panzer or auction.
                removeRender();
            }else 
            {//card builder render and coll
                // Otherwise the render is rebuilt from the face and the collider is turned on.
                setCardBuilder(pNameFace);  
                pColl.gameObject.SetActive(true);
            }
            zoneUpdated = false;            
        }
        //group visual
        if(pImgCount.gameObject.activeSelf)
        {
            // Recomputed every frame while the badge shows, because the card's scale can change
            // during a flight.
            setScaleCount();
        }
    }
    public bool isFly()
    { 
        return cardState == 0;
    }
    public void StartFlightToVisible(Vector3 targetTo, Vector3 targetToScale, Vector3 targetToRot, CardZone zone, bool visibleEndFly)
    { 
        StartFlightTo(targetTo, targetToScale, targetToRot, zone);
        // StartFlightTo always resets pVisibleEndFly to true, so the requested value is applied
        // afterwards.
        pVisibleEndFly = visibleEndFly;
        // When StartFlightTo found nothing to move, the card has already landed, so its visibility
        // is applied now; otherwise Fly applies it at the end of the flight.
        if (cardState == 1)
        {
            gameObject.SetActive(
                pVisibleEndFly
            );
        }
    }

/// <summary>
/// True only for moves from supply into a zone named discard* or deck*, and on the player's own
/// turn only for the listed names. From "supply" to "discard" on an opponent's turn, for example,
/// it returns true; on one's own turn with a "survivors" card it returns true too.
/// </summary>
public static bool NeedsToBeZoomed(bool isMyTurn, string cardName, string source, string destination)
{
    if (!destination.StartsWith("discard") && !destination.StartsWith("deck"))
    {
        return false;
    }
    if (isMyTurn && cardName != "abandonedMine" && cardName != "ruinedLibrary" && cardName != "ruinedMarket" && cardName != "ruinedVillage" && cardName != "survivors")
    {
        return false;
    }
    return source.StartsWith("supply");
}

    public void StartFlightTo(Vector3 targetTo, Vector3 targetToScale, Vector3 targetToRot, CardZone zone) 
    {
        // Hides the highlight, which makes the card not draggable until it is set again.
        pHighlight.gameObject.SetActive(false);//bug proper update for two pCardManager.pZones[currentLocation]
        // The card is parented under the flyCard layer for the length of the flight.
        DomUtils.AddParentLast(transform, GamePlayHud.i().pCardManager.flyCard);
        //set, after trash move
        pVisibleEndFly = true;
        //Content for focus, scroll...
        setContent(zone.gameObject.transform);
        //fly Zoom
        string lFromZone = pZone == null ? string.Empty : pZone.getZoneName();
        // With either zone missing, the duration stays zero and the card lands at once.
        string lToZone = zone == null ? string.Empty : zone.getZoneName();
        float lFlyDuration = 0;
        if (pZone != null && zone != null)
            lFlyDuration = DomSetting.getFlyDuration() * DomSetting.getFlightTimeMultiplier(lFromZone, lToZone);
        // During an ongoing flight the duration can only grow: a 0.5 s flight given a new 0.3 s
        // leg keeps 0.5 s.
        if (isFly() == false || lFlyDuration >= flyDuration) 
        {//when flight to card play on fly
            flyDuration = lFlyDuration;
        } 
        // Zooming needs a nonzero duration and uses the name up to its first '.'.
        pZoomMove = (flyDuration == 0 ? false : NeedsToBeZoomed(DomClient.i().nodeReceive.myTurn, getName().Split('.')[0], lFromZone, lToZone));
        //remove card and render at visibleEndFly
        if (pZone != null && pZone != zone)
        {
            // The card is removed only when the zone really changes, so moving again within the
            // same zone does not remove it.
            pZone.remove(this);//not removeRender() and content for latte fly ok for fly multiple
        }
        //update render and render stack
        //dont update render in fly render is back when dawn scribe
        if (zone.getZoneName().Contains("supply") == false && zone.pBlackMarketDeck == false)
            setCardBuilder(pNameFace);
        // setCardZone sets zoneUpdated, so the next Update checks the render against the new zone.
        setCardZone(zone);
        //flyStart
        if (Vector3.Distance(targetTo, transform.position) != 0 ||
            Vector3.Distance(targetToScale, transform.localScale) != 0 || 
            Vector3.Distance(targetToRot, transform.localEulerAngles) != 0)//not equal
        {
            //set source up when PlusCard new card and it is special zone
            gameObject.SetActive(true);
            // When the card is retargeted mid-flight, flyTime and flySource are kept, so the
            // flight continues on the same clock from its original source.
            bool wasFlying = isFly();
            cardState = 0;
            flyTarget = targetTo;
            flyTargetScale = targetToScale;
            flyTargetRot = targetToRot;  
            if (wasFlying == false)
            {
                flyTime = Time.time;
            }
        }
        else
        {
            // Target already reached: the card lands at once, shows its group overlays and goes
            // into its content holder.
            cardState = 1;            
            checkShowGroup();
            if (pContent != null) 
            {//visible?
                DomUtils.AddParentLast(transform, pContent);
            }
        }

    }
    public void setZoneUpdated()
    {
        zoneUpdated = true;
    }
    public void setCardZone(CardZone _zone)
    {
        pZone = _zone;
        zoneUpdated = true;
    }
    void OnDestroy()
    {         
        // Hands the render back without changing its raycast setting or the collider.
        removeRender(false);
        if (pContent != null)
            GameObject.Destroy(pContent.gameObject); 
    }
    public void removeRender(bool updateRenderAndColl = true)
    {
        if (pRender != null)//we need proper coll on replay overlay
        {
            // If the manager is gone, the render is only dropped and never handed back.
            if (CardBuilderCardManager.i() != null) {
                if (pIsSetCostGraphic)
                {
                    // The key here must match the one used when setCardCostGraphic fetched the
                    // render.
                    CardBuilderCardManager.i().removeCard("setCardCostGraphic_" + pNameFace + "_" + pRender.pId , pRender);
                }else
                {
                    CardBuilderCardManager.i().removeCard(pNameFace, pRender);
                }
            }
            if (updateRenderAndColl)
            {
                // Raycasts are turned back on before the render goes back to the pool, and the
                // collider stays on only in showMore.
                pRender.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
                pColl.gameObject.SetActive((pZone.getZoneName() == "showMore"));//make coll
            }
            pRender = null;
        }       
        
    }
    public void setCardBuilder(string cardFace)
    {
        // A cost-graphic render is kept unless the card now shows its back.
        if (pIsSetCostGraphic && !isBack())
            return;
        if (pRender != null)
        {
            // The same id does nothing; a different id first hands the old render back.
            if (cardFace != pRender.pId)
            {
                removeRender();
            }else
                return;
        }
        pRender = CardBuilderCardManager.i().getCard(cardFace, transform);
        // The render lets raycasts through, so this card's Button and collider receive the clicks.
        pRender.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }
    public void setCardCostGraphic(string graphic)
    {
        // Called again with a graphic the name contains, it restores the normal render, using that
        // graphic as the face.
        if (getName().Contains(graphic) && pIsSetCostGraphic)//remove cost graphic
        {
            removeRender();
            pIsSetCostGraphic = false;
            setCardBuilder(graphic);
            return;
        }else
        if (pRender != null)
        {
            removeRender();
        }
        pIsSetCostGraphic = true;
        // The render key is "setCardCostGraphic_", the face, "_" and the graphic.
        pRender = CardBuilderCardManager.i().getCard("setCardCostGraphic_" + getNameFace()  + "_" + graphic, transform);
        pRender.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
        pColl.gameObject.SetActive(true);
    }
    public void SetCardFace(string cardFace)
    {
        // Cards in supply zones, or with no zone, keep their current render.
        if (pZone != null && pZone.getZoneName().Contains("supply") == false)
        {//perform setCardFace
            setCardBuilder(cardFace);
        }
    }
    //update highlight and card highlight state
    public void setHighlight(string state)
    {
        if (state == string.Empty)
        {
            pHighlight.gameObject.SetActive(false);
        }else
        {
            // Re-attached under its own parent via AddParentLast before it is shown.
            DomUtils.AddParentLast(pHighlight.transform, pHighlight.transform.parent);
            pHighlight.gameObject.SetActive(true);
            pHighlight.setState(state);
        }
    }
    public void setHighlightDestination()
    {
        // The default state comes from nodeReceive; the destination area can override it below.
        string lStateHighlight = DomClient.i().nodeReceive.pHighlightState;
        string lDestination = DomClient.i().nodeReceive.getCardDestination(getName());        
        if (lDestination != string.Empty)
        {//when source card was return example with Layabout trash phase we switch highlight is from red to orange
            // Reads destination.area.name: discard gives orange, trash red, reveal or globalReveal
            // blue, and any other area keeps the default state.
            JSONNode data = JSON.Parse(lDestination);
            lDestination = data["destination"]["area"]["name"].Value;
            if (lDestination == "discard")//orange
                lStateHighlight = "highlightOrange";
            else if (lDestination == "trash")
                lStateHighlight = "highlightRed";
            else if (lDestination == "reveal" || lDestination == "globalReveal")
                lStateHighlight = "highlightBlue";
        }else
        {
            // A card with no destination gets no highlight.
            lStateHighlight = string.Empty;
        }
         setHighlight(lStateHighlight);
    }

    //fly
    private float easeOutExpo(float start, float distance, float elapsedTime, float duration)
    {//not used
        if (elapsedTime > duration) elapsedTime = duration;
        float exponent = -10;
        return (distance * (-Mathf.Pow(2, exponent * elapsedTime / duration) + 1) + start);
    }
    private float nonlinear(float t)
    {
        // Ease-in-out: 2t² below 0.5 and 1 − (2t−2)²/2 above it. So 0.25 gives 0.125, 0.5 gives
        // 0.5 on both branches, 0.75 gives 0.875, and 1 gives 1.
        float tt = t * 2;
        if (tt < 1) return t * tt;
        float nn = tt - 2;
        return 1 - (nn * nn) / 2;
    }

    public void Fly()
    {
        float flyElapsedTime = Time.time - flyTime;
        Vector3 newpos = transform.position;
        Vector3 newRot = transform.localEulerAngles;
        Vector3 newScale = transform.localScale;

        // The zoom spot is read every frame, so the card follows zoomPurchases if it moves.
        RectTransform lZoomedCard = GamePlayHud.i().pCardManager.zoomPurchases;
        pZoomScale = lZoomedCard.localScale;
        pZoomPos = lZoomedCard.position;

        if (pZoomMove)
        {
            if (flyElapsedTime < flyDuration)
            {
                //nonlinear
                float nomalized_t = flyElapsedTime / flyDuration;
                nomalized_t = nonlinear(nomalized_t);
                newpos = Vector3.Lerp(flySource, pZoomPos, nomalized_t);
                newScale = Vector3.Lerp(flySourceScale, pZoomScale, nomalized_t);
                newRot = Vector3.Lerp(flySourceRot, pZoomRot, nomalized_t);
            }else
            if (flyElapsedTime > flyDuration + DomSetting.getPauseForGain())
            {//time over wait for and xfly to the target                
                flyTime = Time.time;
                pZoomMove = false;
                flySource = pZoomPos;
                flySourceScale = pZoomScale;
                flySourceRot = pZoomRot;
            }
        }
        else
        {
            if (flyElapsedTime < flyDuration)
            {
                //nonlinear
                float nomalized_t = flyElapsedTime / flyDuration;
                nomalized_t = nonlinear(nomalized_t);
                newpos = Vector3.Lerp(flySource, flyTarget, nomalized_t);
                newScale = Vector3.Lerp(flySourceScale, flyTargetScale, nomalized_t);
                newRot = Vector3.Lerp(flySourceRot, flyTargetRot, nomalized_t);
            }
            else
            {
                // On landing the card snaps exactly to the target.
                newRot = flyTargetRot;
                newpos = flyTarget;
                newScale = flyTargetScale;
                cardState = 1;
                checkShowGroup();
                // Turns face-down in hand zones other than "hand.0", in deck zones and in the
                // black market deck; a stash card becomes "back.stash".
                if (pZone != null && 
                ((pZone.getZoneName().StartsWith("hand") && pZone.getZoneName() != "hand.0") || pZone.getZoneName().StartsWith("deck") || pZone.pBlackMarketDeck)
                )//render back
                    setName(pNameFace == "stash" ? "back.stash" : "back");
                // Source becomes target, so the next flight starts from here.
                flySource = flyTarget;
                flySourceScale = flyTargetScale;
                flySourceRot = flyTargetRot;
                gameObject.SetActive(pVisibleEndFly);
                if (pContent != null) 
                {
                    DomUtils.AddParentLast(transform, pContent);
                }
            }
        }
        transform.position = newpos;
        transform.localScale = newScale;
        // Rotation is rebuilt from Euler angles, the same form the flight values are interpolated
        // in.
        transform.localRotation = UnityEngine.Quaternion.Euler(newRot);
    }
    public string getNameFace() 
    {
        return pNameFace;
    }
    public void setName(string name) 
    {
        // "silver.7" gives the face "silver", while "back.stash" keeps its full name.
        string lFace = name.Split('.')[0];//face special
        if (name == "back.stash")
            lFace = name;
        // Runs before pName changes, so any isBack() check inside setCardBuilder still sees the
        // previous name.
        SetCardFace(lFace);
        pName = name;
        pNameFace = lFace;        
        gameObject.name = "Card: " + pName;
        setDownCard(isBack());
    }
    public static bool isBackName(string name)
    {
        return name == "back" || name == "back.stash";
    }
    public bool isBack()
    { 
        return isBackName(pName);
    }
    /// <summary>
    /// Unlike isBack, this is false for "back.stash".
    /// </summary>
    public bool isBackNoStash()
    {
        return pName == "back";
    }
    public string getName()
    {
        return pName;
    }

    public bool isDistantLandsRender()
    { 
        // True only while the held render's id is "distantLands".
        return pRender != null && pRender.pId == "distantLands";
    }
    public void SetTarget(Vector3 targetTo)
    { 
        // Changes only the target position; scale, rotation and timing stay the same.
        flyTarget = targetTo;
    }
}
