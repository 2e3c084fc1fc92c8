/*
 * Shows a challenge's options: one of the check or cross marks for VP counters, plus the rating
 * system label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeOptionsPanel : MonoBehaviour {

	public GameObject useVPCountersCheck;
	public GameObject useVPCountersCross;
	public Text ratingSystemText;
	
	public void setup(Challenge ch)
	{
		useVPCountersCheck.SetActive(ch.useVPCounters);
		useVPCountersCross.SetActive(!ch.useVPCounters);
		ratingSystemText.text = "Rating System: " + ch.ratingSystem;
	}
}
