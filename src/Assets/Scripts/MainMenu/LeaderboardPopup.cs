/*
 * Runs a scrolling leaderboard popup. The static entry point opens the popup and passes it a
 * leaderboard id. The popup keeps player entries and their scrolling menu elements in two lists
 * that are cleared together and matched by index when scrolling to a player.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardPopup : MonoBehaviour
{
    public LeaderboardPlayerEntry friendEntry;
    public LeaderboardPrizeEntry prizeEntry;
    public Transform menuContent;
    public ScrollingMenu scrollingMenu;
    public UIDragScroll scroller;
    List<LeaderboardPlayerEntry> playerEntries = new List<LeaderboardPlayerEntry>();
    List<ScrollingMenuElement> elements = new List<ScrollingMenuElement>();

    string leaderboardId;

    public static void ShowLeaderboard(string leaderboardId)
    {
        // Finds the popup by name through the popup manager, so the prefab registered under that
        // name must carry this component.
        LeaderboardPopup leaderboardPopup = UIPopupMananger.ShowPopup<UIMenu>("LeaderboardPopup").GetComponent<LeaderboardPopup>();
        leaderboardPopup.DisplayLeaderboard(leaderboardId);
    }

    void ClearLeaderboard()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            Destroy(elements[i].gameObject);
        }

        elements.Clear();
        playerEntries.Clear();
    }

    public void DisplayLeaderboard(string leaderboardId)
    {
        ClearLeaderboard();

        this.leaderboardId = leaderboardId;
    }

    public void FocusOnPlayer(string playerId, bool blend = false)
    {
        var currPos = scroller.contents.position;

        // find the player element
        ScrollingMenuElement element = null;
        // Assumes playerEntries[i] and elements[i] describe the same row. If several entries share
        // the id, the last match wins, and when nothing matches the scroll position stays where it
        // is.
        for (int i = 0; i < playerEntries.Count; i++)
        {
            if (playerEntries[i].playerId == playerId)
            {
                element = elements[i];
            }
        }

        if (element != null)
        {
            if (blend)
            {
                scrollingMenu.BlendToPosition(element);
            }
            else
            {
                scrollingMenu.SetPositionToElement(element);
            }
        }
    }

    public void Dismiss()
    {
        UIPopupMananger.Dismiss(this, UIMenuManager.TransitionType.Forward);
    }
}
