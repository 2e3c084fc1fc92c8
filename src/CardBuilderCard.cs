/*
 * Builds one card's picture as Unity UI objects from its JSON data. setCard turns the data into
 * two string maps: pData holds layout values, scale, colors and type flags, and pCardImages holds
 * sprite paths. setDisplayMode then rebuilds the content object and draws one layout from those
 * maps. Text is cloned under whatever pContent points at and images next to the image template, so
 * the code moves templates and swaps pContent to send output into the image, cost and coin
 * sub-containers. updateCost and updateCoin redraw cost and coin alone, and rules text uses a
 * slash-tag markup that is parsed, measured and laid out.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Call order matters: setCard must run before setIllustration, setDisplayMode, setCosts or
/// setBane, because they all read pData or pCardImages. setIllustration must come before
/// setDisplayMode to change what gets drawn.
/// </summary>
public class CardBuilderCard : MonoBehaviour {

    /// <summary>
    /// Raw id passed to setCard, kept as given even for the back ids that load other cards' data.
    /// getDictionaryData copies it into nameId, sprite error messages and the background layer id
    /// include it, and isVariableCoin matches against it.
    /// </summary>
    public string pId = "";

    /// <summary>
    /// Container that createText places new Text objects under. Render steps point it at the image,
    /// cost or coin container for their duration and then restore it, so text they draw lands in
    /// that sub-container.
    /// </summary>
    private RectTransform pContent;
    /// <summary>
    /// Child of pContent holding the full-card frame, illustration, name, type and rules text drawn
    /// by renderCardFullImage; recreated on each such render.
    /// </summary>
    private RectTransform pImageContent;
    /// <summary>
    /// Children of pContent holding only the cost or coin numbers. updateCost and updateCoin
    /// destroy and recreate them on every redraw, and hideImages removes them.
    /// </summary>
    private RectTransform pCostContent;
    private RectTransform pCoinContent;

    /// <summary>
    /// Layout data built by unifyCardData. Every value is a string, so numbers and flags are
    /// re-parsed with float.Parse, int.Parse and bool.Parse wherever they are used. updateCost and
    /// updateCoin overwrite the cost and coin entries only while drawing.
    /// </summary>
    private Dictionary<string,string> pData;
    /// <summary>
    /// Sprite paths keyed by role: the entries from CardBuilderHelper.getCardImages plus the fixed
    /// icon entries added in getCardImages. setIllustration replaces the frontImage entry.
    /// </summary>
    private Dictionary<string,string> pCardImages;
    /// <summary>
    /// Target size of the card. In unifyCardData a zero width or height means the base full or half
    /// size, which gives a scale of 1 on that axis.
    /// </summary>
    public float pWidth;
    public float pHeight;
    /// <summary>
    /// Selects half-size base dimensions in unifyCardData, and the half back and half bane images.
    /// </summary>
    public bool pIsHalf;

    /// <summary>
    /// Offsets used only for the event frame in renderCardFullImage, which is drawn 800 by 493 from
    /// this point.
    /// </summary>
    private const float offsetAdX = -188f;
    private const float offsetAdY = 73.5f;

    /// <summary>
    /// Last cost and coin strings actually drawn. updateCost and updateCoin return early when asked
    /// for the same value, and setDisplayMode clears both so a fresh layout always redraws them.
    /// </summary>
    public string pCurrentCost;
    public string pCurrentCoin;
    /// <summary>
    /// Layout name last passed to setDisplayMode. updateCost and updateCoin switch on it to choose
    /// the full or half number layout, and draw nothing for BACK, HALFBACK or any other value.
    /// </summary>
    public string pDisplayMode = "";
    /// <summary>
    /// Bane overlay drawn by the current layout or by createBane. setDisplayMode drops the
    /// reference because createContent destroys the object it pointed at.
    /// </summary>
    private Image pBane;
    /// <summary>
    /// Set by setIllustration. renderCardFullCamera then gives the background layer an id built
    /// from the front image path and pId, and sets isEstateImage from that path.
    /// </summary>
    public bool pIsSetCostGraphic;
    /// <summary>
    /// True when the front image path contains estate. setCosts then forces the printed cost to 2
    /// and draws CardBuilderCardManager's estate cost instead of the cost it was given.
    /// </summary>
    public bool isEstateImage;
    /// <summary>
    /// Set in OnDestroy to record that Unity has destroyed this component.
    /// </summary>
    public bool pDestroy;

    /// <summary>
    /// Lazily created background layer under pContent; null means getCardBG will build a new one.
    /// </summary>
    private CardBGLayer pCardBG;

    // Fonts
    public Text txtPrefab_MinionPro_BoldCn;
    public Text txtPrefab_Times_New_Roman;
    public Text txtPrefab_TrajanPro;
    /// <summary>
    /// Template Image for drawImage and drawRect. Each clone is placed under this template's
    /// current parent, at its local position plus the given offset, so moving the template moves
    /// where new images go.
    /// </summary>
    public Image pImgPrefab;
    /// <summary>
    /// Map from font name to template Text, filled on the first getPrefab call; createText clones
    /// from it.
    /// </summary>
    private Dictionary<string,Text> pTextPrefab;

	// Use this for initialization
    void Start() {
	}

    /// <summary>
    /// Points the front image at an illustration path. Event cards, prizes, pageUpgrades and
    /// peasantUpgrades get their own paths; any other id is used as a file name under
    /// /illustration/, so "moat" on a non-event card gives "/illustration/moat". Needs setCard
    /// first, because isCardEvent reads pData and the map written is pCardImages. It affects only
    /// layouts drawn afterwards.
    /// </summary>
    public void setIllustration(string cardId) {
        if(this.isCardEvent()) {
            pCardImages["frontImage"] = "/illustration/event/"+cardId;
        } else if(cardId == "prizes") {
            pCardImages["frontImage"] = "/illustration/tournament";
        } else if(cardId == "pageUpgrades") {
            pCardImages["frontImage"] = "/illustration/page";
        } else if(cardId == "peasantUpgrades") {
            pCardImages["frontImage"] = "/illustration/peasant";
        } else {
            pCardImages["frontImage"] = "/illustration/"+cardId;
        }
        // Switches renderCardFullCamera to the layer id built from this image path.
        this.pIsSetCostGraphic = true;
    }

    /// <summary>
    /// Forwards to the background layer only if one exists and does not create one. createContent
    /// drops the layer, so a value set before setDisplayMode does not reach the layer built later.
    /// </summary>
    public void setGrayScale(bool value) {
        if(pCardBG != null) pCardBG.setGrayScale(value);
    }

    /// <summary>
    /// Builds a rich text quad tag used as a spacer between characters; kerning 3 gives "&lt;quad
    /// size=1 width=3&gt;".
    /// </summary>
    private string getKerningText(float kerning) {
        return "<quad size=1 width="+kerning+">";
    }

    /// <summary>
    /// Key that picks the localized entry from the name, text and card type nodes in
    /// getDictionaryData; it is always "0" here.
    /// </summary>
    private string getLanguage() {
        return "0";
    }

    /// <summary>
    /// Moves every font template and the image template under cont. Images from drawImage and
    /// drawRect are placed next to the image template, so this decides where they go. Moving the
    /// templates also keeps them out of containers that are about to be destroyed.
    /// </summary>
    private void setContentPrefab(Transform cont) {
        // The call with an empty name returns null; it is made so that pTextPrefab is filled
        // before the loop reads it.
        this.getPrefab(string.Empty);
        foreach(KeyValuePair<string,Text> pair in this.pTextPrefab) {            
            // Template fields left unassigned are skipped.
            if(pair.Value && pair.Value.transform) DomUtils.AddParentLast(pair.Value.transform, cont);
        }
        if(pImgPrefab && pImgPrefab.transform) DomUtils.AddParentLast(pImgPrefab.transform, cont);
    }

    /// <summary>
    /// Replaces the content object with an empty one directly under this card, with zero size, unit
    /// scale and no rotation. The old content is destroyed together with everything drawn in it.
    /// </summary>
    private void createContent() {
        // The templates are first lifted up to the card itself, so destroying the old content does
        // not take them with it.
        setContentPrefab(this.transform);

        if (this.pContent != null) {
            UnityEngine.Object.Destroy(this.pContent.gameObject);
            // The background layer goes with the old content; getCardBG makes a new one.
            this.pCardBG = null;
        }
        // The new content is created with RectTransform and CanvasRenderer so it can sit in the UI
        // hierarchy.
        GameObject contObj = new GameObject("content", new Type[] { typeof(RectTransform), typeof(CanvasRenderer) });

        DomUtils.AddParentLast(contObj.transform, this.gameObject.transform);

        this.pContent = contObj.GetComponent<RectTransform>();
        this.pContent.localScale = new Vector3(1, 1, 1);
        this.pContent.localRotation = Quaternion.Euler(0, 0, 0);
        this.pContent.sizeDelta = new Vector2(0, 0);
        this.pContent.localPosition = new Vector3(0, 0, 0);

        // The templates go into the new content, so later images land here by default.
        setContentPrefab(this.pContent.transform);
    }

    /// <summary>
    /// The background layer is created under the current content, again after each createContent.
    /// </summary>
    private CardBGLayer getCardBG() {
        if(this.pCardBG == null) {
            GameObject cardBG = new GameObject("cardBG", new Type[] { typeof(RectTransform), typeof(CanvasRenderer) });
             DomUtils.AddParentLast(cardBG.transform, this.pContent);
            RectTransform cardBGRect = cardBG.GetComponent<RectTransform>();
            cardBGRect.localScale = new Vector3(1, 1, 1);
            cardBGRect.localRotation = Quaternion.Euler(0, 0, 0);
            cardBGRect.sizeDelta = new Vector2(0, 0);
            cardBGRect.localPosition = new Vector3(0, 0, 0);
            cardBG.AddComponent<RawImage>();
            // The layer is 212 by 320. With the default centered pivot, the offset of (106, -160)
            // puts its top left corner at the content origin.
            cardBGRect.sizeDelta = new Vector2(212, 160 * 2);
            cardBGRect.localPosition = new Vector3(106, -160, 0);
            this.pCardBG = cardBG.AddComponent<CardBGLayer>();
        }
        return this.pCardBG;
    }

    /// <summary>
    /// Same pattern as createContent, one level down. The templates are lifted to pContent, the old
    /// image container is destroyed, and a new empty one is made under pContent with the templates
    /// moved into it. Needs pContent to exist, so it only runs after createContent.
    /// </summary>
    private void createImageContent() {
        setContentPrefab(this.pContent.transform);

        if (this.pImageContent != null) {
            UnityEngine.Object.Destroy(this.pImageContent.gameObject);
        }
        GameObject contObj = new GameObject("imageContent", new Type[] { typeof(RectTransform), typeof(CanvasRenderer) });

        DomUtils.AddParentLast(contObj.transform, this.pContent);

        this.pImageContent = contObj.GetComponent<RectTransform>();
        this.pImageContent.localScale = new Vector3(1, 1, 1);
        this.pImageContent.localRotation = Quaternion.Euler(0, 0, 0);
        this.pImageContent.sizeDelta = new Vector2(0, 0);
        this.pImageContent.localPosition = new Vector3(0, 0, 0);

        setContentPrefab(this.pImageContent.transform);
    }

    /// <summary>
    /// Recreates the cost container under pContent. Unlike the image container it does not move the
    /// templates, so only Text created while pContent points here ends up inside it; updateCost
    /// depends on that.
    /// </summary>
    private void createCostContent() {
        if(this.pCostContent != null) {
            UnityEngine.Object.Destroy(this.pCostContent.gameObject);
        }
        GameObject contObj = new GameObject("costContent", new Type[] { typeof(RectTransform), typeof(CanvasRenderer) });

        DomUtils.AddParentLast(contObj.transform, this.pContent);

        this.pCostContent = contObj.GetComponent<RectTransform>();
        this.pCostContent.localScale = new Vector3(1, 1, 1);
        this.pCostContent.localRotation = Quaternion.Euler(0, 0, 0);
        this.pCostContent.sizeDelta = new Vector2(0, 0);
        this.pCostContent.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Destroys the cost and coin containers, and the next updateCost or updateCoin creates new
    /// ones. pCurrentCost and pCurrentCoin are left unchanged, so a later call with the same values
    /// returns before redrawing.
    /// </summary>
    public void hideImages() {
        if(this.pCostContent != null) {
            UnityEngine.Object.Destroy(this.pCostContent.gameObject);
        }
        if(this.pCoinContent != null) {
            UnityEngine.Object.Destroy(this.pCoinContent.gameObject);
        }
    }

    private void createCoinContent() {
        if(this.pCoinContent != null) {
            UnityEngine.Object.Destroy(this.pCoinContent.gameObject);
        }
        GameObject contObj = new GameObject("coinContent", new Type[] { typeof(RectTransform), typeof(CanvasRenderer) });

        DomUtils.AddParentLast(contObj.transform, this.pContent);

        this.pCoinContent = contObj.GetComponent<RectTransform>();
        this.pCoinContent.localScale = new Vector3(1, 1, 1);
        this.pCoinContent.localRotation = Quaternion.Euler(0, 0, 0);
        this.pCoinContent.sizeDelta = new Vector2(0, 0);
        this.pCoinContent.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Loads the card's JSON from DataManager and rebuilds pCardImages and pData. The back ids take
    /// other cards' data: "back" loads the curse entry and "back.stash" the stash entry.
    /// </summary>
    public void setCard(string id) {
        // Stored before the data is read, because getDictionaryData copies pId into nameId.
        this.pId = id;
        if(id == "back") {
            id ="curse";
        } else if(id == "back.stash") {
            id = "stash";
        }

        // The size and half flag are read from pWidth, pHeight and pIsHalf at this point. Changing
        // them later needs another setCard.
        JSONNode cardData =  DataManager.i().getDataCard(id).pDataCard;
        Dictionary<string,string> dic = this.getDictionaryData(cardData);
        this.pCardImages = this.getCardImages(dic);

        Dictionary<string,string> newValues = new Dictionary<string,string>();
        // An empty override map is passed, so costs, coins and victory points keep their printed
        // values and black colors until updateCost or updateCoin change what is drawn.
        this.pData = this.unifyCardData(dic, newValues, this.pWidth, this.pHeight, this.pIsHalf);
    }

    /// <summary>
    /// Draws the half or full back image from pCardImages at the full card size in pData, at the
    /// content origin.
    /// </summary>
    private void renderCardBack() {
        string imagePath = this.pIsHalf ? "backHalfImage" : "backFullImage";
        Sprite img = this.getSprite(this.pCardImages[imagePath]);
        if(img) { this.drawImage(this.pCardImages[imagePath], 0, 0, float.Parse(this.pData["width"] ), float.Parse(this.pData["height"])); }
    }

    /// <summary>
    /// Rebuilds the card in the given layout. FRONT draws frame, illustration and text; FRONT_IMAGE
    /// sets only the background layer id and draws overlays; BACK and HALFBACK draw the back image
    /// chosen by pIsHalf; HALFIMAGE and HALFTEXT draw the half layout without or with rules text.
    /// Any other name leaves the content empty.
    /// </summary>
    public void setDisplayMode(string displayMode) {
        // Clearing the last drawn cost and coin forces setCosts in the renderers to redraw them
        // into the new content instead of returning early.
        this.pCurrentCost = string.Empty;
        this.pCurrentCoin = string.Empty;
        this.pBane = null;
        this.createContent();
        // Assigned before rendering because the render methods call setCosts, and updateCost and
        // updateCoin choose their layout from pDisplayMode.
        this.pDisplayMode = displayMode;
        switch(displayMode) {
            case "FRONT_IMAGE":
                this.renderCardFullCamera(this.pData, this.pCardImages, this.pWidth, this.pHeight); 
                break;
            case "FRONT":
                this.renderCardFull(this.pData, this.pCardImages, this.pWidth, this.pHeight); 
                break;
            case "BACK"         : this.renderCardBack(); break;
            case "HALFBACK"     : this.renderCardBack(); break;
            case "HALFIMAGE"    : this.internalRenderHalfCard(this.pData, this.pCardImages, false, this.pWidth, this.pHeight); break;
            case "HALFTEXT"     : this.internalRenderHalfCard(this.pData, this.pCardImages, true, this.pWidth, this.pHeight); break;
            default: break;
        }
    }

    /// <summary>
    /// Adds the fixed icon and overlay paths used by the text markup and the premium and bane
    /// drawing. Dictionary.Add throws if CardBuilderHelper already returned one of these keys.
    /// </summary>
    private Dictionary<string,string> getCardImages(Dictionary<string,string> cardData) {
        Dictionary<string,string> resp = CardBuilderHelper.getCardImages(cardData);
        resp.Add("horizontal"     , "/default/images/hor-line");
        resp.Add("vp-icon"        , "/default/images/victory-point");
        resp.Add("vp-icon-large"  , "/default/images/victory-point-large");
        resp.Add("coin-icon"      , "/default/images/coin");
        resp.Add("coin-large-icon", "/default/images/coin-large");
        resp.Add("potion-icon"    , "/default/images/potion");
        resp.Add("premium-full"   , "/default/images/premium-full");
        resp.Add("premium-half"   , "/default/images/premium-half");
        resp.Add("bane-full"      , "/default/images/bane-full");
        resp.Add("bane-half"      , "/default/images/bane-half");
        return resp;
    }

    private void log(Dictionary<string,string> dic) {
    }

    /// <summary>
    /// Flattens the JSON into strings: set and back, localized name and text when present and
    /// non-empty, the type and its localized type name, the cost split into number and asterisk,
    /// and coin, vp and potion as integers written as text.
    /// </summary>
    public Dictionary<string,string> getDictionaryData(JSONNode data) {
        Dictionary<string,string> dic = new Dictionary<string,string>();

        string lang = this.getLanguage();
        dic.Add("nameId", this.pId);
        dic.Add("set", data["set"].Value);
        dic.Add("back", data["back"].Value);

        // Name and text are optional; unifyCardData puts in empty strings when they are absent.
        if(data["name"].AsObject != null && data["name"][lang].Value != string.Empty) dic.Add("name", data["name"][lang].Value);
        if(data["text"].AsObject != null && data["text"][lang].Value != string.Empty) dic.Add("text", data["text"][lang].Value);
        if(data["type"].Value != string.Empty) {
            dic.Add("type", data["type"].Value);
            JSONNode ct = DataManager.i().pCardTypes;
            // The localized type name is the first element of pCardTypes[type][language]. It is
            // added only when that entry exists and is an array.
            if(ct[dic["type"]].ToString() != string.Empty && ct[dic["type"]][lang].AsArray != null) dic.Add("typeName", (string)ct[dic["type"]][lang].AsArray[0]);
        }

        // An asterisk is moved from cost to cost2, so "4*" becomes cost "4" and cost2 "*".
        // renderCardCost later joins them again for display.
        string cost = data["cost"].Value;
        string cost2 = string.Empty;
        if(cost.Contains("*")) {
            cost = cost.Replace("*", string.Empty);
            cost2 = "*";
        }        
        dic.Add("cost" , string.Empty + cost);
        dic.Add("cost2", string.Empty + cost2);
        // AsInt turns each value into an integer before it is stored as text, so these three
        // entries always hold integer strings.
        dic.Add("coin" , string.Empty + data["coin"].AsInt);
        dic.Add("vp"   , string.Empty + data["vp"].AsInt);
        dic.Add("potion",string.Empty + data["potion"].AsInt);

        return dic;
    }

    /// <summary>
    /// Builds the layout map from the flat card data in this order: sizes and scales, then text,
    /// costs and colors, then boolean type flags stored as "True" or "False", then font sizes. Last
    /// come the overrides in newValues, which also set the cost, coin and vp colors through
    /// getValueColor.
    /// </summary>
    private Dictionary<string,string> unifyCardData(Dictionary<string,string> cardData, Dictionary<string,string> newValues, float width, float height, bool bHalfSize) {
        Dictionary<string,string> graphData = new Dictionary<string,string>();

        float W = bHalfSize ? CardBuilderGlobal.HalfSizeW : CardBuilderGlobal.FullSizeW;
        float H = bHalfSize ? CardBuilderGlobal.HalfSizeH : CardBuilderGlobal.FullSizeH;

        // A zero width or height falls back to the base size for the chosen mode.
        if(width == 0) width = W;
        if(height == 0) height = H;

        // Each axis scale is target over base, and scale, used for fonts and icons, is the smaller
        // of the two so content fits both axes. A card at half the base width and the full base
        // height gets scaleX 0.5, scaleY 1 and scale 0.5.
        float scaleX = width / W;
        float scaleY = height / H;
        float scale = Mathf.Min(scaleX, scaleY);

        string cardNameData = string.Empty;
        if(cardData.ContainsKey("name")) cardNameData = cardData["name"];
        graphData.Add("cardName", cardNameData);
        
        string cardText = string.Empty;
        if(cardData.ContainsKey("text")) cardText = cardData["text"];
        graphData.Add("text", cardText);

        string cardType = string.Empty;
        if(cardData.ContainsKey("type")) cardType = cardData["type"];
        graphData.Add("cardType", cardType);
        
        // These lookups need the cost, cost2, coin, vp and potion keys that getDictionaryData
        // always adds; a map missing them makes the indexer throw.
        graphData.Add("cardCost"  , cardData["cost"]);
        graphData.Add("cardCost2" , cardData["cost2"]);
        graphData.Add("cardCoin"  , cardData["coin"]);
        graphData.Add("cardVp"    , cardData["vp"]);
        graphData.Add("cardPotion", cardData["potion"]);
        graphData.Add("textColor" , CardBuilderHelper.FILL_STYLE_BLACK);
        graphData.Add("costColor" , CardBuilderHelper.FILL_STYLE_BLACK);
        graphData.Add("coinColor" , CardBuilderHelper.FILL_STYLE_BLACK);
        graphData.Add("vpColor"   , CardBuilderHelper.FILL_STYLE_BLACK);
        graphData.Add("width"     , string.Empty + width);
        graphData.Add("height"    , string.Empty + height);
        graphData.Add("scaleX"    , string.Empty + scaleX);
        graphData.Add("scaleY"    , string.Empty + scaleY);
        graphData.Add("scale"     , string.Empty + scale);

        // Each type flag compares the raw type string with a CardBuilderHelper constant; the
        // layout code reads the flags with bool.Parse.
        graphData.Add("bVictory"             , string.Empty + (graphData["cardType"] == CardBuilderHelper.CARD_TYPE_VICTORY));
        graphData.Add("bVictoryReaction"     , string.Empty + (graphData["cardType"] == CardBuilderHelper.CARD_TYPE_VICTORY_REACTION));
        // && binds tighter than ||. This is true for the CARD_TYPE_ACTION_ATTACK type with a
        // potion above 0, or for the CARD_TYPE_ACTION_ATTACK_POTION type whatever its potion
        // count. cardPotion is an integer string here, so int.Parse succeeds.
        graphData.Add("bActionActtackWithPotion" , string.Empty + (graphData["cardType"] == CardBuilderHelper.CARD_TYPE_ACTION_ATTACK && int.Parse(graphData["cardPotion"]) > 0 || graphData["cardType"] == CardBuilderHelper.CARD_TYPE_ACTION_ATTACK_POTION));
        graphData.Add("bTreasureIllustrated" , string.Empty + (graphData["cardType"] == "treasureillustrated" || graphData["cardType"] == CardBuilderHelper.CARD_TYPE_TREASURE_GUILDS || graphData["cardType"] == CardBuilderHelper.CARD_TYPE_TREASURE_RESERVE || graphData["cardType"] == CardBuilderHelper.CARD_TYPE_TREASURE_ATTACK));
        graphData.Add("bTreasure"            , string.Empty + (graphData["cardType"] == CardBuilderHelper.CARD_TYPE_TREASURE));
        graphData.Add("bTreasureVictory"     , string.Empty + (graphData["cardType"] == CardBuilderHelper.CARD_TYPE_TREASURE_VICTORY));
        graphData.Add("bTreasurePotion"      , string.Empty + (graphData["cardType"] == CardBuilderHelper.CARD_TYPE_TREASURE_POTION));
        graphData.Add("bTreasureReaction"    , string.Empty + (graphData["cardType"] == CardBuilderHelper.CARD_TYPE_TREASURE_REACTION));
        // True only for cost "0" with exactly one potion. For these cards costFullCard and
        // costHalfCard skip the printed cost, except in the half victory layout.
        graphData.Add("bAlchemyPotionFrame"  , string.Empty + (graphData["cardCost"] == "0" && graphData["cardPotion"] == "1"));
        graphData.Add("bActionRuins"         , string.Empty + (graphData["cardType"] == CardBuilderHelper.CARD_TYPE_ACTION_RUINS));
        graphData.Add("bReactionShelter"     , string.Empty + (graphData["cardType"] == CardBuilderHelper.CARD_TYPE_REACTION_SHELTER));

        // Only illustrated-treasure types get cardCoinText, where a coin of 0 is shown as "?".
        if(bool.Parse(graphData["bTreasureIllustrated"])) graphData.Add("cardCoinText", graphData["cardCoin"] == "0" ? "?" : graphData["cardCoin"]+string.Empty);

        // cardname data
        Dictionary<string, string> cardNameDic = this.getCardNameData(graphData["cardName"]);
        graphData["cardName"] = cardNameDic["cardName"];
        graphData.Add("cardNameLen", string.Empty+graphData["cardName"].Length);
        graphData.Add("cardNameFontSize", cardNameDic["fontSize"]);
        // getCardNameData returns size "0", so this length rule picks the name size: over 16
        // characters gives 20, 14 to 16 gives 25, and 13 or fewer gives 30. A 15-character name
        // gets 25.
        if(graphData["cardNameFontSize"] == "0") {
            if(graphData["cardName"].Length > 16) {
                graphData["cardNameFontSize"] = "20";
            } else if(graphData["cardName"].Length > 13) {
                graphData["cardNameFontSize"] = "25";
            } else {
                graphData["cardNameFontSize"] = "30";
            }
        }

        // card type data
        graphData.Add("cardTypeName", string.Empty);
        // The two-line flag starts false. cardTypeName becomes the localized type name when
        // getDictionaryData found one, and stays empty otherwise.
        graphData.Add("bCardTypeTwoLines", "false");
        if(cardData.ContainsKey("typeName")) {
            graphData["cardTypeName"] = cardData["typeName"];
        }
        graphData["cardTypeLen"] = string.Empty + graphData["cardTypeName"].Length;

        // Type-name font size by length; half and full cards differ only for shorter names. 27 or
        // more characters gives 15, 20 to 26 gives 17, 17 to 19 gives 20 on half cards and 22 on
        // full, and 16 or fewer gives 22 and 24. An 18-character name on a full card gets 22.
        // These sizes are unscaled; renderCardType multiplies by scale.
        if(bHalfSize) {
            if(bool.Parse(graphData["bCardTypeTwoLines"])) {
                graphData.Add("cardTypeFontSize", "19");
            } else if(graphData["cardTypeName"].Length >= 27) {
                graphData.Add("cardTypeFontSize", "15");
            } else if(graphData["cardTypeName"].Length >= 20) {
                graphData.Add("cardTypeFontSize", "17");
            } else if(graphData["cardTypeName"].Length > 16) {
                graphData.Add("cardTypeFontSize", "20");
            } else {
                graphData.Add("cardTypeFontSize", "22");
            }
        } else {
            if(bool.Parse(graphData["bCardTypeTwoLines"])) {
                graphData.Add("cardTypeFontSize", "19");
            } else if(graphData["cardTypeName"].Length >= 27) {
                graphData.Add("cardTypeFontSize", "15");
            } else if(graphData["cardTypeName"].Length >= 20) {
                graphData.Add("cardTypeFontSize", "17");
            } else if(graphData["cardTypeName"].Length > 16) {
                graphData.Add("cardTypeFontSize", "22");
            } else {
                graphData.Add("cardTypeFontSize", "24");
            }
        }

        // An override is applied only when its key is in newValues. The value is recolored by
        // comparison with the printed one before it replaces it.
        if(newValues.ContainsKey("cost")) {
            graphData["costColor"] = this.getValueColor(graphData["cardCost"], newValues["cost"]);
            // A printed "0*" is kept when the override is "0", so the asterisk stays visible. The
            // color is still computed, and getValueColor gives black for that pair.
            if(!(graphData["cardCost"] == "0*" && newValues["cost"] == "0")) graphData["cardCost"] = newValues["cost"];
        }
        if(newValues.ContainsKey("coin")) {
            graphData["coinColor"] = this.getValueColor(graphData["cardCoin"], newValues["coin"]);
            graphData["cardCoin"] = newValues["coin"];
        }
        if(newValues.ContainsKey("vp")) {
            graphData["vpColor"] = this.getValueColor(graphData["cardVp"], newValues["vp"]);
            graphData["cardVp"] = newValues["vp"];
        }
        if(newValues.ContainsKey("premium")) {
            graphData["premium"] = newValues["premium"];
        }
        if(newValues.ContainsKey("bane")) {
            graphData["bane"] = newValues["bane"];
        }

        return graphData;
    }

    /// <summary>
    /// Returns the name as given and a font size of "0", which unifyCardData reads as no fixed
    /// size.
    /// </summary>
    private Dictionary<string,string> getCardNameData(string rawCardName) {
        Dictionary<string,string> dic = new Dictionary<string,string>();
        dic.Add("cardName", rawCardName);
        dic.Add("fontSize", "0");
        return dic;
    }

    /// <summary>
    /// Picks the color for a changed value. It is black when the new value is empty, equals the old
    /// one, or is "0" or "0*" replacing "0*"; green when the new integer is lower; red otherwise.
    /// Old "5" and new "3" give green; old "3" and new "5" give red. Outside the black cases both
    /// strings must parse as integers, or int.Parse throws.
    /// </summary>
    private string getValueColor(string val, string newVal) {
        if(newVal == string.Empty) return CardBuilderHelper.FILL_STYLE_BLACK;
        string fillColor = CardBuilderHelper.FILL_STYLE_RED;        
        if(newVal == val) return CardBuilderHelper.FILL_STYLE_BLACK;
        if(val == "0*") {
            if(newVal == "0" || newVal == "0*") return CardBuilderHelper.FILL_STYLE_BLACK;
            return fillColor;
        } else if(int.Parse(newVal) < int.Parse(val)) {
            return CardBuilderHelper.FILL_STYLE_GREEN;
        }
        return fillColor;
    }

    /// <summary>
    /// False before setCard, since pData is null until then.
    /// </summary>
    public bool isCardEvent() {
        return this.pData != null && this.pData["cardType"] == CardBuilderHelper.CARD_TYPE_EVENT;
    }

    // render card (full)
    private void renderCardFullImage(Dictionary<string,string> cardData, Dictionary<string, string> cardImages, float width, float height) {
        // Everything this method draws goes into a fresh image container. createImageContent moves
        // the image template there, and pContent is pointed at it so createText follows. Both are
        // put back at the end.
        RectTransform savedContent = this.pContent;
        this.createImageContent();
        this.pContent = pImageContent;

        Dictionary<string,string> p = cardData;
        float p_scale = float.Parse(p["scale"]);
        string p_cardType = p["cardType"];
        int p_cardNameFontSize = int.Parse(p["cardNameFontSize"]);
        int p_cardTypeFontSize = int.Parse(p["cardTypeFontSize"]);

        // image - frames, bg, illus
        switch(p_cardType) {
            // Event cards: the illustration at the wider event size, the event frame at the fixed
            // offsets, the name in Trajan Pro, and rules text centered at y 488.5 with full-card
            // styling.
            case CardBuilderHelper.CARD_TYPE_EVENT:
                if(cardImages["frontImage"] != string.Empty) {
                    this.renderIllustrationEventImage(cardImages["frontImage"], 212, 273.5f, float.Parse(p["scale"]), false);
                }
                Sprite eimg = this.getSprite(cardImages["frameFullImage"]);
                if(eimg) { this.drawImage(cardImages["frameFullImage"], offsetAdX, offsetAdY, 800, 493); }
                int eventNameFontSize = 42;
                // Names over 11 characters get size 36 instead of 42 before scaling.
                if(p["cardName"].Length > 11) eventNameFontSize -= 6;
                renderText(212, 102.5f, CardBuilderHelper.FONT_TRAJAN_PRO, eventNameFontSize*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["cardName"], CardBuilderHelper.FILL_STYLE_BLACK);
                this.renderCardText(cardData, 212, 488.5f /* hardcoded from photoshop position*/, cardImages, true, float.Parse(p["scale"]));
                break;
            // Special cards draw only their frame at full card size, with no name or text.
            case CardBuilderHelper.CARD_TYPE_SPECIAL:
                Sprite simg = this.getSprite(cardImages["frameFullImage"]);
                if(simg) { this.drawImage(cardImages["frameFullImage"], 0, 0, float.Parse(p["width"] ), float.Parse(p["height"])); }
                break;
            // Curse layout: frame, name, the type line at (212, 568) and the victory value as a
            // large number at (130, 320), all scaled per axis.
            case CardBuilderHelper.CARD_TYPE_CURSE:
                Sprite cimg = this.getSprite(cardImages["frameFullImage"]);
                if(cimg) { this.drawImage(cardImages["frameFullImage"], 0, 0, float.Parse(p["width"] ), float.Parse(p["height"])); }
                this.renderText(212*float.Parse(p["scaleX"]), 76*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, p_cardNameFontSize*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["cardName"], CardBuilderHelper.FILL_STYLE_BLACK);
                this.renderCardType(p, 212, 568);
                this.renderNumber(130*float.Parse(p["scaleX"]), 320*float.Parse(p["scaleY"]), "MinionPro-BoldCn", 210*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["vpColor"], p["cardVp"], true, p["cardType"]);
                break;
            case CardBuilderHelper.CARD_TYPE_TREASURE:
                Sprite timg = this.getSprite(cardImages["frameFullImage"]);
                if(timg) { this.drawImage(cardImages["frameFullImage"], 0, 0, float.Parse(p["width"] ), float.Parse(p["height"])); }
                this.renderText(212*float.Parse(p["scaleX"]), 76*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, p_cardNameFontSize*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["cardName"], CardBuilderHelper.FILL_STYLE_BLACK);
                this.renderCardType(p, 222, 560);
                break;
            case CardBuilderHelper.CARD_TYPE_VICTORY:
                Sprite vimg = this.getSprite(cardImages["frameFullImage"]);
                if(vimg) { this.drawImage(cardImages["frameFullImage"], 0, 0, float.Parse(p["width"] ), float.Parse(p["height"])); }
                this.renderText(212*float.Parse(p["scaleX"]), 76*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, p_cardNameFontSize*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["cardName"], CardBuilderHelper.FILL_STYLE_BLACK);
                this.renderCardType(p, 222, 568);
                this.renderNumber(126*float.Parse(p["scaleX"]), 314*float.Parse(p["scaleY"]), "MinionPro-BoldCn", 190*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["vpColor"], p["cardVp"], true, p["cardType"]);
                break;
            default:
                // Estate detection looks only at the front image path. When it matches, isEstate
                // is added to cardData, which is pData itself, so renderCardType draws the
                // two-line estate type now and on later renders.
                this.isEstateImage = cardImages["frontImage"].Contains("/estate");
                if(this.isEstateImage) cardData["isEstate"] = "true";
                if(cardImages["frontImage"] != string.Empty) this.renderIllustrationImage(cardImages["frontImage"], 212, 210, float.Parse(p["scale"]), false);
                // Estate cards also get a large "1" over the illustration area, and their name is
                // shown as "Estate".
                if(this.isEstateImage) {
                    this.renderText(120*float.Parse(p["scaleX"]), 220*float.Parse(p["scaleY"]), "MinionPro-BoldCn", 300*p_scale, CardBuilderHelper.FONT_STYLE_BOLD, "1", CardBuilderHelper.FILL_STYLE_BLACK);
                }
                Sprite img = this.getSprite(cardImages["frameFullImage"]);
                if(img) { this.drawImage(cardImages["frameFullImage"], 0, 0, float.Parse(p["width"] ), float.Parse(p["height"])); }
                
                // The name sits at y 66, moved down 10 for the treasure-potion flag.
                int cardNameY = 66;
                if(bool.Parse(p["bTreasurePotion"])) cardNameY += 10;
                this.renderText(212*float.Parse(p["scaleX"]), cardNameY*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, p_cardNameFontSize*p_scale, CardBuilderHelper.FONT_STYLE_BOLD, this.isEstateImage ? "Estate" : p["cardName"], CardBuilderHelper.FILL_STYLE_BLACK);
                if(bool.Parse(p["bActionActtackWithPotion"])) {
                    // The reduced size is written into pData for renderCardType only, then put
                    // back, so a repeated render does not shrink it again.
                    string cardTypeFontSize = p["cardTypeFontSize"];
                    p_cardTypeFontSize -= 2;
                    p["cardTypeFontSize"] = string.Empty+p_cardTypeFontSize;
                    this.renderCardType(p, 236, 572);
                    p["cardTypeFontSize"] = cardTypeFontSize;
                } else {
                    // cardNameY is reused for the type line: 568 for ruins, 564 for treasure
                    // potion, 572 otherwise.
                    if(bool.Parse(p["bActionRuins"])) {
                        cardNameY = 568;
                    } else if(bool.Parse(p["bTreasurePotion"])) {
                        cardNameY = 564;
                    } else {
                        cardNameY = 572;
                    }
                    this.renderCardType(p, 222, cardNameY);
                }
                // Rules text is centered on (212, 440) before axis scaling, in black for a full
                // card.
                this.renderCardText(cardData, 212*float.Parse(p["scaleX"]), 440*float.Parse(p["scaleY"]), cardImages, true, float.Parse(p["scale"]));
                break;
        }

        // Restores the outer content and moves the templates back into it, so the overlays
        // renderCardFull draws next go into pContent, not the image container.
        this.pContent = savedContent;
        this.setContentPrefab(this.pContent.transform);
    }

    // render card full (camera)
    private void renderCardFullCamera(Dictionary<string,string> cardData, Dictionary<string, string> cardImages, float width, float height) {
        // Draws only what sits on top of a full card whose picture comes from the background
        // layer: the layer's id, the cost and coin numbers, the set icon, and the premium and bane
        // overlays. Frame, name and rules text are not drawn here.
        float iconX;
        float iconY;
        Dictionary<string,string> p = cardData;

        // With an illustration set through setIllustration, the layer id joins a fixed prefix, the
        // front image path and pId, and estate detection uses the path. Otherwise the id is pId
        // alone.
        if(this.pIsSetCostGraphic) {
            this.getCardBG().setCardId("setCardCostGraphic_"+cardImages["frontImage"]+"_"+this.pId);
            this.isEstateImage = cardImages["frontImage"].Contains("estate");
        } else {
            this.getCardBG().setCardId(this.pId);
        }
        // Cost and coin go into their own containers through updateCost and updateCoin;
        // pDisplayMode is already set, so they use the full layout.
        this.setCosts(p["cardCost"], p["cardCoin"]);

        // The set icon is 29 by 29 at (356, 557), three units higher for ruins, scaled per axis.
        if(cardImages.ContainsKey("setIcon")) {
            Sprite img = this.getSprite(cardImages["setIcon"]);
            iconX = 356;
            iconY = 557;
            if(bool.Parse(p["bActionRuins"])) iconY -= 3;
            if(img) { this.drawImage(cardImages["setIcon"], iconX*float.Parse(p["scaleX"]), iconY*float.Parse(p["scaleY"]), 29*float.Parse(p["scaleX"]), 29*float.Parse(p["scaleY"])); }
        }
        // The premium and bane keys come only from newValues in unifyCardData, so with data built
        // by setCard both overlays are skipped.
        if(p.ContainsKey("premium") && bool.Parse(p["premium"])) {
            Sprite img = this.getSprite(cardImages["premium-full"]);
            this.drawImage(cardImages["premium-full"], 0, 0, img.rect.width*float.Parse(p["scaleX"]), img.rect.height*float.Parse(p["scaleY"]));
        }
        if(p.ContainsKey("bane") && bool.Parse(p["bane"])) {
            Sprite img = this.getSprite(cardImages["bane-full"]);
            // The bane overlay keeps its sprite size scaled per axis. It is centered horizontally
            // and placed a quarter of the spare height down. With a sprite 100 narrower than
            // FullSizeW and scaleX 1, its x offset is 50.
            this.pBane = this.drawImage(cardImages["bane-full"], (CardBuilderGlobal.FullSizeW-img.rect.width)*float.Parse(p["scaleX"])/2, (CardBuilderGlobal.FullSizeH-img.rect.height)*float.Parse(p["scaleY"])/4, img.rect.width*float.Parse(p["scaleX"]), img.rect.height*float.Parse(p["scaleY"]));
        }
    }

    // render card full
    private void renderCardFull(Dictionary<string,string> cardData, Dictionary<string, string> cardImages, float width, float height) {
        // Full layout: renderCardFullImage draws the body into the image container, then costs and
        // overlays follow in pContent.
        float iconX;
        float iconY;
        Dictionary<string,string> p = cardData;

        this.renderCardFullImage(cardData, cardImages, width, height);
        this.setCosts(p["cardCost"], p["cardCoin"]);

        if(cardImages.ContainsKey("setIcon")) {
            // Events place the set icon at (550, 510); other cards use the same position and ruins
            // adjustment as the camera layout.
            if(p["cardType"] == CardBuilderHelper.CARD_TYPE_EVENT) {
                Sprite img = this.getSprite(cardImages["setIcon"]);
                iconX = 550;
                iconY = 510;
                if(img) { this.drawImage(cardImages["setIcon"], iconX*float.Parse(p["scaleX"]), iconY*float.Parse(p["scaleY"]), 29*float.Parse(p["scaleX"]), 29*float.Parse(p["scaleY"])); }
            } else {
                Sprite img = this.getSprite(cardImages["setIcon"]);
                iconX = 356;
                iconY = 557;
                if(bool.Parse(p["bActionRuins"])) iconY -= 3;
                if(img) { this.drawImage(cardImages["setIcon"], iconX*float.Parse(p["scaleX"]), iconY*float.Parse(p["scaleY"]), 29*float.Parse(p["scaleX"]), 29*float.Parse(p["scaleY"])); }
            }
        }
        if(p.ContainsKey("premium") && bool.Parse(p["premium"])) {
            Sprite img = this.getSprite(cardImages["premium-full"]);
            this.drawImage(cardImages["premium-full"], 0, 0, img.rect.width*float.Parse(p["scaleX"]), img.rect.height*float.Parse(p["scaleY"]));
        }
        if(p.ContainsKey("bane") && bool.Parse(p["bane"])) {
            Sprite img = this.getSprite(cardImages["bane-full"]);
            this.pBane = this.drawImage(cardImages["bane-full"], (CardBuilderGlobal.FullSizeW-img.rect.width)*float.Parse(p["scaleX"])/2, (CardBuilderGlobal.FullSizeH-img.rect.height)*float.Parse(p["scaleY"])/4, img.rect.width*float.Parse(p["scaleX"]), img.rect.height*float.Parse(p["scaleY"]));
        }
    }

    /// <summary>
    /// Shows or hides the bane overlay. Showing reuses the existing overlay or creates one with
    /// createBane; hiding never creates one.
    /// </summary>
    public void setBane(bool value) {
        if(value) {
            if(this.pBane != null) {
                this.pBane.gameObject.SetActive(true);
            } else {
                this.pBane = this.createBane();
            }
        } else {
            if(this.pBane != null) this.pBane.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Draws a bane overlay with the layout renderers' geometry: the half image stretched over the
    /// whole card, or the full image centered as in renderCardFull. It is drawn next to the image
    /// template, wherever that is at the time, and gets a RaycastIgnore component.
    /// </summary>
    public Image createBane() {        
        Image bane;
        Sprite imgToGet;
        if(this.pIsHalf) {
            imgToGet = this.getSprite("/default/images/bane-half");
            bane = this.drawImage("/default/images/bane-half", 0, 0, float.Parse(this.pData["width"]), float.Parse(this.pData["height"]));
        } else {
            imgToGet = this.getSprite("/default/images/bane-full");
            bane = this.drawImage("/default/images/bane-full", (CardBuilderGlobal.FullSizeW-imgToGet.rect.width)*float.Parse(this.pData["scaleX"])/2, (CardBuilderGlobal.FullSizeH-imgToGet.rect.height)*float.Parse(this.pData["scaleY"])/4, imgToGet.rect.width*float.Parse(this.pData["scaleX"]), imgToGet.rect.height*float.Parse(this.pData["scaleY"]));
        }
        
        bane.gameObject.AddComponent<RaycastIgnore>();

        return bane;
    }

    // render card half 
    private void internalRenderHalfCard(Dictionary<string,string> cardData, Dictionary<string, string> cardImages, bool includeText, float width, float height) {
        // Half layout. Unlike the full layout it draws straight into pContent. The name font size
        // is scaled once here and passed to renderText as is, while the type size stays unscaled
        // because renderCardType applies scale itself.
        float posX;
        float posY;
        Dictionary<string,string> p = cardData;
        Sprite img;

        bool isCurse = false;

        // half card scale
        float p_scale = float.Parse(p["scale"]);

        string p_cardType = p["cardType"];
        // A stored name size of 30 at scale 0.5 becomes 15.
        int p_cardNameFontSize = Mathf.RoundToInt(int.Parse(p["cardNameFontSize"]) * p_scale);
        int p_cardTypeFontSize = Mathf.RoundToInt(float.Parse(p["cardTypeFontSize"]));
        // Sizes changed below reach renderCardType through pData; the stored size is put back at
        // the end, so repeated renders start from it.
        string cardTypeFontSize = p["cardTypeFontSize"];

        // Half cards below scale 0.3 enlarge name and type text for victory, treasure, curse and
        // treasure-potion types. At scale 0.25 the name grows by 2 and the stored type size by
        // RoundToInt(2 / 0.25) = 8; renderCardType then scales that to 2 on screen.
        if(p_scale < 0.3) {
            if(p_cardType == CardBuilderHelper.CARD_TYPE_VICTORY || p_cardType == CardBuilderHelper.CARD_TYPE_TREASURE || p_cardType == CardBuilderHelper.CARD_TYPE_CURSE || p_cardType == "treasure-potion") {
                p_cardNameFontSize += 2;
                p_cardTypeFontSize += Mathf.RoundToInt(2 / p_scale);
                p["cardTypeFontSize"] = string.Empty+p_cardTypeFontSize;
            }
        }

        // image - frames, bg, illus
        switch(p_cardType) {
            // Event half cards: illustration at (212, 180), the half frame, the name at size 40
            // (38 for names over 11 characters), and the raw cardType string at (240, 300).
            case CardBuilderHelper.CARD_TYPE_EVENT:
                if(cardImages["frontImage"] != string.Empty) {
                    this.renderIllustrationImage(cardImages["frontImage"], 212, 180, float.Parse(p["scale"]), includeText);
                }
                img = this.getSprite(cardImages["frameHalfImage"]);
                if(img) { this.drawImage(cardImages["frameHalfImage"], 0, 0, float.Parse(p["width"] ), float.Parse(p["height"])); }
                int size = 40;
                if(p["cardName"].Length > 11) size -= 2;
                this.renderText(212*float.Parse(p["scaleX"]), 65*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, size*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["cardName"], CardBuilderHelper.FILL_STYLE_BLACK);
                this.renderText(240*float.Parse(p["scaleX"]), 300*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, 40*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["cardType"], CardBuilderHelper.FILL_STYLE_BLACK);
                break;
            case CardBuilderHelper.CARD_TYPE_SPECIAL:
                break;
            case CardBuilderHelper.CARD_TYPE_CURSE:
                // Marks the curse so the set icon below is raised as it is for victory cards.
                isCurse = true;
                img = this.getSprite(cardImages["frameHalfImage"]);
                if(img) { this.drawImage(cardImages["frameHalfImage"], 0, 0, float.Parse(p["width"] ), float.Parse(p["height"])); }
                this.renderText(212*float.Parse(p["scaleX"]), 72*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, p_cardNameFontSize, CardBuilderHelper.FONT_STYLE_BOLD, p["cardName"], CardBuilderHelper.FILL_STYLE_BLACK);
                this.renderCardType(p, 212, 296);
                // A two-character victory value such as "10" starts at x 132 instead of 160.
                float curseX = p["cardVp"].Length == 2 ? 132 : 160;
                this.renderNumber(curseX*float.Parse(p["scaleX"]), 196*float.Parse(p["scaleY"]), "MinionPro-BoldCn", 154*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["vpColor"], p["cardVp"], true, p["cardType"]);
                break;
            case CardBuilderHelper.CARD_TYPE_TREASURE:
                img = this.getSprite(cardImages["frameHalfImage"]);
                if(img) { this.drawImage(cardImages["frameHalfImage"], 0, 0, float.Parse(p["width"] ), float.Parse(p["height"])); }
                this.renderText(212*float.Parse(p["scaleX"]), 72*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, p_cardNameFontSize, CardBuilderHelper.FONT_STYLE_BOLD, p["cardName"], CardBuilderHelper.FILL_STYLE_BLACK);
                posX = 212;
                this.renderCardType(p, posX, 294);
                break;
            case CardBuilderHelper.CARD_TYPE_VICTORY:
                img = this.getSprite(cardImages["frameHalfImage"]);
                if(img) { this.drawImage(cardImages["frameHalfImage"], 0, 0, float.Parse(p["width"] ), float.Parse(p["height"])); }
                this.renderText(212*float.Parse(p["scaleX"]), 76*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, p_cardNameFontSize, CardBuilderHelper.FONT_STYLE_BOLD, p["cardName"], CardBuilderHelper.FILL_STYLE_BLACK);
                this.renderCardType(p, 212, 296);
                float vicX = p["cardVp"].Length == 2 ? 132 : 160;
                this.renderNumber(vicX*float.Parse(p["scaleX"]), 196*float.Parse(p["scaleY"]), "MinionPro-BoldCn", 154*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["vpColor"], p["cardVp"], true, p["cardType"]);
                break;
            default:
                // Default half layout. With includeText, renderIllustrationImage darkens the
                // illustration with a 70 percent black rectangle, and rules text is drawn over it
                // in white.
                if(cardImages["frontImage"] != string.Empty) this.renderIllustrationImage(cardImages["frontImage"], 212, 198, float.Parse(p["scale"]), includeText);
                img = this.getSprite(cardImages["frameHalfImage"]);
                if(img) { this.drawImage(cardImages["frameHalfImage"], 0, 0, float.Parse(p["width"] ), float.Parse(p["height"])); }
                float cardNameY = 62;
                if(bool.Parse(p["bTreasurePotion"])) cardNameY += 9;
                this.renderText(212*float.Parse(p["scaleX"]), cardNameY*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, p_cardNameFontSize, CardBuilderHelper.FONT_STYLE_BOLD, p["cardName"], CardBuilderHelper.FILL_STYLE_BLACK);
                // Attack-with-potion types shrink the stored type size by 2 and move the type line
                // right; the stored size is restored at the end of this method.
                if(bool.Parse(p["bActionActtackWithPotion"])) {
                    p_cardTypeFontSize -= 2;
                    p["cardTypeFontSize"] = string.Empty+p_cardTypeFontSize;
                    this.renderCardType(p, 250, 322);
                } else {
                    // The type line starts at (236, 322) and is adjusted by the first flag that
                    // matches. Treasure potion moves it 30 higher; ruins 4 higher; shelter,
                    // treasure-victory, treasure-reaction or victory-reaction 4 higher;
                    // illustrated treasure 15 left and 4 higher.
                    posX = 236;
                    posY = 322;
                    if(bool.Parse(p["bTreasurePotion"])) {
                        posY -= 30;
                    } else if(bool.Parse(p["bActionRuins"])) {
                        posY -= 4;
                    } else if(bool.Parse(p["bReactionShelter"]) || bool.Parse(p["bTreasureVictory"]) || bool.Parse(p["bTreasureReaction"]) || bool.Parse(p["bVictoryReaction"])) {
                        posY -= 4;
                    } else if(bool.Parse(p["bTreasureIllustrated"])) {
                        posX -= 15;
                        posY -= 4;
                    }
                    this.renderCardType(p, posX, posY);
                }
                // Rules text centered at (212, 182), drawn only for HALFTEXT.
                if(includeText) this.renderCardText(cardData, 212*float.Parse(p["scaleX"]), 182*float.Parse(p["scaleY"]), cardImages, false, float.Parse(p["scale"]));
                break;
        }

        // image - costs
            this.setCosts(p["cardCost"], p["cardCoin"]);
            // Set icon at (356, 305), 20 higher for curse or victory cards.
            if(cardImages.ContainsKey("setIcon")) {
                img = this.getSprite(cardImages["setIcon"]);
                posX = 356;
                posY = 305;
                if(isCurse || bool.Parse(p["bVictory"])) posY -= 20;
                if(img) { this.drawImage(cardImages["setIcon"], posX*float.Parse(p["scaleX"]), posY*float.Parse(p["scaleY"]), 29*float.Parse(p["scaleX"]), 29*float.Parse(p["scaleY"])); }
            }

        if(p.ContainsKey("premium") && bool.Parse(p["premium"])) {
            img = this.getSprite(cardImages["premium-half"]);
            if(img) { this.drawImage(cardImages["premium-half"], 0, 0, img.rect.width*float.Parse(p["scaleX"]), img.rect.height*float.Parse(p["scaleY"])); }
        }
        // The half bane image covers the whole card.
        if(p.ContainsKey("bane") && bool.Parse(p["bane"])) {
            img = this.getSprite(cardImages["bane-half"]);
            if(img) { this.pBane = this.drawImage(cardImages["bane-half"], 0, 0, float.Parse(p["width"]), float.Parse(p["height"])); }
        }
        p["cardTypeFontSize"] = cardTypeFontSize;
    }

    // render card costs
    public void setDefaultCosts() {
        // Redraws the printed cost and coin from pData. updateCost and updateCoin restore pData
        // after drawing, so these are still the printed values and draw in black.
        this.setCosts(this.pData["cardCost"], this.pData["cardCoin"]);
    }

    /// <summary>
    /// Draws cost and coin in the current layout. For an estate illustration the printed cost in
    /// pData is set to 2 for good, and the cost drawn is the manager's estate cost, colored against
    /// 2.
    /// </summary>
    public void setCosts(string cost, string coin) {
        if(this.isEstateImage) {
            this.pData["cardCost"] = "2";
            this.updateCost(CardBuilderCardManager.i().estateCost());
        } else {
            this.updateCost(cost);
        }
        this.updateCoin(coin);
    }

    /// <summary>
    /// Draws the given cost. pData changes only for the draw: the new cost and its color are
    /// written in, the layout method reads them, and the printed cost and color are put back, so
    /// later colors always compare with the printed value.
    /// </summary>
    public void updateCost(string cost) {
        // Skips the redraw when this cost is already on screen; setDisplayMode clears pCurrentCost
        // so a rebuilt layout is not skipped.
        if(this.pCurrentCost == cost) return;
        string cardCost = this.pData["cardCost"];
        string costColor = this.pData["costColor"];
        // A printed "0*" stays when the new cost is "0". Any other different value replaces it and
        // gets green, red or black from getValueColor.
        if(!(this.pData["cardCost"] == "0*" && cost == "0")) {
            if(this.pData["cardCost"] != cost) {
                this.pData["cardCost"] = cost;
                this.pData["costColor"] = this.getValueColor(cardCost, this.pData["cardCost"]);
            }
        }
        // Old cost numbers go with the old container, and pContent is pointed at the new one so
        // renderNumber's Text is created there.
        this.createCostContent();
        RectTransform savedContent = this.pContent;
        this.pContent = this.pCostContent;
        switch(this.pDisplayMode) {
            case "FRONT_IMAGE":
                this.costFullCard(this.pData);
                break;
            case "FRONT"         : this.costFullCard(this.pData); break;
            case "BACK"         : break;
            case "HALFBACK"     : break;
            case "HALFIMAGE"    : this.costHalfCard(this.pData); break;
            case "HALFTEXT"     : this.costHalfCard(this.pData); break;
            default: break;
        }
        this.pContent = savedContent;
        // Records what was drawn, which is "0*" rather than "0" when the asterisk is kept, so a
        // later call with "0" redraws.
        this.pCurrentCost = this.pData["cardCost"];
        this.pData["cardCost"] = cardCost;
        this.pData["costColor"] = costColor;
    }

    /// <summary>
    /// Copies the other card's drawn cost and coin so both show the same values; if this card has
    /// the estate illustration, its own estate cost is drawn instead.
    /// </summary>
    public void duplicateCost(CardBuilderCard card) {
        this.setCosts(card.pCurrentCost, card.pCurrentCoin);
    }

    /// <summary>
    /// Coin counterpart of updateCost, with the same temporary write into pData and restore, but
    /// without the "0*" rule.
    /// </summary>
    public void updateCoin(string coin) {
        if(this.pCurrentCoin == coin) return;
        string cardCoin = this.pData["cardCoin"];
        string coinColor = this.pData["coinColor"];
        if(this.pData["cardCoin"] != coin) {
            this.pData["cardCoin"] = coin;
            this.pData["coinColor"] = this.getValueColor(cardCoin, coin);
        }
        this.createCoinContent();
        RectTransform savedContent = this.pContent;
        this.pContent = this.pCoinContent;
        switch(this.pDisplayMode) {
            case "FRONT_IMAGE":
                this.coinFullCard(this.pData);
                break;
            case "FRONT"        : this.coinFullCard(this.pData); break;
            case "BACK"         : break;
            case "HALFBACK"     : break;
            case "HALFIMAGE"    : this.coinHalfCard(this.pData); break;
            case "HALFTEXT"     : this.coinHalfCard(this.pData); break;
            default: break;
        }
        this.pContent = savedContent;
        this.pCurrentCoin = this.pData["cardCoin"];
        this.pData["cardCoin"] = cardCoin;
        this.pData["coinColor"] = coinColor;
    }

    /// <summary>
    /// Full-layout cost position and size by type. Events go at (-139, 123.5) at size 50, and
    /// special cards draw none. Curse, treasure, victory and other types go near the bottom left at
    /// size 42 unless the alchemy potion frame flag is set.
    /// </summary>
    private void costFullCard(Dictionary<string, string> p) {
        float cardCostY;
        string cardType = p["cardType"];
        switch(cardType) {
            case CardBuilderHelper.CARD_TYPE_EVENT:
                this.renderCardCost(p, -139, 123.5f, 50);
                break;
            case CardBuilderHelper.CARD_TYPE_SPECIAL:
                break;
            case CardBuilderHelper.CARD_TYPE_CURSE:
                if(!bool.Parse(p["bAlchemyPotionFrame"])) this.renderCardCost(p, 64, 572, 42);
                break;
            case CardBuilderHelper.CARD_TYPE_TREASURE:
                if(!bool.Parse(p["bAlchemyPotionFrame"])) this.renderCardCost(p, 67, 562, 42);
                break;
            case CardBuilderHelper.CARD_TYPE_VICTORY:
                if(!bool.Parse(p["bAlchemyPotionFrame"])) this.renderCardCost(p, 66, 571, 42);
                break;
            default:
                // Other types pick y by the first match: the literal type "action-reaction" 574,
                // ruins 571, treasure potion 564, otherwise 576.
                if(!bool.Parse(p["bAlchemyPotionFrame"])) {
                    if(p["cardType"] == "action-reaction") {
                        cardCostY = 574;
                    } else if(bool.Parse(p["bActionRuins"])) {
                        cardCostY = 571;
                    } else if(bool.Parse(p["bTreasurePotion"])) {
                        cardCostY = 564;
                    } else {
                        cardCostY = 576;
                    }
                    this.renderCardCost(p, 66, cardCostY, 42);
                }
                break;
        }
    }

    /// <summary>
    /// Half-layout cost positions and sizes by type. Victory ignores the potion frame flag, and
    /// events fall into the default.
    /// </summary>
    private void costHalfCard(Dictionary<string, string> p) {
        string cardType = p["cardType"];
        switch(cardType) {
            case CardBuilderHelper.CARD_TYPE_SPECIAL:
                break;
            case CardBuilderHelper.CARD_TYPE_CURSE:
                if(!bool.Parse(p["bAlchemyPotionFrame"])) this.renderCardCost(p, 86, 290, 66);
                break;
            case CardBuilderHelper.CARD_TYPE_TREASURE:
                if(!bool.Parse(p["bAlchemyPotionFrame"])) this.renderCardCost(p, 84, 306, 60);
                break;
            case CardBuilderHelper.CARD_TYPE_VICTORY:
                this.renderCardCost(p, 78, 308, 64);
                break;
            default:
                if(!bool.Parse(p["bAlchemyPotionFrame"])) this.renderCardCost(p, 78, 304, 60);
                break;
        }
    }

    /// <summary>
    /// Coin values on full cards. Plain treasures show the coin in both top corners and large in
    /// the middle, skipped when it is "0". Illustrated treasures show it only in both top corners,
    /// and other types draw nothing.
    /// </summary>
    private void coinFullCard(Dictionary<string, string> p) {

        string cardType = p["cardType"];
        switch(cardType) {
            case CardBuilderHelper.CARD_TYPE_SPECIAL:
                break;
            case CardBuilderHelper.CARD_TYPE_CURSE:
                break;
            case CardBuilderHelper.CARD_TYPE_TREASURE:
                if(p["cardCoin"] != "0") {
                    this.renderNumber(67*float.Parse(p["scaleX"]), 80*float.Parse(p["scaleY"]), "MinionPro-BoldCn", 42*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["coinColor"], p["cardCoin"], true, p["cardType"]);
                    this.renderNumber(359*float.Parse(p["scaleX"]), 80*float.Parse(p["scaleY"]), "MinionPro-BoldCn", 42*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["coinColor"], p["cardCoin"], true, p["cardType"]);
                    this.renderNumber(214*float.Parse(p["scaleX"]), 334*float.Parse(p["scaleY"]), "MinionPro-BoldCn", 210*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["coinColor"], p["cardCoin"], true, p["cardType"]);
                }
                break;
            case CardBuilderHelper.CARD_TYPE_VICTORY:
                break;
            default:
                // bank, philosophersStone and foolsGold show "?" as their coin. cardType is passed
                // as null, so renderNumber does not take the guild branch.
                if(bool.Parse(p["bTreasureIllustrated"])) {
                    string coin = p["cardCoin"];
                    if(this.isVariableCoin()) { coin = "?"; }
                    this.renderNumber(67*float.Parse(p["scaleX"]), 68*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, 34*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["coinColor"], coin, true, null);
                    this.renderNumber(359*float.Parse(p["scaleX"]), 68*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, 34*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["coinColor"], coin, true, null);
                }
                break;
        }
    }

    /// <summary>
    /// Ids whose coin is drawn as "?" on illustrated treasure frames.
    /// </summary>
    private bool isVariableCoin() {
        return this.pId == "bank" || this.pId == "philosophersStone" || this.pId == "foolsGold";
    }

    /// <summary>
    /// Half-card coin values. Plain treasures show the coin large in the center at (208, 182) and
    /// in both top corners, in the normal style. Illustrated treasures reuse the full-card corner
    /// positions.
    /// </summary>
    private void coinHalfCard(Dictionary<string, string> p) {
        
        string cardType = p["cardType"];
        switch(cardType) {
            case CardBuilderHelper.CARD_TYPE_SPECIAL:
                break;
            case CardBuilderHelper.CARD_TYPE_CURSE:
                break;
            case CardBuilderHelper.CARD_TYPE_TREASURE:
                if(p["cardCoin"] != "0") {
                    this.renderNumber(208*float.Parse(p["scaleX"]),  182*float.Parse(p["scaleY"]), "MinionPro-BoldCn", 126*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_NORMAL, p["coinColor"], p["cardCoin"], true, p["cardType"]);
                    this.renderNumber(84*float.Parse(p["scaleX"]),   60*float.Parse(p["scaleY"]), "MinionPro-BoldCn", 60*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_NORMAL, p["coinColor"], p["cardCoin"], true, p["cardType"]);
                    this.renderNumber(342*float.Parse(p["scaleX"]), 60*float.Parse(p["scaleY"]), "MinionPro-BoldCn", 60*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_NORMAL, p["coinColor"], p["cardCoin"], true, p["cardType"]);
                }
                break;
            case CardBuilderHelper.CARD_TYPE_VICTORY:
                break;
            default:
                if(bool.Parse(p["bTreasureIllustrated"])) {
                    string coin = p["cardCoin"];
                    if(this.isVariableCoin()) { coin = "?"; }
                    this.renderNumber(67*float.Parse(p["scaleX"]), 68*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, 34*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["coinColor"], coin, true, null);
                    this.renderNumber(359*float.Parse(p["scaleX"]), 68*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, 34*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["coinColor"], coin, true, null);
                }
                break;
        }
    }

    // Class methods
    private void drawImage(Transform imgPrefab, string path, float x, float y, float width, float height) {
        // Overload taking an explicit template: the clone is placed under that template's parent
        // and otherwise handled like the template-field version below.
        Transform imgObj = Instantiate(imgPrefab.transform, imgPrefab.transform.position, imgPrefab.transform.rotation);

        DomUtils.AddParentLast(imgObj, imgPrefab.transform.parent);

        imgObj.localScale = imgPrefab.transform.localScale;

        Image img = imgObj.GetComponent<Image>();
        Sprite sprite = this.getSprite(path);
        img.sprite = sprite;
        imgObj.name = "image: "+path;

        RectTransform p = img.GetComponent<RectTransform>();
        // Offsets are added to the template's local position, with y subtracted so positive y runs
        // down the card.
        p.localPosition = new Vector3(p.localPosition.x + x, p.localPosition.y - y, p.localPosition.z);
        if(width == 0) width = sprite.rect.width;
        if(height == 0) height = sprite.rect.height;
        p.sizeDelta = new Vector2(width, height);
        img.gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets the text and shows the object; a size of zero or less keeps the existing font size.
    /// </summary>
    private void setText(Text txt, string text, int size) {
        txt.text = text;
        if(size > 0) {
            txt.fontSize = size;
        }
        txt.gameObject.SetActive(true);
    }

    private void setTextOffsetXY(Text txt, string text, int size, float x, float y) {
        this.setText(txt, text, size);
        Vector3 pos = txt.rectTransform.localPosition;
        txt.rectTransform.localPosition = new Vector3(pos.x + x, pos.y + y, pos.z);
    }

    private void setImageOffsetXY(Image img, string path, float x, float y) {
        this.setImage(img, path);
        Vector3 pos = img.rectTransform.localPosition;
        img.rectTransform.localPosition = new Vector3(pos.x + x, pos.y + y, pos.z);
    }

    /// <summary>
    /// Maps fill style names to colors: white, a dark red, a dark green, and black for anything
    /// else. These are the same values createText uses.
    /// </summary>
    private void setTextColor(Text txt, string color) {
        Color fillColor = Color.black;
        if(color == CardBuilderHelper.FILL_STYLE_WHITE) fillColor = Color.white;
        else if(color == CardBuilderHelper.FILL_STYLE_RED) fillColor = new Color(0.64313725490196078431372549019608f, 0.11764705882352941176470588235294f, 0);
        else if(color == CardBuilderHelper.FILL_STYLE_GREEN) fillColor = new Color(0.2f, 0.4f, 0.2f);
        txt.color  = fillColor;
    }

    private void setImage(Image img, string path) {
        img.sprite = this.getSprite(path);
        img.gameObject.SetActive(true);
    }

    /// <summary>
    /// Draws the type line at (x, y) before axis scaling. Estate cards get two lines, "Victory"
    /// above and the type name below, about half a font size either side of y: at size 24 they sit
    /// at y - 13 and y + 10. Two-line types read cardTypeName and cardTypeName1.
    /// </summary>
    private void renderCardType(Dictionary<string, string> p, float x, float y) {
        bool isEstate = p.ContainsKey("isEstate");
        float cardTypeSize = float.Parse(p["cardTypeFontSize"]);
        if(isEstate) {            
            this.renderText(x*float.Parse(p["scaleX"]), (y-cardTypeSize/2-1)*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, cardTypeSize*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, "Victory", CardBuilderHelper.FILL_STYLE_BLACK);
            this.renderText(x*float.Parse(p["scaleX"]), (y+cardTypeSize/2-2)*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, cardTypeSize*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["cardTypeName"], CardBuilderHelper.FILL_STYLE_BLACK);
        } else if(p.ContainsKey("bCardTypeTwoLines") && bool.Parse(p["bCardTypeTwoLines"])) {
            this.renderText(x*float.Parse(p["scaleX"]), (y-cardTypeSize/2-1)*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, cardTypeSize*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["cardTypeName"], CardBuilderHelper.FILL_STYLE_BLACK);
            this.renderText(x*float.Parse(p["scaleX"]), (y+cardTypeSize/2+1)*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, cardTypeSize*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["cardTypeName1"], CardBuilderHelper.FILL_STYLE_BLACK);
        } else {
            this.renderText(x*float.Parse(p["scaleX"]), y*float.Parse(p["scaleY"]), CardBuilderHelper.FONT_TRAJAN_PRO, cardTypeSize*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["cardTypeName"], CardBuilderHelper.FILL_STYLE_BLACK);
        }
    }

    /// <summary>
    /// Joins the cost and its asterisk again, so "4" and "*" give "4*", and draws it in the cost
    /// color. Two-character strings use renderNumber's split layout.
    /// </summary>
    private void renderCardCost(Dictionary<string, string> p, float x, float y, float fontSize) {
        string cost = p["cardCost"] + p["cardCost2"];
        this.renderNumber(x*float.Parse(p["scaleX"]), y*float.Parse(p["scaleY"]), "MinionPro-BoldCn", fontSize*float.Parse(p["scale"]), CardBuilderHelper.FONT_STYLE_BOLD, p["costColor"], cost, true, p["cardType"]);
            
    }

    /// <summary>
    /// Returns the template for one of three font names, or null for any other name, including
    /// empty; builds the map on first use.
    /// </summary>
    private Text getPrefab(string font) {
        if(this.pTextPrefab == null) {
            this.pTextPrefab = new Dictionary<string,Text>();
            this.pTextPrefab.Add("MinionPro-BoldCn", this.txtPrefab_MinionPro_BoldCn);
            this.pTextPrefab.Add("Times New Roman", this.txtPrefab_Times_New_Roman);
            this.pTextPrefab.Add("TrajanPro", this.txtPrefab_TrajanPro);
        }
        if(this.pTextPrefab.ContainsKey(font)) {
            return this.pTextPrefab[font];
        }
        return null;
    }

    /// <summary>
    /// Unknown style names fall through to bold italic.
    /// </summary>
    private FontStyle getStyle(string style) {
        if(style == CardBuilderHelper.FONT_STYLE_NORMAL) return FontStyle.Normal;
        if(style == CardBuilderHelper.FONT_STYLE_BOLD) return FontStyle.Bold;
        if(style == CardBuilderHelper.FONT_STYLE_ITALIC) return FontStyle.Italic;
        return FontStyle.BoldAndItalic;
    }

    /// <summary>
    /// Measures a space as the width of " a" minus the width of "a". It uses the Times New Roman
    /// template at its current size and style, and leaves that template's text set to "a".
    /// </summary>
    private float calculateSpaceWidth() {
        this.txtPrefab_Times_New_Roman.text = " a";
        float widthWithSpace = this.txtPrefab_Times_New_Roman.preferredWidth;
        this.txtPrefab_Times_New_Roman.text = "a";
        float charWidth = this.txtPrefab_Times_New_Roman.preferredWidth;
        return widthWithSpace - charWidth;
    }

    /// <summary>
    /// Uses the Times New Roman template as a measuring tool, setting its text, style and floored
    /// size from the item. Without kerning it returns the preferred width of the whole string. With
    /// kerning it sums each character's width plus the kerning, so "ab" with kerning 2 gives
    /// width(a) + 2 + width(b) + 2.
    /// </summary>
    private float calculateTextWidth(Dictionary<string,string> item) {
        this.txtPrefab_Times_New_Roman.text = item["text"];
        string style = item["style"];
        this.txtPrefab_Times_New_Roman.fontStyle = this.getStyle(style);
        this.txtPrefab_Times_New_Roman.fontSize = Mathf.FloorToInt(float.Parse(item["size"]));

        if(item.ContainsKey("kerning")) {
            float ret = 0;
            float kerning = float.Parse(item["kerning"]);

            string txt = item["text"];
            int len = txt.Length;
            for(int i = 0; i < len; i++) {
                string c = txt.Substring(i, 1);
                if(c == " ") {
                    ret += this.calculateSpaceWidth() + kerning;
                } else {
                    this.txtPrefab_Times_New_Roman.text = c;
                    ret += this.txtPrefab_Times_New_Roman.preferredWidth + kerning;
                }
            }
            return ret;
        }
        return this.txtPrefab_Times_New_Roman.preferredWidth;
    }

    // card text
    public void renderCardText(Dictionary<string,string> cardData, float startPointX, float startPointY, Dictionary<string,string> cardImages, bool isFullCard, float scale) {
        // Lays out rules text centered on (startPointX, startPointY). The markup is parsed into
        // lines and every item and line is measured; then the block is centered vertically and
        // each line horizontally.
        string cardName = cardData["cardName"];
        // Full cards print black rules text, half cards white.
        string style = isFullCard ? CardBuilderHelper.FILL_STYLE_BLACK : CardBuilderHelper.FILL_STYLE_WHITE;
        float curX;
        float curY = 0;

        // One scale drives both parsing and measuring, so font sizes, spacing and icon sizes all
        // follow the card scale.
        List<List<Dictionary<string,string>>> parsedLines = this.parseCardText(cardData["text"], cardName, scale);
        List<CardBuilderTextLineData> measuredLines = this.calculateWidth(parsedLines, cardName, scale);

        foreach(CardBuilderTextLineData lpData in measuredLines) {
            curY += lpData.pHeight;
        }
        // The block starts half its total height above the start point. Two lines of heights 30
        // and 44 centered at 440 start at 403: the first line's items are centered at 418, and the
        // second line begins at 433 with items centered at 455.
        curY = startPointY - curY/2;

        int len = measuredLines.Count;       
        for(int lp = 0; lp < len; lp++) {

            List<Dictionary<string,string>> intLine = measuredLines[lp].pLine;
            // Each line starts half its measured width left of the center x.
            curX = startPointX - (measuredLines[lp].pWidth/2);
            float halfHeight = measuredLines[lp].pHeight/2;

            int lineLen = intLine.Count;
            for(int lp2 = 0; lp2 < lineLen; lp2++) {
                Dictionary<string,string> value = intLine[lp2];
                // Items with no width, such as blank-line markers, draw nothing and do not
                // advance.
                float width = value.ContainsKey("width") ? float.Parse(value["width"]) : 0;
                float halfWidth = width/2;
                switch(value["type"]) {
                    case "w":
                        // Text items are positioned by their centers; kerned text is drawn one
                        // character at a time.
                        if(value.ContainsKey("kerning")) {
                            this.renderTextWithKerning(curX+halfWidth, curY+halfHeight, width, CardBuilderHelper.FONT_TIMES_NEW_ROMAN, float.Parse(value["size"]), value["style"], float.Parse(value["kerning"]), value["text"], style);            
                        } else {
                            this.renderText(curX+halfWidth, curY+halfHeight, CardBuilderHelper.FONT_TIMES_NEW_ROMAN, float.Parse(value["size"]), value["style"], value["text"], style);
                        }
                        break;
                    // Horizontal rule: the sprite at its native size times scale, centered in its
                    // item.
                    case "l":
                        Sprite img = this.getSprite(cardImages["horizontal"]);
                        this.drawImage(cardImages["horizontal"], curX+halfWidth-img.rect.width*scale/2, curY+halfHeight-img.rect.height*scale/2, img.rect.width*scale, img.rect.height*scale);
                        break;
                    // Small coin: the icon is drawn from the item's top left corner, with its
                    // value centered on it unless the value is -1, which leaves a blank coin.
                    case "c":
                        Sprite c_img = this.getSprite(cardImages["coin-icon"]);
                        this.drawImage(cardImages["coin-icon"], curX, curY, c_img.rect.width*scale, c_img.rect.height*scale);
                        if(value["value"] != "-1") this.renderText(curX+c_img.rect.width*scale/2, curY+c_img.rect.height*scale/2, "MinionPro-BoldCn", 26*scale, CardBuilderHelper.FONT_STYLE_BOLD, value["value"], CardBuilderHelper.FILL_STYLE_BLACK);
                        break;
                    case "C":
                        Sprite C_img = this.getSprite(cardImages["coin-large-icon"]);
                        this.drawImage(cardImages["coin-large-icon"], curX, curY, C_img.rect.width*scale, C_img.rect.height*scale);
                        if(value["value"] != "-1") this.renderText(curX+C_img.rect.width*scale/2, curY+C_img.rect.height*scale/2+2*scale, "MinionPro-BoldCn", 52*scale, CardBuilderHelper.FONT_STYLE_BOLD, value["value"], CardBuilderHelper.FILL_STYLE_BLACK);
                        break;
                    case "v":
                        Sprite v_img = this.getSprite(cardImages["vp-icon"]);
                        this.drawImage(cardImages["vp-icon"], curX, curY, v_img.rect.width*scale, v_img.rect.height*scale);
                        break;
                    case "V":
                        Sprite V_img = this.getSprite(cardImages["vp-icon-large"]);
                        this.drawImage(cardImages["vp-icon-large"], curX, curY, V_img.rect.width*scale, V_img.rect.height*scale);
                        break;
                    case "p":
                        Sprite p_img = this.getSprite(cardImages["potion-icon"]);
                        this.drawImage(cardImages["potion-icon"], curX, curY, p_img.rect.width*scale, p_img.rect.height*scale);
                        break;
                }

                // Items advance by the width calculateWidth wrote into them.
                curX += width;
            }
            curY += measuredLines[lp].pHeight;
        }
    }

    /// <summary>
    /// Parses the markup into lines of items, each a string map with a type. A slash starts a tag
    /// chosen by the next character: n line break, l rule, v V p icons, c and C coins with two
    /// digits, t plus one digit for normal, bold or italic, N the card name, a second slash a
    /// literal slash, and f, s, h with two digits for font size, line spacing and kerning. Other
    /// characters collect into text.
    /// </summary>
    private List<List<Dictionary<string,string>>> parseCardText(string text, string name, float scale) {
        Dictionary<string,string> fontTags = new Dictionary<string,string>();
        fontTags.Add("0", CardBuilderHelper.FONT_STYLE_NORMAL);
        fontTags.Add("1", CardBuilderHelper.FONT_STYLE_BOLD);
        fontTags.Add("2", CardBuilderHelper.FONT_STYLE_ITALIC);

        List<Dictionary<string,string>> line = new List<Dictionary<string,string>>();
        string txt = string.Empty;
        // Defaults before any tag: size 24 and line spacing 30, both times scale, normal style and
        // no kerning.
        float size = 24 * scale;
        string style = fontTags["0"];
        int idx = 0;

        List<List<Dictionary<string,string>>> ret = new List<List<Dictionary<string,string>>>();

        string t, nxt;
        float lineSpacing = 30 * scale;

        // Kerning
        float kerning = 0;
        // Template for the single error line returned when a tag is malformed. calculateWidth
        // turns its e type into text, so the message is printed in place of the card text.
        Dictionary<string,string> finalItem = new Dictionary<string,string>();
        finalItem.Add("type","e");
        finalItem.Add("size",string.Empty+size);
        finalItem.Add("style",style);
        finalItem.Add("height",string.Empty+lineSpacing);
        Dictionary<string,string> temp;
        while(idx < text.Length) {
            t = text.Substring(idx, 1);
            // A slash needs at least one character after it; t needs one more, and c, C, f, s and
            // h need two more. Substring throws when the text ends too early.
            if(t == "/") {
                nxt = text.Substring(idx+1, 1);
                // close current
                if(txt.Length > 0 && nxt != "/") {
                    temp = new Dictionary<string,string>();
                    temp.Add("type", "w");
                    temp.Add("text", txt);
                    temp.Add("size", string.Empty+size);
                    temp.Add("style", style);
                    temp.Add("height", string.Empty+lineSpacing);
                    if(kerning != 0) temp.Add("kerning", string.Empty+kerning);
                    line.Add(temp);
                    txt = string.Empty;
                }

                // cases
                int val;
                bool conv;
                switch(nxt) {
                    // Ends the current line and adds one blank-marker line for each further /n
                    // that follows directly. "+1 Card/n/n+2 Actions" gives three lines: "+1 Card",
                    // a blank marker line, and "+2 Actions".
                    case "n":
                        if(line.Count > 0) ret.Add(line);
                        line = new List<Dictionary<string,string>>();
                        int i = idx+2;
                        for(; text.IndexOf("/n", i) == i; i += 2) {
                            temp = new Dictionary<string,string>();
                            temp.Add("type", "n");
                            line.Add(temp);
                            ret.Add(line);
                            line = new List<Dictionary<string,string>>();
                        }
                        idx = i;
                        break;
                    // A rule always sits on a line of its own, closing any open line before and
                    // after it.
                    case "l":
                        if(line.Count > 0) ret.Add(line);
                        line = new List<Dictionary<string,string>>();
                        temp = new Dictionary<string,string>();
                        temp.Add("type", nxt);
                        line.Add(temp);
                        ret.Add(line);
                        line = new List<Dictionary<string,string>>();
                        idx += 2;
                        break;
                    // Icons join the current line.
                    case "v":
                    case "V":
                    case "p":
                        temp = new Dictionary<string,string>();
                        temp.Add("type", nxt);
                        line.Add(temp);
                        idx += 2;
                        break;
                    case "c":
                    case "C":
                        // The two characters after c or C are the value: "/c02" gives 2, and
                        // "/c-1" gives -1, which draws the coin without a number. A value that
                        // does not parse replaces all output with an error line.
                        string value = text.Substring(idx+2, 2);
                        conv = int.TryParse(value, out val);
                        if(!conv) {
                            ret = new List<List<Dictionary<string,string>>>();
                            line = new List<Dictionary<string,string>>();
                            finalItem["text"] = "Invalid coin number";
                            line.Add(finalItem);
                            ret.Add(line);
                            return ret;
                        }
                        temp = new Dictionary<string,string>();
                        temp.Add("type", nxt);
                        temp.Add("value", string.Empty + val);
                        line.Add(temp);
                        idx += 4;
                        txt = string.Empty;
                        break;
                    // The style digit 0, 1 or 2 maps through fontTags; any other character gives
                    // an error line.
                    case "t":
                        string tag = text.Substring(idx+2,1);
                        if(fontTags.ContainsKey(tag)) {
                            style = fontTags[tag];
                            idx += 3;
                        } else {
                            ret = new List<List<Dictionary<string,string>>>();
                            line = new List<Dictionary<string,string>>();
                            finalItem["text"] = "Unsupported font style";
                            line.Add(finalItem);
                            ret.Add(line);
                            return ret;
                        }
                        break;
                    // The card name is appended to the pending text, so it takes the style in
                    // effect when that text is closed.
                    case "N":
                        txt += name;
                        idx += 2;
                        break;
                    case "/":
                        txt += "/";
                        idx += 2;
                        break;
                    // Font size in unscaled units: "/f20" gives 20 times scale.
                    case "f":
                        string sizeStr = text.Substring(idx+2,2);
                        conv = int.TryParse(sizeStr, out val);
                        if(!conv) {
                            ret = new List<List<Dictionary<string,string>>>();
                            line = new List<Dictionary<string,string>>();
                            finalItem["text"] = "Invalid font size";
                            line.Add(finalItem);
                            ret.Add(line);
                            return ret;
                        }
                        size = val*scale;
                        idx += 4;
                        break;
                    // Line spacing becomes the height of text items closed after this tag.
                    case "s":
                        sizeStr = text.Substring(idx+2,2);
                        conv = int.TryParse(sizeStr, out val);
                        if(!conv) {
                            ret = new List<List<Dictionary<string,string>>>();
                            line = new List<Dictionary<string,string>>();
                            finalItem["text"] = "Invalid line spacing";
                            line.Add(finalItem);
                            ret.Add(line);
                            return ret;
                        }
                        lineSpacing = val*scale;
                        idx += 4;
                        break;
                    // Kerning is set like the other values, but pending text is closed first, so
                    // earlier text keeps the old kerning. "/h00" turns kerning off again, since a
                    // zero kerning adds no kerning key.
                    case "h":
                        sizeStr = text.Substring(idx+2,2);
                        conv = int.TryParse(sizeStr, out val);
                        if(!conv) {
                            ret = new List<List<Dictionary<string,string>>>();
                            line = new List<Dictionary<string,string>>();
                            finalItem["text"] = "Invalid kerning value";
                            line.Add(finalItem);
                            ret.Add(line);
                            return ret;
                        }
                        if(txt.Length > 0) {
                            temp = new Dictionary<string,string>();
                            temp.Add("type", "w");
                            temp.Add("text", txt);
                            temp.Add("size", string.Empty + size);
                            temp.Add("style", style);
                            temp.Add("height", string.Empty + lineSpacing);
                            if(kerning != 0) temp.Add("kerning", string.Empty + kerning);
                            line.Add(temp);
                            txt = string.Empty;
                        }
                        kerning = val*scale;
                        idx += 4;
                        break;
                    // Any other tag letter replaces the whole output with an error line.
                    default:
                        ret = new List<List<Dictionary<string,string>>>();
                        line = new List<Dictionary<string,string>>();
                        finalItem["text"] = "Invalid tag";
                        line.Add(finalItem);
                        ret.Add(line);
                        return ret;
                }
                
            } else {
                txt += t;
                idx ++;
            }
        }

        // The remaining text is always closed as a final item, even when empty. renderText skips
        // an empty item, but its spacing height still counts toward the last line's height.
        temp = new Dictionary<string,string>();
        temp.Add("type", "w");
        temp.Add("text", txt);
        temp.Add("size", string.Empty+size);
        temp.Add("style", style);
        temp.Add("height", string.Empty+lineSpacing);
        if(kerning != 0) temp.Add("kerning", string.Empty+kerning);
        line.Add(temp);
        if(line.Count > 0) ret.Add(line);

        return ret;
    }

    /// <summary>
    /// Measures every item and line, writing width and height back into the item maps that
    /// renderCardText reads. Text width comes from calculateTextWidth, icons and rules have fixed
    /// unscaled sizes, and a line's height is its largest item height.
    /// </summary>
    private List<CardBuilderTextLineData> calculateWidth(List<List<Dictionary<string,string>>> lines, string cardName, float scale) {
        List<CardBuilderTextLineData> resp = new List<CardBuilderTextLineData>();

        int len = lines.Count;
        for(int lp = 0; lp < len; lp++) {
            List<Dictionary<string,string>> line = lines[lp];
            int ilen = line.Count;
            float totalHeight = 0;
            float totalWidth = 0;
            float width;
            for(int lp2 = 0; lp2 < ilen; lp2++) {
                Dictionary<string,string> item = line[lp2];
                switch(item["type"]) {
                    case "w":
                        width = this.calculateTextWidth(item);
                        item["width"] = string.Empty + width;
                        totalWidth += width;
                        break;
                    // The error item is measured like text and retyped as w so renderCardText
                    // prints it.
                    case "e":
                        width = this.calculateTextWidth(item);
                        item["width"] = string.Empty + width;
                        item["type"] = "w";
                        totalWidth += width;
                        break;
                    // Fixed sizes before scale: v is 44 square, V 88, p 20 wide by 38 high, c 44,
                    // C 85, and the rule l 200 by 22.
                    case "v":
                        width = 44 * scale;
                        item["width"] = string.Empty + width;
                        item["height"] = string.Empty + 44 * scale;
                        totalWidth += width;
                        break;
                    case "V":
                        width = 88 * scale;
                        item["width"] = string.Empty + width;
                        item["height"] = string.Empty + 88 * scale;
                        totalWidth += width;
                        break;
                    case "p":
                        width = 20 * scale;
                        item["width"] = string.Empty + width;
                        item["height"] = string.Empty + 38 * scale;
                        totalWidth += width;
                        break;
                    case "c":
                        width = 44 * scale;
                        item["width"] = string.Empty + width;
                        item["height"] = string.Empty + 44 * scale;
                        totalWidth += width;
                        break;
                    case "C":
                        width = 85 * scale;
                        item["width"] = string.Empty + width;
                        item["height"] = string.Empty + 85 * scale;
                        totalWidth += width;
                        break;
                    case "l":
                        width = 200 * scale;
                        item["width"] = string.Empty + width;
                        item["height"] = string.Empty + 22 * scale;
                        totalWidth += width;
                        break;
                    // A blank-line marker adds 44 times scale of height and no width.
                    case "n":
                        item["height"] = string.Empty + 44 * scale;
                        break;
                    default: break;
                }
                // A text item's height is the line spacing in effect when it was closed, so a line
                // is as tall as the larger of that spacing and its icons. At scale 1, text at
                // spacing 30 next to a large coin of 85 gives 85.
                if(item.ContainsKey("height")) totalHeight = Mathf.Max(float.Parse(item["height"]), totalHeight);
            }
            resp.Add(new CardBuilderTextLineData(line, totalWidth, totalHeight));
        }
        return resp;
    }

    // Drawing functions
    private void drawRect(Color color, float x, float y, float width, float height) {        
        // Draws a solid colored rectangle from the image template with no sprite, placed like
        // drawImage; used for the dark overlay on illustrations.
        Transform imgObj = Instantiate(this.pImgPrefab.transform, this.pImgPrefab.transform.position, this.pImgPrefab.transform.rotation);

        DomUtils.AddParentLast(imgObj, this.pImgPrefab.transform.parent);

        imgObj.localScale = this.pImgPrefab.transform.localScale;

        Image img = imgObj.GetComponent<Image>();
        img.sprite = null;
        imgObj.name = "rect: "+color;

        RectTransform p = img.GetComponent<RectTransform>();
        p.localPosition = new Vector3(p.localPosition.x + x, p.localPosition.y - y, p.localPosition.z);
        p.sizeDelta = new Vector2(width, height);
        img.color = color;
        img.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clones the image template, gives it the sprite at path, and places it by offset from the
    /// template's local position with y pointing down. A zero width or height uses the sprite's
    /// native size on that axis. Returns the Image so callers can keep it, as for the bane overlay.
    /// </summary>
    private Image drawImage(string path, float x, float y, float width, float height) {
        Transform imgObj = Instantiate(this.pImgPrefab.transform, this.pImgPrefab.transform.position, this.pImgPrefab.transform.rotation);

        DomUtils.AddParentLast(imgObj, this.pImgPrefab.transform.parent);

        imgObj.localScale = this.pImgPrefab.transform.localScale;
        
        Image img = imgObj.GetComponent<Image>();
        Sprite sprite = this.getSprite(path);
        img.sprite = sprite;
        imgObj.name = "image: "+path;

        RectTransform p = img.GetComponent<RectTransform>();
        p.localPosition = new Vector3(p.localPosition.x + x, p.localPosition.y - y, p.localPosition.z);
        if(width == 0) width = sprite.rect.width;
        if(height == 0) height = sprite.rect.height;
        p.sizeDelta = new Vector2(width, height);
        img.gameObject.SetActive(true);
        return img;
    }

    /// <summary>
    /// Looks the path up in DomClient's card builder assets and throws with the card id and path
    /// when nothing is found.
    /// </summary>
    private Sprite getSprite(string path) {
        // A doubled prefix is collapsed: "/illustration//illustration/x" becomes
        // "/illustration/x".
        if(path.Contains("/illustration//illustration")) {
            path = path.Replace("/illustration//", "/");
        }
        Sprite sprite = DomClient.i().pCardBuilderAssets.getSprite(path);
        if(sprite == null) {
            throw new System.Exception("card: "+pId+" Image not found: cardbuilder"+path);
        }
        return sprite;
    }

    /// <summary>
    /// Clones the template for font, sets its style, floored size, color and text, and activates
    /// it; returns null for a font with no template. Colors are black, dark green, dark red, or
    /// white for any other fill style.
    /// </summary>
    private Text createText(string font, float fontSize, string fontStyle, string fillStyle, string text) {
        Text txtPrefab = this.getPrefab(font);
        if(txtPrefab == null) return null;
        Transform txtObj = Instantiate(txtPrefab.transform, txtPrefab.transform.position, txtPrefab.transform.rotation);

        // Text always goes under pContent, not next to its template, which is why the render steps
        // swap pContent.
        DomUtils.AddParentLast(txtObj, this.pContent);

        txtObj.localScale = txtPrefab.transform.localScale;

        Text txt = txtObj.GetComponent<Text>();
        txt.fontStyle = this.getStyle(fontStyle);
        txt.fontSize = Mathf.FloorToInt(fontSize);
        if(fillStyle == CardBuilderHelper.FILL_STYLE_BLACK) {
            txt.color = new Color(0, 0, 0);
        } else if(fillStyle == CardBuilderHelper.FILL_STYLE_GREEN) {
            txt.color = new Color(0.2f, 0.4f, 0.2f);
        } else if(fillStyle == CardBuilderHelper.FILL_STYLE_RED) {
            txt.color = new Color(0.64313725490196078431372549019608f, 0.11764705882352941176470588235294f, 0);
        } else {
            txt.color = new Color(1, 1, 1);
        }
        txt.text = text;
        txtObj.name = "txt: "+text;
        txt.gameObject.SetActive(true);
        return txt;
    }

    /// <summary>
    /// Places text by offset from the template's local position, with y running down. Nothing is
    /// drawn for an empty string or a single space, and one leading newline is dropped.
    /// </summary>
    private void renderText(float centerX, float centerY, string font, float fontSize, string fontStyle, string text, string fillStyle) {
        if(text == string.Empty || text == " ") return;
        if(text.Substring(0, 1) == "\n") text = text.Substring(1);
        Text txt = this.createText(font, fontSize, fontStyle, fillStyle, text);
        RectTransform p = txt.GetComponent<RectTransform>();
        p.localPosition = new Vector3(p.localPosition.x + centerX, p.localPosition.y - centerY, p.localPosition.z);
    }

    /// <summary>
    /// Draws kerned text as a single Text object. The first character sets the position and left
    /// alignment, and each later character is preceded by a quad spacer as wide as the kerning.
    /// </summary>
    private void renderTextWithKerningNew(float centerX, float centerY, float width, string font, float fontSize, string fontStyle, float kerning, string text, string fillStyle) {
        if(text == string.Empty || text == " ") return;
        int len = text.Length;
        float curX = centerX - width/2;

        Text txtRef = null;
        string kerningText = this.getKerningText(kerning);
        for(var lp = 0; lp < len; lp++) {
            string lpChar = text.Substring(lp,1);
            if(lp == 0) {
                float charWidth;
                txtRef = this.createText(font, fontSize, fontStyle, fillStyle, lpChar);
                txtRef.name = "txt: "+text;
                if(lpChar == " ") {
                    charWidth = this.calculateSpaceWidth();
                } else {
                    charWidth = txtRef.preferredWidth;
                }
                txtRef.alignment = TextAnchor.MiddleLeft;
                RectTransform p = txtRef.GetComponent<RectTransform>();
                p.localPosition = new Vector3(p.localPosition.x + curX, p.localPosition.y - centerY, p.localPosition.z);
                curX += charWidth + kerning;
            } else {
                txtRef.text += kerningText;
                txtRef.text += lpChar;
            }
        }
    }

    /// <summary>
    /// Draws kerned text with one left-aligned Text per character. It starts at the left edge of
    /// the measured width and advances by each character's preferred width, or the measured space
    /// width, plus the kerning.
    /// </summary>
    private void renderTextWithKerning(float centerX, float centerY, float width, string font, float fontSize, string fontStyle, float kerning, string text, string fillStyle) {
        if(text == string.Empty || text == " ") return;
        int len = text.Length;
        float curX = centerX - width/2;
        for(var lp = 0; lp < len; lp++) {
            string lpChar = text.Substring(lp,1);
            float charWidth;
            Text txt = this.createText(font, fontSize, fontStyle, fillStyle, lpChar);
            if(lpChar == " ") {
                charWidth = this.calculateSpaceWidth();
            } else {
                charWidth = txt.preferredWidth;
            }
            txt.alignment = TextAnchor.MiddleLeft;
            RectTransform p = txt.GetComponent<RectTransform>();
            p.localPosition = new Vector3(p.localPosition.x + curX, p.localPosition.y - centerY, p.localPosition.z);
            curX += charWidth + kerning;
        }
    }

    /// <summary>
    /// Draws a number string near (centerX, centerY) after rounding the size. A single character is
    /// drawn centered, except for the two guild types, which add a smaller "+" beside the digit.
    /// Two characters are split into two Text objects aligned toward each other. Longer strings
    /// draw nothing.
    /// </summary>
    private void renderNumber(float centerX, float centerY, string font, float fontSize, string fontStyle, string fillStyle, string numString, bool force, string cardType) {
        fontSize = Mathf.RoundToInt(fontSize);
        // Zero is skipped only when force is false.
        if(numString == "0" && !force) return;
        switch(numString.Length) {
            case 1:
                // Guild layout at size 42: dx is 3, the digit is right-aligned at centerX + 5, and
                // the "+" at size 28 is left-aligned at centerX + 2 and lowered by 4.
                if(cardType == CardBuilderHelper.CARD_TYPE_TREASURE_GUILDS || cardType == CardBuilderHelper.CARD_TYPE_ACTION_GUILDS) {
                    int dx = Mathf.FloorToInt(fontSize/12);
                    float left  = centerX + dx;
                    float right = centerX - dx;
                    string min = numString;
                    string add = "+";
                    
                    if(add == "+") {
                        left  += 2;
                        right += 2 + dx;
                    }
                    
                    Text minText = this.createText(font, fontSize, fontStyle, fillStyle, min);
                    minText.alignment = TextAnchor.MiddleRight;
                    RectTransform minText_rect = minText.GetComponent<RectTransform>();
                    minText_rect.localPosition = new Vector3(minText_rect.localPosition.x + left, minText_rect.localPosition.y - centerY, minText_rect.localPosition.z);

                    Text addText = this.createText(font, fontSize/1.5f, fontStyle, fillStyle, add);
                    addText.alignment = TextAnchor.LowerLeft;
                    RectTransform addText_rect = addText.GetComponent<RectTransform>();
                    addText_rect.localPosition = new Vector3(addText_rect.localPosition.x + right, addText_rect.localPosition.y - (centerY+4), addText_rect.localPosition.z);
                } else {
                    Text txt = this.createText(font, fontSize, fontStyle, fillStyle, numString);
                    txt.alignment = TextAnchor.MiddleCenter;
                    RectTransform p = txt.GetComponent<RectTransform>();
                    p.localPosition = new Vector3(p.localPosition.x + centerX, p.localPosition.y - centerY, p.localPosition.z);
                }
                break;
            case 2:
                // At size 42, d is 3: the first character is right-aligned at centerX + 3 and the
                // second left-aligned at centerX - 3. A second character of "*" moves them to
                // centerX + 5 and centerX + 2.
                int d = Mathf.FloorToInt(fontSize/12);
                float left2  = centerX + d;
                float right2 = centerX - d;                
                string num1 = numString.Substring(0, 1);
                string num2 = numString.Substring(1, 1);
                
                if(numString == "0*" || num2 == "*") {
                    left2  += 2;
                    right2 += 2 + d;
                }
                
                Text num1Text = this.createText(font, fontSize, fontStyle, fillStyle, num1);
                num1Text.alignment = TextAnchor.MiddleRight;
                RectTransform num1Text_rect = num1Text.GetComponent<RectTransform>();
                num1Text_rect.localPosition = new Vector3(num1Text_rect.localPosition.x + left2, num1Text_rect.localPosition.y - centerY, num1Text_rect.localPosition.z);

                Text num2Text = this.createText(font, fontSize, fontStyle, fillStyle, num2);
                num2Text.alignment = TextAnchor.MiddleLeft;
                RectTransform num2Text_rect = num2Text.GetComponent<RectTransform>();
                num2Text_rect.localPosition = new Vector3(num2Text_rect.localPosition.x + right2, num2Text_rect.localPosition.y - centerY, num2Text_rect.localPosition.z);
                break;
            default: 
                break;
        }
    }

    /// <summary>
    /// Draws an illustration scaled to a width of 354 before card scale and centered on (centerX,
    /// centerY). Centered on (212, 210), a 708 by 600 sprite becomes 354 by 300 with its top left
    /// at (35, 60), all times scale. isBlurry adds a 70 percent black rectangle over it.
    /// </summary>
    private void renderIllustrationImage(string image, float centerX, float centerY, float scale, bool isBlurry) {
        Sprite img = this.getSprite(image);
        if(!img) return;

        float PIC_SIZE = 354;        
        float illustrationWidthRatio = PIC_SIZE/img.rect.width;
        float imageWidth = img.rect.width*illustrationWidthRatio;
        float imageHeight = img.rect.height*illustrationWidthRatio;

        float imgX = centerX-imageWidth/2;
        float imgY = centerY-imageHeight/2;
        this.drawImage(image, imgX*scale, imgY*scale, imageWidth*scale, imageHeight*scale);

        if(isBlurry) {
            this.drawRect(new Color(0, 0, 0, 0.7f), imgX*scale, imgY*scale, imageWidth*scale, imageHeight*scale);
        }
    }

    /// <summary>
    /// Event version of renderIllustrationImage, using a width of 760.
    /// </summary>
    private void renderIllustrationEventImage(string image, float centerX, float centerY, float scale, bool isBlurry) {
        Sprite img = this.getSprite(image);
        if(!img) return;

        float PIC_SIZE = 760;        
        float illustrationWidthRatio = PIC_SIZE/img.rect.width;
        float imageWidth = img.rect.width*illustrationWidthRatio;
        float imageHeight = img.rect.height*illustrationWidthRatio;

        float imgX = centerX-imageWidth/2;
        float imgY = centerY-imageHeight/2;
        this.drawImage(image, imgX*scale, imgY*scale, imageWidth*scale, imageHeight*scale);

        if(isBlurry) {
            this.drawRect(new Color(0, 0, 0, 0.7f), imgX*scale, imgY*scale, imageWidth*scale, imageHeight*scale);
        }
    }

    /// <summary>
    /// Unity calls this when the object is destroyed.
    /// </summary>
    void OnDestroy() {
        pDestroy = true;
    }

}
