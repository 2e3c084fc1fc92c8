/*
 * Shows one card enlarged as an overlay, rebuilding a CardBuilderCard clone from pPrefabCard for
 * each setCard call. It optionally scales the content by DomConfig's zoom setting and resizes the
 * background for event or normal cards. Clicking or the back action closes it unless
 * setEnableClick(false) was called.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StoreTopZoomCard : ScreenWithBackButton {

    public ZoomCard pCard;
    public GameObject pContent;
    public RectTransform pBackground;
    public CardBuilderCard pPrefabCard;

    private CardBuilderCard    pOldCard;
    private bool enableClick = true;

    public override void closeScreen() {
        click();
    }

    public void setCard(string card) {
        createCard( card );
        gameObject.SetActive( true );
        addToStack( this );
        checkZoom();
    }

    private void checkZoom() {
        if(pContent != null && DomConfig.getZoom()) {
            pContent.transform.localScale = new Vector3( 1.5f, 1.5f, 1.0f );
        }
    }

    private void createCard(string id) {
        // The previous clone is destroyed immediately, so only one card built by this screen
        // exists at a time.
        if(pOldCard != null) {
            DestroyImmediate( pOldCard.gameObject );
        }

        Transform tran = Instantiate( pPrefabCard.transform, pPrefabCard.transform.position, pPrefabCard.transform.rotation );
        DomUtils.AddParentLast( tran, pPrefabCard.transform.parent );
        tran.localScale = pPrefabCard.transform.localScale;
        pOldCard = tran.GetComponent< CardBuilderCard >();
        tran.name = "Card: " + id;
        // The id "back" builds the "curse" card, and any id starting with "back" shows in BACK
        // mode.
        pOldCard.setCard( id == "back" ? "curse" : id );
        pOldCard.setDisplayMode( id.StartsWith("back") ? "BACK" : "FRONT" );
        pOldCard.gameObject.SetActive( true );
        if(pBackground != null) {
            // Non-event cards get the 407×614 background, and event cards get the wide 780×500
            // one.
            setBackground( !pOldCard.isCardEvent() );
        }
    }

    public void setBackground(bool value)
    {
        if(value)
        {
            pBackground.sizeDelta = new Vector2( 407, 614 );
        }
        else
        {
            pBackground.sizeDelta = new Vector2( 780, 500);
        }
    }

    public void click()
    {
        // While enableClick is false, both taps and closeScreen leave the overlay open and on the
        // stack.
        if(enableClick)
        {
            removeFromStack( this );
            gameObject.SetActive( false );
        }
    }

    public void setEnableClick(bool enable)
    {
        enableClick = enable;
    }
}
