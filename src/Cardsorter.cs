/*
 * Pairs a StoreCard with its DataCard and orders such pairs either by the DataCard's own CompareTo
 * or by ordinal-style string comparison of pName.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CardSorter : MonoBehaviour
{
	public StoreCard card;
	public DataCard data;
	public CardSorter(StoreCard _card, DataCard _data)
	{
		card = _card;
		data = _data;
	}

	public CardSorter()
	{
	}

	public int compareByCost(CardSorter obj)
	{
		return data.CompareTo(obj.data);
	}

	public int compareByName(CardSorter obj)
	{
		return data.pName.CompareTo(obj.data.pName);
	}
}
