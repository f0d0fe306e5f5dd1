/*
 * Holds the text fields and prize item for one leaderboard prize row.
 */
using TMPro;
using UnityEngine;

public class LeaderboardPrizeEntry : MonoBehaviour
{
    public TextMeshPro playerName;
    public TextMeshPro rank;
    public TextMeshPro score;
    public CaseMenuItemSimple prize;
}
