/*
 * Wraps one card entry from the cards JSON. It caches the entry's id, first name and costs, and
 * keeps the raw node for later lookups such as isEvent.
 */
using UnityEngine;
using SimpleJSON;

public class DataCard : System.IComparable<DataCard>{
	
	public JSONNode pDataCard;
	public string pId;	
	public string pName;
	public int pCost;
	public int pPotionCost;
	
	public DataCard(JSONNode dataCard) {
		pId = dataCard["nameId"].Value;
		pName = dataCard["name"][0].Value;
	
		int cost;
		// Asterisks are removed before parsing, so "4*" gives 4; text that still fails to parse
		// gives 0.
		if( int.TryParse( dataCard["cost"].Value.Replace("*", string.Empty ), out cost ) ) {
			pCost = cost;
		} else {
			pCost = 0;
		}
		
		pPotionCost = dataCard["potion"].AsInt;
		pDataCard = dataCard;
	}

	public int CompareTo(DataCard obj) {
        if( pCost < obj.pCost ) {
        	return -1;
        } else if( pCost == obj.pCost ) {
        	return pName.CompareTo( obj.pName );
        }
       	
       	return 1;
	}

	public bool isEvent() {
		return pDataCard["type"].Value == "event";
	}

}
