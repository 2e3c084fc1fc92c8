using UnityEngine;
using SimpleJSON;

using System; 
using System.Collections.Generic;


// Processes incoming JSON from the controller
public class UIReceive : MonoBehaviour 
{
	private List<string> log;

	void Start()
	{
		log = new List<string>();
	}
	
	public List<string> getLog()
	{
		return log;
	}
	
	public void logClear()
	{
		log.Clear();
	}
	
	public void addLog(string str) // {"name":"addLog","string":"......Opponent draws: Copper."}
	{
		log.Add(str);
		
		GamePlayHud gph = GamePlayHud.i();	
		if (gph != null)
		{
			gph.pLog.setLogLine(str);
			gph.parseLogLineForVPs(str);
		}
	}
	
	public void supplyPlus(List<string> names) //{"name":"supplyPlus","names":["colony+N","platinum+N"]}
	{
		GamePlayHud.i().pCardManager.supplyPlus(names);
	}
	
	// Cards could be: Knights, Estate, Duchy, Province, Colony, Platinum
	// Or any Kingdom card, which depending on player count could present 10, 8 or 6 supply piles
	// Put cards could also have paramter: deal cards as group - True when dealining initial cards
	// {"name":"putCards", "deal":"True", "names":["...","...","..."], "area":"supply/trash", "supplyDecay":"main/kingsCourt/tavern/environment/nativeVillage", "playerIndex":"..."}
	// {"name":"putCards", "names":["smithy", "festival", "laboratory"], "area":"supply", "supplyDeck":"main", "playerIndex":""}
	// {"name":"putCards", "names":["gold", "gold", "gold"], "area":"supply", "supplyDeck":"main", "playerIndex":""}
	public void putCards(List<string> names, string area, int playerIndex, string supplyDeck)
	{
		GamePlayHud.i().pCardManager.putCards(names, getPile(area, playerIndex), supplyDeck);
	}
	
	// Group of counters, buys, actions, coins, and potions
	// Contains current dominion phase to manage buttons per phase
	public void updateState(int numBuys, int numActions, int numCoins, int numPotions, int numPlayerTurns, string dominionPhase)
	{
		//{"name":"updateState","numBuys":"0","numActions":"1","numCoins":"0","numPotions":"0","numPlayerTurns":"51"}
		
		GamePlayHud.i().pCounters.setCounters(numBuys, numActions, numCoins, numPotions, dominionPhase);
		GamePlayHud.i().setNumPlayerTurns(numPlayerTurns);
	}
	
	// Take cards into the Supply, usually Victory cards, with give curses & setCardCost this is the so called Gain card
	//{"name": "takeCard", "cardFace":"estate1", cardName:"estate","area":"supply", "playerIndex":"", "supplyDeck":"main"}
	public void takeCard(string cardFace, string cardName, string area, int playerIndex, string supplyDeck)
	{
		GamePlayHud.i().pCardManager.takeCard(cardFace, cardName, getPile(area, playerIndex), supplyDeck);
	}
	
	// Set cost to buy a card, this is important for Poor House, Stick Pile & Transmute mechanics
	//{"name":"setCardCost","cardFace":"estate1","cost":"2"}
	public void setCardCost(string cardFace, string cost, string coins)
	{
		// Set the card cost with Debt for cards that can have debt and leftover coins cost
		// {"name":"setCardCost", "cardFace":"silk-road2", "cost":"4", "coins":"4"}
		// Set the card cost for Gain etc. with no Debt e.g. {"name":"setCardCost", "cardFace":"curse3", "cost":"0"}
		
		string zone = GamePlayHud.i().pCardManager.getSupplyZone(cardFace);
		// getSupplyZone returns "supply" when no named zone holds this card face, so only the else
		// branch handles faces that are not the top of their own pile.
		if (zone != "supply") 
		{ // Regular cost and Knights last Knight
			GamePlayHud.i().pCardManager.pZones[zone].setCosts(cost, coins);
		}
		else
		{ // Knights last Knight
			// The Knights pile is looked up as a zone of its own; its cost is changed only when
			// the given face is the last card of that pile, and any other Knight is ignored.
			zone = GamePlayHud.i().pCardManager.getSupplyZone("knights");
			if (zone != "supply") 
			{
				Card lastKnight = GamePlayHud.i().pCardManager.pZones[zone].getLast();
				if (lastKnight != null && lastKnight.getNameFace() == cardFace)
				{
					GamePlayHud.i().pCardManager.pZones[zone].setCosts(cost, coins);
				}
			}
		}

		// Set Multi Pack Costs too, this is for when gaining or taking cards into play, so we can see if transmute/prized amulet are active etc.
		CardBuilderCardManager.i().setCosts(cardFace, cost, coins);
	}
	
	// Set the actual cost with an exception in mind, such as bridge troll
	// {"name":"setCardCostGraphic", "cardName":"bridgeTroll.85.", "cost":"1", "coins":"1", "graphic":"costPlus1"}
	public void setCardCostGraphic(string cardName, string cost, string coins, string graphic)
	{
		// The name has the form face.id., e.g. "bridgeTroll.85." gives "bridgeTroll"; only the
		// face part goes into the cost key.
		string cardFace = cardName.Split('.')[0];
		
		// Zones are searched in a fixed order: play, own hand, trash, own discard, tavern mats,
		// then other players' discards. The first match wins and no other zone is changed.
		Card foundCard = GamePlayHud.i().pCardManager.pZones["play"].getCardFromName(cardName);
		if (foundCard != null)
		{
			foundCard.setCardCostGraphic(graphic);
			CardBuilderCardManager.i().setCosts("setCardCostGraphic_"+cardFace+"_"+graphic, cost, coins);
		}
		else
		{
			foundCard = GamePlayHud.i().pCardManager.pZones["hand.0"].getCardFromName(cardName);
			if (foundCard != null)
			{
				foundCard.setCardCostGraphic(graphic);
				CardBuilderCardManager.i().setCosts("setCardCostGraphic_"+cardFace+"_"+graphic, cost, coins);
			}
			else
			{
				foundCard = GamePlayHud.i().pCardManager.pZones["trash"].getCardFromName(cardName);
				if (foundCard != null)
				{
					foundCard.setCardCostGraphic(graphic);
					CardBuilderCardManager.i().setCosts("setCardCostGraphic_" + cardFace+"_"+graphic, cost, coins);
				}
				else
				{
					foundCard = GamePlayHud.i().pCardManager.pZones["discard.0"].getCardFromName(cardName);
					if (foundCard != null)
					{
						foundCard.setCardCostGraphic(graphic);
						CardBuilderCardManager.i().setCosts("setCardCostGraphic_"+cardFace+"_"+graphic, cost, coins);
					}
					else
					{
						foundCard = getCardTavernMat(cardName);
						if (foundCard != null) 
						{
							// Band of Misfits - if card is from the Distant Lands remove its 4 VPs
							if (foundCard.getName().Contains("bandOfMisfits.") && foundCard.isDistantLandsRender())
							{
								// Tavern mat zones are named "tavernMat.N", so the part after the
								// dot is the owner's player index.
								int playerIndex = int.Parse(foundCard.pZone.getZoneName().Split('.')[1]);
								GamePlayHud.i().pPlayers[playerIndex].pCounters.addVictoryPointsToCounter(-4); // Subtract from VPs manualy e.g. Masquerade for 4VPs
							}

							foundCard.setCardCostGraphic(graphic);
							CardBuilderCardManager.i().setCosts("setCardCostGraphic_"+cardFace+"_"+graphic, cost, coins);
						}
						else
						{
							foundCard = GamePlayHud.i().pCardManager.pZones["discard.1"].getCardFromName(cardName);
							if (foundCard != null)
							{
								foundCard.setCardCostGraphic(graphic);
								CardBuilderCardManager.i().setCosts("setCardCostGraphic_"+cardFace+"_"+graphic, cost, coins);
							}
							else
							{
								// A discard zone for players 2 to 5 is read only when the player
								// count shows that seat exists, so a missing zone name is never
								// indexed.
								if (GamePlayHud.i().pNumPlayers > 2)
								{
									foundCard = GamePlayHud.i().pCardManager.pZones["discard.2"].getCardFromName(cardName);
									if (foundCard != null)
									{
										foundCard.setCardCostGraphic(graphic);
										CardBuilderCardManager.i().setCosts("setCardCostGraphic_"+cardFace+"_"+graphic, cost, coins);
									}
									else
									{
										if (GamePlayHud.i().pNumPlayers > 3)
										{
											foundCard = GamePlayHud.i().pCardManager.pZones["discard.3"].getCardFromName(cardName);
											if (foundCard != null)
											{
												foundCard.setCardCostGraphic(graphic);
												CardBuilderCardManager.i().setCosts("setCardCostGraphic_"+cardFace+"_"+graphic, cost, coins);
											}
											else
											{
												if (GamePlayHud.i().pNumPlayers > 4)
												{
													foundCard = GamePlayHud.i().pCardManager.pZones["discard.4"].getCardFromName(cardName);
													if (foundCard != null)
													{
														foundCard.setCardCostGraphic(graphic);
														CardBuilderCardManager.i().setCosts("setCardCostGraphic_"+cardFace+"_"+graphic, cost, coins);
													}
													else
													{
														if (GamePlayHud.i().pNumPlayers > 5)
														{
															foundCard = GamePlayHud.i().pCardManager.pZones["discard.5"].getCardFromName(cardName);
															if (foundCard != null)
															{
																foundCard.setCardCostGraphic(graphic);
																CardBuilderCardManager.i().setCosts("setCardCostGraphic_"+cardFace+"_"+graphic, cost, coins);
															}	
														}
													}
												}
											}
										}	
									}
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the first match over mats 0 to Count-1, or null when no mat holds the card or there
	/// are no players.
	/// </summary>
	private Card getCardTavernMat(string cardName)
	{
		// Bands of Misfit and Sheepdog are on Tavern Mats in play
		// Must check each player Tavern Mat to get correct card
		
		int totalPlayers = GamePlayHud.i().pPlayers.Count;
		Card foundCard = null;	
		for (int i = 0; i < totalPlayers; i++)
		{
			foundCard = GamePlayHud.i().pCardManager.pZones["tavernMat."+i].getCardFromName(cardName);
			if (foundCard != null) 
			{	
				// Found it....
				return foundCard;
			}
		}
		
		return foundCard;
	}
	
	// Show a message above the hand in the center of the screen
	public void showStatusMessage(string message, bool summaryMessage, bool fadeOut)
	{
		// Summary messages are dropped, and fadeOut has no effect on what is shown.
		if (!summaryMessage) 
		{ 
			GamePlayHud.i().pMessage.text = message;			
			
		}// e.g. {"name":"showStatusMessage","message":"Make a second copy of this duplicate card","fadeOut":"False"}
	}
	
	// Pause request from the controller, ignored e.g. {"name":"pauseTimeInMillis", "millisecond":"1500"}
	public void pauseTimeInMillis(int millisecond)
	{
	}
	
	// Particle Effect request from the controller, ignored
	public void doParticleEffectAnimation(string cardFace, string cardName, string source, int sourcePlayerIndex, string destination, int destinationPlayerIndex, string type)
	{
	}
	
	// Move Card animating them from source to destination along with supply deck and transfer ownership of cards in trash or supply to the relevant pile.
	// e.g. {"name":"moveCard","cardFace":"capital2","cardName":"capital","source":"support","player":"0","destination":"supply,"supplyDeck":"environment"}	
	public void moveCard(string cardFace, string cardName, string source, int sourcePlayerIndex, string destination, int destinationPlayerIndex, string sourceSupplyDeck, string destinationSupplyDeck, bool opponentsSeeBacks)
	{
		GamePlayHud.i().pCardManager.moveCard(cardFace, cardName, getPile(source, sourcePlayerIndex), getPile(destination, destinationPlayerIndex), sourceSupplyDeck, destinationSupplyDeck, opponentsSeeBacks);
		
		// Only a reveal-to-hand move between two different real players counts as a steal; an
		// index of -1 means no player.
		if (source == "reveal" && destination == "hand" && sourcePlayerIndex > -1 && destinationPlayerIndex > -1 && sourcePlayerIndex != destinationPlayerIndex)
		{ // log event for catapult/hunting party-like card movement
			
			GamePlayHud gph = GamePlayHud.i();				
			
			string destinationPlayerName = gph.pPlayers[destinationPlayerIndex].pName;
			string sourcePlayerName = gph.pPlayers[sourcePlayerIndex].pName;
			// The gain is parsed before the trash, so the receiver's VP count is updated before
			// the source's.
			gph.parseLogLineForVPs(destinationPlayerName + " - gains " + cardFace);
			gph.parseLogLineForVPs(sourcePlayerName + " - trashes " + cardFace);
		}
	}
	
	private string getPile(string area, int player)
	{
		// Only these areas belong to a player and get a ".N" suffix, e.g. ("hand", 2) gives
		// "hand.2"; supply, trash and play stay shared.
		if (area == "discard" || area == "deck" || area == "hand" || area == "nativeVillageMat" || area == "islandMat" || area == "durationMat" || area == "reveal" || area == "tavernMat" || area == "inheritanceMat" )
		{
			return area + "." + player;
		}
		return area;
	}
	
	// Not sure why this a thing, last MP used it on cards in play 'Shell of Ego Pod' and 'Cravin Hound' at 'play'
	// e.g. {"name":"setContainerState", "cardName":"egoPod.2.", "area":"play", "state":"Container Closed"}
	public void doSetContainerState(string cardFace, string cardName, string area, string state)
	{	
		if (area == "play")
		{
			Card foundCard = GamePlayHud.i().pCardManager.pZones["play"].getCardFromName(cardName);
			if (foundCard != null)
			{
				// Only "normal" clears the highlight; any other state text is used as the
				// highlight name.
				if (state == "normal")
				{
					GamePlayHud.i().pCardManager.pZones["play"].getCardFromName(cardName).setHighlight(string.Empty);	
				}
				else
				{ // Container Closed
					GamePlayHud.i().pCardManager.pZones["play"].getCardFromName(cardName).setHighlight(state);	
				}
			}	
		}
	}

	// {"ays":"setButtons", "buttons":[{"id":"Call_y.285", "text":"Call Young Witch"}, ...], "pinstyle":"True"}
	public void setButtons(Dictionary<string,DataButton> buttons)
	{
		GamePlayHud.i().pButtons.setButtons(buttons);
	}

	// {"name":"setButtonsCheck", "buttons":[{"id":"Go Crazy", isActive":"false", "text":"I want to be an Established Actor."}], "numCheck":"1"}
	public void setButtonsCheck(Dictionary<string,DataButton> buttons, int numCheck)
	{
		GamePlayHud.i().pButtonsCheck.setButtons(buttons, numCheck);
	}

	public void setPlayer(string name, string avatar, int ducats, int coins, int victoryTokens)
	{
	}
	
	public void setPlayerAvatarStates(string state, int player)
	{
		GamePlayHud.i().setPlayerAvatarStates(state, player);
	}
}
