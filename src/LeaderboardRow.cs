/*
 * Writes one leaderboard entry into its text fields and wraps a provisional rank in parentheses,
 * so "12" shows as "(12)".
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardRow : MonoBehaviour {
    public Text rank;
    public Image avatar;
    public Text playerName;
    public Text rating;

    public void displayData(string _rank, string _name, string _rating, bool provisional) {
        this.rank.text = (provisional) ? "(" + _rank + ")" : _rank;
        this.playerName.text = _name;
        this.rating.text = _rating;
    }
}
