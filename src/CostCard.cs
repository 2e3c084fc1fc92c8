/*
 * Plain holder for a card's cost, coin and optional graphic strings.
 */
using UnityEngine;

public class CostCard {	
	public string pCoin;
	public string pCost;
	public string pGraphic;
	
	public CostCard( string cost, string coin,  string graphic = null ) {
		pCoin = coin;
		pCost = cost;
		pGraphic = graphic;
	}	
}
