/*
 * Unity component whose only state is a public Leaderboard reference.
 */
using UnityEngine;

public class LeaderboardPanel : MonoBehaviour {
	public Leaderboard pLeaderboard;
}
