/*
 * Builds a scrollable grid of store cards for a set or its events. It reuses a pool of StoreCard
 * clones made from pPrefab, adds or destroys clones to match the list length, and places them on a
 * grid. The grid's column count and cell step come from the pLeft, pRight, pCenter and pCenter2
 * marker positions. Clicking a card opens the zoom view through setViewCard.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class StoreTopSetInfoCards : ScreenWithBackButton {

    /// <summary>
    /// Pool of instantiated cards kept between setInfo calls. Index i always displays the i-th card
    /// of the latest list.
    /// </summary>
    private List<StoreCard> pCards = new List<StoreCard>();
    public GameObject pScroll;
    public Scrollbar pScrollBar;
    public RectTransform pScrollContent;
    public StoreTopZoomCard pCard;
    public Text pTitle;
    public StoreCard pPrefab;
    public RectTransform pLeft;
    public RectTransform pCenter;
    public RectTransform pCenter2;
    public RectTransform pRight;
    private string pIdCards;

    public override void closeScreen() {
        clickBack();
    }

    public void clickBack()
    {
        removeFromStack( this );
        gameObject.SetActive( false );
    }

    public void setInfo(string set)
    {
        List<string> cards;

        // A set name ending in "_Events", as sent by StoreTopSetInfo.clickSeeEvents, selects the
        // event list; the bare name becomes the title.
        if(set.Contains("_Events"))
        {
            set = set.Replace("_Events", String.Empty);
            cards = StoreCard.getEvents( set );
        }
        else
            cards = StoreCard.getCardsStore( set );

        pTitle.text = set;
        setCards( cards );
        pCard.gameObject.SetActive( false );
        gameObject.SetActive( true );
        pScrollBar.value = 1;
        addToStack( this );
    }

    /// <summary>
    /// Walks up to the larger of the pool size and list size. For example, with a pool of 10 and 6
    /// cards, slots 0–5 are reused and 6–9 are destroyed, then RemoveRange(6, 4) drops them from
    /// the list.
    /// </summary>
    void setCards(List<string> cards)
    {
        setScrollContentSize( cards.Count );

        int width = cards.Count;
        if(pCards.Count > width)
        {
            width = pCards.Count;
        }

        for(int i=0; i<width; i++)
        {
            if(i < cards.Count)
            {
                checkAddCard( i );
                setCard( pCards[i], cards[i] );
                pCards[i].gameObject.SetActive( true );
                pCards[i].gameObject.name = "card" + (i + 1) + " - " + cards[i];
            }
            else
            {
                Destroy( pCards[i].gameObject );
            }
        }
        if(width > cards.Count)
        {
            pCards.RemoveRange( cards.Count, width-cards.Count );
        }
    }

    void checkAddCard(int indexCard)
    {
        if(indexCard >= pCards.Count)
        {
            // Indices arrive in increasing order, so at most one clone is created per call and it
            // lands at index pCards.Count.
            StoreCard newCard = Instantiate( pPrefab, getTransformPosition( indexCard ), pPrefab.transform.rotation );
            DomUtils.AddParentLast( newCard.transform, pPrefab.transform.parent );
            newCard.transform.localScale = new Vector3(1, 1, 1);
            pCards.Add( newCard );
        }
    }
    
    Vector3 diffCard()
    {
        return pCenter2.position - pCenter.position;
    }
    
    /// <summary>
    /// Half the leftover width after fitting whole columns, used to center the grid. For example, a
    /// span of 500 and a step of 120 give 4.1667 columns; 0.1667×120 = 20 is left over, so the
    /// offset is 10.
    /// </summary>
    float diffLeft()
    {
        float width = (pRight.position.x - pLeft.position.x) / diffCard().x;
        float intWidth = Mathf.FloorToInt( width );
        return ((width - intWidth) * diffCard().x) * 0.5f;
    }
    int countCol()
    {
        return Mathf.FloorToInt( (pRight.position.x - pLeft.position.x) / diffCard().x );
    }
    
    Vector3 getTransformPosition(int card)
    {
        Vector3 diff = diffCard();
        // Column and row come from the index. With 4 columns, card 5 is column 1, row 1, offset by
        // one step of pCenter2 minus pCenter on each axis.
        Vector3 position = new Vector3(pLeft.position.x + diffLeft() + getCol( card ) * diff.x, pLeft.position.y + getRow( card ) * diff.y, pCenter.position.z);
        
        return position;
    }

    float getCol(int card)
    {
        return card % countCol();
    }
    
    float getRow(int card)
    {
        // card / countCol() is already integer division, so FloorToInt just converts the
        // whole-number result.
        return Mathf.FloorToInt( card / countCol() );
    }

    void setScrollContentSize(int countCard) {
        float width = pScrollContent.sizeDelta.x;
        // Each row is 141 units tall. For example, 9 cards in 4 columns make 3 rows and a height
        // of 423. The scrollbar appears only when the height goes past 600.
        float height = 141 * Mathf.CeilToInt( (float)countCard / countCol() );
        pScrollContent.sizeDelta = new Vector2( width, height );

        if(height <= 600) {
            pScrollBar.gameObject.SetActive( false );
        }
        else {
            pScrollBar.gameObject.SetActive( true );
        }
    }

    void setCard(StoreCard card, string cardName)
    {
        Button btn = card.gameObject.GetComponent<Button>();
        card.setCard( cardName );
        // Clearing listeners first stops reused buttons from stacking handlers that would open
        // earlier card names.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener( () => { setViewCard( cardName ); } );
    }

    public void setViewCard(string cardName)
    {
        pCard.setCard( cardName );
        pCard.gameObject.SetActive( true );
    }
}
