/*
 * Tracks the kingdom being built: up to ten chosen cards in holders 0 to 9, a bane card in holder
 * 10 that is shown only while "youngWitch" is chosen, and up to two event cards in eventHolders.
 * The lists selectedCards and selectedEvents are kept in step with what the holders show, and the
 * select and unselect paths mark KingdomBuilder.hasModifications. The events toggle button decides
 * how many event holders are active. Turning a holder off stashes its event and removes it, and
 * turning it back on reselects the stash through eventsGrid. Closing a holder goes through
 * clickClose, which clears the grid toggle before unselecting.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class KingdomSelectedCards : CardsGrid {
    [SerializeField] protected List<KingdomCardHolder> eventHolders;

    [SerializeField] private Transform selectedCardsTransform;

    [SerializeField] private KingdomCardGrid cardsGrid;
    [SerializeField] private KingdomEventGrid eventsGrid;

    [SerializeField] private Button baneButton;
    [SerializeField] private FadeInFadeOut baneImageFader;

    [SerializeField] private GameObject cardHoldersGO;
    [SerializeField] private GameObject eventHoldersGO;

    public bool wantsToShowEvents = false;

    [SerializeField] private KingdomToggleButton eventsButton;

    public List<string> selectedCards;
    public List<string> selectedEvents;

    /// <summary>
    /// Event names held back while their holder is hidden and restored when it is shown again; null
    /// when nothing is stashed.
    /// </summary>
    private string storedEvent1;
    private string storedEvent2;
    public string baneCard;
    /// <summary>
    /// While true, the next card picked goes to the bane slot instead of the main ten.
    /// </summary>
    private bool selectingBaneCard = false;

    /// <summary>
    /// Count of active event holders, 0 to 2, set from the events toggle button.
    /// </summary>
    private int numberOfEventHolders = 0;

    /// <summary>
    /// The lists are copied, so later edits leave the kingdom's own lists untouched. Only the first
    /// two events are drawn. baneCard is set before checkYoungWitch, which hides holder 10 and
    /// leaves bane selection when "youngWitch" is absent.
    /// </summary>
    override protected void internalSetup(Kingdom kingdom) {
        selectedCards = new List<string>(kingdom.cards);
        selectedEvents = new List<string>(kingdom.eventCards);

        foreach(KingdomCardHolder holder in eventHolders) {
            holder.deleteCard();
            holder.storeCardPrefab = this.storeCardPrefab;
        }

        // Keeps at most ten cards; twelve incoming cards lose the last two.
        if(selectedCards.Count > 10)
            selectedCards.RemoveRange(10, selectedCards.Count - 10); // Clear extra cards

        for(int i=0; i<kingdom.eventCards.Count && i < 2; i++)
            drawCard(eventHolders[i], kingdom.eventCards[i]);

        baneCard = kingdom.baneCard;
        checkYoungWitch();
        updateNumberOfEventHolders();
    }

    override protected float getScale() {
        return 0.566f;
    }

    override protected bool shouldShowCloseButton() {
        return true;
    }

    private string listToString(List<string> param) {
        string retString = string.Empty;
        foreach(string fig in param) {
            retString += fig + ", ";
        }
        return retString;
    }

    /// <summary>
    /// Turns an empty name into null, so the stash null checks treat an empty slot as nothing
    /// stored.
    /// </summary>
    string getCardNameAtEventSlot(int index) {
        string name = eventHolders[index].getCardName();
        return string.IsNullOrEmpty(name) ? null : name;
    }

    /// <summary>
    /// Slot 0 needs at least one active holder and slot 1 needs two; with numberOfEventHolders 1,
    /// slot 0 is shown and slot 1 hidden. Nothing is done unless the active state actually changes.
    /// </summary>
    void updateEventHolderActiveStatus(int index) {
        int checkNumberOfEventHolders = index+1;
        bool shouldBeActive = numberOfEventHolders >= checkNumberOfEventHolders;
        if(eventHolders[index].gameObject.activeSelf != shouldBeActive) {
            eventHolders[index].gameObject.SetActive(shouldBeActive);
            if(shouldBeActive) {
                if(checkNumberOfEventHolders == 1) {
                    if(storedEvent1 != null) {
                        eventsGrid.selectEvent(storedEvent1);
                        storedEvent1 = null;
                    }
                } else {
                    if(storedEvent2 != null) {
                        eventsGrid.selectEvent(storedEvent2);
                        storedEvent2 = null;
                    }
                }
            } else {
                // The name is stashed before clickClose, because clickClose empties the holder and
                // drops the event from selectedEvents.
                if(checkNumberOfEventHolders == 1) {
                    storedEvent1 = getCardNameAtEventSlot(0);
                } else {
                    storedEvent2 = getCardNameAtEventSlot(1);
                }
                clickClose(eventHolders[index]);
            }
        }
    }

    /// <summary>
    /// "1" gives one holder, "2" or "Randomize" give two, and any other value gives none; then the
    /// card group or the event group is shown according to wantsToShowEvents.
    /// </summary>
    public void updateNumberOfEventHolders() {
        if(eventsButton.selectedValue == "1") {
            numberOfEventHolders = 1;
        } else if(eventsButton.selectedValue == "2" || eventsButton.selectedValue == "Randomize") {
            numberOfEventHolders = 2;
        } else {
            numberOfEventHolders = 0;
        }
        updateEventHolderActiveStatus(0);
        updateEventHolderActiveStatus(1);

        cardHoldersGO.SetActive(!wantsToShowEvents);
        eventHoldersGO.SetActive(wantsToShowEvents);
    }

    private void checkYoungWitch() {
        hasYoungWitch = selectedCards.Contains("youngWitch");
        if(!hasYoungWitch)
            setSelectingBaneCard(false);
        cardHolders[10].gameObject.SetActive(hasYoungWitch);
    }

    /// <summary>
    /// Clicking a drawn card zooms it in the grid that matches its kind.
    /// </summary>
    override protected void internalDrawCard(KingdomCardHolder kch) {
        if(kch.isEventHolder)
            kch.clickSelectedCardDelegate = eventsGrid.zoomCard;
        else
            kch.clickSelectedCardDelegate = cardsGrid.zoomCard;
    }

    /// <summary>
    /// With "youngWitch" chosen, ten cards are not enough: a bane must also be set.
    /// </summary>
    public bool isFull() {
        if(selectedCards.Count < 10) {
            return false;
        }
        if(hasYoungWitch){
            return baneCard != null;
        }
        return true;
    }

    /// <summary>
    /// Always leaves bane selection mode, whatever value is passed.
    /// </summary>
    public void setChoosingCards(bool value) {
        setSelectingBaneCard(false);
        baneButton.gameObject.SetActive(value);
    }

    /// <summary>
    /// In bane mode any existing bane is closed first, which clears its grid toggle, then the new
    /// card takes holder 10 and the mode ends; this path always returns true. Otherwise the card
    /// fills the first empty holder among 0 to 9, and false means ten cards were already chosen and
    /// nothing changed.
    /// </summary>
    public bool cardSelected(string card) {
        if(selectingBaneCard) {
            KingdomBuilder.hasModifications = true;
            if(baneCard != null) {
                clickClose(cardHolders[10]);
            }
            baneCard = card;

            drawCard(10, card);
            setSelectingBaneCard(false);
            return true;
        }

        if(selectedCards.Count < 10) {
            KingdomBuilder.hasModifications = true;
            selectedCards.Add(card);

            for(int i=0; i<10; i++) {
                if(string.IsNullOrEmpty(cardHolders[i].getCardName())) {
                    drawCard(i, card);
                    break;
                }
            }

            // Rechecked after adding, so picking "youngWitch" reveals the bane slot.
            checkYoungWitch();

            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Counts the bane too, so it reads as selected.
    /// </summary>
    public bool isCardSelected(string card) {
        return selectedCards.Contains(card) || (baneCard != null && baneCard == card);
    }

    /// <summary>
    /// Marks the kingdom modified even when the card is in neither list. Only the first holder
    /// showing the card is cleared.
    /// </summary>
    public void cardUnselected(string card) {
        KingdomBuilder.hasModifications = true;
        if(selectedCards.Contains(card)) {
            selectedCards.Remove(card);

            foreach(KingdomCardHolder holder in cardHolders) {
                if(holder.getCardName() == card) {
                    holder.deleteCard();
                    break;
                }
            }

            checkYoungWitch();
        } else if(baneCard != null && card == baneCard) {
            cardHolders[10].deleteCard();
            baneCard = null;
        }
    }

    /// <summary>
    /// Acts only on a change, keeping the fader and cardsGrid in the same mode as this panel.
    /// </summary>
    private void setSelectingBaneCard(bool value) {
        if(selectingBaneCard != value) {
            selectingBaneCard = value;
            baneImageFader.setFadingEnabled(value);
            cardsGrid.setSelectingBaneCard(value);
        }
    }

    public void clickBaneButton() {
        setSelectingBaneCard(!selectingBaneCard);
    }

    /// <summary>
    /// Ignores a null holder; event holders go back through eventsGrid, others through cardsGrid.
    /// </summary>
    public void clickClose(KingdomCardHolder holder) {
        if(holder != null && holder.getCardName() != null) {
            if(holder.isEventHolder) {
                eventsGrid.setToggleForCard(holder.getCardName(), false);
                eventUnselected(holder.getCardName());
            } else {
                cardsGrid.setToggleForCard(holder.getCardName(), false);
                cardUnselected(holder.getCardName());
            }
        }
    }

    public void showPanel(bool eventsTab) {
        wantsToShowEvents = eventsTab;
        updateNumberOfEventHolders();
    }

    public bool isEventSelected(string eventCard) {
        return selectedEvents.Contains(eventCard);
    }

    /// <summary>
    /// Accepted while fewer than two holders are active or fewer than two events are chosen. When
    /// no holder is open, or one is open and already filled, the toggle moves to one more holder;
    /// from 0 it is set to "1", and storedEvent1 is cleared first so the stash is not restored over
    /// the new event. The event then goes into the first empty holder.
    /// </summary>
    public bool eventSelected(string eventCard) {
        if(numberOfEventHolders < 2 || selectedEvents.Count < 2) {
            KingdomBuilder.hasModifications = true;
            selectedEvents.Add(eventCard);

            if(numberOfEventHolders == 0 || (numberOfEventHolders == 1 && !string.IsNullOrEmpty(eventHolders[0].getCardName()))) {
                if(numberOfEventHolders == 0) {
                    storedEvent1 = null;
                } else {
                    storedEvent2 = null;
                }
                string option = string.Empty + (numberOfEventHolders+1);
                eventsButton.setup(option);
                updateNumberOfEventHolders();
            }

            for(int i=0; i<2; i++) {
                if(string.IsNullOrEmpty(eventHolders[i].getCardName())) {
                    drawCard(eventHolders[i], eventCard);
                    break;
                }
            }

            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Marks the kingdom modified even if the event was not selected.
    /// </summary>
    public void eventUnselected(string eventCard) {
        KingdomBuilder.hasModifications = true;
        if(selectedEvents.Contains(eventCard)) {
            selectedEvents.Remove(eventCard);

            foreach(KingdomCardHolder holder in eventHolders) {
                if(holder.getCardName() == eventCard) {
                    holder.deleteCard();
                    break;
                }
            }
        }
    }
}
